using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
}
