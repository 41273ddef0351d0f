/*
 * Sends only its command code. The reply is accepted without being parsed.
 */
namespace SolteRex {
	//
	// Запуск индикации
	//
	public class MirevelServiceBlockStartInd: MirevelServiceBlockBase {
		#region Конструктор

		public MirevelServiceBlockStartInd(): base ( MirevelServiceBlockTyp.StartInd ) {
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
