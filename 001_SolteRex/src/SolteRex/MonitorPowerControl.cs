/*
 * Shows one row per power input of a device. Setting Model picks the row count from the device
 * type: 1, 3 or 4 for the listed types and 2 for any other. It fills the exposed collection from
 * four prebuilt MonitorPowerViewModel rows and passes the model to each row through
 * ApplyViewModel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for Monitor.Power.Control.xaml
    /// </summary>
    public partial class MonitorPowerControl : UserControl
    {
        //-----
        
        ObservableCollection<MonitorPowerViewModel> _monPowerViewModelAll;
        /// <summary>
        /// Displayed rows, always taken from the front of _monPowerViewModelAll in index order.
        /// </summary>
        ObservableCollection<MonitorPowerViewModel> _monPowerViewModelColl;
        //-----

        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorPowerControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set 
            { 
                SetValue(ModelProperty, value);
                MirevelDeviceModel model = value;
                if (model != null)
                {
                    int powersCount;
                    // Example: MIREVEL_GV_RPT gives 3 rows, and a type not listed gives 2.
                    switch (model.Typ)
                    {
                        case MirevelDeviceTyp.MIREVEL_GV_1ZONE:
                        case MirevelDeviceTyp.MIREVEL_GV_1ZONE_NAGREV:
                        case MirevelDeviceTyp.MIREVEL_GV_KLAPAN:
                        case MirevelDeviceTyp.MIREVEL_GV_3ZONE:
                        case MirevelDeviceTyp.MIREVEL_RRU_1ZONE:
                            powersCount = 1;
                            break;
                        case MirevelDeviceTyp.MIREVEL_GV_RPT:
                        case MirevelDeviceTyp.MIREVEL_TH_5_WEB:
                        case MirevelDeviceTyp.MIREVEL_GV_RPT_ETH:
                        case MirevelDeviceTyp.BK_RMV_06_Rdu01:
                        case MirevelDeviceTyp.RPT_WATER_TIGHT:
                            powersCount = 3;
                            break;
                        case MirevelDeviceTyp.MIREVEL_LPT_2:
                            powersCount = 4;
                            break;
                        default:
                            powersCount = 2;
                            break;
                    }
                    // The collection is rebuilt only when the count changes, so switching between
                    // types with equal counts keeps the same row objects in the list.
                    if (_monPowerViewModelColl.Count != powersCount)
                    {
                        _monPowerViewModelColl.Clear();
                        for (int i = 0; i < powersCount; i++)
                        {
                            _monPowerViewModelColl.Add(_monPowerViewModelAll[i]);
                        }
                    }

                    // ApplyViewModel runs on every set, even when the count is unchanged, so the
                    // rows follow the new model.
                    for (int i = 0; i < powersCount; i++)
                    {
                        _monPowerViewModelColl[i].ApplyViewModel( value );
                    }
                }
            }
        }

        public ObservableCollection<MonitorPowerViewModel> MonPowerViewModelColl
        {
            get { return _monPowerViewModelColl; }
        }

        //-----
        public MonitorPowerControl()
        {
            _monPowerViewModelAll = new ObservableCollection<MonitorPowerViewModel>();
            // Four rows cover the largest count, MIREVEL_LPT_2; a larger powersCount would make
            // the indexer throw.
            for (int i = 0; i < 4; i++)
            {
                _monPowerViewModelAll.Add( new MonitorPowerViewModel(i) );
            }

            _monPowerViewModelColl = new ObservableCollection<MonitorPowerViewModel>();

            InitializeComponent();
        }

        //-----
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Send scroll events to the parent element
            if ((sender is ListView) && !e.Handled)
            {
                // Same wheel forwarding as the outputs control: the event is handled here and
                // re-raised on the ListView's parent so the outer view scrolls.
                e.Handled = true;

                MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                args.RoutedEvent = UserControl.MouseWheelEvent;
                args.Source = sender;
                (((ListView)sender).Parent as UIElement).RaiseEvent(args);
            }
        }
    }
}
