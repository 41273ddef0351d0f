/*
 * Parses a navigation diagnostic block. It holds motion state, last and current positions as
 * five-byte NmeaPosition values, a packed timestamp, speed, course, Pdop/Hdop/Vdop floats and a
 * table of 32 NmeaSat records. The constructor creates every nested object, because Write fills
 * them in place through their Buffer and Data32 setters rather than creating new ones. Read
 * returns null.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagBlockNavigate : MirevelDiagBlockBase
    {
        private DiagNavigateState _state;
        public DiagNavigateState State
        {
            get { return _state; }
            set { _state = value; }
        }

        private DiagNavigateMotion _motion;
        public DiagNavigateMotion Motion
        {
            get { return _motion; }
            set { _motion = value; }
        }

        private byte _max;
        public byte Max
        {
            get { return _max; }
            set { _max = value; }
        }

        private byte _curr;
        public byte Curr
        {
            get { return _curr; }
            set { _curr = value; }
        }

        private NmeaPosition _lastLat;
        public NmeaPosition LastLat
        {
            get { return _lastLat; }
            set { _lastLat = value; }
        }

        private NmeaPosition _lastLon;
        public NmeaPosition LastLon
        {
            get { return _lastLon; }
            set { _lastLon = value; }
        }

        private ushort _lastAngle;
        public ushort LastAngle
        {
            get { return _lastAngle; }
            set { _lastAngle = value; }
        }

        private ushort _countRough;
        public ushort CountRough
        {
            get { return _countRough; }
            set { _countRough = value; }
        }

        private ushort _countThin;
        public ushort CountThin
        {
            get { return _countThin; }
            set { _countThin = value; }
        }

        private ushort _countStop;
        public ushort CountStop
        {
            get { return _countStop; }
            set { _countStop = value; }
        }

        private byte _detect;
        public byte Detect
        {
            get { return _detect; }
            set { _detect = value; }
        }

        private byte _valid;
        public byte Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        private byte _model;
        public byte Model
        {
            get { return _model; }
            set { _model = value; }
        }

        private TimePacked _datetime;
        public TimePacked Datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }

        private NmeaPosition _lat;
        public NmeaPosition Lat
        {
            get { return _lat; }
            set { _lat = value; }
        }

        private NmeaPosition _lon;
        public NmeaPosition Lon
        {
            get { return _lon; }
            set { _lon = value; }
        }

        private float _speed;
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        private float _course;
        public float Course
        {
            get { return _course; }
            set { _course = value; }
        }

        private float _pdop;
        public float Pdop
        {
            get { return _pdop; }
            set { _pdop = value; }
        }

        private float _hdop;
        public float Hdop
        {
            get { return _hdop; }
            set { _hdop = value; }
        }

        private float _vdop;
        public float Vdop
        {
            get { return _vdop; }
            set { _vdop = value; }
        }

        private byte _satCount;
        public byte SatCount
        {
            get { return _satCount; }
            set { _satCount = value; }
        }

        private byte[] _satModel;
        public byte[] SatModel
        {
            get { return _satModel; }
            set { _satModel = value; }
        }

        private NmeaSat[] _satView;
        public NmeaSat[] SatView
        {
            get { return _satView; }
            set { _satView = value; }
        }

        private short _heightOverTheSea;
        public short HeightOverTheSea
        {
            get { return _heightOverTheSea; }
            set { _heightOverTheSea = value; }
        }
        
        /// <summary>
        /// SatModel gets 12 bytes and SatView 32 records here, the same counts Write reads. Without
        /// this allocation, Write would fail on the first nested setter.
        /// </summary>
        public MirevelDiagBlockNavigate()
            : base(MirevelDiagBlockTyp.Navigate)
        {           
            LastLat = new NmeaPosition();
            LastLon = new NmeaPosition();
            Datetime = new TimePacked(0);
            Lat = new NmeaPosition();
            Lon = new NmeaPosition();
            SatModel = new byte[12];
            SatView = new NmeaSat[32];
            for (int i = 0; i < 32; i++)
            {
                SatView[i] = new NmeaSat();
            }
        }

        protected override byte[] Read()
        {
            byte[] buffer = null;              

            return buffer;
        }

        /// <summary>
        /// The layout is strictly sequential: 4 single bytes, two 5-byte positions, four 16-bit
        /// counters, 3 bytes, a 32-bit time, two more positions, five floats, a count byte, 12
        /// model bytes and the 2-byte height. That adds up to 74 bytes, plus 32 ×
        /// NmeaSat.TOTAL_SIZE for the satellite table.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            
            // State and Motion are cast from raw bytes with no check that the value names an enum
            // member.
            State = (DiagNavigateState)list.GetByte8();
            Motion = (DiagNavigateMotion)list.GetByte8();

            Max = list.GetByte8();
            Curr = list.GetByte8();

            LastLat.Buffer = list.GetBuffer(5);
            LastLon.Buffer = list.GetBuffer(5);

            // Each 16-bit value here is little-endian, so bytes 0x10 0x00 read as 16.
            LastAngle = list.GetByte16(Endianess.Little);
            CountRough = list.GetByte16(Endianess.Little);
            CountThin = list.GetByte16(Endianess.Little);
            CountStop = list.GetByte16(Endianess.Little);

            Detect = list.GetByte8();
            Valid = list.GetByte8();
            Model = list.GetByte8();

            // Sets the raw 32-bit value of the existing TimePacked, read least significant byte
            // first.
            Datetime.Data32 = list.GetByte32(Endianess.Little);

            Lat.Buffer = list.GetBuffer(5);
            Lon.Buffer = list.GetBuffer(5);

            Speed = list.GetFloat();
            Course = list.GetFloat();

            Pdop = list.GetFloat();
            Hdop = list.GetFloat();
            Vdop = list.GetFloat();

            SatCount = list.GetByte8();
            // Replaces the 12-byte array from the constructor with the slice just read.
            SatModel = list.GetBuffer(12);
            // All 32 slots are parsed whatever SatCount says. The payload therefore always carries
            // the full table, and slots past SatCount are overwritten with whatever those bytes
            // hold.
            for (int i = 0; i < 32; i++)
            {
                SatView[i].Buffer = list.GetBuffer(NmeaSat.TOTAL_SIZE);
            }
            // The unsigned 16-bit value is reinterpreted as signed, so 0xFFFF becomes -1 and
            // 0x8000 becomes -32768, which lets heights below zero be represented.
            HeightOverTheSea = (short)list.GetByte16(Endianess.Little);

            bool ret = true;
            return ret;
        }
    }
}
