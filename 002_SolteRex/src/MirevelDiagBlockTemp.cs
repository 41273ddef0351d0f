/*
 * Parses a temperature report: a presence byte followed by a float, both read through ByteList.
 * Nothing is sent, because Read returns null.
 */
namespace SolteRex {
	//
	// Температура
	//
	public class MirevelDiagBlockTemp: MirevelDiagBlockBase {
		#region Свойства

		private byte    _present;
		private float     _value;

		public byte Present {
			get { return _present; }
			set { _present = value; }
		}

		public float Value {
			get { return _value; }
			set { _value = value; }
		}

		#endregion

		#region Конструктор

		public MirevelDiagBlockTemp(): base ( MirevelDiagBlockTyp.Temp ) {
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			Present = data.GetByte8();
			// The value is read whatever Present holds.
			Value = data.GetFloat();
			return true;
		}

		#endregion
	}
}
