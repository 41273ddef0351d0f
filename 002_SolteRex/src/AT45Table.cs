/*
 * Holds a fixed list of seven part descriptions, built once by the static constructor, and finds
 * an entry by total size or by name.
 */
using System.Collections.Generic;

namespace SolteRex {
	internal class AT45Table {
		private static List<AT45> _items;
		static AT45Table() {			
			_items = new List<AT45>() {
				new AT45(0x0C, "AT45DB011D", 512, 264, 256),
				new AT45(0x14, "AT45DB021D", 1024, 264, 256),
				new AT45(0x1C, "AT45DB041D", 2048, 264, 256),
				new AT45(0x24, "AT45DB081D", 4096, 264, 256),
				new AT45(0x2C, "AT45DB161D", 4096, 528, 512),
				new AT45(0x34, "AT45DB321D", 8192, 528, 512),
				new AT45(0x3C, "AT45DB642D", 8192, 1056, 1024)
			};
		}

		public static AT45 Get(int totalSize) {
			foreach(AT45 o in _items) {
				if(o.Size == totalSize) return o;
			}
			// No size matched, so the first entry is returned rather than null. For example,
			// 270336 (1024 × 264) finds the second entry.
			return _items[0];
		}

		public static AT45 Get(string name) {
			foreach(AT45 o in _items) {
				if(o.Name == name) return o;
			}
			// Matching is exact and case-sensitive. An unknown name also yields the first entry.
			return _items[0];
		}
	}

}
