/*
 * Lists network interface states for the bound device and adjusts the grid columns. Three
 * MonitorNetsViewModel instances are created once, and the bound collection holds one or two of
 * them, picked by device type. Each Model assignment rebuilds that collection only when its makeup
 * must change, applies the model to every entry, then shows or hides the Balance and SelfNumber
 * columns. Level images are exposed for the XAML, and wheel scrolling over the inner list is
 * passed up to its parent.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using ValsaNex;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for monitor.nets.control.xaml
    /// </summary>
    public partial class MonitorNetsControl : UserControl
    {
        /// <summary>
        /// Holds references to the three fixed instances below rather than new objects, so an
        /// unchanged layout keeps the same bound items.
        /// </summary>
        ObservableCollection<MonitorNetsViewModel> _monNetsViewModelColl;
        MonitorNetsViewModel _modelNet1_1;
        MonitorNetsViewModel _modelNet1_2;
        MonitorNetsViewModel _modelNet2_1;

        //Для прятки отображения столбца Баланс
        GridViewColumn _gvcHiddenBalance;
        /// <summary>
        /// Balance sits before SelfNumber, so hiding Balance moves SelfNumber one place left and
        /// showing it moves SelfNumber back. For example, with both shown SelfNumber is at 6; with
        /// Balance hidden it is at 5.
        /// </summary>
        int _gvcIndexBalance;
        //Для прятки отображения столбца Счетчик
        GridViewColumn _gvcHiddenSelfNumber;
        int _gvcIndexSelfNumber;

        public static DependencyProperty ModelProperty =
           DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(MonitorNetsControl));

        public MirevelDeviceModel Model
        {
            set
            {
                // The logic below runs only when Model is assigned through this CLR setter; a null
                // model leaves the collection and columns as they were.
                SetValue(ModelProperty, value);

                if (value != null)
                {
                    int numInterfaces;
                    // These four types show one interface; every other type shows two.
                    if (value.Typ == MirevelDeviceTyp.MIREVEL5_RS ||
                        value.Typ == MirevelDeviceTyp.MIREVEL10T ||
                        value.Typ == MirevelDeviceTyp.MIREVEL13 ||
                        value.Typ == MirevelDeviceTyp.MIREVEL17)
                    {
                        numInterfaces = 1;
                    }
                    else
                        numInterfaces = 2;

                    //Инициализация
                    if (_monNetsViewModelColl.Count != numInterfaces ||
                        ((_monNetsViewModelColl.Count > 1 && value.Typ == MirevelDeviceTyp.MIREVEL10_IP && _monNetsViewModelColl[1] != _modelNet2_1) ||
                         (_monNetsViewModelColl.Count > 1 && value.Typ != MirevelDeviceTyp.MIREVEL10_IP && _monNetsViewModelColl[1] == _modelNet2_1)))
                    {
                        // Rebuilt when the count is wrong or the second slot holds the wrong
                        // instance for the type. For example, going from MIREVEL10_IP to another
                        // two-interface type keeps a count of 2, but slot 1 holds _modelNet2_1, so
                        // the list is rebuilt with _modelNet1_2.
                        _monNetsViewModelColl.Clear();
                        _monNetsViewModelColl.Add(_modelNet1_1);
                        if (numInterfaces == 2)
                        {
                            if (value.Typ == MirevelDeviceTyp.MIREVEL10_IP)
                                _monNetsViewModelColl.Add(_modelNet2_1);
                            else
                                _monNetsViewModelColl.Add(_modelNet1_2);
                        }
                    }

                    // Every assignment refreshes the view models, even when the collection itself
                    // was left as it was.
                    foreach (MonitorNetsViewModel mnvm in _monNetsViewModelColl)
                    {
                        mnvm.ApplyViewModel(value);
                    }

                    //Для прятки/возврата отобажения столбца Баланс
                    bool isBalance = true;
                    if (isBalance)
                    {
                        if (_gvcHiddenBalance != null)
                        {
                            // Restored at its fixed index, and the SelfNumber index moves one
                            // place right because that column follows Balance.
                            this.PART_gridViewMonitorNets.Columns.Insert(_gvcIndexBalance, _gvcHiddenBalance);
                            _gvcHiddenBalance = null;
                            _gvcIndexSelfNumber++;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenBalance == null)
                        {
                            // Removing Balance shifts later columns left, so the SelfNumber index
                            // is lowered to match.
                            _gvcHiddenBalance = this.PART_gridViewMonitorNets.Columns[_gvcIndexBalance];
                            this.PART_gridViewMonitorNets.Columns.Remove(_gvcHiddenBalance);
                            _gvcIndexSelfNumber--;
                        }
                    }

                    //Для прятки/возврата отобажения столбца Счетчик
                    bool isSelfNumber = false;
                    if (isSelfNumber)
                    {
                        if (_gvcHiddenSelfNumber != null)
                        {
                            // Uses the SelfNumber index as already adjusted by the Balance step
                            // above, so the Balance step must run first.
                            this.PART_gridViewMonitorNets.Columns.Insert(_gvcIndexSelfNumber, _gvcHiddenSelfNumber);
                            _gvcHiddenSelfNumber = null;
                        }
                    }
                    else
                    {
                        if (_gvcHiddenSelfNumber == null)
                        {
                            _gvcHiddenSelfNumber = this.PART_gridViewMonitorNets.Columns[_gvcIndexSelfNumber];
                            this.PART_gridViewMonitorNets.Columns.Remove(_gvcHiddenSelfNumber);
                        }
                    }


                }
            }

            get
            {
                return (MirevelDeviceModel)GetValue(ModelProperty);
            }
        }

        /// <summary>
        /// The same collection instance for the control's whole life; only its contents change.
        /// </summary>
        public ObservableCollection<MonitorNetsViewModel> MonNetsViewModelColl
        {
            get
            {
                return _monNetsViewModelColl;
            }
        }

        /// <summary>
        /// These five level images come from GuiImages so the XAML can bind to them.
        /// </summary>
        public ImageSource Lvl020Png
        {
            get
            {
                return GuiImages.Lvl020.Source;
            }
        }

        public ImageSource Lvl040Png
        {
            get
            {
                return GuiImages.Lvl040.Source;
            }
        }

        public ImageSource Lvl060Png
        {
            get
            {
                return GuiImages.Lvl060.Source;
            }
        }

        public ImageSource Lvl080Png
        {
            get
            {
                return GuiImages.Lvl080.Source;
            }
        }

        public ImageSource Lvl100Png
        {
            get
            {
                return GuiImages.Lvl100.Source;
            }
        }
        
        public MonitorNetsControl()
        {
            _gvcHiddenBalance = null;
            _gvcIndexBalance = 4;
            _gvcHiddenSelfNumber = null;
            _gvcIndexSelfNumber = 6;
            // The collection and view models are created before InitializeComponent, so they
            // already exist when the XAML is loaded.
            _monNetsViewModelColl = new ObservableCollection<MonitorNetsViewModel>();
            _modelNet1_1 = new MonitorNetsViewModel(0, 0);
            _modelNet1_2 = new MonitorNetsViewModel(0, 1);
            _modelNet2_1 = new MonitorNetsViewModel(1, 0);
            InitializeComponent();
        }

        /// <summary>
        /// Marks the wheel event on the ListView as handled and raises a new MouseWheel event on
        /// its parent, so the outer container scrolls instead of the inner list taking the wheel.
        /// </summary>
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is ListView && !e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                //инциировать событие MouseWheel на родительском элементе
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
