/*
 * Hosts the list of Talralia sensor rows, sized by the count that the device diagnostics report
 * rather than by device type. Assigning a non-null Model empties the list. The next Refresh
 * rebuilds the list whenever its row count differs from Diag.BlockTalralia.Count, then has every
 * row re-read the model. A preview handler passes wheel scrolling from the inner ListView up to
 * its parent.
 */
#region

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolteRex;

#endregion

namespace ValsaNex
{
    public partial class MonitorTalraliaControl
    {
        /// <summary>
        /// Created before InitializeComponent for the XAML bindings; it is only ever cleared and
        /// refilled.
        /// </summary>
        ObservableCollection<MonitorTalraliaViewModel> _monTalraliaViewModelColl;
        //ViewModel
        public static DependencyProperty
            ModelProperty = DependencyProperty.Register("Model", typeof (MirevelDeviceModel), typeof (MonitorTalraliaControl));

        //------------------------------------------------------
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel) GetValue(ModelProperty); }
            set
            {
                SetValue(ModelProperty, value);
                // A null model leaves the old rows in place, still holding the previous model.
                // Refresh then skips the rebuild but still refreshes those rows.
                if (value != null)
                {
                    _monTalraliaViewModelColl.Clear();
                }
            }
        }

        //ItemSource==ObservableCollection<ViewModel>
        //Binding==ViewModel.Propery

        public ObservableCollection<MonitorTalraliaViewModel> MonTalraliaViewModelColl
        {
            get { return _monTalraliaViewModelColl; }
        }

        //----------------------------------------------------------
        public MonitorTalraliaControl()
        {
            _monTalraliaViewModelColl = new ObservableCollection<MonitorTalraliaViewModel>();
            InitializeComponent();
        }

        //----------------------------------------------------------
        #region Members

        public void Refresh()
        {
            //Проверка на кол-во датчиков
            var model = this.Model;
            // When the count is unchanged the rows are kept as they are; rows are created here
            // rather than in the Model setter.
            if (null != model && model.Diag.BlockTalralia.Count != _monTalraliaViewModelColl.Count)
            {
                // Clear and rebuild keeps every _idx below BlockTalralia.Count, e.g. a count going
                // from 3 to 5 yields rows 0 to 4.
                _monTalraliaViewModelColl.Clear();
                var count = model.Diag.BlockTalralia.Count;
                for (var i = 0x00; i < count; i++)
                    _monTalraliaViewModelColl.Add(new MonitorTalraliaViewModel(i, model));
            }
            foreach (var monitorRieltViewModel in _monTalraliaViewModelColl)
                monitorRieltViewModel.Refresh();
        }

        #endregion

        //ListView в ListView sps 
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //pass mouse wheel event to the parent
            if (sender is ListView && !e.Handled)
            {
                // Handling the preview event keeps the inner ListView from using the wheel; the
                // copy raised on its parent bubbles up to the outer scroll host.
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control) sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
