/*
 * Encodes a text log record as the type byte, a 32-bit packed timestamp, a length byte and the
 * text. SetBuffer reads exactly Len bytes of text back.
 */
using System;
using System.Text;

namespace SolteRex
{
    class MsrvRecordLog : MsrvRecord
    {
        TimePacked _timeStamp;
        byte _len;
        string _value;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public byte Len
        {
            get { return _len; }
            set { _len = value; }
        }

        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public MsrvRecordLog() : base(MsrvRecordTyp.Log)
        {
            _timeStamp = new TimePacked(0);
            _value = "";
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            // Len is written as set, not taken from Value. It must equal the encoded text length
            // for SetBuffer to read back the same string.
            bl.AddByte8(Len);
            bl.AddString(Value, 0);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Typ = (MsrvRecordTyp)bl.GetByte8();
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            Len = bl.GetByte8();
            Value = bl.GetString(Len, null);
        }
    }
}
