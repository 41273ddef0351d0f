using System.Xml.Serialization;

namespace SolteRex {
    /// <summary>
    /// Структура флагов входов
    /// </summary>
    public class MirevelTacticIn {
        /// <summary>
        /// Размер буфера
        /// </summary>
        public const int TOTAL_SIZE = 1 + 1 + 2;

        /// <summary>
        ///   Тактика действия по этому входу
        /// </summary>
        private InputTactic _tacticIn;

        /// <summary>
        ///   Признак инвертирования входного сигнала
        /// </summary>
        private bool _invert;

        /// <summary>
        ///   Минимальное время фиксации сигнала (фильтрация)
        /// </summary>
        private ushort _time;

        public InputTactic Tactic {
            get { return _tacticIn; }
            set { _tacticIn = value; }
        }

        public bool Invert {
            get { return _invert; }
            set { _invert = value; }
        }

        public ushort Time {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns></returns>
        [XmlIgnore]
        public byte[] Buffer {
            // Each get builds a fresh 4-byte image (TOTAL_SIZE). Each set parses one. The property
            // is excluded from XML.
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MirevelTacticIn() {
        }

        /// <summary>
        /// Заводские значения
        /// </summary>
        public void Factory() {
            // Input defaults: no tactic, no inversion, 100 ms filtering. DeviceBlockSibTactic then
            // overrides the tactic and time per input.
            Tactic = InputTactic.None;
            Invert = false; // инвертирование входного сигнала выключено
            Time = 100; // 100мсек фиксация
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns>Буфер</returns>
        private byte[] Read() {
            ByteList listRet = new ByteList();
            // Layout, 4 bytes: tactic as a byte (1), invert flag (1), time as little-endian 16-bit
            // (2).
            listRet.AddByte8((byte) Tactic);
            listRet.AddByte8(Invert ? (byte) 0x01 : (byte) 0x00);
            listRet.AddByte16(Time, Endianess.Little);
            return listRet.Buffer;
        }

        /// <summary>
        /// Запись буфера
        /// </summary>
        /// <param name="buffer">Записываемый буфер</param>
        private void Write(byte[] buffer) {
            ByteList listRet = new ByteList(buffer);
            // The tactic byte is cast without a range check, so unknown codes become undeclared
            // enum values.
            Tactic = (InputTactic) listRet.GetByte8();
            // Any non-zero byte means inverted.
            Invert = (listRet.GetByte8() == 0 ? false : true);
            Time = listRet.GetByte16(Endianess.Little);
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// Структура флагов выходов
    /// </summary>
    public class MirevelTacticOut {
        /// <summary>
        /// Размер буфера 
        /// </summary>
        public const int TOTAL_SIZE = 1 + 1 + 2;

        /// <summary>
        /// Тактика действия по этому выходу
        /// </summary>
        private OutputTactic _tacticOut;

        /// <summary>
        /// Признак инвертирования выходного сигнала
        /// </summary>
        private bool _invert;

        /// <summary>
        /// Минимальное время работы выхода после фиксации изменений входов влияющих на выходы   
        /// </summary>
        private ushort _time;

        public OutputTactic Tactic {
            get { return _tacticOut; }
            set { _tacticOut = value; }
        }

        public bool Invert {
            get { return _invert; }
            set { _invert = value; }
        }

        public ushort Time {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns>Буфер</returns>
        [XmlIgnore]
        public byte[] Buffer {
            // Each get builds a fresh 4-byte image (TOTAL_SIZE). Each set parses one. The property
            // is excluded from XML.
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public MirevelTacticOut() {
        }

        /// <summary>
        /// Заводские значения
        /// </summary>
        public void Factory() {
            // Output defaults: no inversion, 10 ms. The owning block then sets a specific tactic
            // for each output.
            Tactic = OutputTactic.Unknow;
            Invert = false; // инвертирование выходного сигнала выключено
            Time = 10; // 10мсек
        }

        /// <summary>
        /// Чтение буфера
        /// </summary>
        /// <returns>Буфер</returns>
        private byte[] Read() {
            ByteList listRet = new ByteList();
            // Layout, 4 bytes: tactic (1), invert (1), time as little-endian 16-bit (2). This
            // matches the input record.
            listRet.AddByte8((byte) Tactic);
            listRet.AddByte8(Invert ? (byte) 0x01 : (byte) 0x00);
            listRet.AddByte16(Time, Endianess.Little);
            return listRet.Buffer;
        }

        /// <summary>
        /// Запись буфера
        /// </summary>
        /// <param name="buffer">Записываемый буфер</param>
        private void Write(byte[] buffer) {
            ByteList listRet = new ByteList(buffer);
            // The byte is cast to OutputTactic without a range check.
            Tactic = (OutputTactic) listRet.GetByte8();
            Invert = (listRet.GetByte8() == 0 ? false : true);
            Time = listRet.GetByte16(Endianess.Little);
        }
    }

    /// <summary>
    /// Блок конфигурации комбинаторов
    /// </summary>
    public class DeviceBlockSibTactic : DeviceBlockBase {
        /// <summary>
        /// Размер резерва
        /// </summary>
        private const int RESERVED_SIZE = 3;

        /// <summary>
        /// Признак главного комбинатора
        /// </summary>
        private SibirMasterTactic _masterTactic;

        /// <summary>
        /// Тактика выдачи идентефикатора
        /// </summary>
        private IdentTyp _ident;

        /// <summary>
        /// Длительность включения
        /// </summary>
        private ushort _timeOn;

        /// <summary>
        /// Длительность выключения
        /// </summary>
        private ushort _timeOff;

        /// <summary>
        /// Признак управления Шлейфом
        /// </summary>
        private bool _tow;

        /// <summary>
        /// Признак управления бензонасосом
        /// </summary>
        private bool _notControlFuel;

        /// <summary>
        /// Задержка после выдачи команды выключения, в течении которой система не реагирует на команды включения
        /// </summary>
        private ushort _timeSleep;

        /// <summary>
        /// признак контроля напряжения БОРТОВОЙ СЕТИ в "СПЯЩЕМ" режиме
        /// (при значении false контроль только напряжения АККУМУЛЯТОРНОЙ БАТАРЕИ) 
        /// </summary>
        private bool _controlBat;

        /// <summary>
        /// реакция устройства на срабатывание датчика наклона (шлейфа)
        /// </summary>
        private SibirReactionMode _reactionShl;

        /// <summary>
        /// реакция устройства на срабатывание датчика ключа зажигания
        /// </summary>
        private SibirReactionMode _reactionKts;

        /// <summary>
        /// Область резерва
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Режим входа 
        /// </summary>
        private MirevelTacticIn[] _in;

        /// <summary>
        /// Режим выхода
        /// </summary>
        private MirevelTacticOut[] _out;

        /// <summary>
        /// Поддержка реакций датчиков шлейфа и ключа зажигания
        /// </summary>
        private bool _isReactionShlKtsSupported;

        /// <summary>
        /// Поддержка импульсного входа (вход пульсации)
        /// </summary>
        private bool _isPulseInSupported;

        public SibirMasterTactic MasterTactic {
            get { return _masterTactic; }
            set { _masterTactic = value; }
        }

        public IdentTyp Ident {
            get { return _ident; }
            set { _ident = value; }
        }

        public ushort TimeOn {
            get { return _timeOn; }
            set { _timeOn = value; }
        }

        public ushort TimeOff {
            get { return _timeOff; }
            set { _timeOff = value; }
        }

        public bool Tow {
            get { return _tow; }
            set { _tow = value; }
        }

        public bool NotControlFuel {
            get { return _notControlFuel; }
            set { _notControlFuel = value; }
        }

        public ushort TimeSleep {
            get { return _timeSleep; }
            set { _timeSleep = value; }
        }

        public bool ControlBat {
            get { return _controlBat; }
            set { _controlBat = value; }
        }

        public SibirReactionMode ReactionShl {
            get { return _reactionShl; }
            set { _reactionShl = value; }
        }

        public SibirReactionMode ReactionKts {
            get { return _reactionKts; }
            set { _reactionKts = value; }
        }

        public byte[] Reserved {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// Режим входа - 4 входа
        /// </summary>
        public MirevelTacticIn[] In {
            get { return _in; }
            set { _in = value; }
        }

        /// <summary>
        /// Режим выхода - 3 выхода
        /// </summary>
        public MirevelTacticOut[] Out {
            get { return _out; }
            set { _out = value; }
        }

        /// <summary>
        /// Поддержка реакций датчиков шлейфа и ключа зажигания
        /// </summary>
        public bool IsReactionShlKtsSupported {
            get { return _isReactionShlKtsSupported; }
            set { _isReactionShlKtsSupported = value; }
        }

        /// <summary>
        /// Поддержка импульсного входа (вход пульсации)
        /// </summary>
        public bool IsPulseInSupported {
            get { return _isPulseInSupported; }
            set { _isPulseInSupported = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceBlockSibTactic() : base(DeviceBlockBaseTyp.SibTactic) {
            // Four inputs and three outputs are allocated in full. Read, Write and Factory loop
            // over exactly these counts.
            Reserved = new byte[RESERVED_SIZE];

            In = new MirevelTacticIn[4];
            for (int i = 0; i < 4; i++) {
                In[i] = new MirevelTacticIn();
            }

            Out = new MirevelTacticOut[3];
            for (int i = 0; i < 3; i++) {
                Out[i] = new MirevelTacticOut();
            }

            // Support flags default to true. OnSetVerDevice lowers them for old firmware.
            IsReactionShlKtsSupported = true;
            IsPulseInSupported = true;
        }

        protected override void OnFactory() {
            // The block fields are set first. The per-input and per-output defaults follow.
            MasterTactic = SibirMasterTactic.StuffOnly;
            Ident = IdentTyp.None;
            TimeOn = 10;
            TimeOff = 10;
            Tow = false;
            NotControlFuel = false;
            TimeSleep = 0;
            ControlBat = false;
            ReactionShl = SibirReactionMode.NotUse;
            ReactionKts = SibirReactionMode.WithInterrupt;
            Reserved = new byte[RESERVED_SIZE];
            // A factory reset re-enables both support flags. They stay set until OnSetVerDevice
            // runs again.
            IsReactionShlKtsSupported = true;
            IsPulseInSupported = true;

            // Each input is reset by Factory first, then given its own tactic and filter time.
            // Factory's 100 ms is replaced with 100, 500, 10 and 100 ms for inputs 0..3.
            for (int i = 0; i < 4; i++) {
                In[i].Factory();
                if (i == 0) {
                    // So_STAFF
                    In[i].Tactic = InputTactic.StaffMode;
                    In[i].Time = 100;
                } else if (i == 1) {
                    // So_OKHR
                    In[i].Tactic = InputTactic.Guard;
                    In[i].Time = 500;
                } else if (i == 2) {
                    // So_КН1
                    In[i].Tactic = InputTactic.PressButton;
                    In[i].Time = 10;
                } else if (i == 3) {
                    // So_КН2
                    In[i].Tactic = InputTactic.Ignition;
                    In[i].Time = 100;
                }
            }

            // Each output is reset first, then assigned its own tactic. Every output keeps a 10 ms
            // time.
            for (int i = 0; i < 3; i++) {
                Out[i].Factory();
                if (i == 0) {
                    // So_ВЗ
                    Out[i].Tactic = OutputTactic.SibirIgnition;
                    Out[i].Time = 10;
                } else if (i == 1) {
                    // So_БН
                    Out[i].Tactic = OutputTactic.SibirPump;
                    Out[i].Time = 10;
                } else if (i == 2) {
                    // So_РР
                    Out[i].Tactic = OutputTactic.SibirMode;
                    Out[i].Time = 10;
                }
            }
        }

        protected override byte[] OnRead() {
            ByteList listRet = new ByteList();
            // Layout, 44 bytes: master (1), ident (1), on (2), off (2), tow (1), fuel (1), sleep
            // (2), battery (1), two reactions (1+1), reserve (3), 4 inputs × 4 bytes, 3 outputs ×
            // 4 bytes. That gives 16 + 16 + 12. All 16-bit values are little-endian.
            listRet.AddByte8((byte) MasterTactic);
            listRet.AddByte8((byte) Ident);
            listRet.AddByte16(TimeOn, Endianess.Little);
            listRet.AddByte16(TimeOff, Endianess.Little);
            listRet.AddByte8(Tow ? (byte) 0x01 : (byte) 0x00);
            listRet.AddByte8(NotControlFuel ? (byte) 0x01 : (byte) 0x00);
            listRet.AddByte16(TimeSleep, Endianess.Little);
            listRet.AddByte8(ControlBat ? (byte) 0x01 : (byte) 0x00);
            // The reaction bytes are written even when IsReactionShlKtsSupported is false, so the
            // layout does not depend on the firmware.
            listRet.AddByte8((byte) ReactionShl);
            listRet.AddByte8((byte) ReactionKts);
            // The reserve is padded or trimmed to 3 bytes, keeping the input records at offset 16.
            listRet.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < 4; i++) {
                listRet.AddBufferLimited(In[i].Buffer, MirevelTacticIn.TOTAL_SIZE);
            }
            for (int i = 0; i < 3; i++) {
                listRet.AddBufferLimited(Out[i].Buffer, MirevelTacticOut.TOTAL_SIZE);
            }
            return listRet.Buffer;
        }

        protected override bool OnWrite(byte[] buffer) {
            ByteList listRW = new ByteList(buffer);
            // The read order must match OnRead exactly. Enum bytes are cast without range checks.
            MasterTactic = (SibirMasterTactic) listRW.GetByte8();
            Ident = (IdentTyp) listRW.GetByte8();
            TimeOn = listRW.GetByte16(Endianess.Little);
            TimeOff = listRW.GetByte16(Endianess.Little);
            // Any non-zero byte is read as true for each flag.
            Tow = (listRW.GetByte8() == 0 ? false : true);
            NotControlFuel = (listRW.GetByte8() == 0 ? false : true);
            TimeSleep = listRW.GetByte16(Endianess.Little);
            ControlBat = (listRW.GetByte8() == 0 ? false : true);
            ReactionShl = (SibirReactionMode) listRW.GetByte8();
            ReactionKts = (SibirReactionMode) listRW.GetByte8();
            Reserved = listRW.GetBuffer(RESERVED_SIZE);
            // The inputs start at offset 16. Each input and each output consumes 4 bytes.
            for (int i = 0; i < 4; i++) {
                In[i].Buffer = listRW.GetBuffer(MirevelTacticIn.TOTAL_SIZE);
            }
            for (int i = 0; i < 3; i++) {
                Out[i].Buffer = listRW.GetBuffer(MirevelTacticOut.TOTAL_SIZE);
            }
            return true;
        }

        protected override void OnSetVerDevice() {
            // Each flag is reset to true before its check, so it reflects only the current
            // version. Shl/Kts reactions need 1.7.98 or newer.
            IsReactionShlKtsSupported = true;
            if (IsVerBelow(1, 7, 98)) {
                IsReactionShlKtsSupported = false;
            }
            // The pulse input needs 1.7.97 or newer, one step below the reaction requirement.
            // Version 1.7.97 therefore has the pulse input but not the reactions.
            IsPulseInSupported = true;
            if (IsVerBelow(1, 7, 97)) {
                IsPulseInSupported = false;
            }
        }
    }
}
