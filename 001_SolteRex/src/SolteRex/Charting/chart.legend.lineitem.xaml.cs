/*
 * Line legend item whose visual tree comes from its XAML; both constructors load it, and one also
 * passes a description to the base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SolteRex.Charting
{
	/// <summary>
	/// Interaction logic for LineLegendItem.xaml
	/// </summary>
	public partial class LineLegendItem : LegendItem
	{
		public LineLegendItem()
		{
			this.InitializeComponent();
		}

		public LineLegendItem(Description description)
			: base(description)
		{
			this.InitializeComponent();
		}
	}
}
