using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolteRex.Charting
{
	/// <summary>
	/// Line chart: a plotter with the line series on the left, a legend with one item per series
	/// (its title in its line colour) on the right.
	/// </summary>
	public class Chart : ContentControl
	{
		private readonly Plotter _plotter;
		private readonly StackPanel _legend;
		private readonly Dictionary<LineSeries, LegendItem> _legendItems = new Dictionary<LineSeries, LegendItem>();

		public Chart()
		{
			_plotter = new Plotter();
			_legend = new StackPanel();

			Grid grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			Border plotterBorder = new Border();
			plotterBorder.BorderBrush = Brushes.Gray;
			plotterBorder.BorderThickness = new Thickness(1);
			plotterBorder.Background = Brushes.White;
			plotterBorder.Child = _plotter;
			grid.Children.Add(plotterBorder);

			ScrollViewer legendScroll = new ScrollViewer();
			legendScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			legendScroll.Margin = new Thickness(4, 0, 0, 0);
			legendScroll.Content = _legend;
			Grid.SetColumn(legendScroll, 1);
			grid.Children.Add(legendScroll);

			Content = grid;
		}

		/// <summary>
		/// Data area shown by the plotter.
		/// </summary>
		public Viewport Viewport
		{
			get { return _plotter.Viewport; }
		}

		/// <summary>
		/// Adds the series and its legend item; a series already on the chart is left as it is.
		/// </summary>
		public void AddSeries(LineSeries series)
		{
			if (series == null)
				throw new ArgumentNullException("series");
			if (IsSeriesInList(series))
				return;
			_plotter.Children.Add(series);
			LineLegendItem item = new LineLegendItem(new Description(series.Title));
			item.Foreground = series.LineBrush;
			_legendItems.Add(series, item);
			_legend.Children.Add(item);
		}

		/// <summary>
		/// Removes the series and its legend item; a series not on the chart is ignored.
		/// </summary>
		public void RemoveSeries(LineSeries series)
		{
			if (!IsSeriesInList(series))
				return;
			_plotter.Children.Remove(series);
			LegendItem item;
			if (_legendItems.TryGetValue(series, out item))
			{
				_legend.Children.Remove(item);
				_legendItems.Remove(series);
			}
		}

		public bool IsSeriesInList(LineSeries series)
		{
			return series != null && _plotter.Children.Contains(series);
		}

		/// <summary>
		/// Removes every series and legend item.
		/// </summary>
		public void Clear()
		{
			_plotter.Children.Clear();
			_legend.Children.Clear();
			_legendItems.Clear();
		}
	}
}
