namespace SolteRex
{
	public enum MirevelOnline
	{
		/// <summary>
		/// Offline is 0, so an unset value reads as Offline.
		/// </summary>
		Offline,
		Exist,
		Online,
		Usb
	}

	public delegate void MirevelDeviceManagerPcnHandler(object sender, MirevelOnline online, object data, uint serial);
}
