/*
 * Decodes one diagnostic block of mode, task, timer and alarm fields from a byte buffer into
 * properties. Write reads the fields in a fixed order: seven single bytes, two 16-bit
 * little-endian timers, seven more single bytes, then RESERVED_SIZE bytes for Reserved and
 * RAZDEL_MODE_COUNT bytes for RazdelState. The constructor sizes both arrays so they have the
 * declared lengths before any buffer is decoded. Read returns null, so the block is not encoded
 * back into bytes here.
 */
namespace SolteRex
{
    public class MirevelDiagBlockRcd : MirevelDiagBlockBase
    {
        /// <summary>
        /// Length of the Reserved run in the buffer; Write reads exactly this many bytes after
        /// AlarmTow, so the RazdelState bytes start right after it.
        /// </summary>
        public const int RESERVED_SIZE = 12;

        /// <summary>
        /// Number of RazdelState bytes; they are the last bytes Write reads.
        /// </summary>
        public const int RAZDEL_MODE_COUNT = 16;

        private DiagModeRcd _mode;
        private DiagTaskRcd _task;
        private byte _subtask;
        private DiagTaskInRcd _taskIn;
        private byte _subtaskIn;
        private byte _successIn;
        private byte _failedIn;

        /// <summary>
        /// Both timers are 16-bit and decoded little-endian, so the bytes 0x2C 0x01 give 300.
        /// </summary>
        private ushort _timeTask;
        private ushort _timeMode;

        private byte _tryCount;
        private byte _tryAlarm;
        private byte _sabotageCount;
        
        private byte _alarmShl;

        private byte _alarmButton;

        private byte _alarmSlave;

        private byte _alarmTow;

        private byte[] _reserved;
        private byte[] _razdelState;

        public DiagModeRcd Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
            }
        }

        public DiagTaskRcd Task
        {
            get { return _task; }
            set
            {
                _task = value;
            }
        }

        public byte Subtask
        {
            get { return _subtask; }
            set
            {
                _subtask = value;
            }
        }

        public DiagTaskInRcd TaskIn
        {
            get { return _taskIn; }
            set
            {
                _taskIn = value;
            }
        }

        public byte SubtaskIn
        {
            get { return _subtaskIn; }
            set
            {
                _subtaskIn = value;
            }
        }

        public byte SuccessIn
        {
            get { return _successIn; }
            set
            {
                _successIn = value;
            }
        }

        public byte FailedIn
        {
            get { return _failedIn; }
            set
            {
                _failedIn = value;
            }
        }

        public ushort TimeTask
        {
            get { return _timeTask; }
            set
            {
                _timeTask = value;
            }
        }

        public ushort TimeMode
        {
            get { return _timeMode; }
            set
            {
                _timeMode = value;
            }
        }

        public byte TryCount
        {
            get { return _tryCount; }
            set
            {
                _tryCount = value;
            }
        }

        public byte TryAlarm
        {
            get { return _tryAlarm; }
            set
            {
                _tryAlarm = value;
            }
        }

        public byte SabotageCount
        {
            get { return _sabotageCount; }
            set
            {
                _sabotageCount = value;
            }
        }

        public byte AlarmShl
        {
            get { return _alarmShl; }
            set
            {
                _alarmShl = value;
            }
        }

        public byte AlarmButton
        {
            get { return _alarmButton; }
            set
            {
                _alarmButton = value;
            }
        }

        public byte AlarmSlave
        {
            get { return _alarmSlave; }
            set
            {
                _alarmSlave = value;
            }
        }

        public byte AlarmTow
        {
            get { return _alarmTow; }
            set
            {
                _alarmTow = value;
            }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }

        public byte[] RazdelState
        {
            get { return _razdelState; }
            set
            {
                _razdelState = value;
            }
        }

        /// <summary>
        /// Allocates zero-filled arrays of the declared sizes, so Reserved and RazdelState are not
        /// null before the first Write.
        /// </summary>
        public MirevelDiagBlockRcd()
            : base(MirevelDiagBlockTyp.Rcd)
        {
            _reserved = new byte[RESERVED_SIZE];
            _razdelState = new byte[RAZDEL_MODE_COUNT];
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            // Fields are taken in sequence from one ByteList, so each line depends on every
            // earlier one; the whole block is 7 + 2 × 2 + 7 + 12 + 16 = 46 bytes.
            var byteList = new ByteList(buffer);

            // Mode, Task and TaskIn are cast straight from a byte, and a value with no named
            // member in its enum is kept as that number.
            Mode = (DiagModeRcd) byteList.GetByte8();
            Task = (DiagTaskRcd) byteList.GetByte8();
            Subtask = byteList.GetByte8();
            TaskIn = (DiagTaskInRcd) byteList.GetByte8();
            SubtaskIn = byteList.GetByte8();
            SuccessIn = byteList.GetByte8();
            FailedIn = byteList.GetByte8();

            // The timers start at offset 7: TimeTask takes bytes 7 and 8, and TimeMode takes bytes
            // 9 and 10.
            TimeTask = byteList.GetByte16(Endianess.Little);
            TimeMode = byteList.GetByte16(Endianess.Little);

            // TryCount sits at offset 11, after the timers, and the seven single bytes that start
            // here end at offset 17.
            TryCount = byteList.GetByte8();
            TryAlarm = byteList.GetByte8();

            SabotageCount = byteList.GetByte8();
            AlarmShl = byteList.GetByte8();
            AlarmButton = byteList.GetByte8();
            AlarmSlave = byteList.GetByte8();
            AlarmTow = byteList.GetByte8();

            // Reserved covers offsets 18 to 29, and RazdelState covers offsets 30 to 45.
            Reserved = byteList.GetBuffer(RESERVED_SIZE);
            RazdelState = byteList.GetBuffer(RAZDEL_MODE_COUNT);

            return true;
        }
    }
}
