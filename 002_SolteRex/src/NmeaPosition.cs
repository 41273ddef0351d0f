/*
 * Packs an unsigned 32-bit X value and one info byte into a five-byte little-endian buffer, and
 * unpacks it back. Buffer is rebuilt on every get.
 */
namespace SolteRex {

	/// <summary>
	/// Выполняет работу с NMEA пакетом
	/// </summary>
	public class NmeaPosition {
		public const int TOTAL_SIZE = 5;
		#region Свойства

		private uint   _x;
		private byte   _info;

		public uint X {
			get { return _x; }
			set { _x = value; }
		}

		public byte Info {
			get { return _info; }
			set { _info = value; }
		}

		public byte[] Buffer {
			get { return Read(); }
			set { Write(value); }
		}

		#endregion

		#region public Конструкторы

		public NmeaPosition() { }

		private  byte[] Read() {
			ByteList data = new ByteList();
			// X = 1000 is written as E8 03 00 00, followed by the Info byte.
			data.AddByte32(X, Endianess.Little);
			data.AddByte8(Info);
			return data.Buffer;
		}

		private void Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			X    = data.GetByte32(Endianess.Little);
			Info = data.GetByte8();
		}

		#endregion
	}
}
