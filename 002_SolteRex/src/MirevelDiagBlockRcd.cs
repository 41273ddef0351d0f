/*
 * Parses a diagnostic block of mode, task, timing, try and alarm bytes, followed by a 12-byte
 * Reserved area and 16 RazdelState bytes. Write reads every field in a fixed order and returns
 * true, and Read returns null. The two arrays created in the constructor have their sizes before
 * the first parse and are then replaced by the slices Write reads.
 */
namespace SolteRex
{
    public class MirevelDiagBlockRcd : MirevelDiagBlockBase
    {
        /// <summary>
        /// RESERVED_SIZE bytes are kept as read. RAZDEL_MODE_COUNT is the number of bytes in
        /// RazdelState.
        /// </summary>
        public const int RESERVED_SIZE = 12;
        public const int RAZDEL_MODE_COUNT = 16;

        private DiagModeRcd _mode;
        public DiagModeRcd Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        private DiagTaskRcd _task;
        public DiagTaskRcd Task
        {
            get { return _task; }
            set { _task = value; }
        }

        private byte _subtask;
        public byte Subtask
        {
            get { return _subtask; }
            set { _subtask = value; }
        }

        private DiagTaskInRcd _taskIn;
        public DiagTaskInRcd TaskIn
        {
            get { return _taskIn; }
            set { _taskIn = value; }
        }

        private byte _subtaskIn;
        public byte SubtaskIn
        {
            get { return _subtaskIn; }
            set { _subtaskIn = value; }
        }

        private byte _successIn;
        public byte SuccessIn
        {
            get { return _successIn; }
            set { _successIn = value; }
        }

        private byte _failedIn;
        public byte FailedIn
        {
            get { return _failedIn; }
            set { _failedIn = value; }
        }

        private ushort _timeTask;
        public ushort TimeTask
        {
            get { return _timeTask; }
            set { _timeTask = value; }
        }

        private ushort _timeMode;
        public ushort TimeMode
        {
            get { return _timeMode; }
            set { _timeMode = value; }
        }

        private byte _tryCount;
        public byte TryCount
        {
            get { return _tryCount; }
            set { _tryCount = value; }
        }

        private byte _tryAlarm;
        public byte TryAlarm
        {
            get { return _tryAlarm; }
            set { _tryAlarm = value; }
        }

        private byte _sabotageCount;
        public byte SabotageCount
        {
            get { return _sabotageCount; }
            set { _sabotageCount = value; }
        }

        private byte _alarmShl;
        public byte AlarmShl
        {
            get { return _alarmShl; }
            set { _alarmShl = value; }
        }

        private byte _alarmButton;
        public byte AlarmButton
        {
            get { return _alarmButton; }
            set { _alarmButton = value; }
        }

        private byte _alarmSlave;
        public byte AlarmSlave
        {
            get { return _alarmSlave; }
            set { _alarmSlave = value; }
        }

        private byte _alarmTow;
        public byte AlarmTow
        {
            get { return _alarmTow; }
            set { _alarmTow = value; }
        }

        private byte[] _reserved;
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        private byte[] _razdelState;
        public byte[] RazdelState
        {
            get { return _razdelState; }
            set { _razdelState = value; }
        }

        public MirevelDiagBlockRcd()
            : base(MirevelDiagBlockTyp.Rcd)
        {
            // Pre-sized to the lengths Write reads, so Reserved and RazdelState are not null
            // before the first Write.
            _reserved = new byte[RESERVED_SIZE];
            _razdelState = new byte[RAZDEL_MODE_COUNT];

        }
        protected override byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        /// <summary>
        /// The layout is seven single bytes, two little-endian 16-bit times, seven more bytes, then
        /// 12 reserved and 16 RazdelState bytes: 7 + 4 + 7 + 12 + 16 = 46 bytes. Moving any line
        /// shifts every later field.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // Enum fields are cast from raw bytes with no check that the value names a member.
            Mode = (DiagModeRcd)list.GetByte8();
            Task = (DiagTaskRcd)list.GetByte8();
            Subtask = list.GetByte8();
            TaskIn = (DiagTaskInRcd)list.GetByte8();
            SubtaskIn = list.GetByte8();
            SuccessIn = list.GetByte8();
            FailedIn = list.GetByte8();
            // Little-endian: bytes 0x2C 0x01 give TimeTask 300.
            TimeTask = list.GetByte16(Endianess.Little);
            TimeMode = list.GetByte16(Endianess.Little);
            TryCount = list.GetByte8();
            TryAlarm = list.GetByte8();
            SabotageCount = list.GetByte8();
            AlarmShl = list.GetByte8();
            AlarmButton = list.GetByte8();
            AlarmSlave = list.GetByte8();
            AlarmTow = list.GetByte8();
            // The GetBuffer results replace the constructor's arrays, so code holding the old
            // array references will not see new data.
            Reserved = list.GetBuffer(RESERVED_SIZE);
            RazdelState = list.GetBuffer(RAZDEL_MODE_COUNT);

            bool ret = true;
            return ret;
        }
    }
} 
