/*
 * Sends its command code with no payload and ignores the reply content.
 */
namespace SolteRex {
	//
	// Команда запуска Rele
	//
	public class MirevelServiceBlockStartRele: MirevelServiceBlockBase {
		#region Конструктор

		public MirevelServiceBlockStartRele(): base ( MirevelServiceBlockTyp.StartRele ) {
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			return true;
		}

		#endregion
	}
}
