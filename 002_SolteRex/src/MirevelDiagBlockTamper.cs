/*
 * Parses a housing tamper report into time, zone, state and event fields. It sends no payload of
 * its own, because Read returns null.
 */
namespace SolteRex {
	//
	// Вскрытие корпуса
	//
	public class MirevelDiagBlockTamper: MirevelDiagBlockBase {
		#region Свойства

		private ushort       _time;
		private DiagTamperState _zone;
		private DiagTamperState _state;
		private byte _event;

		public ushort Time {
			get { return _time; }
			set { _time = value; }
		}

		public DiagTamperState Zone {
			get { return _zone; }
			set { _zone = value; }
		}

		public DiagTamperState State {
			get { return _state; }
			set { _state = value; }
		}

		public string StateLocalized {
			get {
				// Needs a running WPF Application whose resources hold these keys. FindResource
				// throws when a key is missing.
				if(State == DiagTamperState.Ok) return System.Windows.Application.Current.FindResource("enclosureNorm").ToString();
				if(State == DiagTamperState.Fault) return System.Windows.Application.Current.FindResource("enclosureOpened").ToString();
				// Any other state value yields this fixed fallback text.
				return "Not localized, error";
			}
		}

		public byte Event {
			get { return _event; }
			set { _event = value; }
		}

		#endregion

		#region Конструктор

		public MirevelDiagBlockTamper(): base ( MirevelDiagBlockTyp.Tamper ) {
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			// Expects five bytes: a 16-bit little-endian time, then the zone, state and event
			// bytes in that order.
			ByteList data = new ByteList(buffer);
			Time = data.GetByte16(Endianess.Little);
			Zone = (DiagTamperState) data.GetByte8();
			State = (DiagTamperState) data.GetByte8();
			Event = data.GetByte8();
			return true;
		}

		#endregion
	}
}
