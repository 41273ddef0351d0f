/*
 * Parses a modem diagnostic block shared by Modem1 and Modem2, which differ only in the block type
 * passed to the base. Write unpacks a fixed sequence of status bytes, a little-endian call-error
 * code and six fixed-width strings into properties, and Read returns null. StateLocalized and
 * TaskLocalized turn the parsed state and task into display text, and both are excluded from XML
 * serialization.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace SolteRex
{
    public class MirevelDiagBlockModem : MirevelDiagBlockBase
    {
        /// <summary>
        /// These are the byte widths of the fixed-length string fields in the payload. The IMEI
        /// field is read with IMSI_SIZE as well.
        /// </summary>
        public const int PHONE_IN_SIZE = 16;
        public const int PHONE_OUT_SIZE = 16;
        public const int MODEM_VER_SIZE = 64;
        public const int IMSI_SIZE = 16;

        private DiagModemState _state;
        public DiagModemState State
        {
            get { return _state; }
            set { _state = value; }
        }

        [XmlIgnore]
        public string StateLocalized
        {
            // Maps each of four known states to a WPF application resource by key, so a running
            // Application is needed; otherwise Application.Current is null. A state outside the
            // four handled ones, such as an undefined byte cast in by Write, yields the fallback
            // text below.
            get
            {
                if (State == DiagModemState.Unknow)
                {
                    return System.Windows.Application.Current.FindResource("notDef").ToString();
                }
                else if (State == DiagModemState.Ready)
                {
                    return System.Windows.Application.Current.FindResource("statusReady").ToString();
                }
                else if (State == DiagModemState.Busy)
                {
                    return System.Windows.Application.Current.FindResource("statusBusy").ToString();
                }
                else if (State == DiagModemState.Error)
                {
                    return System.Windows.Application.Current.FindResource("err").ToString();
                }

                // This literal is not a resource lookup, so it appears in the same language
                // whatever the UI culture.
                return "Not localized, error";
            }
        }

        private DiagModemTask _task;
        public DiagModemTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        [XmlIgnore]
        public string TaskLocalized
        {
            get
            {                
                // Only a UI culture named exactly ru-RU goes through Attributes.ToText. Every
                // other culture shows the enum member name, or the bare number when the payload
                // byte matches no member.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "ru-RU")
                {
                    return Attributes.ToText((Enum)Task);
                }                
                else
                {
                    return Task.ToString();
                }
            }
        }

        private DiagModemError _error;
        public DiagModemError Error
        {
            get { return _error; }
            set { _error = value; }
        }

        private DiagModemTaskTyp _taskTyp;
        public DiagModemTaskTyp TaskTyp
        {
            get { return _taskTyp; }
            set { _taskTyp = value; }
        }

        private byte _subTask;
        public byte SubTask
        {
            get { return _subTask; }
            set { _subTask = value; }
        }

        private DiagModemTask _backTask;
        public DiagModemTask BackTask
        {
            get { return _backTask; }
            set { _backTask = value; }
        }

        private byte _backSubTask;
        public byte BackSubTask
        {
            get { return _backSubTask; }
            set { _backSubTask = value; }
        }

        private MirevelBlock _lock;
        public MirevelBlock Lock
        {
            get { return _lock; }
            set { _lock = value; }
        }

        private byte _net;
        public byte Net
        {
            get { return _net; }
            set { _net = value; }
        }

        private DiagModemInd _ind;
        public DiagModemInd Ind
        {
            get { return _ind; }
            set { _ind = value; }
        }

        private DiagModemMode _mode;
        public DiagModemMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        private DiagModemHungState _hung;
        public DiagModemHungState Hung
        {
            get { return _hung; }
            set { _hung = value; }
        }

        private DiagModemRingTyp _ring;
        public DiagModemRingTyp Ring
        {
            get { return _ring; }
            set { _ring = value; }
        }

        private byte _csq;
        public byte Csq
        {
            get { return _csq; }
            set { _csq = value; }
        }

        private byte _posSms;
        public byte PosSms
        {
            get { return _posSms; }
            set { _posSms = value; }
        }

        private ushort _callErr;
        public ushort CallErr
        {
            get { return _callErr; }
            set { _callErr = value; }
        }

        private string _phoneIn;
        public string PhoneIn
        {
            get { return _phoneIn; }
            set { _phoneIn = value; }
        }

        private string _phoneOut;
        public string PhoneOut
        {
            get { return _phoneOut; }
            set { _phoneOut = value; }
        }

        private string _modemVersion;
        public string ModemVersion
        {
            get { return _modemVersion; }
            set { _modemVersion = value; }
        }

        private string _imsi1;
        public string Imsi1
        {
            get { return _imsi1; }
            set { _imsi1 = value; }
        }

        private string _imsi2;
        public string Imsi2
        {
            get { return _imsi2; }
            set { _imsi2 = value; }
        }

        private string _imei;
        public string Imei
        {
            get { return _imei; }
            set { _imei = value; }
        }

        private byte _registrationTyp;
        public byte RegistrationTyp
        {
            get { return _registrationTyp; }
            set { _registrationTyp = value; }
        }
                
                
        /// <summary>
        /// Strings start empty rather than null, and State starts at Unknow, so the string and
        /// localized properties have values before the first Write.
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
            Csq = (byte)0;
        }

        protected override byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        /// <summary>
        /// Fields are read in this exact order, so inserting or moving one shifts every later
        /// field. Byte-valued enums are cast without range checks. Counting the pieces: one byte
        /// for each of the first 15 fields, two for CallErr, 16 + 16 + 64 + 16 + 16 + 16 for the
        /// strings and one for RegistrationTyp. That spans 162 bytes if each string takes its full
        /// width.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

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

            // Two bytes, least significant first: bytes 0x34 0x12 give CallErr 0x1234.
            CallErr = list.GetByte16(Endianess.Little);

            PhoneIn = list.GetString(PHONE_IN_SIZE, null);
            PhoneOut = list.GetString(PHONE_OUT_SIZE, null);

            ModemVersion = list.GetString(MODEM_VER_SIZE, " ");
            Imsi1 = list.GetString(IMSI_SIZE, " ");
            Imsi2 = list.GetString(IMSI_SIZE, " ");
            Imei = list.GetString(IMSI_SIZE, " ");

            RegistrationTyp = list.GetByte8();

            bool ret = true;
            return ret;
        }
    }

    /// <summary>
    /// Binds the shared parsing to the Modem1 block type; Modem2 below does the same for Modem2.
    /// </summary>
    public class MirevelDiagBlockModem1 : MirevelDiagBlockModem
    {        
        public MirevelDiagBlockModem1()
            : base(MirevelDiagBlockTyp.Modem1)
        {
            
        }
    }

    public class MirevelDiagBlockModem2 : MirevelDiagBlockModem
    {
        public MirevelDiagBlockModem2()
            : base(MirevelDiagBlockTyp.Modem2)
        {

        }
    }
}
