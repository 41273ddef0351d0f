using System;
using System.Collections.Generic;
using System.Windows;

namespace SolteRex.Charting
{
	/// <summary>
	/// Is a filter that changes original points list.
	/// </summary>
	public interface IPointsFilter
	{
		event EventHandler Changed;

		/// <summary>
		/// Gets sorted by x coord enumerable of points and produces sorted by x filtered list of points.
		/// </summary>
		/// <returns>Filtered points.</returns>
		List<Point> Filter(List<Point> points);
		void SetScreenRect(Rect screenRect);
	}
}
