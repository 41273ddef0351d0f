/*
 * Runs one of several bank operations, chosen by MsrvBankOper, against the device at address 0.
 * OnFillSend writes the bank and operation bytes, and adds the record id for operations that
 * target a record. OnFillAnswer reads the bank and operation echoed by the device and picks the
 * fields to fill from that echoed operation, not from the one sent. So an answer overwrites
 * BankTyp and BankOper, and the fields it fills (ids, a record size or Data) depend on the echoed
 * case.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdBankWork : MsrvCommand
    {
        MsrvBankTyp _bankTyp;
        public MsrvBankTyp BankTyp { get { return _bankTyp; } set { _bankTyp = value; } }

        MsrvBankOper _bankOper;
        public MsrvBankOper BankOper { get { return _bankOper; } set { _bankOper = value; } }

        UInt32 _recordId;
        public UInt32 RecordId { get { return _recordId; } set { _recordId = value; } }

        UInt16 _recordSize;
        public UInt16 RecordSize { get { return _recordSize; } set { _recordSize = value; } }

        UInt32 _idFirst;
        public UInt32 IdFirst { get { return _idFirst; } set { _idFirst = value; } }       
        
        UInt32 _idLast;
        public UInt32 IdLast { get { return _idLast; } set { _idLast = value; } }

        UInt32 _idDeliv;
        public UInt32 IdDeliv { get { return _idDeliv; } set { _idDeliv = value; } }

        UInt32 _idRecordFrom;
        public UInt32 IdRecordFrom { get { return _idRecordFrom; } set { _idRecordFrom = value; } }

        UInt32 _idRecordTo;
        public UInt32 IdRecordTo { get { return _idRecordTo; } set { _idRecordTo = value; } }

        /// <summary>
        /// The bus address is fixed at 0. On the send side, recordId matters only for GetRecord,
        /// SetDeliv and GetRecordFrom.
        /// </summary>
        public MsrvCmdBankWork(MsrvBankTyp bank, MsrvBankOper oper, UInt32 recordId) : base(0, MsrvCommandCode.MSRV_BANK_WORK)
        {
            _bankTyp = bank;
            _bankOper = oper;
            _recordId = recordId;
        }
        protected override byte[] OnFillSend()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8((byte)BankTyp);
            buffer.AddByte8((byte)BankOper);

            // Operations with no case here, such as GetAll, send only the two leading bytes. For
            // example, GetFirst yields a two-byte body and GetRecord a six-byte one.
            switch (BankOper)
            {
                case MsrvBankOper.GetRecord:
                    buffer.AddByte32(RecordId, Endianess.Little);
                    break;
                case MsrvBankOper.SetDeliv:
                    buffer.AddByte32(RecordId, Endianess.Little);
                    break;
                case MsrvBankOper.GetRecordFrom:
                    buffer.AddByte32(RecordId, Endianess.Little);
                    break;
                case MsrvBankOper.GetFirst:
                    break;

                case MsrvBankOper.GetLast:
                    break;

                case MsrvBankOper.GetDeliv:
                    break;
            }

            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] buffer)
        {
            ByteList data = new ByteList(buffer);
            // These two bytes replace the values that were sent, so the switch below follows the
            // device's answer.
            BankTyp = (MsrvBankTyp)data.GetByte8();
            BankOper = (MsrvBankOper)data.GetByte8();

            switch (BankOper)
            {
                case MsrvBankOper.GetFirst:
                    RecordId = data.GetByte32(Endianess.Little);
                    break;

                case MsrvBankOper.GetLast:
                    RecordId = data.GetByte32(Endianess.Little);
                    break;

                case MsrvBankOper.GetDeliv:
                    RecordId = data.GetByte32(Endianess.Little);
                    break;

                case MsrvBankOper.SetDeliv:
                    RecordId = data.GetByte32(Endianess.Little);
                    break;

                case MsrvBankOper.GetRecord:
                    RecordId = data.GetByte32(Endianess.Little);
                    // GetRecord carries its size in one byte, while GetRecordFrom below uses two;
                    // GetBuffer(0) then supplies Data.
                    RecordSize = data.GetByte8();
                    Data = data.GetBuffer(0);
                    break;

                case MsrvBankOper.GetAll:
                    // A GetAll answer has three little-endian 32-bit ids after the two echoed
                    // bytes, 14 bytes in all.
                    IdFirst = data.GetByte32(Endianess.Little);
                    IdLast = data.GetByte32(Endianess.Little);
                    IdDeliv = data.GetByte32(Endianess.Little);
                    break;

                case MsrvBankOper.GetRecordFrom:
                    IdRecordFrom = data.GetByte32(Endianess.Little);
                    IdRecordTo = data.GetByte32(Endianess.Little);
                    RecordSize = data.GetByte16(Endianess.Little);
                    Data = data.GetBuffer(0);
                    break;
            }
        }
    }
}
