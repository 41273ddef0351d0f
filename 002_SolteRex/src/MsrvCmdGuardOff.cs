/*
 * Sends the guard-off request to address 0. The one-byte body is _razdel cast to byte, so only its
 * low eight bits go out, and the answer is ignored.
 */
namespace SolteRex
{
    public class MsrvCmdGuardOff : MsrvCommand
    {
        int _razdel;

        public MsrvCmdGuardOff(int razdel)
            : base(0, MsrvCommandCode.MSRV_GUARD_OFF)
        {
            _razdel = razdel;
        }

        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[1];
            Mem.PutByte8(data, 0, (byte)_razdel);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
