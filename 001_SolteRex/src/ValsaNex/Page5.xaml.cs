using System.Windows;
using System.Windows.Controls;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for WizardPage5.xaml
    /// </summary>
    public partial class WizardPage5 : WizardPage
    {
        public WizardPage5()
        {
            InitializeComponent();
        }

        public override void SetData(WizardData data)
        {
            Data = data;
            LoadData();
        }

        /// <summary>
        /// Expects at least two entries in each array. Index 0 is user 1, index 1 is user 2.
        /// </summary>
        private void LoadData()
        {
            PART_textBoxUserName1.Text = Data.UserNames[0];
            PART_textBoxUserName2.Text = Data.UserNames[1];
            PART_textBoxUserPhone1.Text = Data.UserPhones[0];
            PART_textBoxUserPhone2.Text = Data.UserPhones[1];
        }

        /// <summary>
        /// Edits reach Data only here, when the page unloads or Finish is pressed on it, not while
        /// the user types.
        /// </summary>
        private void WizardPage_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveData();
        }

        public override void SaveData()
        {
            Data.UserNames[0] = PART_textBoxUserName1.Text;
            Data.UserNames[1] = PART_textBoxUserName2.Text;
            Data.UserPhones[0] = PART_textBoxUserPhone1.Text;
            Data.UserPhones[1] = PART_textBoxUserPhone2.Text;
        }

    }
}
