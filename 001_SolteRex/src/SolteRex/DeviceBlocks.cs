/*
 * Converts device configuration blocks between editable properties and fixed byte layouts. Each
 * block class derived from DeviceBlockBase packs its fields into a ByteList in OnRead and unpacks
 * them in the same order in OnWrite, so field order and widths in the two methods must stay
 * matched. The users block nests eight 60-byte user records. The lines block holds sixteen line
 * records whose settings are bit-packed into a 16-bit Cfg and an 8-bit CfgEx. OnFactory restores
 * defaults, and part of the encoding depends on the device type exposed as TypDevice.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// One user record of the users block, packed into TOTAL_SIZE bytes; Index and VoiceVisibility
    /// live in memory only and never enter the byte form.
    /// </summary>
    public class DeviceBlockUser
    {
        #region Consts

        const int PHONE_SIZE = 24;
        const int PASS_SIZE = 8;
        const int RESERVED_SIZE = 15;
        /// <summary>
        /// Must equal the sum of the widths Read writes: 24 phone + 8 password + 4 + 4 + 1 + 4 + 15
        /// reserved = 60. DeviceBlockUsers slices its buffer by this value, so changing a field
        /// width without updating it misaligns every following user.
        /// </summary>
        public const int TOTAL_SIZE = 60;

        #endregion
        #region Properties

        int _index;
        string _phone;
        string _pass;
        uint _maskSms;
        uint _maskVoice;
        byte _pcn;
        uint _maskRazdel;
        byte[] _reserved;
        Visibility _voiceVisibility;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
            }
        }
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }
        public string Pass
        {
            get { return _pass; }
            set { _pass = value; }
        }
        public uint MaskSms
        {
            get { return _maskSms; }
            set { _maskSms = value; }
        }
        public uint MaskVoice
        {
            get { return _maskVoice; }
            set { _maskVoice = value; }
        }
        public Visibility VoiceVisibility
        {
            get { return _voiceVisibility; }
            set { _voiceVisibility = value; }
        }
        public byte Pcn
        {
            get { return _pcn; }
            set { _pcn = value; }
        }
        public uint MaskRazdel
        {
            get { return _maskRazdel; }
            set { _maskRazdel = value; }
        }
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }
        /// <summary>
        /// Skipped by XML serialization, so the record is stored through its separate properties;
        /// the byte form is rebuilt on every get, and assigning it overwrites every packed field.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Gives Reserved its full 15 bytes up front so Read can append it before any Factory or
        /// Write has run.
        /// </summary>
        public DeviceBlockUser()
        {
            Reserved = new byte[RESERVED_SIZE];
            VoiceVisibility = Visibility.Visible;
        }

        public DeviceBlockUser(int idx)
            : this()
        {
            Index = idx;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Blanks phone and password and zeroes the SMS and voice masks and Pcn, but sets
        /// MaskRazdel to 0xffffffff, all 32 bits on; Index is left unchanged.
        /// </summary>
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Phone = "";
            Pass = "";
            MaskSms = 0;
            MaskVoice = 0;
            Pcn = 0;
            MaskRazdel = 0xffffffff;

        }

        /// <summary>
        /// Order: phone in a 24-byte field, password in 8, both masks as little-endian 32-bit
        /// values, one Pcn byte, MaskRazdel as little-endian 32-bit, then the reserved bytes. Write
        /// reads the same order back, so both must change together.
        /// </summary>
        byte[] Read()
        {
            ByteList bl = new ByteList();

            bl.AddString(Phone, PHONE_SIZE);
            bl.AddString(Pass, PASS_SIZE);
            bl.AddByte32(MaskSms, Endianess.Little);
            bl.AddByte32(MaskVoice, Endianess.Little);
            bl.AddByte8(Pcn);
            bl.AddByte32(MaskRazdel, Endianess.Little);
            bl.AddBuffer(Reserved);

            return bl.Buffer;
        }
        /// <summary>
        /// Consumes the buffer sequentially with the same widths and byte order as Read; the
        /// reserved tail is taken as exactly 15 bytes.
        /// </summary>
        void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Phone = bl.GetString(PHONE_SIZE);
            Pass = bl.GetString(PASS_SIZE);
            MaskSms = bl.GetByte32(Endianess.Little);
            MaskVoice = bl.GetByte32(Endianess.Little);
            Pcn = bl.GetByte8();
            MaskRazdel = bl.GetByte32(Endianess.Little);
            Reserved = bl.GetBuffer(RESERVED_SIZE);
        }

        #endregion
    }

    /// <summary>
    /// Users block: a version byte, 31 reserved bytes and eight user records, 1 + 31 + 8 × 60 = 512
    /// bytes in all.
    /// </summary>
    public class DeviceBlockUsers : DeviceBlockBase
    {
        #region Consts

        const int RESERVED_SIZE = 31;

        #endregion
        #region Properties

        DeviceBlockUser[] _users;
        byte[] _reserved;

        public DeviceBlockUser[] Users
        {
            get { return _users; }
            set { _users = value; }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        #endregion
        #region ctor

        /// <summary>
        /// Creates the eight records with indexes 0 to 7; OnRead and OnWrite walk indexes 0 to 7,
        /// so the array must keep at least eight entries.
        /// </summary>
        public DeviceBlockUsers()
            : base(DeviceBlockBaseTyp.Users)
        {
            Users = new DeviceBlockUser[8];
            for (int i = 0; i < 8; i++)
                Users[i] = new DeviceBlockUser(i);
            Reserved = new byte[RESERVED_SIZE];
        }

        #endregion

        #region Override

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 8; i++)
                Users[i].Factory();

            HideIconsOfPhones();
        }
        /// <summary>
        /// Version first, then the reserved bytes, then each user's 60-byte Buffer in index order,
        /// matching OnWrite.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(Version);
            bl.AddBuffer(Reserved);
            for (int i = 0; i < 8; i++)
                bl.AddBuffer(Users[i].Buffer);

            return bl.Buffer;
        }
        /// <summary>
        /// Reads back in OnRead's order, giving each user the next TOTAL_SIZE bytes; it returns
        /// true without checking the buffer length itself.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Version = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < 8; i++)
                Users[i].Buffer = bl.GetBuffer(DeviceBlockUser.TOTAL_SIZE);
            return true;
        }

        protected override void OnSetVerDevice()
        {
            HideIconsOfPhones();
        }

        #endregion

        #region Methods

        private void HideIconsOfPhones()
        {
        }

        #endregion
    }

    /// <summary>
    /// Tamper block of two bytes: the version, then Flag.
    /// </summary>
    public class DeviceBlockTamper : DeviceBlockBase
    {
        #region Consts
        #endregion
        #region Properties

        byte _flag;

        public byte Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        #endregion

        #region ctor

        public DeviceBlockTamper()
            : base(DeviceBlockBaseTyp.Tamper)
        {

        }

        #endregion

        #region Override

        /// <summary>
        /// The factory default sets Flag to 1.
        /// </summary>
        protected override void OnFactory()
        {
            Flag = 1;
        }
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(Version);
            bl.AddByte8(Flag);

            return bl.Buffer;
        }
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Version = bl.GetByte8();
            Flag = bl.GetByte8();
            return true;
        }

        #endregion
    }

    /// <summary>
    /// One line's settings, kept as the raw Cfg and CfgEx values; the other properties are bit
    /// views over them. Cfg low byte: bits 0–4 hold the line type, bit 7 the schedule mode bit. Cfg
    /// high byte: the Policy value or the Quick..Night flags in bits 0–6, since both read and write
    /// the same byte. CfgEx: bits 0–2 hold TypEx, bits 3–7 MarkEx.
    /// </summary>
    public class DeviceBlockShl : ModuleNotifyBase
    {
        /// <summary>
        /// Bit 7 of Cfg's low byte, which the Sched setter sets and clears together with the
        /// Schedule bit of TypEx.
        /// </summary>
        private const byte BIT_CFG_MODE = 0x80;
        private const byte BIT_SCHED_MODE = 0x01;

        int _index;
        ushort _cfg;
        byte _cfgEx;
        /// <summary>
        /// Cached detailed type; the getter recomputes it whenever it holds Unknow.
        /// </summary>
        MirevelShlTypDetailed _typDetailedOverride;

        public ushort Cfg
        {
            get { return _cfg; }
            set { _cfg = value; }
        }
        public byte CfgEx
        {
            get { return _cfgEx; }
            set { _cfgEx = value; }
        }
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value) return;
                _index = value;
                OnPropertyChanged("Index");
            }
        }
        /// <summary>
        /// Reading this while the cached value is Unknow first runs DecideShlTypDetailed; the
        /// setter stores any value without recomputing.
        /// </summary>
        public MirevelShlTypDetailed TypDetailedOverride
        {
            get { if (_typDetailedOverride == MirevelShlTypDetailed.Unknow) DecideShlTypDetailed(); return _typDetailedOverride; }
            set { _typDetailedOverride = value; }
        }

        [XmlIgnore]
        public MirevelShlTyp Typ
        {
            // Masking with 0x1f keeps the schedule mode bit 7 out of the type value.
            get { return (MirevelShlTyp)(GetLowByteCfg() & 0x1f); }
            set
            {
                // Changing the type first wipes all of Cfg and CfgEx, so flags, policy, schedule
                // and marks all reset together.
                Cfg = 0;
                CfgEx = 0;
                // Non-fire types announce the flag properties that just turned false; fire instead
                // sets Policy to One, which writes the high byte and announces itself.
                if (value != MirevelShlTyp.Fire)
                {
                    OnPropertyChanged("Quick");
                    OnPropertyChanged("Pause");
                    OnPropertyChanged("Auto");
                    OnPropertyChanged("Always");
                    OnPropertyChanged("Invert");
                    OnPropertyChanged("Quiet");
                    OnPropertyChanged("Night");
                    OnPropertyChanged("Sched");
                }
                else
                    Policy = MirevelShlPolicy.One;
                // Only the low five bits are stored; for example, a value of 0x23 would be kept as
                // 0x03.
                SetLowByteCfg((byte)( ((int)value) & 0x1f));
                OnPropertyChanged("Typ");
            }
        }
        [XmlIgnore]
        public MirevelShlMarkEx MarkEx
        {
            get { return (MirevelShlMarkEx)(CfgEx >> 3); }
            // Keeps TypEx in bits 0–2 and shifts the mark into bits 3–7. For example, CfgEx 0x05
            // with a MarkEx value of 2 gives 0x05 | (2 << 3) = 0x15. Values above 31 lose their
            // high bits in the byte cast.
            set { CfgEx = (byte)(CfgEx & 0x7 | (((int)value) << 3)); }
        }
        [XmlIgnore]
        public MirevelShlTypEx TypEx
        {
            get { return (MirevelShlTypEx)(CfgEx & 0x07); }
            // Masks the value to three bits and keeps the MarkEx bits 3–7 as they are.
            set { CfgEx = (byte)((CfgEx & 0xf8) | (((int)value) & 0x07)); }
        }
        /// <summary>
        /// Reads and writes the whole high byte of Cfg, the same byte as Flags, so setting Policy
        /// overwrites every Quick..Night bit and the reverse.
        /// </summary>
        [XmlIgnore]
        public MirevelShlPolicy Policy
        {
            get { return (MirevelShlPolicy)(GetHighByteCfg()); }
            set
            { 
                SetHighByteCfg((byte)(int)value);
                OnPropertyChanged("Policy");
            }
        }
        /// <summary>
        /// Raw view of Cfg's high byte used by the single-bit properties below; unlike Policy, it
        /// raises no change notice.
        /// </summary>
        [XmlIgnore]
        public byte Flags
        {
            get { return GetHighByteCfg(); }
            set { SetHighByteCfg(value); }
        }
        /// <summary>
        /// Each flag property reads or rewrites one bit of Flags: bits 0 to 6 in the order Quick,
        /// Pause, Auto, Always, Invert, Quiet, Night.
        /// </summary>
        [XmlIgnore]
        public bool Quick
        {
            get { return Conv.GetBit(Flags, 0); }
            set { Flags = Conv.SetBit(Flags, 0, value); }
        }
        [XmlIgnore]
        public bool Pause
        {
            get { return Conv.GetBit(Flags, 1); }
            set { Flags = Conv.SetBit(Flags, 1, value); }
        }
        [XmlIgnore]
        public bool Auto
        {
            get { return Conv.GetBit(Flags, 2); }
            set { Flags = Conv.SetBit(Flags, 2, value); }
        }
        [XmlIgnore]
        public bool Always
        {
            get { return Conv.GetBit(Flags, 3); }
            set { Flags = Conv.SetBit(Flags, 3, value); }
        }
        [XmlIgnore]
        public bool Invert
        {
            get { return Conv.GetBit(Flags, 4); }
            set { Flags = Conv.SetBit(Flags, 4, value); }
        }
        [XmlIgnore]
        public bool Quiet
        {
            get { return Conv.GetBit(Flags, 5); }
            set { Flags = Conv.SetBit(Flags, 5, value); }
        }
        [XmlIgnore]
        public bool Night
        {
            get { return Conv.GetBit(Flags, 6); }
            set { Flags = Conv.SetBit(Flags, 6, value); }
        }
        /// <summary>
        /// The getter looks only at the Schedule bit of TypEx, but the setter also keeps bit 7 of
        /// Cfg's low byte in step with it.
        /// </summary>
        [XmlIgnore]
        public bool Sched
        {
            get { return (TypEx & MirevelShlTypEx.Schedule) != 0; }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Schedule;
                    SetLowByteCfg((byte)(GetLowByteCfg() | BIT_CFG_MODE));
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Schedule;
                    SetLowByteCfg((byte)(GetLowByteCfg() & (~BIT_CFG_MODE)));
                }
            }
        }

        /// <summary>
        /// A mark counts only when the Mark bit of TypEx is set and MarkEx names this kind.
        /// Clearing any of the three mark properties drops the Mark bit and resets MarkEx to None,
        /// so clearing IsMark_Water also removes a Kts or Gas mark.
        /// </summary>
        [XmlIgnore]
        public bool IsMark_Kts
        {
            get { return ((TypEx & MirevelShlTypEx.Mark) != 0) && MarkEx == MirevelShlMarkEx.Kts; }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.Kts;
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.None;
                }
            }
        }
        [XmlIgnore]
        public bool IsMark_Water
        {
            get { return ((TypEx & MirevelShlTypEx.Mark) != 0) && MarkEx == MirevelShlMarkEx.Water; }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.Water;
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.None;
                }
            }
        }
        [XmlIgnore]
        public bool IsMark_Gas
        {
            get { return ((TypEx & MirevelShlTypEx.Mark) != 0) && MarkEx == MirevelShlMarkEx.Gas; }
            set
            {
                if (value)
                {
                    TypEx |= MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.Gas;
                }
                else
                {
                    TypEx &= ~MirevelShlTypEx.Mark;
                    MarkEx = MirevelShlMarkEx.None;
                }
            }
        }

        /// <summary>
        /// Cfg and CfgEx start at zero; the detailed type is preset to Guard rather than derived
        /// from them.
        /// </summary>
        public DeviceBlockShl()
        {
            TypDetailedOverride = MirevelShlTypDetailed.Guard;
        }

        /// <summary>
        /// Zeros both configuration values and presets Guard directly, without going through the
        /// Typ setter, so no change notices are raised.
        /// </summary>
        public void Factory()
        {
            Cfg = 0;
            CfgEx = 0;
            TypDetailedOverride = MirevelShlTypDetailed.Guard;
        }

        /// <summary>
        /// For guard lines, marks are checked in the order Kts, water, gas, and the first match
        /// wins. Fire, FirePcn, Tech and Birp map one to one, and any other type falls back to
        /// Guard.
        /// </summary>
        public void DecideShlTypDetailed()
        {
            if (Typ == MirevelShlTyp.Guard)
            {
                if (IsMark_Kts)
                    TypDetailedOverride = MirevelShlTypDetailed.Kts;
                else if (IsMark_Water)
                    TypDetailedOverride = MirevelShlTypDetailed.WaterLeaks;
                else if (IsMark_Gas)
                    TypDetailedOverride = MirevelShlTypDetailed.GasLeaks;
                else
                    TypDetailedOverride = MirevelShlTypDetailed.Guard;
            }
            else if (Typ == MirevelShlTyp.Fire)
                TypDetailedOverride = MirevelShlTypDetailed.Fire;
            else if (Typ == MirevelShlTyp.FirePcn)
                TypDetailedOverride = MirevelShlTypDetailed.FirePcn;
            else if (Typ == MirevelShlTyp.Tech)
                TypDetailedOverride = MirevelShlTypDetailed.Tech;
            else if (Typ == MirevelShlTyp.Birp)
                TypDetailedOverride = MirevelShlTypDetailed.Birp;
            else
                TypDetailedOverride = MirevelShlTypDetailed.Guard;
        }

        /// <summary>
        /// Helpers over Conv that split Cfg into its bytes and store a rebuilt value back into Cfg.
        /// </summary>
        private byte GetLowByteCfg()
        {
            return Conv.GetLow(Cfg);
        }
        private byte GetHighByteCfg()
        {
            return Conv.GetHigh(Cfg);
        }
        private void SetLowByteCfg(byte value)
        {
            Cfg = Conv.SetLow(Cfg, value);
        }
        private void SetHighByteCfg(byte value)
        {
            Cfg = Conv.SetHigh(Cfg, value);
        }
    }

    /// <summary>
    /// Lines block for sixteen lines: version, Index, little-endian TimeEntry, FlagPending, power
    /// type and 10 reserved bytes. Then come all sixteen Cfg words, followed by all sixteen CfgEx
    /// bytes: 1 + 1 + 2 + 1 + 1 + 10 + 32 + 16 = 64 bytes.
    /// </summary>
    public class DeviceBlockShls : DeviceBlockBase
    {
        #region Consts

        const int RESERVED_SIZE = 10;
        public const double OPACITY_OFF = 0.3;
        public const double OPACITY_ON = 1.0;
        public const string SHL_TYP_GUARD_INPUT = "Охранный вход";

        #endregion
        #region Properties

        byte _index;
        ushort _timeEntry;
        byte _flagPending;
        MirevelShlPowerTyp _powerTyp;
        byte[] _reserved;
        DeviceBlockShl[] _shls;

        public byte Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                    for (int i = 0; i < 16; i++)
                    {
                        Shls[i].Index = Index + i + 1;
                    }
                }
            }
        }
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
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }
        public DeviceBlockShl[] Shls
        {
            get { return _shls; }
            set { _shls = value; }
        }

        #endregion

        #region ctor

        public DeviceBlockShls()
            : base(DeviceBlockBaseTyp.Shls)
        {
            Reserved = new byte[RESERVED_SIZE];
            Shls = new DeviceBlockShl[16];
            for (int i = 0; i < 16; i++)
            {
                DeviceBlockShl shl = new DeviceBlockShl();
                shl.Index = (i + 1);
                Shls[i] = shl;
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// The power type default depends on the device: V28 for Mirag_A4_03, Auto otherwise.
        /// Setting Index to 0 also renumbers the lines when it was non-zero.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Index = 0;
            TimeEntry = 0;
            FlagPending = 0;
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
                PowerTyp = MirevelShlPowerTyp.V28;
            else PowerTyp = MirevelShlPowerTyp.Auto;
            for (int i = 0; i < 16; i++)
                Shls[i].Factory();
        }
        /// <summary>
        /// Setting Index through its property renumbers the lines while loading. Each line's
        /// detailed type is recomputed at the end because its raw bits have just changed.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Version = bl.GetByte8();
            Index = bl.GetByte8();
            TimeEntry = bl.GetByte16(Endianess.Little);
            FlagPending = bl.GetByte8();
            PowerTyp = (MirevelShlPowerTyp)bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < 16; i++)
                Shls[i].Cfg = bl.GetByte16(Endianess.Little);
            for (int i = 0; i < 16; i++)
                Shls[i].CfgEx = bl.GetByte8();

            for (int i = 0; i < 16; i++)
            {
                Shls[i].DecideShlTypDetailed();
            }

            return true;
        }
        /// <summary>
        /// Building the buffer also edits the lines. Marked lines get Auto and Always forced on,
        /// and on three device types Night is cleared, before the Cfg words are written. Because
        /// those flags share Cfg's high byte with Policy, the stored Policy changes as well. For
        /// Mirag_A4_03 the power byte is written as 1 whatever PowerTyp holds.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(Version);
            bl.AddByte8(Index);
            bl.AddByte16(TimeEntry, Endianess.Little);
            bl.AddByte8(FlagPending);
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
                bl.AddByte8(1);
            else
                bl.AddByte8((byte)PowerTyp);
            bl.AddBuffer(Reserved);
            for (int i = 0; i < 16; i++)
            {
                if (Shls[i].IsMark_Kts || Shls[i].IsMark_Water || Shls[i].IsMark_Gas)
                {
                    Shls[i].Auto = true;
                    Shls[i].Always = true;
                }

                if (TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A4_03 || TypDevice == MirevelDeviceTyp.Mirag_A8_03)
                    Shls[i].Night = false;
            }
            for (int i = 0; i < 16; i++)
                bl.AddByte16(Shls[i].Cfg, Endianess.Little);
            for (int i = 0; i < 16; i++)
                bl.AddByte8(Shls[i].CfgEx);


            return bl.Buffer;
        }

        #endregion
    }

    /// <summary>
    /// Plain holder pairing a device type and line type with a detailed type and whether the
    /// schedule control is shown.
    /// </summary>
    public class ShlFlagInfo
    {
        public MirevelDeviceTyp DeviceTyp { get; set; }
        public MirevelShlTyp ShlTyp { get; set; }
        public MirevelShlTypDetailed ShlTypDetailed { get; set; }
        public Visibility ScheduleVisible { get; set; }

        public ShlFlagInfo(MirevelDeviceTyp deviceTyp, MirevelShlTyp shlTyp, MirevelShlTypDetailed shlTypDetailed, Visibility scheduleVisible)
        {
            DeviceTyp = deviceTyp;
            ShlTyp = shlTyp;
            ShlTypDetailed = shlTypDetailed;
            ScheduleVisible = scheduleVisible;
        }
    }

    public class ShlFlagInfoTalralia
    {
        public string StrTypDetailed { get; set; }
        public bool IsKtsAttrVisible { get; set; }
    }
}
