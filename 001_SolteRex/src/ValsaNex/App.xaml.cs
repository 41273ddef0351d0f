using System.Windows;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// The program's start: Program.Init runs before the first window, since the windows read
    /// Program.Config in their constructors and Program hooks Activated and Exit.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Program.Init();

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
