/*
 * Holds one device configuration block. The block is a header of protocol, serial settings,
 * timeouts and reserved bytes, followed by one protocol-specific sub-block, and comes with
 * per-model capability flags and radio-sensor helpers. OnSetVerDevice calls SetSubblocks, which
 * creates the sub-blocks the current TypDevice uses and drops the rest, then derives the feature
 * flags from model and firmware version. OnRead serializes the header and picks one sub-block by
 * model or Proto. OnWrite parses the same layout, and ApplyFixedProto overrides the stored
 * protocol for models whose protocol is pinned. The radio helpers and signal converters branch on
 * the same model and Proto pair, so the selected sub-block must exist.
 */
namespace SolteRex
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Fills the DeviceBlockBase hooks for factory reset, serialization, version handling and
    /// partial-transfer sizing. The sub-block fields stay null until SetSubblocks runs. After that,
    /// only the blocks matching the model are non-null.
    /// </summary>
    public class DeviceBlockDvnBase : DeviceBlockBase
    {
        // Размер буфера
        public const int TOTAL_SIZE = 1024;

        /// <summary>
        ///     Зарезервированный байт
        /// </summary>
        private const int RESERVED_SIZE = 11;

        /// <summary>
        ///     Таймаут по умолчанию
        /// </summary>
        private const int TIMEOUT_DEFAULT = 300;

        /// <summary>
        ///     Протокол
        /// </summary>
        private MirevelProto _proto;

        /// <summary>
        ///     Конфигурация последовательного порта
        /// </summary>
        private DeviceSerialConfig _serialConfig;

        /// <summary>
        ///     Таймаут соединения с точкой доступа в милисекундах
        /// </summary>
        private ushort _timeOut;

        /// <summary>
        ///     Время переключения примника RS-485 в режим приемника (мкс.)
        /// </summary>
        private ushort _timeCtrlRS485;

        /// <summary>
        ///     Зарезервированные байты
        /// </summary>
        private byte[] _reserved;

        // Радио резервный датчики 433 МГц
        private DeviceBlockTalralia _talralia;

        // датчики AstraM
        private DeviceBlockAstraM _astraM;

        // датчики Leo
        private DeviceBlockLeo _leo;

        // датчики Livi
        private DeviceBlockLivi _livi;

        // регистратор событий ContactId
        private DeviceBlockPstn _pstn;

        // регистратор событий Bolid
        private DeviceBlockBolid _bolid;

        // Астра-регистратор
        private DeviceBlockAstra _astra;

        // Стрелец
        private DeviceBlockStrelec _strelec;

        // Слан-К(М)
        private DeviceBlockSlan _slan;

        // Рубеж
        private DeviceBlockRubezh _rubezh;

        // регистратор событий Ze
        private DeviceBlockZe _ze;

        /// <summary>
        ///     Геттер/сеттер протокола
        /// </summary>
        public MirevelProto Proto {
            get {
                return this._proto;
            }
            
            set {
                // The notification fires only on a real change, so ApplyFixedProto assigning the
                // same protocol again raises nothing. None of the other setters in this class
                // raise PropertyChanged.
                if (this._proto != value) {
                    this._proto = value;
                    this.OnPropertyChanged("Proto");
                }
            }
        }

        /// <summary>
        ///     Геттер/сеттер конфигурации последовательного порта
        /// </summary>
        public DeviceSerialConfig SerialConfig {
            get {
                return this._serialConfig;
            }
            
            set {
                // Stores the reference as given. OnFactory and OnWrite change the existing
                // instance field by field or through its Buffer, so it must be non-null; the
                // constructor creates one.
                this._serialConfig = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер таймаута соединения с точкой доступа в милисекундах
        /// </summary>
        public ushort TimeOut {
            get {
                return this._timeOut;
            }
            
            set {
                // The constructor does not set this, so it is 0 until OnFactory assigns
                // TIMEOUT_DEFAULT (300) or OnWrite loads it. It is serialized as two little-endian
                // bytes, so the range is 0 to 65535.
                this._timeOut = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер времени переключения примника RS-485 в режим приемника (мкс.)
        /// </summary>
        public ushort TimeCtrlRS485 {
            get {
                return this._timeCtrlRS485;
            }
            
            set {
                // Both the constructor and OnFactory use 180 for this value. It is stored as a
                // little-endian 16-bit field right after TimeOut.
                this._timeCtrlRS485 = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер зарезервированных байтов
        /// </summary>
        public byte[] Reserved {
            get {
                return this._reserved;
            }
            
            set {
                // OnWrite replaces this array with the 11 bytes read from the buffer. OnRead
                // writes it with RESERVED_SIZE as the limit, so the header keeps the same width on
                // both paths.
                this._reserved = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер датчиков Talralia
        /// </summary>
        public DeviceBlockTalralia Talralia {
            get {
                return this._talralia;
            }
            
            set {
                // The sub-block setters only store the reference; SetSubblocks is the code that
                // assigns them. OnRead, OnWrite and the radio helpers dereference whichever block
                // the model or Proto selects, with no null check.
                this._talralia = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер датчиков AstraM
        /// </summary>
        public DeviceBlockAstraM AstraM {
            get {
                return this._astraM;
            }
            
            set {
                this._astraM = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер датчиков Leo
        /// </summary>
        public DeviceBlockLeo Leo {
            get {
                return this._leo;
            }
            
            set {
                this._leo = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер датчиков Livi
        /// </summary>
        public DeviceBlockLivi Livi {
            get {
                return this._livi;
            }
            
            set {
                this._livi = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер регистратора событий ContactId
        /// </summary>
        public DeviceBlockPstn Pstn {
            get {
                return this._pstn;
            }
            
            set {
                this._pstn = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер регистратора событий Bolid
        /// </summary>
        public DeviceBlockBolid Bolid {
            get {
                return this._bolid;
            }
            
            set {
                this._bolid = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер Астра-регистратора
        /// </summary>
        public DeviceBlockAstra Astra {
            get {
                return this._astra;
            }
            
            set {
                this._astra = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер Стрельца
        /// </summary>
        public DeviceBlockStrelec Strelec {
            get {
                return this._strelec;
            }
            
            set {
                this._strelec = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер Слан-К(М)
        /// </summary>
        public DeviceBlockSlan Slan {
            get {
                return this._slan;
            }
            
            set {
                this._slan = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер Рубеж
        /// </summary>
        public DeviceBlockRubezh Rubezh {
            get {
                return this._rubezh;
            }
            
            set {
                this._rubezh = value;
            }
        }

        /// <summary>
        ///     Геттер/сеттер регистратора событий Ze
        /// </summary>
        public DeviceBlockZe Ze {
            get {
                return this._ze;
            }
            
            set {
                this._ze = value;
            }
        }

        /// <summary>
        /// The constructor turns all Talralia and Livi levels on. OnSetVerDevice then reassigns
        /// them for each model. IsTalralia2 also decides whether GetRadioSensorsTypeStr uses the
        /// shared radio type table or the Talralia-specific one.
        /// </summary>
        public bool IsTalralia2 { get; set; }

        public bool IsTalralia3 { get; set; }

        public bool IsTalralia4 { get; set; }

        public bool IsTalralia5 { get; set; }

        public bool IsLivi2 { get; set; }

        public bool IsLivi3 { get; set; }

        public bool IsLivi4 { get; set; }

        public bool IsLivi5 { get; set; }

        public bool IsLivi6 { get; set; }

        public bool IsLivi7 { get; set; }

        public bool IsLivi8 { get; set; }

        /// <summary>
        /// OnSetVerDevice recomputes this on every call and sets it to true only for STEMAX_ESP.
        /// </summary>
        public bool IsLiviExtRadioAntennaSupported { get; set; }

        /// <summary>
        /// The constructor sets this to true. OnSetVerDevice keeps it true only for Mirag_A8_03 and
        /// sets it to false in every other model branch, including the fallback.
        /// </summary>
        public bool IsExtensionLadogaSupported { get; set; }

        /// <summary>
        /// OnSetVerDevice sets this to true for Mirag_A8_04 in every case. For Mirag_A8_03 it
        /// depends on a version gate. Every other branch sets it to false.
        /// </summary>
        public bool IsExtensionSKP12Supported { get; set; }

        public bool IsUnLiviSupported { get; set; }

        /// <summary>
        /// OnSetVerDevice sets this to true for STEMAX_SX820. For STEMAX_SX810 it depends on
        /// processor revision and version. All other branches set it to false.
        /// </summary>
        public bool IsUnLadogaSupported { get; set; }

        /// <summary>
        /// Only the Livi protocol is scanned; any other Proto returns false immediately. The loop
        /// walks the first GetRadioSensorsMaxCount() slots, which is 64 under Livi, and stops at
        /// the first slot that is an outlet, siren or relay, or whose LTyp equals 4118. The Livi
        /// block must exist whenever Proto is Livi.
        /// </summary>
        public bool IsOutletExist {
            get {
                if (this.Proto == MirevelProto.Livi) {
                    int maxCount = this.GetRadioSensorsMaxCount();

                    for (int i = 0; i < maxCount; i++) {
                        if (this.Livi.Sensors[i].LiviIsOutlet ||
                            this.Livi.Sensors[i].LiviIsSiren ||
                            this.Livi.Sensors[i].LiviIsRelay ||
                            this.Livi.Sensors[i].LTyp == 4118) {
                            return true;
                        }
                    }
                } 

                return false;
            }
        }

        /// <summary>
        ///     IZ_ZE_RAZ_TM - Флаг выключения опросов ИЗ/ЗЕ/РАЗ
        /// </summary>
        public bool IzZeRazTm { get; set; }

        /// <summary>
        /// Sets defaults before any model is known: 11 zero reserved bytes, a new serial config at
        /// 9600 baud, 8 bits and no parity, every Talralia and Livi level on, and both extension
        /// options on. Proto and the sub-blocks are not assigned here. They stay at their defaults
        /// until OnFactory, OnWrite or OnSetVerDevice runs.
        /// </summary>
        public DeviceBlockDvnBase(DeviceBlockBaseTyp typ)
            : base(typ)
        {
            this.Reserved = new byte[RESERVED_SIZE];
            this.SerialConfig = new DeviceSerialConfig(9600, 8, MirevelSerialParity.None, MirevelSerialStopbits.SB_10);

            this.IsTalralia2 = true;
            this.IsTalralia3 = true;
            this.IsTalralia4 = true;
            this.IsTalralia5 = true;

            this.IsLivi2 = true;
            this.IsLivi3 = true;
            this.IsLivi4 = true;
            this.IsLivi5 = true;
            this.IsLivi6 = true;
            this.IsLivi7 = true;
            this.IsLivi8 = true;

            // Only the STEMAX_MX840 branch of OnSetVerDevice changes this later. Every other model
            // keeps the value set here.
            this.IzZeRazTm = false;

            this.IsLiviExtRadioAntennaSupported = false;

            this.IsExtensionLadogaSupported = true;
            this.IsExtensionSKP12Supported = true;
            // This is the same value OnFactory restores.
            this.TimeCtrlRS485 = 180;
            this.IsUnLiviSupported = false;
            this.IsUnLadogaSupported = false;
        }

        /// <summary>
        /// Chooses the protocol to store. A DvnZe block always gets Ze, Mirag_SD_02 gets Bin, the
        /// Talralia receivers (A4_02, GE_RX4_01/02, AXR_01, TR_433L) get Talralia, and
        /// Stemax_TR_Astra gets AstraM. Only other models take protoElse. For example, a loaded
        /// buffer carrying Livi for Mirag_A4_02 ends up as Talralia. Mirag_A8_03 is not pinned
        /// here.
        /// </summary>
        private void ApplyFixedProto(MirevelProto protoElse)
        {
            // The block type is tested before the device model, so a DvnZe block keeps Ze even
            // when its model appears in a later branch.
            if (Typ == DeviceBlockBaseTyp.DvnZe) {
                Proto = MirevelProto.Ze;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_SD_02) {
                Proto = MirevelProto.Bin;  // fixed in firmware
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_AXR_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_TR_433L) {

                Proto = MirevelProto.Talralia;  // fixed in firmware
            }
            else if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                Proto = MirevelProto.AstraM;  // fixed in firmware
            }
            else {
                Proto = protoElse;
            }
        }

        /// <summary>
        /// Restores factory state in this order: fresh reserved bytes, the default protocol, serial
        /// settings of 9600/8/None, TIMEOUT_DEFAULT, 180 for RS-485, then each existing sub-block's
        /// own Factory. No sub-block is created here, so it resets only what SetSubblocks has
        /// already built.
        /// </summary>
        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];

            // Mirag_GE_iX_01 defaults to ContactID, and SetSubblocks creates the Pstn block that
            // protocol serializes from. Other models that ApplyFixedProto does not pin get None,
            // and OnRead appends no sub-block for None.
            if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01) {
                ApplyFixedProto(MirevelProto.ContactID);
            }
            else {
                ApplyFixedProto(MirevelProto.None);
            }

            // The existing SerialConfig object is updated in place rather than replaced, so any
            // reference held elsewhere sees the reset values.
            this.SerialConfig.Baudrate = 9600;
            this.SerialConfig.Bits = 8;
            this.SerialConfig.Parity = MirevelSerialParity.None;
            this.SerialConfig.Stopbits = MirevelSerialStopbits.SB_10;
            this.TimeOut = TIMEOUT_DEFAULT;
            this.TimeCtrlRS485 = 180;

            // These null checks are needed because SetSubblocks leaves unused blocks null for the
            // current model.
            if (this.Talralia != null) {
                this.Talralia.Factory();
            }

            if (this.AstraM != null) {
                this.AstraM.Factory();
            }

            if (this.Leo != null) {
                this.Leo.Factory();
            }

            if (this.Livi != null) {
                this.Livi.Factory();
            }

            if (this.Ze != null) {
                this.Ze.Factory();
            }

            if (this.Astra != null) {
                this.Astra.Factory();
            }

            if (this.Strelec != null) {
                this.Strelec.Factory();

                // Заполняем начальные значения в Стрельце
                for (int i = 0; i < 4; i++) {
                    // Entry i is marked used and given RazM i+1, so the four entries get 1, 2, 3
                    // and 4. This runs after Strelec.Factory so the reset does not wipe it. RazS
                    // must hold at least four entries.
                    this.Strelec.RazS[i].Used = true;
                    this.Strelec.RazS[i].RazM = (byte)(i + 1);
                }
            }

            if (this.Slan != null) {
                this.Slan.Factory();
            }

            if (this.Bolid != null) {
                this.Bolid.Factory();
            }

            if (this.Pstn != null) {
                this.Pstn.Factory();
            }

            if (this.Rubezh != null) {
                this.Rubezh.Factory();
            }
        }

        /// <summary>
        /// Builds the block image in a fixed order: version byte, protocol byte, serial config,
        /// TimeOut, TimeCtrlRS485, reserved bytes, then one sub-block buffer. OnWrite reads the
        /// serial config back as 7 bytes, so the header is 24 bytes. Any change here must be
        /// mirrored in OnWrite.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(this.Version);
            bl.AddByte8((byte)this.Proto);
            bl.AddBuffer(this.SerialConfig.Buffer);
            // Little-endian order means the default 300 (0x012C) is written as the bytes 2C 01.
            bl.AddByte16(this.TimeOut, Endianess.Little);
            bl.AddByte16(this.TimeCtrlRS485, Endianess.Little);
            bl.AddBufferLimited(this.Reserved, RESERVED_SIZE);

            // Radio receivers with a fixed sub-block write it regardless of Proto. This list adds
            // Mirag_A8_03 to the models that ApplyFixedProto pins to Talralia, so A8_03 always
            // writes Talralia even when Proto is Slan.
            if (this.TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
                this.TypDevice == MirevelDeviceTyp.Mirag_A8_03 ||
                this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 ||
                this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 ||
                this.TypDevice == MirevelDeviceTyp.Mirag_AXR_01 ||
                this.TypDevice == MirevelDeviceTyp.Mirag_TR_433L) {

                bl.AddBuffer(this.Talralia.Buffer);
            }
            else if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                bl.AddBuffer(this.AstraM.Buffer);
            }
            else {
                // For models without a fixed sub-block, Proto picks the trailing buffer. That
                // block must have been created by SetSubblocks for this model, because it is read
                // without a check. Protocols with no case, such as None or Bin, produce a
                // header-only image.
                switch (this.Proto) {
                    case MirevelProto.Talralia:
                        bl.AddBuffer(this.Talralia.Buffer);
                        break;
                    case MirevelProto.AstraM:
                        bl.AddBuffer(this.AstraM.Buffer);
                        break;
                    case MirevelProto.Leo:
                        bl.AddBuffer(this.Leo.Buffer);
                        break;
                    case MirevelProto.Livi:
                        bl.AddBuffer(this.Livi.Buffer);
                        break;
                    case MirevelProto.Ze:
                        bl.AddBuffer(this.Ze.Buffer);
                        break;
                    case MirevelProto.Astra:
                        bl.AddBuffer(this.Astra.Buffer);
                        break;
                    case MirevelProto.Strelec:
                        bl.AddBuffer(this.Strelec.Buffer);
                        break;
                    case MirevelProto.Bolid:
                        bl.AddBuffer(this.Bolid.Buffer);
                        break;
                    case MirevelProto.ContactID:
                        // The ContactID protocol is stored in the Pstn block, not in a block named
                        // after the protocol.
                        bl.AddBuffer(this.Pstn.Buffer);
                        break;
                    case MirevelProto.Slan:
                        bl.AddBuffer(this.Slan.Buffer);
                        break;
                    case MirevelProto.Rubezh:
                        bl.AddBuffer(this.Rubezh.Buffer);
                        break;
                }
            }

            return bl.Buffer;
        }

        /// <summary>
        /// Parses the layout OnRead produces, in the same field order. The stored protocol byte
        /// passes through ApplyFixedProto before it selects the sub-block, so pinned models always
        /// parse into their own block. Every path that reaches the end returns true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            this.Version = bl.GetByte8();
                        
            MirevelProto protoLoad = (MirevelProto)bl.GetByte8();
            
            // This must run before the sub-block dispatch below, which switches on the resulting
            // Proto rather than on protoLoad.
            ApplyFixedProto(protoLoad);

            this.SerialConfig.Buffer = bl.GetBuffer(7);
            // Byte offsets are: version 0, protocol 1, serial config 2 to 8, TimeOut 9 to 10,
            // TimeCtrlRS485 11 to 12, reserved 13 to 23. The sub-block therefore starts at byte
            // 24.
            this.TimeOut = bl.GetByte16(Endianess.Little);
            this.TimeCtrlRS485 = bl.GetByte16(Endianess.Little);
            this.Reserved = bl.GetBuffer(RESERVED_SIZE);

            // Uses the same model list as OnRead, including Mirag_A8_03, so a buffer written for
            // these models is parsed back into the block it came from.
            if (this.TypDevice == MirevelDeviceTyp.Mirag_A4_02
                || this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01
                || this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02
                || this.TypDevice == MirevelDeviceTyp.Mirag_AXR_01
                || this.TypDevice == MirevelDeviceTyp.Mirag_TR_433L
                || this.TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                // Every sub-block branch reads its data with the same GetBuffer(0) call, placed
                // after the fixed 24-byte header.
                this.Talralia.Buffer = bl.GetBuffer(0);
            }
            else if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                this.AstraM.Buffer = bl.GetBuffer(0);
            }
            else {
                // A protocol without a case leaves every sub-block untouched, matching OnRead,
                // which writes none for it.
                switch (this.Proto) {
                    case MirevelProto.Talralia:
                        this.Talralia.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.AstraM:
                        this.AstraM.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Leo:
                        this.Leo.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Livi:
                        this.Livi.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Ze:
                        this.Ze.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Astra:
                        this.Astra.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Strelec:
                        this.Strelec.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Bolid:
                        this.Bolid.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.ContactID:
                        this.Pstn.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Slan:
                        this.Slan.Buffer = bl.GetBuffer(0);
                        break;
                    case MirevelProto.Rubezh:
                        this.Rubezh.Buffer = bl.GetBuffer(0);
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// For the current TypDevice, creates each required sub-block only when it is missing and
        /// sets every other sub-block to null. Blocks kept across a model change therefore keep
        /// their data. This selection must agree with the blocks that OnRead, OnWrite and the radio
        /// helpers dereference for that model and Proto. Models not listed end with every sub-block
        /// null.
        /// </summary>
        private void SetSubblocks()
        {
            switch (this.TypDevice) {
                case MirevelDeviceTyp.Mirag_T4_02:
                case MirevelDeviceTyp.Mirag_iT_01:
                    // T4_02 and iT_01 keep Bolid, Astra and Strelec. Strelec is the block
                    // OnFactory seeds with RazS entries.
                    if (this.Bolid == null) {
                        this.Bolid = new DeviceBlockBolid();
                    }

                    if (this.Astra == null) {
                        this.Astra = new DeviceBlockAstra();
                    }

                    if (this.Strelec == null) {
                        this.Strelec = new DeviceBlockStrelec();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                case MirevelDeviceTyp.Mirag_M4_03:
                case MirevelDeviceTyp.Mirag_M8_03:
                case MirevelDeviceTyp.Mirag_M8_10:
                case MirevelDeviceTyp.Mirag_M8_11:
                    if (this.Strelec == null) {
                        this.Strelec = new DeviceBlockStrelec();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                case MirevelDeviceTyp.Mirag_A8_01:
                    if (this.Astra == null) {
                        this.Astra = new DeviceBlockAstra();
                    }

                    if (this.Strelec == null) {
                        this.Strelec = new DeviceBlockStrelec();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                case MirevelDeviceTyp.Mirag_T4_04:
                    if (this.Bolid == null) {
                        this.Bolid = new DeviceBlockBolid();
                    }

                    if (this.Rubezh == null) {
                        this.Rubezh = new DeviceBlockRubezh();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    break;

                // The Pstn block is kept because OnFactory defaults this model to ContactID, which
                // serializes from Pstn. Bolid, Astra, Strelec and Rubezh cover the other protocols
                // its Proto switch can select.
                case MirevelDeviceTyp.Mirag_GE_iX_01:
                    if (this.Pstn == null) {
                        this.Pstn = new DeviceBlockPstn();
                    }

                    if (this.Bolid == null) {
                        this.Bolid = new DeviceBlockBolid();
                    }

                    if (this.Astra == null) {
                        this.Astra = new DeviceBlockAstra();
                    }

                    if (this.Strelec == null) {
                        this.Strelec = new DeviceBlockStrelec();
                    }

                    if (this.Rubezh == null) {
                        this.Rubezh = new DeviceBlockRubezh();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Slan = null;
                    break;

                // The Talralia-pinned receivers need only Talralia, which ApplyFixedProto, OnRead
                // and OnWrite select for them unconditionally.
                case MirevelDeviceTyp.Mirag_A4_02:
                case MirevelDeviceTyp.Mirag_GE_RX4_01:
                case MirevelDeviceTyp.Mirag_GE_RX4_02:
                case MirevelDeviceTyp.Mirag_AXR_01:
                case MirevelDeviceTyp.Mirag_TR_433L:
                    if (this.Talralia == null) {
                        this.Talralia = new DeviceBlockTalralia();
                    }

                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                // Stemax_TR_Astra uses AstraM alone. Its fixed branches in OnRead, OnWrite and the
                // radio helpers read no other block.
                case MirevelDeviceTyp.Stemax_TR_Astra:
                    if (this.AstraM == null) {
                        this.AstraM = new DeviceBlockAstraM();
                    }

                    this.Talralia = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                // Mirag_A8_03 keeps Talralia, which OnRead and OnWrite always use for it. It also
                // keeps Slan, which the radio helpers read when Proto is Slan.
                case MirevelDeviceTyp.Mirag_A8_03:
                    if (this.Talralia == null) {
                        this.Talralia = new DeviceBlockTalralia();
                    }

                    if (this.Slan == null) {
                        this.Slan = new DeviceBlockSlan();
                    }

                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Rubezh = null;
                    break;

                case MirevelDeviceTyp.Mirag_A4_04:
                case MirevelDeviceTyp.Mirag_S4:
                case MirevelDeviceTyp.LiviSmartHub:
                case MirevelDeviceTyp.LiviSmartHub4G:
                case MirevelDeviceTyp.Mirag_M8_04:
                case MirevelDeviceTyp.STEMAX_SX410:
                case MirevelDeviceTyp.STEMAX_RX410:
                case MirevelDeviceTyp.STEMAX_ESP:
                case MirevelDeviceTyp.STEMAX_MX840:
                    // For these hubs the block type decides the branch. A DvnZe block, which
                    // ApplyFixedProto forces to Ze, gets Ze and drops Livi. Any other block type
                    // gets Livi and drops Ze.
                    if (this.Typ == DeviceBlockBaseTyp.DvnZe) {
                        this.Livi = null;
                        if (this.Ze == null) {
                            this.Ze = new DeviceBlockZe();
                        }
                    }
                    else {
                        if (this.Livi == null) {
                            this.Livi = new DeviceBlockLivi();
                        }

                        this.Ze = null;
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                // These models hold both Talralia and Livi, so Proto decides which of the two
                // OnRead serializes.
                case MirevelDeviceTyp.STEMAX_SX810:
                case MirevelDeviceTyp.STEMAX_SX812:
                case MirevelDeviceTyp.STEMAX_SX820:
                    if (this.Talralia == null) {
                        this.Talralia = new DeviceBlockTalralia();
                    }

                    if (this.Livi == null) {
                        this.Livi = new DeviceBlockLivi();
                    }

                    this.Ze = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                case MirevelDeviceTyp.STEMAX_MX810:
                case MirevelDeviceTyp.STEMAX_MX820:
                    // MX810 and MX820 keep Livi and Leo, the two blocks the radio helpers read
                    // under those protocols.
                    if (this.Livi == null) {
                        this.Livi = new DeviceBlockLivi();
                    }

                    this.Ze = null;

                    if (this.Leo == null) {
                        this.Leo = new DeviceBlockLeo();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;

                case MirevelDeviceTyp.STEMAX_TX440:

                    this.Pstn = null;

                    // TX440 keeps only Bolid and Rubezh. Pstn is dropped even though ContactID has
                    // a case in OnRead.
                    if (this.Bolid == null) {
                        this.Bolid = new DeviceBlockBolid();
                    }
                    
                    this.Astra = null;
                    this.Strelec = null;

                    if (this.Rubezh == null) {
                        this.Rubezh = new DeviceBlockRubezh();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Slan = null;
                    break;

                // A8_04 pairs Livi with Slan. A8_05 below keeps Livi alone.
                case MirevelDeviceTyp.Mirag_A8_04:
                    if (this.Livi == null) {
                        this.Livi = new DeviceBlockLivi();
                    }

                    this.Ze = null;

                    if (this.Slan == null) {
                        this.Slan = new DeviceBlockSlan();
                    }

                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Rubezh = null;
                    break;


                case MirevelDeviceTyp.Mirag_A8_05:
                    if (this.Livi == null) {
                        this.Livi = new DeviceBlockLivi();
                    }

                    this.Ze = null;
                    this.Slan = null;
                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Rubezh = null;
                    break;

                // Unlisted models, Mirag_SD_02 among them, end with no sub-block. OnRead then
                // writes only the header, as long as Proto selects no case.
                default:
                    this.Talralia = null;
                    this.AstraM = null;
                    this.Leo = null;
                    this.Livi = null;
                    this.Ze = null;
                    this.Pstn = null;
                    this.Bolid = null;
                    this.Astra = null;
                    this.Strelec = null;
                    this.Slan = null;
                    this.Rubezh = null;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the sub-blocks for the model first, then sets the capability flags for it. Each
        /// version gate follows one pattern: a feature is off only when IsVerKnown() holds and
        /// IsVerBelow returns true for the given triple, so an unknown version turns every gated
        /// feature on. Each branch assigns all Talralia, Livi and extension flags.
        /// IsSupportedByFirmware and IzZeRazTm are written only in some branches and otherwise keep
        /// their earlier values.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            this.SetSubblocks();

            // This is recomputed on every call, so changing the model away from STEMAX_ESP clears
            // it.
            this.IsLiviExtRadioAntennaSupported = this.TypDevice == MirevelDeviceTyp.STEMAX_ESP;

            // КРИТИЧНО! В 5-ую версию вошли 3 и 4 версии, в 4-ую версию вошла 3-я. 3-ая версия может быть 
            // как отдельным регистратором, так и может входить в более поздние.

            if (this.TypDevice == MirevelDeviceTyp.Mirag_A4_02) {
                // Trace for a known version where IsVerBelow(1, 4, 01) is false and IsVerBelow(1,
                // 4, 03) is true: Talralia2 and Talralia3 come out on, while Talralia4 and
                // Talralia5 come out off.
                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 01))
                    this.IsTalralia2 = false;
                else
                    this.IsTalralia2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 4, 01))
                    this.IsTalralia3 = false;
                else
                    this.IsTalralia3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 4, 03))
                    this.IsTalralia4 = false;
                else
                    this.IsTalralia4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 5, 03))
                    this.IsTalralia5 = false;
                else
                    this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;
                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                // ApplyFixedProto pins this model to Talralia, so every Livi level is switched
                // off.
                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A8_03) {
                // On A8_03, levels 2 and 3 are always on. Only levels 4 and 5 and the SKP12
                // extension depend on version gates.
                this.IsTalralia2 = true;
                this.IsTalralia3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(0, 0, 02))
                    this.IsTalralia4 = false;
                else
                    this.IsTalralia4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 02))
                    this.IsTalralia5 = false;
                else
                    this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 02))
                    this.IsExtensionSKP12Supported = false;
                else
                    this.IsExtensionSKP12Supported = true;

                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01) {
                // GE_RX4_01 gates each Talralia level on its own threshold. Levels 3 and 4 differ
                // only in the patch number, 12 and 14.
                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 01))
                    this.IsTalralia2 = false;
                else
                    this.IsTalralia2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 12))
                    this.IsTalralia3 = false;
                else
                    this.IsTalralia3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 14))
                    this.IsTalralia4 = false;
                else
                    this.IsTalralia4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 6, 01))
                    this.IsTalralia5 = false;
                else
                    this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;
                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02) {
                this.IsTalralia2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 01))
                    this.IsTalralia3 = false;
                else
                    this.IsTalralia3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 01))
                    this.IsTalralia4 = false;
                else
                    this.IsTalralia4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 03))
                    this.IsTalralia5 = false;
                else
                    this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;
                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_MX810) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                // This is set unconditionally here. Models whose branch lacks this assignment keep
                // the previous value.
                this.IsSupportedByFirmware = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 01))
                    this.IsUnLiviSupported = false;
                else
                    this.IsUnLiviSupported = true;

                this.IsUnLadogaSupported = false;

                // Each Livi level is gated on its own, so a version can pass the 1.6.01 gate for
                // Livi6 while still failing the 1.6.07 gate for Livi5.
                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 08))
                    this.IsLivi2 = false;
                else
                    this.IsLivi2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 02))
                    this.IsLivi3 = false;
                else
                    this.IsLivi3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 4, 01))
                    this.IsLivi4 = false;
                else
                    this.IsLivi4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 6, 07))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 6, 01))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 11, 02))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                // Livi8 stays off on MX810 whatever the version.
                this.IsLivi8 = false;  
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_MX820) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                // MX820 starts gating at 0.0.04, so only very early known versions lose Livi2 and
                // Livi3.
                if (this.IsVerKnown() && this.IsVerBelow(0, 0, 04))
                    this.IsLivi2 = false;
                else
                    this.IsLivi2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(0, 0, 05))
                    this.IsLivi3 = false;
                else
                    this.IsLivi3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 01))
                    this.IsLivi4 = false;
                else
                    this.IsLivi4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 06))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 01))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 8, 01))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_MX840) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;
                
                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                this.IsLivi5 = true;
                this.IsLivi6 = true;

                // Only this branch writes IzZeRazTm. It is off when IsVerBelow(1, 2, 01) holds for
                // a known version and on otherwise. On every other model it keeps its earlier
                // value, which is false from the constructor.
                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 01))
                    this.IzZeRazTm = false;
                else
                    this.IzZeRazTm = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 02))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = false;                
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_ESP) {
                // ESP enables Livi2 to Livi6 with no version gate, and leaves Livi7 and Livi8 off.
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                this.IsLivi5 = true;
                this.IsLivi6 = true;
                this.IsLivi7 = false;
                this.IsLivi8 = false;                
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_SX410) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                // One gate drives two flags here. For a known version below 1.3.2, both
                // IsSupportedByFirmware and IsUnLiviSupported are false.
                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 2))
                {
                    this.IsSupportedByFirmware = false;
                    this.IsUnLiviSupported = false;
                }
                else
                {
                    this.IsSupportedByFirmware = true;
                    this.IsUnLiviSupported = true;
                }
                
                this.IsUnLadogaSupported = false;

                if (this.IsVerKnown() && this.IsVerBelow(1, 5, 1))
                    this.IsLivi2 = false;
                else
                    this.IsLivi2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 5, 2))
                    this.IsLivi3 = false;
                else
                    this.IsLivi3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 7, 1))
                    this.IsLivi4 = false;
                else
                    this.IsLivi4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 8, 3))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 9, 1))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 13, 3))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_SX810) {
                // SX810, SX812 and SX820 hold a Talralia block, so all four Talralia levels are on
                // without a version check.
                this.IsTalralia2 = true;
                this.IsTalralia3 = true;
                this.IsTalralia4 = true;
                this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 2))
                    this.IsUnLiviSupported = false;
                else
                    this.IsUnLiviSupported = true;

                if (this.IsVerKnown() && this.VerProcRev == 1 && !this.IsVerBelow(1, 9, 1))
                    this.IsUnLadogaSupported = false;
                else
                    this.IsUnLadogaSupported = true;

                // Livi2 and Livi3 share one gate through chained assignment, so they always have
                // the same value.
                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 6))
                    this.IsLivi2 = this.IsLivi3 = false;
                else
                    this.IsLivi2 = this.IsLivi3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 3, 1))
                    this.IsLivi4 = false;
                else
                    this.IsLivi4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 5, 2))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 6, 2))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 9, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 9, 2))
                    this.IsLivi8 = false;
                else 
                    this.IsLivi8 = true;
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_SX812) {
                this.IsTalralia2 = true;
                this.IsTalralia3 = true;
                this.IsTalralia4 = true;
                this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                this.IsLivi5 = true;
                this.IsLivi6 = true;

                // SX812 gates only Livi7. Every other Livi level is fixed.
                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_SX820) {
                this.IsTalralia2 = true;
                this.IsTalralia3 = true;
                this.IsTalralia4 = true;
                this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 2))
                    this.IsUnLiviSupported = false;
                else
                    this.IsUnLiviSupported = true;

                this.IsUnLadogaSupported = true;

                // SX820 gates Livi2 and Livi3 together, and Livi7 and Livi8 share the 1.7.1
                // threshold.
                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 7))
                    this.IsLivi2 = this.IsLivi3 = false;
                else
                    this.IsLivi2 = this.IsLivi3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 1))
                    this.IsLivi4 = false;
                else
                    this.IsLivi4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 4, 2))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 4, 3))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 7, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 7, 1))
                    this.IsLivi8 = false;
                else
                    this.IsLivi8 = true;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_M8_04) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                // Like the other Livi hubs, M8_04 sets IsSupportedByFirmware to true without a
                // version check.
                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                
                if (this.IsVerKnown() && this.IsVerBelow(0, 0, 05))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 01))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(2, 2, 01))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_S4) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                
                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 01))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 02))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 02))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.LiviSmartHub || this.TypDevice == MirevelDeviceTyp.LiviSmartHub4G) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 10, 1))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                this.IsLivi7 = false;
                this.IsLivi8 = true;
            }

            else if (this.TypDevice == MirevelDeviceTyp.STEMAX_RX410) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsSupportedByFirmware = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(0, 0, 03))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                // RX410 uses major version 2 for its Livi7 and Livi8 gates, while Livi6 is gated
                // at 0.0.03.
                if (this.IsVerKnown() && this.IsVerBelow(2, 0, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                if (this.IsVerKnown() && this.IsVerBelow(2, 0, 2))
                    this.IsLivi8 = false;
                else
                    this.IsLivi8 = true;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_AXR_01) {
                // AXR_01 always has Talralia2. The later levels are gated from 1.0.1 to 1.2.2.
                this.IsTalralia2 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 1))
                    this.IsTalralia3 = false;
                else
                    this.IsTalralia3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 4))
                    this.IsTalralia4 = false;
                else
                    this.IsTalralia4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 2))
                    this.IsTalralia5 = false;
                else
                    this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;
                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_TR_433L) {
                this.IsTalralia2 = true;
                this.IsTalralia3 = true;

                if (this.IsVerKnown() && this.IsVerBelow(0, 0, 04))
                    this.IsTalralia4 = false;
                else
                    this.IsTalralia4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 1))
                    this.IsTalralia5 = false;
                else
                    this.IsTalralia5 = true;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;
                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                // TR_Astra parses into AstraM, yet levels 2 to 4 are set on and level 5 off, with
                // no version check.
                this.IsTalralia2 = true;
                this.IsTalralia3 = true;
                this.IsTalralia4 = true;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;
                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }


            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A4_04) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;

                // Livi5 and Livi6 share the same 1.1.2 threshold on A4_04, and Livi8 is on
                // unconditionally.
                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 2))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 1, 2))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 4, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = true;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A8_04) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = true;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 1))
                    this.IsLivi5 = false;
                else
                    this.IsLivi5 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 1))
                    this.IsLivi6 = false;
                else
                    this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 2, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = true;
            }

            else if (this.TypDevice == MirevelDeviceTyp.Mirag_A8_05) {
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsUnLiviSupported = true;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = true;
                this.IsLivi3 = true;
                this.IsLivi4 = true;
                this.IsLivi5 = true;
                this.IsLivi6 = true;

                if (this.IsVerKnown() && this.IsVerBelow(1, 0, 1))
                    this.IsLivi7 = false;
                else
                    this.IsLivi7 = true;

                this.IsLivi8 = true;
            }

            else {
                // Unlisted models get every radio capability off. IsSupportedByFirmware and
                // IzZeRazTm are left unchanged.
                this.IsTalralia2 = false;
                this.IsTalralia3 = false;
                this.IsTalralia4 = false;
                this.IsTalralia5 = false;

                this.IsExtensionLadogaSupported = false;
                this.IsExtensionSKP12Supported = false;

                this.IsUnLiviSupported = false;
                this.IsUnLadogaSupported = false;

                this.IsLivi2 = false;
                this.IsLivi3 = false;
                this.IsLivi4 = false;
                this.IsLivi5 = false;
                this.IsLivi6 = false;
                this.IsLivi7 = false;
                this.IsLivi8 = false;
            }
        }

        public override int GetPartialParts() {
            // This is ceiling division of Size by GetPartialSize(). If Size were 1024, then 1024 /
            // 205 = 4 with remainder 204, giving 5 parts. A multiple such as 410 gives exactly 2,
            // and Size 0 gives 0.
            int additional = this.Size % this.GetPartialSize() > 0 ? 1 : 0;

            return this.Size / this.GetPartialSize() + additional;
        }

        public override int GetPartialSize() {
            // The fixed chunk length GetPartialParts divides by. The last chunk is shorter
            // whenever Size is not a multiple of 205.
            return 205;
        }

        /// <summary>
        /// Returns, in ascending order, the indices of occupied slots among the first
        /// GetRadioSensorsMaxCount() entries. Occupancy comes from the type field of the block the
        /// model or Proto selects (AstraMType, LTyp, LeoType or Clver), where 0 means empty. Slan,
        /// Rubezh and a null Talralia block give an empty list.
        /// </summary>
        public List<int> GetRadioSensorsList(bool isIncludeHidden) {
            List<int> idxList = new List<int>();

            int maxCount = this.GetRadioSensorsMaxCount();

            if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                for (int i = 0; i < maxCount; i++) {
                    // The model test runs before any Proto test, so Stemax_TR_Astra always reads
                    // AstraM. This matches GetRadioSensorsMaxCount.
                    if (this.AstraM.Sensors[i].AstraMType != 0) {
                        idxList.Add(i);
                    }
                }
            }
            else if (this.Proto == MirevelProto.Livi) {
                for (int i = 0; i < maxCount; i++) {
                    if (this.Livi.Sensors[i].LTyp != 0) {
                        if (isIncludeHidden) {
                            idxList.Add(i);    
                        } else {
                            // Without isIncludeHidden, a Livi key fob is listed only when its
                            // LNumCh is 0. Key fobs with a nonzero LNumCh are treated as hidden.
                            if (!this.Livi.Sensors[i].LiviIsKeyFob || this.Livi.Sensors[i].LNumCh == 0) {
                                idxList.Add(i);
                            }
                        }
                    }
                }
            }
            else if (this.Proto == MirevelProto.Leo) {
                for (int i = 0; i < maxCount; i++) {
                    if (this.Leo.Sensors[i].LeoType != 0) {
                        idxList.Add(i);
                    }
                }
            }
            else if (this.Proto != MirevelProto.Slan && this.Proto != MirevelProto.Rubezh && this.Talralia != null) { // Кроме Слана и Рубежа исключение для ЗЕ
                for (int i = 0; i < maxCount; i++) {
                    // Every remaining protocol, Ze included, reads occupancy from the Talralia
                    // block. The null test in the condition keeps models without that block out of
                    // this branch.
                    if (this.Talralia.Sensors[i].Clver != 0) {
                        idxList.Add(i);
                    }
                }
            }

            return idxList;
        }

        /// <summary>
        /// Slot count depends on model and protocol, e.g. for a model with 8 SHL lines the base is
        /// 64-8 = 56, capped to 48 on Stemax_TR_Astra and 32 on Talralia-type protocols; Livi always
        /// gets 64 and Leo 99, regardless of SHL count. MX840 is fixed at 64 before any of this.
        /// </summary>
        public int GetRadioSensorsMaxCount() {
            if (this.TypDevice == MirevelDeviceTyp.STEMAX_MX840)
                return 64;

            // With no SHL lines the base is 64. The Talralia-type branch cuts that to 32, while
            // Stemax_TR_Astra keeps any base of 48 or less unchanged.
            int maxCount = 64 - MirevelDeviceModelConst.GetShlsCount(this.TypDevice);

            if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                if (maxCount > 48) {
                    maxCount = 48;
                }
            } 
            else if (this.Proto == MirevelProto.Livi) {
                // Livi and Leo replace the SHL-based base entirely rather than capping it.
                maxCount = 64;
            }
            else if (this.Proto == MirevelProto.Leo) {
                maxCount = 99;
            }
            else {
                if (maxCount > 32) {
                    maxCount = 32;
                }
            }

            return maxCount;
        }

        /// <summary>
        /// Returns null for Rubezh; the fallback assumes a Talralia block exists and throws when the
        /// model has none.
        /// </summary>
        public DeviceBlockShl GetRadioSensorsBlockShl(int idx) {
            if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                // The branch order matches GetRadioSensorsMaxCount. idx must be below that slot
                // count, and below the length of the selected block's Sensors.
                return this.AstraM.Sensors[idx].Shl;
            }
            else if (this.Proto == MirevelProto.Livi) {
                return this.Livi.Sensors[idx].Shl;
            }
            else if (this.Proto == MirevelProto.Leo) {
                return this.Leo.Sensors[idx].Shl;
            }
            else if (this.Proto == MirevelProto.Slan) {
                // Slan stores its slots directly as DeviceBlockShl, so the entry itself is
                // returned rather than a Shl member.
                return this.Slan.Sensors[idx];
            }
            else if (this.Proto == MirevelProto.Rubezh) {
                return null;
            }
            // Характерно для MIREVEL-протоколов, в том числе и для ЗЕ, потому что ЗЕ устанавливает Talralia

            return this.Talralia.Sensors[idx].Shl;


        }

        /// <summary>
        /// Returns the display title for slot idx. It returns an empty string when the Livi, Leo or
        /// Talralia type is 0, or when Proto is Rubezh. Each branch reads its own block's type
        /// field and looks it up with this device as the third argument. Slan and AstraM slots are
        /// looked up even when their type is 0.
        /// </summary>
        public string GetRadioSensorsTypeStr(int idx) {
            if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                DeviceBlockAstraMSensor d = this.AstraM.Sensors[idx];

                // The first argument 0 asks for a type lookup without a Clver; only the Talralia
                // branch passes a real Clver.
                return RadioSensorsTypes.GetRadioSensorsByType(0, d.AstraMType, this).Title;
            }
            else if (this.Proto == MirevelProto.Livi) {
                DeviceBlockLiviSensor d = this.Livi.Sensors[idx];

                if (d.LTyp != 0) {
                    // The channel suffix comes from the sensor and is concatenated to the title
                    // with no separator.
                    return RadioSensorsTypes.GetRadioSensorsByType(0, d.LTyp, this).Title + d.LiviSensorNameSuffixByChannel;
                }
            }
            else if (this.Proto == MirevelProto.Leo) {
                DeviceBlockLeoSensor d = this.Leo.Sensors[idx];

                if (d.LeoType != 0) {
                    return RadioSensorsTypes.GetRadioSensorsByType(0, d.LeoType, this).Title;
                }
            }
            else if (this.Proto == MirevelProto.Slan) {
                DeviceBlockShl d = this.Slan.Sensors[idx];

                // The SHL type is cast to int because the shared lookup takes an integer type key.
                return RadioSensorsTypes.GetRadioSensorsByType(0, (int)d.Typ, this).Title;
            }
            else if (this.Proto != MirevelProto.Rubezh) {
                // Характерно для MIREVEL-протоколов, в том числе и для ЗЕ, потому что ЗЕ устанавливает Talralia

                DeviceBlockTalraliaSensor d = this.Talralia.Sensors[idx];

                if (d.Clver != 0) {
                    // When Talralia2 is supported, titles come from the shared radio type table;
                    // older firmware uses the Talralia-specific table, which also needs Desc.
                    if (this.IsTalralia2) {
                        return RadioSensorsTypes.GetRadioSensorsByType(d.Clver, d.Info, this).Title;
                    }
                    else {
                        return TalraliaSensorsTypes.GetTalraliaSensorsByType(d.Clver, d.Info, d.Desc).Title;                     
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Maps a noise level in dB to 0 to 5 bars, but only for the listed Livi-capable models
        /// while Proto is Livi; every other case returns 0. The bands are 5 dB wide: -112 gives 1,
        /// -107 gives 2, -97 gives 4 and -90 gives 5. A value of 0 or above gives 0.
        /// </summary>
        public sbyte ConvNoiseToSticks(sbyte rssi) {
            if (this.TypDevice == MirevelDeviceTyp.STEMAX_SX410
                || this.TypDevice == MirevelDeviceTyp.Mirag_S4
                || this.TypDevice == MirevelDeviceTyp.LiviSmartHub
                || this.TypDevice == MirevelDeviceTyp.LiviSmartHub4G
                || this.TypDevice == MirevelDeviceTyp.STEMAX_RX410
                || this.TypDevice == MirevelDeviceTyp.STEMAX_SX810
                || this.TypDevice == MirevelDeviceTyp.STEMAX_SX812
                || this.TypDevice == MirevelDeviceTyp.STEMAX_SX820
                || this.TypDevice == MirevelDeviceTyp.STEMAX_MX810
                || this.TypDevice == MirevelDeviceTyp.STEMAX_ESP
                || this.TypDevice == MirevelDeviceTyp.Mirag_M8_04
                || this.TypDevice == MirevelDeviceTyp.STEMAX_MX820
                || this.TypDevice == MirevelDeviceTyp.STEMAX_MX840
                || this.TypDevice == MirevelDeviceTyp.Mirag_A4_04
                || this.TypDevice == MirevelDeviceTyp.Mirag_A8_04
                || this.TypDevice == MirevelDeviceTyp.Mirag_A8_05) {

                if (this.Proto == MirevelProto.Livi) {
                    if (rssi < -110) return 1;
                    if (rssi < -105) return 2;
                    if (rssi < -100) return 3;
                    if (rssi < -95) return 4;
                    if (rssi < 0) return 5;

                    return 0;
                }
            }

            return 0;
        }

        public string ConvNoiseToText(sbyte rssi) {
            // A negative value is shown as the number followed by the localized leveldB resource.
            // 0 and positive values give the notDetermined resource. Both paths need a running WPF
            // Application that defines those resources.
            if (rssi < 0)
                return rssi.ToString() + " " + Application.Current.FindResource("leveldB").ToString();

            return Application.Current.FindResource("notDetermined").ToString();
        }

        /// <summary>
        /// Turns a signal reading into 0 to 5 bars, choosing thresholds by model and, on the
        /// Livi-capable models, by Proto. On the dB scales 0 and above mean no reading.
        /// Stemax_TR_Astra instead treats the value as an unsigned level.
        /// </summary>
        public sbyte ConvRssiToSticks(sbyte rssi) {
            if (this.TypDevice == MirevelDeviceTyp.STEMAX_SX410
                || this.TypDevice == MirevelDeviceTyp.Mirag_S4
                || this.TypDevice == MirevelDeviceTyp.LiviSmartHub
                || this.TypDevice == MirevelDeviceTyp.LiviSmartHub4G
                || this.TypDevice == MirevelDeviceTyp.STEMAX_RX410
                || this.TypDevice == MirevelDeviceTyp.STEMAX_SX810
                || this.TypDevice == MirevelDeviceTyp.STEMAX_SX812
                || this.TypDevice == MirevelDeviceTyp.STEMAX_SX820
                || this.TypDevice == MirevelDeviceTyp.STEMAX_MX810
                || this.TypDevice == MirevelDeviceTyp.STEMAX_ESP
                || this.TypDevice == MirevelDeviceTyp.Mirag_M8_04
                || this.TypDevice == MirevelDeviceTyp.STEMAX_MX820
                || this.TypDevice == MirevelDeviceTyp.STEMAX_MX840
                || this.TypDevice == MirevelDeviceTyp.Mirag_A4_04
                || this.TypDevice == MirevelDeviceTyp.Mirag_A8_04
                || this.TypDevice == MirevelDeviceTyp.Mirag_A8_05) {

                // On Livi hubs the bands depend on the protocol: Livi uses 5 dB steps from -100,
                // Talralia and Slan use 10 dB steps from -110, and any other protocol gives no bars.
                if (this.Proto == MirevelProto.Livi) {
                    if (rssi < -100) return 1;
                    if (rssi < -95) return 2;
                    if (rssi < -90) return 3;
                    if (rssi < -85) return 4;
                    if (rssi < 0) return 5;

                    return 0;

                }
                else if (this.Proto == MirevelProto.Talralia || this.Proto == MirevelProto.Slan) {
                    // Talralia and Slan use 10 dB steps from -110. For example, -105 gives 2 bars
                    // here but only 1 under the Livi scale.
                    if (rssi < -110) return 1;
                    if (rssi < -100) return 2;
                    if (rssi < -90) return 3;
                    if (rssi < -80) return 4;
                    if (rssi < 0) return 5;

                    return 0;
                }
                return 0;
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_AXR_01 || this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 || this.TypDevice == MirevelDeviceTyp.Mirag_TR_433L || this.TypDevice == MirevelDeviceTyp.Mirag_A8_03) {
                // These Talralia receivers use the same 10 dB scale as the Talralia/Slan branch
                // above, whatever Proto holds.
                if (rssi < -110) return 1;
                if (rssi < -100) return 2;
                if (rssi < -90) return 3;
                if (rssi < -80) return 4;
                if (rssi < 0) return 5;

                return 0;
            }
            else if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                // The sbyte is reinterpreted as an unsigned byte, so -1 becomes 255 and lands in
                // the top band. Levels 1 to 3, 4 to 6, 7 to 9, 10 to 12 and 13 to 255 give 1 to 5
                // bars, and 0 gives 0.
                byte b = (byte)rssi;

                if (0 < b && b <= 3) return 1;
                if (4 <= b && b <= 6) return 2;
                if (7 <= b && b <= 9) return 3;
                if (10 <= b && b <= 12) return 4;
                if (13 <= b && b <= 255) return 5;

                return 0;
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01) {
                // GE_RX4_01 uses 17 dB steps: -104 gives 1, -90 gives 2 and -60 gives 4.
                if (rssi < -103) return 1;
                if (rssi < -86) return 2;
                if (rssi < -69) return 3;
                if (rssi < -52) return 4;
                if (rssi < 0) return 5;

                return 0;
            }

            // All other models use 20 dB steps: -85 gives 2, -50 gives 4 and -10 gives 5.
            if (rssi < -100) return 1;
            if (rssi < -80) return 2;
            if (rssi < -60) return 3;
            if (rssi < -40) return 4;
            if (rssi < 0) return 5;   

            return 0;
        }

        /// <summary>
        /// Stemax_TR_Astra shows its unsigned level as a percentage of 13. Other models show
        /// negative readings in dB. An Astra level of 0, or a dB reading of 0 or above, gives an
        /// empty string.
        /// </summary>
        public string ConvRssiToText(sbyte rssi) {
            if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                byte b = (byte)rssi;
                // Levels above 13 are clamped, so the percentage tops out at 100. Integer division
                // means level 6 gives 6 * 100 / 13 = 46, and -1, read as 255, gives 100.
                if (b > 13) {
                    b = 13;
                }

                if(b > 0) {
                    return (b * 100 / 13).ToString() + " %";
                }
            }
            else if (rssi < 0) {
                return rssi.ToString() + " " + Application.Current.FindResource("leveldB").ToString();
            }

            return "";
        }

        public bool IsRssiBad(sbyte rssi) {
            // Each model uses its own weak-signal cut-off: Astra levels 1 to 3, below -103 on
            // GE_RX4_01 and below -100 elsewhere. That last value matches the one-bar band of the
            // default scale. A zero reading is never counted as bad.
            if (this.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra) {
                byte b = (byte)rssi;

                if (0 < b && b <= 3) return true;
            }
            else if (this.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01) {
                if (rssi < -103) return true;
            }
            else {
                if (rssi < -100) return true;
            }

            return false;
        }

        public bool IsRssiValidForGraph(sbyte rssi) {
            // 0 is the no-reading value in these converters, so it is kept off graphs. Every other
            // value, positive or negative, is accepted.
            if(rssi == 0)
                return false;

            return true;
        }
    }
}
