/*
 * Forwards a loop diagnostics reply to the diag block given at construction: it sets that block's
 * code, hands it the whole buffer through WriteExt and marks it as read.
 */
namespace SolteRex {
	//
	// ШЛС
	//
	public class MirevelServiceBlockGetShlsDiag: MirevelServiceBlockBase {
		#region Свойства

		private MirevelDiagBlockShls _dbILib;

		#endregion

		#region Конструктор

    public MirevelServiceBlockGetShlsDiag(MirevelDiagBlockShls dbShls) : base(MirevelServiceBlockTyp.GetShlsDiag) {
			_dbILib = dbShls;
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			_dbILib.Code = MsrvCommandDiagCode.Shl;
			_dbILib.WriteExt(buffer);
			_dbILib.IsReadAtLeastOnce = true;
			return true;
		}

		#endregion
	}
}
