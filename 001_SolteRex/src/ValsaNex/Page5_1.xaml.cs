/*
 * Edits the phone, PIN, operator, USSD and balance for two SIM cards, kept in index 0 and index 1
 * of the WizardData arrays. LoadData copies the stored values into the text boxes. It then makes
 * the page the DataContext of both operator combos, so they work through the CellOperator1 and
 * CellOperator2 properties. Choosing a known operator fills that SIM's USSD box from
 * CellProviderTypes.List. SaveData copies every field back when the page unloads. For Mirag_A8_05
 * the second SIM's controls are hidden.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Page of SIM cards with binding to CellProvider
    /// Interaction logic for WizardPage5_1.xaml
    /// </summary>
    public partial class WizardPage5_1 : WizardPage
    {

        /// <summary>
        /// The getter reads Data.SimOps, so Data must be set before the combo's binding reads it.
        /// </summary>
        public string CellOperator1
        {
            get
            {
                return Data.SimOps[0];
            }
            set
            {
                // A null value is ignored and leaves the stored operator as it was.
                if (value == null)
                    return;

                Data.SimOps[0] = value;


                // The first provider whose Name equals the value wins. Its Ussd replaces whatever
                // is in the USSD box. An unknown name leaves the box untouched.
                foreach (CellProvider prov in CellProviderTypes.List)
                {
                    if (value == prov.Name)
                    {
                        PART_textBoxSimUssd1.Text = prov.Ussd;
                        break;
                    }
                }
            }
        }
        public string CellOperator2
        {
            get
            {
                return Data.SimOps[1];
            }
            set
            {
                if (value == null)
                    return;

                Data.SimOps[1] = value;

                foreach (CellProvider prov in CellProviderTypes.List)
                {
                    if (value == prov.Name)
                    {
                        PART_textBoxSimUssd2.Text = prov.Ussd;
                        break;
                    }
                }
            }
        }

        public WizardPage5_1()
        {
            InitializeComponent();
        }

        public override void SetData(WizardData data)
        {
            Data = data;
            LoadData();
        }

        private void LoadData()
        {
            PART_textBoxSimPhone1.Text = Data.SimPhones[0];
            PART_textBoxSimPhone2.Text = Data.SimPhones[1];
            PART_textBoxSimPin1.Text = Data.SimPins[0];
            PART_textBoxSimPin2.Text = Data.SimPins[1];

            // Set here, after Data has been assigned, so that binding to the operator properties
            // finds the data present.
            PART_comboSimOp1.DataContext = this;
            PART_comboSimOp2.DataContext = this;

            // The USSD boxes get the stored text, not the provider default, so a hand-edited USSD
            // survives reloading.
            PART_textBoxSimUssd1.Text = Data.SimUssds[0];
            PART_textBoxSimUssd2.Text = Data.SimUssds[1];
            // Balances are shown as text and parsed back with ToFloatEx in SaveData.
            PART_textBoxSimBalance1.Text = Data.SimBalances[0].ToString();
            PART_textBoxSimBalance2.Text = Data.SimBalances[1].ToString();

            // Only the reserve-SIM labels and controls are hidden. SaveData still copies their
            // values into index 1.
            if (Data.DeviceTyp == MirevelDeviceTyp.Mirag_A8_05)
            {
                PART_lblReservedSim1.Visibility = Visibility.Hidden;
                PART_lblReservedSim2.Visibility = Visibility.Hidden;
                PART_lblReservedSim3.Visibility = Visibility.Hidden;
                PART_lblReservedSim4.Visibility = Visibility.Hidden;
                PART_lblReservedSim5.Visibility = Visibility.Hidden;
                PART_lblReservedSim6.Visibility = Visibility.Hidden;

                PART_textBoxSimPhone2.Visibility = Visibility.Hidden;
                PART_textBoxSimPin2.Visibility = Visibility.Hidden;
                PART_comboSimOp2.Visibility = Visibility.Hidden;
                PART_textBoxSimUssd2.Visibility = Visibility.Hidden;
                PART_textBoxSimBalance2.Visibility = Visibility.Hidden;
            }

        }

        private void WizardPage_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// Runs on Unloaded and on Finish pressed on this page.
        /// </summary>
        public override void SaveData()
        {
            Data.SimPhones[0] = PART_textBoxSimPhone1.Text;
            Data.SimPhones[1] = PART_textBoxSimPhone2.Text;
            Data.SimPins[0] = PART_textBoxSimPin1.Text;
            Data.SimPins[1] = PART_textBoxSimPin2.Text;

            // The `as string` cast gives null when nothing is selected or the value is not a
            // string, so SimOps can end up null.
            Data.SimOps[0] = PART_comboSimOp1.SelectedValue as string;
            Data.SimOps[1] = PART_comboSimOp2.SelectedValue as string;
            Data.SimUssds[0] = PART_textBoxSimUssd1.Text;
            Data.SimUssds[1] = PART_textBoxSimUssd2.Text;
            Data.SimBalances[0] = PART_textBoxSimBalance1.Text.ToFloatEx();
            Data.SimBalances[1] = PART_textBoxSimBalance2.Text.ToFloatEx();

        }
    }
}
