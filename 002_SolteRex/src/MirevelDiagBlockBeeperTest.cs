/*
 * Command-only diagnostic block for the beeper test: the frame is just the diag code, and any
 * reply payload is ignored.
 */
using SolteRex;

namespace SolteRex {
    public class MirevelDiagBlockBeeperTest : MirevelDiagBlockBase {

        public MirevelDiagBlockBeeperTest()
            : base(MirevelDiagBlockTyp.TestBeep) {
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            return true;
        }
    }
}
