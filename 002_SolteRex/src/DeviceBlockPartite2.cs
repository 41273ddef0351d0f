/*
 * Holds a second partition block: per-partition timing, retry and mode arrays plus a table of
 * partition digits for keys, converted to and from a fixed binary layout. OnWrite and OnRead walk
 * the same field order. OnFactory and ApplyPartitionStartDigit point every key entry at the
 * device's start partition digit. CheckKeysDefaultPartiteAfterDeserialize raises entries below
 * that digit after loading. OnSetVerDevice sets support flags from the device type and firmware
 * version.
 */
namespace SolteRex
{
    /// <summary>
    /// Block whose arrays all have fixed lengths: sixteen entries each for the timing, retry and
    /// mode arrays, and 68 for RazdelKeys2.
    /// </summary>
    public class DeviceBlockPartite2 : DeviceBlockBase
    {
        /// <summary>
        /// Size of the opaque reserved area after the version byte. With the other fields, the
        /// serialized block is 1 + 59 + 68 + 16 + 3 × 32 + 16 = 256 bytes.
        /// </summary>
        private const int RESERVED_SIZE = 59;

        private byte[] _reserved;
        private ushort[] _timeEntry2;
        private ushort[] _timeOn2;
        /// <summary>
        /// ModeOnShl value used as the off setting; OnFactory fills every entry with it.
        /// </summary>
        public const byte MODEONSHL_OFF = 255;
        private byte[] _modeOnShl;
        private ushort[] _timeAuto2;
        private byte[] _tryCount2;
        /// <summary>
        /// Capability flag set by OnSetVerDevice. TryCount2 is still read and written whatever this
        /// flag holds.
        /// </summary>
        private bool _isTryCount2Supported;
        private byte[] _razdelKeys2;
        public byte[] Reserved
        {
            set
            {
                _reserved = value;
            }
            get
            {
                return _reserved;
            }
        }
        /// <summary>
        /// XmlArrayItem gives the short element name used for each entry of this array in XML.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("e")]
        public ushort[] TimeEntry2
        {
            set
            {
                _timeEntry2 = value;
            }
            get
            {
                return _timeEntry2;
            }
        }
        [System.Xml.Serialization.XmlArrayItem("o")]
        public ushort[] TimeOn2
        {
            set
            {
                _timeOn2 = value;
            }
            get
            {
                return _timeOn2;
            }
        }
        public byte[] ModeOnShl
        {
            set
            {
                _modeOnShl = value;
            }
            get
            {
                return _modeOnShl;
            }
        }
        [System.Xml.Serialization.XmlArrayItem("t")]
        public ushort[] TimeAuto2
        {
            set
            {
                _timeAuto2 = value;
            }
            get
            {
                return _timeAuto2;
            }
        }
        [System.Xml.Serialization.XmlArrayItem("tr")]
        public byte[] TryCount2
        {
            set
            {
                _tryCount2 = value;
            }
            get
            {
                return _tryCount2;
            }
        }
        public bool IsTryCount2Supported
        {
            set
            {
                _isTryCount2Supported = value;
            }
            get
            {
                return _isTryCount2Supported;
            }
        }
        [System.Xml.Serialization.XmlArrayItem("rk")]
        public byte[] RazdelKeys2
        {
            set
            {
                _razdelKeys2 = value;
            }
            get
            {
                return _razdelKeys2;
            }
        }
        /// <summary>
        /// Allocates every array at the size the serializer loops assume. TimeAuto2 and TryCount2
        /// get their defaults here, while ModeOnShl stays zero until OnFactory sets it to
        /// MODEONSHL_OFF.
        /// </summary>
        public DeviceBlockPartite2() : base(DeviceBlockBaseTyp.Partite2)
        {
            Reserved = new byte[RESERVED_SIZE];
            TimeEntry2 = new ushort[16];
            TimeOn2 = new ushort[16];
            ModeOnShl = new byte[16];
            TimeAuto2 = new ushort[16];
            for (int i = 0; i < 16; i++)
            {
                TimeAuto2[i] = 240; //==4мин
            }
            TryCount2 = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                TryCount2[i] = 3;
            }

            IsTryCount2Supported = true;
            RazdelKeys2 = new byte[68];
            for (int i = 0; i < 68; i++)
            {
                RazdelKeys2[i] = 0;
            }
        }
        /// <summary>
        /// Resets to factory values for the current TypDevice. TypDevice must be set first, because
        /// the default digit for RazdelKeys2 comes from it. A new zeroed Reserved array replaces
        /// the old one.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 16; i++)
            {
                TimeEntry2[i] = 0;
            }
            for (int i = 0; i < 16; i++)
            {
                TimeOn2[i] = 0;
            }
            for (int i = 0; i < 16; i++)
            {
                ModeOnShl[i] = MODEONSHL_OFF;
            }
            for (int i = 0; i < 16; i++)
            {
                TimeAuto2[i] = 240; //==4мин
            }
            for (int i = 0; i < 16; i++)
            {
                TryCount2[i] = 3;
            }

            IsTryCount2Supported = true;



            int partitionHomeStartRazdelDigit = MirevelDeviceModelConst.GetPartitionStartDefault(this.TypDevice);
            for (int i = 0; i < 68; i++)
            {
                RazdelKeys2[i] = (byte)partitionHomeStartRazdelDigit;
            }
            // Only entry 1 of these two arrays gets a nonzero default, and only for the three
            // listed models; every other entry stays 0.
            if ((TypDevice == MirevelDeviceTyp.STEMAX_FX210) || (TypDevice == MirevelDeviceTyp.STEMAX_FX410) || (TypDevice == MirevelDeviceTyp.STEMAX_FX810))
            {
                // подстраховка если файл не содержит блок- возьмем значения по умолчанию
                TimeOn2[1] = 30;
                TimeEntry2[1] = 30;
            }
        }

        /// <summary>
        /// Points every RazdelKeys2 entry at the given digit. IsDirty is set only when some entry
        /// actually changes, and it is never cleared here.
        /// </summary>
        public void ApplyPartitionStartDigit(int partitionStartDigit)
        {
            for (int i = 0; i < 68; i++)
            {
                if (RazdelKeys2[i] != (byte)partitionStartDigit)
                {
                    RazdelKeys2[i] = (byte)partitionStartDigit;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Reads in the order version, Reserved, RazdelKeys2, TryCount2, then the three
        /// little-endian 16-bit time arrays, then ModeOnShl. This order differs from the order of
        /// the properties, and OnRead must keep to it. The existing arrays are filled in place,
        /// except Reserved, which is replaced. Every path returns true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            Version = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < 68; i++)
            {
                RazdelKeys2[i] = list.GetByte8();
            }
            for (int i = 0; i < 16; i++)
            {
                TryCount2[i] = list.GetByte8();
            }
            for (int i = 0; i < 16; i++)
            {
                TimeAuto2[i] = list.GetByte16(Endianess.Little);
            }
            for (int i = 0; i < 16; i++)
            {
                TimeEntry2[i] = list.GetByte16(Endianess.Little);
            }
            for (int i = 0; i < 16; i++)
            {
                TimeOn2[i] = list.GetByte16(Endianess.Little);
            }
            for (int i = 0; i < 16; i++)
            {
                ModeOnShl[i] = list.GetByte8();
            }

            return true;
        }
        /// <summary>
        /// Writes the same order as OnWrite, passing RESERVED_SIZE as the limit for Reserved.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            list.AddByte8(Version);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < 68; i++)
            {
                list.AddByte8(RazdelKeys2[i]);
            }
            for (int i = 0; i < 16; i++)
            {
                list.AddByte8(TryCount2[i]);
            }
            for (int i = 0; i < 16; i++)
            {
                list.AddByte16(TimeAuto2[i], Endianess.Little);
            }
            for (int i = 0; i < 16; i++)
            {
                list.AddByte16(TimeEntry2[i], Endianess.Little);
            }
            for (int i = 0; i < 16; i++)
            {
                list.AddByte16(TimeOn2[i], Endianess.Little);
            }
            for (int i = 0; i < 16; i++)
            {
                list.AddByte8(ModeOnShl[i]);
            }

            return list.Buffer;
        }
        /// <summary>
        /// Sets IsSupportedByFirmware and IsTryCount2Supported per device type. A version check
        /// turns support off only when the version is known and below the threshold. Unlisted types
        /// support both.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            switch (this.TypDevice)
            {
                case MirevelDeviceTyp.Mirag_M4_03:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 8, 97) == true))
                        {
                            this.IsSupportedByFirmware = false;
                            IsTryCount2Supported = false;

                        }
                        else
                        {
                            this.IsSupportedByFirmware = true;
                            IsTryCount2Supported = true;

                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_M8_03:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 8, 97) == true))
                        {
                            this.IsSupportedByFirmware = false;
                            IsTryCount2Supported = false;

                        }
                        else
                        {
                            this.IsSupportedByFirmware = true;
                            IsTryCount2Supported = true;
                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_M8_10:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 5, 1) == true))
                        {
                            this.IsSupportedByFirmware = false;
                            IsTryCount2Supported = false;
                        }
                        else
                        {
                            this.IsSupportedByFirmware = true;
                            IsTryCount2Supported = true;
                        }
                        break;
                    }

                case MirevelDeviceTyp.Mirag_A4_02:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 3, 1) == true))
                        {
                            this.IsSupportedByFirmware = false;
                            IsTryCount2Supported = false;

                        }
                        else
                        {
                            this.IsSupportedByFirmware = true;
                            IsTryCount2Supported = true;
                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_A8_01:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 1, 1) == true))
                        {
                            this.IsSupportedByFirmware = false;
                            IsTryCount2Supported = false;
                        }
                        else
                        {
                            this.IsSupportedByFirmware = true;
                            IsTryCount2Supported = true;
                        }
                        break;
                    }
                // For these two types only the retry count depends on the version; the block stays
                // supported.
                case MirevelDeviceTyp.Mirag_GE_RX4_01:
                    {
                        this.IsSupportedByFirmware = true;
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 1, 1) == true))
                        {
                            IsTryCount2Supported = false;

                        }
                        else
                        {
                            IsTryCount2Supported = true;
                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_GE_X8_01:
                    {
                        this.IsSupportedByFirmware = true;
                        if ((IsVerKnown() == true) && (IsVerBelow(0, 0, 2) == true))
                        {
                            IsTryCount2Supported = false;

                        }
                        else
                        {
                            IsTryCount2Supported = true;
                        }
                        break;
                    }
                default:
                    {
                        this.IsSupportedByFirmware = true;
                        IsTryCount2Supported = true;
                        break;
                    }
            }
        }
        /// <summary>
        /// Raises each RazdelKeys2 entry that is below the given digit up to that digit and leaves
        /// higher entries alone. With digit 1, an entry of 0 becomes 1 and an entry of 3 stays 3.
        /// Unlike ApplyPartitionStartDigit, it does not set IsDirty.
        /// </summary>
        public void CheckKeysDefaultPartiteAfterDeserialize(int partitionStartDigit)
        {
            for (int i = 0; i < 68; i++)
            {
                if (RazdelKeys2[i] < (byte)partitionStartDigit)
                {
                    RazdelKeys2[i] = (byte)partitionStartDigit;
                }
            }
        }
    }
}
