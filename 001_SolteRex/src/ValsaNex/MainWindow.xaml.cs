using System.ComponentModel;
using System.Windows;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// The application's main window: the menu and the views of the current panel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Program.Config.PrefMain.Load(this);
            PART_mainMenu.Init(MainMenu_Operation);
        }

        private void MainMenu_Operation(MainMenuOperation operation)
        {
            switch (operation)
            {
                case MainMenuOperation.Exit:
                    Close();
                    break;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Program.Config.PrefMain.Save(this);
        }
    }
}
