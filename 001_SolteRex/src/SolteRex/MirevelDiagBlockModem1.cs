/*
 * Modem diagnostic block fixed to MirevelDiagBlockTyp.Modem1; it inherits all of its parsing.
 */
namespace SolteRex
{
    public class MirevelDiagBlockModem1 : MirevelDiagBlockModem
    {
        #region MirevelDiagBlockModem1 constructor

        public MirevelDiagBlockModem1() : base(MirevelDiagBlockTyp.Modem1)
        {
        }

        #endregion
    }
}
