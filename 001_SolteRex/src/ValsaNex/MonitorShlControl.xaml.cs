/*
 * Hosts the list of Shl rows for one device and passes refreshes on to them. Assigning Model
 * through its CLR setter refills MonShlViewModelColl with one MonitorShlViewModel per Shl: eight
 * for Mirag_A8_01 and four for every other type, all sharing the model. Refresh makes every row
 * re-read the model. A preview handler forwards wheel scrolling from the inner ListView to its
 * parent.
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
    /// Логика взаимодействия для MonitorShlControl.xaml
    /// </summary>
    public partial class MonitorShlControl
    {
        /// <summary>
        /// Built before InitializeComponent so that XAML bindings to MonShlViewModelColl see a
        /// collection; after that it is only cleared and refilled.
        /// </summary>
        ObservableCollection<MonitorShlViewModel> _monShlViewModelColl;
        //ViewModel
        public static DependencyProperty
            ModelProperty = DependencyProperty.Register("Model", typeof (MirevelDeviceModel), typeof (MonitorShlControl));

        //------------------------------------------------------
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel) GetValue(ModelProperty); }
            // Setting the model rebuilds the row list, so rows always match the current device
            // type; a null model leaves no rows.
            set
            {
                // The rebuild below runs only on direct assignment; a binding or SetValue on
                // ModelProperty bypasses this setter and leaves the rows as they were.
                SetValue(ModelProperty, value);
                _monShlViewModelColl.Clear();
                if (value != null)
                {
                    var count = 0x00;
                    switch (value.Typ)
                    {
                        case MirevelDeviceTyp.Mirag_A8_01:
                            count = 0x08;
                            break;
                        default:
                            count = 0x04;
                            break;
                    }

                    // Each row indexes Diag.BlockShls.Shls and Config.BlockStrings.Shls by its
                    // number, so both arrays need at least count entries, e.g. eight for
                    // Mirag_A8_01.
                    for (var i = 0x00; i < count; i++)
                        _monShlViewModelColl.Add(new MonitorShlViewModel(i, value));
                }
            }
        }

        //ItemSource==ObservableCollection<ViewModel>
        //Binding==ViewModel.Propery

        public ObservableCollection<MonitorShlViewModel> MonShlViewModelColl
        {
            get { return _monShlViewModelColl; }
        }

        //----------------------------------------------------------
        public MonitorShlControl()
        {
            _monShlViewModelColl = new ObservableCollection<MonitorShlViewModel>();
            InitializeComponent();
        }

        //----------------------------------------------------------
        #region Members

        public void Refresh()
        {
            foreach (var monShlViewModel in _monShlViewModelColl)
                monShlViewModel.Refresh();
        }

        #endregion

        //ListView в ListView - до свистопляски
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //pass mouse wheel event to the parent
            if (sender is ListView && !e.Handled)
            {
                // Handling the preview event stops the inner ListView from taking the wheel; the
                // new bubbling event raised on its parent scrolls the outer list.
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
