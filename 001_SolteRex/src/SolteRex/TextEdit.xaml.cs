using System.Windows.Controls;

namespace SolteRex
{
    /// <summary>
    /// A one-line text field; Text is the text of its PART_textBox.
    /// </summary>
    public partial class TextEdit : UserControl
    {
        public string Text
        {
            get { return PART_textBox.Text; }
            set { PART_textBox.Text = value; }
        }

        public TextEdit()
        {
            InitializeComponent();
        }
    }
}
