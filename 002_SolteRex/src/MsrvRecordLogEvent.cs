/*
 * Encodes a logged event as the type byte, a 32-bit packed timestamp, a 16-bit code, a data type
 * byte, a length byte and Len data bytes, all little-endian. GetBuffer and SetBuffer mirror each
 * other.
 */
using System;

namespace SolteRex
{
    class MsrvRecordLogEvent : MsrvRecord
    {
        TimePacked _timeStamp;
        UInt16 _code;
        MsrvDataTyp _typData;
        byte _len;
        byte[] _data;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public ushort Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public MsrvDataTyp TypData
        {
            get { return _typData; }
            set { _typData = value; }
        }

        public byte Len
        {
            get { return _len; }
            set { _len = value; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public MsrvRecordLogEvent() : base(MsrvRecordTyp.LogEvent)
        {
            _timeStamp = new TimePacked(0);
            // Data is empty by default, which matches the default Len of zero.
            _data = new byte[0];
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            bl.AddByte16(Code, Endianess.Little);
            bl.AddByte8((byte)TypData);
            // Len is written as set rather than taken from Data.Length. Because SetBuffer sizes
            // Data by Len, the two must agree for a round trip, for example Len 3 with a 3-byte
            // Data.
            bl.AddByte8(Len);
            bl.AddBuffer(Data);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Typ = (MsrvRecordTyp)bl.GetByte8();
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            Code = bl.GetByte16(Endianess.Little);
            TypData = (MsrvDataTyp)bl.GetByte8();
            Len = bl.GetByte8();
            Data = bl.GetBuffer(Len);
        }
    }
}
