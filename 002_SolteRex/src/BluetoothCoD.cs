/*
 * Stores a three-byte value and converts it to and from a byte buffer through ByteList. XML
 * serialization uses CoD, because Buffer is ignored.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex {
	public class BluetoothCoD {
		public const int TOTAL_SIZE = 3;
		//https://www.bluetooth.com/specifications/assigned-numbers/baseband

		private byte[] _cod;

		public byte[] CoD {
			get { return _cod; }
			set { _cod = value; }
		}

		[XmlIgnore]
		public byte[] Buffer {
			get { return Read(); }
			set { Write(value); }
		}

		public BluetoothCoD() {
			CoD = new byte[TOTAL_SIZE];
		}

		private byte[] Read() {
			ByteList res = new ByteList();
			res.AddBufferLimited(CoD, TOTAL_SIZE);
			return res.Buffer;
		}

		private void Write(byte[] buffer) {
			ByteList data = new ByteList(buffer);
			CoD = data.GetBuffer(TOTAL_SIZE);
		}

		/// <summary>
		/// Returns the same fixed text whatever the stored bytes are.
		/// </summary>
		public override string ToString() {
			return string.Format("Не определен");
		}
	}
}
