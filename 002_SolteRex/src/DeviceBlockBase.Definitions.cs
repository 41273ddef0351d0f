/*
 * Defines the abstract base for device configuration blocks and several concrete blocks that
 * convert between typed fields and the fixed byte layouts exchanged with a device. The base keeps
 * a block type, which picks size, command codes and description from a lookup table, plus the
 * device type and firmware version. ToBuffer and FromBuffer call the subclass OnRead and OnWrite
 * hooks and apply per-type length rules, and Factory resets defaults through OnFactory.
 * SetTypDevice should precede Factory, because some defaults depend on the device type, and
 * SetVerDevice re-runs the firmware support check. Helper classes serialize phone endpoints and
 * serial settings as fixed-width pieces, and a static table maps radio sensor codes to sensor
 * descriptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SolteRex
{
    //#####################################
    //#####################################
    //#####################################
    // БЛОК БАЗОВЫЙ

    [XmlInclude(typeof(DeviceBlockVersion))]
    [XmlInclude(typeof(DeviceBlockRs485))]
    [XmlInclude(typeof(DeviceBlockKeys))]
    [XmlInclude(typeof(DeviceBlockRcd))]
    [XmlInclude(typeof(DeviceBlockShls))]
    [XmlInclude(typeof(DeviceBlockData))]
    [XmlInclude(typeof(DeviceBlockSms))]
    [XmlInclude(typeof(DeviceBlockVoice))]
    [XmlInclude(typeof(DeviceBlockMi))]
    [XmlInclude(typeof(DeviceBlockSti))]
    [XmlInclude(typeof(DeviceBlockLog))]
    [XmlInclude(typeof(DeviceBlockSchedules))]
    [XmlInclude(typeof(DeviceBlockPower))]
    [XmlInclude(typeof(DeviceBlockSoftwdt))]
    [XmlInclude(typeof(DeviceBlockOutputs))]
    [XmlInclude(typeof(DeviceBlockEgts))]
    [XmlInclude(typeof(DeviceBlockTamper))]
    [XmlInclude(typeof(DeviceBlockUsers))]
    [XmlInclude(typeof(DeviceBlockPartite))]
    [XmlInclude(typeof(DeviceBlockPartite2))]
    [XmlInclude(typeof(DeviceBlockPartite3))]
    [XmlInclude(typeof(DeviceBlockRelays))]
    [XmlInclude(typeof(DeviceBlockRelays2))]
    [XmlInclude(typeof(DeviceBlockCalibr))]
    [XmlInclude(typeof(DeviceBlockDvn))]
    [XmlInclude(typeof(DeviceBlockPass))]
    [XmlInclude(typeof(DeviceBlockStrings))]
    [XmlInclude(typeof(DeviceBlockOutputs2))]
    [XmlInclude(typeof(DeviceBlockOutputs2Remote))]
    [XmlInclude(typeof(DeviceBlockDallas))]
    [XmlInclude(typeof(DeviceBlockTelem))]
    [XmlInclude(typeof(DeviceBlockTelemEx))]
    [XmlInclude(typeof(DeviceBlockUsers2))]
    [XmlInclude(typeof(DeviceBlockPlaylist))]
    public abstract class DeviceBlockBase : ModuleNotifyBase, IMarshalBuffer
    {
        // Fixed at construction and never reassigned; through the block table it selects the
        // expected byte size, both command codes and the description, so each subclass constructor
        // passes its own value to the base.
        private DeviceBlockBaseTyp _typ;

        private byte _version;// версия блока
        // Value copied into Version by Factory(); subclasses can change it through the protected
        // property so that a factory reset restores a different version.
        private byte _versionFactory;

        // Set through SetTypDevice or the public property; only SetTypDevice also calls the
        // OnSetTypDevice hook.
        private MirevelDeviceTyp _typDevice; // устройство

        private MsrvCommandCode _cmdRead; // команда чтения блока
        private MsrvCommandCode _cmdWrite; // команда записи блока
        private string _desc; // Описание блока

        private bool _isWrite;
        private bool _isRead;

        // Device firmware version parts recorded by SetVerDevice; all of hi, lo and lit at zero
        // means the version is unknown, as IsVerKnown reports.
        private byte _verHi;
        private byte _verLo;
        private byte _verLit;
        private byte _verHwRev;
        private byte _verSwRev;
        private byte _verProcRev;

        // Starts at true in the constructor; overrides of OnSetVerDevice, such as the one in
        // DeviceBlockData, recompute it from the device type and version.
        private bool _isSupportedByFirmware;

        private byte[] _dataBuffer;

        private bool _isDirty; // запись не проходила после создания

        // Subclass hooks: OnRead produces the block's bytes in the device layout, OnWrite parses
        // them, and OnFactory restores default field values; the public ToBuffer, FromBuffer and
        // Factory wrap them.
        protected abstract void OnFactory();
        protected abstract bool OnWrite(byte[] buffer);
        protected abstract byte[] OnRead();

        protected byte VersionFactory { get { return _versionFactory; } set { _versionFactory = value; } }


        public DeviceBlockBaseTyp Typ { get { return _typ; } }
        public byte Version { get { return _version; } set { _version = value; } }
        // Looked up on every access rather than cached, so it always matches the table entry for
        // Typ; ToBuffer, FromBuffer and the subclass asserts compare lengths against it.
        public Int32 Size { get { return DeviceBlockBaseTable.GetSize(Typ); } } // Размер определяется типом

        public MirevelDeviceTyp TypDevice { get { return _typDevice; } set { _typDevice = value; } }
        public MsrvCommandCode CmdRead { get { return _cmdRead; } }
        public MsrvCommandCode CmdWrite { get { return _cmdWrite; } }
        public string Desc { get { return _desc; } }


        // IsWrite, IsRead and PartialBlock are excluded from XML, so after deserialization they
        // keep their constructor defaults: false, false and -1.
        [XmlIgnore]
        public bool IsWrite { get { return _isWrite; } set { _isWrite = value; } }
        [XmlIgnore]
        public bool IsRead { get { return _isRead; } set { _isRead = value; } }

        public byte VerHi { get { return _verHi; } set { _verHi = value; } }
        public byte VerLo { get { return _verLo; } set { _verLo = value; } }
        public byte VerLit { get { return _verLit; } set { _verLit = value; } }
        public byte VerHwRev { get { return _verHwRev; } set { _verHwRev = value; } }
        public byte VerSwRev { get { return _verSwRev; } set { _verSwRev = value; } }
        public byte VerProcRev { get { return _verProcRev; } set { _verProcRev = value; } }

        public bool IsSupportedByFirmware { get { return _isSupportedByFirmware; } set { _isSupportedByFirmware = value; } }


        [XmlIgnore]
        public int PartialBlock { get; set; }

        public bool IsDirty { get { return _isDirty; } set { _isDirty = value; } }


        // Конструктор
        public DeviceBlockBase(DeviceBlockBaseTyp typ)
        {
            // Current and factory version start at the same value, so Factory() leaves Version
            // unchanged unless a subclass alters VersionFactory.
            _typ = typ;
            _version = 170;
            _versionFactory = 170;

            // Command codes and description depend only on the block type, so they are fetched
            // once here and never refreshed.
            _cmdRead = DeviceBlockBaseTable.GetCommandCode(_typ, false);
            _cmdWrite = DeviceBlockBaseTable.GetCommandCode(_typ, true);
            _desc = DeviceBlockBaseTable.GetDesc(_typ);

            IsWrite = false;
            IsRead = false;

            VerHi = 0;
            VerLo = 0;
            VerLit = 0;
            VerHwRev = 0;
            VerSwRev = 0;
            VerProcRev = 0;
            IsSupportedByFirmware = true;

            _dataBuffer = null;

            PartialBlock = -1;

            // A new block counts as dirty; Factory() sets the flag again.
            IsDirty = true;
        }

        // Stores the device type before calling the hook, so overrides of OnSetTypDevice can
        // already read TypDevice. Call this before Factory() when defaults depend on the device
        // type, as DeviceBlockData.OnFactory does.
        public void SetTypDevice(MirevelDeviceTyp typDevice)
        {
            _typDevice = typDevice;
            OnSetTypDevice(typDevice);
        }

        protected virtual void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
        }

        public void SetVerDevice(byte hi, byte lo, byte lit, byte hwRev, byte swRev, byte procRev)
        {
            // A report of all zeros in hi, lo and lit is treated as no version: the stored parts,
            // including the three revision bytes, are kept, yet OnSetVerDevice still runs so
            // support flags are re-evaluated against them.
            if (hi != 0 || lo != 0 || lit != 0)
            {
                VerHi = hi;
                VerLo = lo;
                VerLit = lit;
                VerHwRev = hwRev;
                VerSwRev = swRev;
                VerProcRev = procRev;
            }

            OnSetVerDevice();
        }

        public bool IsVerKnown()
        {
            if (VerHi == 0 && VerLo == 0 && VerLit == 0)
            {
                return false;
            }

            return true;
        }

        // Compares the stored version with hi.lo.lit part by part: the first differing part
        // decides, and equal versions are not below. Example: stored 1.9.0 against (1, 9, 1) ties
        // on hi and lo, then 0 < 1 gives true; stored 2.0.0 gives false at the first step. An
        // unknown 0.0.0 is below any non-zero version, so callers check IsVerKnown first.
        public bool IsVerBelow(byte hi, byte lo, byte lit)
        {
            if (VerHi > hi)
            {
                return false;
            }
            else if (VerHi < hi)
            {
                return true;
            }

            if (VerLo > lo)
            {
                return false;
            }
            else if (VerLo < lo)
            {
                return true;
            }

            if (VerLit > lit)
            {
                return false;
            }
            else if (VerLit < lit)
            {
                return true;
            }

            return false;
        }

        protected virtual void OnSetVerDevice()
        {
        }


        //
        // Заводские параметры блока
        //
        public void Factory()
        {
            // Version is reset before OnFactory so the hook sees the factory value, and
            // OnSetVerDevice runs last so support flags follow the restored state.
            Version = VersionFactory;
            IsDirty = true;
            OnFactory();
            OnSetVerDevice();
        }


        /// <summary>
        /// Определение количества команд для передачи всего блока целиком (без разделений)
        /// </summary>
        public virtual Int32 GetPartialParts()
        {
            // Default for blocks sent in one command; blocks that split their transfer override
            // this together with GetPartialSize.
            return 1;
        }

        /// <summary>
        /// Определение полного размера блока
        /// </summary>
        public virtual Int32 GetPartialSize()
        {
            return 0;
        }


        //
        // Экспорт в бинарный буфер (сериализация)
        //
        public byte[] ToBuffer()
        {
            // The subclass OnRead produces the bytes; for the seven types excluded by the nested
            // checks the result is returned exactly as produced, whatever its length.
            _dataBuffer = OnRead(); // ручное заполнение блока
            if (_typ != DeviceBlockBaseTyp.Rs485)
            {
                if (_typ != DeviceBlockBaseTyp.ShlsMars)
                {
                    if (_typ != DeviceBlockBaseTyp.OutputsMars)
                    {
                        if (_typ != DeviceBlockBaseTyp.RcdMars)
                        {
                            if (_typ != DeviceBlockBaseTyp.SibCalib_0_0)
                            {
                                if (_typ != DeviceBlockBaseTyp.Outputs2)
                                {
                                    if (_typ != DeviceBlockBaseTyp.Outputs2Remote)
                                    {
                                        // For every other type a buffer shorter than Size is
                                        // passed to Mem.Resize with the shortfall negated; e.g.
                                        // Size 128 and 120 produced bytes give delta 8 and a call
                                        // with -8. A buffer already Size long or longer is
                                        // returned unchanged.
                                        if (_dataBuffer.Length < Size)
                                        {
                                            Int32 delta = Size - _dataBuffer.Length;
                                            _dataBuffer = Mem.Resize(_dataBuffer, -delta);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return _dataBuffer;
        }


        //
        // Импорт из бинарного буфера (десериализация)
        //
        public void FromBuffer(byte[] buffer)
        {
            // A null buffer counts as length zero, but for the types listed below the length is
            // overwritten with Size, so only the null check at the end stops the write for them.
            Int32 bufsize = (buffer != null) ? buffer.Length : 0;

            // For these nine types the length check is bypassed by treating the buffer as exactly
            // Size bytes, so a buffer of any length reaches OnWrite; the list overlaps the
            // ToBuffer exclusions but adds Version and Telem.
            if (_typ == DeviceBlockBaseTyp.Rs485)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.ShlsMars)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.OutputsMars)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.RcdMars)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.SibCalib_0_0)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.Outputs2)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.Outputs2Remote)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.Version)
            {
                bufsize = Size;
            }

            if (_typ == DeviceBlockBaseTyp.Telem)
            {
                bufsize = Size;
            }

            // All other types are parsed only when the buffer length equals Size exactly; a
            // mismatch or null leaves the block untouched without an error, and the bool returned
            // by OnWrite is discarded.
            if (buffer != null && bufsize == Size)
            {
                OnWrite(buffer); // ручное заполнение блока
            }
        }

    } // DeviceBlockBase


    //-----------------------------------
    //
    // Конечная точка события
    //
    public class DeviceBlockEndPoint
    {
        /// <summary>
        /// Two phone fields of 16 bytes each, so one endpoint occupies 32 bytes; DeviceBlockData
        /// reads each endpoint with TOTAL_SIZE.
        /// </summary>
        private const int PHONE_COUNT = 2;
        public const int PHONE_SIZE = 16; // Ограничено блоком кодов доступа пользователя
        public const int TOTAL_SIZE = PHONE_SIZE * PHONE_COUNT;

        private string[] _phones;

        public string[] Phones
        {
            get { return _phones; }
            set { _phones = value; }
        }

        /// <summary>
        /// Nothing is cached: every get serializes Phones anew, and every set parses the bytes into
        /// Phones at once.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get 
            {
                return Read();
            }

            set 
            {
                Write(value);
            }
        }

        public DeviceBlockEndPoint()
        {
            // Empty strings rather than nulls, so an endpoint can be serialized right after
            // construction.
            Phones = new string[PHONE_COUNT];
            for (int i = 0; i < PHONE_COUNT; i++)
            {
                Phones[i] = "";
            }
        }

        public void Factory()
        {
            for (int i = 0; i < PHONE_COUNT; i++)
            {
                Phones[i] = "";
            }
        }

        private byte[] Read()
        {
            // Null entries are replaced with empty strings in the array itself before each is
            // added at fixed width PHONE_SIZE, so reading Buffer also normalizes Phones.
            ByteList list = new ByteList();

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                if (Phones[i] == null)
                {
                    Phones[i] = "";
                }

                list.AddString(Phones[i], PHONE_SIZE);
            }

            return list.Buffer;
        }

        private void Write(byte[] buffer)
        {
            // Reads the two fixed-width strings in order and overwrites the existing Phones
            // entries; the array keeps its length of two.
            ByteList list = new ByteList(buffer);

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                Phones[i] = list.GetString(PHONE_SIZE, null);
            }
        }


    } // DeviceBlockEndPoint




    //
    // Блок описателей
    //
    public class DeviceBlockDallas : DeviceBlockBase
    {
        /// <summary>
        /// Wire layout: one version byte, 7 reserved bytes, then 8 ROM ids of 8 bytes each, 1 + 7 +
        /// 64 = 72 bytes, which the Debug.Assert in OnRead checks against the table Size.
        /// </summary>
        private const int RESERVED_SIZE = 7;
        private const int ROM_COUNT = 8;
        private const int ROM_SIZE = 8;
        private byte[] _reserved; // Зарезервировано

        private DallasRomId[] _roms;


        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        public DallasRomId[] Roms { get { return _roms; } set { _roms = value; } }


        public DeviceBlockDallas()
            : base(DeviceBlockBaseTyp.Dallas)
        {
            Reserved = new byte[RESERVED_SIZE];

            Roms = new DallasRomId[ROM_COUNT];
            for (int i = 0; i < ROM_COUNT; i++)
            {
                Roms[i] = new DallasRomId();
            }
        }

        protected override void OnFactory()
        {
            // Keeps the existing DallasRomId objects and replaces only their bytes with zeroed
            // 8-byte arrays.
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < ROM_COUNT; i++)
            {
                Roms[i].Buffer = new byte[ROM_SIZE];
            }
        }


        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            list.AddByte8(Version);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < ROM_COUNT; i++)
            {
                list.AddBuffer(Roms[i].Buffer);
            }

            Debug.Assert(list.Length == Size);

            return list.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            // Fields are read in the same order OnRead writes them; the version byte from the
            // device overwrites the current Version.
            ByteList list = new ByteList(buffer);
            Version = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < ROM_COUNT; i++)
            {
                Roms[i].Buffer = list.GetBuffer(ROM_SIZE);
            }

            Debug.Assert(list.Length == Size);

            return true;
        }

    } // DeviceBlockDallas



    //
    // Блок
    //
    public class DeviceBlockData : DeviceBlockBase
    {
        /// <summary>
        /// Layout: version, flag and protocol bytes, 13 reserved, two endpoints plus the incoming
        /// endpoint at 32 bytes each, then 16 reserved: 3 + 13 + 64 + 32 + 16 = 128 bytes.
        /// </summary>
        private const int RESERVED_SIZE = 13;
        private const int RESERVED_SIZE_1 = 16;
        private const int ENDPOINT_COUNT = 2;

        private byte _flag;
        private MirevelProto _proto;
        private byte[] _reserved; // Зарезервировано
        private DeviceBlockEndPoint[] _points;
        private DeviceBlockEndPoint _pointIncom;

        private byte[] _reserved_1; // Зарезервировано


        public byte Flag { get { return _flag; } set { _flag = value; } }
        public MirevelProto Proto { get { return _proto; } set { _proto = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }
        public DeviceBlockEndPoint[] Points { get { return _points; } set { _points = value; } }
        public DeviceBlockEndPoint PointIncom { get { return _pointIncom; } set { _pointIncom = value; } }

        public byte[] Reserved_1 { get { return _reserved_1; } set { _reserved_1 = value; } }


        public DeviceBlockData()
            : base(DeviceBlockBaseTyp.Data)
        {
            Reserved = new byte[RESERVED_SIZE];
            Points = new DeviceBlockEndPoint[ENDPOINT_COUNT];
            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                Points[i] = new DeviceBlockEndPoint();
            }

            PointIncom = new DeviceBlockEndPoint();

            Reserved_1 = new byte[RESERVED_SIZE_1];
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];

            Flag = 0;

            // The default protocol depends on TypDevice, so SetTypDevice must run before
            // Factory(); the seven listed device types get None, and any other type, including an
            // unset one, gets V110.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_03 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_05 ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_04)
            {
                Proto = MirevelProto.None;
            }
            else
            {
                Proto = MirevelProto.V110;
            }

            // Endpoint objects are reused and only their phone strings cleared, so references held
            // elsewhere stay valid.
            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                Points[i].Factory();
            }

            PointIncom.Factory();

            Reserved_1 = new byte[RESERVED_SIZE_1];
        }

        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            list.AddByte8(Version);
            list.AddByte8(Flag);
            list.AddByte8((byte)Proto);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                list.AddBuffer(Points[i].Buffer);
            }
            list.AddBuffer(PointIncom.Buffer);

            list.AddBufferLimited(Reserved_1, RESERVED_SIZE_1);

            Debug.Assert(list.Length == Size);

            return list.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Version = list.GetByte8();
            Flag = list.GetByte8();
            // The protocol byte is cast without a range check, so an unknown value is kept as an
            // unnamed enum value.
            Proto = (MirevelProto)list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                // Each endpoint consumes 32 bytes; the order matches OnRead: the two outgoing
                // endpoints, then the incoming one.
                Points[i].Buffer = list.GetBuffer(DeviceBlockEndPoint.TOTAL_SIZE);
            }
            PointIncom.Buffer = list.GetBuffer(DeviceBlockEndPoint.TOTAL_SIZE);
            Reserved_1 = list.GetBuffer(RESERVED_SIZE_1);

            Debug.Assert(list.Length == Size);

            return true;
        }


        /// <summary>
        /// For the one device type checked, a known firmware with processor revision 1 at version
        /// 1.9.1 or later marks the block unsupported; e.g. 1.9.1 rev 1 gives false, while 1.8.5
        /// rev 1, an unknown version or any other revision gives true. Every other device type is
        /// supported.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && VerProcRev==1 && !IsVerBelow(1, 9, 1))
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

            IsSupportedByFirmware = true;
        }

    } // DeviceBlockData



    //
    // Последовательный интерфейс
    //
    public class DeviceSerialConfig
    {
        /// <summary>
        /// Bits, parity and stop bits take one byte each and the baud rate four: 3 + 4 = 7 bytes.
        /// </summary>
        public const int TOTAL_SIZE = 7;
        private byte _bits;
        private MirevelSerialParity _parity;
        private MirevelSerialStopbits _stopbits;
        private uint _baudrate;


        public byte Bits { get { return _bits; } set { _bits = value; } }
        public MirevelSerialParity Parity { get { return _parity; } set { _parity = value; } }
        public MirevelSerialStopbits Stopbits { get { return _stopbits; } set { _stopbits = value; } }
        public uint Baudrate { get { return _baudrate; } set { _baudrate = value; } }

        [XmlIgnore]
        public byte[] Buffer
        {
            get 
            {
                return Read();
            }

            set 
            {
                Write(value);
            }
        }


        /// <summary>
        /// Leaves every field zero; XmlSerializer needs this constructor, and Factory() or the
        /// Buffer setter supplies usable values.
        /// </summary>
        public DeviceSerialConfig()
        {
        }

        /// <summary>
        /// Casts narrow without checks: databits above 255 keep only the low byte, and a negative
        /// baudrate wraps to a large unsigned value.
        /// </summary>
        public DeviceSerialConfig(int baudrate, int databits, MirevelSerialParity parity, MirevelSerialStopbits stopbits)
        {
            Baudrate = (uint)baudrate;
            Bits = (byte)databits;
            Parity = parity;
            Stopbits = stopbits;
        }


        public void Factory()
        {
            // Factory settings: 8 data bits, no parity, SB_10 stop bits, 9600 baud.
            Bits = 8;
            Parity = MirevelSerialParity.None;
            Stopbits = MirevelSerialStopbits.SB_10;
            Baudrate = 9600;
        }

        private byte[] Read()
        {
            ByteList list = new ByteList();

            list.AddByte8(Bits);
            list.AddByte8((byte)Parity);
            list.AddByte8((byte)Stopbits);
            // Four little-endian bytes; 9600 is 0x2580, written as 80 25 00 00.
            list.AddByte32(Baudrate, Endianess.Little);

            return list.Buffer;

        }

        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Bits = list.GetByte8();
            Parity = (MirevelSerialParity)list.GetByte8();
            Stopbits = (MirevelSerialStopbits)list.GetByte8();
            Baudrate = list.GetByte32(Endianess.Little);
        }


    } // DeviceSerialConfig



    //
    // радиодатчик Talralia
    //
    public class TalraliaSensor
    {
        /// <summary>
        /// Immutable description of a sensor kind: the class-version, info and descriptor codes it
        /// is matched on, and a display title.
        /// </summary>
        private RadioSensorTyp _typ;    
        private Int32 _clver;
        private Int32 _info;
        private Int32 _desc;
        private string _title;

        public RadioSensorTyp Typ { get { return _typ; } }
        public Int32 ClVer { get { return _clver; } }
        public Int32 Info { get { return _info; } }
        public Int32 Desc { get { return _desc; } }
        public string Title { get { return _title; } }



        public TalraliaSensor(RadioSensorTyp typ, Int32 clver, Int32 info, Int32 desc, string title)
        {
            _typ = typ;
            _clver = clver;
            _info = info;
            _desc = desc;
            _title = title;
        }
    }

    //
    // радиодатчик
    //
    public class RadioSensor
    {
        private RadioSensorTyp _typ;
        private Int32 _clver;
        private Int32 _info;
        private string _title;

        public RadioSensorTyp Typ { get { return _typ; } }
        public Int32 ClVer { get { return _clver; } }
        public Int32 Info { get { return _info; } }
        /// <summary>
        /// Null assignments are ignored, so Title keeps its previous value.
        /// </summary>
        public string Title { get { return _title; } set { if(value != null) _title = value; } }
        public bool IsNotSupportedByFirmware { get; set; }
        public bool IsNotSupportedByHardware { get; set; }

        public RadioSensor(RadioSensorTyp typ, Int32 clver, Int32 info, string title)
        {
            _typ = typ;
            _clver = clver;
            _info = info;
            _title = title;
            IsNotSupportedByFirmware = false;
            IsNotSupportedByHardware = false;
        }
    }





    //
    // Определение типов датчиков
    //
    public static class TalraliaSensorsTypes
    {
        /// <summary>
        /// Linear search returning the first matching table entry; only the high nibble of clver is
        /// compared, while info and desc must match exactly. Example: clver 0x17, info 0x11, desc
        /// 0x10 masks to 0x10, equal to 0x13 &amp; 0xF0, so the first entry with info 0x11 and desc
        /// 0x10 is returned.
        /// </summary>
        public static TalraliaSensor GetTalraliaSensorsByType(Int32 clver, Int32 info, Int32 desc)
        {
            foreach (TalraliaSensor sensor in List)
            {
                if (
                    ((sensor.ClVer & 0xF0) == (clver & 0xF0)) &&
                    (sensor.Info == info) &&
                    (sensor.Desc == desc))
                {
                    return sensor;
                }
            }
            // A miss yields a new object of type Unknow with zero codes instead of null, so
            // callers need no null check.
            return new TalraliaSensor(RadioSensorTyp.Unknow, 0, 0, 0, "Неизвестный тип");
        }

        /// <summary>
        /// Public mutable static field: entries added or removed at runtime change what the lookup
        /// returns. The leading Unknow entry with all-zero codes matches any clver below 0x10
        /// together with info 0 and desc 0.
        /// </summary>
        public static List<TalraliaSensor> List = new List<TalraliaSensor>
            {
                new TalraliaSensor(RadioSensorTyp.Unknow, 0, 0, 0, ""),

                new TalraliaSensor(RadioSensorTyp.Guard,  0x13, 0x10, 0x10, "Фотон-Ш2-РК"),
                new TalraliaSensor(RadioSensorTyp.Guard,  0x13, 0x11, 0x10, "Фотон-РК"),
                new TalraliaSensor(RadioSensorTyp.Guard,  0x13, 0x11, 0x10, "Фотон-РК"),
                new TalraliaSensor(RadioSensorTyp.Guard,  0x14, 0x21, 0x10, "МК-РК-1"),
                new TalraliaSensor(RadioSensorTyp.Guard,  0x14, 0x25, 0x20, "МК-РК-2"),
                new TalraliaSensor(RadioSensorTyp.Guard,  0x13, 0x31, 0x10, "Стекло-3-РК"),
                new TalraliaSensor(RadioSensorTyp.Fire,   0x11, 0x41, 0x10, "ПД-РК"),
                new TalraliaSensor(RadioSensorTyp.Fire,   0x11, 0x51, 0x10, "ИПР-РК"),
                new TalraliaSensor(RadioSensorTyp.Guard,   0x31, 0x30, 0x80, "КТС-РК")  
            };

    } // TalraliaSensorsTypes


}
