namespace SolteRex
{
	/// <summary>
	/// An object that is sent to and read from a panel as a block of bytes.
	/// </summary>
	public interface IMarshalBuffer
	{
		byte[] ToBuffer();

		void FromBuffer(byte[] buffer);
	}
}
