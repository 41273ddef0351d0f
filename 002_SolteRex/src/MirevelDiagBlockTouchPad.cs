/*
 * Parses a keypad or key test reply: a read flag followed by eight raw key bytes.
 */
namespace SolteRex {
	//
	// Диагностика кнопка клавиатуры, ключ
	//
	public class MirevelDiagBlockTouchPad: MirevelDiagBlockBase {

		#region Свойства

		private byte       _fRead;
		private DallasRomId _keyCode;

		public byte FRead {
			get { return _fRead; }
			set { _fRead = value; }
		}

		public DallasRomId KeyCode {
			get { return _keyCode; }
			set { _keyCode = value; }
		}


		#endregion

		#region Конструктор

		public MirevelDiagBlockTouchPad(): base ( MirevelDiagBlockTyp.TestTouchPad ) {
			FRead = 0;
			KeyCode = new DallasRomId();
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			FRead = data.GetByte8();
			// The array from GetBuffer becomes the key buffer itself, so Family, Data and Crc now
			// read from it instead of the earlier array.
			KeyCode.Buffer = data.GetBuffer(8);
			return true;
		}

		#endregion
	}
}
