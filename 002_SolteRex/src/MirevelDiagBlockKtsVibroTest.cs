/*
 * Sends a vibration power value and does not parse the reply.
 */
namespace SolteRex {
	//
	// Команда включения / выключения виброрежима
	//
	public class MirevelDiagBlockKtsVibroTest: MirevelDiagBlockBase {
		#region Свойства

		private uint _vibroPower; //мощность

		#endregion

		#region Конструктор

		public MirevelDiagBlockKtsVibroTest(uint vibroPower): base ( MirevelDiagBlockTyp.TestVibro ) {
			_vibroPower = vibroPower;
		}

		protected override byte[] Read() {
			ByteList data = new ByteList();
			// The cast keeps the low 16 bits, so 300 goes out as bytes 0x2C 0x01, low byte first.
			data.AddByte16((ushort)_vibroPower, Endianess.Little);
			return data.Buffer;
		}

		protected override bool Write(byte[] buffer) {
			return true;
		}

		#endregion
	}
}
