/*
 * Serializes an SMS settings block: a version byte, two flag bytes, reserved padding and four
 * fixed-width phone strings. OnRead and OnWrite walk the same field order, and OnFactory blanks
 * every phone slot.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
namespace SolteRex
{
    public class DeviceBlockSms : DeviceBlockBase
    {
		private const int RESERVED_SIZE = 13;
		/// <summary>
		/// Every phone string takes 16 bytes. With the 16-byte header (1 + 1 + 1 + 13), the image
		/// is 16 + 4 × 16 = 80 bytes.
		/// </summary>
		public const int PHONE_SIZE = 16;
		private const int PHONE_COUNT = 2;
		private const int PHONE_USER_COUNT = 2;

		private byte _flag;
		private byte _flagUsers;
		private byte[] _reserved;
		private string[] _phone;
		private string[] _phoneUser;

		public byte Flag
		{
			get { return _flag; }
			set { _flag = value; }
		}

		public byte FlagUsers
		{
			get { return _flagUsers; }
			set { _flagUsers = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		public string[] Phone
		{
			get { return _phone; }
			set { _phone = value; }
		}

		public string[] PhoneUser
		{
			get { return _phoneUser; }
			set { _phoneUser = value; }
		}

		public DeviceBlockSms()
            : base(DeviceBlockBaseTyp.Sms)
        {
			// Phone and PhoneUser are allocated here because OnFactory and OnWrite only fill slots
			// that already exist.
			Reserved = new byte[RESERVED_SIZE];
			Phone = new string[PHONE_COUNT];
			PhoneUser = new string[PHONE_USER_COUNT];
			FlagUsers = 0;
        }

		protected override void OnFactory()
        {
			Reserved = new byte[RESERVED_SIZE];

			Flag = 0;
			FlagUsers = 0;
			for (int i = 0; i < PHONE_COUNT; i++)
			{
				Phone[i] = "";
			}
			for (int i = 0; i < PHONE_USER_COUNT; i++)
			{
				PhoneUser[i] = "";
			}
        }

		protected override byte[] OnRead()
        {
			ByteList bl = new ByteList();

			bl.AddByte8(Version);
			// For these three device types the flag is forced to 0 before it is written. The
			// assignment also changes the Flag property itself, so a value set by the caller does
			// not survive a read.
			if ((TypDevice == MirevelDeviceTyp.Mirag_DT_01) || (TypDevice == MirevelDeviceTyp.Mirag_DT_02) || (TypDevice == MirevelDeviceTyp.Mirag_DT_03))
			{
				Flag = 0;
			}
			bl.AddByte8(Flag);
			bl.AddByte8(FlagUsers);
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);
			for (int i = 0; i < PHONE_COUNT; i++)
			{
				bl.AddString(Phone[i], PHONE_SIZE);
			}
			for (int i = 0; i < PHONE_USER_COUNT; i++)
			{
				bl.AddString(PhoneUser[i], PHONE_SIZE);
			}

			return bl.Buffer;
        }

		protected override bool OnWrite(byte[] buffer)
        {
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();
			Flag = bl.GetByte8();
			FlagUsers = bl.GetByte8();
			Reserved = bl.GetBuffer(RESERVED_SIZE);
			for (int i = 0; i < PHONE_COUNT; i++)
			{
				// Phones are parsed in the order Read writes them: both Phone entries first, then
				// both PhoneUser entries.
				Phone[i] = bl.GetString(PHONE_SIZE, null);
			}
			for (int i = 0; i < PHONE_USER_COUNT; i++)
			{
				PhoneUser[i] = bl.GetString(PHONE_SIZE, null);
			}

			return true;
        }
    }
}
