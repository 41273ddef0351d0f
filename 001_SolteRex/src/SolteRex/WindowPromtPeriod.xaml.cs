/*
 * Dialog that edits a period given by two timestamps. The caller sets DtBeg and DtEnd, and
 * Window_Loaded shows them as text in the DdMmYyyyHhMmSs format. OK or the Return key parses both
 * boxes back into the properties and sets DialogResult to true only when both parse. After any
 * failed check a warning is shown and the dialog stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SolteRex
{
    public partial class WindowPromtPeriod : Window
    {
        #region Attributes
        /// <summary>
        /// Input before the dialog is shown and result after a true DialogResult. DtBeg may already
        /// hold a new value when parsing of the end then fails.
        /// </summary>
        public DateTime DtBeg { get; set; }
        public DateTime DtEnd { get; set; }
        #endregion


        #region ConstructorAndDispose
        public WindowPromtPeriod(string title)
        {
            InitializeComponent();
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            if (title != null)
            {
                this.Title = title;
            }
        }
        #endregion


        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PART_textBox1.Text = DtBeg.ToStringEx(TimeStampFormat.DdMmYyyyHhMmSs);
            PART_textBox2.Text = DtEnd.ToStringEx(TimeStampFormat.DdMmYyyyHhMmSs);
        }


        /// <summary>
        /// The begin field is parsed before the end field, and parsing stops at the first failure,
        /// so only one warning appears per attempt.
        /// </summary>
        private bool ProcessUserInput()
        {
            if (!ProcessUserInputPart(PART_textBox1.Text, false))
            {
                return false;
            }
            if (!ProcessUserInputPart(PART_textBox2.Text, true))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Splitting must give exactly two parts on a space, three on "/" and three on ":". The
        /// date parts are taken in day, month, year order. Each failed check shows a warning that
        /// names the begin or the end of the period and returns false without assigning the
        /// property.
        /// </summary>
        private bool ProcessUserInputPart(string dtStr, bool isEnd)
        {
            string[] part0 = dtStr.SplitEx(" ");
            if (part0.Length != 2)
            {
                if (isEnd)
                {
                    WindowMessageBox.ShowWarning("Проверьте конец периода: дата и время должны быть разделены пробелом");
                }
                else
                {
                    WindowMessageBox.ShowWarning("Проверьте начало периода: дата и время должны быть разделены пробелом");
                }
                return false;
            }

            string[] part1 = part0[0].SplitEx("/");
            if (part1.Length != 3)
            {
                if (isEnd)
                {
                    WindowMessageBox.ShowWarning("Проверьте конец периода: дата должна быть в формате дд/мм/гг");
                }
                else
                {
                    WindowMessageBox.ShowWarning("Проверьте начало периода: дата должна быть в формате дд/мм/гг");
                }
                return false;
            }

            int d = part1[0].ToIntEx();
            int m = part1[1].ToIntEx();
            // A two-digit year is offset by 2000, for example 24 becomes 2024; a four-digit year
            // is taken as is.
            int y = part1[2].ToIntEx();
            if (y < 100)
            {
                y += 2000;
            }
            // Milliseconds are always zero, so the parsed value has whole-second precision.
            int ms = 0;


            string[] part11 = part0[1].SplitEx(":");
            if (part11.Length != 3)
            {
                if (isEnd)
                {
                    WindowMessageBox.ShowWarning("Проверьте конец периода: время должно быть в формате чч/мм/сс");
                }
                else
                {
                    WindowMessageBox.ShowWarning("Проверьте начало периода: время должно быть в формате чч/мм/сс");
                }
                return false;
            }

            int hh = part11[0].ToIntEx();
            int mm = part11[1].ToIntEx();
            int ss = part11[2].ToIntEx();

            // Range checks are left to the DateTime constructor, which throws
            // ArgumentOutOfRangeException for values such as month 13 or 31 February. That
            // exception becomes a warning here.
            try
            {
                if (isEnd)
                {
                    DtEnd = new DateTime(y, m, d, hh, mm, ss, ms);
                }
                else
                {
                    DtBeg = new DateTime(y, m, d, hh, mm, ss, ms);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                if (isEnd)
                {
                    WindowMessageBox.ShowWarning("Проверьте конец периода: неверные дата или время");
                }
                else
                {
                    WindowMessageBox.ShowWarning("Проверьте начало периода: неверные дата или время");
                }
                return false;
            }
            return true;
        }


        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (ProcessUserInput())
            {
                // Assigning DialogResult ends a window opened with ShowDialog and passes the
                // result to the caller.
                DialogResult = true;
            }
        }


        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }


        /// <summary>
        /// Return acts like OK wherever this handler is attached. All other keys are ignored.
        /// </summary>
        private void Control_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (ProcessUserInput())
                {
                    DialogResult = true;
                }
            }
        }
        #endregion
    }
}
