/*
 * Holds a configuration block with two IP addresses, a port and two ISP points, and converts it to
 * and from a little-endian byte buffer for the base class through OnRead and OnWrite. OnFactory
 * restores fixed defaults. Unlike the Mi blocks, the layout starts with Flag and carries no
 * Version byte. The ISP buffers sit between Port and the trailing Delta and CtlSuppres bytes, so
 * both methods must keep that order.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockMiMars : DeviceBlockBase
    {
        private const int ISP_COUNT = 2;

        private byte _flag;
        private ushort _time;
        private IpAddr _ip1;
        private IpAddr _ip2;
        private ushort _port;
        private MirevelIspPoint[] _isp;
        private byte _delta;
        private byte _ctlSuppres;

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

        public IpAddr Ip1
        {
            get { return _ip1; }
            set { _ip1 = value; }
        }

        public IpAddr Ip2
        {
            get { return _ip2; }
            set { _ip2 = value; }
        }

        public ushort Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public MirevelIspPoint[] Isp
        {
            get { return _isp; }
            set { _isp = value; }
        }

        public byte Delta
        {
            get { return _delta; }
            set { _delta = value; }
        }

        public byte CtlSuppres
        {
            get { return _ctlSuppres; }
            set { _ctlSuppres = value; }
        }

        /// <summary>
        /// Creates the IpAddr and ISP point objects once; OnFactory and OnWrite later set their
        /// contents in place rather than replacing them.
        /// </summary>
        public DeviceBlockMiMars() : base(DeviceBlockBaseTyp.MiMars)
        {
            Ip1 = new IpAddr();
            Ip2 = new IpAddr();

            Isp = new MirevelIspPoint[ISP_COUNT];
            for (int i = 0; i < ISP_COUNT; i++)
            {
                Isp[i] = new MirevelIspPoint();
            }
        }

        /// <summary>
        /// Every setting gets a fixed default (Time 30, the rest zero or factory ISP values), so
        /// unlike the Mi blocks nothing here depends on the device type.
        /// </summary>
        protected override void OnFactory()
        {
            Flag = 0;
            Time = 30;
            Ip1.Value = 0;
            Ip2.Value = 0;
            Port = 0;
            for (int i = 0; i < ISP_COUNT; i++)
            {
                Isp[i].Factory();
            }
            Delta = 0;
            CtlSuppres = 0;
        }

        /// <summary>
        /// Layout: Flag, Time (2), Ip1 (4), Ip2 (4) and Port (2) make 13 bytes. Two ISP buffers
        /// follow, then Delta and CtlSuppres as the last two bytes.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(Flag);
            bl.AddByte16(Time, Endianess.Little);
            bl.AddByte32(Ip1.Value, Endianess.Little);
            bl.AddByte32(Ip2.Value, Endianess.Little);
            bl.AddByte16(Port, Endianess.Little);
            for (int i = 0; i < ISP_COUNT; i++)
            {
                bl.AddBuffer(Isp[i].Buffer);
            }
            bl.AddByte8(Delta);
            bl.AddByte8(CtlSuppres);

            return bl.Buffer;
        }

        /// <summary>
        /// Mirrors OnRead field by field. Each ISP slot takes MirevelIspPoint.TOTAL_SIZE bytes, so
        /// Delta and CtlSuppres are read only after both slots.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Flag = bl.GetByte8();
            Time = bl.GetByte16(Endianess.Little);
            Ip1.Value = bl.GetByte32(Endianess.Little);
            Ip2.Value = bl.GetByte32(Endianess.Little);
            Port = bl.GetByte16(Endianess.Little);
            for (int i = 0; i < ISP_COUNT; i++)
            {
                Isp[i].Buffer = bl.GetBuffer(MirevelIspPoint.TOTAL_SIZE);
            }
            Delta = bl.GetByte8();
            CtlSuppres = bl.GetByte8();
            
            return true;
        }
    }
}
