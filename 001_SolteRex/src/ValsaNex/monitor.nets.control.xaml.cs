/*
 * Lists one row view-model per CAN bus of the device, and rebuilds the list each time Model is
 * set. The collection is created once and exposed for binding, so bound lists see Clear and Add
 * notifications rather than a new instance. Refresh forwards to each row. A preview wheel handler
 * passes scrolling from the inner list up to its parent.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Логика взаимодействия для MonitorNetsControl.xaml
    /// </summary>
    public partial class MonitorNetsControl
    {
        private ObservableCollection<MonitorNetsViewModel> _monNetsViewModelColl;

        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorNetsControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                // Clearing first means that setting null leaves the list empty. It also means that
                // assigning the same model again still yields exactly count rows instead of
                // duplicates.
                _monNetsViewModelColl.Clear();

                if (value != null)
                {
                    Int32 count;
                    // Every type, A8_01 included, gets two rows. The rows receive the indexes 0
                    // and 1.
                    switch (value.Typ)
                    {
                        case MirevelDeviceTyp.Mirag_A8_01:    count = 2; break;  //  2 CAN шины
                        default:                            count = 2; break;  //  2 CAN шины
                    }

                    for (Int32 i = 0; i < count; i++)
                    {
                        _monNetsViewModelColl.Add(new MonitorNetsViewModel(i, value));
                    }
                }
            }
        }

        public ObservableCollection<MonitorNetsViewModel> MonNetsViewModelColl { get { return _monNetsViewModelColl; } }

        public MonitorNetsControl()
        {
            // The collection is built before InitializeComponent and never replaced afterwards.
            // Model changes only clear and refill this same instance.
            _monNetsViewModelColl = new ObservableCollection<MonitorNetsViewModel>();

            this.InitializeComponent();
        }

        // вызывается с основного потока
        // переход в другой поток выполняется классом монитора
        // класс встроенных контролов - пофигу в каком потоке они обновятся
        // т.к. классы контролов встроенных вызывают updateui.
        public void Refresh()
        {
            foreach (MonitorNetsViewModel monVM in _monNetsViewModelColl)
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
                    // Marking the original event handled stops the ListView from scrolling itself.
                    // A new MouseWheel event with the same device, timestamp and delta is then
                    // raised on the list's parent, so an enclosing scroll area receives the wheel
                    // movement instead.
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
