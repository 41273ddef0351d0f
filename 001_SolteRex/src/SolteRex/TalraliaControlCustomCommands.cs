/*
 * Holds a single static routed command that views can share and bind.
 */
using System.Windows.Input;

namespace SolteRex
{
    public static class TalraliaControlCustomCommands
    {
        public static RoutedCommand DoItemDel = new RoutedCommand();
    }
}
