/*
 * Parses a seven-byte network connection status into separate state, task, subtask, lock, error,
 * line and hang fields. Read returns null, so the request carries nothing beyond the base code.
 */
namespace SolteRex {
	//
	// Подключение к сети
	//
	public class MirevelDiagBlockTelecom: MirevelDiagBlockBase {
		#region Свойства

		private DiagTelecomState     _state;
		private DiagTelecomTask      _task;
		private byte                 _subtask;
		private MirevelBlock           _lock;
		private DiagTelecomError     _error;
		private DiagTelecomLineState _lineState;
		private DiagTelecomHungState _hungState;

		public DiagTelecomState State {
			get { return _state; }
			set { _state = value; }
		}

		public DiagTelecomTask Task {
			get { return _task; }
			set { _task = value; }
		}

		public byte Subtask {
			get { return _subtask; }
			set { _subtask = value; }
		}

		public MirevelBlock Lock {
			get { return _lock; }
			set { _lock = value; }
		}

		public DiagTelecomError Error {
			get { return _error; }
			set { _error = value; }
		}

		public DiagTelecomLineState LineState {
			get { return _lineState; }
			set { _lineState = value; }
		}

		public DiagTelecomHungState HungState {
			get { return _hungState; }
			set { _hungState = value; }
		}

		#endregion

		#region Конструктор

		public MirevelDiagBlockTelecom(): base ( MirevelDiagBlockTyp.Telecom ) {
		}

		protected override byte[] Read() {
			return null;
		}

		protected override bool Write(byte[] buffer) {
			// The field order here is the wire order: byte 0 is State and byte 6 is HungState.
			// Each byte is cast straight to its enum, so values without a named member are kept as
			// plain numbers.
			ByteList data = new ByteList(buffer);
			State     = (DiagTelecomState)     data.GetByte8();
			Task      = (DiagTelecomTask)      data.GetByte8();
			// Subtask stays a raw byte with no enum mapping.
			Subtask   = (byte)                 data.GetByte8();
			Lock      = (MirevelBlock)           data.GetByte8();
			Error     = (DiagTelecomError)     data.GetByte8();
			LineState = (DiagTelecomLineState) data.GetByte8();
			HungState = (DiagTelecomHungState) data.GetByte8();
			return true;
		}

		#endregion
	}
}
