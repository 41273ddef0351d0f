/*
 * Holds a modem's diagnostic state parsed from a device reply. Write reads fifteen single bytes, a
 * little-endian 16-bit call error and six fixed-width strings from one ByteList, and Read returns
 * null. The block type comes in through the constructor, so Modem1 and Modem2 share this layout
 * under different MirevelDiagBlockTyp values.
 */
namespace SolteRex
{
    public class MirevelDiagBlockModem : MirevelDiagBlockBase
    {
        #region public const ..

        public const int PHONE_IN_SIZE = 16;
        public const int PHONE_OUT_SIZE = 16;
        public const int MODEM_VER_SIZE = 64;
        /// <summary>
        /// Also used as the width of Imei, so Imsi1, Imsi2 and Imei each take 16 bytes.
        /// </summary>
        public const int IMSI_SIZE = 16;

        #endregion

        #region private ..

        private DiagModemState _state;
        private DiagModemTask _task;
        private DiagModemError _error;
        private DiagModemTaskTyp _taskTyp;
        private byte _subTask;
        private DiagModemTask _backTask;
        private byte _backSubTask;
        private MirevelBlock _lock;
        private byte _net;
        private DiagModemInd _ind;
        private DiagModemMode _mode;
        private DiagModemHungState _hung;
        private DiagModemRingTyp _ring;
        private byte _csq;
        private byte _posSms;
        private ushort _callErr;
        private string _phoneIn;
        private string _phoneOut;
        private string _modemVersion;
        private string _imsi1;
        private string _imsi2;
        private string _imei;

        #endregion

        #region public properties ..

        #region State

        public DiagModemState State
        {
            get { return _state; }
            set { _state = value; }
        }

        #endregion
        #region Task

        public DiagModemTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        #endregion
        #region Error

        public DiagModemError Error
        {
            get { return _error; }
            set { _error = value; }
        }

        #endregion
        #region TaskTyp

        public DiagModemTaskTyp TaskTyp
        {
            get { return _taskTyp; }
            set { _taskTyp = value; }
        }

        #endregion
        #region SubTask

        public byte SubTask
        {
            get { return _subTask; }
            set { _subTask = value; }
        }

        #endregion
        #region BackTask

        public DiagModemTask BackTask
        {
            get { return _backTask; }
            set { _backTask = value; }
        }

        #endregion
        #region BackSubTask

        public byte BackSubTask
        {
            get { return _backSubTask; }
            set { _backSubTask = value; }
        }

        #endregion
        #region Lock

        public MirevelBlock Lock
        {
            get { return _lock; }
            set { _lock = value; }
        }

        #endregion
        #region Net

        public byte Net
        {
            get { return _net; }
            set { _net = value; }
        }

        #endregion
        #region Ind

        public DiagModemInd Ind
        {
            get { return _ind; }
            set { _ind = value; }
        }

        #endregion
        #region Mode

        public DiagModemMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        #endregion
        #region Hung

        public DiagModemHungState Hung
        {
            get { return _hung; }
            set { _hung = value; }
        }

        #endregion
        #region Ring

        public DiagModemRingTyp Ring
        {
            get { return _ring; }
            set { _ring = value; }
        }

        #endregion
        #region Csq

        public byte Csq
        {
            get { return _csq; }
            set { _csq = value; }
        }

        #endregion
        #region PosSms

        public byte PosSms
        {
            get { return _posSms; }
            set { _posSms = value; }
        }

        #endregion
        #region CallErr

        public ushort CallErr
        {
            get { return _callErr; }
            set { _callErr = value; }
        }

        #endregion
        #region PhoneIn

        public string PhoneIn
        {
            get { return _phoneIn; }
            set { _phoneIn = value; }
        }

        #endregion
        #region PhoneOut

        public string PhoneOut
        {
            get { return _phoneOut; }
            set { _phoneOut = value; }
        }

        #endregion
        #region ModemVersion

        public string ModemVersion
        {
            get { return _modemVersion; }
            set { _modemVersion = value; }
        }

        #endregion
        #region Imsi1

        public string Imsi1
        {
            get { return _imsi1; }
            set { _imsi1 = value; }
        }

        #endregion
        #region Imsi2

        public string Imsi2
        {
            get { return _imsi2; }
            set { _imsi2 = value; }
        }

        #endregion
        #region Imei

        public string Imei
        {
            get { return _imei; }
            set { _imei = value; }
        }

        #endregion

        #endregion

        #region MirevelDiagBlockModem constructor

        /// <summary>
        /// Strings start empty rather than null, so they can be read before the first Write; State
        /// and Task start as Unknow and None, and the other enum and byte fields keep their zero
        /// defaults.
        /// </summary>
        public MirevelDiagBlockModem(MirevelDiagBlockTyp typ)
            : base(typ)
        {
            _phoneIn = "";
            _phoneOut = "";
            _modemVersion = "";
            _imsi1 = "";
            _imsi2 = "";
            _imei = "";

            State = DiagModemState.Unknow;
            Task = DiagModemTask.None;
            Csq = 0;
        }

        #endregion

        #region MirevelDiagBlockModem overriden methods ..
        
        protected override byte[] Read()
        {
            // коды только для записи
            return (null);
        }

        /// <summary>
        /// Parses in strict order because each get advances one shared position: 15 single bytes, 2
        /// bytes of CallErr, then 16 + 16 + 64 + 16 + 16 + 16 string bytes, 161 in all when each
        /// width is consumed in full. Returns true whatever the buffer held.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // Raw bytes are cast straight to the enums, so values without a named member are kept
            // as received.
            State = (DiagModemState)list.GetByte8();
            Task = (DiagModemTask)list.GetByte8();
            Error = (DiagModemError)list.GetByte8();
            TaskTyp = (DiagModemTaskTyp)list.GetByte8();
            SubTask = list.GetByte8();
            BackTask = (DiagModemTask)list.GetByte8();
            BackSubTask = list.GetByte8();
            Lock = (MirevelBlock)list.GetByte8();
            Net = list.GetByte8();
            Ind = (DiagModemInd)list.GetByte8();
            Mode = (DiagModemMode)list.GetByte8();
            Hung = (DiagModemHungState)list.GetByte8();
            Ring = (DiagModemRingTyp)list.GetByte8();
            Csq = list.GetByte8();
            PosSms = list.GetByte8();
            CallErr = list.GetByte16(Endianess.Little);
            PhoneIn = list.GetString(PHONE_IN_SIZE, null);
            PhoneOut = list.GetString(PHONE_OUT_SIZE, null);
            // The identity strings pass " " as the second GetString argument, whereas the phone
            // fields pass null; keep each field's own argument when editing.
            ModemVersion = list.GetString(MODEM_VER_SIZE, " ");
            Imsi1 = list.GetString(IMSI_SIZE, " ");
            Imsi2 = list.GetString(IMSI_SIZE, " ");
            Imei = list.GetString(IMSI_SIZE, " ");

            return (true);
        }

        #endregion
    }
}
