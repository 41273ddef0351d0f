/*
 * Looks up its entry by name: 4096 pages of 264 bytes.
 */
namespace SolteRex {
	public class AT45DB081D: AT45 {
		public AT45DB081D() : base("AT45DB081D") { }
	}
}
