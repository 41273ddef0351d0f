/*
 * Two command-only diagnostic blocks, an indicator test and a keyboard receive start: each frame
 * is just the diag code, and any reply payload is ignored.
 */
using SolteRex;

namespace SolteRex {
    public class MirevelDiagBlockTestInd : MirevelDiagBlockBase {

        public MirevelDiagBlockTestInd()
            : base(MirevelDiagBlockTyp.TestInd) {

        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            return true;
        }
    }
    public class MirevelDiagBlockKeyboardRxStart : MirevelDiagBlockBase {

        public MirevelDiagBlockKeyboardRxStart()
            : base(MirevelDiagBlockTyp.KeyboardRxStart) {

        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            return true;
        }
    }
}
