/*
 * Looks up its entry by name: 8192 pages of 1056 bytes.
 */
namespace SolteRex {
	public class AT45DB642D: AT45 {
		public AT45DB642D() : base("AT45DB642D") { }
	}
}
