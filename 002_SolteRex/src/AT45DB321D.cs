/*
 * Looks up its entry by name: 8192 pages of 528 bytes.
 */
namespace SolteRex {
	public class AT45DB321D : AT45 {
		public AT45DB321D() : base("AT45DB321D") { }
	}
}
