namespace SolteRex {

	/// <summary>
	/// Выполняет работу с NMEA протоколом
	/// </summary>
	public class Nmea {
		#region Константы классов

		/// <summary>
		/// Максимум передаваемых спутников
		/// </summary>
		public const int PRN_CALC_MAX = 12;

		/// <summary>
		/// Limit on satellites in view, as opposed to PRN_CALC_MAX for those transmitted.
		/// </summary>
		public const int PRN_VIEW_MAX = 32;

		public const int PRN_MSG_MAX = 4;

		#endregion
	}
}
