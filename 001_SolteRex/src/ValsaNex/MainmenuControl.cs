/*
 * Main menu operations; CreateDevice is 0, and the handler receives only the chosen operation.
 */
namespace ValsaNex
{
	public enum MainMenuOperation
	{
		CreateDevice,
		ListDevice,
		Exit,
		Config,
		About,
		Help,
        WriteConf,
        ReadConf,
        Reboot
	}

	public delegate void MainMenuHandler(MainMenuOperation operation);
}
