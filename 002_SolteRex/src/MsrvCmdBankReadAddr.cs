/*
 * Asks a device at a bus address where the records of one bank sit. The request body is three
 * bytes: the two-byte Deep value, little-endian, then the bank type byte. The answer fills
 * AddrRecord and Total, which stay unset until OnFillAnswer runs.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdBankReadAddr : MsrvCommand
    {
        MsrvBankTyp _bankTyp;
        public MsrvBankTyp BankTyp { get { return _bankTyp; } set { _bankTyp = value; } }

        UInt16 _deep;
        public UInt16 Deep { get { return _deep; } set { _deep = value; } }

        UInt32 _addrRecord;
        public UInt32 AddrRecord { get { return _addrRecord; } set { _addrRecord = value; } }

        UInt16 _total;
        public UInt16 Total { get { return _total; } set { _total = value; } }

        public MsrvCmdBankReadAddr(int addr, MsrvBankTyp BankTyp, UInt16 deep) : base(addr, MsrvCommandCode.MSRV_BANK_RECORD_READ_ADDR)
        {
            _bankTyp = BankTyp;
            _deep = deep;
        }
        protected override byte[] OnFillSend()
        {

            ByteList buffer = new ByteList();

            buffer.AddByte16(Deep, Endianess.Little);
            buffer.AddByte8((byte)BankTyp);

            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            ByteList buffer = new ByteList(data);

            // The answer is read in order as six bytes: a four-byte record address, then a
            // two-byte total, both little-endian.
            AddrRecord = buffer.GetByte32(Endianess.Little);
            Total = buffer.GetByte16(Endianess.Little);
        }
    }
}
