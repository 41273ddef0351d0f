/*
 * Only the command code goes out. Reply bytes are accepted and left unread.
 */
namespace SolteRex {
	//
	// Запуск Ok
	//
	public class MirevelServiceBlockStartOk: MirevelServiceBlockBase {
		#region Конструктор

		public MirevelServiceBlockStartOk(): base ( MirevelServiceBlockTyp.StartOk ) {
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
