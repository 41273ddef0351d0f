/*
 * Reads a slice of raw record data from one bank. The request names the start address and the byte
 * count. The answer echoes both back before the payload, so AddrRecord and Size end up holding
 * what the device reported rather than what was asked.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdBankReadData : MsrvCommand
    {
        MsrvBankTyp _bankTyp;
        public MsrvBankTyp BankTyp { get { return _bankTyp; } set { _bankTyp = value; } }

        UInt32 _addrRecord;
        public UInt32 AddrRecord { get { return _addrRecord; } set { _addrRecord = value; } }

        UInt16 _size;
        public UInt16 Size { get { return _size; } set { _size = value; } }

        public MsrvCmdBankReadData(int rs485Adr, MsrvBankTyp bankTyp, UInt32 addr, UInt16 size) : base(rs485Adr, MsrvCommandCode.MSRV_BANK_RECORD_READ_DATA)
        {
            _bankTyp = bankTyp;
            _addrRecord = addr;
            _size = size;
        }
        protected override byte[] OnFillSend()
        {
            ByteList buffer = new ByteList();

            // The body is seven bytes: address (4, little-endian), size (2, little-endian), bank
            // type (1). Here the bank comes last, while the read-address request puts it after
            // Deep.
            buffer.AddByte32(AddrRecord, Endianess.Little);
            buffer.AddByte16(Size, Endianess.Little);
            buffer.AddByte8((byte)BankTyp);

            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            ByteList buffer = new ByteList(data);

            AddrRecord = buffer.GetByte32(Endianess.Little);
            Size = buffer.GetByte16(Endianess.Little);
            Data = buffer.GetBuffer(0);
        }
    }
}
