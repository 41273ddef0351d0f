/*
 * Wizard page that sets the number of partitions (1 to 4) by clicking one of four bordered tiles.
 * SetRazdel highlights the chosen tile green and stores the count in WizardData.RazdelCount.
 * SetData and the click handler both go through SetRazdel, so the highlight and the stored value
 * are updated together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for page3.xaml
    /// </summary>
    public partial class WizardPage3 : WizardPage
    {
        public WizardPage3()
        {
            InitializeComponent();
        }

        public override void SetData(WizardData data)
        {
            Data = data;

            SetRazdel(data.RazdelCount);
        }

        /// <summary>
        /// Only 1, 2 and 3 have their own branches; any other count lights border_4 but is stored
        /// unchanged. For example, 0 from the data shows tile 4 while RazdelCount stays 0.
        /// </summary>
        private void SetRazdel(int count)
        {
            if (count == 1)
            {
                border_1.BorderBrush = Brushes.Green;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
            }
            else if (count == 2)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Green;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Transparent;
            }
            else if (count == 3)
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Green;
                border_4.BorderBrush = Brushes.Transparent;
            }
            else
            {
                border_1.BorderBrush = Brushes.Transparent;
                border_2.BorderBrush = Brushes.Transparent;
                border_3.BorderBrush = Brushes.Transparent;
                border_4.BorderBrush = Brushes.Green;
            }

            Data.RazdelCount = count;
        }

        private void Border_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any sender other than the first three borders selects 4.
            if (sender == border_1)
                SetRazdel(1);
            else if (sender == border_2)
                SetRazdel(2);
            else if (sender == border_3)
                SetRazdel(3);
            else
                SetRazdel(4);

            // Marking the preview event handled stops this mouse-up from routing further.
            e.Handled = true;
        }
    }
}
