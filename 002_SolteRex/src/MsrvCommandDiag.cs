/*
 * Runs a diagnostic exchange described by a MirevelDiagBlockBase: it sends the block's ToBuffer
 * bytes and feeds the reply back through FromBuffer. With DiagPartialBlock of 0 or more, a part
 * request header is appended after the block's own bytes. The answers are joined in DataPartial
 * until the last part, and then FromBuffer gets the whole.
 */
using System;
using System.Linq;

namespace SolteRex
{
    public class MsrvCommandDiag : MsrvCommand
    {
        MirevelDiagBlockBase _diagBase;
        public MirevelDiagBlockBase DiagBase { get { return _diagBase; } }

        public MsrvCommandDiag(int addr, MirevelDiagBlockBase diagBase)
            : base(addr, MsrvCommandCode.MSRV_CMD_DIAG)
        {
            _diagBase = diagBase;
        }

        protected override byte[] OnFillSend()
        {
            if (DiagBase.DiagPartialBlock >= 0)
            {
                ByteList buffer = new ByteList();

                buffer.AddBuffer(DiagBase.ToBuffer());
                buffer.AddByte8(0xAB);
                buffer.AddByte8(0xCD);
                buffer.AddByte8(0xEF);
                buffer.AddByte8(1);
                // The offset is the part number times the part size, cut to 16 bits.
                buffer.AddByte16((UInt16)(DiagBase.DiagPartialBlock * DiagBase.DiagGetPartialSize()), Endianess.Little);
                buffer.AddByte16((UInt16)(DiagBase.DiagGetPartialSize()), Endianess.Little);

                return buffer.Buffer;
            }
            else
            {
                return DiagBase.ToBuffer();
            }
        }

        protected override void OnFillAnswer(byte[] data)
        {
            if (DiagBase.DiagPartialBlock >= 0)
            {
                // Answers after part 0 lose their first byte before joining, so three 10-byte
                // answers give 10 + 9 + 9 = 28 bytes.
                if (DiagBase.DiagPartialBlock == 0)
                    DataPartial = new byte[0];
                else
                    data = Mem.Clone(data, 1, (data.Length - 1));

                DataPartial = Mem.Concat(DataPartial, data);

                if (DiagBase.DiagPartialBlock + 1 >= DiagBase.DiagGetPartialParts())
                {
                    Data = DataPartial;
                    DiagBase.FromBuffer(Data);
                }
            }
            else
            {
                Data = data;
                DiagBase.FromBuffer(data);
            }
        }
    }
}
