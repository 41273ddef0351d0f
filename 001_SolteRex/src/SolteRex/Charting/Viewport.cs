using System;
using System.Windows;

namespace SolteRex.Charting
{
	/// <summary>
	/// The area of data coordinates a plotter shows: X grows to the right, Y grows upward.
	/// </summary>
	public class Viewport
	{
		private Rect _visible = new Rect(0, 0, 1, 1);

		/// <summary>
		/// Fires when Visible is set to a different rectangle; setting the same one again does
		/// not fire.
		/// </summary>
		public event EventHandler VisibleChanged;

		/// <summary>
		/// Visible data rectangle; its width and height must be above zero.
		/// </summary>
		public Rect Visible
		{
			get { return _visible; }
			set
			{
				if (value.IsEmpty || value.Width <= 0 || value.Height <= 0)
					throw new ArgumentException("Visible rectangle must have a positive size", "value");
				if (_visible == value)
					return;
				_visible = value;
				EventHandler handler = VisibleChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Converts a point in data coordinates to a point on a screen area of the given size:
		/// the left edge of Visible goes to x = 0, its bottom edge to y = screen height.
		/// </summary>
		public Point DataToScreen(Point data, Size screen)
		{
			double x = (data.X - _visible.X) * screen.Width / _visible.Width;
			double y = screen.Height - (data.Y - _visible.Y) * screen.Height / _visible.Height;
			return new Point(x, y);
		}
	}
}
