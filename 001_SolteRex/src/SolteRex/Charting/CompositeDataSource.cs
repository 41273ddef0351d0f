using System;
using System.Windows;

namespace SolteRex.Charting
{
	/// <summary>
	/// Joins several point sources into one: the n-th point is made by letting every source
	/// write its coordinates of its n-th point, in the order given. The points end with the
	/// shortest source.
	/// </summary>
	public class CompositeDataSource : IPointDataSource
	{
		private readonly IPointDataSource[] _dataSources;

		/// <summary>
		/// Fires when any of the joined sources changes.
		/// </summary>
		public event EventHandler DataChanged;

		public CompositeDataSource(params IPointDataSource[] dataSources)
		{
			if (dataSources == null)
				throw new ArgumentNullException("dataSources");
			_dataSources = dataSources;
			foreach (IPointDataSource dataSource in _dataSources)
				dataSource.DataChanged += DataSource_DataChanged;
		}

		public IPointEnumerator GetEnumerator(DependencyObject context)
		{
			IPointEnumerator[] enumerators = new IPointEnumerator[_dataSources.Length];
			for (int i = 0; i < _dataSources.Length; i++)
				enumerators[i] = _dataSources[i].GetEnumerator(context);
			return new Enumerator(enumerators);
		}

		private void DataSource_DataChanged(object sender, EventArgs e)
		{
			EventHandler handler = DataChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private sealed class Enumerator : IPointEnumerator
		{
			private readonly IPointEnumerator[] _enumerators;

			public Enumerator(IPointEnumerator[] enumerators)
			{
				_enumerators = enumerators;
			}

			/// <summary>
			/// Every enumerator is moved, so they stay in step; true only while all have a point.
			/// </summary>
			public bool MoveNext()
			{
				bool result = true;
				foreach (IPointEnumerator enumerator in _enumerators)
					result &= enumerator.MoveNext();
				return result;
			}

			public void GetCurrent(ref Point p)
			{
				foreach (IPointEnumerator enumerator in _enumerators)
					enumerator.GetCurrent(ref p);
			}

			public void ApplyMappings(DependencyObject target)
			{
				foreach (IPointEnumerator enumerator in _enumerators)
					enumerator.ApplyMappings(target);
			}

			public void Dispose()
			{
				foreach (IPointEnumerator enumerator in _enumerators)
					enumerator.Dispose();
			}
		}
	}
}
