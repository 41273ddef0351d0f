/*
 * Modem diagnostic block fixed to MirevelDiagBlockTyp.Modem2; it inherits all of its parsing.
 */
namespace SolteRex
{
    public class MirevelDiagBlockModem2 : MirevelDiagBlockModem
    {
        #region MirevelDiagBlockModem2 constructor

        public MirevelDiagBlockModem2() : base(MirevelDiagBlockTyp.Modem2)
        {
        }

        #endregion
    }
}
