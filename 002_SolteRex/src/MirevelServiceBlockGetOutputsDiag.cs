/*
 * Copies an outputs reply into the diag block given at construction, so readers of that shared
 * block see the new states.
 */
namespace SolteRex {
	public class MirevelServiceBlockGetOutputsDiag: MirevelServiceBlockBase {
		#region Свойства

		private MirevelDiagBlockOutputs _dbILib;

		#endregion

		#region Конструктор

    public MirevelServiceBlockGetOutputsDiag(MirevelDiagBlockOutputs dbILib) : base(MirevelServiceBlockTyp.GetOutputsDiag) {
			_dbILib = dbILib;
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			_dbILib.Code = MsrvCommandDiagCode.Output;

			// Needs at least three bytes, one state byte per output index.
			_dbILib.Outputs[0].State = buffer[0];
			_dbILib.Outputs[1].State = buffer[1];
			_dbILib.Outputs[2].State = buffer[2];

			_dbILib.IsReadAtLeastOnce = true;
			return true;
		}

		#endregion
	}
}
