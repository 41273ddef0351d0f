/*
 * Sends MSRV_RELE_ACTIVATION to address 0 with one body byte, the global index cast to byte, so
 * only its low eight bits go out; the answer is not read.
 */
namespace SolteRex
{
    public class MsrvCmdReleSet : MsrvCommand
    {
        int _globalIndex;

        public MsrvCmdReleSet(int globalIndex) : base(0, MsrvCommandCode.MSRV_RELE_ACTIVATION)
        {
            _globalIndex = globalIndex;
        }

        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[1];
            Mem.PutByte8(data, 0, (byte)_globalIndex);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
