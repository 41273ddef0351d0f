/*
 * Looks up its entry by name: 4096 pages of 528 bytes.
 */
namespace SolteRex {
	public class AT45DB161D: AT45 {
		public AT45DB161D() : base("AT45DB161D") { }
	}
}
