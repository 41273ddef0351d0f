/*
 * Wizard page where the user names the device and picks its model from nine bordered tiles, with
 * both choices written straight into the shared WizardData. SetData stores the data object, fills
 * the name box, highlights the tile for the current DeviceTyp and focuses the name box. A tile
 * click runs the same Set_ helper as SetData, unless the wizard is building a device for a
 * detected connection. In that case a warning is shown and the type stays as it is. Each Set_
 * helper turns one border green and the other eight transparent, then records the matching type.
 * Data must come through SetData before any handler runs, because every handler writes to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for page1.xaml
    /// </summary>
    public partial class WizardPage1 : WizardPage
    {
        public WizardPage1()
        {
            InitializeComponent();
        }

        public override void SetData(WizardData data)
        {
            // Data has to be assigned first. Setting Text on the next line raises TextChanged,
            // whose handler writes into Data, and the Set_ helpers write into it too.
            Data = data;

            // This assignment fires PART_textBoxDeviceName_TextChanged, which copies the same name
            // back into Data.DeviceName.
            PART_textBoxDeviceName.Text = Data.DeviceName;

            // Any type not listed, Mirag_A8_03 included, takes the default branch. Set_A8_03 then
            // overwrites Data.DeviceTyp with Mirag_A8_03, so an unrecognised type is silently
            // replaced.
            switch (data.DeviceTyp)
            {
                case MirevelDeviceTyp.Mirag_A4_02:
                    Set_A4_02();
                    break;
                case MirevelDeviceTyp.Mirag_A4_03:
                    Set_A4_03();
                    break;
                case MirevelDeviceTyp.Mirag_AXR_01:
                    Set_AXR_01();
                    break;
                case MirevelDeviceTyp.Mirag_AX4_01:
                    Set_AX4_01();
                    break;
                case MirevelDeviceTyp.Mirag_A8_01:
                    Set_A8_01();
                    break;
                case MirevelDeviceTyp.Mirag_A4_04:
                    Set_A4_04();
                    break;
                case MirevelDeviceTyp.Mirag_A8_04:
                    Set_A8_04();
                    break;
                case MirevelDeviceTyp.Mirag_A8_05:
                    Set_A8_05();
                    break;
                default:
                    Set_A8_03();
                    break;
            }

            // Focus goes to the name box so the user can type at once.
            PART_textBoxDeviceName.Focus();
        }

        /// <summary>
        /// Every edit is copied into Data.DeviceName immediately, so the data object always holds
        /// the current text without a separate save step.
        /// </summary>
        private void PART_textBoxDeviceName_TextChanged(object sender, TextChangedEventArgs e)
        {
            Data.DeviceName = PART_textBoxDeviceName.Text;
        }

        /// <summary>
        /// One handler serves all nine tiles and tells them apart by comparing the sender with each
        /// named border.
        /// </summary>
        private void Border_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // For a detected device the handler returns before setting e.Handled, so the mouse-up
            // is left unhandled and keeps routing.
            if(Data.IsDetectedDevice)
            {
                WindowMessageBox.ShowWarning("Сейчас нельзя менять тип, мастер создаёт устройство для нового подключения");
                return;
            }

            // A sender that matches none of the eight checks, border_a8_03 among them, selects
            // A8_03.
            if (sender == border_a4_02)
                Set_A4_02();
            else if (sender == border_a4_03)
                Set_A4_03();
            else if (sender == border_axr_01)
                Set_AXR_01();
            else if (sender == border_ax4_01)
                Set_AX4_01();
            else if (sender == border_a8_01)
                Set_A8_01();
            else if (sender == border_a4_04)
                Set_A4_04();
            else if (sender == border_a8_04)
                Set_A8_04();
            else if (sender == border_a8_05)
                Set_A8_05();
            else
                Set_A8_03();

            // Marking the tunnelling preview event handled stops further routing of this mouse-up,
            // including the bubbling MouseLeftButtonUp.
            e.Handled = true;
        }

        /// <summary>
        /// Each Set_ helper assigns all nine borders, so exactly one tile is green after any call.
        /// Adding a tile means adding its border line to every helper.
        /// </summary>
        private void Set_A4_02()
        {
            border_a4_02.BorderBrush = Brushes.Green;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A4_02;
        }

        private void Set_A4_03()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Green;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A4_03;
        }

        private void Set_AXR_01()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Green;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_AXR_01;
        }

        private void Set_AX4_01()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Green;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_AX4_01;
        }

        private void Set_A8_01()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Green;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A8_01;
        }

        /// <summary>
        /// This helper is also the fallback for SetData's default branch and for unmatched senders
        /// in the click handler.
        /// </summary>
        private void Set_A8_03()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Green;             
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;

            // Writing the type here keeps the highlighted tile and Data.DeviceTyp in step.
            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A8_03;
        }

        private void Set_A4_04()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Green;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Transparent;
            
            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A4_04;
        }

        private void Set_A8_04()
        {            
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Green;
            border_a8_05.BorderBrush = Brushes.Transparent;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A8_04;
        }

        private void Set_A8_05()
        {
            border_a4_02.BorderBrush = Brushes.Transparent;
            border_a4_03.BorderBrush = Brushes.Transparent;
            border_a4_04.BorderBrush = Brushes.Transparent;
            border_axr_01.BorderBrush = Brushes.Transparent;
            border_ax4_01.BorderBrush = Brushes.Transparent;
            border_a8_01.BorderBrush = Brushes.Transparent;
            border_a8_03.BorderBrush = Brushes.Transparent;
            border_a8_04.BorderBrush = Brushes.Transparent;
            border_a8_05.BorderBrush = Brushes.Green;

            Data.DeviceTyp = MirevelDeviceTyp.Mirag_A8_05;
        }
    }
}
