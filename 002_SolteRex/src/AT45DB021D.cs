namespace SolteRex {
	/// <summary>
	/// Описывает характеристики АД45
	/// </summary>
	public class AT45DB021D: AT45 {
		/// <summary>
		/// Geometry comes from the table entry with the same name.
		/// </summary>
		public AT45DB021D() : base("AT45DB021D") {}		
	}
}
