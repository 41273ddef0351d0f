/*
 * Sends a fixed six-byte request under MSRV_WORK_REMSH to a device address. Nothing in it depends
 * on instance state, and the answer is ignored.
 */
using System;

namespace SolteRex
{
    public class MsrvCommandRemShl : MsrvCommand
    {
        const byte LIVI_EMUL_NODE_REG = 3;

        public MsrvCommandRemShl(int addr)
            : base(addr, MsrvCommandCode.MSRV_WORK_REMSH)
        {
        }

        protected override byte[] OnFillSend()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(0x0);	// Код подтипа (не используется в этой операции)
            buffer.AddByte8(0x3);	// Команда
            buffer.AddByte8(0x5a);
            buffer.AddByte8(0x0);
            buffer.AddByte8(0xe8);
            buffer.AddByte8(0x3);

            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
