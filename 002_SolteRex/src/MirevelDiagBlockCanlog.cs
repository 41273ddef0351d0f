/*
 * Parses a CAN logger diagnostic reply into a state byte and thirteen float values; it sends no
 * payload.
 */
using SolteRex;

namespace SolteRex {
    public class MirevelDiagBlockCanlog : MirevelDiagBlockBase {
        private byte _canlogState;
        private float[] _canlogValues;

        public byte CanlogState {
            get { return _canlogState; }
            set { _canlogState = value; }
        }

        public float[] CanlogValues {
            get { return _canlogValues; }
            set { _canlogValues = value; }
        }

        public MirevelDiagBlockCanlog()
            : base(MirevelDiagBlockTyp.DiagCanlog) {
            CanlogValues = new float[13];
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout: a state byte, then 13 floats, 53 bytes in all; the array created in
            // the constructor is filled in place.
            ByteList bl = new ByteList(buffer);
            CanlogState = bl.GetByte8();
            for (int i = 0; i < 13; i++) {
                CanlogValues[i] = bl.GetFloat();
            }
            return true;
        }
    }
}
