/*
 * Models the Ethernet settings block: an adaptor of five IPv4 addresses, PPPoE credentials, a
 * protocol byte, a DHCP switch, reserved bytes and four IP points, each part able to turn itself
 * into bytes. DeviceBlockEthBase.OnRead asks each part for its Buffer in a fixed order, and
 * OnWrite slices the incoming image by each part's TOTAL_SIZE in that same order. A size constant
 * that disagrees with what a part's Read emits would shift every later field. The device type
 * picks the factory flag and timeout, and type plus firmware version decide whether DHCP is
 * offered.
 */
using System;
using System.Text;

namespace SolteRex
{
    /// <summary>
    /// Параметры сетевого адаптера
    /// </summary>
    public class MirevelEthAdaptor
    {
        /// <summary>
        /// Five little-endian 32-bit addresses, 5 × 4 = 20 bytes; DeviceBlockEthBase.OnWrite uses
        /// this value to cut the adaptor's slice.
        /// </summary>
        public const int TOTAL_SIZE = 20;

        #region Openned

        IpAddr _local;
        IpAddr _mask;
        IpAddr _gateway;
        IpAddr _dns_1;
        IpAddr _dns_2;

        public IpAddr Local
        {
            get { return _local; }
            set { _local = value; }
        }
        public IpAddr Mask
        {
            get { return _mask; }
            set { _mask = value; }
        }
        public IpAddr Gateway
        {
            get { return _gateway; }
            set { _gateway = value; }
        }
        public IpAddr Dns_1
        {
            get { return _dns_1; }
            set { _dns_1 = value; }
        }
        public IpAddr Dns_2
        {
            get { return _dns_2; }
            set { _dns_2 = value; }
        }

        #endregion

        /// <summary>
        /// Данные бинарника
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            // Getter and setter serialize on every access instead of caching; the property is
            // XML-ignored, so XML storage goes through the five address properties instead.
            get { return Read(); }
            set { Write(value); }
        }
        const string LOCAL_IP_DEFAULT   = "192.168.1.41";
        const string MASK_IP_DEFAULT    = "255.255.255.0";
        const string GATEWAY_IP_DEFAULT = "192.168.1.1";

        /// <summary>
        /// The constructor fills defaults for local address, mask and gateway, while Factory zeroes
        /// all five addresses, so a new object and a factory-reset one differ.
        /// </summary>
        public MirevelEthAdaptor()
        {
            Local = new IpAddr(LOCAL_IP_DEFAULT);
            Mask = new IpAddr(MASK_IP_DEFAULT);
            Gateway = new IpAddr(GATEWAY_IP_DEFAULT);

            Dns_1 = new IpAddr();
            Dns_2 = new IpAddr();
        }

        public void Factory()
        {
            // Factory changes the existing IpAddr objects instead of replacing them, so references
            // to them held elsewhere see the reset.
            Local.Value = 0;
            Mask.Value = 0;
            Gateway.Value = 0;
            Dns_1.Value = 0;
            Dns_2.Value = 0;
        }

        byte[] Read()
        {
            var b = new ByteList();
            // The order Local, Mask, Gateway, Dns_1, Dns_2 must match Write exactly, four bytes
            // each.
            b.AddByte32(Local.Value, Endianess.Little);
            b.AddByte32(Mask.Value, Endianess.Little);
            b.AddByte32(Gateway.Value, Endianess.Little);
            b.AddByte32(Dns_1.Value, Endianess.Little);
            b.AddByte32(Dns_2.Value, Endianess.Little);

            return b.Buffer;
        }

        void Write(byte[] buffer)
        {
            var b = new ByteList(buffer);
            Local.Value = b.GetByte32(Endianess.Little);
            Mask.Value = b.GetByte32(Endianess.Little);
            Gateway.Value = b.GetByte32(Endianess.Little);
            Dns_1.Value = b.GetByte32(Endianess.Little);
            Dns_2.Value = b.GetByte32(Endianess.Little);
        }
    }

    /// <summary>
    /// Параметры PPPoE
    /// </summary>
    public class MirevelPPPoE
    {
        const int LOGIN_SIZE    = 24;
        const int PASS_SIZE     = 16;

        /// <summary>
        /// 45 = 1 enable byte + 4 address bytes + 24 login bytes + 16 password bytes, matching the
        /// sequence in Read.
        /// </summary>
        public const int TOTAL_SIZE     = 45;

        byte _enable;
        IpAddr _ip;
        string _login;
        string _pass;

        public byte Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
        public IpAddr Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }
        public string Pass
        {
            get { return _pass; }
            set { _pass = value; }
        }
        #region Binary

        /// <summary>
        /// Данные бинарника
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Only Ip is created here; Login and Pass stay null and Enable zero until Factory or a
        /// Buffer assignment sets them.
        /// </summary>
        public MirevelPPPoE()
        {
            Ip = new IpAddr();
        }

        public void Factory()
        {
            Enable = 0;
            Ip.Value = 0;
            Login = "";
            Pass = "";
        }

        byte[] Read()
        {
            var b = new ByteList();
            b.AddByte8(Enable);
            b.AddByte32(Ip.Value, Endianess.Little);
            b.AddString(Login, LOGIN_SIZE);
            b.AddString(Pass, PASS_SIZE);

            return b.Buffer;
        }

        void Write(byte[] buffer)
        {
            var b = new ByteList(buffer);

            Enable = b.GetByte8();
            Ip.Value = b.GetByte32(Endianess.Little);
            Login = b.GetString(LOGIN_SIZE);
            Pass = b.GetString(PASS_SIZE);
        }

        #endregion
    }

    /// <summary>
    /// Параметры Ethernet
    /// </summary>
    public class DeviceBlockEthBase : DeviceBlockBase
    {
        /// <summary>
        /// Eleven reserved bytes and four IP point entries follow the DHCP byte in the binary
        /// layout.
        /// </summary>
        const int RESERVED_SIZE = 11;
        const int POINT_COUNT = 4;
        /// <summary>
        /// Factory timeout for every device type except Mirag_GET_01, which gets 3 instead.
        /// </summary>
        const int TIME_DEFAULT = 25;

        byte _flag;
        MirevelEthAdaptor _adaptor;
        ushort _time;
        MirevelProto _proto;
        MirevelPPPoE _pppoe;
        byte _dhcpEnable;
        byte[] _reserved;
        MirevelIpPoint[] _points;

        public byte Flag
        {
            get { return _flag; }
            set
            {
                _flag = value;
            }
        }
        public MirevelEthAdaptor Adaptor
        {
            get { return _adaptor; }
            set { _adaptor = value; }
        }
        public ushort Time
        {
            get { return _time; }
            set { _time = value; }
        }
        public MirevelProto Proto
        {
            get { return _proto; }
            set { _proto = value; }
        }
        public MirevelPPPoE PPPoE
        {
            get { return _pppoe; }
            set { _pppoe = value; }
        }
        public byte DhcpEnable
        {
            get { return _dhcpEnable; }
            set { _dhcpEnable = value; }
        }
        public byte[] Reserved
        {
            get { return _reserved; }
            set
            {
                _reserved = value;
            }
        }
        public MirevelIpPoint[] Points
        {
            get { return _points; }
            set
            {
                _points = value;
            }
        }
        /// <summary>
        /// Not part of the binary image; OnSetVerDevice derives it from device type and firmware
        /// version.
        /// </summary>
        public bool IsDhcpSupported { get; set; }

        public DeviceBlockEthBase(DeviceBlockBaseTyp typ) : base(typ)
        {
            // The subobjects are created once and later reset in place by OnFactory and filled in
            // place by OnWrite, so Points keeps exactly POINT_COUNT entries.
            Adaptor = new MirevelEthAdaptor();
            PPPoE = new MirevelPPPoE();

            Reserved = new byte[RESERVED_SIZE];

            Points = new MirevelIpPoint[POINT_COUNT];
            for (int i = 0; i < POINT_COUNT; i++)
            {
                Points[i] = new MirevelIpPoint();
            }

            IsDhcpSupported = false;
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];

            // Mirag_GET_01 gets Flag 1 and Time 3; every other type gets Flag 0 and Time 25.
            if (TypDevice == MirevelDeviceTyp.Mirag_GET_01)
            {
                Flag = 1;
            }
            else
            {
                Flag = 0;
            }

            Adaptor.Factory();

            if (TypDevice == MirevelDeviceTyp.Mirag_GET_01)
            {
                this.Time = 3;
            }
            else
            {
                this.Time = TIME_DEFAULT;
            }

            Proto = MirevelProto.None;

            PPPoE.Factory();

            DhcpEnable = 0;

            for (int i = 0; i < POINT_COUNT; i++)
            {
                Points[i].Factory();
            }
        }

        protected override byte[] OnRead()
        {
            var b = new ByteList();
            b.AddByte8(Version);

            // Flag is forced to 1 for Mirag_GET_01 on every serialization, overriding any value
            // set or read earlier, and the forced value stays on the object afterwards.
            if (TypDevice == MirevelDeviceTyp.Mirag_GET_01)
            {
                Flag = 1;
            }

            b.AddByte8(Flag);
            // Layout: version, flag, 20-byte adaptor, 16-bit little-endian time, protocol byte,
            // 45-byte PPPoE, DHCP byte, 11 reserved bytes, then the four points; OnWrite reads
            // back in this order.
            b.AddBuffer(Adaptor.Buffer);
            b.AddByte16(this.Time, Endianess.Little);
            b.AddByte8((byte)Proto);
            b.AddBuffer(PPPoE.Buffer);
            b.AddByte8(DhcpEnable);
            b.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < POINT_COUNT; i++)
            {
                b.AddBuffer(Points[i].Buffer);
            }

            return b.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            var b = new ByteList(buffer);

            Version = b.GetByte8();
            Flag = b.GetByte8();
            // Each nested slice is taken with that class's TOTAL_SIZE, so the cursor advances by
            // exactly what the nested Read produces.
            Adaptor.Buffer = b.GetBuffer(MirevelEthAdaptor.TOTAL_SIZE);
            this.Time = b.GetByte16(Endianess.Little);
            // The raw byte is cast straight to MirevelProto, so a value with no named member is
            // kept as it is.
            Proto = (MirevelProto)b.GetByte8();
            PPPoE.Buffer = b.GetBuffer(MirevelPPPoE.TOTAL_SIZE);
            DhcpEnable = b.GetByte8();
            Reserved = b.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < POINT_COUNT; i++)
            {
                Points[i].Buffer = b.GetBuffer(MirevelIpPoint.TOTAL_SIZE);
            }

            return true;
        }

        /// <summary>
        /// For the version-gated types DHCP is turned off only when the version is known and
        /// IsVerBelow holds for the listed threshold; an unknown version counts as supported.
        /// Example: STEMAX_SX820 whose known version is below 1.4.1 gets false, while the same type
        /// with no known version gets true.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 5, 1))
                {
                    IsDhcpSupported = false;
                }
                else
                {
                    IsDhcpSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
            {
                IsDhcpSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 4, 1))
                {
                    IsDhcpSupported = false;
                }
                else
                {
                    IsDhcpSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810)
            {
                if(IsVerKnown() && IsVerBelow(1, 5, 3))
                {
                    IsDhcpSupported = false;
                }
                else
                {
                    IsDhcpSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
            {
                IsDhcpSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 9))
                {
                    IsDhcpSupported = false;
                }
                else
                {
                    IsDhcpSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_FX810 || TypDevice == MirevelDeviceTyp.STEMAX_FX410
                || TypDevice == MirevelDeviceTyp.STEMAX_FX210)
            {
                if (IsVerKnown() && IsVerBelow(1, 0, 7))
                {
                    IsDhcpSupported = false;
                }
                else
                {
                    IsDhcpSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.LiviSmartHub
                || TypDevice == MirevelDeviceTyp.LiviSmartHub4G
                || TypDevice == MirevelDeviceTyp.Mirag_M8_04
                || TypDevice == MirevelDeviceTyp.STEMAX_TX440
                || TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                // These types report DHCP support whatever their version.
                IsDhcpSupported = true;
            }
            else
            {
                // Any type not listed above has no DHCP support.
                IsDhcpSupported = false;
            }
        }
    }

    /// <summary>
    /// Параметры Ethernet
    /// </summary>
    public class DeviceBlockEth : DeviceBlockEthBase
    {
        /// <summary>
        /// Only fixes the block type to Eth; the layout and behavior all come from
        /// DeviceBlockEthBase.
        /// </summary>
        public DeviceBlockEth() : base(DeviceBlockBaseTyp.Eth)
        {

        }
    }
}
