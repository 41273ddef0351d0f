/*
 * Lets the user pick one of seven identification methods, each shown as a bordered text item.
 * SetData stores the shared WizardData and sets each text item's opacity from the device type.
 * Only a text at full opacity counts as selectable. SetData also sets the first item's label and
 * then applies the stored Ident through SetIdent. SetIdent outlines the chosen border in green and
 * writes the choice back to Data.Ident. SetData has to run before any click, because SetIdent
 * writes to Data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Prepare UI elements to dim at start
    /// Interaction logic for WizardPage4.xaml
    /// </summary>
    public partial class WizardPage4 : WizardPage
    {
        /// <summary>
        /// Opacity for options the device does not offer. The click handler tests for an opacity of
        /// exactly 1, so any other value here, or any other value set elsewhere, makes an option
        /// unclickable.
        /// </summary>
        const double OPACITY_DISABLED = 0.2;
        public WizardPage4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the availability switch before SetIdent, so the stored method is drawn on top of
        /// the right dimming. SetIdent does not check opacity, so a stored method is still outlined
        /// even if this device type dims it.
        /// </summary>
        public override void SetData(WizardData data)
        {
            Data = data;

            // Each case sets all seven opacities, so nothing is left over from an earlier call.
            // For example, Mirag_A4_04 leaves only the third option dimmed, while Mirag_AXR_01
            // dims the second, third, sixth and seventh.
            switch (data.DeviceTyp)
            {
                case MirevelDeviceTyp.Mirag_A4_02:
                case MirevelDeviceTyp.Mirag_A4_03:
                case MirevelDeviceTyp.Mirag_A8_01:
                case MirevelDeviceTyp.Mirag_A8_03:
                    PART_text1.Opacity = 1;
                    PART_text2.Opacity = 1;
                    PART_text3.Opacity = 1;
                    PART_text4.Opacity = 1;
                    PART_text5.Opacity = 1;
                    PART_text6.Opacity = OPACITY_DISABLED;
                    PART_text7.Opacity = OPACITY_DISABLED;
                    break;

                case MirevelDeviceTyp.Mirag_A4_04:
                case MirevelDeviceTyp.Mirag_A8_04:
                case MirevelDeviceTyp.Mirag_A8_05:
                    PART_text1.Opacity = 1;
                    PART_text2.Opacity = 1;
                    PART_text3.Opacity = OPACITY_DISABLED;
                    PART_text4.Opacity = 1;
                    PART_text5.Opacity = 1;
                    PART_text6.Opacity = 1;
                    PART_text7.Opacity = 1;
                    break;

                case MirevelDeviceTyp.Mirag_AXR_01:
                    PART_text1.Opacity = 1;
                    PART_text2.Opacity = OPACITY_DISABLED;
                    PART_text3.Opacity = OPACITY_DISABLED;
                    PART_text4.Opacity = 1;
                    PART_text5.Opacity = 1;
                    PART_text6.Opacity = OPACITY_DISABLED;
                    PART_text7.Opacity = OPACITY_DISABLED;
                    break;

                case MirevelDeviceTyp.Mirag_AX4_01:
                    PART_text1.Opacity = 1;
                    PART_text2.Opacity = 1;
                    PART_text3.Opacity = OPACITY_DISABLED;
                    PART_text4.Opacity = 1;
                    PART_text5.Opacity = 1;
                    PART_text6.Opacity = OPACITY_DISABLED;
                    PART_text7.Opacity = OPACITY_DISABLED;
                    break;
                // Any device type not listed above dims all seven options, so clicks can select
                // nothing.
                default:
                    PART_text1.Opacity = OPACITY_DISABLED;
                    PART_text2.Opacity = OPACITY_DISABLED;
                    PART_text3.Opacity = OPACITY_DISABLED;
                    PART_text4.Opacity = OPACITY_DISABLED;
                    PART_text5.Opacity = OPACITY_DISABLED;
                    PART_text6.Opacity = OPACITY_DISABLED;
                    PART_text7.Opacity = OPACITY_DISABLED;
                    break;
            }

            // Only these two device types get the longer first label. The summary page picks its
            // E_KEY wording under the same condition.
            if ((data.DeviceTyp == MirevelDeviceTyp.Mirag_AXR_01) || (data.DeviceTyp == MirevelDeviceTyp.Mirag_AX4_01))
            {
                PART_text1.Text = "Электронный ключ / Код";
            }
            else
            {
                PART_text1.Text = "Электронный ключ";
            }

            // Re-applies the method already in Data, so returning to this page shows the earlier
            // choice.
            SetIdent(data.Ident);
        }

        /// <summary>
        /// Each branch paints exactly one border green and the other six transparent. An ident
        /// outside these seven values leaves all brushes as they were, but it is still stored
        /// below.
        /// </summary>
        private void SetIdent(IdentTyp ident)
        {
            if (ident == IdentTyp.E_KEY)
            {
                border_1.BorderBrush = Brushes.Green;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
                border_5.BorderBrush = Brushes.Transparent;
                border_6.BorderBrush = Brushes.Transparent;
                border_7.BorderBrush = Brushes.Transparent;
            }
            else if (ident == IdentTyp.KEYBOARD_MIRAGE)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Green;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
                border_5.BorderBrush = Brushes.Transparent;
                border_6.BorderBrush = Brushes.Transparent;
                border_7.BorderBrush = Brushes.Transparent;
            }
            else if (ident == IdentTyp.KEYBOARD_PU_TM)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Green;
                border_4.BorderBrush = Brushes.Transparent;
                border_5.BorderBrush = Brushes.Transparent;
                border_6.BorderBrush = Brushes.Transparent;
                border_7.BorderBrush = Brushes.Transparent;
            }
            else if (ident == IdentTyp.SWITCH)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Green;
                border_5.BorderBrush = Brushes.Transparent;
                border_6.BorderBrush = Brushes.Transparent;
                border_7.BorderBrush = Brushes.Transparent;
            }
            else if (ident == IdentTyp.BUTTON)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
                border_5.BorderBrush = Brushes.Green;
                border_6.BorderBrush = Brushes.Transparent;
                border_7.BorderBrush = Brushes.Transparent;
            }
            else if (ident == IdentTyp.STEMAX_TM)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
                border_5.BorderBrush = Brushes.Transparent;
                border_6.BorderBrush = Brushes.Green;
                border_7.BorderBrush = Brushes.Transparent;
            }
            else if (ident == IdentTyp.STEMAX_RFID)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
                border_5.BorderBrush = Brushes.Transparent;
                border_6.BorderBrush = Brushes.Transparent;
                border_7.BorderBrush = Brushes.Green;
            }

            // Stored last, after the highlight, so Data always holds what the border shows. Data
            // is null until SetData has run.
            Data.Ident = ident;
        }

        /// <summary>
        /// Compares the sender with each of the seven borders, so one handler can serve them all. A
        /// click is accepted only when the matching text is at opacity 1, so a dimmed option
        /// ignores it.
        /// </summary>
        private void border_1_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender == border_1) && (PART_text1.Opacity == 1))
            {
                SetIdent(IdentTyp.E_KEY);
            }
            if ((sender == border_2) && (PART_text2.Opacity == 1))
            {
                SetIdent(IdentTyp.KEYBOARD_MIRAGE);
            }
            if ((sender == border_3) && (PART_text3.Opacity==1))
            {
                SetIdent(IdentTyp.KEYBOARD_PU_TM);
            }
            if ((sender == border_4) && (PART_text4.Opacity == 1))
            {
                SetIdent(IdentTyp.SWITCH);
            }
            if ((sender == border_5) && (PART_text5.Opacity == 1))
            {
                SetIdent(IdentTyp.BUTTON);
            }
            if ((sender == border_6) && (PART_text6.Opacity == 1))
            {
                SetIdent(IdentTyp.STEMAX_TM);
            }
            if ((sender == border_7) && (PART_text7.Opacity == 1))
            {
                SetIdent(IdentTyp.STEMAX_RFID);
            }
            // Marks the event handled even when the click was ignored. In WPF this also stops the
            // paired bubbling MouseLeftButtonUp from reaching its handlers.
            e.Handled = true;
        }
    }
}
