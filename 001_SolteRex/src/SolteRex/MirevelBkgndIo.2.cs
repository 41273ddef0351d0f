using System.Windows;

namespace SolteRex
{
	/// <summary>
	/// Carries only the DeviceBaseOperation, with no result or data.
	/// </summary>
	public delegate void MirevelMirevelBkgndIoHandler(DeviceBaseOperation oper);
}
