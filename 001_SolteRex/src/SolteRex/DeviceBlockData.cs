/*
 * Polling-settings block that converts to and from a fixed byte layout: version byte, Flag byte,
 * Proto byte, 13 reserved bytes, two destination endpoint records, one incoming endpoint record,
 * then 16 reserved bytes. With each endpoint record at DeviceBlockEndPoint.TOTAL_SIZE (32), the
 * layout is 3 + 13 + 96 + 16 = 128 bytes. OnRead writes this sequence and OnWrite reads it back in
 * the same order, so a change to one needs the same change to the other. OnFactory resets the
 * fields to defaults, and the default protocol depends on TypDevice from the base class.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    //****************************** Настройки опроса ********************
    public class DeviceBlockData : DeviceBlockBase
    {
        /// <summary>
        /// Length of the reserved area between Proto and the first endpoint record.
        /// </summary>
        private const int RESERVED_SIZE = 13;
        /// <summary>
        /// Length of the reserved tail after the incoming endpoint record.
        /// </summary>
        private const int RESERVED_SIZE_1 = 16;
        /// <summary>
        /// Number of destination endpoints in Points, not counting PointIncom.
        /// </summary>
        private const int ENDPOINT_COUNT = 2;

        //--- bit(0) - Split (act1 + act2)
        private byte _flag;
        private MirevelProto _proto;
        private byte[] _reserved;
        private DeviceBlockEndPoint[] _points;
        private DeviceBlockEndPoint _pointIncom;
        private byte[] _reserved_1;

        public byte Flag
        {
            get
            {
                return _flag;
            }
            set
            {
                _flag = value;
            }
        }
        public MirevelProto Proto
        {
            get
            {
                return _proto;
            }
            set
            {
                _proto = value;
            }
        }
        public byte[] Reserved
        {
            get
            {
                return _reserved;
            }
            set
            {
                _reserved = value;
            }
        }
        public DeviceBlockEndPoint[] Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points = value;
            }
        }
        public DeviceBlockEndPoint PointIncom
        {
            get
            {
                return _pointIncom;
            }
            set
            {
                _pointIncom = value;
            }
        }
        public byte[] Reserved_1
        {
            get
            {
                return _reserved_1;
            }
            set
            {
                _reserved_1 = value;
            }
        }
        //-----------------------
        public DeviceBlockData()
            : base(DeviceBlockBaseTyp.Data)
        {
            // The constructor fills every endpoint slot because OnFactory and OnWrite call members
            // on Points[i] and PointIncom without null checks.
            Reserved  = new byte[RESERVED_SIZE];
            Points    = new DeviceBlockEndPoint[ENDPOINT_COUNT];
            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                Points[i] = new DeviceBlockEndPoint();
            }
            PointIncom = new DeviceBlockEndPoint();
            Reserved_1 = new byte[RESERVED_SIZE_1];
        }
        //------ DeviceBlockBase --------------
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Flag = 0;
            // The four listed Mirag A-series types default to Proto None, and every other device
            // type defaults to V110.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || 
                TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                Proto = MirevelProto.None;
            }
            else
            {
                Proto = MirevelProto.V110;
            }

            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                Points[i].Factory();
            }
            PointIncom.Factory();
            Reserved_1 = new byte[RESERVED_SIZE_1];
        }
        protected override byte[] OnRead()
        {
            ByteList b = new ByteList();

            // Version is a base-class member and is stored in one byte, so only its low 8 bits are
            // written.
            b.AddByte8((byte)Version);
            b.AddByte8(Flag);
            b.AddByte8((byte)Proto);
            // Reserved is written with its length bounded by RESERVED_SIZE, because OnWrite reads
            // exactly that many bytes before the endpoint records.
            b.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                // Each get of Buffer encodes the endpoint's current phones afresh.
                b.AddBuffer(Points[i].Buffer);
            }
            b.AddBuffer(PointIncom.Buffer);

            b.AddBufferLimited(Reserved_1, RESERVED_SIZE_1);

            byte[] buffer = b.Buffer;
            return buffer;
        }
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList b = new ByteList(buffer);

            // Fields are read in the same order OnRead writes them; reordering either side shifts
            // every later field.
            Version = b.GetByte8();
            Flag    = b.GetByte8();
            Proto   = (MirevelProto)b.GetByte8();
            Reserved = b.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < ENDPOINT_COUNT; i++)
            {
                // Each endpoint receives exactly TOTAL_SIZE bytes, and its Buffer setter decodes
                // them into the existing object.
                Points[i].Buffer = b.GetBuffer(DeviceBlockEndPoint.TOTAL_SIZE);
            }
            PointIncom.Buffer = b.GetBuffer(DeviceBlockEndPoint.TOTAL_SIZE);
            Reserved_1 = b.GetBuffer(RESERVED_SIZE_1);

            // OnWrite returns true in every case; the shown code has no path that reports a parse
            // failure.
            return true;
        }
    }
}
