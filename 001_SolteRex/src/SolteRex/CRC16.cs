namespace SolteRex
{
	/// <summary>
	/// CRC-16 of the Msrv packets: polynomial 0x1021 taken most significant bit first, initial
	/// value 0xFFFF, no final XOR (CRC-16/CCITT-FALSE). The CRC follows the data it covers,
	/// little-endian.
	/// </summary>
	public static class CRC16
	{
		public static ushort Get(byte[] buffer, int index, int size)
		{
			ushort crc = 0xFFFF;

			for (int i = index; i < index + size; i++)
			{
				crc ^= (ushort)(buffer[i] << 8);

				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
				}
			}

			return crc;
		}


		/// <summary>
		/// Checks the CRC of size bytes from index against the two bytes after them; with write
		/// set, stores it there instead (and returns true).
		/// </summary>
		public static bool Check(byte[] buffer, int index, int size, bool write)
		{
			ushort crc = Get(buffer, index, size);

			if (write)
			{
				Mem.PutByte16(buffer, index + size, crc, Endianess.Little);
				return true;
			}

			return buffer.Length >= index + size + 2 && Mem.GetByte16(buffer, index + size, Endianess.Little) == crc;
		}
	}
}
