/*
 * A chart bound to one point data source that announces when its data changes.
 */
using System;

namespace SolteRex.Charting
{
	public interface IOneDimensionalChart
	{
		IPointDataSource DataSource { get; set; }

		event EventHandler DataChanged;
	}
}
