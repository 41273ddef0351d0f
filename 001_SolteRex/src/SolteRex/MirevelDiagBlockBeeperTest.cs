/*
 * Diagnostic block for the beeper test; Read returns null, and Write ignores the buffer's content
 * and reports success for any input.
 */
namespace SolteRex
{
    public class MirevelDiagBlockBeeperTest : MirevelDiagBlockBase 
    {
        #region MirevelDiagBlockBeeperTest constructor

        public MirevelDiagBlockBeeperTest()
            : base(MirevelDiagBlockTyp.TestBeep)
        {
        }

        #endregion

        #region MirevelDiagBlockBeeperTest overriden methods ..

        protected override byte[] Read()
        {
            // коды только для записи
            return (null);

        }

        protected override bool Write(byte[] buffer)
        {
            // коды только для записи
            return (true);
        }
        #endregion
    }
}
