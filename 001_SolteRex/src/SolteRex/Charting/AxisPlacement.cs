namespace SolteRex.Charting
{
	/// <summary>
	/// Defines the placement of IAxis interfaces.
	/// </summary>
	public enum AxisPlacement
	{
		/// <summary>
		/// Left is 0, the default of an unset placement.
		/// </summary>
		Left,
		Right,
		Top,
		Bottom
	}
}
