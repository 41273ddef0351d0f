/*
 * Models the power settings block. It has an input-source flag, primary and secondary power
 * records, a Ups record and reserved areas, and each class packs itself into a fixed-size record
 * through its Buffer property. After the version byte, DeviceBlockPower lays out 5 reserved bytes,
 * the invert byte, 1 + 16 + 16 + 6 bytes of child records and 18 reserved bytes, 64 bytes in all.
 * OnWrite reads them back in the same order, using each child's TOTAL_SIZE. OnSetVerDevice decides
 * per model and firmware version whether EventOnType is supported, and that flag is not part of
 * the byte image.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
	public class MirevelPowerInSource
	{
		// Размер структуры
		public const int TOTAL_SIZE = 1;

		public bool Src12Volt { get; set; }

		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		public MirevelPowerInSource()
		{
		}

		public void Factory()
		{
			Src12Volt = true;
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			// Only 0 or 1 is ever written.
			byte buffer = (Src12Volt) ? (byte)1 : (byte)0;

			bl.AddByte8(buffer);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			byte value = bl.GetByte8();

			// Only bit 0 is tested, so 0x03 and 0x01 both give true and 0x02 gives false. Any
			// other bits are lost on the next Read.
			Src12Volt = (value & 0x01) == 0x01;
		}
	}

	public class MirevelPower
	{
		// Размер резервов структуры
		private const int RESERVED_SIZE = 14;

		// Общий размер структуры
		public const int TOTAL_SIZE = 1 + 1 + RESERVED_SIZE;

		private bool _control;
		private bool _control1;
		private byte _eventOnType;
		private byte[] _reserved;

		public bool Control
		{
			get { return _control; }
			set { _control = value; }
		}

		public bool Control1
		{
			get { return _control1; }
			set { _control1 = value; }
		}

		public byte EventOnType
		{
			get { return _eventOnType; }
			set { _eventOnType = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		/// <summary>
		/// Control is left at its default false here, while Factory sets it to true.
		/// </summary>
		public MirevelPower()
		{
			Reserved = new byte[RESERVED_SIZE];

			EventOnType = 1;
			Control1 = false;
		}

		public void Factory()
		{
			Reserved = new byte[RESERVED_SIZE];

			Control		= true;
			Control1	= false;
			EventOnType	= 1;
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			byte buffer = 0;

			// Control goes to bit 0 and Control1 to bit 1; for example, both true gives 0x03, and
			// only Control1 gives 0x02.
			if (Control)	buffer |= (byte)(0x01 << 0);
			if (Control1)	buffer |= (byte)(0x01 << 1);

			bl.AddByte8(buffer);

			bl.AddByte8(EventOnType);

			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			byte value = bl.GetByte8();

			// Bits 2 to 7 are dropped, so they come back as zero when the record is written again.
			Control = (value & (0x01 << 0)) != 0;
			Control1 = (value & (0x01 << 1)) != 0;

			EventOnType = bl.GetByte8();

			Reserved = bl.GetBuffer(RESERVED_SIZE);
		}
	}

	/// <summary>
	/// Six-byte record: YearCount, RepeatChange and four reserved bytes. The constructor and
	/// Factory set the same defaults.
	/// </summary>
	public class MirevelUps
	{
		// Резервы
		private const int RESERVED_SIZE = 4;

		// Общий размер структуры
		public const int TOTAL_SIZE = 1 + 1 + RESERVED_SIZE;

		private byte _yearCount;
		private byte _repeatChange;
		private byte[] _reserved;

		public byte YearCount
		{
			get { return _yearCount; }
			set { _yearCount = value; }
		}

		public byte RepeatChange
		{
			get { return _repeatChange; }
			set { _repeatChange = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		public MirevelUps()
		{
			Reserved = new byte[RESERVED_SIZE];

			YearCount = 5;
			RepeatChange = 0xff;
		}

		public void Factory()
		{
			Reserved = new byte[RESERVED_SIZE];

			YearCount = 5;
			RepeatChange = 0xff;
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(YearCount);
			bl.AddByte8(RepeatChange);
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			YearCount = bl.GetByte8();
			RepeatChange = bl.GetByte8();
			Reserved = bl.GetBuffer(RESERVED_SIZE);
		}
	}

	public class DeviceBlockPower : DeviceBlockBase
	{
		/// <summary>
		/// 1 * 5 = 5 reserved bytes directly after the version byte.
		/// </summary>
		private const int RESERVED_SIZE_0 = 1 * 5;
		private const int RESERVED_SIZE_1 = 18;

		private byte[] _reserved_0;
		private byte _ripControlInvert;
		private MirevelPowerInSource _internal;
		private MirevelPower _primary;
		private MirevelPower _secondary;
		private MirevelUps _ups;
		private byte[] _reserved_1;

		public byte[] Reserved_0
		{ 
			get { return _reserved_0; }
			set { _reserved_0 = value; }
		}

		public byte RipControlInvert
		{
			get { return _ripControlInvert; }
			set { _ripControlInvert = value; }
		}

		public MirevelPowerInSource Internal
		{
			get { return _internal; }
			set { _internal = value; }
		}

		public MirevelPower Primary
		{
			get { return _primary; }
			set { _primary = value; }
		}

		public MirevelPower Secondary
		{
			get { return _secondary; }
			set { _secondary = value; }
		}

		public MirevelUps Ups
		{
			get { return _ups; }
			set { _ups = value; }
		}

		public byte[] Reserved_1
		{
			get { return _reserved_1; }
			set { _reserved_1 = value; }
		}

		/// <summary>
		/// Not serialized; only the constructor and OnSetVerDevice set it.
		/// </summary>
		public bool IsEventOnTypeSupported { get; set; }

		public DeviceBlockPower()
			: base(DeviceBlockBaseTyp.Power)
		{
			Reserved_0 = new byte[RESERVED_SIZE_0];

			RipControlInvert = 0;

			Internal = new MirevelPowerInSource();
			Primary = new MirevelPower();
			Secondary = new MirevelPower();
			Ups = new MirevelUps();

			Reserved_1 = new byte[RESERVED_SIZE_1];

			IsEventOnTypeSupported = false;
		}

		/// <summary>
		/// Child records are reset in place rather than replaced, so existing references to
		/// Internal, Primary, Secondary and Ups stay valid. The model check reads TypDevice, so the
		/// type must already be set.
		/// </summary>
		protected override void OnFactory()
		{
			Reserved_0 = new byte[RESERVED_SIZE_0];
			Reserved_1 = new byte[RESERVED_SIZE_1];

			Internal.Factory();
			Primary.Factory();
			Secondary.Factory();
			Ups.Factory();

			// For these four models the secondary record ends with Control off, while every other
			// model keeps the Factory value true.
			if (TypDevice == MirevelDeviceTyp.Mirag_T4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_T4_03 ||
                TypDevice == MirevelDeviceTyp.Mirag_T4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_iT_01)
			{
				Secondary.Control = false;
			}

            RipControlInvert = 0;
        }

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(Version);

			bl.AddBufferLimited(Reserved_0, RESERVED_SIZE_0);

			bl.AddByte8(RipControlInvert);

			bl.AddBuffer(Internal.Buffer);
			bl.AddBuffer(Primary.Buffer);
			bl.AddBuffer(Secondary.Buffer);
			bl.AddBuffer(Ups.Buffer);

			bl.AddBufferLimited(Reserved_1, RESERVED_SIZE_1);

			return bl.Buffer;
		}

		/// <summary>
		/// Each child consumes its own TOTAL_SIZE bytes, and the sequence must mirror OnRead
		/// exactly.
		/// </summary>
		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();

			Reserved_0 = bl.GetBuffer(RESERVED_SIZE_0);

			RipControlInvert = bl.GetByte8();

			Internal.Buffer = bl.GetBuffer(MirevelPowerInSource.TOTAL_SIZE);
			Primary.Buffer = bl.GetBuffer(MirevelPower.TOTAL_SIZE);
			Secondary.Buffer = bl.GetBuffer(MirevelPower.TOTAL_SIZE);
			Ups.Buffer = bl.GetBuffer(MirevelUps.TOTAL_SIZE);

			Reserved_1 = bl.GetBuffer(RESERVED_SIZE_1);

			return true;
		}

		/// <summary>
		/// Only two models can support EventOnType, and only when the firmware version is unknown
		/// or not below the threshold. For example, Mirag_GE_RX4_02 at 1.3.0 is below 1.3.1 and
		/// gets false.
		/// </summary>
		protected override void OnSetVerDevice()
		{
			if (TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01)
			{
				if (IsVerKnown() && IsVerBelow(1, 0, 3))
				{
					IsEventOnTypeSupported = false;
				}
                else
                {
                    IsEventOnTypeSupported = true;
                }
            }
			else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
			{
				if (IsVerKnown() && IsVerBelow(1, 3, 1))
				{
					IsEventOnTypeSupported = false;
				}
                else
                {
                    IsEventOnTypeSupported = true;
                }
            }
			else
			{
				IsEventOnTypeSupported = false;
			}
		}
	}
}
