/*
 * Reads a touch-memory key from the reply as one little-endian 64-bit value. The value goes into a
 * key object created once in the constructor; the block sends nothing.
 */
namespace SolteRex {
	//
	// Получить ключ ТМ
	//
	public class MirevelServiceBlockGetTm: MirevelServiceBlockBase {
		#region Свойства

		private DallasRomId _key;

		public DallasRomId Key {
			get { return _key; }
			set { _key = value; }
		}

		#endregion

		#region Конструктор

		public MirevelServiceBlockGetTm(): base ( MirevelServiceBlockTyp.GetTm ) {
			_key = new DallasRomId();
		}
	
		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			Key.Value64 = data.GetByte64(Endianess.Little);
			return true;
		}

		#endregion
	}
}
