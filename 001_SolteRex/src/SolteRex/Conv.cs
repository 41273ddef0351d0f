using System;
using System.Globalization;
using System.Text;


namespace SolteRex
{
	/// <summary>
	/// Conversions between bytes, bits, nibbles, characters and text. Text bytes are Windows-1251,
	/// the code page of the panels.
	/// </summary>
	public static class Conv
	{
		private static readonly Encoding _encoding = Encoding.GetEncoding(1251);


		public static bool GetBit(byte value, int bit)
		{
			return (value & (1 << bit)) != 0;
		}


		public static byte SetBit(byte value, int bit, bool state)
		{
			return state ? (byte)(value | (1 << bit)) : (byte)(value & ~(1 << bit));
		}


		public static byte GetHigh(ushort value)
		{
			return (byte)(value >> 8);
		}


		public static byte GetLow(ushort value)
		{
			return (byte)value;
		}


		public static ushort SetHigh(ushort value, byte high)
		{
			return (ushort)((value & 0x00FF) | (high << 8));
		}


		public static ushort SetLow(ushort value, byte low)
		{
			return (ushort)((value & 0xFF00) | low);
		}


		public static byte GetHighTetr(byte value)
		{
			return (byte)(value >> 4);
		}


		public static byte GetLowTetr(byte value)
		{
			return (byte)(value & 0x0F);
		}


		public static byte SetHighTetr(byte value, byte tetr)
		{
			return (byte)((value & 0x0F) | ((tetr & 0x0F) << 4));
		}


		public static byte SetLowTetr(byte value, byte tetr)
		{
			return (byte)((value & 0xF0) | (tetr & 0x0F));
		}


		public static char ByteToChar(byte value)
		{
			return _encoding.GetString(new byte[] { value })[0];
		}


		public static byte CharToByte(char value)
		{
			return _encoding.GetBytes(new char[] { value })[0];
		}


		/// <summary>
		/// Bytes as text. With no replacement the text ends at the first zero byte; with one,
		/// every control character (below 0x20) is replaced by it, as in a dump.
		/// </summary>
		public static string BufferToString(byte[] buffer, string replacement = null)
		{
			var sb = new StringBuilder();

			foreach (byte b in buffer)
			{
				if (replacement == null)
				{
					if (b == 0)
					{
						break;
					}

					sb.Append(ByteToChar(b));
				}
				else
				{
					sb.Append(b < 0x20 ? replacement : ByteToChar(b).ToString());
				}
			}

			return sb.ToString();
		}


		/// <summary>
		/// Bytes as hexadecimal text, two upper-case digits a byte, joined by the separator:
		/// {0x01, 0xAB} gives "01AB", or "01 AB" with " ".
		/// </summary>
		public static string BufferToAscii(byte[] buffer, string separator = "")
		{
			var sb = new StringBuilder();

			for (int i = 0; i < buffer.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(separator);
				}

				sb.Append(buffer[i].ToString("X2"));
			}

			return sb.ToString();
		}


		/// <summary>
		/// Hexadecimal text back to bytes; spaces are skipped, an odd last digit is dropped.
		/// </summary>
		public static byte[] AsciiToBuffer(string text)
		{
			text = text.Replace(" ", "");
			var buffer = new byte[text.Length / 2];

			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
			}

			return buffer;
		}


		/// <summary>
		/// A number as the settings windows show it: no trailing zeros, a point as separator.
		/// </summary>
		public static string DoubleToStr(double value)
		{
			return value.ToString("0.##########", CultureInfo.InvariantCulture);
		}
	}
}
