/*
 * Service-mode blocks, each passing its MirevelServiceBlockTyp to the base constructor. Every Read
 * returns null, and Write receives the device's reply. The three diagnostic blocks copy that reply
 * into the diag object given to their constructor, then set Code and IsReadAtLeastOnce.
 * StartTamper keeps two values of its own, and the other start blocks accept any reply and return
 * true.
 */
namespace SolteRex
{
    /// <summary>
    /// Diagnostic block that copies a zone-loop reply into the shared MirevelDiagBlockShls.
    /// Nothing is ever sent from it, so Read returns null.
    /// </summary>
    public class MirevelServiceBlockGetShlsDiag : MirevelServiceBlockBase
    {
        private MirevelDiagBlockShls _dbILib;

        public MirevelServiceBlockGetShlsDiag(MirevelDiagBlockShls dbShls)
            : base(MirevelServiceBlockTyp.GetShlsDiag)
        {
            _dbILib = dbShls;
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// Code is set before WriteExt parses the buffer, and IsReadAtLeastOnce is set only after
        /// WriteExt returns.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            _dbILib.Code = MsrvCommandDiagCode.Shl;
            _dbILib.WriteExt(buffer);
            _dbILib.IsReadAtLeastOnce = true;
            return true;
        }
    }
    public class MirevelServiceBlockGetTamperDiag : MirevelServiceBlockBase
    {
        private MirevelDiagBlockTamper _dbILib;

        public MirevelServiceBlockGetTamperDiag(MirevelDiagBlockTamper dbILib)
            : base(MirevelServiceBlockTyp.GetTamperDiag)
        {
            _dbILib = dbILib;
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// Only the first byte is used and cast to DiagTamperState; an empty buffer throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            _dbILib.Code = MsrvCommandDiagCode.Tamper;
            _dbILib.State = (DiagTamperState)buffer[0];
            _dbILib.IsReadAtLeastOnce = true;
            return true;
        }
    }
    public class MirevelServiceBlockGetOutputsDiag : MirevelServiceBlockBase
    {
        private MirevelDiagBlockOutputs _dbILib;

        public MirevelServiceBlockGetOutputsDiag(MirevelDiagBlockOutputs dbILib)
            : base(MirevelServiceBlockTyp.GetOutputsDiag)
        {
            _dbILib = dbILib;
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// Bytes 0 to 2 become the states of outputs 0 to 2, so the buffer needs at least three
        /// bytes and Outputs at least three entries; any further bytes are ignored.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            _dbILib.Code = MsrvCommandDiagCode.Output;
            _dbILib.Outputs[0].State = buffer[0];
            _dbILib.Outputs[1].State = buffer[1];
            _dbILib.Outputs[2].State = buffer[2];
            _dbILib.IsReadAtLeastOnce = true;
            return true;
        }
    }
    public class MirevelServiceBlockStartInd : MirevelServiceBlockBase
    {
        public MirevelServiceBlockStartInd()
            : base(MirevelServiceBlockTyp.StartInd)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// The reply content is not read here, nor in the StartMode, StartRele, StartRs485 and
        /// StartOk blocks below, so any buffer, even an empty one, counts as success.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            return true;
        }
    }
    public class MirevelServiceBlockStartTamper : MirevelServiceBlockBase
    {
        /// <summary>
        /// Set only by Write from the device reply; both start at 0.
        /// </summary>
        private ushort _maxDelta;
        private ushort _delta;

        public ushort MaxDelta
        {
            get { return _maxDelta; }
            set { _maxDelta = value; }
        }
        public ushort Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }

        public MirevelServiceBlockStartTamper()
            : base(MirevelServiceBlockTyp.StartTamper)
        {
            MaxDelta = 0;
            Delta = 0;
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// Two little-endian 16-bit values with MaxDelta first: the bytes 0x10 0x00 0x05 0x00 give
        /// MaxDelta 16 and Delta 5.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            MaxDelta = list.GetByte16(Endianess.Little);
            Delta = list.GetByte16(Endianess.Little);
            return true;
        }
    }
    public class MirevelServiceBlockStartMode : MirevelServiceBlockBase
    {
        public MirevelServiceBlockStartMode()
            : base(MirevelServiceBlockTyp.StartMode)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            return true;
        }
    }
    public class MirevelServiceBlockStartRele : MirevelServiceBlockBase
    {
        public MirevelServiceBlockStartRele()
            : base(MirevelServiceBlockTyp.StartRele)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            return true;
        }
    }
    public class MirevelServiceBlockStartRs485 : MirevelServiceBlockBase
    {
        public MirevelServiceBlockStartRs485()
            : base(MirevelServiceBlockTyp.StartRs485)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            return true;
        }
    }
    public class MirevelServiceBlockStartOk : MirevelServiceBlockBase
    {
        public MirevelServiceBlockStartOk()
            : base(MirevelServiceBlockTyp.StartOk)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            return true;
        }
    }
}
