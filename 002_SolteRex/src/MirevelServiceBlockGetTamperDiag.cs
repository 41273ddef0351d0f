/*
 * Fills the shared tamper diag block from a reply, taking only its state from the first byte. The
 * block's time, zone and event stay as they were.
 */
namespace SolteRex {
	public class MirevelServiceBlockGetTamperDiag: MirevelServiceBlockBase {
		#region Свойства

		private MirevelDiagBlockTamper _dbILib;

		#endregion

		#region Конструктор

    public MirevelServiceBlockGetTamperDiag(MirevelDiagBlockTamper dbILib) : base(MirevelServiceBlockTyp.GetTamperDiag) {
			_dbILib = dbILib;
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			_dbILib.Code = MsrvCommandDiagCode.Tamper;
			_dbILib.State = (DiagTamperState)buffer[0];
			_dbILib.IsReadAtLeastOnce = true;
			return true;
		}

		#endregion
	}
}
