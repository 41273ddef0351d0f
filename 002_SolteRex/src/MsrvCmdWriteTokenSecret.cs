/*
 * Sends a stage byte followed by exactly eight key bytes to a device address, nine bytes in all,
 * and ignores the answer.
 */
namespace SolteRex
{
    public class MsrvCmdWriteTokenSecret : MsrvCommand
    {
        byte _stage;
        byte[] _keysSecret8Bytes;
       
        public MsrvCmdWriteTokenSecret(int addr, byte stage, byte[] keysSecret8Bytes)
            : base(addr, MsrvCommandCode.MSRV_WRITE_TOKEN_SECRET)
        {
            _stage = stage;
            // A null key is replaced by eight zero bytes, so the fixed eight-byte copy always has
            // a source.
            if(keysSecret8Bytes != null)
                _keysSecret8Bytes = keysSecret8Bytes;
            else
                _keysSecret8Bytes = new byte[8];
        }

        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[9];
            Mem.PutByte8(data, 0, _stage);
            Mem.Copy(data, 1, _keysSecret8Bytes, 0, 8);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
