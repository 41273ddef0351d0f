/*
 * Defines the key, transcoding, Kts and event-log configuration blocks, each a DeviceBlockBase
 * subclass that maps its fields to a fixed byte layout. OnWrite parses a buffer into the fields in
 * strict order, and OnRead rebuilds a buffer in the same order. OnFactory restores defaults, and
 * OnSetVerDevice, where overridden, sets a support flag from the device type and firmware version.
 * The key blocks can also report whether a service code is already stored and in which 1-based
 * cell; DeviceBlockKeys2 numbers its cells after the 32 cells of DeviceBlockKeys. If the read and
 * write orders diverge, every later field in a round trip shifts.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class DeviceBlockKeys : DeviceBlockBase
    {
        /*******************************************************************************
        ************** Класс клавиатуры
        *******************************************************************************/

        public const int USER_INDEX_NIGHT_MODE = 31;
        private const int RESERVED_0_SIZE = 7;
        private const int RESERVED_1_SIZE = 16;

        private byte[] _reserved_0;
        private DallasRomId[] _keys;
        private byte[] _reserved_1;

        public byte[] Reserved_0 { get { return _reserved_0; } set { _reserved_0 = value; } }
        public DallasRomId[] Keys { get { return _keys; } set { _keys = value; } }
        public byte[] Reserved_1 { get { return _reserved_1; } set { _reserved_1 = value; } }

        /// <summary>
        /// True after construction; OnSetVerDevice recomputes it from TypDevice and the firmware
        /// version.
        /// </summary>
        public bool IsGarnovel4KeysSupported { get; set; }

        public DeviceBlockKeys()
            : base(DeviceBlockBaseTyp.Keys)
        {
            Reserved_0 = new byte[RESERVED_0_SIZE];
            Keys = new DallasRomId[32];
            for (int i = 0; i < 32; i++)
            {
                Keys[i] = new DallasRomId();
            }
            Reserved_1 = new byte[RESERVED_1_SIZE];

            IsGarnovel4KeysSupported = true;
        }

        /// <summary>
        /// Clears all 32 key values and the reserved areas, then reruns the firmware check so
        /// IsGarnovel4KeysSupported matches the current device type.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved_0 = new byte[RESERVED_0_SIZE];
            Reserved_1 = new byte[RESERVED_1_SIZE];
            for (int q = 0; q < 32; q++)
            {
                Keys[q].Value64 = 0L;
            }

            OnSetVerDevice();
        }

        /// <summary>
        /// Parses 280 bytes: Version at 0, reserved at 1–7, 32 keys of 8 bytes at 8–263 (slot q at
        /// 8+8q), and reserved at 264–279. The existing DallasRomId objects are refilled, not
        /// replaced.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Reserved_0 = bl.GetBuffer(RESERVED_0_SIZE);
            for (int q = 0; q < 32; q++)
            {
                _keys[q].Buffer = bl.GetBuffer(8);
            }
            Reserved_1 = bl.GetBuffer(RESERVED_1_SIZE);
            return true;
        }

        protected override byte[] OnRead()
        {
            // записываем данные в буфер
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddBufferLimited(Reserved_0, RESERVED_0_SIZE);
            // Slot 31 is cleared on the object itself, not only in the output, so after OnRead the
            // in-memory key is gone too for every type except these three.
            if (TypDevice != MirevelDeviceTyp.Mirag_A4_02 &&
                TypDevice != MirevelDeviceTyp.Mirag_AXR_01 &&
                TypDevice != MirevelDeviceTyp.Mirag_AX4_01)
            {
                Keys[USER_INDEX_NIGHT_MODE].Buffer = new byte[8]; // стереть ночную клаву
            }


            for (int q = 0; q < 32; q++)
            {
                bl.AddBuffer(_keys[q].Buffer);
            }
            bl.AddBufferLimited(Reserved_1, RESERVED_1_SIZE);
            return bl.Buffer;
        }

        /// <summary>
        /// For Mirag_A8_03 an unknown version counts as supported and a known version below 1.3.1
        /// does not, so 1.2.9 gives false. Mirag_A4_04, A8_04 and A8_05 are always supported, and
        /// any other type falls through to false.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            // Поддержка привязки таблеток, для устройства Mirag-A8, начиная с версии 1.3.1
            if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 3, 1))
                {
                    IsGarnovel4KeysSupported = false;
                    return;
                }
                else
                {
                    IsGarnovel4KeysSupported = true;
                    return;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
            {
                IsGarnovel4KeysSupported = true;
                return;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
            {
                IsGarnovel4KeysSupported = true;
                return;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                IsGarnovel4KeysSupported = true;
                return;
            }

            IsGarnovel4KeysSupported = false;
        }

        /// <summary>
        /// Scans only the first GetKeysCount(TypDevice) slots and skips any slot equal to an
        /// all-zero 8-byte buffer. It compares KeyToStr of the slot with code. The first hit
        /// returns true with cellNum = index + 1, so slot 0 gives 1; with no hit, cellNum is left
        /// unchanged.
        /// </summary>
        public bool IsUsedServiceCode(string code, ref int cellNum)
        {
            int count = MirevelDeviceModelConst.GetKeysCount(TypDevice);
            byte[] buffer = new byte[8];
            for (int i = 0; i < count; i++)
            {
                if ( !Mem.Compare(Keys[i].Buffer, buffer) && DallasRomId.KeyToStr(Keys[i].Buffer, 0, 1) == code)
                {
                    cellNum = i+1;
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Holds sixteen 8-byte slots with no version or reserved bytes, so the buffer is 16 × 8 = 128
    /// bytes and OnWrite leaves Version as it was.
    /// </summary>
    public class DeviceBlockKeysMars : DeviceBlockBase
    {
        /*******************************************************************************
        ************** Класс клавиатуры - для М.А.Р.С. 16 наколок
        *******************************************************************************/
        private DallasRomId[] _keys;
        public DallasRomId[] Keys { get { return _keys; } set { _keys = value; } }

        public DeviceBlockKeysMars()
            : base(DeviceBlockBaseTyp.KeysMars)
        {
            Keys = new DallasRomId[16];
            for (int i = 0; i < 16; i++)
            {
                Keys[i] = new DallasRomId();
            }
        }

        protected override void OnFactory()
        {
            for (int q = 0; q < 16; q++)
            {
                Keys[q].Value64 = 0L;
            }
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            for (int q = 0; q < 16; q++)
            {
                _keys[q].Buffer = bl.GetBuffer(8);
            }
            return true;
        }

        protected override byte[] OnRead()
        {
            // записываем данные в буфер
            ByteList bl = new ByteList();
            for (int q = 0; q < 16; q++)
            {
                bl.AddBuffer(_keys[q].Buffer);
            }
            return bl.Buffer;
        }
        
        public bool IsUsedServiceCode(string code, ref int cellNum)
        {
            // Checks all 16 slots whatever the device type; otherwise the rules match
            // DeviceBlockKeys.IsUsedServiceCode.
            int count = 16;
            byte[] buffer = new byte[8];
            for (int i = 0; i < count; i++)
            {
                if (!Mem.Compare(Keys[i].Buffer, buffer) && DallasRomId.KeyToStr(Keys[i].Buffer, 0, 1) == code)
                {
                    cellNum = i + 1;
                    return true;
                }
            }
            return false;
        }
    }

    public class DeviceBlockKeysTransCod : DeviceBlockBase
    {
        /*******************************************************************************
        ************** Класс таблица трансокдирования
        *******************************************************************************/
        private const int RESERVED_SIZE = 16;

        private bool _isEnabled;
        private DallasRomId[] _servCode;
        private byte[] _reserved;
        private DallasRomId[] _arr;

        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; } }
        public DallasRomId[] ServCode { get { return _servCode; } set { _servCode = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        public DallasRomId[] Arr { get { return _arr; } set { _arr = value; } }


        public DeviceBlockKeysTransCod()
            : base(DeviceBlockBaseTyp.TranscodKeys)
        {
            ServCode = new DallasRomId[2];
            for (int i = 0; i < 2; i++)
            {
                ServCode[i] = new DallasRomId();
            }
            Reserved = new byte[RESERVED_SIZE];
            Arr = new DallasRomId[32];
            for (int i = 0; i < 32; i++)
            {
                Arr[i] = new DallasRomId();
            }
        }

        /// <summary>
        /// Disables the table, loads fixed default values into both ServCode entries, and zeroes
        /// all 32 table entries.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            IsEnabled = false;
            ServCode[0].Value64 = 0x6F00000001111101;
            ServCode[1].Value64 = 0x9900000002222201;
            for (int q = 0; q < 32; q++)
            {
                Arr[q].Value64 = 0;
            }
        }

        /// <summary>
        /// Parses 290 bytes: Version at 0, the enable flag at 1, two 8-byte service codes at 2–17,
        /// 16 reserved bytes at 18–33, and 32 entries of 8 bytes at 34–289.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            // Any non-zero byte reads as enabled; OnRead writes it back as 1, so a stored 2
            // returns as 1.
            IsEnabled = (bl.GetByte8() == 0) ? false : true;
            for (int q = 0; q < 2; q++)
            {
                ServCode[q].Buffer = bl.GetBuffer(8);
            }
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            for (int q = 0; q < 32; q++)
            {
                Arr[q].Buffer = bl.GetBuffer(8);
            }
            return true;
        }

        protected override byte[] OnRead()
        {
            // записываем данные в буфер
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddByte8((IsEnabled == false) ? (byte)0 : (byte)1);
            for (int q = 0; q < 2; q++)
            {
                bl.AddBuffer(ServCode[q].Buffer);
            }
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int q = 0; q < 32; q++)
            {
                bl.AddBuffer(Arr[q].Buffer);
            }
            return bl.Buffer;
        }
    }

    /// <summary>
    /// Holds 68 extra 8-byte key slots behind a version byte and 7 reserved bytes, with no trailing
    /// reserved area.
    /// </summary>
    public class DeviceBlockKeys2 : DeviceBlockBase
    {
        /*******************************************************************************
        ************** Класс клавиатуры дополнительные кнопки для устройств линейки Mirag M
        *******************************************************************************/
        private const int RESERVED_SIZE = 7;

        private byte[] _reserved;
        private DallasRomId[] _keys2;

        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        public DallasRomId[] Keys2 { get { return _keys2; } set { _keys2 = value; } }

        public DeviceBlockKeys2()
            : base(DeviceBlockBaseTyp.Keys2)
        {
            Reserved = new byte[RESERVED_SIZE];
            Keys2 = new DallasRomId[68];
            for (int q = 0; q < 68; q++)
            {
                Keys2[q] = new DallasRomId();
            }
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            for (int q = 0; q < 68; q++)
            {
                Keys2[q].Value64 = 0;
            }
        }

        /// <summary>
        /// Parses 552 bytes: Version at 0, reserved at 1–7, and slot q at 8+8q up to byte 551.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            for (int q = 0; q < 68; q++)
            {
                _keys2[q].Buffer = bl.GetBuffer(8);
            }
            return true;
        }

        protected override byte[] OnRead()
        {
            // записываем данные в буфер
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int q = 0; q < 68; q++)
            {
                bl.AddBuffer(_keys2[q].Buffer);
            }
            return bl.Buffer;
        }

        /// <summary>
        /// Sets the base's IsSupportedByFirmware flag. Mirag_M4_03 and Mirag_M8_03 are unsupported
        /// when their known version is below 1.9.101, and Mirag_GE_X8_01 when it is below 1.3.4. An
        /// unknown version, and every other type, counts as supported.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.Mirag_M4_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 9, 101))
                {
                    IsSupportedByFirmware = false;
                    return;
                }
                else
                {
                    IsSupportedByFirmware = true;
                    return;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 9, 101))
                {
                    IsSupportedByFirmware = false;
                    return;
                }
                else
                {
                    IsSupportedByFirmware = true;
                    return;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 3, 4))
                {
                    IsSupportedByFirmware = false;
                    return;
                }
                IsSupportedByFirmware = true;
                return;
            }

            IsSupportedByFirmware = true;
        }

        public bool IsUsedServiceCode(string code, ref int cellNum)
        {
            byte[] buffer = new byte[8];
            // Checks all 68 slots regardless of device type, skipping empty ones.
            for (int i = 0; i < 68; i++)
            {
                if (!Mem.Compare(Keys2[i].Buffer, buffer) && DallasRomId.KeyToStr(Keys2[i].Buffer, 0, 1) == code)
                {
                    // Continues the numbering after the 32 main cells: 31 + 1 + i + 1 = i + 33, so
                    // Keys2[0] is cell 33 and Keys2[67] is cell 100.
                    cellNum = DeviceBlockKeys.USER_INDEX_NIGHT_MODE + 1 + i + 1;
                    return true;
                }
            }
            return false;
        }
    }

    public class DeviceBlockKts : DeviceBlockBase
    {
        /*******************************************************************************
        ************** Класс Блок режима котроллера тревожных сообщений
        *******************************************************************************/
        private const int RESERVED_SIZE = 57;

        private ushort _timeRestore;
        private byte _vibroPower;
        private bool _flagNet;
        private ushort _tcpTimeout;
        private byte[] _reserved;

        public ushort TimeRestore 
        { 
            get { return _timeRestore; } 
            set { _timeRestore = value; } }

        public byte VibroPower 
        { 
            get { return _vibroPower; } 
            set { _vibroPower = value; }
        }

        public bool FlagNet 
        { 
            get { return _flagNet; } 
            set { _flagNet = value; }
        }

        public ushort TcpTimeout 
        { 
            get { return _tcpTimeout; } 
            set { _tcpTimeout = value; } 
        }

        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        /// <summary>
        /// Calls OnFactory so the defaults are in place before any buffer is parsed.
        /// </summary>
        public DeviceBlockKts() 
            : base(DeviceBlockBaseTyp.Kts)
        {
            OnFactory();
        }

        protected override void OnFactory()
        {
            TimeRestore = 240;
            VibroPower = 50;
            FlagNet = true;
            TcpTimeout = 120;
            Reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Emits 64 bytes: Version at 0, TimeRestore at 1–2, VibroPower at 3, the flag at 4,
        /// TcpTimeout at 5–6 and reserved at 7–63. Both ushorts are little-endian, so the default
        /// 240 becomes F0 00.
        /// </summary>
        protected override byte[] OnRead()
        {
            // записываем данные в буфер
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddByte16(TimeRestore, Endianess.Little);
            bl.AddByte8(VibroPower);
            bl.AddByte8((byte)(FlagNet == false ? 0 : 1));
            bl.AddByte16(TcpTimeout, Endianess.Little);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            return bl.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            TimeRestore = (ushort)bl.GetByte16(Endianess.Little);
            VibroPower = bl.GetByte8();
            // Any non-zero byte means true; OnRead writes it back as 1.
            FlagNet = (bl.GetByte8() == 0) ? false : true;
            TcpTimeout = (ushort)bl.GetByte16(Endianess.Little);
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            return true;
        }
    }

    public class DeviceBlockLog : DeviceBlockBase
    {
        /*******************************************************************************
        ************** Класс Блок журнала событий
        *******************************************************************************/
        private const int RESERVED_SIZE = 5;
        /// <summary>
        /// One log level per module index, 256 in all, each stored as a single byte.
        /// </summary>
        private const int LOG_MOD_COUNT = 256;

        /// <summary>
        /// Values of CountLogRes: LogDaysRecalculate picks LOGDAYS_ON when any module level is
        /// non-zero and LOGDAYS_OFF otherwise.
        /// </summary>
        public const int LOGDAYS_ON = 30;
        public const int LOGDAYS_OFF = 0xFFFF;

        public const string LOG_NAME_NONAME = "Без имени";
        public const string LOG_NAME_OFF = "Выкл.";
        public const string LOG_NAME_ON = "Вкл.";

        private byte[] _reserved;

        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        public ushort CountLogRes { get; set; }
        public MirevelDeviceLogLevel[] Mods { get; set; }
        public string ConfigName { get; set; }

        [XmlIgnore] // для сериализации использовать свойство CountLogRes
        public bool IsLogEnableOnDevice
        {
            // Counts as enabled when any module level casts to a non-zero int.
            get
            {
                foreach (MirevelDeviceLogLevel mod in Mods)
                {
                    if ((int)mod != 0)
                        return true;
                }
                return false;
            }
            set
            {
                // Enabling sets CountLogRes to 30, resets every level to Off, then sets a fixed
                // set of modules to Info: 19 indexes for the listed A-series types and 26 for any
                // other type. The chosen set therefore depends on TypDevice being set first.
                if (value)
                {
                    CountLogRes = LOGDAYS_ON;

                    for (int i = 0; i < LOG_MOD_COUNT; ++i)
                    {
                        Mods[i] = MirevelDeviceLogLevel.Off;
                    }

                    if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A4_04 || TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                    {
                        Mods[1] = MirevelDeviceLogLevel.Info;
                        Mods[27] = MirevelDeviceLogLevel.Info;
                        Mods[5] = MirevelDeviceLogLevel.Info;
                        Mods[33] = MirevelDeviceLogLevel.Info;
                        Mods[34] = MirevelDeviceLogLevel.Info;
                        Mods[30] = MirevelDeviceLogLevel.Info;
                        Mods[4] = MirevelDeviceLogLevel.Info;
                        Mods[13] = MirevelDeviceLogLevel.Info;
                        Mods[2] = MirevelDeviceLogLevel.Info;
                        Mods[24] = MirevelDeviceLogLevel.Info;
                        Mods[46] = MirevelDeviceLogLevel.Info;
                        Mods[40] = MirevelDeviceLogLevel.Info;
                        Mods[41] = MirevelDeviceLogLevel.Info;
                        Mods[42] = MirevelDeviceLogLevel.Info;
                        Mods[43] = MirevelDeviceLogLevel.Info;
                        Mods[11] = MirevelDeviceLogLevel.Info;
                        Mods[59] = MirevelDeviceLogLevel.Info;
                        Mods[16] = MirevelDeviceLogLevel.Info;
                        Mods[19] = MirevelDeviceLogLevel.Info;
                    }
                    else
                    {
                        Mods[1] = MirevelDeviceLogLevel.Info;
                        Mods[2] = MirevelDeviceLogLevel.Info;
                        Mods[21] = MirevelDeviceLogLevel.Info;
                        Mods[122] = MirevelDeviceLogLevel.Info;
                        Mods[24] = MirevelDeviceLogLevel.Info;
                        Mods[27] = MirevelDeviceLogLevel.Info;
                        Mods[46] = MirevelDeviceLogLevel.Info;
                        Mods[40] = MirevelDeviceLogLevel.Info;
                        Mods[135] = MirevelDeviceLogLevel.Info;
                        Mods[41] = MirevelDeviceLogLevel.Info;
                        Mods[42] = MirevelDeviceLogLevel.Info;
                        Mods[43] = MirevelDeviceLogLevel.Info;
                        Mods[44] = MirevelDeviceLogLevel.Info;
                        Mods[136] = MirevelDeviceLogLevel.Info;
                        Mods[5] = MirevelDeviceLogLevel.Info;
                        Mods[4] = MirevelDeviceLogLevel.Info;
                        Mods[11] = MirevelDeviceLogLevel.Info;
                        Mods[30] = MirevelDeviceLogLevel.Info;
                        Mods[32] = MirevelDeviceLogLevel.Info;
                        Mods[65] = MirevelDeviceLogLevel.Info;
                        Mods[33] = MirevelDeviceLogLevel.Info;
                        Mods[59] = MirevelDeviceLogLevel.Info;
                        Mods[34] = MirevelDeviceLogLevel.Info;
                        Mods[16] = MirevelDeviceLogLevel.Info;
                        Mods[19] = MirevelDeviceLogLevel.Info;
                        Mods[120] = MirevelDeviceLogLevel.Info;
                    }
                }
                else
                {
                    // Disabling stores 0xFFFF and resets every level to Off, but the listed
                    // A-series types still get modules 1, 27, 5, 33, 34 and 30 set back to Info.
                    CountLogRes = LOGDAYS_OFF;

                    for (int i = 0; i < LOG_MOD_COUNT; ++i)
                    {
                        Mods[i] = MirevelDeviceLogLevel.Off;
                    }

                    if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A4_04 || TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                    {
                        Mods[1] = MirevelDeviceLogLevel.Info;
                        Mods[27] = MirevelDeviceLogLevel.Info;
                        Mods[5] = MirevelDeviceLogLevel.Info;
                        Mods[33] = MirevelDeviceLogLevel.Info;
                        Mods[34] = MirevelDeviceLogLevel.Info;
                        Mods[30] = MirevelDeviceLogLevel.Info;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the defaults directly instead of through IsLogEnableOnDevice, so construction does
        /// not depend on TypDevice.
        /// </summary>
        public DeviceBlockLog()
            : base(DeviceBlockBaseTyp.Log)
        {
            Reserved = new byte[RESERVED_SIZE];
            Mods = new MirevelDeviceLogLevel[LOG_MOD_COUNT];

            CountLogRes = LOGDAYS_OFF;
            for (int i = 0; i < LOG_MOD_COUNT; ++i)
            {
                Mods[i] = MirevelDeviceLogLevel.Off;
            }

            ConfigName = LOG_NAME_NONAME;
        }

        /// <summary>
        /// Goes through the IsLogEnableOnDevice setter, so the factory module set follows the
        /// current TypDevice.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            IsLogEnableOnDevice = false;
        }

        protected override byte[] OnRead()
        {
            // Recomputes CountLogRes from Mods first, so the emitted day count always agrees with
            // the levels.
            LogDaysRecalculate();

            // записываем данные в буфер
            ByteList bl = new ByteList();
            // Version is overwritten with this fixed value on every OnRead, replacing whatever
            // OnWrite parsed.
            Version = 0xAB;
            bl.AddByte8(Version);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            bl.AddByte16(CountLogRes, Endianess.Little);
            for (int q = 0; q < LOG_MOD_COUNT; q++)
            {
                bl.AddByte8((byte)Mods[q]);
            }
            return bl.Buffer;
        }

        /// <summary>
        /// Parses 264 bytes: Version at 0, reserved at 1–5, CountLogRes little-endian at 6–7, and
        /// one level byte per module at 8–263. The enum cast accepts any byte value, named or not.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            CountLogRes = (ushort)bl.GetByte16(Endianess.Little);
            for (int q = 0; q < LOG_MOD_COUNT; q++)
            {
                Mods[q] = (MirevelDeviceLogLevel)bl.GetByte8();
            }
            return true;
        }

        /// <summary>
        /// Compares only the 256 module levels; CountLogRes, Reserved, Version and ConfigName are
        /// ignored.
        /// </summary>
        public bool IsSame(DeviceBlockLog blockLog)
        {
            for (int i = 0; i < LOG_MOD_COUNT; ++i)
            {
                if (Mods[i] != blockLog.Mods[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Copies CountLogRes and each level into this object's own Mods array, so the two blocks
        /// do not share an array; Version, Reserved and ConfigName are left alone.
        /// </summary>
        public void CopyConfig(DeviceBlockLog blockLog)
        {
            CountLogRes = blockLog.CountLogRes;
            for (int i = 0; i < LOG_MOD_COUNT; ++i)
            {
                Mods[i] = blockLog.Mods[i];
            }
        }

        /// <summary>
        /// Example: if only Mods[5] is non-zero the result is 30, and if every level is zero it is
        /// 0xFFFF.
        /// </summary>
        public void LogDaysRecalculate()
        {
            for (int i = 0; i < LOG_MOD_COUNT; ++i)
            {
                if ((int)Mods[i] != 0)
                {
                    CountLogRes = LOGDAYS_ON;
                    return;
                }
            }

            CountLogRes = LOGDAYS_OFF;
        }

        public override int GetPartialParts()
        {
            // Ceiling of Size divided by the 140-byte part size (0x1C × 5). For example, a Size of
            // 264 gives 1 full part plus a 124-byte remainder, so 2 parts; a Size of 280 divides
            // exactly into 2.
            int res = Size / GetPartialSize();
            int res2 = (Size % GetPartialSize() > 0) ? 1 : 0;
            return res + res2;
        }

        public override int GetPartialSize()
        {
            return 0x001C * 5;
        }
    }
}
