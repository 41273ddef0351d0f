namespace SolteRex {
	/// <summary>
	/// Описывает характеристики АД45
	/// </summary>
	public class AT45DB041D: AT45 {
		/// <summary>
		/// Geometry comes from the table entry with the same name.
		/// </summary>
		public AT45DB041D() : base("AT45DB041D") { }
	}
}
