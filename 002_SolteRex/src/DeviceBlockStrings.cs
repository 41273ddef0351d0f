/*
 * Keeps a device's text labels and exchanges them with a block made of a version byte, a reserved
 * area and 256 terminated strings in a fixed slot order. OnRead places each property into its slot
 * of a 256-entry table, leaves the remaining slots empty, packs the table and cuts the result to
 * Size when it is longer. OnWrite walks the same 256 slots of an incoming buffer and copies only
 * the mapped slots back into the properties. OnSetVerDevice decides only whether the balance
 * prefix strings are supported; it does not change the layout.
 */
using System;
using System.Text;

namespace SolteRex
{
    public class DeviceBlockStrings : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 7;
        /// <summary>
        /// Every one of these slots is always written and read, whether or not a property maps to
        /// it.
        /// </summary>
        private const int STRING_COUNT = 256;
        private const int USER_COUNT = 8;
        private const int OUTPUT_COUNT = 4;
        /// <summary>
        /// TEMP_COUNT covers slots 22-26. TEMP_COUNT_5_31 covers the 27 slots that start at
        /// STRING_INDEX_TELEM_5, which is 140 through 166.
        /// </summary>
        public const int TEMP_COUNT = 5;
        public const int TEMP_COUNT_5_31 = 27;
        private const int RAZDEL_COUNT = 8;
        /// <summary>
        /// Starting at slot 36, the 76 entries fill slots 36 through 111.
        /// </summary>
        public const int SHL_COUNT = 76;

        private const int STRING_DEVICE = 0;
        private const int STRING_RESERVED_1 = 1;
        private const int STRING_RESERVED_2 = 2;
        private const int STRING_RESERVED_3 = 3;
        private const int STRING_RESERVED_4 = 4;
        private const int STRING_RESERVED_5 = 5;
        /// <summary>
        /// Slots 6 and 7 belong to network 1 and slots 8 and 9 to network 2. The balance properties
        /// without a Net suffix map to network 2.
        /// </summary>
        private const int STRING_BALANCE_NET1_PREFIX = 6;
        private const int STRING_BALANCE_NET1_MINUS = 7;
        private const int STRING_BALANCE_NET2_PREFIX = 8;
        private const int STRING_BALANCE_NET2_MINUS = 9;
        private const int STRING_GARNOVEL_INDEX_USER_0 = 10;
        private const int STRING_GARNOVEL_INDEX_USER_1 = 11;
        private const int STRING_GARNOVEL_INDEX_USER_2 = 12;
        private const int STRING_GARNOVEL_INDEX_USER_3 = 13;
        private const int STRING_GARNOVEL_INDEX_USER_4 = 14;
        private const int STRING_GARNOVEL_INDEX_USER_5 = 15;
        private const int STRING_GARNOVEL_INDEX_USER_6 = 16;
        private const int STRING_GARNOVEL_INDEX_USER_7 = 17;
        private const int STRING_GARNOVEL_INDEX_OUT_0 = 18;
        private const int STRING_GARNOVEL_INDEX_OUT_1 = 19;
        private const int STRING_GARNOVEL_INDEX_OUT_2 = 20;
        private const int STRING_GARNOVEL_INDEX_OUT_3 = 21;
        private const int STRING_GARNOVEL_INDEX_TMP_0 = 22;
        private const int STRING_GARNOVEL_INDEX_TMP_1 = 23;
        private const int STRING_GARNOVEL_INDEX_TMP_2 = 24;
        private const int STRING_GARNOVEL_INDEX_TMP_3 = 25;
        private const int STRING_GARNOVEL_INDEX_TMP_4 = 26;
        public const int STRING_INDEX_RAZDEL_0 = 27;
        private const int STRING_INDEX_RAZDEL_1 = 28;
        private const int STRING_INDEX_RAZDEL_2 = 29;
        private const int STRING_INDEX_RAZDEL_3 = 30;
        private const int STRING_INDEX_RAZDEL_4 = 31;
        private const int STRING_INDEX_RAZDEL_5 = 32;
        private const int STRING_INDEX_RAZDEL_6 = 33;
        private const int STRING_INDEX_RAZDEL_7 = 34;
        private const int STRING_INDEX_RAZDEL_8 = 35;
        private const int STRING_GARNOVEL_INDEX_SHL_0 = 36;
        public const int STRING_GARNOVEL_INDEX_SHL_1 = 37;
        private const int STRING_INDEX_OUT_4 = 112;
        private const int STRING_INDEX_OUT_31 = 139;
        public const int STRING_INDEX_TELEM_5 = 140;
        private const int STRING_INDEX_TELEM_31 = 166;


        private byte[] _reserved;
        private string _device;
        private string _balanceIndexWordNet1;

        private string _balanceIndexMinusNet1;
        private string _balanceIndexWord;
        private string _balanceIndexMinus;
        private string[] _users;
        private string[] _outputs;
        private string[] _temps;
        private string[] _razdels;
        private string[] _shls;
        private string[] _temps_5_31;

        public byte[] Reserved
        {
            get
            {
                return _reserved;
            }
            set
            {
                _reserved = value;
            }
        }

        public string Device
        {
            get
            {
                return _device;
            }
            set
            {
                _device = value;
            }
        }

        public string[] Users
        {
            get
            {
                return _users;
            }
            set
            {
                _users = value;
            }
        }

        public string[] Outputs
        {
            get
            {
                return _outputs;
            }
            set
            {
                _outputs = value;
            }
        }

        public string[] Temps
        {
            get
            {
                return _temps;
            }
            set
            {
                _temps = value;
            }
        }

        public string[] Razdels
        {
            get
            {
                return _razdels;
            }
            set
            {
                _razdels = value;
            }
        }

        public string[] Shls
        {
            get
            {
                return _shls;
            }
            set
            {
                _shls = value;
            }
        }

        public string BalanceIndexWord
        {
            get
            {
                return _balanceIndexWord;
            }
            set
            {
                _balanceIndexWord = value;
            }
        }

        public string BalanceIndexMinus
        {
            get
            {
                return _balanceIndexMinus;
            }
            set
            {
                _balanceIndexMinus = value;
            }
        }

        public string BalanceIndexWordNet1
        {
            get
            {
                return _balanceIndexWordNet1;
            }
            set
            {
                _balanceIndexWordNet1 = value;
            }
        }

        public string BalanceIndexMinusNet1
        {
            get
            {
                return _balanceIndexMinusNet1;
            }
            set
            {
                _balanceIndexMinusNet1 = value;
            }
        }

        /// <summary>
        /// Set by OnSetVerDevice and not serialized. OnRead writes the balance strings whether or
        /// not this flag is true.
        /// </summary>
        public bool IsBalancePrefixSupported { get; set; }

        public string[] Temps_5_31
        {
            get
            {
                return _temps_5_31;
            }
            set
            {
                _temps_5_31 = value;
            }
        }


        /// <summary>
        /// Allocates each array at its fixed count but leaves Device and the array entries null;
        /// only the four balance strings start as empty. OnRead reads the Length of every slot
        /// string, so OnFactory or OnWrite must fill the entries before the first OnRead.
        /// </summary>
        public DeviceBlockStrings()
            : base(DeviceBlockBaseTyp.Strings)
        {
            Reserved = new byte[RESERVED_SIZE];
            Users = new string[USER_COUNT];
            Outputs = new string[OUTPUT_COUNT];
            Temps = new string[TEMP_COUNT];
            Razdels = new string[RAZDEL_COUNT];
            Shls = new string[SHL_COUNT];
            Temps_5_31 = new string[TEMP_COUNT_5_31];

            BalanceIndexWordNet1 = "";
            BalanceIndexMinusNet1 = "";
            BalanceIndexWord = "";
            BalanceIndexMinus = "";

            IsBalancePrefixSupported = true;
        }

        /// <summary>
        /// Sets every string to empty, so that each slot packs as a lone terminator. Version is not
        /// touched here.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Device = "";
            for (int i = 0; i < USER_COUNT; i++)
            {
                Users[i] = "";
            }
            for (int i = 0; i < OUTPUT_COUNT; i++)
            {
                Outputs[i] = "";
            }
            for (int i = 0; i < TEMP_COUNT; i++)
            {
                Temps[i] = "";
            }
            for (int i = 0; i < RAZDEL_COUNT; i++)
            {
                Razdels[i] = "";
            }
            for (int i = 0; i < SHL_COUNT; i++)
            {
                Shls[i] = "";
            }
            for (int i = 0; i < TEMP_COUNT_5_31; i++)
            {
                Temps_5_31[i] = "";
            }

            BalanceIndexWordNet1 = "";
            BalanceIndexMinusNet1 = "";
            BalanceIndexWord = "";
            BalanceIndexMinus = "";
        }

        /// <summary>
        /// Builds the slot table: all 256 slots start empty and each mapped property then
        /// overwrites its own slot. A slot that no property maps to is always sent as an empty
        /// string.
        /// </summary>
        protected override byte[] OnRead()
        {
            string[] strings = new string[STRING_COUNT];
            for (int i = 0; i < STRING_COUNT; i++)
            {
                strings[i] = "";
            }

            strings[STRING_DEVICE] = Device;
            strings[STRING_BALANCE_NET1_PREFIX] = BalanceIndexWordNet1;
            strings[STRING_BALANCE_NET1_MINUS] = BalanceIndexMinusNet1;
            strings[STRING_BALANCE_NET2_PREFIX] = BalanceIndexWord;
            strings[STRING_BALANCE_NET2_MINUS] = BalanceIndexMinus;
            // Each array is copied into consecutive slots from its base index; for example,
            // Users[3] goes to slot 10 + 3 = 13. Each array must hold at least its count of
            // entries.
            for (int i = 0; i < USER_COUNT; i++)
            {
                strings[STRING_GARNOVEL_INDEX_USER_0 + i] = Users[i];
            }
            for (int i = 0; i < OUTPUT_COUNT; i++)
            {
                strings[STRING_GARNOVEL_INDEX_OUT_0 + i] = Outputs[i];
            }
            for (int i = 0; i < TEMP_COUNT; i++)
            {
                strings[STRING_GARNOVEL_INDEX_TMP_0 + i] = Temps[i];
            }
            for (int i = 0; i < RAZDEL_COUNT; i++)
            {
                strings[STRING_INDEX_RAZDEL_0 + i] = Razdels[i];
            }
            for (int i = 0; i < SHL_COUNT; i++)
            {
                strings[STRING_GARNOVEL_INDEX_SHL_0 + i] = Shls[i];
            }

            for (int i = 0; i < TEMP_COUNT_5_31; i++)
            {
                strings[STRING_INDEX_TELEM_5 + i] = Temps_5_31[i];
            }

            // The header is one version byte followed by the reserved bytes, so the first string
            // starts at byte 8.
            ByteList lst = new ByteList();
            lst.AddByte8(Version); // 1
            lst.AddBufferLimited(Reserved, RESERVED_SIZE); // 1 + 7 = 8
            for (int i = 0; i < STRING_COUNT; i++)
            {
                string s = strings[i];
                // Each string is given a length one greater than its character count to make room
                // for the terminator, so an empty slot is passed length 1.
                lst.AddStringEncodingDefault(s, s.Length + 1); // сразу считает терминатор
            }

            byte[] buf = lst.Buffer;
            // If the packed data exceeds the block Size, the buffer is cut to Size bytes and its
            // last byte set to 0, so the string cut at the end still ends in a terminator. For
            // example, with Size 1000 and 1030 packed bytes, bytes 0-999 are kept and byte 999 is
            // zeroed.
            if (buf.Length > Size)
            {
                buf = Mem.Clone(buf, 0, Size);
                buf[Size - 1] = 0;
            }
            return buf;
        }

        /// <summary>
        /// Mirrors OnRead. It reads the 8-byte header, then 256 strings in slot order, and copies
        /// only the mapped slots back into properties. It always returns true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);
            Version = lst.GetByte8(); // 1
            Reserved = lst.GetBuffer(RESERVED_SIZE); // 1 + 7 = 8

            string[] strings = new string[STRING_COUNT];
            for (int i = 0; i < STRING_COUNT; i++)
            {
                // Reads up to the terminator without a fixed length. The offset is then moved past
                // the terminator, also for an empty string, while it is still inside the buffer.
                strings[i] = lst.GetString(0, null);
                if (lst.Offset < buffer.Length)
                {
                    lst.Offset++;
                }
            }

            // Slots are taken at the same indices that OnRead uses, so changing an index constant
            // moves the field in both directions at once.
            Device = strings[STRING_DEVICE];
            BalanceIndexWordNet1 = strings[STRING_BALANCE_NET1_PREFIX];
            BalanceIndexMinusNet1 = strings[STRING_BALANCE_NET1_MINUS];
            BalanceIndexWord = strings[STRING_BALANCE_NET2_PREFIX];
            BalanceIndexMinus = strings[STRING_BALANCE_NET2_MINUS];
            for (int i = 0; i < USER_COUNT; i++)
            {
                Users[i] = strings[STRING_GARNOVEL_INDEX_USER_0 + i];
            }
            for (int i = 0; i < OUTPUT_COUNT; i++)
            {
                Outputs[i] = strings[STRING_GARNOVEL_INDEX_OUT_0 + i];
            }
            for (int i = 0; i < TEMP_COUNT; i++)
            {
                Temps[i] = strings[STRING_GARNOVEL_INDEX_TMP_0 + i];
            }
            for (int i = 0; i < RAZDEL_COUNT; i++)
            {
                Razdels[i] = strings[STRING_INDEX_RAZDEL_0 + i];
            }
            for (int i = 0; i < SHL_COUNT; i++)
            {
                Shls[i] = strings[STRING_GARNOVEL_INDEX_SHL_0 + i];
            }
            for (int i = 0; i < TEMP_COUNT_5_31; i++)
            {
                Temps_5_31[i] = strings[STRING_INDEX_TELEM_5 + i];
            }

            return true;
        }

        /// <summary>
        /// Several types always support balance prefixes. For the other listed types, support is
        /// off only when the version is known and IsVerBelow reports it below the given triple, so
        /// an unknown version counts as supported. Any type not listed gets false, although the
        /// constructor starts the flag as true.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_03 || TypDevice == MirevelDeviceTyp.Mirag_A4_04
                || TypDevice == MirevelDeviceTyp.Mirag_A8_04 || TypDevice == MirevelDeviceTyp.Mirag_A8_05
                || TypDevice == MirevelDeviceTyp.STEMAX_MX840
                || TypDevice == MirevelDeviceTyp.Mirag_M8_04 || TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_02)
            {
                // Example: for a known version where IsVerBelow(1, 4, 3) is true, the result is
                // false; for an unknown version, or when the check is false, the result is true.
                if (IsVerKnown() && IsVerBelow(1, 4, 3)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 2, 3)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                if (IsVerKnown() && IsVerBelow(0, 0, 2)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AXR_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 4)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 0, 5)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 9)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
            {
                if (IsVerKnown() && IsVerBelow(0, 0, 5)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410)
            {
                if (IsVerKnown() && IsVerBelow(1, 6, 1)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX510)
            {
                // Branches like this one set true with no version check.
                IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 2, 1)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
            {
                IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 1)) IsBalancePrefixSupported = false;
                else IsBalancePrefixSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
            {
                IsBalancePrefixSupported = true;
            }
            else
            {
                IsBalancePrefixSupported = false;
            }
        }
    }
}
