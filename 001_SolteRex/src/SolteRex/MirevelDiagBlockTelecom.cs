using SolteRex;

namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс сервисного телекоммуникационного блока телеметрии.
    /// </summary>
    public class MirevelDiagBlockTelecom : MirevelDiagBlockBase
    {
        //- PROPERTIES --------------------------------------------------------
        DiagTelecomState _state;               
        DiagTelecomTask _task;
        byte _subtask;
        MirevelBlock _lock;               
        DiagTelecomError _error;
        DiagTelecomLineState _lineState;
        DiagTelecomHungState _hungState;
        //===========================================================================
        #region public DiagTelecomState State //
        /// <summary>
        /// Текущее состояние телекоммуникационной задачи.
        /// </summary>
        public DiagTelecomState State 
        {
            get { return _state; }
            set { _state = value; }
        }
        #endregion
        #region public DiagTelecomTask Task //
        /// <summary>
        /// Текущая активная задача.
        /// </summary>
        public DiagTelecomTask Task
        {
            get { return _task; }
            set { _task = value; }
        }
        #endregion
        #region public byte Subtask //
        /// <summary>
        /// Код текущей подзадачи или шага. 
        /// Показывает, какую именно команду из предустановленой последовательности обрабатывает система в данный момент.
        /// </summary>
        public byte Subtask
        {
            get { return _subtask; }
            set { _subtask = value; }
        }
        #endregion
        #region public MirevelBlock Lock //
        /// <summary>
        /// Указатель события, захватившего контроль над линией и блокирующего все остальные задачи.
        /// </summary>
        public MirevelBlock Lock 
        {
            get { return _lock; }
            set { _lock = value; }
        }
        #endregion
        #region public DiagTelecomError Error //
        /// <summary>
        /// Ошибка работы с линией.
        /// </summary>
        public DiagTelecomError Error
        {
            get { return _error; }
            set { _error = value; }
        }
        #endregion
        #region public DiagTelecomLineState LineState //
        /// <summary>
        /// Состояние телефонной линии.
        /// </summary>
        public DiagTelecomLineState LineState 
        {
            get { return _lineState; }
            set { _lineState = value; }
        }
        #endregion
        #region public DiagTelecomHungState HungState //
        /// <summary>
        /// Зависание шлюза телекоммуникаций.
        /// </summary>
        public DiagTelecomHungState HungState 
        {
            get { return _hungState; }
            set { _hungState = value; }
        }
        //===========================================================================
        #endregion
        /// <summary>
        /// Конструктор сервисного телекоммуникационного блока телеметрии.
        /// </summary>
        public MirevelDiagBlockTelecom()
            : base(MirevelDiagBlockTyp.Telecom)
        {
        }
        //--------------------------------------------
        /// <summary>
        /// Отдать данные в буфер из объекта.
        /// </summary>
        /// <returns>Буфер с данными блока.</returns>
        override protected byte[] Read()
        {
            // There is no payload, so ToBuffer sends only the command code byte.
            return null;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить данные в объект из буфера.
        /// </summary>
        /// <param name="buffer">Буфер с данными блока.</param>
        override protected bool Write(byte[] buffer)
        {
            // FromBuffer has already stripped the code byte, so offset 0 here is State. Seven
            // bytes are read in this fixed order, which must match the device layout, and any
            // bytes after them are ignored. Byte values not defined in the enums are kept as plain
            // numbers by the casts.
            ByteList list = new ByteList((byte[])buffer);
            this.State = (DiagTelecomState)list.GetByte8();
            this.Task = (DiagTelecomTask)list.GetByte8();
            this.Subtask = list.GetByte8();
            // Lock comes from a single byte, so only values 0 to 255 can appear here.
            this.Lock = (MirevelBlock)list.GetByte8();
            this.Error = (DiagTelecomError)list.GetByte8();
            this.LineState = (DiagTelecomLineState)list.GetByte8();
            this.HungState = (DiagTelecomHungState)list.GetByte8();
            // This always reports success.
            return true;
        }
    }
}
