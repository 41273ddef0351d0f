/*
 * Holds one configuration block as typed fields and converts it to and from a little-endian byte
 * buffer. It can also reset the block to defaults that depend on the device type. The base class
 * drives the cycle through the OnFactory, OnRead, OnWrite and OnSetTypDevice overrides. OnRead and
 * OnWrite must walk the fields in the same order, and the four IP point and two ISP point objects
 * serialize themselves through their own Buffer properties. SetSimChipDefaults is shared by the
 * factory reset and the device type change, so both leave the same preset ISP values.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockMiBase : DeviceBlockBase
    {
        /// <summary>
        /// These byte counts fix the buffer layout; changing any of them shifts every later field
        /// in both OnRead and OnWrite.
        /// </summary>
        private const int RESERVED_SIZE = 7;
        private const int IP_COUNT = 4;
        private const int ISP_COUNT = 2;

        private byte _flag;
        private ushort _time;
        private byte _ctlSuppres;
        private MirevelProto _proto;
        private byte _eventReg;
        private byte[] _reserved;
        private ushort _returnTime;
        private MirevelIpPoint[] _points;
        private MirevelIspPoint[] _isp;

        public byte Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        public ushort Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public byte CtlSuppres
        {
            get { return _ctlSuppres; }
            set { _ctlSuppres = value; }
        }

        public MirevelProto Proto
        {
            get { return _proto; }
            set { _proto = value; }
        }

        public byte EventReg
        {
            get { return _eventReg; }
            set { _eventReg = value; }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public ushort ReturnTime
        {
            get { return _returnTime; }
            set { _returnTime = value; }
        }

        public MirevelIpPoint[] Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public MirevelIspPoint[] Isp
        {
            get { return _isp; }
            set { _isp = value; }
        }

        /// <summary>
        /// Allocates every point object and the reserved array up front, so OnFactory, OnRead and
        /// OnWrite can index them without null checks.
        /// </summary>
        public DeviceBlockMiBase(DeviceBlockBaseTyp typ) : base(typ)
        {
            _points = new MirevelIpPoint[IP_COUNT];
            for (int i = 0; i < IP_COUNT; i++)
            {
                _points[i] = new MirevelIpPoint();
            }

            _isp = new MirevelIspPoint[ISP_COUNT];
            for (int i = 0; i < ISP_COUNT; i++)
            {
                _isp[i] = new MirevelIspPoint();
            }

            _reserved = new byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Every default here depends on TypDevice, so TypDevice must already be set when the base
        /// class runs this reset.
        /// </summary>
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];

            Flag = 0;

            if (TypDevice == MirevelDeviceTyp.Mirag_KTS_01
                || TypDevice == MirevelDeviceTyp.Mirag_KTS_02
                || TypDevice == MirevelDeviceTyp.STEMAX_BX110
                || TypDevice == MirevelDeviceTyp.Mirag_DT_01
                || TypDevice == MirevelDeviceTyp.Mirag_DT_02
                || TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {
                // The six listed device types get 60 * 60 = 3600; every other type gets 25.
                Time = 60 * 60;
            }
            else
            {
                Time = 25;
            }

            CtlSuppres = 0;

            // Only the three DT types default to the Msrv protocol with ReturnTime 60; all other
            // types get None and 0.
            if (TypDevice == MirevelDeviceTyp.Mirag_DT_01
                || TypDevice == MirevelDeviceTyp.Mirag_DT_02
                || TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {
                Proto = MirevelProto.Msrv;
                ReturnTime = 60;
            }
            else
            {
                Proto = MirevelProto.None;
                ReturnTime = 0;
            }

            EventReg = 0;

            for (int i = 0; i < IP_COUNT; i++)
            {
                Points[i].Factory();
            }

            for (int i = 0; i < ISP_COUNT; i++)
            {
                Isp[i].Factory();
            }

            // This runs after the ISP points are reset, so the preset values for the matching
            // device type are not overwritten by Isp[i].Factory().
            SetSimChipDefaults();
        }

        /// <summary>
        /// Layout: Version, Flag, Time (2 bytes), CtlSuppres, Proto, EventReg, 7 reserved bytes and
        /// ReturnTime (2 bytes) form a 16-byte header. The four IP point buffers and then the two
        /// ISP point buffers follow it.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(Version);
            bl.AddByte8(Flag);
            bl.AddByte16(Time, Endianess.Little);
            bl.AddByte8(CtlSuppres);
            // Proto goes out as a single byte, so its numeric value must fit in 0 to 255.
            bl.AddByte8((byte)(int)Proto);
            bl.AddByte8(EventReg);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            bl.AddByte16(ReturnTime, Endianess.Little);

            for (int i = 0; i < IP_COUNT; i++)
            {
                bl.AddBuffer(Points[i].Buffer);
            }

            for (int i = 0; i < ISP_COUNT; i++)
            {
                bl.AddBuffer(Isp[i].Buffer);
            }

            return bl.Buffer;
        }

        /// <summary>
        /// Reads the fields in exactly the order OnRead wrote them. Each point consumes its own
        /// TOTAL_SIZE bytes, so a size change in a point type moves every later offset.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Version = bl.GetByte8();
            Flag = bl.GetByte8();
            Time = bl.GetByte16(Endianess.Little);
            CtlSuppres = bl.GetByte8();
            Proto = (SolteRex.MirevelProto)bl.GetByte8();
            EventReg = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            ReturnTime = bl.GetByte16(Endianess.Little);

            for (int i = 0; i < IP_COUNT; i++)
            {
                Points[i].Buffer = bl.GetBuffer(MirevelIpPoint.TOTAL_SIZE);
            }

            for (int i = 0; i < ISP_COUNT; i++)
            {
                Isp[i].Buffer = bl.GetBuffer(MirevelIspPoint.TOTAL_SIZE);
            }

            return true;
        }

        /// <summary>
        /// Re-applies the preset ISP values whenever the device type changes, not only on a factory
        /// reset.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            SetSimChipDefaults();
        }

        private void SetSimChipDefaults()
        {
            // Only DT_03 has presets: the first ISP slot gets a fixed provider name and APN with
            // an empty login and password. For other types the ISP slots are left as they are.
            if (TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {
                Isp[0].Provider = "M2M Express";
                Isp[0].Login = "";
                Isp[0].Pass = "";
                Isp[0].Apn = "internet.emt.ee";
            }
        }
    }
}
