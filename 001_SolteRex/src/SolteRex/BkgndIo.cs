/*
 * Declares two modes with default values MonitorTab = 0 and PartiteTab = 1.
 */
using System.Windows;

namespace SolteRex
{
	//Назначение тестирования
	public enum BkgndIoMode
	{
		MonitorTab,
		PartiteTab
	}
}
