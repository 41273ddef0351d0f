/*
 * Serializes the Sti device block: a version byte, seven single-byte settings, two 64-byte
 * MirevelNetworkPoint records and a 24-byte reserved tail. Each network point packs a float
 * balance, three fixed-width strings and reserved bytes through its own Buffer property, and the
 * block joins or splits these in a fixed order on one ByteList. Factory defaults depend on the
 * device type: the A4_02, A4_03, A8_01 and A8_03 models get FlagSimToolKit 1 and an empty Pin, and
 * other types get 0 and "9999". Of the settings, only Access and HungEof raise property-change
 * notifications.
 */
using System;

namespace SolteRex
{
    //Информация о сети
    public class MirevelNetworkPoint
    {
        #region public const ..

        public const int USSD_SIZE = 16;
        public const int PIN_SIZE = 5;
        public const int PHONE_SIZE = 16;
        private const int RESERVED_SIZE = 23;
        /// <summary>
        /// Sum of the field widths: with Balance as a 4-byte float, 4 + 16 + 5 + 16 + 23 = 64;
        /// DeviceBlockSti.OnWrite cuts exactly this many bytes for each point.
        /// </summary>
        public const int TOTAL_SIZE = 64;

        #endregion

        #region private ..

        private float _balance;
        private string _ussd;
        private string _pin;
        private string _phone;
        private byte[] _reserved;

        #endregion

        #region public properties ..

        #region Balance

        public float Balance
        {
            get { return _balance; }
            set { _balance = value; }
        }

        #endregion
        #region Ussd

        public string Ussd
        {
            get { return _ussd; }
            set { _ussd = value; }
        }

        #endregion
        #region Pin

        public string Pin
        {
            get { return _pin; }
            set { _pin = value; }
        }

        #endregion
        #region Phone

        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

        #endregion
        #region Reserved

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        #endregion
        #region Buffer

        /// <summary>
        /// Computed on each access, so it is excluded from XML serialization; get packs the current
        /// fields and set parses a buffer into them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get { return (Read()); }
            set { Write(value); }
        }

        #endregion

        #endregion

        #region MirevelNetworkPoint constructor

        public MirevelNetworkPoint()
        {
            Reserved = new byte[RESERVED_SIZE];
        }

        #endregion 

        #region MirevelNetworkPoint public methods ..

        /// <summary>
        /// typDev selects only the Pin default, which is empty for the four listed models and
        /// "9999" for any other type; all other fields return to zero or empty.
        /// </summary>
        public void Factory(MirevelDeviceTyp typDev)
        {
            Reserved = new byte[RESERVED_SIZE];
            Balance = 0;
            Ussd = "";
            if (typDev == MirevelDeviceTyp.Mirag_A4_02 ||
                typDev == MirevelDeviceTyp.Mirag_A4_03 ||
                typDev == MirevelDeviceTyp.Mirag_A8_01 ||
                typDev == MirevelDeviceTyp.Mirag_A8_03)
            {
                Pin = "";
            }
            else
            {
                Pin = "9999";
            }
            Phone = "";
        }

        #endregion

        #region MirevelNetworkPoint private methods ..
        /// <summary>
        /// Reserved is appended as stored, so it must keep RESERVED_SIZE bytes for the record to
        /// stay TOTAL_SIZE long.
        /// </summary>
        byte[] Read()
        {
            ByteList list = new ByteList();

            list.AddFloat(Balance);
            list.AddString(Ussd, USSD_SIZE);
            list.AddString(Pin, PIN_SIZE);
            list.AddString(Phone, PHONE_SIZE);
            list.AddBuffer(Reserved);

            return (list.Buffer);
        }

        /// <summary>
        /// Fields come off the ByteList in the order Read writes them; reordering either side
        /// shifts every later field.
        /// </summary>
        void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Balance = list.GetFloat();
            Ussd = list.GetString(USSD_SIZE, null);
            Pin = list.GetString(PIN_SIZE, null);
            Phone = list.GetString(PHONE_SIZE, null);
            Reserved = list.GetBuffer(RESERVED_SIZE);
        }
        #endregion
    }
    public class DeviceBlockSti : DeviceBlockBase
    {
        #region public consts ..

        /// <summary>
        /// OnWrite parses 8 single bytes, then 2 x 64 network bytes, then these 24, for 160 bytes
        /// in all.
        /// </summary>
        private const int RESERVED_SIZE = 24;
        private const int NETWORK_COUNT = 2;
        #endregion

        #region private ..

        private byte _access;
        private byte _hungEof;
        private byte _sim2day;
        private byte _workTyp;
        private byte _flagSimToolKit;
        private byte _antenna;
        private byte _pppAuth;
        private byte[] _reserved2;
        private MirevelNetworkPoint[] _nets;

        #endregion

        #region public properties ..

        #region Access

        /// <summary>
        /// Notifies only when the value really changes, so assignments from OnFactory or OnWrite
        /// raise the event only for a differing byte; Sim2day, WorkTyp and the other plain settings
        /// raise nothing.
        /// </summary>
        public byte Access
        {
            get { return _access; }
            set
            {
                if (_access != value)
                {
                    _access = value;
                    OnPropertyChanged("Access");
                }
            }
        }

        #endregion
        #region HungEof

        public byte HungEof
        {
            get { return _hungEof; }
            set
            {
                if (_hungEof != value)
                {
                    _hungEof = value;
                    OnPropertyChanged("HungEof");
                }
            }
        }

        #endregion
        #region Sim2day

        public byte Sim2day
        {
            get { return _sim2day; }
            set { _sim2day = value; }
        }

        #endregion
        #region WorkTyp

        public byte WorkTyp
        {
            get { return _workTyp; }
            set { _workTyp = value; }
        }

        #endregion
        #region FlagSimToolKit

        public byte FlagSimToolKit
        {
            get { return _flagSimToolKit; }
            set { _flagSimToolKit = value; }
        }

        #endregion
        #region Antenna

        public byte Antenna
        {
            get { return _antenna; }
            set { _antenna = value; }
        }

        #endregion
        #region PPPAuth

        public byte PPPAuth
        {
            get { return _pppAuth; }
            set { _pppAuth = value; }
        }

        #endregion
        #region Reserved2

        public byte[] Reserved2
        {
            get { return _reserved2; }
            set { _reserved2 = value; }
        }

        #endregion
        #region Nets

        public MirevelNetworkPoint[] Nets
        {
            get { return _nets; }
            set { _nets = value; }
        }

        #endregion

        #endregion

        #region DeviceBlockSti constructor

        /// <summary>
        /// Nets and Reserved2 are allocated once here; OnFactory and OnWrite then refill the same
        /// network point objects.
        /// </summary>
        public DeviceBlockSti()
            : base(DeviceBlockBaseTyp.Sti)
        {
            Nets = new MirevelNetworkPoint[NETWORK_COUNT];
            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                Nets[i] = new MirevelNetworkPoint();
            }
            Reserved2 = new byte[RESERVED_SIZE];
        }
        #endregion

        #region DeviceBlockSti overriden methods ..

        /// <summary>
        /// TypDevice, inherited from the base, picks FlagSimToolKit here and is passed to each
        /// network point's Factory, so the model-specific defaults follow whatever it holds when
        /// this runs.
        /// </summary>
        protected override void OnFactory()
        {
            byte data;

            Reserved2 = new byte[RESERVED_SIZE];
            data = 0;
            Access = data;
            data = 0;
            HungEof = data;
            data = 0;
            Sim2day = data;
            data = 0;
            WorkTyp = data;
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_03 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                data = 1;
                FlagSimToolKit = data;
            }
            else
            {
                data = 0;
                FlagSimToolKit = data;
            }
            // Antenna defaults to 1; every other single-byte setting defaults to 0.
            data = 0x01;
            Antenna = data;
            data = 0;
            PPPAuth = data;
            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                Nets[i].Factory(TypDevice);
            }
        }

        /// <summary>
        /// Writes the version and the seven settings in OnWrite's order, then each point's 64-byte
        /// Buffer, then the reserved tail through AddBufferLimited with RESERVED_SIZE, the same
        /// width OnWrite reads back.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();

            list.AddByte8(Version);
            list.AddByte8(Access);
            list.AddByte8(HungEof);
            list.AddByte8(Sim2day);
            list.AddByte8(WorkTyp);
            list.AddByte8(FlagSimToolKit);
            list.AddByte8(Antenna);
            list.AddByte8(PPPAuth);
            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                list.AddBuffer(Nets[i].Buffer);
            }
            list.AddBufferLimited(Reserved2, RESERVED_SIZE);
            return (list.Buffer);
        }

        /// <summary>
        /// Assigning Access and HungEof through their setters fires change notifications whenever
        /// the incoming bytes differ; the method returns true regardless of content.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Version = list.GetByte8();
            Access = list.GetByte8();
            HungEof = list.GetByte8();
            Sim2day = list.GetByte8();
            WorkTyp = list.GetByte8();
            FlagSimToolKit = list.GetByte8();
            Antenna = list.GetByte8();
            PPPAuth = list.GetByte8();
            for (int i = 0; i < NETWORK_COUNT; i++)
            {
                // Each point receives the next 64-byte slice and parses it into its existing
                // object.
                Nets[i].Buffer = list.GetBuffer(MirevelNetworkPoint.TOTAL_SIZE);
            }
            Reserved2 = list.GetBuffer(RESERVED_SIZE);

            return (true);
        }

        #endregion
    }
}
