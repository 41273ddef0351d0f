/*
 * Lists nine device tree item kinds; Unknow is first, so it has value 0.
 */
namespace SolteRex
{
	public enum DeviceTreeItemTyp
	{
		Unknow,
		Sti,
		Razdel,
		Rcd,
		GroupRele,
		Slot,
		Module,
		Ifaces,
		Diagnostics
	}
}
