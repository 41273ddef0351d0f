/*
 * Holds a block of 12 DeviceBlockShl entries plus TimeEntry, Index, FlagPending, FlagPwr28V and
 * TimeAuto, and converts them to and from device bytes through the DeviceBlockBase hooks.
 * OnSetVerDevice decides, from device type and firmware version, which optional trailing fields
 * exist. OnWrite and OnRead then read or write exactly those fields, so the flags must be set
 * before a buffer is parsed or built. Value setters raise OnPropertyChanged only when the value
 * actually changes.
 */
using System;

namespace SolteRex {
    public class DeviceBlockShlsMars : DeviceBlockBase {
        public const double OPACITY_OFF = 0.3;
        public const double OPACITY_ON = 1.0;

        private byte _index;
        private ushort _timeEntry;
        private byte _flagPending;
        private DeviceBlockShl[] _shls;
        private byte _flagPwr28V;
        private ushort _timeAuto;

        public byte Index {
            get {
                return _index;
            }

            set {
                // Renumbers the entries from the block index: Index 12 gives Shls[0] to Shls[11]
                // the indices 13 to 24. The setter reads Shls, so Shls must already be allocated.
                if (_index != value) {
                    _index = value;
                    OnPropertyChanged("Index");

                    for (int i = 0; i < 12; ++i) {
                        Shls[i].Index = _index + i + 1;
                    }
                }
            }
        }

        public ushort TimeEntry {
            get {
                return _timeEntry;
            }

            set {
                if (_timeEntry != value) {
                    _timeEntry = value;
                    OnPropertyChanged("TimeEntry");
                }
            }
        }

        public byte FlagPending {
            get {
                return _flagPending;
            }

            set {
                if (_flagPending != value) {
                    _flagPending = value;
                    OnPropertyChanged("FlagPending");
                }
            }
        }

        public DeviceBlockShl[] Shls {
            get {
                return _shls;
            }

            set {
                _shls = value;
            }
        }

        /// <summary>
        /// This flag and the two other Is...Supported flags start true in the constructor and are
        /// reset by OnSetVerDevice. Each one adds its field to both the parsed and the built
        /// buffer.
        /// </summary>
        public bool IsFlagNotifySupported {
            get;
            set;
        }

        public byte FlagPwr28V {
            get {
                return _flagPwr28V;
            }

            set {
                if (_flagPwr28V != value) {
                    _flagPwr28V = value;
                    OnPropertyChanged("FlagPwr28V");
                }
            }
        }

        public bool IsFlagPwr28VSupported {
            get;
            set;
        }

        public ushort TimeAuto {
            get {
                return _timeAuto;
            }

            set {
                if (_timeAuto != value) {
                    _timeAuto = value;
                    OnPropertyChanged("TimeAuto");
                }
            }
        }

        public bool IsTimeAutoSupported {
            get;
            set;
        }

        public DeviceBlockShlsMars() : base(DeviceBlockBaseTyp.ShlsMars) {
            IsFlagNotifySupported = true;
            IsFlagPwr28VSupported = true;
            IsTimeAutoSupported = true;

            // Entries are numbered 1 to 12 directly, because Index stays at its default 0 and its
            // setter would not fire.
            Shls = new DeviceBlockShl[12];
            for (int i = 0; i < 12; ++i) {
                DeviceBlockShl deviceBlockShl = new DeviceBlockShl();
                deviceBlockShl.Index = i + 1;
                Shls[i] = deviceBlockShl;
            }
            TimeAuto = 240;
        }

        protected override void OnFactory() {
            TimeEntry = 0;
            // Renumbers the entries 1 to 12 only if Index was not already 0.
            Index = 0;
            for (int i = 0; i < 12; ++i) {
                Shls[i].Factory();
            }
            FlagPending = 0;
            FlagPwr28V = 0;
            TimeAuto = 240;
        }

        protected override bool OnWrite(byte[] buffer) {
            // Accepts only lengths made of a 3-byte header, 8, 10 or 12 two-byte configs and 0, 1,
            // 2 or 4 trailing bytes. With 8 entries that gives 19, 20, 21 or 23; 27 is taken as 10
            // entries with all trailing bytes; 28, 29 and 31 mean 12 entries. Any other length
            // returns false with nothing changed.
            if (
                    buffer.Length != 19 &&
                    buffer.Length != 20 &&
                    buffer.Length != 21 &&
                    buffer.Length != 23 &&
                    buffer.Length != 27 &&
                    buffer.Length != 28 &&
                    buffer.Length != 29 &&
                    buffer.Length != 31
                ) {
                return false;
            }

            int shlsCount;
            if (buffer.Length == 28 || buffer.Length == 29 || buffer.Length == 31) {
                shlsCount = 12;
            } else if (buffer.Length == 27) {
                shlsCount = 10;
            } else {
                shlsCount = 8;
            }

            ByteList bl = new ByteList(buffer);

            // Trailing fields are consumed according to the Is...Supported flags rather than the
            // length, so OnSetVerDevice must already have run for this device.
            TimeEntry = bl.GetByte16(Endianess.Little);
            Index = bl.GetByte8();
            // Entries beyond shlsCount keep their previous Cfg.
            for (int i = 0; i < shlsCount; ++i) {
                Shls[i].Cfg = bl.GetByte16(Endianess.Little);
            }

            if (IsFlagNotifySupported) {
                byte flagSlave = bl.GetByte8();
                // The wire byte is inverted: 0 sets FlagPending to 1, and any other value sets it
                // to 0.
                FlagPending = (flagSlave == 0 ? (byte)1 : (byte)0);
            }

            if (IsFlagPwr28VSupported) {
                FlagPwr28V = bl.GetByte8();
            }

            if (IsTimeAutoSupported) {
                TimeAuto = bl.GetByte16(Endianess.Little);
            }

            // Runs only after every field is read, and only for the entries that were actually
            // parsed.
            for (int i = 0; i < shlsCount; ++i) {
                Shls[i].DecideShlTypDetailed();
            }

            return true;
        }

        protected override byte[] OnRead() {
            // Capped at 12 because Shls holds 12 entries.
            int shlsCount = MirevelDeviceModelConst.GetShlsCount(TypDevice);
            if (shlsCount > 12) {
                shlsCount = 12;
            }

            // True when any entry is OFF and paused.
            bool needsEntering = false;
            for (int i = 0; i < MirevelDeviceModelConst.GetShlsCount(TypDevice); ++i) {
                if (Shls[i].Typ == MirevelShlTyp.OFF && Shls[i].Pause == true) {
                    needsEntering = true;
                    break;
                }
            }

            // A zero entry time is raised to 1 in that case; this changes the stored TimeEntry and
            // raises its change notification, not just the output.
            if (TimeEntry == 0 & needsEntering) {
                TimeEntry = 1;
            }

            ByteList bl = new ByteList();

            bl.AddByte16(TimeEntry, Endianess.Little);
            bl.AddByte8(Index);
            for (int i = 0; i < shlsCount; ++i) {
                bl.AddByte16(Shls[i].Cfg, Endianess.Little);
            }

            if (IsFlagNotifySupported) {
                // Inverse of the mapping in OnWrite, so a round trip keeps FlagPending.
                bl.AddByte8(FlagPending == 0 ? (byte)1 : (byte)0);
            }

            if (IsFlagPwr28VSupported) {
                bl.AddByte8(FlagPwr28V);
            }

            if (IsTimeAutoSupported) {
                bl.AddByte16(TimeAuto, Endianess.Little);
            }

            return bl.Buffer;
        }

        /// <summary>
        /// SKP_08_02 keeps only the notify byte, and only when the version is unknown or not below
        /// 2.2.0. SKP_08_03 and SKP_12_01 always keep it, and add FlagPwr28V and TimeAuto from
        /// 1.1.1 and 1.2.1, or from 1.2.1 and 1.4.1. SKP_ZE keeps all three, and any other type
        /// keeps only the notify byte. An unknown version turns every version-dependent flag on.
        /// </summary>
        protected override void OnSetVerDevice() {
            if (TypDevice == MirevelDeviceTyp.SKP_08_02) {
                if (IsVerKnown() && IsVerBelow(2, 2, 0)) {
                    IsFlagNotifySupported = false;
                } else {
                    IsFlagNotifySupported = true;
                }
                IsFlagPwr28VSupported = false;
                IsTimeAutoSupported = false;
            } else if (TypDevice == MirevelDeviceTyp.SKP_08_03) {
                IsFlagNotifySupported = true;
                if (IsVerKnown() && IsVerBelow(1, 1, 1)) {
                    IsFlagPwr28VSupported = false;
                } else {
                    IsFlagPwr28VSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 2, 1)) {
                    IsTimeAutoSupported = false;
                } else {
                    IsTimeAutoSupported = true;
                }
            } else if (TypDevice == MirevelDeviceTyp.SKP_12_01) {
                IsFlagNotifySupported = true;
                if (IsVerKnown() && IsVerBelow(1, 2, 1)) {
                    IsFlagPwr28VSupported = false;
                } else {
                    IsFlagPwr28VSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 4, 1)) {
                    IsTimeAutoSupported = false;
                } else {
                    IsTimeAutoSupported = true;
                }
            } else if (TypDevice == MirevelDeviceTyp.SKP_ZE) {
                IsFlagNotifySupported = true;
                IsFlagPwr28VSupported = true;
                IsTimeAutoSupported = true;
            } else {
                IsFlagNotifySupported = true;
                IsFlagPwr28VSupported = false;
                IsTimeAutoSupported = false;
            }
        }
    }
}
