/*
 * Sends the command code alone. Any reply payload is ignored by Write.
 */
namespace SolteRex {
	//
	// Команда запуска RS485
	//
	public class MirevelServiceBlockStartRs485: MirevelServiceBlockBase {
		#region Конструктор

		public MirevelServiceBlockStartRs485(): base ( MirevelServiceBlockTyp.StartRs485 ) {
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
