/*
 * Draws a polyline through the points of an IPointDataSource, mapped to screen with the Viewport
 * of the Plotter it belongs to. Plotter calls OnPlotterAttached and OnPlotterDetaching as the
 * series enters or leaves its children. A change in the data source, or a new data source, redraws
 * the series and raises DataChanged. Brush and thickness are dependency properties marked
 * AffectsRender, so setting either redraws the line.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SolteRex.Charting
{
	/// <summary>
	/// Polyline through the points of its data source, drawn in the viewport of the plotter it
	/// is attached to. Nothing is drawn while it has no plotter or no data source.
	/// </summary>
	public class LineSeries : FrameworkElement, IPlotterElement, IOneDimensionalChart
	{
		/// <summary>
		/// Blue by default; Chart copies this brush into the legend item when the series is added.
		/// </summary>
		public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
			"LineBrush", typeof(Brush), typeof(LineSeries),
			new FrameworkPropertyMetadata(Brushes.Blue, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty LineThicknessProperty = DependencyProperty.Register(
			"LineThickness", typeof(double), typeof(LineSeries),
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

		private IPointDataSource _dataSource;
		private Plotter _plotter;

		public event EventHandler DataChanged;

		public Brush LineBrush
		{
			get { return (Brush)GetValue(LineBrushProperty); }
			set { SetValue(LineBrushProperty, value); }
		}

		public double LineThickness
		{
			get { return (double)GetValue(LineThicknessProperty); }
			set { SetValue(LineThicknessProperty, value); }
		}

		/// <summary>
		/// Name of the line, shown in the chart legend.
		/// </summary>
		public string Title { get; set; }

		public IPointDataSource DataSource
		{
			get { return _dataSource; }
			set
			{
				// Setting the same source again neither subscribes twice nor raises an event. The
				// old source is unsubscribed, so its changes no longer redraw this series.
				if (_dataSource == value)
					return;
				if (_dataSource != null)
					_dataSource.DataChanged -= DataSource_DataChanged;
				_dataSource = value;
				if (_dataSource != null)
					_dataSource.DataChanged += DataSource_DataChanged;
				// This also fires when the source is set to null; OnRender then draws nothing.
				OnDataChanged();
			}
		}

		public Plotter Plotter
		{
			get { return _plotter; }
		}

		public void OnPlotterAttached(Plotter plotter)
		{
			_plotter = plotter;
			// Redraws so the line appears in the new plotter's viewport.
			InvalidateVisual();
		}

		public void OnPlotterDetaching(Plotter plotter)
		{
			// No redraw is requested here. Any later render draws nothing until a plotter attaches
			// again.
			_plotter = null;
		}

		private void DataSource_DataChanged(object sender, EventArgs e)
		{
			OnDataChanged();
		}

		private void OnDataChanged()
		{
			InvalidateVisual();
			EventHandler handler = DataChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (_plotter == null || _dataSource == null)
				return;

			StreamGeometry geometry = new StreamGeometry();
			using (StreamGeometryContext context = geometry.Open())
			using (IPointEnumerator enumerator = _dataSource.GetEnumerator(this))
			{
				// One point is reused for all points, so a coordinate that the enumerator does not
				// write keeps its earlier value.
				Point point = new Point();
				bool first = true;
				while (enumerator.MoveNext())
				{
					enumerator.GetCurrent(ref point);
					// RenderSize equals the plotter's area, because Plotter arranges every child
					// over its whole area. With Visible (0,0,10,10) and a size of 200×100, data
					// (5,2) becomes (5·200/10, 100 − 2·100/10) = (100, 80).
					Point screen = _plotter.Viewport.DataToScreen(point, RenderSize);
					if (first)
					{
						// The first point opens an unfilled, open figure. A source with one point
						// draws no segment, and an empty source draws nothing.
						context.BeginFigure(screen, false, false);
						first = false;
					}
					else
					{
						context.LineTo(screen, true, false);
					}
				}
			}
			geometry.Freeze();
			drawingContext.DrawGeometry(null, new Pen(LineBrush, LineThickness), geometry);
		}
	}
}
