/*
 * Lets the user list, add and remove up to 32 numbered zones of a device model, each zone being a
 * name string in model.Config.BlockStrings.Shls. A zone exists while its slot holds a non-empty
 * string, and the slots start after the device's own loop names. Setting Model fires the
 * dependency-property callback, which calls Load to rebuild the observable collection by scanning
 * 64 slots. Adding creates a view model and gives it default text, which writes the string into
 * the model and marks BlockStrings dirty. Deleting blanks the string and removes the item, so the
 * zone does not reappear on the next Load.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using SolteRex;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for StrelecControl.xaml
    /// </summary>
    public partial class StrelecControl : UserControl
    {
        /// <summary>
        /// Caps how many zones the list may hold, checked before the add prompt opens.
        /// </summary>
        private const int STRELEC_ZONES_MAX_COUNT = 32;
        /// <summary>
        /// Size of the zone number range: stored indices 0 to 63, shown to the user as 1 to 64.
        /// </summary>
        private const int STRELEC_ZONES_MAX_DIGIT = 64;

        /// <summary>
        /// Created once and never replaced, only cleared and refilled, so anything bound to it
        /// follows its changes through collection notifications.
        /// </summary>
        private ObservableCollection<StrelecShlViewModel> _strelecShlViewModelColl;


        #region Model

        /// <summary>
        /// Registered with OnModelPropertyChanged, so assigning a new model reloads the zone list.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ModelProperty =
            DependencyProperty.Register(
            "Model", 
            typeof(MirevelDeviceModel),
            typeof(StrelecControl),
            new PropertyMetadata(OnModelPropertyChanged)
            );

        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            set 
            {
                this.SetValue(ModelProperty, value); 
            }
        }

        #endregion

        #region StrelecShlViewModelColl

        public ObservableCollection<StrelecShlViewModel> StrelecShlViewModelColl
        {
            get 
            {
                return _strelecShlViewModelColl;
            }
        }

        #endregion

        public StrelecControl()
        {
            _strelecShlViewModelColl = new ObservableCollection<StrelecShlViewModel>();

            InitializeComponent();

            // Makes bindings in the XAML that have no explicit source resolve against this
            // control, including StrelecShlViewModelColl and Model.
            DataContext = this;

            Image image = new Image();
            image.Source = GuiImages.IconAdd.Source;
            PART_buttonAdd.Content = image;

            image = new Image();
            image.Source = GuiImages.IconDelete.Source;
            PART_buttonDel.Content = image;
        }



        /// <summary>
        /// WPF calls this after the property already holds the new value, so Load reads the new
        /// model through this.Model.
        /// </summary>
        private static void OnModelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MirevelDeviceModel model = (MirevelDeviceModel)e.NewValue;
            (sender as StrelecControl).SetModel(model);
        }

        private void SetModel(MirevelDeviceModel model)
        {
            Load();
        }

        /// <summary>
        /// Marks the wheel event handled and raises a new MouseWheel event on the list view's
        /// parent, so the parent, rather than the list, acts on the wheel.
        /// </summary>
        private void ListViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ListView && !e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = Control.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as System.Windows.UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
        
        /// <summary>
        /// Proposes a zone number, asks the user to confirm or change it, validates it, and adds
        /// the zone only if it is in range and not already present.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (_strelecShlViewModelColl.Count < STRELEC_ZONES_MAX_COUNT)
            {
                WindowPromt wp = new WindowPromt("Введите номер зоны от 1 до 64", false, false);
                // Finds one past the highest existing zone: with zones 0 and 3 present, index ends
                // at 4 and the prompt shows 5.
                int index = 0;
                foreach (StrelecShlViewModel shl in _strelecShlViewModelColl)
                {
                    if (shl.Zon >= index)
                    {
                        index = shl.Zon + 1;
                    }
                }

                // If the highest zone is 63 there is no next number, so the search restarts from 0
                // and takes the first unused index.
                if (index >= STRELEC_ZONES_MAX_DIGIT)
                {
                    index = 0;
                    for (; index < STRELEC_ZONES_MAX_DIGIT; index++)
                    {
                        if (!IsZoneAlreadyExist(index))
                        {
                            break;
                        }
                    }
                }

                if (index >= STRELEC_ZONES_MAX_DIGIT)
                {
                    WindowMessageBox.ShowError("Ошибка при добавлении зоны");
                    return;
                }
                
                // The prompt text is 1-based, so index 4 appears as "5".
                wp.Text = (index + 1).ToString();
                
                if (wp.ShowDialog() == true)
                {
                    try
                    {
                        // Convert.ToInt32 throws on non-numeric text; its message is shown and
                        // nothing is added.
                        index = Convert.ToInt32(wp.Text) - 1;
                    }
                    catch (Exception ex)
                    {
                        WindowMessageBox.ShowError(ex.Message);
                        return;
                    }

                    // Entering 65 gives index 64 and is rejected, as is 0, which gives -1.
                    if (index < 0 || index >= STRELEC_ZONES_MAX_DIGIT)
                    {
                        WindowMessageBox.ShowError("Значение вне диапазона");
                        return;
                    }

                    if (IsZoneAlreadyExist(index))
                    {
                        WindowMessageBox.ShowError("Зона с указанным номером уже существует");
                        return;
                    }

                    // The offset comes from GetShlsCount(Model.Typ), the same value Load uses, so
                    // the new item addresses the same slot that Load will scan.
                    StrelecShlViewModel shl = new StrelecShlViewModel(MirevelDeviceModelConst.GetShlsCount(Model.Typ), index, Model);
                    // Assigning the text writes a non-empty string into the model and sets
                    // IsDirty, and that string is what lets Load find the zone again.
                    shl.StrelecShlText = "Зона " + (index + 1).ToString();
                    _strelecShlViewModelColl.Add(shl);
                }
            }
            else
            {
                WindowMessageBox.ShowWarning("Нельзя добавить более " + STRELEC_ZONES_MAX_COUNT + " зон");
            }
        }
        

        /// <summary>
        /// Linear scan of the current collection by zero-based zone number.
        /// </summary>
        private bool IsZoneAlreadyExist(int zon)
        {
            foreach (StrelecShlViewModel shl in _strelecShlViewModelColl)
            {
                if (shl.Zon == zon)
                {
                    return true;
                }
            }

            return false;
        }

        private void buttonDel_Click(object sender, RoutedEventArgs e)
        {
            // Selected items are copied first, so removing them from the collection does not
            // change the set being enumerated.
            List<StrelecShlViewModel> shls = new List<StrelecShlViewModel>();
            foreach (StrelecShlViewModel shl in PART_listView.SelectedItems)
            {
                shls.Add(shl);
            }

            if (shls.Count > 0)
            {
                MessageBoxResult dialogResult;
                if (shls.Count > 1)
                {
                    dialogResult = WindowMessageBox.ShowQuestion("Удалить зоны?");
                }
                else
                {
                    dialogResult = WindowMessageBox.ShowQuestion("Удалить зону?");
                }

                if (dialogResult == MessageBoxResult.Yes)
                {
                    for(int i = 0; i < shls.Count; i++)
                    {
                        // Blanking the model string before removal clears the zone's slot, marks
                        // the config dirty, and keeps Load from recreating the zone.
                        shls[i].StrelecShlText = "";
                        _strelecShlViewModelColl.Remove(shls[i]);
                    }
                }
            }
            else
            {
                WindowMessageBox.ShowInformation("Для удаления одной или нескольких зон сделайте выбор из списка, затем нажмите 'Удалить'");
            }
        }

        /// <summary>
        /// Rebuilds the collection from the current model; with a null model the list stays empty.
        /// </summary>
        public void Load()
        {
            MirevelDeviceModel model = this.Model;
            _strelecShlViewModelColl.Clear();

            if (model != null)
            {

                _strelecShlViewModelColl.Clear();

                // Each zone name lives at Shls[offset + zone], after the module's own loop names,
                // so zone 5 on a device with 8 loops is Shls[13]. Indices offset through offset +
                // 63 are read, which covers zones 1 to 64.
                int offset = MirevelDeviceModelConst.GetShlsCount(model.Typ);
                for (int i = 0; i < STRELEC_ZONES_MAX_DIGIT; i++)
                {
                    // A non-empty string marks an existing zone.
                    if (model.Config.BlockStrings.Shls[offset + i].Length > 0)
                    {
                        _strelecShlViewModelColl.Add(new StrelecShlViewModel(offset, i, model));
                    }
                }
            }
        }
    }

    /// <summary>
    /// View model for one zone, reading and writing its name directly in the model's Shls array
    /// instead of keeping a copy.
    /// </summary>
    public class StrelecShlViewModel : ModuleNotifyBase
    {
        private MirevelDeviceModel _model;
        /// <summary>
        /// _zonOffset is the number of loop-name slots before the zones; _zon is the zero-based
        /// zone number.
        /// </summary>
        private int _zonOffset, _zon;

        public int Zon 
        {
            get
            {
                return _zon;
            }
        }

        public string StrelecIndex
        {
            get
            {
                // One-based display number, so zone 0 shows as "1".
                return (_zon + 1).ToString();
            }
        }

        public string StrelecShlText
        {
            get
            {
                // Falls back to an empty string when there is no model or no BlockStrings.
                if (_model != null && _model.Config.BlockStrings != null)
                {
                    return _model.Config.BlockStrings.Shls[_zonOffset + _zon];
                }
                return "";
            }
            set
            {
                // Null values are ignored.
                if (value != null && _model != null && _model.Config.BlockStrings != null)
                {
                    // The write and the dirty flag happen only on a real change, so assigning the
                    // same text leaves IsDirty as it was.
                    if(_model.Config.BlockStrings.Shls[_zonOffset + _zon] != value)
                    {
                        _model.Config.BlockStrings.Shls[_zonOffset + _zon] = value;
                        _model.Config.BlockStrings.IsDirty = true;
                    }
                }
            }
        }

        public StrelecShlViewModel(int zonOffset, int zon, MirevelDeviceModel model)
        {
            _zonOffset = zonOffset;
            _zon = zon;
            _model = model;
        }
    }
}
