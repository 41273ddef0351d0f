/*
 * Parses a touch-memory reader report holding two timers, a mode, a new-key flag and the last key.
 * The key object is created once and refilled on each Write.
 */
namespace SolteRex {
	//
	// Тач-память Dallas Electronics
	//
	public class MirevelDiagBlockTouch: MirevelDiagBlockBase {
	
		#region Свойства

		private ushort       _timeBlock;
		private ushort       _timePeriod;
		private DiagModeTouch   _mode;
		private byte         _isNewKey;
		private DallasRomId  _key;

		public ushort TimeBlock {
			get { return _timeBlock; }
			set { _timeBlock = value; }
		}

		public ushort TimePeriod {
			get { return _timePeriod; }
			set { _timePeriod = value; }
		}

		public DiagModeTouch Mode {
			get { return _mode; }
			set { _mode = value; }
		}

		public byte IsNewKey {
			get { return _isNewKey; }
			set { _isNewKey = value; }
		}

		public DallasRomId Key {
			get { return _key; }
			set { _key = value; }
		}

		#endregion

		#region Конструктор

		public MirevelDiagBlockTouch(): base ( MirevelDiagBlockTyp.Touch ) {
			_key = new DallasRomId();
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			// The layout is 14 bytes: two 16-bit little-endian times, a mode byte, a flag byte,
			// then 8 key bytes.
			TimeBlock   = data.GetByte16(Endianess.Little);
			TimePeriod  = data.GetByte16(Endianess.Little);
			Mode        = (DiagModeTouch) data.GetByte8();
			IsNewKey    = data.GetByte8();
			// Value64 writes into the existing DallasRomId buffer instead of replacing the object,
			// so references to Key held elsewhere see the new key.
			Key.Value64 = data.GetByte64(Endianess.Little);
			return true;
		}

		#endregion
	}
}
