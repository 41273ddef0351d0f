/*
 * Parses the KeyboardRxGet block: Write reads a count byte and then that many key bytes into
 * NumPressed and KeysPressed, and always returns true. Read returns null, so these fields are not
 * packed back into a payload here.
 */
namespace SolteRex
{
    public class MirevelDiagBlockKeyboardRxGet : MirevelDiagBlockBase
    {
        private const int MAX_KEYS_PRESSED_COUNT = 32;

        private byte _numPressed;
        public byte NumPressed
        {
            get { return _numPressed; }
            set { _numPressed = value; }
        }

        private byte[] _keysPressed;
        public byte[] KeysPressed
        {
            get { return _keysPressed; }
            set { _keysPressed = value; }
        }
             

        public MirevelDiagBlockKeyboardRxGet()
            : base(MirevelDiagBlockTyp.KeyboardRxGet)
        {
            _keysPressed = new byte[MAX_KEYS_PRESSED_COUNT];
        }

        protected override byte[] Read()
        {
            byte[] buffer = null;
            
            return buffer;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            NumPressed = list.GetByte8();

            // Only counts from 1 to 32 read key bytes. For 0 or anything above 32 the count is
            // still stored, but KeysPressed keeps its previous contents. A valid count replaces
            // the 32-byte array from the constructor with one of exactly that length, so 3 keys
            // give a 3-byte array.
            if (NumPressed > 0 && NumPressed <= MAX_KEYS_PRESSED_COUNT)
            {
                KeysPressed = list.GetBuffer(NumPressed);
            }

            bool ret = true;
            return ret;
        }
    }
}
