/*
 * Requests one loop's resistor data by index and parses the reply's index, resistor byte and ADC
 * reading.
 */
namespace SolteRex {
	//
	// Получить резистор ШЛ
	//
	public class MirevelServiceBlockGetShlResis: MirevelServiceBlockBase {
		#region Свойства

		private byte   _index;
		private byte  _resis;
		private ushort _adc;

		public byte Index {
			get { return _index; }
			set { _index = value; }
		}

		public ushort Adc {
			get { return _adc; }
			set { _adc = value; }
		}

		#endregion

		#region Конструктор

		public MirevelServiceBlockGetShlResis(int index): base ( MirevelServiceBlockTyp.GetShlResis ) {
			_index = (byte) index;
			_resis = 0x00;
			_adc = 0x00;
		}
	
		protected override byte[] Read() {
			// The resistor byte is zero until a reply has been parsed.
			return new byte[2] { _index, _resis };
		}

		protected override bool Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			_index = data.GetByte8();
			_resis = data.GetByte8();
			// Reply bytes 02 00 E8 03 give index 2 and ADC 1000 (0x03E8), low byte first.
			_adc = data.GetByte16(Endianess.Little);
			return true;
		}

		#endregion
	}
}
