/*
 * Models fifteen ZE units on an RS-485 line, each with address, version, identification type, flag
 * bits, service code, relay indexes, ZeRazReg and ZeRazTm bytes and ten shleif configs.
 * DeviceBlockZe lays out a 40-byte reserved head followed by fifteen 64-byte ZeDevice slices. Each
 * ZeDevice writes its scalar fields, then adjusts its shleifs' mode flags and appends each
 * shleif's 16-bit Cfg and 8-bit CfgEx. Reading the Buffer property therefore changes shleif state,
 * and assigning it reloads every shleif before DecideShlTypDetailed runs on them.
 */
using System;
using System.Text;

namespace SolteRex
{
    /// <summary>
    /// Параметры ЭО
    /// </summary>
    public class ZeDevice : ModuleNotifyBase
    {
        /// <summary>
        /// 64 = 5 single bytes + 5 service-code bytes + 5 more single bytes + 19 reserved + 10
        /// shleifs × 3 bytes; DeviceBlockZe slices its image by this value.
        /// </summary>
        public const int TOTAL_SIZE = 64;

        #region Fields

        /// <summary>
        /// Размер бинарника
        /// </summary>
        const int RESERVED_SIZE = 19;
        const int SERVICE_CODE_SIZE = 5;
        const int ZE_SHL_MAX = 10;

        #region BitFlags

        /// <summary>
        /// Индикатор переключения отображения с разделов/шлейфов во время тревоги
        /// </summary>
        public const byte ZE_FLAGS_TM_SHOW_RAZDELS_INSTEAD_SHL = 1 << 0;
        /// <summary>
        /// Отказ RS485
        /// </summary>
        public const byte ZE_FLAGS_EV_RS485_FAILURE = 1 << 1;
        /// <summary>
        /// Отложенная ТРЕВОГА
        /// </summary>
        public const byte ZE_FLAGS_EV_DELAYED_ALARM = 1 << 2;
        public const byte ZE_FLAGS_EV_TAMPER = 1 << 3;
        /// <summary>
        /// Поляр. сигнала Ident
        /// </summary>
        public const byte ZE_FLAGS_IDENT_SWITCH_INVERT = 1 << 4;
        /// <summary>
        /// Управление основным питанием
        /// </summary>
        public const byte ZE_FLAGS_PWR_CTL_MAIN = 1 << 5;

        #endregion

        #endregion

        #region Openned

        byte _zeAdr485;
        byte _zeVer;
        byte _shlIndex;
        IdentTyp _ident;
        byte _zeFlags;
        string _serviceCode;

        byte _out2RIdxR;
        byte _out2RIdxD;
        byte _out2RIdxL;
        byte[] _reserved;

        DeviceBlockShl[] _shls;
        byte _zeRazReg;
        byte _zeRazTm;

        /// <summary>
        /// Адрес ЭО на линии RS-485
        /// </summary>
        public byte ZeAdr485
        {
            get { return _zeAdr485; }
            set
            {
                // Setters like this raise OnPropertyChanged only when the value actually differs,
                // so Write assigning an equal value stays silent.
                if (_zeAdr485 != value)
                {
                    _zeAdr485 = value;
                    OnPropertyChanged("ZeAdr485");
                }
            }
        }

        public byte ZeVer
        {
            get { return _zeVer; }
            set
            {
                if (_zeVer != value)
                {
                    _zeVer = value;
                    OnPropertyChanged("ZeVer");
                }
            }
        }

        /// <summary>
        /// Входит в состав шлейфа с индексом Size=1
        /// </summary>
        public byte Index
        {
            get { return _shlIndex; }
            set
            {
                if (_shlIndex != value)
                {
                    _shlIndex = value;
                    OnPropertyChanged("Index");

                    // Shleifs are numbered consecutively after the base index: Index 20 gives
                    // shleifs 21 to 30. The renumbering runs only on an actual change, so
                    // assigning the same value leaves shleif numbers untouched.
                    for (int i = 0; i < ZE_SHL_MAX; i++)
                    {
                        Shls[i].Index = _shlIndex + i + 1;
                    }
                }
            }
        }
        /// <summary>
        /// Тип идентификации
        /// </summary>
        public IdentTyp Ident
        {
            get { return _ident; }
            set
            {
                if (_ident != value)
                {
                    _ident = value;
                    OnPropertyChanged("Ident");
                }
            }
        }
        /// <summary>
        /// Unlike most properties here, ZeFlags, the three relay indexes, Reserved and Shls raise
        /// no change notification.
        /// </summary>
        public byte ZeFlags
        {
            get { return _zeFlags; }
            set
            {
                _zeFlags = value;
            }
        }

        /// <summary>
        /// Сервисный код авторизации
        /// </summary>
        public string ServiceCode
        {
            get { return _serviceCode; }
            set
            {
                if (_serviceCode != value)
                {
                    _serviceCode = value;
                    OnPropertyChanged("ServiceCode");
                }
            }
        }

        /// <summary>
        /// Реле-выход П (Сработка)
        /// </summary>
        public byte Out2RIdxR
        {
            get { return _out2RIdxR; }
            set
            {
                _out2RIdxR = value;
            }
        }

        /// <summary>
        /// Реле-выход Н (Техсостояние)
        /// </summary>
        public byte Out2RIdxD
        {
            get { return _out2RIdxD; }
            set
            {
                _out2RIdxD = value;
            }
        }

        /// <summary>
        /// Реле-выход О (Недостоверные данные)
        /// </summary>
        public byte Out2RIdxL
        {
            get { return _out2RIdxL; }
            set
            {
                _out2RIdxL = value;
            }
        }

        public byte ZeRazReg
        {
            get { return _zeRazReg; }
            set
            {
                if (_zeRazReg != value)
                {
                    _zeRazReg = value;
                    OnPropertyChanged("ZeRazReg");
                }
            }
        }

        public byte ZeRazTm
        {
            get { return _zeRazTm; }
            set
            {
                if (_zeRazTm != value)
                {
                    _zeRazTm = value;
                    OnPropertyChanged("ZeRazTm");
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
            set
            {
                _shls = value;
            }
        }

        #endregion

        /// <summary>
        /// Данные бинарника
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }
        public ZeDevice()
        {
            // The shleifs must exist before Factory runs, because the Index setter renumbers them.
            // Since _shlIndex starts at 0, Factory's Index = 0 changes nothing and the 1 to 10
            // numbering set here stays.
            Shls = new DeviceBlockShl[ZE_SHL_MAX];
            for (int i = 0; i < ZE_SHL_MAX; i++)
            {
                var shl = new DeviceBlockShl();
                shl.Index = i + 1;
                Shls[i] = shl;
            }

            Factory();
        }

        public void Factory()
        {
            for (int i = 0; i < ZE_SHL_MAX; i++)
            {
                Shls[i].Factory();
            }

            Reserved = new byte[RESERVED_SIZE];
            ZeAdr485 = 0;
            ZeVer = 0;
            // On first construction this is a no-op, but resetting a unit whose index was non-zero
            // renumbers its shleifs back to 1 to 10.
            Index = 0;
            Ident = IdentTyp.Touch;
            // Turns on only the RS-485 failure bit (bit 1, value 2) and the tamper bit (bit 3,
            // value 8).
            ZeFlags = ZE_FLAGS_EV_RS485_FAILURE | ZE_FLAGS_EV_TAMPER; //10
            ServiceCode = "1111";
            ZeRazReg = 1;
            ZeRazTm = 255;
            Out2RIdxR = 0;
            Out2RIdxD = 0;
            Out2RIdxL = 0;
        }

        byte[] Read()
        {
            var b = new ByteList();
            b.AddByte8(ZeAdr485);
            b.AddByte8(ZeVer);
            b.AddByte8(Index);
            b.AddByte8((byte)Ident);
            b.AddByte8(ZeFlags);
            b.AddString(ServiceCode, SERVICE_CODE_SIZE);
            b.AddByte8(Out2RIdxR);
            b.AddByte8(Out2RIdxD);
            b.AddByte8(Out2RIdxL);
            b.AddByte8(ZeRazReg);
            b.AddByte8(ZeRazTm);
            b.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < ZE_SHL_MAX; i++)
            {
                // Flag pass before writing: a Kts, Water or Gas mark forces Auto and Always on,
                // Night is always cleared, and Auto or Always clears Sched. Sched therefore
                // survives only when both are off. Example: a gas-marked shleif with Sched set
                // ends with Auto and Always true and Sched false.
                if(Shls[i].IsMark_Kts || Shls[i].IsMark_Water || Shls[i].IsMark_Gas)
                {
                    Shls[i].Auto = true;
                    Shls[i].Always = true;
                }

                Shls[i].Night = false;

                if (Shls[i].Auto || Shls[i].Always)
                    Shls[i].Sched = false;

                if (Shls[i].Sched)
                {
                    Shls[i].Auto = false;
                    Shls[i].Always = false;
                }
            }

            // Shleif data is written after the flag pass, and the adjusted flags remain on the
            // shleif objects.
            for (int i = 0; i < ZE_SHL_MAX; i++)
            {
                b.AddByte16(Shls[i].Cfg, Endianess.Little);
                b.AddByte8(Shls[i].CfgEx);
            }

            return b.Buffer;
        }

        void Write(byte[] buffer)
        {
            var b = new ByteList(buffer);

            ZeAdr485 = b.GetByte8();
            ZeVer = b.GetByte8();
            // Setting Index here renumbers the shleifs before their Cfg values are loaded.
            Index = b.GetByte8();
            Ident = (IdentTyp)b.GetByte8();
            ZeFlags = b.GetByte8();
            ServiceCode = b.GetString(SERVICE_CODE_SIZE);
            Out2RIdxR = b.GetByte8();
            Out2RIdxD = b.GetByte8();
            Out2RIdxL = b.GetByte8();
            ZeRazReg = b.GetByte8();
            ZeRazTm = b.GetByte8();
            Reserved = b.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < ZE_SHL_MAX; i++)
            {
                Shls[i].Cfg = b.GetByte16(Endianess.Little);
                Shls[i].CfgEx = b.GetByte8();
            }

            // A separate pass runs DecideShlTypDetailed only after all ten shleifs have their Cfg
            // and CfgEx loaded.
            for (int i = 0; i < ZE_SHL_MAX; i++)
            {
                Shls[i].DecideShlTypDetailed();
            }
        }
    }

    /// <summary>
    /// Параметры списка ЭО
    /// </summary>
    public class DeviceBlockZe : ModuleNotifyBase
    {
        /// <summary>
        /// Размер бинарника
        /// </summary>
        const int RESERVED_SIZE = 40;
        /// <summary>
        /// The image is 40 + 15 × 64 = 1000 bytes.
        /// </summary>
        const int ZE_MAX = 15;

        byte[] _reserved;
        ZeDevice[] _zes;

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }
        public ZeDevice[] Zes
        {
            get { return _zes; }
            set { _zes = value; }
        }

        /// <summary>
        /// Данные бинарника
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public DeviceBlockZe()
        {
            // The fifteen ZeDevice objects are created once and reused by Factory and Write.
            Reserved = new byte[RESERVED_SIZE];

            Zes = new ZeDevice[ZE_MAX];
            for (int i = 0; i < ZE_MAX; i++)
            {
                Zes[i] = new ZeDevice();
            }
        }

        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];

            for (int i = 0; i < ZE_MAX; i++)
            {
                Zes[i].Factory();
            }
        }

        void Write(byte[] buffer)
        {
            var b = new ByteList(buffer);

            Reserved = b.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < ZE_MAX; i++)
            {
                // Each unit takes the next 64-byte slice, filled into the existing object so Zes
                // keeps all fifteen entries.
                Zes[i].Buffer = b.GetBuffer(ZeDevice.TOTAL_SIZE);
            }
        }

        byte[] Read()
        {
            var b = new ByteList();

            b.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < ZE_MAX; i++)
            {
                // Getting each unit's Buffer runs its shleif flag pass, so serializing this block
                // can change Auto, Always, Sched and clears Night on all 150 shleifs.
                b.AddBuffer(Zes[i].Buffer);
            }

            return b.Buffer;
        }
    }
}
