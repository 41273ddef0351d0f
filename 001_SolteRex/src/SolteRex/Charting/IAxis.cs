using System;
using System.Windows;
using System.ComponentModel;

namespace SolteRex.Charting
{
	/// <summary>
	/// Common interface for axes.
	/// </summary>
    public interface IAxis : IPlotterElement
    {
        /// <summary>
        /// Left is the default, as it is the 0 value of AxisPlacement.
        /// </summary>
        AxisPlacement Placement { get; set; }

		/// <summary>
		/// Fires when axes ticks changed.
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        event EventHandler TicksChanged;

        /// <summary>
        /// EditorBrowsable Never only hides this from IntelliSense; it stays public and callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        double[] ScreenTicks { get; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		MinorTickInfo<double>[] MinorScreenTicks { get; }
    }
}
