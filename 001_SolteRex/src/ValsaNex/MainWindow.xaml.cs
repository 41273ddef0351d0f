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
        private MirevelDeviceManager _manager;

        public MainWindow()
        {
            InitializeComponent();

            _manager = new MirevelDeviceManager();
            _manager.LoadAll();

            Program.Config.PrefMain.Load(this);
            PART_mainMenu.Init(MainMenu_Operation);
        }

        /// <summary>
        /// Opens the device wizard. A nonzero serial comes from a detected device, whose serial and
        /// type the wizard then keeps. True when the wizard finished and its device was added.
        /// </summary>
        public bool ShowCreateDeviceWindow(uint serial, MirevelDeviceTyp typ)
        {
            WizardWindow wizard = new WizardWindow(this);
            wizard.Data.Serial = serial;
            wizard.Data.DeviceTyp = typ;
            wizard.Data.IsDetectedDevice = serial != 0;
            wizard.ShowDialog();

            if (wizard.AllComplete)
            {
                return _manager.Add(wizard.Data.Model, true, true) != null;
            }
            return false;
        }

        public void CurrentDeviceSet(MirevelDeviceModel model)
        {
            _manager.Current = model;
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
