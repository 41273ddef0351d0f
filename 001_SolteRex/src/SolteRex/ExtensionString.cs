using System;
using System.Globalization;
using System.Text;


namespace SolteRex
{
	/// <summary>
	/// String helpers. The number conversions take what a user typed: surrounding spaces are
	/// ignored, a "0x" prefix is allowed with base 16, and text that is not a number gives 0.
	/// </summary>
	public static class ExtensionString
	{
		private static ulong ToULongEx(string text, int numBase, ulong max)
		{
			try
			{
				text = (text ?? "").Trim();

				if (numBase == 16 && text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				{
					text = text.Substring(2);
				}

				bool negative = text.StartsWith("-");
				ulong value = Convert.ToUInt64(negative ? text.Substring(1) : text, numBase);

				if (negative)
				{
					return unchecked((ulong)-(long)value) & max;
				}

				return value > max ? 0 : value;
			}
			catch (Exception)
			{
				return 0;
			}
		}


		public static int ToIntEx(this string text, int numBase = 10)
		{
			return unchecked((int)(uint)ToULongEx(text, numBase, uint.MaxValue));
		}


		public static byte ToByteEx(this string text, int numBase = 10)
		{
			return (byte)ToULongEx(text, numBase, byte.MaxValue);
		}


		public static ushort ToUInt16Ex(this string text, int numBase = 10)
		{
			return (ushort)ToULongEx(text, numBase, ushort.MaxValue);
		}


		public static uint ToUInt32Ex(this string text, int numBase = 10)
		{
			return (uint)ToULongEx(text, numBase, uint.MaxValue);
		}


		/// <summary>
		/// A point or a comma as the decimal separator; 0 when the text is not a number.
		/// </summary>
		public static double ToDoubleEx(this string text)
		{
			double value;
			return double.TryParse((text ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
		}


		public static float ToFloatEx(this string text)
		{
			return (float)ToDoubleEx(text);
		}


		public static string[] SplitEx(this string text, string separator)
		{
			return text.Split(new string[] { separator }, StringSplitOptions.None);
		}


		/// <summary>
		/// The text as bytes in the panels' code page (Windows-1251).
		/// </summary>
		public static byte[] ToBufferEx(this string text)
		{
			return Encoding.GetEncoding(1251).GetBytes(text ?? "");
		}


		/// <summary>
		/// Removes the prefix, as often as it repeats at the start.
		/// </summary>
		public static string TrimStart(this string text, string prefix)
		{
			while (!string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, StringComparison.Ordinal))
			{
				text = text.Substring(prefix.Length);
			}

			return text;
		}


		/// <summary>
		/// Removes the suffix, as often as it repeats at the end.
		/// </summary>
		public static string TrimEnd(this string text, string suffix)
		{
			while (!string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, StringComparison.Ordinal))
			{
				text = text.Substring(0, text.Length - suffix.Length);
			}

			return text;
		}


		/// <summary>
		/// The text between the first "from" at or after pos and the next "to"; pos moves past
		/// "to". Null when either is missing (pos is then left as it was).
		/// </summary>
		public static string GetBetween(this string text, string from, string to, ref int pos)
		{
			int start = text.IndexOf(from, pos, StringComparison.Ordinal);

			if (start < 0)
			{
				return null;
			}

			start += from.Length;
			int end = text.IndexOf(to, start, StringComparison.Ordinal);

			if (end < 0)
			{
				return null;
			}

			pos = end + to.Length;
			return text.Substring(start, end - start);
		}
	}
}
