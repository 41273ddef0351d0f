using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Service commands of the current panel. Each button carries its DeviceCommandControlOperation
    /// in Tag and hands it to the host through the DeviceCommandControlHandler given to Init, with
    /// the value the operation needs: the partition index for CmdGuardOn/CmdGuardOff; null for
    /// the others.
    /// </summary>
    public partial class DeviceCommandControl : UserControl
    {
        private DeviceCommandControlHandler _callback;

        public DeviceCommandControl()
        {
            InitializeComponent();
            _callback = null;
        }

        public void Init(DeviceCommandControlHandler callback)
        {
            _callback = callback;
        }

        private void PART_button_Click(object sender, RoutedEventArgs e)
        {
            if (_callback == null)
            {
                return;
            }

            DeviceCommandControlOperation oper = (DeviceCommandControlOperation)((Button)sender).Tag;
            object data = null;

            switch (oper)
            {
                case DeviceCommandControlOperation.CmdGuardOn:
                case DeviceCommandControlOperation.CmdGuardOff:
                    data = PART_textBoxRazdel.Text.ToIntEx(10);
                    break;
            }

            _callback(oper, data);
        }
    }
}
