using System;
using System.Collections.Generic;
using System.Text;


namespace SolteRex
{
	/// <summary>
	/// Builds a block of bytes (Add*) or reads one from the start with a cursor (Get*), as the
	/// panel blocks are laid out. Text is Windows-1251, floats are IEEE 754 singles,
	/// little-endian. Reading past the end gives zeros, so a shorter answer of a panel (e.g. the
	/// 9-byte version block) reads with its missing fields zero.
	/// </summary>
	public class ByteList
	{
		private static readonly Encoding _encoding = Encoding.GetEncoding(1251);

		private readonly List<byte> _data;


		/// <summary>
		/// Position of the next byte that a Get* reads.
		/// </summary>
		public int Offset { get; set; }

		public int Count
		{
			get { return _data.Count; }
		}

		public int Length
		{
			get { return _data.Count; }
		}

		public byte[] Buffer
		{
			get { return _data.ToArray(); }
		}


		public ByteList()
		{
			_data = new List<byte>();
			Offset = 0;
		}


		public ByteList(byte[] buffer) : this()
		{
			_data.AddRange(buffer);
		}


		public void AddByte8(int value)
		{
			_data.Add((byte)value);
		}


		public void AddByte16(int value, Endianess endianess)
		{
			AddBuffer(Value((ushort)value, 2, endianess));
		}


		public void AddByte32(long value, Endianess endianess)
		{
			AddBuffer(Value((uint)value, 4, endianess));
		}


		public void AddFloat(float value)
		{
			var buffer = new byte[4];
			Mem.PutFloat(buffer, 0, value);
			AddBuffer(buffer);
		}


		public void AddBuffer(byte[] buffer)
		{
			_data.AddRange(buffer);
		}


		/// <summary>
		/// Exactly size bytes: the buffer cut, or padded with zeros (a null buffer gives zeros).
		/// </summary>
		public void AddBufferLimited(byte[] buffer, int size)
		{
			var limited = new byte[size];

			if (buffer != null)
			{
				Array.Copy(buffer, limited, Math.Min(buffer.Length, size));
			}

			_data.AddRange(limited);
		}


		/// <summary>
		/// The text in size bytes (Windows-1251), cut or padded with zeros.
		/// </summary>
		public void AddString(string text, int size)
		{
			AddBufferLimited(_encoding.GetBytes(text ?? ""), size);
		}


		/// <summary>
		/// The text in size bytes in the system's default code page, cut or padded with zeros.
		/// </summary>
		public void AddStringEncodingDefault(string text, int size)
		{
			AddBufferLimited(Encoding.Default.GetBytes(text ?? ""), size);
		}


		public byte GetByte8()
		{
			byte value = Offset < _data.Count ? _data[Offset] : (byte)0;
			Offset++;
			return value;
		}


		public ushort GetByte16(Endianess endianess)
		{
			return (ushort)GetValue(2, endianess);
		}


		public uint GetByte32(Endianess endianess)
		{
			return (uint)GetValue(4, endianess);
		}


		public ulong GetByte64(Endianess endianess)
		{
			return GetValue(8, endianess);
		}


		public float GetFloat()
		{
			return Mem.GetFloat(GetBuffer(4), 0);
		}


		/// <summary>
		/// The next size bytes; 0 takes all the bytes that are left.
		/// </summary>
		public byte[] GetBuffer(int size)
		{
			if (size == 0)
			{
				size = Math.Max(_data.Count - Offset, 0);
			}

			var buffer = new byte[size];
			int available = Math.Min(size, Math.Max(_data.Count - Offset, 0));

			if (available > 0)
			{
				_data.CopyTo(Offset, buffer, 0, available);
			}

			Offset += size;
			return buffer;
		}


		/// <summary>
		/// Text from the next size bytes (Windows-1251), up to the first zero byte; with trim, the
		/// characters of trim are also removed from its end. Size 0 reads up to the next zero byte
		/// and leaves Offset on it.
		/// </summary>
		public string GetString(int size, string trim = null)
		{
			if (size == 0)
			{
				int end = Offset < _data.Count ? _data.IndexOf(0, Offset) : -1;
				size = (end < 0 ? _data.Count : end) - Offset;
				if (size <= 0)
				{
					return "";
				}
			}
			byte[] buffer = GetBuffer(size);
			int length = Array.IndexOf(buffer, (byte)0);
			string text = _encoding.GetString(buffer, 0, length < 0 ? buffer.Length : length);
			return trim == null ? text : text.TrimEnd(trim.ToCharArray());
		}


		private static byte[] Value(ulong value, int size, Endianess endianess)
		{
			var buffer = new byte[size];

			for (int i = 0; i < size; i++)
			{
				buffer[endianess == Endianess.Little ? i : size - 1 - i] = (byte)(value >> (8 * i));
			}

			return buffer;
		}


		private ulong GetValue(int size, Endianess endianess)
		{
			byte[] buffer = GetBuffer(size);
			ulong value = 0;

			for (int i = 0; i < size; i++)
			{
				value |= (ulong)buffer[endianess == Endianess.Little ? i : size - 1 - i] << (8 * i);
			}

			return value;
		}
	}
}
