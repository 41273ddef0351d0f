/*
 * Serializes one network point's settings into a 64-byte image and parses them back through the
 * Buffer property. The image holds a float balance, fixed-width strings for the USSD fields, PIN
 * and phone, and reserved bytes. Factory chooses the default PIN from the device type.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
namespace SolteRex
{
	public class MirevelNetworkPoint
	{
		public const int USSD_SIZE = 16;
		public const int PIN_SIZE = 5;
		public const int PHONE_SIZE = 16;
		private const int RESERVED_SIZE = 7;
		/// <summary>
		/// The image is 4 (float) + 16 + 5 + 16 + 16 + 7 = 64 bytes, in the order Read writes the
		/// fields.
		/// </summary>
		public const int TOTAL_SIZE = 64;

		private float _balance;
		private string _ussd;
		private string _pin;
		private string _phone;
		private string _ussdSelfNumber;
		private byte[] _reserved;

		//Установка и получение баланса
		public float Balance
		{
			get { return _balance; }
			set { _balance = value; }
		}

		public string Ussd
		{
			get { return _ussd; }
			set { _ussd = value; }
		}

		public string Pin
		{
			get { return _pin; }
			set { _pin = value; }
		}

		public string Phone
		{
			get { return _phone; }
			set { _phone = value; }
		}

		public string UssdSelfNumber
		{
			get
			{
				// A null value is replaced by "" on the first read, so Read and XML serialization
				// never see null here. Setting null is allowed and is undone by the next get.
				if (_ussdSelfNumber == null)
				{
					_ussdSelfNumber = "";
				}
				return _ussdSelfNumber;
			}
			set { _ussdSelfNumber = value; }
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

		public MirevelNetworkPoint()
		{
			Reserved = new byte[RESERVED_SIZE];
		}

		public void Factory(MirevelDeviceTyp typDev)
		{
			Reserved = new byte[RESERVED_SIZE];

			Balance = 0f;
			Ussd = "";
			// The listed device types get an empty default PIN, and all other types get "9999".
			if ((typDev == MirevelDeviceTyp.Mirag_A4_02) || (typDev == MirevelDeviceTyp.Mirag_A4_03)
			    || (typDev == MirevelDeviceTyp.Mirag_A8_01) || (typDev == MirevelDeviceTyp.Mirag_A8_03)
			    || (typDev == MirevelDeviceTyp.Mirag_A4_04) || (typDev == MirevelDeviceTyp.Mirag_A8_04)
			    || (typDev == MirevelDeviceTyp.Mirag_A8_05))
			{
				Pin = "";
			}
			else
			{
				Pin = "9999";
			}
			Phone = "";
			UssdSelfNumber = "";
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			bl.AddFloat(Balance);
			bl.AddString(Ussd, USSD_SIZE);
			bl.AddString(Pin, PIN_SIZE);
			bl.AddString(Phone, PHONE_SIZE);
			bl.AddString(UssdSelfNumber, USSD_SIZE);
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Balance = bl.GetFloat();
			Ussd = bl.GetString(USSD_SIZE, null);
			Pin = bl.GetString(PIN_SIZE, null);
			Phone = bl.GetString(PHONE_SIZE, null);
			// UssdSelfNumber comes after Phone even though it uses USSD_SIZE like Ussd. This order
			// must match Read.
			UssdSelfNumber = bl.GetString(USSD_SIZE, null);
			Reserved = bl.GetBuffer(RESERVED_SIZE);
		}
    }
}
