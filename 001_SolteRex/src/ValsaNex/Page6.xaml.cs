/*
 * Builds a plain-text summary of the collected wizard settings and shows it in textBox1. SetData
 * only stores the shared WizardData. The text is built in the Loaded handler, so Data must be set
 * before the page loads. A change made after that shows up only when the page loads again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for WizardPage6.xaml
    /// </summary>
    public partial class WizardPage6 : WizardPage
    {
        public WizardPage6()
        {
            InitializeComponent();
        }

        public override void SetData(WizardData data)
        {
            Data = data;
        }

        private void WizardPage_Loaded(object sender, RoutedEventArgs e)
        {
            PrintInfo();

        }

        private void PrintInfo()
        {
            String info = "Сводная информация" + "\r\n";
            info += "Имя прибора: " + Data.DeviceName + "\r\n";
            info += "Тип прибора: ";
            // Any device type not matched earlier, Mirag_A8_03 included, prints the A8-03 label.
            if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_A4_02)
                info += "A4-02" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_A4_03)
                info += "A4-03" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_AXR_01)
                info += "AXR-01" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_AX4_01)
                info += "AX4-01" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_A8_01)
                info += "A8-01" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_A4_04)
                info += "A4-04" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_A8_04)
                info += "A8-04" + "\r\n";
            else if (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_A8_05)
                info += "A8-05" + "\r\n";
            else
                info += "A8-03" + "\r\n";
            info += "Серийный номер: " + Data.Serial.ToString() + "\r\n";
            info += "Количество разделов: " + Data.RazdelCount.ToString() + "\r\n";
            info += "Метод постановки/снятия: ";
            // The method line ends with a line break only for the seven known values. Any other
            // Ident appends nothing, so the first user entry continues on the same line.
            if (Data.Ident == IdentTyp.E_KEY)
            {
                // Uses the same condition as the first label on the identification page, so both
                // show the same wording.
                if ((Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_AXR_01) || (Data.DeviceTyp == SolteRex.MirevelDeviceTyp.Mirag_AX4_01))
                {
                    info += "Электронный ключ / Код" + "\r\n";
                }
                else
                {
                    info += "Электронный ключ" + "\r\n";
                }
            }
            else if (Data.Ident == IdentTyp.KEYBOARD_MIRAGE)
                info += "Клавиатура Мираж-КД" + "\r\n";
            else if (Data.Ident == IdentTyp.KEYBOARD_PU_TM)
                info += "Клавиатура ПУ-ТМ" + "\r\n";
            else if (Data.Ident == IdentTyp.SWITCH)
                info += "Скрытый выключатель" + "\r\n";
            else if (Data.Ident == IdentTyp.BUTTON)
                info += "Кнопка" + "\r\n";
            else if (Data.Ident == IdentTyp.STEMAX_TM)
                info += "STEMAX TM" + "\r\n";
            else if (Data.Ident == IdentTyp.STEMAX_RFID)
                info += "STEMAX RFID" + "\r\n";

            // Reads the index 0 and index 1 entries saved by the user page, shown as name/phone.
            info += string.Format("Пользователь 1: {0}/{1} \r\n", Data.UserNames[0], Data.UserPhones[0]);

            info += string.Format("Пользователь 2: {0}/{1} \r\n", Data.UserNames[1], Data.UserPhones[1]);

            // Prints phone, PIN, operator, USSD and balance, separated by slashes. A null operator
            // from the SIM page prints as empty text in string.Format.
            info += string.Format("Основная сеть GSM: {0}/PIN {1}/{2}/{3}/{4} \r\n", Data.SimPhones[0], Data.SimPins[0], Data.SimOps[0], Data.SimUssds[0], Data.SimBalances[0].ToString());
            // Mirag_A8_05 has no reserve-SIM line, matching the SIM page, which hides the second
            // SIM's controls for that type.
            if (Data.DeviceTyp != MirevelDeviceTyp.Mirag_A8_05)
            {
                info += string.Format("Резервная сеть GSM: {0}/PIN {1}/{2}/{3}/{4} \r\n", Data.SimPhones[1], Data.SimPins[1], Data.SimOps[1], Data.SimUssds[1], Data.SimBalances[1].ToString());
            }

            textBox1.Text = info;
        }

    }
}
