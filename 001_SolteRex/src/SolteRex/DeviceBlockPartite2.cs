/*
 * Holds a per-row table (16 rows) of timings, try counts and mode bytes, plus 68 key bytes, and
 * converts it to and from a fixed binary block. OnWrite parses a device buffer and OnRead builds
 * the same layout in the same field order, so the two must change together. OnFactory resets
 * values, setting each key to the device type's partition start. OnSetVerDevice decides from
 * device type and firmware version whether the block and its try counts are supported. The XML
 * element names set by the attributes determine how the arrays appear when the object is
 * serialized with XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    // ------------------------------------------------------------------------
    // Partite2Block
    // ------------------------------------------------------------------------
    public class DeviceBlockPartite2 : DeviceBlockBase
    {
        /// <summary>
        /// The block is 1 version byte, 59 reserved bytes, 68 key bytes, 16 try counts, three
        /// tables of 16 little-endian ushorts and 16 mode bytes: 1 + 59 + 68 + 16 + 96 + 16 = 256
        /// bytes.
        /// </summary>
        private const int RESERVED_SIZE = 59;
        private const int ROW_COUNT = 16;
        private const int KEYS_COUNT = 68;
        /// <summary>
        /// OnFactory fills every ModeOnShl entry with this value.
        /// </summary>
        public const byte MODEONSHL_OFF = 0xFF;

        private byte[] _reserved;
        private ushort[] _timeEntry2;
        private ushort[] _timeOn2;
        private byte[] _modeOnShl;
        private ushort[] _timeAuto2;
        private byte[] _tryCount2;
        private bool _isTryCount2Supported = false;
        private byte[] _razdelKeys2;

        // ---------------------------------------------------------------------
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// These short element names are what XmlSerializer writes for each array item. Renaming
        /// them changes the XML that existing files were written with.
        /// </summary>
        [XmlArrayItem("e")]
        public ushort[] TimeEntry2
        {
            get { return _timeEntry2; }
            set { _timeEntry2 = value; }
        }

        [XmlArrayItem("o")]
        public ushort[] TimeOn2
        {
            get { return _timeOn2; }
            set { _timeOn2 = value; }
        }

        public byte[] ModeOnShl
        {
            get { return _modeOnShl; }
            set { _modeOnShl = value; }
        }

        [XmlArrayItem("t")]
        public ushort[] TimeAuto2
        {
            get { return _timeAuto2; }
            set { _timeAuto2 = value; }
        }

        [XmlArrayItem("tr")]
        public byte[] TryCount2
        {
            get { return _tryCount2; }
            set { _tryCount2 = value; }
        }

        public bool IsTryCount2Supported
        {
            get { return _isTryCount2Supported; }
            set { _isTryCount2Supported = value; }
        }

        [XmlArrayItem("rk")]
        public byte[] RazdelKeys2
        {
            get { return _razdelKeys2; }
            set { _razdelKeys2 = value; }
        }

        // ---------------------------------------------------------------------
        public DeviceBlockPartite2()
            : base(DeviceBlockBaseTyp.Partite2)
        {
            // The constructor allocates every array. OnFactory and OnWrite fill the existing
            // arrays in place, except Reserved, which they replace.
            Reserved = new byte[RESERVED_SIZE];
            TimeEntry2 = new ushort[ROW_COUNT];
            TimeOn2 = new ushort[ROW_COUNT];
            ModeOnShl = new byte[ROW_COUNT];
            TimeAuto2 = new ushort[ROW_COUNT];
            for (int i = 0; i < ROW_COUNT; i++ )
                TimeAuto2[i] = 4 * 60;
            TryCount2 = new byte[ROW_COUNT];
            for (int i = 0; i < ROW_COUNT; i++)
                TryCount2[i] = 3;
            IsTryCount2Supported = true;
            RazdelKeys2 = new byte[KEYS_COUNT];
            for (int i = 0; i < KEYS_COUNT; i++)
            {
                // Keys start at 0 here. OnFactory instead uses the device type's partition start.
                RazdelKeys2[i] = 0x00;
            }
        }

        // ---------------------------------------------------------------------
        protected override void OnFactory()
        {
            // Unlike the constructor, this also sets ModeOnShl to MODEONSHL_OFF and every key to
            // the partition start of TypDevice.
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < ROW_COUNT; i++)
            {
                TimeEntry2[i] = 0;
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                TimeOn2[i] = 0;
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                ModeOnShl[i] = MODEONSHL_OFF;
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                TimeAuto2[i] = 4 * 60;
            }

            for (int i = 0; i < ROW_COUNT; i++)
                TryCount2[i] = 3;
            IsTryCount2Supported = true;

            int partitionStart = MirevelDeviceModelConst.GetPartitionStart(TypDevice);
            for (int i = 0; i < KEYS_COUNT; i++)
            {
                RazdelKeys2[i] = (byte)partitionStart;
            }

        }

        // ---------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList data = new ByteList(buffer);

            // Fields are read in the exact order OnRead writes them. Example: key i is at offset
            // 60 + i, and TryCount2[0] is at offset 128.
            Version = data.GetByte8();
            
            Reserved = data.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < KEYS_COUNT; i++)
            {
                RazdelKeys2[i] = data.GetByte8();
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                TryCount2[i] = data.GetByte8();
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                // Each 16-bit value takes two bytes, low byte first.
                TimeAuto2[i] = data.GetByte16(Endianess.Little);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                TimeEntry2[i] = data.GetByte16(Endianess.Little);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                TimeOn2[i] = data.GetByte16(Endianess.Little);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                ModeOnShl[i] = data.GetByte8();
            }

            return true;
        }

        // ---------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            ByteList data = new ByteList();

            data.AddByte8(Version);
            
            // Reserved is written with RESERVED_SIZE as its limit, so the block layout keeps the
            // 59 bytes that OnWrite reads back.
            data.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < KEYS_COUNT; i++)
            {
                data.AddByte8(RazdelKeys2[i]);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                data.AddByte8(TryCount2[i]);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                data.AddByte16(TimeAuto2[i], Endianess.Little);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                data.AddByte16(TimeEntry2[i], Endianess.Little);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                data.AddByte16(TimeOn2[i], Endianess.Little);
            }

            for (int i = 0; i < ROW_COUNT; i++)
            {
                data.AddByte8(ModeOnShl[i]);
            }

            return data.Buffer;
        }

        // ---------------------------------------------------------------------
        protected override void OnSetVerDevice()
        {
            // Both flags start true, so any device type not listed below stays fully supported.
            IsSupportedByFirmware = true;
            IsTryCount2Supported = true;
            
            // For these three types the version limit applies only when the version is known. An
            // unknown version leaves the block supported.
            if (TypDevice == MirevelDeviceTyp.Mirag_M4_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 8, 97))
                {
                    IsSupportedByFirmware = false;
                    IsTryCount2Supported = false;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 8, 97))
                {
                    IsSupportedByFirmware = false;
                    IsTryCount2Supported = false;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                if (IsVerKnown() && IsVerBelow(1, 5, 1))
                {
                    IsSupportedByFirmware = false;
                    IsTryCount2Supported = false;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_02)
            {
                // For these types IsVerBelow is called without first checking IsVerKnown.
                if (IsVerBelow(1, 3, 1))
                {
                    IsSupportedByFirmware = false;
                    IsTryCount2Supported = false;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                IsSupportedByFirmware = true;
                IsTryCount2Supported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_01)
            {
                if (IsVerBelow(1, 1, 1))
                {
                    IsSupportedByFirmware = false;
                    IsTryCount2Supported = false;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                IsSupportedByFirmware = true;
                IsTryCount2Supported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
            {
                // For these types only IsTryCount2Supported can be cleared. IsSupportedByFirmware
                // stays true.
                if (IsVerBelow(1, 1, 1))
                {
                    IsTryCount2Supported = false;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
            {
                IsTryCount2Supported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
            {
                if (IsVerBelow(0, 0, 2))
                {
                    IsTryCount2Supported = false;
                }
            }
        }

        // ---------------------------------------------------------------------
        public void CheckKeysDefaultPartiteAfterDeserialize()
        {
            // Raises any key below the device type's partition start up to that start. Example:
            // with a start of 1, a key of 0 becomes 1, and keys of 1 or more are unchanged.
            int partitionStart = MirevelDeviceModelConst.GetPartitionStart(TypDevice);
            for (int i = 0; i < KEYS_COUNT; i++)
            {
                if (RazdelKeys2[i] < (byte)partitionStart)
                    RazdelKeys2[i] = (byte)partitionStart;
            }
        }
    }
}
