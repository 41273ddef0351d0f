/*
 * Starts the tamper check and parses two 16-bit little-endian values from the reply, max delta and
 * delta. Both stay zero until a reply arrives.
 */
namespace SolteRex {
	//
	// Запуск вскрытие
	//
	public class MirevelServiceBlockStartTamper: MirevelServiceBlockBase {
		#region Свойства

		private ushort  _maxDelta;
		private ushort  _delta;

		public ushort MaxDelta {
			get { return _maxDelta; }
			set { _maxDelta = value; }
		}

		public ushort Delta {
			get { return _delta; }
			set { _delta = value; }
		}

		#endregion

		#region Конструктор

		public MirevelServiceBlockStartTamper(): base ( MirevelServiceBlockTyp.StartTamper ) {
			MaxDelta = 0;
			Delta = 0;
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			// Reply bytes 10 00 04 00 give MaxDelta 16 and Delta 4.
			MaxDelta = data.GetByte16(Endianess.Little);
			Delta = data.GetByte16(Endianess.Little);
			return true;
		}

		#endregion
	}
}
