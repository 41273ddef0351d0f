/*
 * Seven text edit filter modes; None is the default value 0.
 */
using System.Windows.Controls;

namespace SolteRex
{
	public enum TextEditFilter
	{
		None,
		Digits,
		Letters,
		DigitsAndLetter,
		Hex,
		Mask,
		Password
	}
}
