using System;
using System.Windows;

namespace SolteRex.Charting
{
	/// <summary>
	/// Common interface for datasources producing IPoints.
	/// </summary>
	public interface IPointDataSource
	{
		event EventHandler DataChanged;

		/// <summary>
		/// Takes a context DependencyObject, matching IPointEnumerator.ApplyMappings, which applies
		/// mappings to such an object.
		/// </summary>
		IPointEnumerator GetEnumerator(DependencyObject context);
	}
}
