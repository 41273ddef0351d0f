namespace SolteRex.Charting
{
	/// <summary>
	/// Common interface for plotter elements.
	/// </summary>
	public interface IPlotterElement
	{
		void OnPlotterAttached(Plotter plotter);
		void OnPlotterDetaching(Plotter plotter);

		Plotter Plotter { get; }
	}
}
