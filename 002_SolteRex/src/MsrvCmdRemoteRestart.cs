/*
 * Sends the remote restart request to address 0 with a four-byte body of zeros, and reads nothing
 * from the answer.
 */
namespace SolteRex
{
    public class MsrvCmdRemoteRestart : MsrvCommand
    {
        private const int RESERVED_SIZE = 4;

        public MsrvCmdRemoteRestart()
            : base(0, MsrvCommandCode.MSRV_REMOTE_RESTART)
        {
        }

        protected override byte[] OnFillSend()
        {
            return new byte[RESERVED_SIZE];
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
