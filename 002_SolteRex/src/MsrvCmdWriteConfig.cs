/*
 * Writes a configuration block to a device with the block's own write command, serialized through
 * ToBuffer. In partial mode (PartialBlock 0 or more), the block is serialized once at part 0 into
 * DataPartial, and each later call sends the next slice of it. The caller must step PartialBlock
 * from 0 upward, one command per part. Otherwise the whole block follows an optional sub-code
 * prefix.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdWriteConfig : MsrvCommand
    {
        DeviceBlockBase _blockBase;
        public DeviceBlockBase BlockBase { get { return _blockBase; } }

        public MsrvCmdWriteConfig(int addr, DeviceBlockBase blockBase)
            : base(addr, blockBase.CmdWrite)
        {
            _blockBase = blockBase;
        }

        protected override byte[] OnFillSend()
        {
            byte partialSubCode = 0;
            if (_blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_MI2 ||
                _blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_DNS2 ||
                _blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_ETH2 ||
                _blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_DVN2 ||
                _blockBase.CmdWrite == MsrvCommandCode.MSRV_WRITE_RELE2
                )
                partialSubCode = 1;
            else if (_blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_DVN3)
                partialSubCode = 2;
            else if (_blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_DVN4)
                partialSubCode = 3;
            else if (_blockBase.CmdWrite == MsrvCommandCode.MSRV_CMD_WRITE_DVN_ZE)
                partialSubCode = 4;

            ByteList buffer = new ByteList();
            int start, size;
            if (BlockBase.PartialBlock >= 0)
            {
                if (BlockBase.PartialBlock == 0)
                {
                    // Only part 0 serializes, and later parts reuse DataPartial, so changes to the
                    // block after part 0 are not sent in that sequence.
                    DataPartial = BlockBase.ToBuffer();
                }
                start = BlockBase.PartialBlock * BlockBase.GetPartialSize();
                // For example, 600 bytes with a part size of 256 give part 0 at start 0 with size
                // 256 and part 2 at 512 with size 88. Part 3 gets a size of -168, which returns a
                // null body.
                size = DataPartial.Length - start;
                if (size <= 0)
                {
                    return null;
                }

                if (size > BlockBase.GetPartialSize())
                {
                    size = BlockBase.GetPartialSize();
                }
                buffer.AddByte8(0xAB);
                buffer.AddByte8(0xCD);
                buffer.AddByte8(0xEF);
                // The simple form sends a 1, the 16-bit start and size, then the slice. The other
                // branch sends a 2 and puts the sub-code before the slice.
                if (partialSubCode == 0)
                {
                    buffer.AddByte8(1);
                    buffer.AddByte16((UInt16)start, Endianess.Little);
                    buffer.AddByte16((UInt16)size, Endianess.Little);
                    buffer.AddBufferLimited(Mem.Clone(DataPartial, start, size), size);
                }
                else
                {
                    buffer.AddByte8(2);
                    buffer.AddByte16((UInt16)start, Endianess.Little);
                    buffer.AddByte16((UInt16)size, Endianess.Little);
                    buffer.AddByte8(partialSubCode);
                    buffer.AddBufferLimited(Mem.Clone(DataPartial, start, size), size);
                }

                return buffer.Buffer;
            }

            if (partialSubCode > 0)
            {
                buffer.AddByte8(0xAB);
                buffer.AddByte8(0xCD);
                buffer.AddByte8(0xEF);
                buffer.AddByte8(3);
                buffer.AddByte8((byte)partialSubCode);
            }

            byte[] block = BlockBase.ToBuffer();
            buffer.AddBufferLimited(block, block.Length);
            return buffer.Buffer;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            // The reply is kept only as Data; nothing is parsed back into the block.
            Data = data;
        }
    }
}
