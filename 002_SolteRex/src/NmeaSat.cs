/*
 * Converts one satellite record (PRN, angle, azimuth and noise) to and from a buffer. Read and
 * Write use the same field order and widths, so a round trip restores each value.
 */
namespace SolteRex {

	/// <summary>
	/// Выполняет работу с NMEA спутниками
	/// </summary>
	public class NmeaSat {
		public const int TOTAL_SIZE = 5;
		#region Свойства

		private byte   _prn;
		private ushort _angle;
		private byte   _azimuth;
		private byte   _noize;

		public byte Prn {
			get { return _prn; }
			set { _prn = value; }
		}

		public ushort Angle {
			get { return _angle; }
			set { _angle = value; }
		}

		public byte Azimuth {
			get { return _azimuth; }
			set { _azimuth = value; }
		}

		public byte Noize {
			get { return _noize; }
			set { _noize = value; }
		}

		public byte[] Buffer {
			get { return Read(); }
			set { Write(value); }
		}

		#endregion

		#region public Конструкторы

		/// <summary>
		/// Конструктор
		/// </summary>
		public NmeaSat() { }

		private  byte[] Read() {
			ByteList data = new ByteList();
			data.AddByte8(Prn);
			// The total is five bytes, matching TOTAL_SIZE: PRN, a 16-bit little-endian angle,
			// azimuth, then noise. An angle of 300 becomes 2C 01.
			data.AddByte16(Angle, Endianess.Little);
			data.AddByte8(Azimuth);
			data.AddByte8(Noize);
			return data.Buffer;
		}

		private void Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			Prn = data.GetByte8();
			Angle = data.GetByte16(Endianess.Little);
			Azimuth = data.GetByte8();
			Noize = data.GetByte8();
		}

		#endregion
	}
}
