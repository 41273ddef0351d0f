/*
 * Edits the four buttons of a radio key fob in a dialog. Each button has an action, a state and a
 * parameter, each bound to a combo box through the numbered properties. Shared helpers translate
 * between combo indexes or display strings and the EAction, ELiviState and parameter fields of a
 * secondary channel that the constructor looks up. Setters write straight into that channel and
 * mark the sensor dirty through the model. Changing an action zeroes its parameters and re-binds
 * the dependent combos so they re-read their lists and visibility. Without that channel, getters
 * return defaults and setters change nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    /// <summary>
    /// Interaction logic for window.keyfob.xaml
    /// </summary>
    public partial class WindowKeyFob : Window
    {
        private MirevelDeviceModel _model = null;
        /// <summary>
        /// This channel holds the KF* fields for all four buttons. It stays null unless the
        /// constructor finds it, and every helper checks it before use.
        /// </summary>
        private DeviceBlockLiviSensor _keyFobSecondary = null;
        /// <summary>
        /// This is the sensor's position among the model's absolute radio sensors. It is used both
        /// to find the channel and to mark the sensor dirty, and stays -1 only if never set.
        /// </summary>
        private int _shlIndex = -1;

        public System.Windows.Media.ImageSource KeyFobPng
        {
            get
            {
                return GuiImages.KeyFob.Source;
            }
        }

        #region Action1 properties
        /// <summary>
        /// These are button 1's bindings; each property forwards to a shared helper with button
        /// index 0. The next three regions repeat the same pattern for indexes 1 to 3. The
        /// visibility and item lists are read-only and are only re-read when RebindComboBindings
        /// resets the combo's DataContext.
        /// </summary>
        public uint CFActionIndexSelected1
        {
            get { return ActionToIndex(0); }
            set { IndexToAction(0, value); }
        }

        public uint CFStateIndexSelected1
        {
            get { return StateToIndex(0); }
            set { IndexToState(0, value); }
        }

        public Visibility CFStateVisibility1
        {
            get { return StateVisibility(0); }
        }

        public string CFParamItemSelected1
        {
            get { return ParamToString(0); }
            set { StringToParam(0, value); }
        }

        public List<string> CFParamItems1
        {
            get { return GetParameterItems(0); }
        }

        public Visibility CFParamVisibility1
        {
            get { return ParamVisibility(0); }
        }
        #endregion

        #region Action2 properties
        /// <summary>
        /// These are button 2's bindings, using helper index 1.
        /// </summary>
        public uint CFActionIndexSelected2
        {
            get { return ActionToIndex(1); }
            set { IndexToAction(1, value); }
        }

        public uint CFStateIndexSelected2
        {
            get { return StateToIndex(1); }
            set { IndexToState(1, value); }
        }

        public Visibility CFStateVisibility2
        {
            get { return StateVisibility(1); }
        }

        public string CFParamItemSelected2
        {
            get { return ParamToString(1); }
            set { StringToParam(1, value); }
        }

        public List<string> CFParamItems2
        {
            get { return GetParameterItems(1); }
        }

        public Visibility CFParamVisibility2
        {
            get { return ParamVisibility(1); }
        }
        #endregion

        #region Action3 properties
        /// <summary>
        /// These are button 3's bindings, using helper index 2.
        /// </summary>
        public uint CFActionIndexSelected3
        {
            get { return ActionToIndex(2); }
            set { IndexToAction(2, value); }
        }

        public uint CFStateIndexSelected3
        {
            get { return StateToIndex(2); }
            set { IndexToState(2, value); }
        }

        public Visibility CFStateVisibility3
        {
            get { return StateVisibility(2); }
        }

        public string CFParamItemSelected3
        {
            get { return ParamToString(2); }
            set { StringToParam(2, value); }
        }

        public List<string> CFParamItems3
        {
            get { return GetParameterItems(2); }
        }

        public Visibility CFParamVisibility3
        {
            get { return ParamVisibility(2); }
        }
        #endregion

        #region Action4 properties
        /// <summary>
        /// These are button 4's bindings, using helper index 3.
        /// </summary>
        public uint CFActionIndexSelected4
        {
            get { return ActionToIndex(3); }
            set { IndexToAction(3, value); }
        }

        public uint CFStateIndexSelected4
        {
            get { return StateToIndex(3); }
            set { IndexToState(3, value); }
        }

        public Visibility CFStateVisibility4
        {
            get { return StateVisibility(3); }
        }

        public string CFParamItemSelected4
        {
            get { return ParamToString(3); }
            set { StringToParam(3, value); }
        }

        public List<string> CFParamItems4
        {
            get { return GetParameterItems(3); }
        }

        public Visibility CFParamVisibility4
        {
            get { return ParamVisibility(3); }
        }
        #endregion

        public WindowKeyFob(int shlIndex, MirevelDeviceModel model)
        {
            _shlIndex = shlIndex;

            this.InitializeComponent();
            // The dialog is owned by the application's current window and stays off the taskbar.
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;

            _model = model;
            if ((_model != null) && (_model.Config.BlockDvn != null))
            {
                // The secondary channel is looked up only for the LIVI3 protocol. For other
                // protocols _keyFobSecondary stays null and every button setting is inert.
                if (((DeviceBlockDvnBase)_model.Config.BlockDvn).Proto == MirevelProto.MIREVEL_BRIDGE_PROTO_LIVI3)
                {
                    // The range check keeps GetRadioSensorAbsolute from being called with an index
                    // outside the model's radio sensor count, including the default -1.
                    if ((_shlIndex >= 0) && (_shlIndex < _model.GetRadioSensorsAbsoluteCount()))
                    {
                        // The sensor's LSrl serial, with 1 as the second argument, selects the
                        // channel whose KF* fields this window edits.
                        _keyFobSecondary = _model.GetChannelBySerialAbsolute(_model.GetRadioSensorAbsolute(_shlIndex).LSrl, 1);
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string shlTotalIndexStr = "";
            if ((_model != null) && (_model.Config.BlockDvn != null))
            {
                // This is a 1-based number shown in the title: the device type's base loop count,
                // plus this sensor's index, plus one, plus the model's ShleifsIndex. For example,
                // a base count of 8, _shlIndex 2 and ShleifsIndex 0 give 11.
                int shlTotalIndex = MirevelDeviceModelConst.GetShlsCount(_model.Typ) + _shlIndex + 1 + _model.ShleifsIndex;
                shlTotalIndexStr = shlTotalIndex.ToString();
                
                // Start level 0 resets all three combos of every button, so each one re-reads its
                // value, list and visibility from the now-loaded channel.
                RebindComboBindings(0, 0);
                RebindComboBindings(1, 0);
                RebindComboBindings(2, 0);
                RebindComboBindings(3, 0);
                PART_buttonCancel.Focus();
            }
            // Without a model or DVN block, the title is the resource text with nothing appended.
            Title = Application.Current.FindResource("settingTheKeyFobButtons").ToString() + shlTotalIndexStr;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// The setters have already written every change into the channel, so this handler only
        /// marks the sensor dirty once more and returns true to the caller.
        /// </summary>
        private void PART_buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if ((_model != null) && (_model.Config.BlockDvn != null))
            {
                _model.SetDirtyRadioSensorAbsolute(_shlIndex);
            }

            DialogResult = true;
        }

        #region Common operation
        /// <summary>
        /// Maps the button's action to its combo index: NO_ACTION 0, RAZDEL 1, INVERT_OUTPUT 2,
        /// ACTIVE_ALL 3. Any other action, a missing channel or a button index outside 0 to 3
        /// yields 0. IndexToAction uses the inverse of this mapping.
        /// </summary>
        private uint ActionToIndex(int btn)
        {
            uint val = 0;
            if ((_model != null) && (_keyFobSecondary != null))
            {
                if (btn == 0)
                {
                    if (_keyFobSecondary.KFAction1 == EAction.ACTION_NO_ACTION)
                        val = 0;
                    else if (_keyFobSecondary.KFAction1 == EAction.ACTION_RAZDEL)
                        val = 1;
                    else if (_keyFobSecondary.KFAction1 == EAction.ACTION_INVERT_OUTPUT)
                        val = 2;
                    else if (_keyFobSecondary.KFAction1 == EAction.ACTION_ACTIVE_ALL)
                        val = 3;
                }

                if (btn == 1)
                {
                    if (_keyFobSecondary.KFAction2 == EAction.ACTION_NO_ACTION)
                        val = 0;
                    else if (_keyFobSecondary.KFAction2 == EAction.ACTION_RAZDEL)
                        val = 1;
                    else if (_keyFobSecondary.KFAction2 == EAction.ACTION_INVERT_OUTPUT)
                        val = 2;
                    else if (_keyFobSecondary.KFAction2 == EAction.ACTION_ACTIVE_ALL)
                        val = 3;
                }

                if (btn == 2)
                {
                    if (_keyFobSecondary.KFAction3 == EAction.ACTION_NO_ACTION)
                        val = 0;
                    else if (_keyFobSecondary.KFAction3 == EAction.ACTION_RAZDEL)
                        val = 1;
                    else if (_keyFobSecondary.KFAction3 == EAction.ACTION_INVERT_OUTPUT)
                        val = 2;
                    else if (_keyFobSecondary.KFAction3 == EAction.ACTION_ACTIVE_ALL)
                        val = 3;
                }

                if (btn == 3)
                {
                    if (_keyFobSecondary.KFAction4 == EAction.ACTION_NO_ACTION)
                        val = 0;
                    else if (_keyFobSecondary.KFAction4 == EAction.ACTION_RAZDEL)
                        val = 1;
                    else if (_keyFobSecondary.KFAction4 == EAction.ACTION_INVERT_OUTPUT)
                        val = 2;
                    else if (_keyFobSecondary.KFAction4 == EAction.ACTION_ACTIVE_ALL)
                        val = 3;
                }
            }
            return val;
        }

        /// <summary>
        /// Applies an action chosen in the combo, using the same index order as ActionToIndex.
        /// </summary>
        private void IndexToAction(int btn, uint val)
        {
            uint selectedIndex = val;
            if ((_model != null) && (_keyFobSecondary != null))
            {
                if (btn == 0)
                {
                    // Both parameters are zeroed before the action is set, so a new action never
                    // inherits an old partition or output. An index above 3 still zeroes them but
                    // leaves the action unchanged.
                    _keyFobSecondary.KFParamOut1 = 0;
                    _keyFobSecondary.KFParamRaz1 = 0;
                    if (selectedIndex == 0)
                        _keyFobSecondary.KFAction1 = EAction.ACTION_NO_ACTION;
                    else if (selectedIndex == 1)
                    {
                        _keyFobSecondary.KFAction1 = EAction.ACTION_RAZDEL;
                        // A partition action starts at partition 1. ParamToString shows this only
                        // if bit 1 of the partition mask is set; otherwise the parameter combo is
                        // empty.
                        _keyFobSecondary.KFParamRaz1 = 1;
                    }
                    else if (selectedIndex == 2)
                        _keyFobSecondary.KFAction1 = EAction.ACTION_INVERT_OUTPUT;
                    else if (selectedIndex == 3)
                        _keyFobSecondary.KFAction1 = EAction.ACTION_ACTIVE_ALL;
                }

                if (btn == 1)
                {
                    _keyFobSecondary.KFParamOut2 = 0;
                    _keyFobSecondary.KFParamRaz2 = 0;
                    if (selectedIndex == 0)
                        _keyFobSecondary.KFAction2 = EAction.ACTION_NO_ACTION;
                    else if (selectedIndex == 1)
                    {
                        _keyFobSecondary.KFAction2 = EAction.ACTION_RAZDEL;
                        _keyFobSecondary.KFParamRaz2 = 1;
                    }
                    else if (selectedIndex == 2)
                        _keyFobSecondary.KFAction2 = EAction.ACTION_INVERT_OUTPUT;
                    else if (selectedIndex == 3)
                        _keyFobSecondary.KFAction2 = EAction.ACTION_ACTIVE_ALL;
                }

                if (btn == 2)
                {
                    _keyFobSecondary.KFParamOut3 = 0;
                    _keyFobSecondary.KFParamRaz3 = 0;
                    if (selectedIndex == 0)
                        _keyFobSecondary.KFAction3 = EAction.ACTION_NO_ACTION;
                    else if (selectedIndex == 1)
                    {
                        _keyFobSecondary.KFAction3 = EAction.ACTION_RAZDEL;
                        _keyFobSecondary.KFParamRaz3 = 1;
                    }
                    else if (selectedIndex == 2)
                        _keyFobSecondary.KFAction3 = EAction.ACTION_INVERT_OUTPUT;
                    else if (selectedIndex == 3)
                        _keyFobSecondary.KFAction3 = EAction.ACTION_ACTIVE_ALL;
                }

                if (btn == 3)
                {
                    _keyFobSecondary.KFParamOut4 = 0;
                    _keyFobSecondary.KFParamRaz4 = 0;
                    if (selectedIndex == 0)
                        _keyFobSecondary.KFAction4 = EAction.ACTION_NO_ACTION;
                    else if (selectedIndex == 1)
                    {
                        _keyFobSecondary.KFAction4 = EAction.ACTION_RAZDEL;
                        _keyFobSecondary.KFParamRaz4 = 1;
                    }
                    else if (selectedIndex == 2)
                        _keyFobSecondary.KFAction4 = EAction.ACTION_INVERT_OUTPUT;
                    else if (selectedIndex == 3)
                        _keyFobSecondary.KFAction4 = EAction.ACTION_ACTIVE_ALL;
                }

                // The sensor is marked dirty for any button index, even one outside 0 to 3 that
                // wrote nothing.
                _model.SetDirtyRadioSensorAbsolute(_shlIndex);

                // Start level 1 re-binds the state and parameter combos, whose visibility and
                // items depend on the new action, but leaves the action combo that made this call
                // untouched.
                RebindComboBindings(btn, 1);
            }
        }

        /// <summary>
        /// Maps the button's state to its combo index: NORMAL 0, ALARM 1, DISCHARGE 2. Any other
        /// state or button index yields 0, the same as NORMAL.
        /// </summary>
        private uint StateToIndex(int btn)
        {
            uint val = 0;
            if ((_model != null) && (_keyFobSecondary != null))
            {
                ELiviState tmp = ELiviState.LIVI_STATE_NORMAL;
                if (btn == 0)
                {
                    tmp = _keyFobSecondary.KFState1;
                }
                if (btn == 1)
                {
                    tmp = _keyFobSecondary.KFState2;
                }
                if (btn == 2)
                {
                    tmp = _keyFobSecondary.KFState3;
                }
                if (btn == 3)
                {
                    tmp = _keyFobSecondary.KFState4;
                }
                if (tmp == ELiviState.LIVI_STATE_NORMAL)
                    val = 0;
                else if (tmp == ELiviState.LIVI_STATE_ALARM)
                    val = 1;
                else if (tmp == ELiviState.LIVI_STATE_DISCHARGE)
                    val = 2;
            }
            return val;
        }

        /// <summary>
        /// Writes the state chosen in the combo, using the same order as StateToIndex. An index
        /// above 2 stores default(ELiviState).
        /// </summary>
        private void IndexToState(int btn, uint val)
        {
            uint selectedIndex = val;
            if ((_model != null) && (_keyFobSecondary != null))
            {
                ELiviState tmp = default(ELiviState);
                if (selectedIndex == 0)
                    tmp = ELiviState.LIVI_STATE_NORMAL;
                else if (selectedIndex == 1)
                    tmp = ELiviState.LIVI_STATE_ALARM;
                else if (selectedIndex == 2)
                    tmp = ELiviState.LIVI_STATE_DISCHARGE;

                if (btn == 0)
                {
                    _keyFobSecondary.KFState1 = tmp;
                }
                if (btn == 1)
                {
                    _keyFobSecondary.KFState2 = tmp;
                }
                if (btn == 2)
                {
                    _keyFobSecondary.KFState3 = tmp;
                }
                if (btn == 3)
                {
                    _keyFobSecondary.KFState4 = tmp;
                }

                _model.SetDirtyRadioSensorAbsolute(_shlIndex);
            }
        }

        /// <summary>
        /// Shows the state combo only for actions other than NO_ACTION and ACTIVE_ALL. It is
        /// collapsed when the channel is missing or the button index is outside 0 to 3.
        /// </summary>
        private Visibility StateVisibility(int btn)
        {
            if ((_model != null) && (_keyFobSecondary != null))
            {
                if (btn == 0)
                {
                    if ((_keyFobSecondary.KFAction1 == EAction.ACTION_NO_ACTION) || (_keyFobSecondary.KFAction1 == EAction.ACTION_ACTIVE_ALL))
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;
                }
                if (btn == 1)
                {
                    if ((_keyFobSecondary.KFAction2 == EAction.ACTION_NO_ACTION) || (_keyFobSecondary.KFAction2 == EAction.ACTION_ACTIVE_ALL))
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;
                }
                if (btn == 2)
                {
                    if ((_keyFobSecondary.KFAction3 == EAction.ACTION_NO_ACTION) || (_keyFobSecondary.KFAction3 == EAction.ACTION_ACTIVE_ALL))
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;
                }
                if (btn == 3)
                {
                    if ((_keyFobSecondary.KFAction4 == EAction.ACTION_NO_ACTION) || (_keyFobSecondary.KFAction4 == EAction.ACTION_ACTIVE_ALL))
                        return Visibility.Collapsed;
                    else
                        return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the text that the parameter combo should show as selected. This string must match
        /// an entry from GetParameterItems for the combo to select it.
        /// </summary>
        private string ParamToString(int btn)
        {
            string val = "";
            if ((_model != null) && (_keyFobSecondary != null))
            {
                EAction action = EAction.ACTION_NO_ACTION;
                int paramRaz = 0;
                int paramOut = 0;
                if (btn == 0)
                {
                    action = _keyFobSecondary.KFAction1;
                    paramRaz = _keyFobSecondary.KFParamRaz1;
                    paramOut = _keyFobSecondary.KFParamOut1;
                }
                if (btn == 1)
                {
                    action = _keyFobSecondary.KFAction2;
                    paramRaz = _keyFobSecondary.KFParamRaz2;
                    paramOut = _keyFobSecondary.KFParamOut2;
                }
                if (btn == 2)
                {
                    action = _keyFobSecondary.KFAction3;
                    paramRaz = _keyFobSecondary.KFParamRaz3;
                    paramOut = _keyFobSecondary.KFParamOut3;
                }
                if (btn == 3)
                {
                    action = _keyFobSecondary.KFAction4;
                    paramRaz = _keyFobSecondary.KFParamRaz4;
                    paramOut = _keyFobSecondary.KFParamOut4;
                }

                // For a partition action, the stored partition number is shown only if its bit in
                // SelfRazdelMask is set. Only bits 0 to 15 are checked. For example, with a mask
                // of 0x0005 and a partition of 2, bit 2 is set and the result is the "raz"
                // resource text plus " 2". A partition of 1 finds no set bit and yields "".
                if (action == EAction.ACTION_RAZDEL)
                {
                    if ((_model.Config.BlockPartite != null))
                    {
                        long mask = _model.Config.BlockPartite.SelfRazdelMask;
                        for (int i = 0; i < 16; i++)
                        {
                            long mask2 = mask;
                            byte copyI = (byte)i;
                            if ((mask2 & (1 << copyI)) != 0 && (paramRaz == i))
                            {
                                val = Application.Current.FindResource("raz").ToString() + " " + paramRaz;
                                return val;
                            }
                        }
                    }
                }
                else if (action == EAction.ACTION_INVERT_OUTPUT)
                {
                    // For an output action, the model turns the stored output number into its
                    // display string.
                    val = _model.GetKeyFobOutControlSelected((byte)paramOut);
                    return val;
                }
            }
            return val;
        }

        /// <summary>
        /// Parses the selected parameter text back into the button's partition or output field,
        /// depending on the current action. A null value, which a combo can pass while it is being
        /// re-bound, is ignored. Any other action stores nothing.
        /// </summary>
        private void StringToParam(int btn, string val)
        {
            if (val == null)
                return;
            if ((_model != null) && (_keyFobSecondary != null))
            {
                EAction action = EAction.ACTION_NO_ACTION;
                if (btn == 0)
                {
                    action = _keyFobSecondary.KFAction1;
                }
                if (btn == 1)
                {
                    action = _keyFobSecondary.KFAction2;
                }
                if (btn == 2)
                {
                    action = _keyFobSecondary.KFAction3;
                }
                if (btn == 3)
                {
                    action = _keyFobSecondary.KFAction4;
                }

                if (action == EAction.ACTION_RAZDEL)
                {
                    if ((_model.Config.BlockPartite != null))
                    {
                        int paramRaz = -1;
                        long mask = _model.Config.BlockPartite.SelfRazdelMask;
                        // The text is matched against the same labels that GetParameterItems
                        // builds, so only partitions whose mask bit is set can be chosen.
                        for (int i = 0; i < 16; i++)
                        {
                            long mask2 = mask;
                            byte copyI = (byte)i;
                            if ((mask2 & (1 << copyI)) != 0 && (val == Application.Current.FindResource("raz").ToString() + " " + i))
                            {
                                paramRaz = i;
                                break;
                            }
                        }
                        // If no label matches, the field keeps its old value and the sensor isn't
                        // marked dirty.
                        if (paramRaz != -1)
                        {
                            if (btn == 0)
                            {
                                _keyFobSecondary.KFParamRaz1 = paramRaz;
                            }
                            if (btn == 1)
                            {
                                _keyFobSecondary.KFParamRaz2 = paramRaz;
                            }
                            if (btn == 2)
                            {
                                _keyFobSecondary.KFParamRaz3 = paramRaz;
                            }
                            if (btn == 3)
                            {
                                _keyFobSecondary.KFParamRaz4 = paramRaz;
                            }

                            _model.SetDirtyRadioSensorAbsolute(_shlIndex);
                        }
                    }
                }   
                else if (action == EAction.ACTION_INVERT_OUTPUT)
                {
                    // For an output action, the model converts the text to an output number. That
                    // number is always stored, and the sensor is marked dirty.
                    byte paramOut = _model.SetKeyFobOutControlSelected(val, _shlIndex);
                    if (btn == 0)
                    {
                        _keyFobSecondary.KFParamOut1 = paramOut;
                    }
                    if (btn == 1)
                    {
                        _keyFobSecondary.KFParamOut2 = paramOut;
                    }
                    if (btn == 2)
                    {
                        _keyFobSecondary.KFParamOut3 = paramOut;
                    }
                    if (btn == 3)
                    {
                        _keyFobSecondary.KFParamOut4 = paramOut;
                    }
                    _model.SetDirtyRadioSensorAbsolute(_shlIndex);
                }
            }
        }

        /// <summary>
        /// Supplies the parameter combo's items for the button's current action. For a partition
        /// action, there is one label per set bit in bits 0 to 15 of SelfRazdelMask. A mask of
        /// 0x0005 gives the "raz" text plus " 0" and " 2". If there is no partition block, the list
        /// is empty. An output action gets the model's list. Every other case, including a missing
        /// channel, returns a new empty list.
        /// </summary>
        private List<string> GetParameterItems(int btn)
        {
            if ((_model != null) && (_keyFobSecondary != null))
            {
                EAction action = EAction.ACTION_NO_ACTION;
                if (btn == 0)
                {
                    action = _keyFobSecondary.KFAction1;
                }
                if (btn == 1)
                {
                    action = _keyFobSecondary.KFAction2;
                }
                if (btn == 2)
                {
                    action = _keyFobSecondary.KFAction3;
                }
                if (btn == 3)
                {
                    action = _keyFobSecondary.KFAction4;
                }

                if (action == EAction.ACTION_RAZDEL)
                {
                    List<string> list = new List<string>();
                    if ((_model.Config.BlockPartite != null))
                    {
                        long mask = _model.Config.BlockPartite.SelfRazdelMask;
                        for (int i = 0; i < 16; i++)
                        {
                            long mask2 = mask;
                            byte copyI = (byte)i;
                            if ((mask2 & (1 << copyI)) != 0)
                            {
                                list.Add(Application.Current.FindResource("raz").ToString() + " " + i);
                            }
                        }
                    }
                    return list;
                }
                else if (action == EAction.ACTION_INVERT_OUTPUT)
                {
                    return _model.GetKeyFobOutControlItems();
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Uses the same rule as StateVisibility: the parameter combo is visible for any action
        /// except NO_ACTION and ACTIVE_ALL, and is collapsed when the channel is missing.
        /// </summary>
        private Visibility ParamVisibility(int btn)
        {
            if ((_model != null) && (_keyFobSecondary != null))
            {
                EAction action = EAction.ACTION_NO_ACTION;
                if (btn == 0)
                {
                    action = _keyFobSecondary.KFAction1;
                }
                if (btn == 1)
                {
                    action = _keyFobSecondary.KFAction2;
                }
                if (btn == 2)
                {
                    action = _keyFobSecondary.KFAction3;
                }
                if (btn == 3)
                {
                    action = _keyFobSecondary.KFAction4;
                }

                if ((action == EAction.ACTION_NO_ACTION) || (action == EAction.ACTION_ACTIVE_ALL))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            return Visibility.Collapsed;

        }

        /// <summary>
        /// Forces one button's combos to re-read their bindings by setting their DataContext to
        /// null and back to this window. startFromCombo picks where to start in the order action,
        /// state, parameter: 0 refreshes all three, 1 skips the action combo, 2 refreshes only the
        /// parameter combo, and 3 or more refreshes none.
        /// </summary>
        private void RebindComboBindings(int btn, int startFromCombo)
        {
            if (btn == 0)
            {
                if (startFromCombo <= 0)
                {
                    PART_cfAction1.DataContext = null;
                    PART_cfAction1.DataContext = this;
                }
                if (startFromCombo <= 1)
                {
                    PART_cfState1.DataContext = null;
                    PART_cfState1.DataContext = this;
                }
                if (startFromCombo <= 2)
                {
                    PART_cfParam1.DataContext = null;
                    PART_cfParam1.DataContext = this;
                }
            }
            if (btn == 1)
            {
                if (startFromCombo <= 0)
                {
                    PART_cfAction2.DataContext = null;
                    PART_cfAction2.DataContext = this;
                }
                if (startFromCombo <= 1)
                {
                    PART_cfState2.DataContext = null;
                    PART_cfState2.DataContext = this;
                }
                if (startFromCombo <= 2)
                {
                    PART_cfParam2.DataContext = null;
                    PART_cfParam2.DataContext = this;
                }
            }
            if (btn == 2)
            {
                if (startFromCombo <= 0)
                {
                    PART_cfAction3.DataContext = null;
                    PART_cfAction3.DataContext = this;
                }
                if (startFromCombo <= 1)
                {
                    PART_cfState3.DataContext = null;
                    PART_cfState3.DataContext = this;
                }
                if (startFromCombo <= 2)
                {
                    PART_cfParam3.DataContext = null;
                    PART_cfParam3.DataContext = this;
                }
            }
            if (btn == 3)
            {
                if (startFromCombo <= 0)
                {
                    PART_cfAction4.DataContext = null;
                    PART_cfAction4.DataContext = this;
                }
                if (startFromCombo <= 1)
                {
                    PART_cfState4.DataContext = null;
                    PART_cfState4.DataContext = this;
                }
                if (startFromCombo <= 2)
                {
                    PART_cfParam4.DataContext = null;
                    PART_cfParam4.DataContext = this;
                }
            }
        }
        #endregion
    }
}
