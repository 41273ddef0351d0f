namespace SolteRex.Charting
{
	/// <summary>
	/// Text that describes a chart element, shown by its legend item.
	/// </summary>
	public class Description
	{
		private readonly string _brief;

		public Description(string brief)
		{
			_brief = brief;
		}

		/// <summary>
		/// Short text, e.g. the title of a line series.
		/// </summary>
		public string Brief
		{
			get { return _brief; }
		}
	}
}
