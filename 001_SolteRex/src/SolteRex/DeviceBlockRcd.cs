/*
 * Holds one Rcd settings block and converts it to and from a flat byte buffer whose 16-bit fields
 * are little-endian. OnFactory fills model-dependent defaults. OnRead packs the properties in a
 * fixed field order, and OnWrite unpacks a buffer in that same order, so the two must always be
 * changed together. Most setters raise a change notification only when the value differs, while
 * SlaveMode and TokenSecret assign silently. IsKeysSecretSupported decides from the device model
 * and its firmware version whether the token secret applies.
 */
using System;
using System.Text;

namespace SolteRex
{
	/// <summary>
	/// Блок настроек.
	/// </summary>
    public class DeviceBlockRcd : DeviceBlockBase
    {
        /// <summary>
        /// Width of the service code slot in the buffer; OnRead and OnWrite both use it, so the
        /// code keeps a fixed place between Disable and IdentInvert.
        /// </summary>
        private const int SERVICE_CODE_SIZE = 5;

		private byte _tryCount;
        /// <summary>
        /// The setter raises OnPropertyChanged only on a real change, so OnWrite reloading an
        /// unchanged buffer raises no notification for this field.
        /// </summary>
        public byte TryCount
        {
            get { return _tryCount; }
            set { if (_tryCount != value) { _tryCount = value; OnPropertyChanged("TryCount"); } }
        }

        private ushort _timeOn;
        /// <summary>
        /// Stored as two bytes, low byte first: 300 (0x012C) goes out as 2C 01.
        /// </summary>
        public ushort TimeOn
        {
            get { return _timeOn; }
            set { if (_timeOn != value) { _timeOn = value; OnPropertyChanged("TimeOn"); } }
        }

        private byte _firstShl;
        public byte FirstShl
        {
            get { return _firstShl; }
            set { if (_firstShl != value) { _firstShl = value; OnPropertyChanged("FirstShl"); } }
        }

        private IdentTyp _ident;
        /// <summary>
        /// Travels as a single byte through a cast, so its underlying values must fit in 0..255 for
        /// the round trip to hold.
        /// </summary>
        public IdentTyp Ident
        {
            get { return _ident; }
            set { if (_ident != value) { _ident = value; OnPropertyChanged("Ident"); } }
		}

		private byte _flagRS485;
		public byte FlagRS485
		{
			get { return _flagRS485; }
			set { if (_flagRS485 != value) { _flagRS485 = value; OnPropertyChanged("FlagRS485"); } }
		}

		private byte _checkback;
		public byte Checkback
		{
			get { return _checkback; }
			set { if (_checkback != value) { _checkback = value; OnPropertyChanged("Checkback"); } }
		}
	
		private byte _siren;
		public byte Siren
		{
			get { return _siren; }
			set { if (_siren != value) { _siren = value; OnPropertyChanged("Siren"); } }
		}

		private byte _slaveMode;
		/// <summary>
		/// Unlike most properties here, this setter stores the value without a change notification,
		/// so bound views are not told when it changes.
		/// </summary>
		public byte SlaveMode
		{
			get { return _slaveMode; }
            set { _slaveMode = value; }
        }

		private byte _disable;
		public byte Disable
		{
			get { return _disable; }
			set { if (_disable != value) { _disable = value; OnPropertyChanged("Disable"); } }
		}

		private string _serviceCode;
		public string ServiceCode
		{
			get { return _serviceCode; }
			set { if (_serviceCode != value) { _serviceCode = value; OnPropertyChanged("ServiceCode"); } }
		}

		private byte _identInvert;
		public byte IdentInvert
		{
			get { return _identInvert; }
			set { if (_identInvert != value) { _identInvert = value; OnPropertyChanged("IdentInvert"); } }
		}

		private ushort _identTime;
		public ushort IdentTime
		{
			get { return _identTime; }
			set { if (_identTime != value) { _identTime = value; OnPropertyChanged("IdentTime"); } }
		}

		/// <summary>
		/// For some models, OnRead overwrites this with ET_01 before packing it.
		/// </summary>
		private MirevelSlot _slot;
		public MirevelSlot Slot
		{
			get { return _slot; }
			set { if (_slot != value) { _slot = value; OnPropertyChanged("Slot"); } }
		}

		private byte _supp;
		public byte Supp
		{
			get { return _supp; }
			set { if (_supp != value) { _supp = value; OnPropertyChanged("Supp"); } }
		}

		private ushort _onMicrophone;
        public ushort OnMicrophone
        {
            get { return _onMicrophone; }
            set { if (_onMicrophone != value) { _onMicrophone = value; OnPropertyChanged("OnMicrophone"); } }
		}

        private DallasRomId _tokenSecret;
        /// <summary>
        /// Assigned without notification. The constructor creates the instance so that OnFactory
        /// and OnWrite can set its Value64 and Buffer directly.
        /// </summary>
        public DallasRomId TokenSecret
        {
            get { return _tokenSecret; }
            set { _tokenSecret = value; }
        }

        public DeviceBlockRcd()
            : base(DeviceBlockBaseTyp.Rcd)
        {
            TokenSecret = new DallasRomId();
            SlaveMode = 0;
        }

        /// <summary>
        /// Defaults come in two passes: a generic value first, then model-specific overrides. The
        /// later checks (Ident to Switcher for the T4/iT/TR models, Slot to ET_01 for the GE/M8_10
        /// models) must stay after the generic lines they replace.
        /// </summary>
        protected override void OnFactory()
        {
            TryCount = 3;
            TimeOn = 0;
            FirstShl = 0;
            Ident = IdentTyp.Touch;
            FlagRS485 = 0;
            if (TypDevice == MirevelDeviceTyp.Mirag_M8_03
                || TypDevice == MirevelDeviceTyp.Mirag_M8_10
                || TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01
                || TypDevice == MirevelDeviceTyp.Mirag_M8_10
                || TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                FlagRS485 = 1;
            }
            Checkback = 0;
            // Siren and Supp are switched on together for AXR_01 and AX4_01 and off for every
            // other model.
            if (TypDevice == MirevelDeviceTyp.Mirag_AXR_01
                || TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                Siren = 1;
                Supp = 1;
            }
            else
            {
                Siren = 0;
                Supp = 0;
            }
            SlaveMode = 0;
            Disable = 0;
            ServiceCode = "1111";
            IdentInvert = 0;
            IdentTime = 1000;
            Slot = MirevelSlot.None;
            OnMicrophone = 0;
            TokenSecret.Value64 = 0;
            if (TypDevice == MirevelDeviceTyp.Mirag_T4_02
                || TypDevice == MirevelDeviceTyp.Mirag_T4_03
                || TypDevice == MirevelDeviceTyp.Mirag_iT_01
                || TypDevice == MirevelDeviceTyp.Mirag_TR_433L)
            {
                Ident = IdentTyp.Switcher;
            }
            if (TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01
                || TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01
                || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01
                || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02
                || TypDevice == MirevelDeviceTyp.Mirag_GE_X0_01
                || TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                Slot = MirevelSlot.ET_01;
            }
        }

        /// <summary>
        /// Packs Version, TryCount, TimeOn, FirstShl, Ident, FlagRS485, Checkback, Siren,
        /// SlaveMode, Disable, the service code, IdentInvert, IdentTime, Slot, Supp, OnMicrophone
        /// and then the token bytes. This is exactly the order OnWrite expects.
        /// </summary>
        protected override byte[] OnRead()
		{
			ByteList rdr = new ByteList();
			rdr.AddByte8(Version);
			rdr.AddByte8(TryCount);
			rdr.AddByte16(TimeOn, Endianess.Little);
			rdr.AddByte8(FirstShl);
			rdr.AddByte8((byte)Ident);
			rdr.AddByte8(FlagRS485);
			rdr.AddByte8(Checkback);
			rdr.AddByte8(Siren);
			rdr.AddByte8(SlaveMode);
			rdr.AddByte8(Disable);
			rdr.AddString(ServiceCode, SERVICE_CODE_SIZE);
			rdr.AddByte8(IdentInvert);
			rdr.AddByte16(IdentTime, Endianess.Little);
            // Packing changes the object itself. For the same models OnFactory targets, Slot
            // becomes ET_01, which replaces any loaded slot and can raise a Slot change
            // notification.
            if(TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01
                || TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01
                || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01
                || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02
                || TypDevice == MirevelDeviceTyp.Mirag_GE_X0_01
                || TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                Slot = MirevelSlot.ET_01;
            }
            rdr.AddByte8((byte)Slot);
			rdr.AddByte8(Supp);
			rdr.AddByte16(OnMicrophone, Endianess.Little);
            rdr.AddBuffer(TokenSecret.Buffer);
            return rdr.Buffer;
		}

        /// <summary>
        /// Unpacks fields in OnRead's order and ends with an 8-byte token buffer. It returns true
        /// without checking the buffer length itself.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
		{
			ByteList rdr = new ByteList(buffer);
			Version = rdr.GetByte8();
			TryCount = rdr.GetByte8();
			TimeOn = rdr.GetByte16(Endianess.Little);
			FirstShl = rdr.GetByte8();
			// The byte is cast to the enum without a range check, so an unknown code is kept as an
			// unnamed enum value.
			Ident = (IdentTyp)rdr.GetByte8();
			FlagRS485 = rdr.GetByte8();
			Checkback = rdr.GetByte8();
			Siren = rdr.GetByte8();
			SlaveMode = rdr.GetByte8();
			Disable = rdr.GetByte8();
			ServiceCode = rdr.GetString(SERVICE_CODE_SIZE, null);
			IdentInvert = rdr.GetByte8();
			IdentTime = rdr.GetByte16(Endianess.Little);
			Slot = (MirevelSlot)rdr.GetByte8();
			Supp = rdr.GetByte8();
			OnMicrophone = rdr.GetByte16(Endianess.Little);
            TokenSecret.Buffer = rdr.GetBuffer(8);
			return true;
        }

        /// <summary>
        /// For each listed model, the secret is supported unless the version is known and below a
        /// threshold: 1.5.97 (M8_03, M4_03), 1.1.1 (M8_10), 1.0.1 (GE_X8_01), 1.2.5 (GE_RX4_01).
        /// For example, an M8_10 with an unknown version returns true.
        /// </summary>
        public bool IsKeysSecretSupported()
        {
            if( TypDevice == MirevelDeviceTyp.Mirag_M8_03 || TypDevice == MirevelDeviceTyp.Mirag_M4_03)
            {
                if( IsVerKnown() && IsVerBelow(1,5,97))
                {
                    return false;
                }
                return true;
            }

            if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 1))
                {
                    return false;
                }
                return true;
            }

            if (TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                {
                    return false;
                }
                return true;
            }

            if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 2, 5))
                {
                    return false;
                }
                return true;
            }

            // GE_RX4_02 is supported at any firmware version.
            if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
            {
                return true;
            }

            // Every model not checked above reports no support.
            return false;
        }

    }
}
