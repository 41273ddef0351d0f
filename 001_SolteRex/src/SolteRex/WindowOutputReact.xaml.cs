/*
 * A WPF dialog that edits which journal event codes switch one device output on, switch it off, or
 * switch it off at once. The constructor copies the model's block for that output into the working
 * copy _blockOutput2 and names its tactic by matching the settings against the templates.
 * Window_Loaded fills the tactic combo box, and through UpdateUIState it rebuilds the ReactEvent
 * rows, which the view groups by Category. Picking a tactic or pressing plus or minus changes only
 * the working copy and the template store ThisAppOutUserTactics. Only OK writes the checked rows
 * back into the model's own block and marks it dirty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.IO;

namespace SolteRex
{
    /// <summary>
    /// Логика взаимодействия для WindowOutputReact.xaml
    /// </summary>
    public partial class WindowOutputReact : Window
    {
        /// <summary>
        /// Device model being edited. The constructor and every handler read it through
        /// DeviceBlockOutput2Get(_outIndex). The Model setter can replace it later, but the working
        /// copy was taken from the model given to the constructor.
        /// </summary>
        MirevelDeviceModel _mirevelDeviceModel = null;

        // Индекс выходов
        int _outIndex = 0; 

        /// <summary>
        /// Public so bindings can reach the rows, because Window_Loaded sets DataContext to this
        /// window.
        /// </summary>
        public List<ReactEvent> ReactEventsColl { get { return _reactEventsColl; } }
        /// <summary>
        /// The same list object is cleared and refilled by UserReactRefreshView and never replaced,
        /// so the default view taken from it in Window_Loaded stays tied to it. Row positions must
        /// match each row's index, because the checkbox handlers look rows up by the number in
        /// their Tag.
        /// </summary>
        List<ReactEvent> _reactEventsColl = new List<ReactEvent>();
        /// <summary>
        /// Set only in Window_Loaded, before the first refresh. UserReactRefreshView changes its
        /// GroupDescriptions, so it needs this value to be set.
        /// </summary>
        ICollectionView _icv;

        /// <summary>
        /// Working copy of the output's configuration and tactic name. The combo box, plus and
        /// minus change only this copy, and it is passed to every ReactEvent row. The model's real
        /// block is written only from the rows, in PART_buttonOk_Click.
        /// </summary>
        DeviceBlockOutput2 _blockOutput2 = null;

        // Для обновления списка по типу состояния выхода
        bool _checkEnabled = true;

        /// <summary>
        /// The setter only stores the reference. It does not recopy _blockOutput2 or rebuild the
        /// rows.
        /// </summary>
        public MirevelDeviceModel Model
        {
            get
            {
                return _mirevelDeviceModel;
            }
            set
            {
                _mirevelDeviceModel = value;
            }
        }       

        /// <summary>
        /// Order matters. The fields must be set before the window prefs load. The working copy
        /// must exist before the tactic name is derived from it, and Window_Loaded later builds its
        /// list from that name.
        /// </summary>
        public WindowOutputReact(int outIndex, MirevelDeviceModel model)
        {                    
            _outIndex = outIndex;

            InitializeComponent();
            // Makes the dialog owned by the application's current window. Together with
            // ShowInTaskbar = false, it shows no taskbar entry of its own.
            Owner = Program.CurrentWindow;

            ShowInTaskbar = false;

            _mirevelDeviceModel = model;
            
            // Window preferences are loaded here and saved again in Window_Closing, so changes
            // made while the dialog is open persist between openings.
            Program.Config.PrefOutputReact.Load(this);

            // Делаем копию, работаем только с копией
            _blockOutput2 = new DeviceBlockOutput2();
            // If the model has no block at this index, o is null. The working copy then keeps the
            // settings of a freshly built DeviceBlockOutput2.
            DeviceBlockOutput2 o = _mirevelDeviceModel.DeviceBlockOutput2Get(_outIndex);
            // CopyConfig copies the stored settings into the separate instance, so edits to
            // _blockOutput2 do not reach the model until OK.
            if (o != null) { _blockOutput2.CopyConfig(o); }

            // Выбираем тактику из базовых (или пользовательских) 
            // Имя тактики берем из единственного экземпляра
            _blockOutput2.TacticName = ThisAppOutUserTactics.GetTemplateNameBySettings(_mirevelDeviceModel.Typ, _blockOutput2);
        }

        /// <summary>
        /// Sets the title, binds the window and the row view, and then runs the first combo box
        /// fill and row rebuild.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {                        
            // Fallback text for the title when the output block can't be found.
            string msg = Application.Current.FindResource("notDetermined").ToString();

            // This dereferences _mirevelDeviceModel before the null test on the next line, so the
            // model has to be set by this point.
            DeviceBlockOutput2 d = _mirevelDeviceModel.DeviceBlockOutput2Get(_outIndex);
            if (_mirevelDeviceModel != null && d != null)
            {
                msg = d.Name;
            }

            // The title is the localized prefix followed by the output block's name, or by the
            // fallback text.
            Title = Application.Current.FindResource("releUserDefinedSettingsFor").ToString() + " " + msg;

            // Lets the XAML bindings resolve ReactEventsColl and the other public members of this
            // window.
            DataContext = this;

            // Must come before OnOutputTacticListChanged, which ends in UserReactRefreshView, and
            // that method uses _icv.
            _icv = CollectionViewSource.GetDefaultView(_reactEventsColl);

            // Fills the tactic list, selects the current tactic and builds the event rows for it.
            OnOutputTacticListChanged();
        }

        /// <summary>
        /// Saves the window preferences whether the dialog ended with OK or not.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Program.Config.PrefOutputReact.Save(this);
        }

        /// <summary>
        /// Обновляем список событий
        /// </summary>
        private void UserReactRefreshView()
        {
            // With no model there is nothing to list, and the previous rows stay.
            if (_mirevelDeviceModel == null) return;

            // For STI1 the check below looks at the DeviceSti child's config. The support checks
            // further down still use the outer model's Typ.
            MirevelDeviceModel md = _mirevelDeviceModel;

            if (md.Typ == MirevelDeviceTyp.STI1)
            {
                // md can become null here, and the next line tests for that.
                md = md.DeviceSti;
            }
            
            // The && binds tighter than ||, so this returns when md is null or when both output
            // collections are null. It returns before Clear, so the old rows remain.
            if (md == null || md.Config.BlockOutputs2 == null && md.Config.BlockOutputs2Remote == null) return;

            // Clearing before refilling keeps each row's index equal to its position, which the
            // checkbox handlers rely on.
            _reactEventsColl.Clear();

            // n is the index for the next row. It grows only when a row is actually added, so the
            // indices stay contiguous.
            int n = 0;
                                    
            // Each row gets a category label from a resource, an event code cast to UInt16, the
            // working copy, and the current _checkEnabled. UpdateUIState must set _checkEnabled
            // before calling this method so that new rows see the right value.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("mode").ToString(), (UInt16)JournalIDEventCode.OhranStartAlarmConfirmed, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("mode").ToString(), (UInt16)JournalIDEventCode.OnOHR, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("mode").ToString(), (UInt16)JournalIDEventCode.OffOHR, _blockOutput2, _checkEnabled));
            // При включении системы
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("mode").ToString(), (UInt16)JournalIDEventCode.StartDevice, _blockOutput2, _checkEnabled));
            // При перезапуске системы
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("mode").ToString(), (UInt16)JournalIDEventCode.RestartDevice, _blockOutput2, _checkEnabled));


            // Rows from here on may depend on device support. If this event is unsupported, Tamper
            // takes index 5 instead of 6, and every later row moves up by one.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Sti10MasterRemoteDeviceSirenAplay))                               
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.Sti10MasterRemoteDeviceSirenAplay, _blockOutput2, _checkEnabled));
            }
            // Tamper and ZoneAlarm are listed on every device type.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.Tamper, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.ZoneAlarm, _blockOutput2, _checkEnabled));

            // ZoneAlarm3 is only listed when the device supports it, while ZoneAlarm4 below is
            // always listed.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.ZoneAlarm3))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.ZoneAlarm3, _blockOutput2, _checkEnabled));
            }

            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.ZoneAlarm4, _blockOutput2, _checkEnabled));
                         
            // These alarm and siren events are added for every device type and close the alarm
            // group.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.Alarm, _blockOutput2, _checkEnabled));            
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.AlarmGlobal, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.StiMainAlarm, _blockOutput2, _checkEnabled));            
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.ExitTimeSirenOn, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("alarm").ToString(), (UInt16)JournalIDEventCode.EventSirenLocal, _blockOutput2, _checkEnabled));

            // The first row of the firefighters group, added only when the device supports it.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmBP_Grade_3))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP_Grade_3, _blockOutput2, _checkEnabled));
            }
            
            // FireProtect and AlarmBP are always listed in this group. The grade, temperature and
            // smoke variants around them are each checked separately.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.FireProtect, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP, _blockOutput2, _checkEnabled));

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmBP_Grade_1))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP_Grade_1, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmBP_Grade_2))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP_Grade_2, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmBP_Temperature_1))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP_Temperature_1, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmBP_Temperature_2))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP_Temperature_2, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.ALARMShleifFireProtection))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.ALARMShleifFireProtection, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmBP_Smoke_1))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmBP_Smoke_1, _blockOutput2, _checkEnabled));
            }

            // ШС Водозалив - Активация выходов при тревоге по любому шлейфу Водозалив.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmWater_Logic))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmWater_Logic, _blockOutput2, _checkEnabled));
            }
            // ШС Водозалив - Активация выходов при тревоге по любому шлейфу Водозалив(без задержки).
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmWater_Uncond))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmWater_Uncond, _blockOutput2, _checkEnabled));
            }
            // ШС Газ - Активация выходов при тревоге по любому шлейфу Газ.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmGas_Logic))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmGas_Logic, _blockOutput2, _checkEnabled));
            }
            // ШС Газ - Активация выходов при тревоге по любому шлейфу Газ (без задержки).
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.AlarmGas_Uncond))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("firefighters").ToString(), (UInt16)JournalIDEventCode.AlarmGas_Uncond, _blockOutput2, _checkEnabled));
            }

            // The faults group starts here. Each of its rows is gated by device support, except
            // the power-off row.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.LostConn))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.LostConn, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.BatteryWork))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.BatteryWork, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.LowBattery))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.LowBattery, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Malfunction))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.Malfunction, _blockOutput2, _checkEnabled));
            }

            // Listed for every device type, with no support check.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_OFF, _blockOutput2, _checkEnabled));

            // The interface, wiring, tamper and reset faults below are each gated separately, so
            // any subset of them may appear.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.RS485))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.RS485, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.WireBreak))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.WireBreak, _blockOutput2, _checkEnabled));            
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.ShortCircut))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.ShortCircut, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.TamperOff))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.TamperOff, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.ExternReset))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.ExternReset, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.HighCurrentAlarmExIp))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.HighCurrentAlarmExIp, _blockOutput2, _checkEnabled));
            }
                                    
            // Mobile signal, date-time and state faults follow, each included only when the device
            // type supports it.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.LoosingMobSignal))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.LoosingMobSignal, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.GetMobSignal))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.GetMobSignal, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.FailedCheckDT))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.FailedCheckDT, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.FailedGetDT))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.FailedGetDT, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.BadState))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.BadState, _blockOutput2, _checkEnabled));
            }

            // The Sti10 connection and settings faults are gated the same way. On device types
            // that don't support them they are left out entirely.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Sti10Unreachable))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.Sti10Unreachable, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Sti10UnreachableLocal))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.Sti10UnreachableLocal, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Sti10SettingsNotMatch))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.Sti10SettingsNotMatch, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Sti10MalfunctionGetVar))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.Sti10MalfunctionGetVar, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.Sti10MalfunctionCheckVar))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.Sti10MalfunctionCheckVar, _blockOutput2, _checkEnabled));
            }

            // The battery rows end the faults group.
            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.BatteryIsOn))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.BatteryIsOn, _blockOutput2, _checkEnabled));
            }

            if (JournalIDMessage.IsEventSupportedByDevice(_mirevelDeviceModel.Typ, JournalIDEventCode.FailedTestBattery))
            {
                _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("faults").ToString(), (UInt16)JournalIDEventCode.FailedTestBattery, _blockOutput2, _checkEnabled));
            }

            // The technological rows have no support check. Every device type lists the outputs
            // and the three relays, each in an on/off pair.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OnOutUk, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OffOutUk, _blockOutput2, _checkEnabled));

            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OnRele1, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OffRele1, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OnRele2, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OffRele2, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OnRele3, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("technological").ToString(), (UInt16)JournalIDEventCode.OffRele3, _blockOutput2, _checkEnabled));

            // Connection and sleep events form the last group and are always present.
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("communicationControl").ToString(), (UInt16)JournalIDEventCode.LostConnSti, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("communicationControl").ToString(), (UInt16)JournalIDEventCode.RestoreConnSti, _blockOutput2, _checkEnabled));

            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("communicationControl").ToString(), (UInt16)JournalIDEventCode.SleepStart, _blockOutput2, _checkEnabled));
            _reactEventsColl.Add(new ReactEvent(n++, Application.Current.FindResource("communicationControl").ToString(), (UInt16)JournalIDEventCode.SleepEnd, _blockOutput2, _checkEnabled));
 
            // The old description is cleared first so that repeated refreshes don't stack grouping
            // levels. Changing GroupDescriptions also makes the view refresh, and that refresh is
            // how the rebuilt List, which sends no change notices, reaches the grid.
            _icv.GroupDescriptions.Clear();
            _icv.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
        }

        /// <summary>
        /// Writes the checked rows into dbo2 as three code arrays. PART_buttonOk_Click passes the
        /// model's real block, and PART_buttonPlus_Click passes the working copy.
        /// </summary>
        private void GetSettingsFromUI(DeviceBlockOutput2 dbo2)
        {
            // Starts from an emptied block, so codes from an earlier configuration are not left in
            // slots this pass doesn't reach.
            dbo2.EvClearAll();

            // n, c and d are separate write positions for the activation, deactivation and
            // immediate-deactivation arrays.
            int n = 0;
            int c = 0;
            int d = 0;

            // Set when any array would go past 15 entries. The warning is then shown once, after
            // the loop.
            bool too_match = false;

            // Rows are written in list order, so when a limit is hit the earlier rows win the
            // slots.
            foreach (ReactEvent ur in _reactEventsColl)
            {
                if (ur.ReactActivate)
                {
                    // Each array holds at most 15 codes. For example, with 17 rows checked for
                    // activation, slots 0 to 14 are filled, the last two rows are dropped and the
                    // flag is set.
                    if (n < 15)
                    {
                        dbo2.EvActivation[n] = ur.ReactEvCode;
                        n++;
                    }
                    else
                    {
                        too_match = true;
                    }
                }
                // These are separate ifs, not else-ifs, so a row with several flags set would be
                // written to each matching array.
                if (ur.ReactDeactivate)
                {
                    if (c < 15)
                    {
                        dbo2.EvDeactivation[c] = ur.ReactEvCode;
                        c++;
                    }
                    else
                    {
                        too_match = true;
                    }
                }
                if (ur.ReactDeactivateImmediately)
                {
                    if (d < 15)
                    {
                        dbo2.EvDeactivationAlways[d] = ur.ReactEvCode;
                        d++;
                    }
                    else
                    {
                        too_match = true;
                    }
                }
            }

            // The warning only informs the user. The truncated settings are still kept, and the
            // caller continues.
            if (too_match == true)
            {
                WindowMessageBox.ShowWarning(Application.Current.FindResource("templateLimit").ToString() + " " + 15.ToString() + " " + Application.Current.FindResource("templateLimit2").ToString());    
            }
        }
                
        /// <summary>
        /// The only place where edits reach the model. It writes the row state into the model's own
        /// block, marks that output dirty and closes the dialog.
        /// </summary>
        private void PART_buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DeviceBlockOutput2 d = _mirevelDeviceModel.DeviceBlockOutput2Get(_outIndex);
            

            // When the block is missing, nothing is written, but the dialog still closes with
            // true.
            if (_mirevelDeviceModel != null && d != null)
            {
                // The rows are read straight into the model's block. _blockOutput2 itself is not
                // copied across.
                GetSettingsFromUI(d);

                int relay_count = MirevelDeviceModelConst.GetOutputsCount(_mirevelDeviceModel.Typ);
                // Indices below the relay count give -1, and higher ones are rebased past the
                // relays. With relay_count 3, _outIndex 1 gives -1 and _outIndex 5 gives 2.
                int output_index = (_outIndex < relay_count) ? -1 : _outIndex - relay_count;

                // Marks the output part of the model as changed, passing the index computed above.
                _mirevelDeviceModel.OutCommonBlockSetDirty(output_index);
            }
                        
            // Setting DialogResult closes the modal dialog and returns true to the caller of
            // ShowDialog.
            DialogResult = true;
            return;
        }        
        
        private void PART_comboBoxReactConfig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            // s is the combo box Text and v is the selected item. Work is done only when they
            // differ and s is not empty.
            string s = (sender as ComboBox).Text;
            string v = "";

            // Items.Clear in OnOutputTacticListChanged can leave no selection. That case is
            // ignored here.
            if ((sender as ComboBox).SelectedItem != null)
            {
                v = (sender as ComboBox).SelectedItem.ToString();
                if (v != s && s != "")
                {
                    // Choosing the user-reaction entry reloads the working copy from the model's
                    // stored block, which discards any template settings copied in earlier.
                    if (v == LocalizeOutputTactic(Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция)))
                    {
                        DeviceBlockOutput2 d = _mirevelDeviceModel.DeviceBlockOutput2Get(_outIndex);
                        // If the model has no block, the working copy keeps its current settings,
                        // and only the name changes.
                        if (d != null) _blockOutput2.CopyConfig(d); 
                 
                        _blockOutput2.TacticName = Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция);

                        // Rebuilds the rows so their checkboxes come from the newly copied
                        // configuration.
                        UpdateUIState();
                        
                        return;
                    }

                    // Templates are matched by their localized display text. If two names localize
                    // to the same text, the first one in the collection is used.
                    foreach (DeviceBlockOutput2 o in ThisAppOutUserTactics.BlockOutput2Coll)
                    {
                        if (v == LocalizeOutputTactic(o.TacticName)) 
                        {
                            // Copies the template's codes into the working copy. The template
                            // object in the collection is not changed by later edits here.
                            _blockOutput2.CopyConfig(o); 
                            _blockOutput2.TacticName = o.TacticName;

                            UpdateUIState();

                            return;
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Переводим базовую тактику, для пользовательских просто возвращаем значение
        /// </summary>
        /// <param name="strTactic"></param>
        /// <returns></returns>
        private string LocalizeOutputTactic(string strTactic)
        {
            // Some built-in names are compared through Attributes.ToText of an OutputTactic, and
            // others as fixed string literals. UpdateUIState compares against the same literals,
            // so both places must change together.
            if (strTactic == Attributes.ToText(OutputTactic.МенеджерВыходов_Сирена))
            { 
                return Application.Current.FindResource("tacticSiren").ToString(); 
            }

            if (strTactic == "Неисправность")
            {
                return Application.Current.FindResource("tacticFault").ToString();
            }

            if (strTactic == "Режим охраны")
            {
                return Application.Current.FindResource("tacticGuardState").ToString();
            }

            if (strTactic == "Технологическая")
            {
                return Application.Current.FindResource("tacticTech").ToString();
            }

            if (strTactic == Attributes.ToText(OutputTactic.МенеджерВыходов_ГашениеСирены))
            { 
                return Application.Current.FindResource("tacticArmBlock").ToString(); 
            }
            
            if (strTactic == Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция))
            { 
                return Application.Current.FindResource("tacticUserDefined").ToString(); 
            }

            if (strTactic == "Не настроена")
            {
                return Application.Current.FindResource("tacticUserNotConfigured").ToString();
            }

            if (strTactic == Attributes.ToText(OutputTactic.МенеджерВыходов_КоммандноеУправлениеРеле))
            {
                return Application.Current.FindResource("tacticReleControl").ToString();
            }

            if (strTactic == Attributes.ToText(OutputTactic.МенеджерВыходов_Выключен))
            {
                return Application.Current.FindResource("typOff").ToString();
            }

            if (strTactic == "Тревога")
            {
                return Application.Current.FindResource("tacticAlarm").ToString();
            }

            // Any other name, including every name the user typed in PART_buttonPlus_Click, is
            // shown exactly as stored.
            return strTactic;
        }

        /// <summary>
        /// Rebuilds the tactic combo box: the user-reaction entry first, then each stored template
        /// in collection order. It then selects the working copy's tactic and refreshes the rows.
        /// </summary>
        private void OnOutputTacticListChanged()
        {            
            // Clearing can raise SelectionChanged with no selected item, which the selection
            // handler ignores.
            PART_comboBoxTacticConfig.Items.Clear();

            PART_comboBoxTacticConfig.Items.Add(LocalizeOutputTactic(Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция)));

            foreach (DeviceBlockOutput2 ot in ThisAppOutUserTactics.BlockOutput2Coll)
            {                
                PART_comboBoxTacticConfig.Items.Add(LocalizeOutputTactic(ot.TacticName));
            }

            // Selection is matched by localized text, the same form the items were added in.
            // Setting it may raise SelectionChanged, which can copy a configuration and rebuild
            // the rows.
            PART_comboBoxTacticConfig.SelectedItem = LocalizeOutputTactic(_blockOutput2.TacticName);
            
            // Run again even if the selection handler already refreshed, so the minus button state
            // and the rows always match the current tactic name.
            UpdateUIState();
        }

        // Для обновления списка по типу состояния выхода
        private void UpdateUIState()
        {
            // These names are the built-in tactics, which can't be removed, so minus is disabled
            // for them. Any other name is a user template and can be deleted.
            if (_blockOutput2.TacticName == Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция) ||
                _blockOutput2.TacticName == "Не настроена" ||
                _blockOutput2.TacticName == "Технологическая" ||
                _blockOutput2.TacticName == Attributes.ToText(OutputTactic.МенеджерВыходов_Сирена) ||
                _blockOutput2.TacticName == "Неисправность" ||
                _blockOutput2.TacticName == "Тревога")
            {                                
                // Of the built-in names, only the literal "Тревога" turns the row checkboxes off.
                // Every other tactic leaves them enabled.
                PART_buttonMinus.IsEnabled = false;
                // Невозможно выбрать пользовательскую тактику во всех событиях с одновременной(!) активацией и деактивацией. 
                if (_blockOutput2.TacticName == "Тревога")
                {
                    _checkEnabled = false;
                }
                else
                {
                    _checkEnabled = true;
                }
            }
            else
            {
                PART_buttonMinus.IsEnabled = true;
                _checkEnabled = true;
            }

            // The rows are rebuilt after _checkEnabled is set, because each new ReactEvent
            // receives that value when it is created.
            UserReactRefreshView();
        }

        /// <summary>
        /// Saves the current row settings as a new named template. It refuses empty names, the
        /// system tactic name, duplicate names, and settings that already match a template.
        /// </summary>
        private void PART_buttonPlus_Click(object sender, RoutedEventArgs e)
        {
            /*
                Добавление производится в связи в текущими настойками в списке
            */

            WindowPromt d = new WindowPromt(Application.Current.FindResource("templateEnterName").ToString(), false, false);            
            // The prompt starts empty, so the user must type the whole name.
            d.Text = "";

            // Only a true result continues. Cancel or closing the prompt does nothing.
            bool? r = d.ShowDialog();
            if (r == true)
            {
                // ot is used only for its text, in the reserved-name check below.
                OutputTactic ot = OutputTactic.МенеджерВыходов_ПользовательскаяРеакция;

                // Invalid file-name characters are removed from anywhere in the name.
                string s = string.Concat(d.Text.Split(Path.GetInvalidFileNameChars()));

                // A name made only of invalid characters ends up empty, and the addition is
                // cancelled with an error.
                if (s.Length == 0) { WindowMessageBox.ShowError(Application.Current.FindResource("nameNotAssignedAdditionCanceled").ToString()); return; }

                // Используем 150 символов, т.к. 64=OBJ.NAME_LENGTH+2 символа, 24 - под часы и прочее, 120 под сетевые настройки
                if (s.Length > 150)
                {
                    // A name that is too long is not rejected. The user is warned, and the first
                    // 150 characters are kept.
                    WindowMessageBox.ShowWarning(Application.Current.FindResource("templateLenExceeds").ToString()); 
 
                    s = s.Substring(0, 150);
                }

                // нельзя сохранять тактику с системным именем
                if (Attributes.ToText(ot) == s) { WindowMessageBox.ShowError(Application.Current.FindResource("templateNameProhibit").ToString()); return; }

                // Проверяем уникальность названия тактики (это ключ в списке?, к тому же название в Combobox)
                foreach (DeviceBlockOutput2 o1 in ThisAppOutUserTactics.BlockOutput2Coll)
                {
                    // The comparison is exact and case-sensitive, so names that differ only in
                    // letter case count as different templates.
                    if (o1.TacticName == s)
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("templateAlreadyExist").ToString());

                        return;
                    }
                }
                          
                // A fresh object holds the template, so later edits to the working copy don't
                // change what gets stored.
                DeviceBlockOutput2 o = new DeviceBlockOutput2();

                // The current checkbox state is read into the working copy first, so the template
                // captures what is on screen. The 15-code warning can appear at this point.
                GetSettingsFromUI(_blockOutput2);

                // The template gets the same codes as the working copy, under the new name.
                o.CopyConfig(_blockOutput2);
                o.TacticName = s;

                // Проверяем, что настройки актуальны на момент записи!
                string t = ThisAppOutUserTactics.GetTemplateNameBySettings(_mirevelDeviceModel.Typ, o);

                // The code treats any result other than the user-reaction name as a match with an
                // existing template, and stops. The new template is not in the collection yet, so
                // it can't match itself.
                if (t != Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция))
                {
                    WindowMessageBox.ShowError(Application.Current.FindResource("templateSameSettings").ToString() + ": " + t + ", " + Application.Current.FindResource("templateSameSettings2").ToString()); 
                
                    return;
                }

                // Renaming the working copy makes the rebuilt combo box select the new template.
                _blockOutput2.TacticName = s;
                
                // The template is added to the in-memory collection and then saved through
                // Output2ConfigSave.
                ThisAppOutUserTactics.BlockOutput2Coll.Add(o); 
                ThisAppOutUserTactics.Output2ConfigSave(o);

                // Refills the combo box with the new entry and selects it.
                OnOutputTacticListChanged();
            }
        }

        /// <summary>
        /// Deletes the stored template whose name equals the working copy's tactic name, after the
        /// user confirms.
        /// </summary>
        private void PART_buttonMinus_Click(object sender, RoutedEventArgs e)
        {
            /*
                Вычитание производится по подстановке в список указанной тактики(у пользователя нет вариантов)
            */

            if (WindowMessageBox.ShowQuestion(Application.Current.FindResource("templateRemove").ToString() + " '" + _blockOutput2.TacticName + "'?") == MessageBoxResult.Yes)
            {
                // Stays null when no template has that name.
                DeviceBlockOutput2 dlf = null;

                foreach (DeviceBlockOutput2 f in ThisAppOutUserTactics.BlockOutput2Coll)
                {
                    // There is no break, so if several templates share the name, the last one
                    // found is chosen.
                    if (f.TacticName == _blockOutput2.TacticName) { dlf = f; }
                }

                // If nothing was found, the tactic name is left as it is, but the list is still
                // rebuilt below.
                if (dlf != null)
                {                    
                    // Deletion is done only through Output2ConfigDelete. This method does not
                    // remove the entry from BlockOutput2Coll itself.
                    ThisAppOutUserTactics.Output2ConfigDelete(dlf);
                    // The working copy keeps the deleted template's codes but is relabelled with
                    // the user-reaction name.
                    _blockOutput2.TacticName = Attributes.ToText(OutputTactic.МенеджерВыходов_ПользовательскаяРеакция); 
                }

                // Refills the combo box and rows for the new state.
                OnOutputTacticListChanged();
            }
        }

        /// <summary>
        /// Keeps the three choices of a row exclusive. Checking activation clears both deactivation
        /// flags.
        /// </summary>
        private void CheckBox_CheckedActivate(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (cb != null)
            {
                // The Tag holds the row index, which equals the row's position in _reactEventsColl
                // because the rows are numbered from zero in list order.
                int index = (int)cb.Tag.ToString().ToUInt32Ex();

                // The handler acts only when the flag is now set. Unchecking a box changes nothing
                // else.
                if (_reactEventsColl[index].ReactActivate)
                {
                    // For example, if deactivation was checked and the user checks activation,
                    // deactivation is cleared. UpdateFlags is called only when something was
                    // actually cleared.
                    if (_reactEventsColl[index].ReactDeactivate ||
                        _reactEventsColl[index].ReactDeactivateImmediately)
                    {
                        _reactEventsColl[index].ReactDeactivate = false;
                        _reactEventsColl[index].ReactDeactivateImmediately = false;

                        _reactEventsColl[index].UpdateFlags();    
                    }
                }
            }            
        }

        /// <summary>
        /// Checking deactivation clears activation and immediate deactivation on the same row.
        /// </summary>
        private void CheckBox_CheckedDeactivate(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (cb != null)
            {
                // The row is found the same way as in the activation handler, by the index parsed
                // from the Tag.
                int index = (int)cb.Tag.ToString().ToUInt32Ex();

                if (_reactEventsColl[index].ReactDeactivate)
                {
                    // Nothing is touched when neither of the other flags is set.
                    if (_reactEventsColl[index].ReactActivate ||
                        _reactEventsColl[index].ReactDeactivateImmediately)
                    {
                        _reactEventsColl[index].ReactActivate = false;
                        _reactEventsColl[index].ReactDeactivateImmediately = false;

                        _reactEventsColl[index].UpdateFlags();    
                    }
                }
            }
        }

        /// <summary>
        /// Checking immediate deactivation clears activation and ordinary deactivation on the same
        /// row.
        /// </summary>
        private void CheckBox_CheckedDeactivateImmediately(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (cb != null)
            {
                // The row is found by the index parsed from the Tag, as in the two handlers above.
                int index = (int)cb.Tag.ToString().ToUInt32Ex();

                if (_reactEventsColl[index].ReactDeactivateImmediately)
                {
                    // The other flags are cleared, and the row updated, only when at least one of
                    // them was set.
                    if (_reactEventsColl[index].ReactActivate ||
                        _reactEventsColl[index].ReactDeactivate)
                    {
                        _reactEventsColl[index].ReactActivate = false;
                        _reactEventsColl[index].ReactDeactivate = false;

                        _reactEventsColl[index].UpdateFlags();
                    }
                }
            }
        }
    }
}
