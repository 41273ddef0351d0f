/*
 * Reads a configuration block from a device using the read command the block itself names, and
 * hands the reply to the block's FromBuffer. A block with PartialBlock of 0 or more is read in
 * parts: each call asks for one part at offset PartialBlock times the part size. The answers are
 * appended to DataPartial until the last part arrives. This class never changes PartialBlock, so
 * the sender must step it from 0 upward, one command per part, for the pieces to join in order.
 */
using System;
using System.Linq;

namespace SolteRex
{
    public class MsrvCmdReadConfig : MsrvCommand
    {
        DeviceBlockBase _blockBase;
        public DeviceBlockBase BlockBase{ get { return _blockBase; } }

        public MsrvCmdReadConfig(int addr, DeviceBlockBase blockBase)
            : base(addr, blockBase.CmdRead)
        {
            _blockBase = blockBase;
        }

        protected override byte[] OnFillSend()
        {
            // Some read codes need an extra sub-code byte, from 1 to 4, in the request. Any other
            // code leaves it at 0 and uses the shorter form.
            byte partialSubCode = 0;
            if (_blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_MI2 ||
                _blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_DNS2 ||
                _blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_ETH2 ||
                _blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_DVN2 ||
                _blockBase.CmdRead == MsrvCommandCode.MSRV_READ_RELE2)
                partialSubCode = 1;
            else if (_blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_DVN3)
                partialSubCode = 2;
            else if (_blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_DVN4)
                partialSubCode = 3;
            else if (_blockBase.CmdRead == MsrvCommandCode.MSRV_CMD_READ_DVN_ZE)
                partialSubCode = 4;


            ByteList buffer = new ByteList();
            if (BlockBase.PartialBlock >= 0)
            {
                buffer.AddByte8(0xAB);
                buffer.AddByte8(0xCD);
                buffer.AddByte8(0xEF);
                if (partialSubCode == 0)
                {
                    buffer.AddByte8(1);
                    // For example, PartialBlock 2 with a part size of 256 asks for offset 512,
                    // length 256. The casts keep only 16 bits, so an offset past 65535 wraps.
                    buffer.AddByte16((UInt16)(BlockBase.PartialBlock * BlockBase.GetPartialSize()), Endianess.Little);
                    buffer.AddByte16((UInt16)BlockBase.GetPartialSize(), Endianess.Little);
                }
                else
                {
                    buffer.AddByte8(2);
                    buffer.AddByte16((UInt16)(BlockBase.PartialBlock * BlockBase.GetPartialSize()), Endianess.Little);
                    buffer.AddByte16((UInt16)BlockBase.GetPartialSize(), Endianess.Little);
                    buffer.AddByte8(partialSubCode);
                }
                return buffer.Buffer;
            }
            // A whole-block read still sends the same three leading bytes, a 3 and the sub-code
            // when a sub-code applies.
            if (partialSubCode > 0)
            {
                buffer.AddByte8(0xAB);
                buffer.AddByte8(0xCD);
                buffer.AddByte8(0xEF);
                buffer.AddByte8(3);
                buffer.AddByte8((byte)partialSubCode);
            }

            if (BlockBase.CmdRead == MsrvCommandCode.MSRV_READ_DEVICE)
            {
                buffer.AddByte8(1);
            }

            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            if (BlockBase.PartialBlock >= 0)
            {

                if (BlockBase.PartialBlock == 0)
                {
                    // Part 0 resets the buffer, so a fresh read drops whatever an earlier sequence
                    // left behind.
                    DataPartial = new byte[0];
                }

                DataPartial = Mem.Concat(DataPartial, data);
                // With three parts, FromBuffer runs only after the answer for PartialBlock 2.
                if (BlockBase.PartialBlock + 1 >= BlockBase.GetPartialParts())
                {
                    Data = DataPartial;
                    BlockBase.FromBuffer(Data);
                }
            }
            else
            {
                Data = data;
                BlockBase.FromBuffer(data);
            }
        }
    }
}
