/*
 * Sends the text DIAG and records the reply text. IsSuccessful is true only when a seven-byte
 * reply decodes to SUCCESS.
 */
namespace SolteRex {
	//
	// Запуск диагностики
	//
	public class MirevelServiceBlockStartDiag: MirevelServiceBlockBase {
		#region Свойства

		private string _successString;

		public bool IsSuccessful {
			get { return _successString == "SUCCESS"; }
		}

		#endregion

		#region Конструктор

		public MirevelServiceBlockStartDiag(): base ( MirevelServiceBlockTyp.StartDiag ) {
			_successString = "";
		}

		protected override byte[] Read() {
			return System.Text.Encoding.Default.GetBytes("DIAG");
		}

		protected override bool Write(byte[] buffer) {
			// A reply of any other length keeps the previous text, which starts empty.
			if(buffer != null && buffer.Length == 7) {
				_successString = System.Text.Encoding.Default.GetString(buffer);
			}
			return true;
		}

		#endregion
	}
}
