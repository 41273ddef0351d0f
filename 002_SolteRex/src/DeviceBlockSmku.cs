/*
 * Packs the settings of one analog channel, and of a block of four such channels, into
 * fixed-length byte images and parses them back. Each MirevelChannelSmku serializes itself through
 * its Buffer property. DeviceBlockSmku places four of these images after a one-byte global flag
 * and reserved padding, so OnRead and OnWrite must keep the same field order. Factory methods
 * reset the fields to their defaults.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
namespace SolteRex
{
	public class MirevelChannelSmku
	{
		private const int RESERVED_SIZE = 5;
		/// <summary>
		/// Each channel image is 24 bytes: mode, two flag bytes, 5 reserved bytes and four 4-byte
		/// floats, so 1 + 1 + 1 + 5 + 16 = 24. OnWrite in DeviceBlockSmku slices the block buffer
		/// in steps of this size.
		/// </summary>
		public const int TOTAL_SIZE = 24;

		private MirevelChannelModeSmku _mode;
		private bool _enable;
		private bool _event;
		private byte[] _reserved;
		private float _factorK;
		private float _factorB;
		private float _high;
		private float _low;

		public MirevelChannelModeSmku Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		public bool Enable
		{
			get { return _event; }
			set { _event = value; }
		}

		public bool Event
		{
			get { return _enable; }
			set { _enable = value; }
		}

		public float FactorK
		{
			get { return _factorK; }
			set { _factorK = value; }
		}

		public float FactorB
		{
			get { return _factorB; }
			set { _factorB = value; }
		}

		public float High
		{
			get { return _high; }
			set { _high = value; }
		}

		public float Low
		{
			get { return _low; }
			set { _low = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		/// <summary>
		/// The getter builds a fresh byte image on every access, and the setter parses one into the
		/// fields. XmlIgnore makes XML serialization use the individual properties instead of this
		/// property.
		/// </summary>
		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		public MirevelChannelSmku()
		{
			Reserved = new byte[RESERVED_SIZE];
		}

		/// <summary>
		/// Reserved is replaced with a new zeroed array, so reserved bytes from an earlier parse
		/// are not written back.
		/// </summary>
		public void Factory()
		{
			Reserved = new byte[RESERVED_SIZE];

			Mode = MirevelChannelModeSmku.Manual;
			Enable = false;
			Event = true;
			FactorK = 1;
			FactorB = 0;
			High = 4;
			Low = 1;
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			bl.AddByte8((byte)Mode);
			bl.AddByte8((byte)(Enable ? 1 : 0));
			bl.AddByte8((byte)(Event ? 1 : 0));
			// RESERVED_SIZE is passed along with the array, because the 24-byte total assumes this
			// slot is exactly 5 bytes.
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);
			bl.AddFloat(FactorK);
			bl.AddFloat(FactorB);
			bl.AddFloat(High);
			bl.AddFloat(Low);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			// Fields are read back in the same order Read writes them. Changing the order in one
			// method without the other shifts every later field.
			ByteList bl = new ByteList(buffer);

			Mode = (MirevelChannelModeSmku)bl.GetByte8();
			// Any nonzero byte reads as true, while Read only writes 0 or 1.
			Enable = (bl.GetByte8() != 0) ? true : false;
			Event = (bl.GetByte8() != 0) ? true : false;
			Reserved = bl.GetBuffer(RESERVED_SIZE);
			FactorK = bl.GetFloat();
			FactorB = bl.GetFloat();
			High = bl.GetFloat();
			Low = bl.GetFloat();
		}
    };

    //--------------------------------------------------------

    public class DeviceBlockSmku : DeviceBlockBase
    {
		private const int RESERVED_SIZE = 7;
		/// <summary>
		/// The block image is 1 flag byte + 7 reserved bytes + 4 × 24 channel bytes = 104 bytes.
		/// </summary>
		public const int SMKU_CHANNELS_COUNT = 4;

		private bool _gEnable;
		private byte[] _reserved;
		private MirevelChannelSmku[] _channels;

		public bool GEnable
		{
			get { return _gEnable; }
			set { _gEnable = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		public MirevelChannelSmku[] Channels
		{
			get { return _channels; }
			set { _channels = value; }
		}

		public DeviceBlockSmku()
            : base(DeviceBlockBaseTyp.Smku)
        {
			// The channels are created here so that OnFactory and OnWrite can update existing
			// objects in place. Their loops always run SMKU_CHANNELS_COUNT times over this array.
			Channels = new MirevelChannelSmku[SMKU_CHANNELS_COUNT];

			for(int i = 0; i < SMKU_CHANNELS_COUNT; i++)
            {
				Channels[i] = new MirevelChannelSmku();
            }
			
			Reserved = new byte[RESERVED_SIZE];
        }

		protected override void OnFactory()
        {
			Reserved = new byte[RESERVED_SIZE];
			GEnable = true;

			for (int i = 0; i < SMKU_CHANNELS_COUNT; i++)
			{
				Channels[i].Factory();
			}
        }

		protected override byte[] OnRead()
        {
			ByteList bl = new ByteList();
			
			bl.AddByte8((byte)(GEnable ? 1 : 0));
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);
			
			for (int i = 0; i < SMKU_CHANNELS_COUNT; i++)
			{
				bl.AddBuffer(Channels[i].Buffer);
			}

			return bl.Buffer;
        }

		protected override bool OnWrite(byte[] buffer)
        {
			ByteList bl = new ByteList(buffer);
			
			GEnable = (bl.GetByte8() != 0) ? true : false;
			Reserved = bl.GetBuffer(RESERVED_SIZE);
			
			for (int i = 0; i < SMKU_CHANNELS_COUNT; i++)
			{
				// Each channel gets its own 24-byte slice. For example, the channel at index 2
				// starts at byte 8 + 2 × 24 = 56 of the block buffer.
				Channels[i].Buffer = bl.GetBuffer(MirevelChannelSmku.TOTAL_SIZE);
			}

			return true;
        }

    }
}
