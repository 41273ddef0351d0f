/*
 * Writes a byte array into a chosen memory type on the device at address 0 in one message. A
 * seven-byte header of type, address and size comes ahead of the data.
 */
using System;

namespace SolteRex
{
    public class MsrvCmdWriteMem: MsrvCommand
    {
        MirevelMemType _memTyp;
        public MirevelMemType MemTyp { get { return _memTyp; } set { _memTyp = value; } }

        UInt32 _blockAddr;
        public UInt32 BlockAddr { get { return _blockAddr; } }

        UInt16 _blockSize;
        public UInt16 BlockSize { get { return _blockSize; } }

        Byte[] _buffer;

        public MsrvCmdWriteMem(MirevelMemType memTyp, UInt32 addr, Byte[] buffer)
            : base(0, MsrvCommandCode.MSRV_WRITE_MEM)
        {
            _memTyp = memTyp;
            _blockAddr = addr;
            // The length is cast to 16 bits, so for a buffer over 65535 bytes the size wraps and
            // only that many bytes are copied. A null buffer throws here.
            _blockSize = (UInt16)buffer.Length;
            _buffer = buffer;
        }

        protected override byte[] OnFillSend()
        {
            byte[] data = new byte[7 + _blockSize];
            Mem.PutByte8(data, 0, (byte)_memTyp);  // Тип разделяемой памяти
            Mem.PutByte32(data, 1, _blockAddr, Endianess.Little); // Адрес буфера
            Mem.PutByte16(data, 5, _blockSize, Endianess.Little); // Размер данных в байтах
            Mem.Copy(data, 7, _buffer, 0, _blockSize); // Данные
            return data;
        }

        protected override void OnFillAnswer(byte[] data)
        {
        }
    }
}
