/*
 * Holds the configuration of 16 Shl entries plus a shared header (index, entry time, pending flag,
 * power type and two timers) and converts it to and from a device image. OnWrite parses a 16-byte
 * header, then 16 little-endian Cfg words, then 16 CfgEx bytes, and refreshes each entry's
 * detailed type. OnRead normalizes every entry's flags before writing the same layout back.
 * OnFactory applies device-specific defaults, OnSetVerDevice sets two capability flags from type
 * and version, and setting Index renumbers the entries.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockShls : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 6;
        public const double OPACITY_OFF = 0.3;
        public const double OPACITY_ON = 1.0;

        public const string RUBEZH_TYP_GUARD_ZONE = "Охранная";
        public const string RUBEZH_TYP_FIRE_ZONE = "Пожарная";

        public const string SHL_TYP_GUARD_INPUT = "Охранный вход";
        public const string SHL_TYP_FIRE_INPUT = "Пожарный ";


        /// <summary>
        /// Base index of this group; entry i gets Index + i + 1.
        /// </summary>
        private byte _index;
        private ushort _timeEntry;
        private byte _flagPending;
        private MirevelShlPowerTyp _powerTyp;
        private ushort _timeAuto;
        private ushort _timeCheck;

        private byte[] _reserved;
        private DeviceBlockShl[] _shls;

        public byte Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;    // итоговый индекс ШЛ из рабочей таблицы (Только для ПК) 

                    OnPropertyChanged("Index");

                    // Renumbers all 16 entries from the new base; for example, Index 16 gives
                    // entries 17 to 32. Assigning the current value again skips this loop.
                    for (int i = 0; i < 16; i++)
                    {
                        Shls[i].Index = (_index + (i + 1));
                    }

                }
            }
        }

        /// <summary>
        /// Header setters notify only when the value actually changes.
        /// </summary>
        public ushort TimeEntry
        {
            get { return _timeEntry; }
            set
            {
                if (_timeEntry != value)
                {
                    _timeEntry = value;
                    OnPropertyChanged("TimeEntry");
                }

            }
        }

        public byte FlagPending
        {
            get { return _flagPending; }
            set
            {
                if (_flagPending != value)
                {
                    _flagPending = value;
                    OnPropertyChanged("FlagPending");
                }

            }
        }

        public MirevelShlPowerTyp PowerTyp
        {
            get { return _powerTyp; }
            set
            {
                if (_powerTyp != value)
                {
                    _powerTyp = value;
                    OnPropertyChanged("PowerTyp");
                }
            }
        }

        public ushort TimeAuto
        {
            get { return _timeAuto; }
            set
            {
                if (_timeAuto != value)
                {
                    _timeAuto = value;
                    OnPropertyChanged("TimeAuto");
                }
            }
        }

        public ushort TimeCheck
        {
            get { return _timeCheck; }
            set
            {
                if (_timeCheck != value)
                {
                    _timeCheck = value;
                    OnPropertyChanged("TimeCheck");
                }
            }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }

        public DeviceBlockShl[] Shls
        {
            get { return _shls; }
            set
            {
                _shls = value;
            }
        }


        /// <summary>
        /// Both capability flags start false in the constructor and are only changed by
        /// OnSetVerDevice.
        /// </summary>
        public bool IsFlagPwr28VSupported { get; set; }

        public bool IsShlTypNoneSupported { get; set; }

        public DeviceBlockShls()
            : base(DeviceBlockBaseTyp.Shls)
        {
            // Reserved starts as six zero bytes, so OnRead always has a reserved block to write.
            Reserved = new byte[RESERVED_SIZE];

            // Entries are created once and numbered 1 to 16 here directly, because _index starts
            // at 0 and the Index setter would not run its renumbering loop.
            Shls = new DeviceBlockShl[16];

            for (int i = 0; i < 16; i++)
            {
                DeviceBlockShl shl = new DeviceBlockShl();
                shl.Index = i + 1;

                Shls[i] = shl;
            }

            // Same timer defaults as OnFactory uses.
            TimeAuto = 240;
            TimeCheck = 30;

            IsFlagPwr28VSupported = false;

            IsShlTypNoneSupported = false;
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];

            // Setting Index to 0 renumbers the entries to 1–16 only if Index was nonzero before;
            // otherwise their current indices stay.
            Index = 0;
            TimeEntry = 0;
            FlagPending = 0;

            // Mirag_A4_03 defaults to the V28 power type, and OnRead also writes V28 for it
            // whatever PowerTyp holds.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
                PowerTyp = MirevelShlPowerTyp.V28;
            else
                PowerTyp = MirevelShlPowerTyp.Auto;

            TimeAuto = 240;
            TimeCheck = 30;

            // Each entry's factory reset clears Cfg and CfgEx and sets its detailed type to Guard.
            // The device-specific defaults below are applied on top of that.
            for (int i = 0; i < 16; i++)
            {
                Shls[i].Factory();
            }

            // FX210, FX410 and FX810 share one default layout, and entry 0 gets only the Pause
            // flag.
            if ((TypDevice == MirevelDeviceTyp.STEMAX_FX210) || (TypDevice == MirevelDeviceTyp.STEMAX_FX410) ||
                (TypDevice == MirevelDeviceTyp.STEMAX_FX810))
            {
                Shls[0].Pause = true;

                // Entries 1 to 7 become Fire entries. The Typ setter stores policy One and clears
                // everything else, so TwoSmoke must be set after it. DecideShlTypDetailed is
                // needed because the Guard value cached by Factory is not Unknow and would not
                // refresh on its own.
                for (int i = 1; i < 8; i++)
                {
                    Shls[i].Typ = MirevelShlTyp.Fire;
                    Shls[i].Policy = MirevelShlPolicy.TwoSmoke;
                    Shls[i].DecideShlTypDetailed();
                }
            }

            if ((TypDevice == MirevelDeviceTyp.STEMAX_RX410))
            {
                // Entry 4 becomes FirePcn and entry 5 a Guard entry with the Kts mark plus Auto
                // and Always. Typ is set first on each because it clears the rest of the
                // configuration.
                Shls[4].Typ = MirevelShlTyp.FirePcn;
                Shls[4].DecideShlTypDetailed();
                Shls[5].Typ = MirevelShlTyp.Guard;
                Shls[5].IsMark_Kts = true;
                Shls[5].Auto = true;
                Shls[5].Always = true;
                Shls[5].DecideShlTypDetailed();
            }
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bufferList = new ByteList(buffer);

            // Header layout, 16 bytes in all: version 1, index 1, entry time 2, pending flag 1,
            // power type 1, TimeAuto 2, TimeCheck 2, reserved 6. Multi-byte values are
            // little-endian.
            Version = bufferList.GetByte8();
            // Assigning Index here renumbers the entries when the value differs from the current
            // one.
            Index = bufferList.GetByte8();
            TimeEntry = bufferList.GetByte16(Endianess.Little);
            FlagPending = bufferList.GetByte8();
            PowerTyp = (MirevelShlPowerTyp)bufferList.GetByte8();

            TimeAuto = bufferList.GetByte16(Endianess.Little);
            TimeCheck = bufferList.GetByte16(Endianess.Little);

            // The six reserved bytes are kept and written back unchanged by OnRead.
            Reserved = bufferList.GetBuffer(RESERVED_SIZE);

            // All 16 Cfg words come first, followed by all 16 CfgEx bytes, not interleaved per
            // entry. The whole image is 16 + 32 + 16 = 64 bytes.
            for (int i = 0; i < 16; i++)
            {
                Shls[i].Cfg = bufferList.GetByte16(Endianess.Little);
            }

            for (int i = 0; i < 16; i++)
            {
                Shls[i].CfgEx = bufferList.GetByte8();
            }

            // Cfg and CfgEx were assigned directly, so the cached detailed types are recomputed
            // from the new bits.
            for (int i = 0; i < 16; i++)
            {
                Shls[i].DecideShlTypDetailed();
            }

            return true;
        }

        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(Version);
            buffer.AddByte8(Index);
            buffer.AddByte16(TimeEntry, Endianess.Little);
            buffer.AddByte8(FlagPending);

            // For Mirag_A4_03 the image always carries V28, while the PowerTyp property itself is
            // left unchanged.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
                buffer.AddByte8((byte)MirevelShlPowerTyp.V28);
            else
                buffer.AddByte8((byte)PowerTyp);

            buffer.AddByte16(TimeAuto, Endianess.Little);
            buffer.AddByte16(TimeCheck, Endianess.Little);
            buffer.AddBufferLimited(Reserved, RESERVED_SIZE);

            // This loop changes the entries themselves before packing, so producing the image also
            // alters the in-memory configuration.
            for (int i = 0; i < 16; i++)
            {
                // Any marked entry (Kts, Water or Gas) is forced to Auto and Always, which then
                // also makes it lose Sched below.
                if (Shls[i].IsMark_Kts || Shls[i].IsMark_Water || Shls[i].IsMark_Gas)
                {
                    Shls[i].Auto = true;
                    Shls[i].Always = true;
                }

                // Night is kept only for Mirag_A4_02, Mirag_AXR_01, Mirag_AX4_01 and STEMAX_RX410.
                // For every other device, bit 6 of the high Cfg byte is cleared, and that also
                // applies to an entry whose high byte holds a Policy value.
                if ((TypDevice != MirevelDeviceTyp.Mirag_A4_02) && (TypDevice != MirevelDeviceTyp.Mirag_AXR_01) &&
                    (TypDevice != MirevelDeviceTyp.Mirag_AX4_01) && (TypDevice != MirevelDeviceTyp.STEMAX_RX410))
                {
                    Shls[i].Night = false;
                }

                // Auto and Always take precedence over Sched. An entry with Auto set ends with
                // Sched off, and one with Sched and neither flag keeps Sched, so the result never
                // has Sched together with Auto or Always.
                if (Shls[i].Auto || Shls[i].Always)
                    Shls[i].Sched = false;

                if (Shls[i].Sched)
                {
                    Shls[i].Auto = false;
                    Shls[i].Always = false;
                }
            }

            // Written in the same grouped order that OnWrite expects.
            for (int i = 0; i < 16; i++)
            {
                buffer.AddByte16(Shls[i].Cfg, Endianess.Little);
            }

            for (int i = 0; i < 16; i++)
            {
                buffer.AddByte8(Shls[i].CfgEx);
            }

            return buffer.Buffer;
        }

        protected override void OnSetVerDevice()
        {
            // Each listed device type sets both capability flags. Versions are compared only when
            // known, so an unknown version counts as new firmware and turns the version-gated
            // flags on. Example: STEMAX_MX810 at 1.0.0 is not below 0.0.6 but is below 1.5.10, so
            // it gets 28 V support without the None type.
            if (TypDevice == MirevelDeviceTyp.STEMAX_MX810)
            {
                //0.0.6
                if (IsVerKnown() && IsVerBelow(0, 0, 6))
                {
                    IsFlagPwr28VSupported = false;
                }
                else
                {
                    IsFlagPwr28VSupported = true;
                }

                //1.5.10
                if (IsVerKnown() && IsVerBelow(1, 5, 10))
                {
                    IsShlTypNoneSupported = false;
                }
                else
                {
                    IsShlTypNoneSupported = true;
                }
            }
            else
                if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
                {
                    // STEMAX_ESP, and further down STEMAX_MX840, get both flags regardless of
                    // version.
                    IsFlagPwr28VSupported = true;
                    IsShlTypNoneSupported = true;
                }
                else
                    if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
                    {
                        // MX820 and the FX group always have the 28 V flag; only the None type is
                        // gated by version, at 1.2.3 and 1.0.7 respectively.
                        IsFlagPwr28VSupported = true;

                        //1.2.3
                        if (IsVerKnown() && IsVerBelow(1, 2, 3))
                        {
                            IsShlTypNoneSupported = false;
                        }
                        else
                        {
                            IsShlTypNoneSupported = true;
                        }
                    }
                    else
                        if ((TypDevice == MirevelDeviceTyp.STEMAX_FX810) || (TypDevice == MirevelDeviceTyp.STEMAX_FX410) ||
                            (TypDevice == MirevelDeviceTyp.STEMAX_FX210))
                        {
                            IsFlagPwr28VSupported = true;

                            //1.0.7
                            if (IsVerKnown() && IsVerBelow(1, 0, 7))
                            {
                                IsShlTypNoneSupported = false;
                            }
                            else
                            {
                                IsShlTypNoneSupported = true;
                            }
                        }
                        else
                            if (TypDevice == MirevelDeviceTyp.Mirag_M8_03)
                            {
                                IsFlagPwr28VSupported = false;

                                //1.12
                                if (IsVerKnown() && IsVerBelow(1, 12, 99))
                                {
                                    // The threshold passed here is 1.12.99, not 1.12.0, so the
                                    // whole 1.12 series up to patch 99 is compared against it.
                                    IsShlTypNoneSupported = false;
                                }
                                else
                                {
                                    IsShlTypNoneSupported = true;
                                }
                            }
                            else
                                if (TypDevice == MirevelDeviceTyp.Mirag_M8_04)
                                {
                                    // Mirag_M8_04 always has the 28 V flag and gets the None type
                                    // from 0.0.5 on, when the version is known.
                                    IsFlagPwr28VSupported = true;

                                    //0.0.5
                                    if (IsVerKnown() && IsVerBelow(0, 0, 5))
                                    {
                                        IsShlTypNoneSupported = false;
                                    }
                                    else
                                    {
                                        IsShlTypNoneSupported = true;
                                    }
                                }
                                else
                                    if (TypDevice == MirevelDeviceTyp.STEMAX_RX410)
                                    {
                                        IsFlagPwr28VSupported = false;

                                        IsShlTypNoneSupported = true;
                                        // Runs the OnSetTypDevice override, whose body in this
                                        // class is empty.
                                        OnSetTypDevice(MirevelDeviceTyp.STEMAX_RX410);
                                    }
                                    else
                                        if (TypDevice == MirevelDeviceTyp.STEMAX_SX410)
                                        {
                                            IsFlagPwr28VSupported = false;

                                            //1.8.2
                                            if (IsVerKnown() && IsVerBelow(1, 8, 2))
                                            {
                                                IsShlTypNoneSupported = false;
                                            }
                                            else
                                            {
                                                IsShlTypNoneSupported = true;
                                            }
                                        }
                                        else
                                            if (TypDevice == MirevelDeviceTyp.STEMAX_SX510)
                                            {
                                                IsFlagPwr28VSupported = false;

                                                // STEMAX_SX510, STEMAX_SX812, STEMAX_TX440 and
                                                // Mirag_A8_05 support the None type at any version
                                                // but never the 28 V flag.
                                                IsShlTypNoneSupported = true;
                                            }
                                            else
                                                if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
                                                {
                                                    IsFlagPwr28VSupported = false;

                                                    //1.5.3
                                                    if (IsVerKnown() && IsVerBelow(1, 5, 3))
                                                    {
                                                        IsShlTypNoneSupported = false;
                                                    }
                                                    else
                                                    {
                                                        IsShlTypNoneSupported = true;
                                                    }
                                                }
                                                else
                                                    if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
                                                    {
                                                        IsFlagPwr28VSupported = false;

                                                        IsShlTypNoneSupported = true;
                                                    }
                                                    else
                                                        if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
                                                        {
                                                            IsFlagPwr28VSupported = false;

                                                            //1.4.2
                                                            if (IsVerKnown() && IsVerBelow(1, 4, 2))
                                                            {
                                                                IsShlTypNoneSupported = false;
                                                            }
                                                            else
                                                            {
                                                                IsShlTypNoneSupported = true;
                                                            }
                                                        }
                                                        else
                                                            if (TypDevice == MirevelDeviceTyp.Mirag_S4)
                                                            {
                                                                IsFlagPwr28VSupported = false;

                                                                //1.0.1
                                                                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                                                                {
                                                                    IsShlTypNoneSupported = false;
                                                                }
                                                                else
                                                                {
                                                                    IsShlTypNoneSupported = true;
                                                                }
                                                            }
                                                            else
                                                                if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
                                                                {
                                                                    IsFlagPwr28VSupported = true;
                                                                    IsShlTypNoneSupported = true;
                                                                }
                                                                else
                                                                    if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
                                                                    {
                                                                        IsFlagPwr28VSupported = false;
                                                                        IsShlTypNoneSupported = true;
                                                                    }
                                                                    else
                                                                        if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
                                                                        {
                                                                            IsFlagPwr28VSupported = false;

                                                                            //1.1.1
                                                                            if (IsVerKnown() && IsVerBelow(1, 1, 1))
                                                                            {
                                                                                IsShlTypNoneSupported = false;
                                                                            }
                                                                            else
                                                                            {
                                                                                IsShlTypNoneSupported = true;
                                                                            }
                                                                        }
                                                                        else
                                                                            if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
                                                                            {
                                                                                IsFlagPwr28VSupported = false;

                                                                                //1.0.1
                                                                                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                                                                                {
                                                                                    IsShlTypNoneSupported = false;
                                                                                }
                                                                                else
                                                                                {
                                                                                    IsShlTypNoneSupported = true;
                                                                                }
                                                                            }
                                                                            else
                                                                                if (TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                                                                                {
                                                                                    IsFlagPwr28VSupported = false;

                                                                                    IsShlTypNoneSupported = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Any device type not listed above gets neither
                                                                                    // capability.
                                                                                    IsFlagPwr28VSupported = false;

                                                                                    IsShlTypNoneSupported = false;
                                                                                }
        }

        /// <summary>
        /// Empty override: a change of device type triggers no adjustment in this block.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
        }

    }
}
