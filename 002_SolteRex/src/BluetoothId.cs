/*
 * Groups a MAC address, a name and a CoD value. The MAC constructor runs the default one first,
 * then replaces its empty address.
 */
namespace SolteRex {
	public class BluetoothId {
		public MacAddr MAC { get; set; }
		public string  BTName { get; set; }
		public BluetoothCoD ClassOfDevice { get; set; }

		public BluetoothId(MacAddr mac) : this () {
			MAC = mac;
		}

		public BluetoothId() {
			MAC = new MacAddr();
			BTName = "";
			ClassOfDevice = new BluetoothCoD();
		}
	}
}
