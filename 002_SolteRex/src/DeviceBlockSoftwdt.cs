/*
 * Serializes a block of twenty time/value pairs plus two phone strings, and decides which firmware
 * supports it. Each SoftwdtItem packs itself into a 16-byte slice through its Buffer property.
 * DeviceBlockSoftwdt writes a version byte, reserved bytes and the phones before the twenty
 * slices, and parses them back in the same order. OnFactory zeroes every item and then fills the
 * nine slots named by the SOFTWDT_ID constants.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
namespace SolteRex
{
	public class SoftwdtItem
	{
		private const int RESERVED_SIZE = 8;
		/// <summary>
		/// An item is a 4-byte Time + a 4-byte Value + 8 reserved bytes = 16 bytes.
		/// </summary>
		public const int TOTAL_SIZE = 16;

		private uint _time;
		private uint _value;
		private byte[] _reserved;

		public uint Time
		{
			get { return _time; }
			set { _time = value; }
		}

		public uint Value
		{
			get { return _value; }
			set { _value = value; }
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

		public SoftwdtItem()
		{
			Reserved = new byte[RESERVED_SIZE];
		}

		public void Factory()
		{
			Reserved = new byte[RESERVED_SIZE];

			Time = 0;
			Value = 0;
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			bl.AddByte32(Time, Endianess.Little);
			bl.AddByte32(Value, Endianess.Little);
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			// Both values are read little-endian, matching Read.
			Time = bl.GetByte32(Endianess.Little);
			Value = bl.GetByte32(Endianess.Little);
			Reserved = bl.GetBuffer(RESERVED_SIZE);
		}
    }
	//------------------------------------------------------
	public class DeviceBlockSoftwdt : DeviceBlockBase
	{
		private const int RESERVED_SIZE = 15;
		private const int PHONE_SIZE = 16;

		/// <summary>
		/// These are slot indices into Items. The ids skip 4–7 and 12–15, so those slots and slots
		/// 17–19 keep the zeros set by SoftwdtItem.Factory.
		/// </summary>
		public const int SOFTWDT_ID_SMS_1 = 0;
		public const int SOFTWDT_ID_CALL_1 = 1;
		private const int SOFTWDT_ID_PPP_1 = 2;
		private const int SOFTWDT_ID_MI_1 = 3;
		private const int SOFTWDT_ID_SMS_2 = 8;
		private const int SOFTWDT_ID_CALL_2 = 9;
		private const int SOFTWDT_ID_PPP_2 = 10;
		private const int SOFTWDT_ID_MI_2 = 11;
		private const int SOFTWDT_ID_ETH = 16;

		private byte[] _reserved;
		private string _phone1;
		private string _phone2;

		private SoftwdtItem[] _items;

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		public string Phone1
		{
			get { return _phone1; }
			set { _phone1 = value; }
		}

		public string Phone2
		{
			get { return _phone2; }
			set { _phone2 = value; }
		}

		public SoftwdtItem[] Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public DeviceBlockSoftwdt()
			: base(DeviceBlockBaseTyp.Softwdt)
		{
			Reserved = new byte[RESERVED_SIZE];
			// The item count 20 appears as a literal in every loop of this class. The image is 1 +
			// 15 + 16 + 16 + 20 × 16 = 368 bytes.
			Items = new SoftwdtItem[20];
			for (int i = 0; i < 20; i++)
			{
				Items[i] = new SoftwdtItem();
			}
		}

		protected override void OnFactory()
		{
			Reserved = new byte[RESERVED_SIZE];

			Phone1 = "";
			Phone2 = "";
			// Every item is reset first, so slots without a default below end up zero instead of
			// keeping old values.
			for (int i = 0; i < 20; i++)
			{
				Items[i].Factory();
			}
			// PRIMARY
			Items[SOFTWDT_ID_SMS_1].Time = 180;
			Items[SOFTWDT_ID_SMS_1].Value = 30;

			Items[SOFTWDT_ID_CALL_1].Time = 360;
			Items[SOFTWDT_ID_CALL_1].Value = 60;

			Items[SOFTWDT_ID_PPP_1].Time = 180;
			Items[SOFTWDT_ID_PPP_1].Value = 60;

			Items[SOFTWDT_ID_MI_1].Time = 60;
			Items[SOFTWDT_ID_MI_1].Value = 500000;

			// BACKUP
			Items[SOFTWDT_ID_SMS_2].Time = 60;
			Items[SOFTWDT_ID_SMS_2].Value = 60;

			Items[SOFTWDT_ID_CALL_2].Time = 60;
			Items[SOFTWDT_ID_CALL_2].Value = 60;

			Items[SOFTWDT_ID_PPP_2].Time = 60;
			Items[SOFTWDT_ID_PPP_2].Value = 60;

			Items[SOFTWDT_ID_MI_2].Time = 60;
			Items[SOFTWDT_ID_MI_2].Value = 500000;

			// ETHERNET
			Items[SOFTWDT_ID_ETH].Time = 60;
			Items[SOFTWDT_ID_ETH].Value = 10000000;
        }

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(Version);
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			bl.AddString(Phone1, PHONE_SIZE);
			bl.AddString(Phone2, PHONE_SIZE);

			for (int i = 0; i < 20; i++)
			{
				bl.AddBuffer(Items[i].Buffer);
			}

			return bl.Buffer;
        }

		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();
			Reserved = bl.GetBuffer(RESERVED_SIZE);

			Phone1 = bl.GetString(PHONE_SIZE, null);
			Phone2 = bl.GetString(PHONE_SIZE, null);

			for (int i = 0; i < 20; i++)
			{
				// Item i is parsed from byte 48 + 16 × i onward. For example, item 16 starts at
				// byte 304.
				Items[i].Buffer = bl.GetBuffer(SoftwdtItem.TOTAL_SIZE);
			}

			return true;
        }

		/// <summary>
		/// This test runs the other way from the usual minimum-version check. On STEMAX_SX810 with
		/// VerProcRev equal to 1, a known firmware that is not below 1.9.1 marks the block
		/// unsupported, while older or unknown firmware keeps it supported. Every other device type
		/// is supported.
		/// </summary>
		protected override void OnSetVerDevice()
		{
			if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
			{
				if (IsVerKnown())
				{
					if (VerProcRev == 1)
					{
						if (!IsVerBelow(1, 9, 1))
						{
							IsSupportedByFirmware = false;
							return;
						}
					}
				}
				IsSupportedByFirmware = true;
				return;
			}

			IsSupportedByFirmware = true;
		}
    }
}
