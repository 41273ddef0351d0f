/*
 * Has no payload either way. The block type given to the base identifies the event, and reply
 * bytes go unread.
 */
namespace SolteRex {
	//
	// Подключение к VoIP сети
	// Трубка взята
	//
	public class MirevelDiagBlockTelecomHungUp: MirevelDiagBlockBase {
		#region Конструктор

		public MirevelDiagBlockTelecomHungUp(): base ( MirevelDiagBlockTyp.TelecomHungUp ) {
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
