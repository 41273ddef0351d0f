using System.Windows.Controls;
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;

namespace SolteRex
{
}
