/*
 * Defines background I/O start and stop commands, plus a delegate that receives one command.
 */
#region

using System.IO.Ports;

#endregion

namespace SolteRex
{
    public enum BackgroundIOControl
    {
        Unknow,
        IoStart,
        IoStop
    }

    /// <summary>
    ///     Делегат
    /// </summary>
    public delegate void BackgroundIOControlHandler(BackgroundIOControl oper);
}
