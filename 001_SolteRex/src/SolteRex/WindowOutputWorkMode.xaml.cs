/*
 * Dialog that edits the timing of one output: the delay before switching, the work time, and, in
 * pulse mode, the on and off times. Window_Loaded copies the four values from the
 * CommonBlockOutput returned by OutCommonBlockGet into private fields, then sets the four combo
 * boxes' DataContext to this window. The bound properties translate between those stored values
 * and list indices through DelayToIndex and IndexToDelay. Picking the custom index reveals a text
 * box for a typed value, which the DecideEditCustom methods manage. PART_buttonOk_Click writes the
 * values back into the same CommonBlockOutput, calls OutCommonBlockSetDirty and sets DialogResult
 * to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;


namespace SolteRex
{
    public partial class WindowOutputWorkMode : Window
    {
        #region Attributes
        /// <summary>
        /// Top index of the work-time list. There, index 22 (MAX_WORK_TIME_INDEX - 1) stands for
        /// uint.MaxValue and index 21 is the typed-value slot. The delay-before list has an extra
        /// zero entry and no uint.MaxValue entry, so its typed-value slot is 22.
        /// </summary>
        private const int MAX_WORK_TIME_INDEX = 23;
        private MirevelDeviceModel _model;
        private int _outIndex;
        private int _outIndexRemote;
        /// <summary>
        /// Output being edited. It is set only in Window_Loaded, when the device has output lists,
        /// and is written to in PART_buttonOk_Click.
        /// </summary>
        private CommonBlockOutput _cbOutput;
        /// <summary>
        /// Working copies of the four timing values. Each holds a preset, uint.MaxValue for the
        /// work time, or a typed value. Right after the custom entry is chosen, a field briefly
        /// holds the raw index that IndexToDelay returns; the matching DecideEditCustom method then
        /// replaces it with 500.
        /// </summary>
        private uint _delBefore;
        private uint _wrkTime;
        private uint _wrkTimeOn1;
        private uint _wrkTimeOff1;
        #endregion


        #region ForDataBinding
        public MirevelDeviceModel Model { get { return _model; } set { _model = value; } }
        public System.Windows.Media.ImageSource OutConstPng {get { return GuiImages.OutConst.Source; } }
        public System.Windows.Media.ImageSource OutPulsePng {get { return GuiImages.OutPulse.Source; } }
        /// <summary>
        /// The bound value is a list index, not the stored delay. The getter maps _delBefore with
        /// the zero entry enabled: 0 gives 0, 5000 gives 4, and 1234 gives 22. The setter stores
        /// the mapped delay before calling DecideEditCustomDelayBefore, because that method reads
        /// _delBefore to fill its text box.
        /// </summary>
        public uint DelayBefore
        {
            get
            {
                return DelayToIndex(_delBefore, true, false);
            }
            set
            {
                _delBefore = IndexToDelay(value, true, false);
                DecideEditCustomDelayBefore(value);
            }
        }
        /// <summary>
        /// Uses the mapping with the constant entry and without a zero entry. uint.MaxValue maps to
        /// 22, 1000 to 0, 5000 to 3, and any other value to the custom index 21.
        /// </summary>
        public uint WorkTime
        {
            get
            {
                return DelayToIndex(_wrkTime, false, true);
            }
            set
            {
                _wrkTime = IndexToDelay(value, false, true);
                DecideEditCustomWorkTime(value);
            }
        }
        /// <summary>
        /// The on and off times share the plain mapping, with no zero entry and no constant entry.
        /// 1000 maps to 0 and 10800000 to 20. Any other value, including 0 and uint.MaxValue, maps
        /// to the custom index 21.
        /// </summary>
        public uint OnTime
        {
            get
            {
                return DelayToIndex(_wrkTimeOn1, false, false);
            }
            set
            {
                _wrkTimeOn1 = IndexToDelay(value, false, false);
                DecideEditCustomOn(value);
            }
        }
        public uint OffTime
        {
            get
            {
                return DelayToIndex(_wrkTimeOff1, false, false);
            }
            set
            {
                _wrkTimeOff1 = IndexToDelay(value, false, false);
                DecideEditCustomOff(value);
            }
        }
        #endregion


        #region ConstructorAndDispose
        /// <summary>
        /// Only stores the indices and the model. Nothing is read from the model until
        /// Window_Loaded runs.
        /// </summary>
        public WindowOutputWorkMode(int outIndex, int outIndexRemote, MirevelDeviceModel model)
        {
            _outIndex = outIndex;
            _outIndexRemote = outIndexRemote;
            InitializeComponent();
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            _model = model;
        }
        #endregion


        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fallback suffix for the title when no output block is read. If _model is null, the
            // method returns before the title is set at all.
            string outName = Application.Current.FindResource("notDetermined").ToString();
            MirevelDeviceModel model = _model;
            if (model == null)
            {
                return;
            }
            // For this device type, the output lists are checked on the linked DeviceSti, while
            // OutCommonBlockGet below is still called on _model.
            if (_model.Typ == MirevelDeviceTyp.FireControlPanelModuleSti)
            {
                model = _model.DeviceSti;
            }
            if (model != null)
            {
                // Either output list being present is enough. OutCommonBlockGet receives both
                // indices.
                if ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null))
                {
                    _cbOutput = _model.OutCommonBlockGet(_outIndex, _outIndexRemote);
                    outName = _cbOutput.Name;
                    // The values are copied into the fields before the DecideEditCustom calls
                    // below. Those calls read the fields to fill the text boxes and may raise a
                    // value below 100 to 500.
                    _delBefore = _cbOutput.DelayBefore;
                    _wrkTime = _cbOutput.WorkTime;
                    _wrkTimeOn1 = _cbOutput.WorkTimeOn1;
                    _wrkTimeOff1 = _cbOutput.WorkTimeOff1;
                    // The combo boxes get this window as their DataContext only after the fields
                    // are filled, so anything they bind to on it sees the output's values rather
                    // than zero defaults.
                    PART_comboDelayBefore.DataContext = this;
                    PART_comboWorkTime.DataContext = this;
                    PART_comboOn.DataContext = this;
                    PART_comboOff.DataContext = this;

                    // Shows or hides the custom text boxes from the stored values directly. For
                    // example, a stored delay of 1234 maps to index 22 and reveals
                    // PART_textBoxDelayBefore holding 1234.
                    uint newIdx = DelayToIndex(_delBefore, true, false);
                    DecideEditCustomDelayBefore(newIdx);

                    newIdx = DelayToIndex(_wrkTime, false, true);
                    DecideEditCustomWorkTime(newIdx);

                    // WorkMode 0 shows the constant image and hides every on and off control. Any
                    // other value shows the pulse image and lets DecideEditCustomOn and
                    // DecideEditCustomOff decide whether the on and off text boxes appear.
                    if (_cbOutput.WorkMode == 0)
                    {
                        PART_imageConst.Visibility = Visibility.Visible;
                        PART_imagePulse.Visibility = Visibility.Collapsed;
                        
                        PART_textBoxOn.Visibility = Visibility.Collapsed;
                        PART_labelMs3.Visibility = Visibility.Collapsed;

                        PART_textBoxOff.Visibility = Visibility.Collapsed;
                        PART_labelMs4.Visibility = Visibility.Collapsed;

                        PART_labelOn.Visibility = Visibility.Collapsed;
                        PART_comboOn.Visibility = Visibility.Collapsed;
                        PART_labelOff.Visibility = Visibility.Collapsed;
                        PART_comboOff.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PART_imageConst.Visibility = Visibility.Collapsed;
                        PART_imagePulse.Visibility = Visibility.Visible;

                        newIdx = DelayToIndex(_wrkTimeOn1, false, false);
                        DecideEditCustomOn(newIdx);

                        newIdx = DelayToIndex(_wrkTimeOff1, false, false);
                        DecideEditCustomOff(newIdx);

                        PART_labelOn.Visibility = Visibility.Visible;
                        PART_comboOn.Visibility = Visibility.Visible;
                        PART_labelOff.Visibility = Visibility.Visible;
                        PART_comboOff.Visibility = Visibility.Visible;
                    }
                    // Runs after the DecideEditCustom calls, each of which may have focused a text
                    // box, so a loaded dialog opens with Cancel focused.
                    PART_buttonCancel.Focus();
                }
            }
            this.Title = Application.Current.FindResource("releWorkModeSettings").ToString() + " " + outName;
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }


        private void PART_buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Resolves the model and checks the output lists the same way Window_Loaded does
            // before it sets _cbOutput.
            MirevelDeviceModel model = _model;
            if (model == null)
            {
                return;
            }
            if (_model.Typ == MirevelDeviceTyp.FireControlPanelModuleSti)
            {
                model = _model.DeviceSti;
            }
            if (model != null)
            {
                if ((model.Config.BlockOutputs2 != null) || (model.Config.BlockOutputs2Remote != null))
                {
                    // Each value comes from its field unless it maps to the custom slot. In that
                    // case the text box is parsed with ToUInt32Ex and raised to at least 100: a
                    // typed 40 is saved as 100, and a typed 2500 is saved as 2500.
                    uint val = _delBefore;
                    // The delay-before custom slot is 22 because that list has the zero entry. The
                    // other three values use 21.
                    if (DelayToIndex(val, true, false) == MAX_WORK_TIME_INDEX - 1)
                    {
                        // ручное задание задержек
                        val = PART_textBoxDelayBefore.Text.ToUInt32Ex();
                        if (val < 100)
                        {
                            val = 100;
                        }
                    }
                    // A typed value that equals a preset, such as 5000, is stored as that number,
                    // and the dialog reopens with the preset entry selected rather than the custom
                    // one.
                    _cbOutput.DelayBefore = val;

                    val = _wrkTime;
                    // Work time checks 21, not 22. Index 22 here means uint.MaxValue, which is
                    // saved unchanged from the field.
                    if (DelayToIndex(val, false, true) == MAX_WORK_TIME_INDEX - 2)
                    {
                        // ручное задание задержек
                        val = PART_textBoxWorkTime.Text.ToUInt32Ex();
                        if (val < 100)
                        {
                            val = 100;
                        }
                    }
                    _cbOutput.WorkTime = val;

                    // The on and off times are written only in pulse mode. In constant mode,
                    // _cbOutput keeps whatever values it already had for them.
                    if (_cbOutput.WorkMode != 0)
                    {
                        val = _wrkTimeOn1;
                        if (DelayToIndex(val, false, false) == MAX_WORK_TIME_INDEX - 2)
                        {
                            // ручное задание задержек
                            val = PART_textBoxOn.Text.ToUInt32Ex();
                            if (val < 100)
                            {
                                val = 100;
                            }
                        }
                        _cbOutput.WorkTimeOn1 = val;

                        val = _wrkTimeOff1;
                        if (DelayToIndex(val, false, false) == MAX_WORK_TIME_INDEX - 2)
                        {
                            // ручное задание задержек
                            val = PART_textBoxOff.Text.ToUInt32Ex();
                            if (val < 100)
                            {
                                val = 100;
                            }
                        }
                        _cbOutput.WorkTimeOff1 = val;
                    }
                    
                    // The edits above were made directly on _cbOutput. OutCommonBlockSetDirty
                    // receives only _outIndexRemote.
                    _model.OutCommonBlockSetDirty(_outIndexRemote);
                }
            }
            // Set whether or not an output was loaded, so the caller gets a true result even when
            // nothing was written.
            DialogResult = true;
        }
        #endregion


        #region Service
        /// <summary>
        /// Maps a stored value to a list index through a fixed chain of comparisons. isConstDelay
        /// adds a top entry for uint.MaxValue at 23 or 22. isZeroDelay adds index 0 for a zero
        /// value and shifts every preset up by one. The presets 1000 through 10800000 take the
        /// following indices in order, and any other value falls to the custom slot, 22 or 21. For
        /// example, (7000, false, false) gives 4 and (7000, true, false) gives 5.
        /// </summary>
        private uint DelayToIndex(uint delay, bool isZeroDelay, bool isConstDelay)
        {
            if (isConstDelay)
            {
                if (delay == uint.MaxValue)
                {
                    return (uint)(MAX_WORK_TIME_INDEX - (isZeroDelay ? 0 : 1));
                }
            }
            if (isZeroDelay)
            {
                if (delay == 0)
                {
                    return 0;
                }
            }
            if (delay == 1000)
            {
                return (uint)(1 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 2000)
            {
                return (uint)(2 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 3000)
            {
                return (uint)(3 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 5000)
            {
                return (uint)(4 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 7000)
            {
                return (uint)(5 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 10000)
            {
                return (uint)(6 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 15000)
            {
                return (uint)(7 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 20000)
            {
                return (uint)(8 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 30000)
            {
                return (uint)(9 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 60000)
            {
                return (uint)(10 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 120000)
            {
                return (uint)(11 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 180000)
            {
                return (uint)(12 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 300000)
            {
                return (uint)(13 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 420000)
            {
                return (uint)(14 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 600000)
            {
                return (uint)(15 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 900000)
            {
                return (uint)(16 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 1200000)
            {
                return (uint)(17 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 1800000)
            {
                return (uint)(18 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 3600000)
            {
                return (uint)(19 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 7200000)
            {
                return (uint)(20 - (isZeroDelay ? 0 : 1));
            }
            if (delay == 10800000)
            {
                return (uint)(21 - (isZeroDelay ? 0 : 1));
            }
            return (uint)(22 - (isZeroDelay ? 0 : 1)); // ручное задание задержек
        }


        /// <summary>
        /// Inverse of DelayToIndex for the same flags. For the custom slot it returns the index
        /// itself, 22 or 21, rather than a delay. The matching DecideEditCustom method then sees a
        /// value below 100 and replaces it with 500, so choosing the custom entry starts its text
        /// box at 500.
        /// </summary>
        private uint IndexToDelay(uint index, bool isZeroDelay, bool isConstDelay)
        {
            if (isConstDelay)
            {
                if (index == (MAX_WORK_TIME_INDEX - (isZeroDelay ? 0 : 1)))
                {
                    return uint.MaxValue;
                }
            }
            if (isZeroDelay)
            {
                if (index == 0)
                {
                    return 0;
                }
            }
            if (index == (1 - (isZeroDelay ? 0 : 1)))
            {
                return 1000;
            }
            if (index == (2 - (isZeroDelay ? 0 : 1)))
            {
                return 2000;
            }
            if (index == (3 - (isZeroDelay ? 0 : 1)))
            {
                return 3000;
            }
            if (index == (4 - (isZeroDelay ? 0 : 1)))
            {
                return 5000;
            }
            if (index == (5 - (isZeroDelay ? 0 : 1)))
            {
                return 7000;
            }
            if (index == (6 - (isZeroDelay ? 0 : 1)))
            {
                return 10000;
            }
            if (index == (7 - (isZeroDelay ? 0 : 1)))
            {
                return 15000;
            }
            if (index == (8 - (isZeroDelay ? 0 : 1)))
            {
                return 20000;
            }
            if (index == (9 - (isZeroDelay ? 0 : 1)))
            {
                return 30000;
            }
            if (index == (10 - (isZeroDelay ? 0 : 1)))
            {
                return 60000;
            }
            if (index == (11 - (isZeroDelay ? 0 : 1)))
            {
                return 120000;
            }
            if (index == (12 - (isZeroDelay ? 0 : 1)))
            {
                return 180000;
            }
            if (index == (13 - (isZeroDelay ? 0 : 1)))
            {
                return 300000;
            }
            if (index == (14 - (isZeroDelay ? 0 : 1)))
            {
                return 420000;
            }
            if (index == (15 - (isZeroDelay ? 0 : 1)))
            {
                return 600000;
            }
            if (index == (16 - (isZeroDelay ? 0 : 1)))
            {
                return 900000;
            }
            if (index == (17 - (isZeroDelay ? 0 : 1)))
            {
                return 1200000;
            }
            if (index == (18 - (isZeroDelay ? 0 : 1)))
            {
                return 1800000;
            }
            if (index == (19 - (isZeroDelay ? 0 : 1)))
            {
                return 3600000;
            }
            if (index == (20 - (isZeroDelay ? 0 : 1)))
            {
                return 7200000;
            }
            if (index == (21 - (isZeroDelay ? 0 : 1)))
            {
                return 10800000;
            }
            return index; // ручное задание задержек
        }


        /// <summary>
        /// The text box appears only for the custom slot 22. A value below 100 becomes 500 before
        /// it is displayed, and the text is selected and focused so that typing replaces it. Any
        /// other index hides the box and its label.
        /// </summary>
        private void DecideEditCustomDelayBefore(uint idx)
        {
            if (idx == (MAX_WORK_TIME_INDEX - 1))
            {
                if (_delBefore < 100)
                {
                    _delBefore = 500;
                }
                // Typed text is never copied back into _delBefore while editing.
                // PART_buttonOk_Click reads the text box directly instead.
                PART_textBoxDelayBefore.Text = _delBefore.ToString();
                PART_textBoxDelayBefore.Visibility = Visibility.Visible;
                PART_textBoxDelayBefore.SelectAll();
                PART_textBoxDelayBefore.Focus();
                PART_labelMs1.Visibility = Visibility.Visible;
            }
            else
            {
                PART_textBoxDelayBefore.Visibility = Visibility.Collapsed;
                PART_labelMs1.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Same pattern as DecideEditCustomDelayBefore, but the custom slot is 21, because this
        /// list has no zero entry and index 22 means uint.MaxValue.
        /// </summary>
        private void DecideEditCustomWorkTime(uint idx)
        {
            if (idx == (MAX_WORK_TIME_INDEX - 2))
            {
                if (_wrkTime < 100)
                {
                    _wrkTime = 500;
                }
                PART_textBoxWorkTime.Text = _wrkTime.ToString();
                PART_textBoxWorkTime.Visibility = Visibility.Visible;
                PART_textBoxWorkTime.SelectAll();
                PART_textBoxWorkTime.Focus();
                PART_labelMs2.Visibility = Visibility.Visible;
            }
            else
            {
                PART_textBoxWorkTime.Visibility = Visibility.Collapsed;
                PART_labelMs2.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// The on time follows the work-time pattern, with custom slot 21 and the same 500
        /// replacement for values below 100.
        /// </summary>
        private void DecideEditCustomOn(uint idx)
        {
            if (idx == (MAX_WORK_TIME_INDEX - 2))
            {
                if (_wrkTimeOn1 < 100)
                {
                    _wrkTimeOn1 = 500;
                }
                PART_textBoxOn.Text = _wrkTimeOn1.ToString();
                PART_textBoxOn.Visibility = Visibility.Visible;
                PART_textBoxOn.SelectAll();
                PART_textBoxOn.Focus();
                PART_labelMs3.Visibility = Visibility.Visible;
            }
            else
            {
                PART_textBoxOn.Visibility = Visibility.Collapsed;
                PART_labelMs3.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Mirror of DecideEditCustomOn for the off time, using _wrkTimeOff1, PART_textBoxOff and
        /// PART_labelMs4.
        /// </summary>
        private void DecideEditCustomOff(uint idx)
        {
            if (idx == (MAX_WORK_TIME_INDEX - 2))
            {
                if (_wrkTimeOff1 < 100)
                {
                    _wrkTimeOff1 = 500;
                }
                PART_textBoxOff.Text = _wrkTimeOff1.ToString();
                PART_textBoxOff.Visibility = Visibility.Visible;
                PART_textBoxOff.SelectAll();
                PART_textBoxOff.Focus();
                PART_labelMs4.Visibility = Visibility.Visible;
            }
            else
            {
                PART_textBoxOff.Visibility = Visibility.Collapsed;
                PART_labelMs4.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
