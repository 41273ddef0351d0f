/*
 * Encodes a GPS record as 21 bytes, little-endian throughout: the type byte, a 32-bit packed
 * timestamp, one Info byte, a 5-byte latitude, a 5-byte longitude, a 16-bit speed, a 16-bit course
 * and the satellite count. GetBuffer and SetBuffer walk these fields in the same order. SetBuffer
 * fills the existing TimeStamp, Info, Lat and Lon objects rather than creating new ones.
 */
using System;

namespace SolteRex
{
    class MsrvRecordGps : MsrvRecord
    {
        TimePacked _timeStamp;
        MsrvRecordGpsTrackInfo _info;
        MsrvRecordGpsTrackPos _lat;
        MsrvRecordGpsTrackPos _lon;
        ushort _speed;
        ushort _course;
        byte _sat;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public MsrvRecordGpsTrackInfo Info
        {
            get { return _info; }
            set { _info = value; }
        }

        public MsrvRecordGpsTrackPos Lat
        {
            get { return _lat; }
            set { _lat = value; }
        }

        public MsrvRecordGpsTrackPos Lon
        {
            get { return _lon; }
            set { _lon = value; }
        }

        public UInt16 Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public UInt16 Course
        {
            get { return _course; }
            set { _course = value; }
        }

        public Byte Sat
        {
            get { return _sat; }
            set { _sat = value; }
        }

        public MsrvRecordGps() : base(MsrvRecordTyp.Gps)
        {
            _timeStamp = new TimePacked(0);
            _info = new MsrvRecordGpsTrackInfo();
            _lat = new MsrvRecordGpsTrackPos();
            _lon = new MsrvRecordGpsTrackPos();
        }

        protected override byte[] GetBuffer()
        {
            ByteList bl = new ByteList();

            bl.AddByte8((byte)Typ);
            bl.AddByte32(TimeStamp.Data32, Endianess.Little);
            bl.AddByte8(Info.Value);
            // Lat and Lon buffers are appended as they are, while SetBuffer reads back exactly 5
            // bytes for each. A round trip therefore holds only when both are 5 bytes long.
            bl.AddBuffer(Lat.Buffer);
            bl.AddBuffer(Lon.Buffer);
            bl.AddByte16(Speed, Endianess.Little);
            bl.AddByte16(Course, Endianess.Little);
            bl.AddByte8(Sat);

            return bl.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            // Byte 0 decides Typ. This is how a GpsOnline record keeps its own type while sharing
            // this layout.
            Typ = (MsrvRecordTyp)bl.GetByte8();
            TimeStamp.Data32 = bl.GetByte32(Endianess.Little);
            Info.Value = bl.GetByte8();
            Lat.Buffer = bl.GetBuffer(5);
            Lon.Buffer = bl.GetBuffer(5);
            Speed = bl.GetByte16(Endianess.Little);
            Course = bl.GetByte16(Endianess.Little);
            Sat = bl.GetByte8();
        }
    }
}
