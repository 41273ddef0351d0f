using System.Windows.Controls;
using System.Windows;

namespace SolteRex
{
}
