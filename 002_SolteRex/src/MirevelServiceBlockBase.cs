/*
 * Base for service commands. Each subclass builds its payload in Read and parses a reply in Write,
 * while the base adds or strips a leading one-byte command code, taken from MirevelServiceTable by
 * block type at construction.
 */
namespace SolteRex {
	//
	// Базовый сервисный блок
	//
	public abstract class MirevelServiceBlockBase: IMarshalBuffer {
		public const MsrvCommandCode BASE_COMMAND_CODE = MsrvCommandCode.MSRV_SERVICE;

		#region Свойства

		private MirevelServiceBlockTyp   _typ;
		private MsrvCommandServiceCode _code;
		private string                 _desc;

		protected abstract bool Write(byte[] buffer);
		protected abstract byte[] Read();

		public MirevelServiceBlockTyp Typ {
			get { return _typ; }
			set { _typ = value; }
		}

		public MsrvCommandServiceCode Code {
			get { return _code; }
			set { _code = value; }
		}

		public string Desc {
			get { return _desc; }
			set { _desc = value; }
		}

		#endregion

		#region Конструктор

		public MirevelServiceBlockBase(MirevelServiceBlockTyp typ) {
			_typ = typ;
			_code = MirevelServiceTable.GetCode(typ);
			_desc = MirevelServiceTable.GetDesc(typ);
		}

		public byte[] ToBuffer() {
			byte[] buffer = Read();
			// With a null payload, the buffer holds only the code byte.
			if(buffer == null) buffer = new byte[1];
			else buffer = Mem.Resize(buffer, 1);
			buffer[0] = (byte) Code;
			return buffer;
		}

		public void FromBuffer(byte[] buffer) {
			// Needs at least one byte. The code byte is stored, only the remaining bytes reach
			// Write, and Write's result is discarded.
			Code = (MsrvCommandServiceCode) buffer[0];
			buffer = Mem.Clone(buffer, 1, buffer.Length - 1);
			Write(buffer);
		}

		#endregion
	}
}
