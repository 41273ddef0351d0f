/*
 * Shows one row per temperature sensor slot. The rows are rebuilt when Model is set and refreshed
 * by forwarding Refresh to each one. The collection is created once and exposed for binding, so a
 * model change only clears and refills it. Wheel events over the inner list are marked handled and
 * re-raised on the list's parent.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Логика взаимодействия для MonitorTempControl.xaml
    /// </summary>
    public partial class MonitorTempControl
    {
        private ObservableCollection<MonitorTempViewModel> _monTempViewModelColl;

        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorTempControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                // Clearing first means that a null model leaves no rows and that a repeated
                // assignment does not duplicate rows.
                _monTempViewModelColl.Clear();

                if (value != null)
                {
                    int count;
                    // Every type, A8_01 included, gets five rows. Index 0 is the main sensor, and
                    // indexes 1 to 4 map to external sensor entries 0 to 3 in the row view-model.
                    switch (value.Typ)
                    {
                        case MirevelDeviceTyp.Mirag_A8_01:    count = 5; break;  // основной + до 4х дополнительных через внешние шины
                        default:                            count = 5; break;  // основной + до 4х дополнительных через внешние шины
                    }

                    for (int i = 0; i < count; i++)
                    {
                        _monTempViewModelColl.Add(new MonitorTempViewModel(i, value));
                    }
                }
            }
        }

        public ObservableCollection<MonitorTempViewModel> MonTempViewModelColl { get { return _monTempViewModelColl; } }

        public MonitorTempControl()
        {
            _monTempViewModelColl = new ObservableCollection<MonitorTempViewModel>();

            this.InitializeComponent();
        }

        // вызывается с основного потока
        // переход в другой поток выполняется классом монитора
        // класс встроенных контролов - пофигу в каком потоке они обновятся
        // т.к. классы контролов встроенных вызывают updateui.
        public void Refresh()
        {
            // Each row raises its own notifications. The rows read the model directly, so they
            // show whatever Kernel last stored in the diagnostic blocks.
            foreach (MonitorTempViewModel monVM in _monTempViewModelColl)
            {
                monVM.Refresh();
            }
        }

        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is System.Windows.Controls.ListView)
            {
                if (!e.Handled)
                {
                    // Handling the preview event stops the ListView from scrolling itself. A copy
                    // with the same delta then bubbles from the parent, so an enclosing scroll
                    // area moves instead.
                    e.Handled = true;

                    MouseWheelEventArgs new_MouseWheelEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    new_MouseWheelEventArgs.RoutedEvent = MouseWheelEvent;
                    new_MouseWheelEventArgs.Source = sender;

                    ((sender as System.Windows.Controls.ListView).Parent as UIElement).RaiseEvent(new_MouseWheelEventArgs);
                }
            }
        }
    }
}
