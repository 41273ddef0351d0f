/*
 * Holds one event as a 12-byte record: a little-endian 16-bit code, a data type byte, a length
 * byte and an 8-byte data area. The Data8 to DataDouble properties all read and write the start of
 * that same data area, so writing through one view changes what the others return. Buffer encodes
 * through GetBuffer and decodes through SetBuffer.
 */
using System;

namespace SolteRex
{
    class MsrvAtomicEvent
    {
        const int DATA_SIZE = 8;
        /// <summary>
        /// 2 code bytes, 1 type byte, 1 length byte and 8 data bytes, 12 in all. MsrvRecordEvent
        /// reads exactly this many bytes for a nested event.
        /// </summary>
        public const int TOTAL_SIZE = 2 + 1 + 1 + DATA_SIZE;

        ushort _code;
        MsrvDataTyp _typ;
        byte _len;
        byte[] _data;

        public ushort Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public MsrvDataTyp Typ
        {
            get { return _typ; }
            set { _typ = value; }
        }

        public byte Len
        {
            get { return _len; }
            set { _len = value; }
        }

        public Byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        //entity union
        public Byte Data8
        {
            // These views index the data area directly, so offset 0 is the first byte of Data.
            get { return _data[0]; }
            set { _data[0] = value; }
        }

        public UInt16 Data16
        {
            get { return Mem.GetByte16(_data, 0, Endianess.Little); }
            set { Mem.PutByte16(_data, 0, value, Endianess.Little); }
        }

        public UInt32 Data32
        {
            get { return Mem.GetByte32(_data, 0, Endianess.Little); }
            set { Mem.PutByte32(_data, 0, value, Endianess.Little); }
        }

        public UInt64 Data64
        {
            get { return Mem.GetByte64(_data, 0, Endianess.Little); }
            set { Mem.PutByte64(_data, 0, value, Endianess.Little); }
        }

        public float DataFloat
        {
            get { return Mem.GetFloat(_data, 0); }
            set { Mem.PutFloat(_data, 0, value); }
        }

        public double DataDouble
        {
            get { return Mem.GetDouble(_data, 0); }
            set { Mem.PutDouble(_data, 0, value); }
        }

        public byte[] Buffer
        {
            get { return GetBuffer(); }
            set { SetBuffer(value); }
        }

        public MsrvAtomicEvent()
        {
            // Data starts as 8 zero bytes, so the typed views and GetBuffer work on a new
            // instance.
            _data = new byte[DATA_SIZE];
        }

        byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte16(Code, Endianess.Little);
            bl.AddByte8((byte)Typ);
            bl.AddByte8(Len);
            // Data is appended whole, so the result is 12 bytes only while Data keeps its 8-byte
            // length. Len does not limit it.
            bl.AddBuffer(Data);

            return bl.Buffer;
        }

        void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Code = bl.GetByte16(Endianess.Little);
            Typ = (MsrvDataTyp)bl.GetByte8();
            Len = bl.GetByte8();
            // Always reads 8 data bytes, whatever Len says.
            Data = bl.GetBuffer(DATA_SIZE);
        }
    }
}
