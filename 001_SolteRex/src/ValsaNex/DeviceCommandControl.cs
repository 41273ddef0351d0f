/*
 * Device command kinds with Unknow as 0, and a handler taking the operation and untyped data.
 */
namespace ValsaNex
{
	public enum DeviceCommandControlOperation
	{
		Unknow,
		ReadBase,
		WriteBase,
		WriteSbin,
		ResetConfig,
        CmdGuardOn,
        CmdGuardOff
	}

	public delegate void DeviceCommandControlHandler(DeviceCommandControlOperation oper, object data);
}
