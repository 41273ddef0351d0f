/*
 * Converts device configuration blocks to and from byte buffers. DeviceBlockStrings packs a
 * version byte, seven reserved bytes and a table of 256 strings. Named groups such as the device
 * name, balance words, users, outputs, temps, razdels and shls sit in fixed slots, and OnRead and
 * OnWrite use the same slot numbers so a round trip restores each value. DeviceBlockRs485 holds 32
 * four-byte DeviceBlockRs485Device records and writes them only up to the first all-zero one.
 * OnSetVerDevice sets IsBalancePrefixSupported from device type and firmware version, and
 * CommonBlockOutput just holds the settings of one output.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockStrings : DeviceBlockBase
    {
        /// <summary>
        /// The constructor, OnFactory, OnRead and OnWrite repeat 7, 8, 4, 5 and 8 as literals, and
        /// only SHL_COUNT and STRING_COUNT are used by name, so a count changed here has to be
        /// changed at those places too.
        /// </summary>
        private const int RESERVED_SIZE = 7;
        private const int STRING_COUNT = 256;
        private const int USER_COUNT = 8;
        private const int OUTPUT_COUNT = 4;
        private const int TEMP_COUNT = 5;
        private const int RAZDEL_COUNT = 8;
        private const int SHL_COUNT = 76;
        /// <summary>
        /// Slot map of the 256-entry table: 0 device, 1 to 5 left empty, 6 to 9 the four balance
        /// strings, 10 to 17 users, 18 to 21 outputs, 22 to 26 temps, 27 to 34 razdels, and 36 to
        /// 111 shls (36 + 75). OnRead never fills slot 35 or slots 112 to 255, and OnWrite ignores
        /// them.
        /// </summary>
        private const int STRING_DEVICE = 0;
        private const int STRING_RESERVED_1 = 1;
        private const int STRING_RESERVED_2 = 2;
        private const int STRING_RESERVED_3 = 3;
        private const int STRING_RESERVED_4 = 4;
        private const int STRING_RESERVED_5 = 5;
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
        private const int STRING_GARNOVEL_INDEX_SHL_2 = 38;
        private const int STRING_GARNOVEL_INDEX_SHL_3 = 39;
        private const int STRING_GARNOVEL_INDEX_SHL_4 = 40;
        private const int STRING_GARNOVEL_INDEX_SHL_5 = 41;
        private const int STRING_GARNOVEL_INDEX_SHL_6 = 42;
        private const int STRING_GARNOVEL_INDEX_SHL_7 = 43;
        private const int STRING_GARNOVEL_INDEX_SHL_8 = 44;
        private const int STRING_GARNOVEL_INDEX_SHL_31 = 67;
        /// <summary>
        /// The seven bytes between the version byte and the string table; OnWrite stores them as
        /// read and OnRead writes them back unchanged.
        /// </summary>
        private byte[] _reserved;
        private string _device;
        /// <summary>
        /// The Net1 pair goes to slots 6 and 7 and the other pair to slots 8 and 9.
        /// </summary>
        private string _balanceIndexWordNet1;
        private string _balanceIndexMinusNet1;
        private string _balanceIndexWord;
        private string _balanceIndexMinus;
        private string[] _users;
        private string[] _outputs;
        private string[] _temps;
        private string[] _razdels;
        private string[] _shls;

        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        public string Device { get { return _device; } set { _device = value; } }
        public string[] Users { get { return _users; } set { _users = value; } }
        public string[] Outputs { get { return _outputs; } set { _outputs = value; } }
        public string[] Temps { get { return _temps; } set { _temps = value; } }
        public string[] Razdels { get { return _razdels; } set { _razdels = value; } }
        public string[] Shls { get { return _shls; } set { _shls = value; } }
        public string BalanceIndexWord { get { return _balanceIndexWord; } set { _balanceIndexWord = value; } }
        public string BalanceIndexMinus { get { return _balanceIndexMinus; } set { _balanceIndexMinus = value; } }
        public string BalanceIndexWordNet1 { get { return _balanceIndexWordNet1; } set { _balanceIndexWordNet1 = value; } }
        public string BalanceIndexMinusNet1 { get { return _balanceIndexMinusNet1; } set { _balanceIndexMinusNet1 = value; } }
        /// <summary>
        /// Starts true in the constructor and is changed only by OnSetVerDevice; OnRead and OnWrite
        /// carry the balance strings whatever its value.
        /// </summary>
        public bool IsBalancePrefixSupported { get; set; }

        /// <summary>
        /// The arrays are sized to the section counts, but their entries and Device stay null until
        /// OnFactory or OnWrite fills them.
        /// </summary>
        public DeviceBlockStrings()
            : base(DeviceBlockBaseTyp.Strings)
        {
            this.Reserved = new byte[7];
            this.Users = new string[8];
            this.Outputs = new string[4];
            this.Temps = new string[5];
            this.Razdels = new string[8];
            this.Shls = new string[SHL_COUNT];
            this.BalanceIndexWordNet1 = "";
            this.BalanceIndexMinusNet1 = "";
            this.BalanceIndexWord = "";
            this.BalanceIndexMinus = "";
            this.IsBalancePrefixSupported = true;
        }

        /// <summary>
        /// Resets every text to empty and gives Reserved a new zeroed array of seven bytes. The
        /// existing string arrays are cleared in place rather than replaced, and
        /// IsBalancePrefixSupported is left as it is.
        /// </summary>
        protected override void OnFactory()
        {
            this.Reserved = new byte[7];
            this.Device = "";
            for (int i = 0; i < 8; i++)
            {
                this.Users[i] = "";
            }
            for (int j = 0; j < 4; j++)
            {
                this.Outputs[j] = "";
            }
            for (int k = 0; k < 5; k++)
            {
                this.Temps[k] = "";
            }
            for (int m = 0; m < 8; m++)
            {
                this.Razdels[m] = "";
            }
            for (int n = 0; n < SHL_COUNT; n++)
            {
                this.Shls[n] = "";
            }
            this.BalanceIndexWordNet1 = "";
            this.BalanceIndexMinusNet1 = "";
            this.BalanceIndexWord = "";
            this.BalanceIndexMinus = "";
        }

        /// <summary>
        /// Builds the buffer in three steps: every slot is set to an empty string, each group is
        /// copied into its slot range, and then the version, the reserved bytes and all 256 slots
        /// are appended in order.
        /// </summary>
        protected override byte[] OnRead()
        {
            string[] strings = new string[STRING_COUNT];
            for (int i = 0; i < STRING_COUNT; i++)
            {
                strings[i] = "";
            }
            // Each copied value must be non-null, because str.Length is read for every slot below;
            // after OnFactory every slot is at least an empty string.
            strings[0] = this.Device;
            strings[6] = this.BalanceIndexWordNet1;
            strings[7] = this.BalanceIndexMinusNet1;
            strings[8] = this.BalanceIndexWord;
            strings[9] = this.BalanceIndexMinus;
            for (int j = 0; j < 8; j++)
            {
                // For example, Users[3] lands in slot 13 (3 + 10); the loops below shift from
                // their own first slot in the same way.
                strings[j + STRING_GARNOVEL_INDEX_USER_0] = this.Users[j];
            }
            for (int k = 0; k < 4; k++)
            {
                strings[k + STRING_GARNOVEL_INDEX_OUT_0] = this.Outputs[k];
            }
            for (int m = 0; m < 5; m++)
            {
                strings[m + STRING_GARNOVEL_INDEX_TMP_0] = this.Temps[m];
            }
            for (int n = 0; n < 8; n++)
            {
                strings[n + STRING_INDEX_RAZDEL_0] = this.Razdels[n];
            }
            for (int num6 = 0; num6 < SHL_COUNT; num6++)
            {
                strings[num6 + STRING_GARNOVEL_INDEX_SHL_0] = this.Shls[num6];
            }

            ByteList list = new ByteList();
            list.AddByte8(base.Version);
            list.AddBuffer(this.Reserved);
            for (int num8 = 0; num8 < STRING_COUNT; num8++)
            {
                string str = strings[num8];
                // The length passed is the text length plus one, which leaves room for the
                // terminator that OnWrite steps over. Empty slots are appended too, so each slot
                // keeps its position.
                list.AddStringEncodingDefault(str, str.Length + 1);
            }
            // A result longer than base.Size is cut to that many bytes and its last byte is set to
            // zero, so the string cut in the middle still ends with a terminator and any slots
            // past the cut are dropped. A shorter result is returned as it is.
            byte[] dst = list.Buffer;
            if (dst.Length > base.Size)
            {
                dst = Mem.Clone(dst, 0, base.Size);
                dst[base.Size - 1] = 0;
            }
            return dst;
        }

        /// <summary>
        /// Reads in the order OnRead writes: the version byte, seven reserved bytes, then 256
        /// strings. The slots are copied back with the same offsets, so slot 0 becomes Device and
        /// slots 36 to 111 become Shls. It always returns true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            base.Version = list.GetByte8();
            this.Reserved = list.GetBuffer(7);
            string[] strArray = new string[STRING_COUNT];
            // Strings are read in slot order. The offset is moved past each terminator, also for
            // an empty string, while it is still inside the buffer.
            for (int i = 0; i < STRING_COUNT; i++)
            {
                strArray[i] = list.GetString(0, null);
                if (list.Offset < buffer.Length)
                {
                    list.Offset++;
                }
            }
            this.Device = strArray[0];
            this.BalanceIndexWordNet1 = strArray[6];
            this.BalanceIndexMinusNet1 = strArray[7];
            this.BalanceIndexWord = strArray[8];
            this.BalanceIndexMinus = strArray[9];
            for (int j = 0; j < 8; j++)
            {
                this.Users[j] = strArray[j + STRING_GARNOVEL_INDEX_USER_0];
            }
            for (int k = 0; k < 4; k++)
            {
                this.Outputs[k] = strArray[k + STRING_GARNOVEL_INDEX_OUT_0];
            }
            for (int m = 0; m < 5; m++)
            {
                this.Temps[m] = strArray[m + STRING_GARNOVEL_INDEX_TMP_0];
            }
            for (int n = 0; n < 8; n++)
            {
                this.Razdels[n] = strArray[n + STRING_INDEX_RAZDEL_0];
            }
            for (int num6 = 0; num6 < SHL_COUNT; num6++)
            {
                this.Shls[num6] = strArray[num6 + STRING_GARNOVEL_INDEX_SHL_0];
            }
            return true;
        }

        /// <summary>
        /// Mirag_A4_03 always gets true and any type not listed gets false. The other listed types
        /// get false when IsVerBelow holds for their own threshold and true otherwise: A4_02 1,4,3;
        /// A8_01 1,2,3; A8_03 0,0,2; AXR_01 1,1,4; AX4_01 1,0,5.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (base.TypDevice == MirevelDeviceTyp.Mirag_A4_02)
            {
                if (IsVerBelow(1, 4, 3))
                {
                    this.IsBalancePrefixSupported = false;
                }
                else
                {
                    this.IsBalancePrefixSupported = true;
                }
            }
            else if (base.TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                this.IsBalancePrefixSupported = true;
            }
            else if (base.TypDevice == MirevelDeviceTyp.Mirag_A8_01)
            {
                if (IsVerBelow(1, 2, 3))
                {
                    this.IsBalancePrefixSupported = false;
                }
                else
                {
                    this.IsBalancePrefixSupported = true;
                }
            }
            else if (base.TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                if (IsVerBelow(0, 0, 2))
                {
                    this.IsBalancePrefixSupported = false;
                }
                else
                {
                    this.IsBalancePrefixSupported = true;
                }
            }
            else if (base.TypDevice == MirevelDeviceTyp.Mirag_AXR_01)
            {
                if (IsVerBelow(1, 1, 4))
                {
                    this.IsBalancePrefixSupported = false;
                }
                else
                {
                    this.IsBalancePrefixSupported = true;
                }
            }
            else if (base.TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                if (IsVerBelow(1, 0, 5))
                {
                    this.IsBalancePrefixSupported = false;
                }
                else
                {
                    this.IsBalancePrefixSupported = true;
                }
            }
            else
            {
                this.IsBalancePrefixSupported = false;
            }
        }
    }
    /// <summary>
    /// One RS-485 bus entry, packed as four single bytes in the order Adr, Razdel, Master, Code;
    /// TOTAL_SIZE matches the four bytes that Read writes.
    /// </summary>
    public class DeviceBlockRs485Device
    {
        public const int TOTAL_SIZE = 4;
        private byte _adr;
        private byte _razdel;
        private byte _master;
        private MirevelDeviceTyp _code;

        public byte Adr { get { return _adr; } set { _adr = value; } }
        public byte Razdel { get { return _razdel; } set { _razdel = value; } }
        public byte Master { get { return _master; } set { _master = value; } }
        public MirevelDeviceTyp Code { get { return _code; } set { _code = value; } }

        /// <summary>
        /// Getting it serializes the four fields and setting it parses them. It is left out of XML
        /// serialization, so the XML holds only the four properties.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public byte[] Buffer { get { return this.Read(); } set { this.Write(value); } }

        public DeviceBlockRs485Device()
        {
        }

        public void Factory()
        {
            this.Adr = 0;
            this.Razdel = 0;
            this.Master = 0;
            this.Code = MirevelDeviceTyp.Unknow;
        }

        private byte[] Read()
        {
            ByteList list = new ByteList();
            list.AddByte8(this.Adr);
            list.AddByte8(this.Razdel);
            list.AddByte8(this.Master);
            // Code is cast to a byte, so only its low eight bits are stored.
            list.AddByte8((byte)this.Code);
            return list.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            this.Adr = list.GetByte8();
            this.Razdel = list.GetByte8();
            this.Master = list.GetByte8();
            this.Code = (MirevelDeviceTyp)list.GetByte8();
        }
    }
    public class DeviceBlockRs485 : DeviceBlockBase
    {
        private DeviceBlockRs485Device[] _devices;

        public DeviceBlockRs485Device[] Devices { get { return _devices; } set { _devices = value; } }

        public DeviceBlockRs485()
            : base(DeviceBlockBaseTyp.Rs485)
        {
            // Always 32 entries, created once here; the methods of this class index them 0 to 31
            // and never replace them.
            this.Devices = new DeviceBlockRs485Device[32];
            for (int i = 0; i < 32; i++)
            {
                this.Devices[i] = new DeviceBlockRs485Device();
            }
        }

        /// <summary>
        /// Clears all 32 entries and then gives entry 0 Razdel 1 and Master 1. A factory block
        /// therefore has one non-empty entry, and OnRead writes exactly four bytes for it.
        /// </summary>
        protected override void OnFactory()
        {
            for (int i = 0; i < 32; i++)
            {
                this.Devices[i].Factory();
                if (i == 0)
                {
                    this.Devices[i].Razdel = 1;
                    this.Devices[i].Master = 1;
                }
            }
        }

        /// <summary>
        /// Writes entries from 0 onward and stops at the first one whose four fields are all zero;
        /// entries after it are not written even if they are set. With entries 0 and 1 filled, 2
        /// empty and 3 filled, the result is 8 bytes.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            for (int i = 0; i < 32; i++)
            {
                if (((this.Devices[i].Adr == 0) && (this.Devices[i].Razdel == 0)) && ((this.Devices[i].Master == 0) && (this.Devices[i].Code == 0)))
                {
                    break;
                }
                list.AddBuffer(this.Devices[i].Buffer);
            }
            return list.Buffer;
        }

        /// <summary>
        /// Fills each entry from the next four bytes while Count minus Offset is at least four, and
        /// gives the remaining entries an all-zero buffer. A 12-byte buffer fills entries 0 to 2
        /// and zeroes 3 to 31, which matches what OnRead produces for three entries; a trailing
        /// part shorter than four bytes is ignored.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            for (int i = 0; i < 32; i++)
            {
                if ((list.Count - list.Offset) >= 4)
                {
                    this.Devices[i].Buffer = list.GetBuffer(4);
                }
                else
                {
                    this.Devices[i].Buffer = new byte[4];
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Settings of one output for display and editing; InvertVisible and ControlVisible hold WPF
    /// visibility values. Only TacticItems is created in the constructor, as an empty list, and the
    /// other fields keep their type defaults, so Name starts null.
    /// </summary>
    public class CommonBlockOutput
    {
        private int _index;
        private string _name;
        private OutputTactic _tactic;
        private System.Collections.Generic.List<string> _tacticItems;
        private uint _delaySec;
        private byte _invert;
        private System.Windows.Visibility _invertVisible;
        private byte _control;
        private System.Windows.Visibility _controlVisible;
        private uint _termoIndex;
        private short _termoMin;
        private short _termoMax;
        private bool _isOutSirenOnExit;
        private bool _isOutSirenOnEntrance;
        public int Index { get { return _index; } set { _index = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public OutputTactic Tactic { get { return _tactic; } set { _tactic = value; } }
        public System.Collections.Generic.List<string> TacticItems { get { return _tacticItems; } set { _tacticItems = value; } }
        public uint DelaySec { get { return _delaySec; } set { _delaySec = value; } }
        public byte Invert { get { return _invert; } set { _invert = value; } }
        public System.Windows.Visibility InvertVisible { get { return _invertVisible; } set { _invertVisible = value; } }
        public byte Control { get { return _control; } set { _control = value; } }
        public System.Windows.Visibility ControlVisible { get { return _controlVisible; } set { _controlVisible = value; } }
        public uint TermoIndex { get { return _termoIndex; } set { _termoIndex = value; } }
        public short TermoMin { get { return _termoMin; } set { _termoMin = value; } }
        public short TermoMax { get { return _termoMax; } set { _termoMax = value; } }
        public bool IsOutSirenOnExit { get { return _isOutSirenOnExit; } set { _isOutSirenOnExit = value; } }
        public bool IsOutSirenOnEntrance { get { return _isOutSirenOnEntrance; } set { _isOutSirenOnEntrance = value; } }
        public CommonBlockOutput()
        {
            this._tacticItems = new System.Collections.Generic.List<string>();
        }
    }
}
