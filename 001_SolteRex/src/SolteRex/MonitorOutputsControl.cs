/*
 * Shows the outputs of one device as a list of MonitorOutViewModel rows. Sixty-four row models are
 * created once and kept in _monOutViewModelAll. Setting Model clears the exposed collection,
 * refills it with the rows that apply to the device and calls ApplyViewModel on each so its
 * properties refresh. IsForExtensionDevice must be set before Model, because the setter reads it
 * to choose the layout.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for Monitor.Outputs.Control.xaml
    /// </summary>
    public partial class MonitorOutputsControl : UserControl
    {
        //-----
        
        ObservableCollection<MonitorOutViewModel> _monOutViewModelAll;
        /// <summary>
        /// Subset actually displayed, exposed through MonOutViewModelColl; it holds references into
        /// _monOutViewModelAll.
        /// </summary>
        ObservableCollection<MonitorOutViewModel> _monOutViewModelColl;

        public bool IsForExtensionDevice { get; set; }

        //-----
        
        public static DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorOutputsControl));
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set 
            { 
                SetValue(ModelProperty, value);

                MirevelDeviceModel model = value;
                if (model != null)
                {
                    int shlsCount = 0;
                    int remoteCount = 0;
                    int outsCount;
                    
                    // STEL_M001 shown as an extension gets five fixed outputs at indexes 0..4.
                    if (IsForExtensionDevice && (model.Typ == MirevelDeviceTyp.STEL_M001))  //Расширитель
                    {
                        outsCount = 5;
                    }
                    else
                    {
                        // MIREVEL_ZE_EMB leaves the list as it was; no rows are rebuilt.
                        if (model.Typ == MirevelDeviceTyp.MIREVEL_ZE_EMB) return;

                        outsCount = MirevelDeviceModelConst.GetOutputsCount(model.Typ);

                        // Remote outputs are appended after the local ones only when the remote
                        // block is firmware-supported, BlockDvn exists and IsOutletExistAbsolute
                        // holds.
                        if ((model.Config.BlockOutputs2Remote != null)
                            && model.Config.BlockOutputs2Remote.IsSupportedByFirmware
                            && (model.Config.BlockDvn != null)
                            && model.IsOutletExistAbsolute())
                        {
                            remoteCount = model.GetOutCountRemoteExcludingZe();
                        }
                        
                        // For any other extension device the loop starts at outsCount and covers
                        // five rows. Example: outsCount 4 gives i = 4..8, with remote indexes
                        // 0..4.
                        if (IsForExtensionDevice)
                        {
                            remoteCount = 5;
                            shlsCount = outsCount;
                        }
                    }

                    // cnt must not exceed 64, the number of prebuilt rows, or the indexer throws.
                    int cnt = outsCount + remoteCount;
                    _monOutViewModelColl.Clear();

                    for (int i = shlsCount; i < cnt; i++)
                    {
                        // Output 0 is not listed for MIREVEL_GV_1ZONE_NAGREV.
                        if (!IsForExtensionDevice
                            && (value.Typ == MirevelDeviceTyp.MIREVEL_GV_1ZONE_NAGREV)
                            && (i == 0)) continue;
                        // Outside extension mode, remote rows whose output is not in use are
                        // skipped.
                        if (!IsForExtensionDevice && i>=outsCount && !value.OutRemoteIsUsed(i - outsCount, true)) continue;
                        _monOutViewModelColl.Add(_monOutViewModelAll[i]);
                        // Local rows get remote index -1; remote rows get their position after the
                        // local outputs.
                        _monOutViewModelColl[_monOutViewModelColl.Count - 1].ApplyViewModel(model, IsForExtensionDevice, i < outsCount ? -1 : (i - outsCount));
                    }
                }
            }
        }

        public ObservableCollection<MonitorOutViewModel> MonOutViewModelColl
        {
            get { return _monOutViewModelColl; }
        }

        //-----
        public MonitorOutputsControl()
        {
            IsForExtensionDevice = false;
            _monOutViewModelAll = new ObservableCollection<MonitorOutViewModel>();
            // Each row's index equals its position, which Model relies on when picking
            // _monOutViewModelAll[i].
            for (int i = 0; i < 64; i++)
            {
                _monOutViewModelAll.Add(new MonitorOutViewModel(i));
            }

            _monOutViewModelColl = new ObservableCollection<MonitorOutViewModel>();
            InitializeComponent();
        }
        //-----
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Send scroll events to the parent element
            if ((sender is ListView) && !e.Handled)
            {
                // The ListView would otherwise consume the wheel. Marking it handled and raising a
                // fresh MouseWheelEvent on the ListView's parent lets an enclosing scroller scroll
                // instead.
                e.Handled = true;

                MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                args.RoutedEvent = UserControl.MouseWheelEvent;
                args.Source = sender;
                (((ListView)sender).Parent as UIElement).RaiseEvent(args);
            }
        }

    }
}
