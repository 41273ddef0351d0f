using System.Windows;
using System.Windows.Controls;

namespace SolteRex.Charting
{
	/// <summary>
	/// Chart title: its content is shown centred and in bold.
	/// </summary>
	public class Header : ContentControl
	{
		public Header()
		{
			HorizontalAlignment = HorizontalAlignment.Center;
			FontWeight = FontWeights.Bold;
		}
	}
}
