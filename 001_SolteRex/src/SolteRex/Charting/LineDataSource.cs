/*
 * Holds parallel X and Y arrays of fixed capacity for charting.
 */
using System.Linq.Expressions;

using System.Windows;
	

namespace SolteRex.Charting
{
    public class LineDataSource
    {
		private int _capacity;

		public double[] X;
		public double[] Y;

		public int Capacity { get { return _capacity; } }

		public IPointDataSource Source
		{
			get
			{

				// Each read builds a fresh composite source, with X values as point x and Y values
				// as point y.
				EnumerableDataSource<double> dsX = new EnumerableDataSource<double>(X);
				dsX.SetXMapping(x => x);

				EnumerableDataSource<double> dsY = new EnumerableDataSource<double>(Y);
				dsY.SetYMapping(y => y);

				CompositeDataSource dsource = new CompositeDataSource(dsX, dsY);

				return dsource;
			}
		}

		/// <summary>
		/// Both arrays start zero-filled at the given length.
		/// </summary>
		public LineDataSource(int capacity)
		{
			_capacity = capacity;

			X = new double[capacity];
			Y = new double[capacity];
		}

    }
}
