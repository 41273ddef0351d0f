/*
 * Reads a block of a chosen memory type from the device at address 0. The request and the answer
 * share a seven-byte header of type, address and size. OnFillAnswer takes that header from the
 * reply, overwriting the requested values, and keeps the rest as Data.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdReadMem : MsrvCommand
    {
        /// <summary>
        /// When the block address equals this value, the first four bytes of the answer data hold
        /// the memory size, which goes into MemSize.
        /// </summary>
        public static UInt32 ADDR_GET_MEM_INFO = 0xffffffff;

        MirevelMemType _memTyp;
        public MirevelMemType MemTyp { get { return _memTyp; } set { _memTyp = value; } }
               
        UInt32 _blockAddr;
        public UInt32 BlockAddr { get { return _blockAddr; } }

        UInt16 _blockSize;
        public UInt16 BlockSize { get { return _blockSize; } }

        UInt32 _memSize;
        public UInt32 MemSize { get { return _memSize; } }

        public MsrvCmdReadMem(MirevelMemType memTyp, UInt32 addr, UInt16 size)
            : base(0, MsrvCommandCode.MSRV_READ_MEM)
        {
            _memTyp = memTyp;
            _memSize = 0;
            _blockAddr = addr;
            _blockSize = size;
        }

        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[7];
            Mem.PutByte8(data, 0, (byte)_memTyp);
            Mem.PutByte32(data, 1, _blockAddr, Endianess.Little);
            Mem.PutByte16(data, 5, _blockSize, Endianess.Little);
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
            _memTyp = (MirevelMemType)Mem.GetByte8(data, 0);
            _blockAddr = Mem.GetByte32(data, 1, Endianess.Little);
            _blockSize = Mem.GetByte16(data, 5, Endianess.Little);
            // Drops the seven header bytes; for example, a 9-byte answer leaves 2 bytes for Data.
            data = Mem.Clone(data, 7, (data.Length - 7));
            if (BlockAddr == ADDR_GET_MEM_INFO)
            {
                _memSize = Mem.GetByte32(data, 0, Endianess.Little);
            }
            Data = data;
        }
    }    
}
