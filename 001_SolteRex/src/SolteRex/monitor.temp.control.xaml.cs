/*
 * Code-behind for a temperature monitor control. The constructor creates a fixed pool of 32
 * MonitorTempViewModel rows once. Assigning Model re-points those rows at the new device and
 * refills MonTempViewModelColl, the bound collection, with only the rows whose sensor reports a
 * non-empty ID. Rows are reused across model changes rather than recreated. A wheel handler lets
 * scrolling over a ListView reach its parent.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for monitor.temp.control.xaml
    /// </summary>
    public partial class MonitorTempControl : UserControl
    {
        ObservableCollection<MonitorTempViewModel> _monTempViewModelAll;

        ObservableCollection<MonitorTempViewModel> _monTempViewModelColl;

        #region Dependency Property Stuff

        /// <summary>
        /// The CLR setter of Model does the row refresh. WPF bindings and XAML set a dependency
        /// property through SetValue directly, bypassing this setter, so the refresh runs only when
        /// code assigns Model.
        /// </summary>
        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorTempControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                // Drops the device from all 32 pooled rows first, so rows not re-added below keep
                // no device reference.
                for (int i = 0; i < 32; i++) _monTempViewModelAll[i].ApplyViewModel(null);
                _monTempViewModelColl.Clear();

                if (value != null)
                {
                    var device = value;

                    _monTempViewModelColl.Clear();

                    int count;
                    // 32 entries when the TelemEx configuration block exists, otherwise 5. The
                    // count must not exceed the 32 pooled rows.
                    if (device.Config.BlockTelemEx != null)
                    {
                        count = 32;
                    }
                    else
                    {
                        count = 5;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        // Only sensors with a non-empty ID become visible rows, added in index
                        // order.
                        if (device.TemperatureSensorGetID(i) != "")
                        {
                            _monTempViewModelAll[i].ApplyViewModel(device);
                            _monTempViewModelColl.Add(_monTempViewModelAll[i]);
                        }
                    }
                }
            }
        }

        public ObservableCollection<MonitorTempViewModel> MonTempViewModelColl { get { return _monTempViewModelColl; } }

        #endregion

        public MonitorTempControl()
        {
            _monTempViewModelAll = new ObservableCollection<MonitorTempViewModel>();
            for (int i = 0; i < 32; i++) _monTempViewModelAll.Add(new MonitorTempViewModel(i));
            
            _monTempViewModelColl = new ObservableCollection<MonitorTempViewModel>();

            this.InitializeComponent();
        }

        /// <summary>
        /// attach this to every ListView
        /// https://social.msdn.microsoft.com/Forums/vstudio/en-US/a450c21a-a960-4987-abd8-b44a6a6940ce/dataform-parent-cant-scroll-when-cursor-is-over-child-listview-in-server-virtual-mode?forum=wpf
        /// </summary>
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the original event handled so the ListView does not consume the wheel. It then
            // raises a new bubbling MouseWheelEvent on the ListView's parent, so an outer scroll
            // container scrolls instead.
            if ((sender is ListView) && (!e.Handled))
            {
                e.Handled = true;
                var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                e2.RoutedEvent = UIElement.MouseWheelEvent;
                e2.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(e2);
            }
        }
    }
}
