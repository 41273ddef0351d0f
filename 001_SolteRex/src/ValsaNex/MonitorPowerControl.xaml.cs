/*
 * Hosts a list of power-supply rows for one device and passes refreshes on to them. Assigning
 * Model through its CLR setter rebuilds MonPowerViewModelColl with one MonitorPowerViewModel per
 * supply, and every row shares the model. Refresh then makes every row re-read the model. A
 * preview handler forwards mouse-wheel scrolling from the inner ListView to its parent so the
 * outer list still scrolls.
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
    /// <summary>
    /// Логика взаимодействия для MonitorPowerControl.xaml
    /// </summary>
    public partial class MonitorPowerControl
    {
        /// <summary>
        /// Created before InitializeComponent so that XAML bindings to MonPowerViewModelColl find a
        /// collection; afterwards the same instance is only cleared and refilled, never replaced.
        /// </summary>
        ObservableCollection<MonitorPowerViewModel> _monPowerViewModelColl;
        //ViewModel
        public static DependencyProperty
            ModelProperty = DependencyProperty.Register("Model", typeof (MirevelDeviceModel), typeof (MonitorPowerControl));

        //------------------------------------------------------
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel) GetValue(ModelProperty); }
            set
            {
                // Setting a non-null model rebuilds the rows; a null model leaves no rows.
                SetValue(ModelProperty, value);
                // Only a direct assignment to this property runs the rebuild; a WPF binding or a
                // SetValue call on ModelProperty changes the value without touching the rows.
                _monPowerViewModelColl.Clear();
                if (value != null)
                {
                    int count = 0x00;
                    // Both branches give two rows, index 0 and 1, which are the two supplies that
                    // MonitorPowerViewModel distinguishes.
                    switch (value.Typ)
                    {
                        case MirevelDeviceTyp.Mirag_A8_01:
                            count = 0x02;
                            break;
                        default:
                            count = 0x02;
                            break;
                    }

                    for (var i = 0x00; i < count; i++)
                        _monPowerViewModelColl.Add(new MonitorPowerViewModel(i, value));
                }
            }
        }

        //ItemSource==ObservableCollection<ViewModel>
        //Binding==ViewModel.Propery

        public ObservableCollection<MonitorPowerViewModel> MonPowerViewModelColl
        {
            get { return _monPowerViewModelColl; }
        }

        //----------------------------------------------------------
        public MonitorPowerControl()
        {
            _monPowerViewModelColl = new ObservableCollection<MonitorPowerViewModel>();
            InitializeComponent();
        }

        //----------------------------------------------------------
        #region Members

        public void Refresh()
        {
            foreach (var monPowerViewModel in _monPowerViewModelColl)
                monPowerViewModel.Refresh();
        }

        #endregion

        //ListView в ListView - до свистопляски
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //pass mouse wheel event to the parent
            if (sender is ListView && !e.Handled)
            {
                // Handling the preview event keeps the inner ListView from consuming the wheel. A
                // fresh bubbling MouseWheel raised on its parent lets the outer list scroll
                // instead.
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
