using System;
using System.Linq;
using System.Windows;

namespace SolteRex.Charting
{
	/// <summary>
	/// Interface for enumerating points from IPointsDataSource.
	/// </summary>
	public interface IPointEnumerator : IDisposable
	{
		/// <summary>
		/// Moves to next element in <see cref="IPointEnumerator"/>.
		/// </summary>
		bool MoveNext();

		/// <summary>
		/// Gets current <see cref="Point"/> in context of <see cref="IPointDataSource"/>.
		/// </summary>
		/// <param name="p">Point object to write to.</param>
		void GetCurrent(ref Point p);

		/// <summary>
		/// Applies mappings of <see cref="IPointDataSource"/> to dependency object.
		/// </summary>
		/// <param name="target">Dependency object to which mappings should be applied.</param>
		void ApplyMappings(DependencyObject target);
	}
}
