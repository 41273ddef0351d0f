/*
 * Callback type passing a MenuItem sender, a context menu operation and a PartiteBaseControl.
 */
using System.Windows.Controls;

namespace ValsaNex
{
	public delegate void PartiteContexMenuItemClick(MenuItem sender, PartiteContextMenuOperation oper, PartiteBaseControl item);
}
