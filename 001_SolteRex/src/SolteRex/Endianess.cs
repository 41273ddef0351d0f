namespace SolteRex
{
	/// <summary>
	/// Byte order of a multi-byte value in a buffer. The panels are little-endian; some file
	/// formats (packed time, Xmodem CRC) are big-endian.
	/// </summary>
	public enum Endianess
	{
		Little,
		Big
	}
}
