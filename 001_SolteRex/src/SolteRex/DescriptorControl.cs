/*
 * Declares a callback type taking just the sending object and returning nothing.
 */
using System.Windows.Controls;

namespace SolteRex
{
	public delegate void ComboWithCheckboxesHandler(object sender);
}
