/*
 * Shows the text read from the history.txt resource in a dialog that is owned by the program's
 * current window and kept off the taskbar.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    //---------------------------------------------------------------------------
    public partial class WindowHistory : Window
    {
        //---------------------------------------------------------------------------
        const string HISTORY_PATH = @"history.txt";
        //---------------------------------------------------------------------------
        public static string History
        {
            get
            {
                // Reads the resource again on every access, because nothing is cached here.
                return ResourcesWpf.ReadText(HISTORY_PATH);
            }
        }
        //---------------------------------------------------------------------------
        public WindowHistory()
        {
            this.InitializeComponent();
            this.Owner = Program.CurrentWindow;
            this.ShowInTaskbar = false;
            // The text is loaded only once, at construction, so an open window does not show later
            // changes to the resource.
            this.textBox1.Text = History;
        }
        //---------------------------------------------------------------------------
    }
    //---------------------------------------------------------------------------
}
