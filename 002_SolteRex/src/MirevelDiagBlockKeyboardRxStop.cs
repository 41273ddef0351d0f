/*
 * Carries the KeyboardRxStop block type with no fields: Write ignores its buffer and returns true,
 * and Read returns null.
 */
namespace SolteRex
{
    public class MirevelDiagBlockKeyboardRxStop : MirevelDiagBlockBase
    {
        public MirevelDiagBlockKeyboardRxStop()
            : base(MirevelDiagBlockTyp.KeyboardRxStop)
        {

        }

        protected override byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        protected override bool Write(byte[] buffer)
        {            
            bool ret = true;
            return ret;
        }
    }
}
