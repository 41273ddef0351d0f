using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Asks the user for one value: typed into PART_textBox (Text), or picked from the items the
    /// caller puts into PART_comboBox (read back from PART_comboBox.Text). ShowDialog returns true
    /// on OK.
    /// </summary>
    public partial class WindowPromt : Window
    {
        private bool _isComboBox;

        public string Text
        {
            get { return PART_textBox.Text; }
            set { PART_textBox.Text = value; }
        }

        /// <summary>
        /// text is the question shown above the field and the window title. isComboBox shows the
        /// list instead of the text field. isChannel comes from the radio-sensor number prompt; the
        /// prompt looks the same with it.
        /// </summary>
        public WindowPromt(string text, bool isComboBox, bool isChannel = false)
        {
            InitializeComponent();
            Owner = Program.CurrentWindow;

            Title = text;
            PART_textBlock.Text = text;
            _isComboBox = isComboBox;
            if (isComboBox)
            {
                PART_textBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                PART_comboBox.Visibility = Visibility.Collapsed;
            }
            // Enter confirms the dialog like OK.
            PART_okCancelControl.PART_buttonOk.IsDefault = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isComboBox)
            {
                PART_comboBox.Focus();
            }
            else
            {
                PART_textBox.Focus();
                PART_textBox.SelectAll();
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
