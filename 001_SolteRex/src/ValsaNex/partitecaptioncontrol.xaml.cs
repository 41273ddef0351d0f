/*
 * Shows a section name in a text box and lets the user rename it through a prompt dialog opened
 * from a hyperlink, then raises OnChangeRazdelName with the new name.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for PartiteCaptionControl.xaml
    /// </summary>
    public partial class PartiteCaptionControl : UserControl
    {
        //Событие, которое возникает при изменении названия
        public event ChangeRazdelNameHandler OnChangeRazdelName;
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                // The field keeps the raw text, even when empty, while the box shows a
                // placeholder, so the dialog opens blank rather than with the placeholder.
                _value = value;
                if (value == "")
                {
                    value = "Не задано";
                }
                this.textBox1.Text = value;
            }
        }

        public PartiteCaptionControl()
        {
            InitializeComponent();
        }

        //Действия пользователя
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {                             
            var form = new SolteRex.WindowPromt("Введите название раздела", false, false);
            form.Text = _value;
            bool? res = form.ShowDialog();

            if(res == true)
            {                
                string result = form.Text;
                // Names longer than 15 characters are cut, so a 20-character entry keeps its first
                // 15.
                if (result.Length > 15)
                {
                    result = result.Substring(0, 15);
                }
                Value = result;
                OnChangeRazdelName(this, -1, Value);
            }
        }
    }
}
