/*
 * Sends its command code alone and ignores whatever bytes come back.
 */
namespace SolteRex {
	//
	// Команда запуска Mode
	//
	public class MirevelServiceBlockStartMode: MirevelServiceBlockBase {
		#region Конструктор

		public MirevelServiceBlockStartMode(): base ( MirevelServiceBlockTyp.StartMode ) {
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
