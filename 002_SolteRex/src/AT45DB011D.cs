/*
 * Looks up its entry by name: 512 pages of 264 bytes.
 */
namespace SolteRex {
	public class AT45DB011D: AT45 {
		public AT45DB011D() : base("AT45DB011D") { }
	}
}
