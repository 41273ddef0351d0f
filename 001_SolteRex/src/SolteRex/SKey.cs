namespace SolteRex
{
	/// <summary>
	/// The XOR cipher of the panel protocols: each byte is XORed with the third byte of the key,
	/// and the key steps on after every byte (key = key * 1103515245 + 12345). Encoding and
	/// decoding are the same operation; the key is passed by reference so that a stream can be
	/// processed in pieces.
	/// </summary>
	public static class SKey
	{
		public static byte[] Encode(byte[] buffer, int index, int size, ref uint key)
		{
			byte[] result = (byte[])buffer.Clone();

			for (int i = index; i < index + size; i++)
			{
				result[i] ^= (byte)(key >> 16);
				key = unchecked(key * 1103515245 + 12345);
			}

			return result;
		}


		public static byte[] Decode(byte[] buffer, int index, int size, ref uint key)
		{
			return Encode(buffer, index, size, ref key);
		}


		public static byte[] Encode(byte[] buffer, ref uint key)
		{
			return Encode(buffer, 0, buffer.Length, ref key);
		}


		public static byte[] Decode(byte[] buffer, ref uint key)
		{
			return Encode(buffer, 0, buffer.Length, ref key);
		}
	}
}
