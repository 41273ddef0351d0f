/*
 * Parses the loop diagnostics block into header fields and up to 16 per-loop records, each decoded
 * by MirevelDiagBlockShl from its own slice of the buffer. WriteExt is the public way to feed in a
 * received buffer.
 */
namespace SolteRex
{
    /// <summary>
    /// Loop diagnostics block: a 10-byte header (Count 1, U 4, PowerMode 1, PowerTask 1, PowerTime
    /// 2, Pause 1), then Count entries of MirevelDiagBlockShl.TOTAL_SIZE bytes. With Count 3 that
    /// is 10 + 45 = 55 bytes.
    /// </summary>
    public class MirevelDiagBlockShls : MirevelDiagBlockBase
    {
        private byte _count;
        public byte Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private float _u;
        public float U
        {
            get { return _u; }
            set { _u = value; }
        }

        private DiagShlPowerMode _powerMode;
        public DiagShlPowerMode PowerMode
        {
            get { return _powerMode; }
            set { _powerMode = value; }
        }

        private DiagShlPowerTask _powerTask;
        public DiagShlPowerTask PowerTask
        {
            get { return _powerTask; }
            set { _powerTask = value; }
        }

        private ushort _powerTime;
        public ushort PowerTime
        {
            get { return _powerTime; }
            set { _powerTime = value; }
        }

        private byte _pause;
        public byte Pause
        {
            get { return _pause; }
            set { _pause = value; }
        }

        private MirevelDiagBlockShl[] _shls;
        public MirevelDiagBlockShl[] Shls
        {
            get { return _shls; }
            set { _shls = value; }
        }

        public MirevelDiagBlockShls()
            : base(MirevelDiagBlockTyp.Shls)
        {
            // Sixteen entries are allocated up front and reused by every Write, and Count decides
            // how many of them are filled.
            Shls = new MirevelDiagBlockShl[16];

            for (int N = 0; N < 16; N++)
            {
                Shls[N] = new MirevelDiagBlockShl();
            }
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList buf = new ByteList(buffer);

            Count = buf.GetByte8();

            U = buf.GetFloat();

            PowerMode = (DiagShlPowerMode)buf.GetByte8();

            PowerTask = (DiagShlPowerTask)buf.GetByte8();

            PowerTime = buf.GetByte16(Endianess.Little);

            Pause = buf.GetByte8();

            // Count must not exceed 16, the array length, or the indexing throws. Entries at index
            // Count and above are left untouched and keep values from an earlier buffer, so only
            // the first Count entries are current.
            for (int N = 0; N < Count; N++)
            {
                Shls[N].Buffer = buf.GetBuffer(MirevelDiagBlockShl.TOTAL_SIZE);
            }

            return true;
        }

        /// <summary>
        /// A public entry point for the protected Write, so that callers outside the diag block
        /// classes can parse a buffer. It returns Write's result, which is true once parsing
        /// finishes.
        /// </summary>
        public bool WriteExt(byte[] buffer)
        {
            return Write(buffer);
        }
    }
}
