using System;


namespace SolteRex
{
	/// <summary>
	/// Byte array helpers: copies, resizing and multi-byte values at an index in a given byte
	/// order. The Push/Pop forms move the index past the value.
	/// </summary>
	public static class Mem
	{
		public static byte[] Clone(byte[] buffer)
		{
			return (byte[])buffer.Clone();
		}


		public static byte[] Clone(this byte[] buffer, int index, int size)
		{
			var result = new byte[size];
			Array.Copy(buffer, index, result, 0, size);
			return result;
		}


		/// <summary>
		/// True when both hold the same bytes.
		/// </summary>
		public static bool Compare(byte[] first, byte[] second)
		{
			if (first == null || second == null)
			{
				return first == second;
			}

			if (first.Length != second.Length)
			{
				return false;
			}

			for (int i = 0; i < first.Length; i++)
			{
				if (first[i] != second[i])
				{
					return false;
				}
			}

			return true;
		}


		public static byte[] Concat(byte[] first, byte[] second)
		{
			var result = new byte[first.Length + second.Length];
			Array.Copy(first, 0, result, 0, first.Length);
			Array.Copy(second, 0, result, first.Length, second.Length);
			return result;
		}


		/// <summary>
		/// Copies size bytes of src from srcIndex into dst at dstIndex; where src ends first, only
		/// the bytes it has (the last packet of Sbin.GetBlock, the rest of it stays zero).
		/// </summary>
		public static void Copy(byte[] dst, int dstIndex, byte[] src, int srcIndex, int size)
		{
			Array.Copy(src, srcIndex, dst, dstIndex, Math.Max(0, Math.Min(size, src.Length - srcIndex)));
		}


		/// <summary>
		/// Copies all of src into dst at dstIndex; a null src copies nothing.
		/// </summary>
		public static void Copy(byte[] dst, int dstIndex, byte[] src)
		{
			if (src != null)
			{
				Array.Copy(src, 0, dst, dstIndex, src.Length);
			}
		}


		/// <summary>
		/// Copies src into the start of dst, as much as fits.
		/// </summary>
		public static void Copy(byte[] dst, byte[] src)
		{
			Array.Copy(src, 0, dst, 0, Math.Min(src.Length, dst.Length));
		}


		public static void Copy(byte[] dst, byte[] src, int size)
		{
			Array.Copy(src, 0, dst, 0, size);
		}


		/// <summary>
		/// A positive count adds that many zero bytes in front (the data moves right), a negative
		/// count adds them at the end: {1, 2} with 1 gives {0, 1, 2}, with -1 gives {1, 2, 0}.
		/// </summary>
		public static byte[] Resize(byte[] buffer, int count)
		{
			var result = new byte[buffer.Length + Math.Abs(count)];
			Array.Copy(buffer, 0, result, count > 0 ? count : 0, buffer.Length);
			return result;
		}


		public static byte[] Reverse(byte[] buffer)
		{
			var result = (byte[])buffer.Clone();
			Array.Reverse(result);
			return result;
		}


		/// <summary>
		/// A new array of size bytes, each set to value.
		/// </summary>
		public static byte[] Set(int size, int value)
		{
			var result = new byte[size];

			for (int i = 0; i < size; i++)
			{
				result[i] = (byte)value;
			}

			return result;
		}


		private static ulong Get(byte[] buffer, int index, int size, Endianess endianess)
		{
			ulong value = 0;

			for (int i = 0; i < size; i++)
			{
				int pos = endianess == Endianess.Little ? index + size - 1 - i : index + i;
				value = (value << 8) | buffer[pos];
			}

			return value;
		}


		private static void Put(byte[] buffer, int index, int size, ulong value, Endianess endianess)
		{
			for (int i = 0; i < size; i++)
			{
				int pos = endianess == Endianess.Little ? index + i : index + size - 1 - i;
				buffer[pos] = (byte)(value >> (8 * i));
			}
		}


		public static byte GetByte8(this byte[] buffer, int index)
		{
			return buffer[index];
		}


		public static ushort GetByte16(this byte[] buffer, int index, Endianess endianess = Endianess.Little)
		{
			return (ushort)Get(buffer, index, 2, endianess);
		}


		public static uint GetByte32(this byte[] buffer, int index, Endianess endianess = Endianess.Little)
		{
			return (uint)Get(buffer, index, 4, endianess);
		}


		public static int GetSByte32(this byte[] buffer, int index, Endianess endianess = Endianess.Little)
		{
			return (int)Get(buffer, index, 4, endianess);
		}


		public static ulong GetByte64(this byte[] buffer, int index, Endianess endianess = Endianess.Little)
		{
			return Get(buffer, index, 8, endianess);
		}


		public static void PutByte8(byte[] buffer, int index, int value)
		{
			buffer[index] = (byte)value;
		}


		public static void PutByte16(byte[] buffer, int index, ushort value, Endianess endianess = Endianess.Little)
		{
			Put(buffer, index, 2, value, endianess);
		}


		public static void PutByte32(byte[] buffer, int index, uint value, Endianess endianess = Endianess.Little)
		{
			Put(buffer, index, 4, value, endianess);
		}


		public static void PutByte64(byte[] buffer, int index, ulong value, Endianess endianess = Endianess.Little)
		{
			Put(buffer, index, 8, value, endianess);
		}


		/// <summary>
		/// IEEE 754 single, little-endian as the panels store it.
		/// </summary>
		public static float GetFloat(byte[] buffer, int index)
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(GetByte32(buffer, index)), 0);
		}


		public static void PutFloat(byte[] buffer, int index, float value)
		{
			PutByte32(buffer, index, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
		}


		public static double GetDouble(byte[] buffer, int index)
		{
			return BitConverter.Int64BitsToDouble((long)GetByte64(buffer, index));
		}


		public static void PutDouble(byte[] buffer, int index, double value)
		{
			PutByte64(buffer, index, (ulong)BitConverter.DoubleToInt64Bits(value));
		}


		public static void PushByte8(byte[] buffer, ref int index, byte value)
		{
			buffer[index++] = value;
		}


		public static void PushByte16(byte[] buffer, ref int index, ushort value, Endianess endianess)
		{
			PutByte16(buffer, index, value, endianess);
			index += 2;
		}


		public static void PushByte32(byte[] buffer, ref int index, uint value, Endianess endianess)
		{
			PutByte32(buffer, index, value, endianess);
			index += 4;
		}


		public static byte PopByte8(byte[] buffer, ref int index)
		{
			return buffer[index++];
		}


		public static ushort PopByte16(byte[] buffer, ref int index, Endianess endianess)
		{
			ushort value = GetByte16(buffer, index, endianess);
			index += 2;
			return value;
		}


		public static uint PopByte32(byte[] buffer, ref int index, Endianess endianess)
		{
			uint value = GetByte32(buffer, index, endianess);
			index += 4;
			return value;
		}
	}
}
