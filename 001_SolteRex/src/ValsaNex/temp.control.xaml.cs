/*
 * Shows and edits temperature sensor settings in a grid. Assigning Model from code rebuilds five
 * row view models, with row 0 shown as '*' and rows 1 to 4 numbered. It also hides or restores the
 * sixth grid column depending on whether the device's output block supports new tactic items. Each
 * TempViewModel reads and writes one entry of the model's string, telemetry and Dallas ROM tables
 * by its row index and marks the touched block dirty. Add and delete buttons pass their row number
 * to the callback given to Init, and ButtonAddDeleteVisibilityConverter decides which buttons each
 * row shows.
 */
using System;
using System.Collections.Generic;

// ---------------------
using System.Collections.ObjectModel;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// Interaction logic for TempControl.xaml
    /// </summary>
    public partial class TempControl : UserControl
    {
        // ========================================================================
        // DependencyProperty

        public static DependencyProperty ModelProperty;

        /// <summary>
        /// Свойство зависимости
        /// </summary>
        public MirevelDeviceModel Model
        {
            get { return (MirevelDeviceModel)GetValue(ModelProperty); }
            // WPF bindings and XAML set ModelProperty without calling this setter, so the rebuild
            // below runs only when code assigns Model directly. Assigning null stores null but
            // leaves the old rows and columns in place.
            set
            {
                SetValue(ModelProperty, value);

                if (value != null)
                {
                    MirevelDeviceModel model = value;

                    // --------------
                    // init

                    // DataContext
                    _tempViewModelColl.Clear();
                    // The five rows map to Temps and TelemLevel entries 0 to 4 and to Dallas ROMs
                    // 0 to 3 (see TempViewModel.ID).
                    int n = 5;
                    for (int i = 0; i < n; i++)
                        _tempViewModelColl.Add(new TempViewModel(i, value));

                    // --------------
                    // correct

                    DeviceBlockOutputs blockOut = model.Config.BlockOutputs;
                    // When BlockOutputs is null neither branch runs, so the column keeps whatever
                    // state the previous model left.
                    if (blockOut != null)
                        if (blockOut.IsNewTacticItemsSupported)
                        {
                            // Hide 'Out' column #6
                            if (_gvcHiddenOut == null)
                            {
                                // _gvcHiddenOut doubles as the hidden flag: non-null means the
                                // column at _gvcIndexOut has been removed and is kept here for
                                // restoring. This makes repeated hides or restores harmless.
                                _gvcHiddenOut = PART_gridViewTemp.Columns[_gvcIndexOut];
                                PART_gridViewTemp.Columns.Remove(_gvcHiddenOut);
                            }
                        }
                        else
                        {
                            // Restore 'Out' column #6
                            if (_gvcHiddenOut != null)
                            {
                                // Re-inserting at _gvcIndexOut puts the column back in sixth
                                // place, and clearing the field marks it as shown again.
                                PART_gridViewTemp.Columns.Insert(_gvcIndexOut, _gvcHiddenOut);
                                _gvcHiddenOut = null;
                            }
                        }
                }
            }
        }

        #region ---------- Binding properties

        private ObservableCollection<TempViewModel> _tempViewModelColl;
        /// <summary>
        /// Данные DataContext
        /// </summary>
        public ObservableCollection<TempViewModel> TempViewModelColl { get { return _tempViewModelColl; } }

        /// <summary>
        /// Иконка [+]
        /// </summary>
        public System.Windows.Media.ImageSource IconAddPng { get { return GuiImages.IconAdd.Source; } }

        /// <summary>
        /// Иконка [x]
        /// </summary>
        public System.Windows.Media.ImageSource IconDeletePng { get { return GuiImages.IconDelete.Source; } }
        #endregion

        #region ---------- Fields

        private GridViewColumn _gvcHiddenOut;
        private int _gvcIndexOut;
        #endregion

        /// <summary>
        /// Статический конструктор, регистрация свойств зависимости
        /// </summary>
        static TempControl()
        {
            ModelProperty = DependencyProperty.Register("Model", typeof(MirevelDeviceModel), typeof(TempControl));
        }
        private TempSensorHandler _callback;

        public TempControl()
        {
            _callback = null;
            _tempViewModelColl = new ObservableCollection<TempViewModel>();
            _gvcHiddenOut = null;
            // Index 5 is the sixth column, the 'Out' column that the Model setter hides or
            // restores.
            _gvcIndexOut = 5;

            InitializeComponent();
        }

        /// <summary>
        /// Until this is called, _callback stays null and clicks on the add and delete buttons are
        /// ignored.
        /// </summary>
        public void Init(TempSensorHandler callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Takes over the wheel event and re-raises a copy on the ListView's parent, so scrolling
        /// reaches the surrounding container instead of stopping at the list. The Handled check
        /// keeps the same event from being forwarded twice.
        /// </summary>
        private void listViewReRiseEvent_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ListView)
                if (!e.Handled)
                {
                    e.Handled = true;
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                    eventArg.Source = sender;
                    UIElement parent = ((ListView)sender).Parent as UIElement;
                    parent.RaiseEvent(eventArg);
                }
        }

        // [+] sensor
        private void buttonAddTempSensor_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            // Exclude '*' row
            if (button.Tag.ToString() != "*")
            {
                // Any Tag other than '*' must parse as an integer, and that number is passed to
                // the callback with Add.
                int i = int.Parse(button.Tag.ToString());
                if (_callback != null)
                    _callback(TempSensorOperation.Add, i);
            }
        }

        // [-] sensor
        private void buttonDeleteTempSensor_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            // Exclude '*' row
            if (button.Tag.ToString() != "*")
            {
                // Same rule as the add handler, with TempSensorOperation.Delete.
                int i = int.Parse(button.Tag.ToString());
                if (_callback != null)
                    _callback(TempSensorOperation.Delete, i);
            }
        }
    }

    // ============================================================================
    // TempViewModel DataContext
    #region ---------- TempViewModel ViewCollection

    public class TempViewModel : ModuleNotifyBase
    {
        // ---------------------------------------------------------------------------
        // State

        // CONST
        private int _idx;
        private MirevelDeviceModel _model;


        // ---------------------------------------------------------------------------
        // View Binding

        public string Index { get { return _idx == 0 ? "*" : _idx.ToString(); } }

        /// <summary>
        /// Text reads and writes Temps at the row index itself, so row 0 ('*') has its own name
        /// entry. A null value is ignored.
        /// </summary>
        public string Text
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockStrings != null))
                    return _model.Config.BlockStrings.Temps[_idx];
                else
                    return "";
            }

            set
            {
                if ((value != null) && (_model != null) && (_model.Config.BlockStrings != null))
                {
                    _model.Config.BlockStrings.Temps[_idx] = value;
                    _model.Config.BlockStrings.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The alarm flag is shown as a plain integer and cast straight to MirevelTelemFlag, so
        /// out-of-range numbers are stored unchecked.
        /// </summary>
        public int SendOutBandAlarm
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                    return (int)_model.Config.BlockTelem.TelemLevel[_idx].Enable;
                else
                    return 0;
            }

            set
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                {
                    _model.Config.BlockTelem.TelemLevel[_idx].Enable = (MirevelTelemFlag)value;
                    _model.Config.BlockTelem.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// TMin and TMax return 0 when the model or telemetry block is missing. Otherwise they read
        /// or write ValueMin or ValueMax of this row, and the setters mark the telemetry block
        /// dirty.
        /// </summary>
        public float TMin
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                    return _model.Config.BlockTelem.TelemLevel[_idx].ValueMin;
                else
                    return 0;
            }

            set
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                {
                    _model.Config.BlockTelem.TelemLevel[_idx].ValueMin = value;
                    _model.Config.BlockTelem.IsDirty = true;
                }
            }
        }

        public float TMax
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                    return _model.Config.BlockTelem.TelemLevel[_idx].ValueMax;
                else
                    return 0;
            }

            set
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                {
                    _model.Config.BlockTelem.TelemLevel[_idx].ValueMax = value;
                    _model.Config.BlockTelem.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Out is 0 when Param0 is 0, otherwise Param1 + 1. For example, Param0 = 1 and Param1 = 2
        /// give Out 3, which the warning text calls output D.
        /// </summary>
        public int Out
        {
            get
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                    if (_model.Config.BlockTelem.TelemLevel[_idx].Param0 > 0)
                        return _model.Config.BlockTelem.TelemLevel[_idx].Param1 + 1;
                    else
                        return 0;
                else
                    return 0;
            }

            set
            {
                if ((_model != null) && (_model.Config.BlockTelem != null))
                {
                    // Zero unbinds the row by clearing both parameters.
                    if (value == 0)
                    {
                        _model.Config.BlockTelem.TelemLevel[_idx].Param0 = 0;
                        _model.Config.BlockTelem.TelemLevel[_idx].Param1 = 0;
                    }
                    else
                    {
                        // The warning only informs; the binding is stored even if the output's
                        // tactic is not Termostat or no output is found. Output letters in the
                        // message are 1 F, 2 R, 3 D, and L for any higher value.
                        CommonBlockOutput output = _model.OutCommonBlockGet(value - 1);
                        if (output != null)
                            if (output.Tactic != OutputTactic.Termostat)
                                WindowMessageBox.ShowWarning("Установите параметр 'Конфигурация выходов' -> 'Тактика' в значение 'Терморегулятор' для выхода " + (value == 1 ? "F" : (value == 2 ? "R" : (value == 3 ? "D" : "L"))));

                        _model.Config.BlockTelem.TelemLevel[_idx].Param0 = 1;
                        // Stored zero-based, so Out 1 becomes Param1 0.
                        _model.Config.BlockTelem.TelemLevel[_idx].Param1 = (byte)(value - 1);
                    }

                    _model.Config.BlockTelem.IsDirty = true;
                }
            }
        }

        public ulong ID
        {
            get 
            {
                // Row 0 has no sensor. Row i reads Roms[i - 1], so rows 1 to 4 show ROMs 0 to 3.
                if (_idx == 0)
                    return 0;
                else
                    return _model.Config.BlockDallas.Roms[_idx - 1].Value64; 
            }
        }

        // ---------------------------------------------------------------------------
        // Methods
        public TempViewModel(int idx, MirevelDeviceModel model)
        {
            _idx = idx;
            _model = model;
        }
    }
    #endregion

    // ============================================================================
    // Converters
    #region ---------- ButtonAddDeleteVisibilityConverter
    public class ButtonAddDeleteVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // With 'AddDelete', the buttons are hidden on the '*' row. With 'Delete', an index
            // text of '0' hides them. Any other parameter shows the element only when the value is
            // '0'.
            if (parameter.ToString() == "AddDelete")
                return value.ToString() == "*" ? Visibility.Collapsed : Visibility.Visible;
            else if (parameter.ToString() == "Delete")
                return value.ToString() == "0" ? Visibility.Collapsed : Visibility.Visible;
            else
                return value.ToString() == "0" ? Visibility.Visible : Visibility.Collapsed;
        }

        public Object ConvertBack(Object value, Type targetType,
                                   Object parameter, CultureInfo culture)
        {
            // The converter is one-way, so a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
    #endregion
}
