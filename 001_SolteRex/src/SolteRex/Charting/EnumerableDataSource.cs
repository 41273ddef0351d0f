using System;
using System.Collections.Generic;
using System.Windows;

namespace SolteRex.Charting
{
	/// <summary>
	/// Point source over a sequence of values. The X and Y mappings turn a value into that
	/// coordinate; a coordinate without a mapping is left as it was, so a source mapped to X and
	/// one mapped to Y are joined into points by CompositeDataSource. The sequence is read anew
	/// on every enumeration, so changes to its values show on the next redraw.
	/// </summary>
	public class EnumerableDataSource<T> : IPointDataSource
	{
		private readonly IEnumerable<T> _data;
		private Func<T, double> _xMapping;
		private Func<T, double> _yMapping;

		/// <summary>
		/// Fires when a mapping is set.
		/// </summary>
		public event EventHandler DataChanged;

		public EnumerableDataSource(IEnumerable<T> data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			_data = data;
		}

		public void SetXMapping(Func<T, double> mapping)
		{
			if (mapping == null)
				throw new ArgumentNullException("mapping");
			_xMapping = mapping;
			OnDataChanged();
		}

		public void SetYMapping(Func<T, double> mapping)
		{
			if (mapping == null)
				throw new ArgumentNullException("mapping");
			_yMapping = mapping;
			OnDataChanged();
		}

		public IPointEnumerator GetEnumerator(DependencyObject context)
		{
			return new Enumerator(this);
		}

		private void OnDataChanged()
		{
			EventHandler handler = DataChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private sealed class Enumerator : IPointEnumerator
		{
			private readonly EnumerableDataSource<T> _source;
			private readonly IEnumerator<T> _enumerator;

			public Enumerator(EnumerableDataSource<T> source)
			{
				_source = source;
				_enumerator = source._data.GetEnumerator();
			}

			public bool MoveNext()
			{
				return _enumerator.MoveNext();
			}

			public void GetCurrent(ref Point p)
			{
				T value = _enumerator.Current;
				if (_source._xMapping != null)
					p.X = _source._xMapping(value);
				if (_source._yMapping != null)
					p.Y = _source._yMapping(value);
			}

			/// <summary>
			/// This source maps values to coordinates only: there is nothing to set on the target.
			/// </summary>
			public void ApplyMappings(DependencyObject target)
			{
			}

			public void Dispose()
			{
				_enumerator.Dispose();
			}
		}
	}
}
