namespace SolteRex {
	//
	// Команда запуска TM
	//
	public class MirevelServiceBlockStartTm: MirevelServiceBlockBase {
		#region Конструктор

		public MirevelServiceBlockStartTm(): base ( MirevelServiceBlockTyp.StartTm ) {
		}

		/// <summary>
		/// The request has no payload, so the frame is only the command code.
		/// </summary>
		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			return true;
		}

		#endregion
	}
}
