/*
 * Decodes a navigation diagnostic record from an incoming buffer into tracking state, followed by
 * the latest position fix and satellite data. Write reads every field in a fixed order. It fills
 * the NmeaPosition, TimePacked and NmeaSat objects the constructor creates, so those objects are
 * updated in place on each decode rather than replaced.
 */
namespace SolteRex
{
    public class MirevelDiagBlockNavigate : MirevelDiagBlockBase
    {
        private DiagNavigateState _state;
        private DiagNavigateMotion _motion;
        private byte _max;
        private byte _curr;
        private NmeaPosition _lastLat;
        private NmeaPosition _lastLon;
        private ushort _lastAngle;
        private ushort _countRough;
        private ushort _countThin;
        private ushort _countStop;
        private byte _detect;
        private byte _valid;
        private byte _model;

        private TimePacked _datetime;
        private NmeaPosition _lat;
        private NmeaPosition _lon;
        private float _speed;
        private float _course;
        private float _pdop;
        private float _hdop;
        private float _vdop;
        private byte _satCount;

        /// <summary>
        /// Fixed sizes: 12 model bytes and 32 satellite slots, matching the counts Write reads.
        /// </summary>
        private byte[] _satModel;
        private NmeaSat[] _satView;

        public DiagNavigateState State { get { return _state; } set { _state = value; } }
        public DiagNavigateMotion Motion { get { return _motion; } set { _motion = value; } }
        public byte Max { get { return _max; } set { _max = value; } }
        public byte Curr { get { return _curr; } set { _curr = value; } }
        public NmeaPosition LastLat { get { return _lastLat; } set { _lastLat = value; } }
        public NmeaPosition LastLon { get { return _lastLon; } set { _lastLon = value; } }
        public ushort LastAngle { get { return _lastAngle; } set { _lastAngle = value; } }
        public ushort CountRough { get { return _countRough; } set { _countRough = value; } }
        public ushort CountThin { get { return _countThin; } set { _countThin = value; } }
        public ushort CountStop { get { return _countStop; } set { _countStop = value; } }
        public byte Detect { get { return _detect; } set { _detect = value; } }
        public byte Valid { get { return _valid; } set { _valid = value; } }
        public byte Model { get { return _model; } set { _model = value; } }
        public TimePacked Datetime { get { return _datetime; } set { _datetime = value; } }
        public NmeaPosition Lat { get { return _lat; } set { _lat = value; } }
        public NmeaPosition Lon { get { return _lon; } set { _lon = value; } }
        public float Speed { get { return _speed; } set { _speed = value; } }
        public float Course { get { return _course; } set { _course = value; } }
        public float Pdop { get { return _pdop; } set { _pdop = value; } }
        public float Hdop { get { return _hdop; } set { _hdop = value; } }
        public float Vdop { get { return _vdop; } set { _vdop = value; } }
        public byte SatCount { get { return _satCount; } set { _satCount = value; } }
        public byte[] SatModel { get { return _satModel; } set { _satModel = value; } }
        public NmeaSat[] SatView { get { return _satView; } set { _satView = value; } }

        public MirevelDiagBlockNavigate() : base(MirevelDiagBlockTyp.Navigate)
        {
            // These objects must exist before Write, which sets their Buffer or Data32 in place
            // instead of assigning new ones; a null here would fail at the first decode.
            _lastLat = new NmeaPosition();
            _lastLon = new NmeaPosition();
            _datetime = new TimePacked(0);
            _lat = new NmeaPosition();
            _lon = new NmeaPosition();
            _satModel = new byte[12];
            // Every one of the 32 slots is created so Write can assign each one's Buffer.
            _satView = new NmeaSat[32];
            for (int i=0; i<32; i++) {
                _satView[i] = new NmeaSat();
            }
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList fifo = new ByteList(buffer);
            // The first part holds 4 single bytes, two 5-byte positions, four little-endian 16-bit
            // counters and 3 more bytes: 25 bytes before Datetime.
            State = (DiagNavigateState)fifo.GetByte8();
            Motion = (DiagNavigateMotion)fifo.GetByte8();
            Max = fifo.GetByte8();
            Curr = fifo.GetByte8();
            // Each position takes 5 bytes, decoded by NmeaPosition's Buffer setter.
            LastLat.Buffer = fifo.GetBuffer(5);
            LastLon.Buffer = fifo.GetBuffer(5);
            LastAngle = fifo.GetByte16(Endianess.Little);
            CountRough = fifo.GetByte16(Endianess.Little);
            CountThin = fifo.GetByte16(Endianess.Little);
            CountStop = fifo.GetByte16(Endianess.Little);
            Detect = fifo.GetByte8();
            Valid = fifo.GetByte8();
            Model = fifo.GetByte8();

            // Setting Data32 unpacks the 4 bytes into the existing TimePacked and resets its
            // milliseconds to 0.
            Datetime.Data32 = fifo.GetByte32(Endianess.Little);
            Lat.Buffer = fifo.GetBuffer(5);
            Lon.Buffer = fifo.GetBuffer(5);
            // Five floats follow, each read with GetFloat, then the satellite count byte.
            Speed = fifo.GetFloat();
            Course = fifo.GetFloat();
            Pdop = fifo.GetFloat();
            Hdop = fifo.GetFloat();
            Vdop = fifo.GetFloat();
            SatCount = fifo.GetByte8();
            // SatModel takes the array GetBuffer returns, replacing the one from the constructor.
            SatModel = fifo.GetBuffer(12);
            // All 32 satellite entries, 160 bytes, are read whatever SatCount holds.
            for (int i = 0; i < 32; i++) {
                SatView[i].Buffer = fifo.GetBuffer(5);
            }
            return true;
        }
    }
}
