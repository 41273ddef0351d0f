namespace SolteRex
{
	/// <summary>
	/// CRC-8 of the 1-Wire bus (Dallas/Maxim): polynomial x^8 + x^5 + x^4 + 1, bits taken least
	/// significant first, initial value 0. Used for touch-memory keys and temperature sensor ids
	/// and for the RS-485 frames.
	/// </summary>
	public static class CRC8
	{
		public static byte Get(byte[] buffer, int index, int size)
		{
			byte crc = 0;

			for (int i = index; i < index + size; i++)
			{
				crc ^= buffer[i];

				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x01) != 0 ? (byte)((crc >> 1) ^ 0x8C) : (byte)(crc >> 1);
				}
			}

			return crc;
		}
	}
}
