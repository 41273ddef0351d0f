/*
 * Declares a void callback type whose only argument is the sender object.
 */
using System.Windows.Controls;
using System.Windows;

namespace SolteRex
{
	public delegate void OutControlTacticChangedHandler(object sender);
}
