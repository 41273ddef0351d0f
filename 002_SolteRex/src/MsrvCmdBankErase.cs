/*
 * Builds the request that erases one record bank: the body is a single byte holding the bank type,
 * and nothing is read back from the answer.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdBankErase : MsrvCommand
    {
        MsrvBankTyp _bankTyp;
        public MsrvBankTyp BankTyp { get { return _bankTyp; } set { _bankTyp = value; } }

        public MsrvCmdBankErase(int addr, MsrvBankTyp BankTyp) : base(addr, MsrvCommandCode.MSRV_BANK_RECORD_ERASE)
        {
            _bankTyp = BankTyp;
        }
        protected override byte[] OnFillSend()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8((byte)BankTyp);
            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
