/*
 * Carries no data in either direction. The block type passed to the base alone identifies the
 * event, and any reply bytes are ignored.
 */
namespace SolteRex {
	//
	// Подключение к VoIP сети
	// Трубка положена
	//
	public class MirevelDiagBlockTelecomHungDown: MirevelDiagBlockBase {
		#region Конструктор

		public MirevelDiagBlockTelecomHungDown(): base ( MirevelDiagBlockTyp.TelecomHungDown ) {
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
