/*
 * Three record types share one pattern: the type byte and a 32-bit packed timestamp, followed by a
 * fixed payload. MsrvRecordTelemetry carries a Num byte and a float. MsrvRecordTelemetryAdc
 * carries a Num byte and a little-endian 16-bit value, 8 bytes in all. MsrvRecordContactID carries
 * 8 raw bytes, 13 bytes in all. In each class, GetBuffer and SetBuffer handle the fields in the
 * same order, and SetBuffer writes the timestamp into the existing TimePacked object.
 */
using System;

namespace SolteRex
{
    class MsrvRecordTelemetry : MsrvRecord
    {
        TimePacked _timeStamp;
        byte _num;
        float _value;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public byte Num
        {
            get { return _num; }
            set { _num = value; }
        }

        public float Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public MsrvRecordTelemetry() : base(MsrvRecordTyp.TelemetryFloat)
        {
            _timeStamp = new TimePacked(0);
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            bl.AddByte8(Num);
            // Encoded by ByteList.AddFloat and decoded by GetFloat, so both sides must use the
            // same float encoding.
            bl.AddFloat(Value);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Typ = (MsrvRecordTyp)bl.GetByte8();
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            Num = bl.GetByte8();
            Value = bl.GetFloat();
        }
    }

    class MsrvRecordTelemetryAdc : MsrvRecord
    {
        TimePacked _timeStamp;
        byte _num;
        UInt16 _value;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public byte Num
        {
            get { return _num; }
            set { _num = value; }
        }

        public UInt16 Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public MsrvRecordTelemetryAdc(): base(MsrvRecordTyp.TelemetryAdc)
        {
            _timeStamp = new TimePacked(0);
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            bl.AddByte8(Num);
            // Value is written after Num in little-endian order, so 0x1234 becomes the bytes 0x34,
            // 0x12.
            bl.AddByte16(Value, Endianess.Little);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Typ = (MsrvRecordTyp)bl.GetByte8();
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            Num = bl.GetByte8();
            Value = bl.GetByte16(Endianess.Little);
        }
    }

    class MsrvRecordContactID : MsrvRecord
    {
        const int DATA_SIZE = 8;

        TimePacked _timeStamp;
        byte[] _data;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public MsrvRecordContactID() : base (MsrvRecordTyp.ContactID)
        {
            _timeStamp = new TimePacked(0);
            // Starts as 8 zero bytes, so an unset record still encodes to the fixed 13-byte size.
            _data = new byte[DATA_SIZE];
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            // Data is appended whole while SetBuffer always reads 8 bytes, so Data must stay 8
            // bytes long for a round trip.
            bl.AddBuffer(Data);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Typ = (MsrvRecordTyp)bl.GetByte8();
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            Data = bl.GetBuffer(DATA_SIZE);
        }
    }
}
