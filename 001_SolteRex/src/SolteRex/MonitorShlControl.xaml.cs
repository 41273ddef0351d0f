/*
 * Shows one monitor row per zone of a MirevelDeviceModel in a grid view, backed by a pool of 16
 * MonitorShlViewModel objects built in the constructor. Setting Model takes the row count from the
 * device type, or from dtR3Ext when IsForExtensionDevice is set, refills the bound collection from
 * the start of the pool when that count changes, and passes the model to each row. The same setter
 * removes or restores the column at position 7, depending on whether the config has BlockStrings.
 * IsForExtensionDevice must be set before Model, because the setter reads it.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace SolteRex
{
    #region MonitorShlControl.xaml.cs
    /// <summary>Reusable control: Datagrid - Mirevel MonitorShl</summary>
    public partial class MonitorShlControl : UserControl
    {
        #region Declaration
        /// <summary>Коллекция виртуальных зон для обычного подключения устройства</summary>
        private ObservableCollection<MonitorShlViewModel> _monShlViewModelAll;
        /// <summary>Коллекция виртуальных зон для частного использования</summary>
        private ObservableCollection<MonitorShlViewModel> _monShlViewModelColl;

        /// <summary>Прячем столбец</summary>
        private GridViewColumn _gvcHiddenText;
        /// <summary>
        /// Position of the column that is removed when BlockStrings is null and put back there when
        /// it is not; a null _gvcHiddenText means the column is currently shown.
        /// </summary>
        private int _gvcIndexText;
        #endregion

        #region Public static readonly property
        /// <summary>Dependency property: MonitorShl</summary>
        public static DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorShlControl));

        /// <summary>Это частный случай устройства (-R3Ext и -RT)</summary>
        public bool IsForExtensionDevice { get; set; }
        /// <summary>Адаптированная коллекция виртуальных зон</summary>
        public ObservableCollection<MonitorShlViewModel> MonShlViewModelColl
        {
            // The instance is created once and then only cleared and refilled, so a binding to it
            // stays attached across Model changes.
            get { return _monShlViewModelColl; }
        }
        /// <summary>Модель MirevelDeviceModel</summary>
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set
            {
                this.SetValue(ModelProperty, value);
                if (value != null)
                {
                    int count = 0;

                    // An extension device always takes the zone count of dtR3Ext, whatever
                    // value.Typ holds.
                    if (IsForExtensionDevice)
                        count = MirevelDeviceModelConst.GetShlsCount(MirevelDeviceTyp.dtR3Ext);
                    else
                        count = MirevelDeviceModelConst.GetShlsCount(value.Typ);
                    // The list is rebuilt only when the count changes; the pool holds 16 items, so
                    // a count above 16 makes the indexer below throw.
                    if (_monShlViewModelColl.Count != count)
                    {
                        _monShlViewModelColl.Clear();
                        for(int i = 0; i < count; i++)
                        {
                            _monShlViewModelColl.Add(_monShlViewModelAll[i]);
                        }
                    }
                    for (int i = 0; i < count; i++)
                    {
                        _monShlViewModelColl[i].ApplyViewModel(value, IsForExtensionDevice);
                    }

                    if (value.Config.BlockStrings != null)
                    {
                        // A held column was removed earlier, so it goes back at its old position
                        // and the field is cleared to mark it shown.
                        if (_gvcHiddenText != null)
                        { 
                            PART_gridViewShlMonitor.Columns.Insert(_gvcIndexText, _gvcHiddenText);
                            _gvcHiddenText = null;
                        }
                    }
                    else
                    {
                        // Removing only when nothing is held stops a second set without
                        // BlockStrings from taking out whatever column has moved into position 7.
                        if (_gvcHiddenText == null)
                        {
                            _gvcHiddenText = PART_gridViewShlMonitor.Columns[_gvcIndexText];
                            PART_gridViewShlMonitor.Columns.Remove(_gvcHiddenText);
                        }
                    }
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>static MonitorShlControl</summary>
        static MonitorShlControl()
        {
        }
        /// <summary>Constructor</summary>
        public MonitorShlControl()
        {
            IsForExtensionDevice = false;
            _gvcHiddenText = null;
            _gvcIndexText = 7;
            _monShlViewModelAll = new ObservableCollection<MonitorShlViewModel>();

            // Pool items carry indices 0 to 15 and are reused, so a row keeps its view model
            // instance across devices.
            for (int i = 0; i < 16; i++)
            {
                _monShlViewModelAll.Add(new MonitorShlViewModel(i));
            }

            _monShlViewModelColl = new ObservableCollection<MonitorShlViewModel>();

            InitializeComponent();
        }
        #endregion

        #region Event
        /// <summary>ScrollViewer внутри ListView прокручивает колесом мыши внешний ScrollViewer, который окружает ListView</summary>
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ListView && !e.Handled)
            {
                // Marking the event handled stops the ListView's own ScrollViewer from taking the
                // wheel; a fresh MouseWheelEventArgs with the same device, time and delta is then
                // raised on the parent so the outer ScrollViewer scrolls instead.
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((ListView)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
        #endregion
    }
    #endregion
}
