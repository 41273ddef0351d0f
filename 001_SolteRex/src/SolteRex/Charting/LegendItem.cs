using System.Windows.Controls;

namespace SolteRex.Charting
{
	/// <summary>
	/// One row of a chart legend; shows the brief text of its description.
	/// </summary>
	public class LegendItem : ContentControl
	{
		private Description _description;

		public LegendItem()
		{
		}

		public LegendItem(Description description)
		{
			Description = description;
		}

		public Description Description
		{
			get { return _description; }
			set
			{
				_description = value;
				Content = (value != null) ? value.Brief : null;
			}
		}
	}
}
