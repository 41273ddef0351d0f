/*
 * Sends MSRV_UNENCRYPTED_FACTORY to address 0 with a null body from OnFillSend, and ignores the
 * answer.
 */
namespace SolteRex
{
    public class MsrvCmdUnencryptedFactory : MsrvCommand
    {
        public MsrvCmdUnencryptedFactory()
            : base(0, MsrvCommandCode.MSRV_UNENCRYPTED_FACTORY)
        {
        }

        protected override byte[] OnFillSend()
        {
            return null;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
