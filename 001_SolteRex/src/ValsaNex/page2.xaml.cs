/*
 * Wizard page for the device's serial number, kept in WizardData.Serial. A zero serial is shown as
 * an empty box. Edits are parsed into Data.Serial, except on a detected device, where a warning
 * appears and the previous value is put back.
 */
using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for page2.xaml
    /// </summary>
    public partial class WizardPage2 : WizardPage
    {
        public WizardPage2()
        {
            InitializeComponent();
        }

        public override void SetData(WizardData data)
        {
            Data = data;

            if (Data.Serial > 0)
                textBox1.Text = Data.Serial.ToString();
            else
                textBox1.Text = "";

            Data.Serial = (uint)textBox1.Text.ToIntEx();

            textBox1.Focus();
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            uint serial = (uint)textBox1.Text.ToIntEx();

            if (Data.IsDetectedDevice && Data.Serial != serial)
            {
                WindowMessageBox.ShowWarning("Сейчас нельзя менять серийный номер, мастер создаёт устройство для нового подключения");
                // Restoring the text raises TextChanged again, but the re-parsed value then equals
                // Data.Serial and passes the check.
                textBox1.Text = Data.Serial.ToString();
                return;
            }

            Data.Serial = serial;
        }
    }
}
