using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using SolteRex;

namespace ValsaNex
{
    /// <summary>
    /// The application's main window: the menu, the views of the current panel, and the detection
    /// of panels on USB, by incoming GPRS and through the monitoring station (PCN).
    /// </summary>
    public partial class MainWindow : Window
    {
        #region fields

        /// <summary>
        /// Longest wait, in milliseconds, for the monitor thread to end before a device window
        /// opens or the panel changes.
        /// </summary>
        private const int KERNEL_STOP_TIMEOUT = 5000;

        private MirevelDeviceManager _manager;
        private MirevelDeviceManagerUsb _managerUsb;
        private MirevelDeviceManagerTcp _managerTcp;
        private MirevelDeviceManagerPcn _managerPcn;

        /// <summary>
        /// Reads the diagnostic blocks of the current panel for MonitorControl. It runs only while
        /// the monitor tab is shown and no device window is open, since it uses the panel's
        /// connection without taking the model.
        /// </summary>
        private Kernel _kernel;

        /// <summary>
        /// Device windows open now; one may open another (WindowIdent opens WindowSearchTm).
        /// </summary>
        private int _deviceWindowCount;

        /// <summary>
        /// Incoming GPRS links by panel serial. The model has no slot for such a link, so the
        /// window keeps it for the monitor of that panel.
        /// </summary>
        private Dictionary<uint, MirevelDeviceConnect> _connectsGprs;

        #endregion

        #region constructor

        public MainWindow()
        {
            InitializeComponent();

            _deviceWindowCount = 0;
            _connectsGprs = new Dictionary<uint, MirevelDeviceConnect>();

            _kernel = new Kernel();
            _kernel.Callback += Kernel_Callback;

            _manager = new MirevelDeviceManager();
            _manager.LoadAll();
            _manager.PropertyChanged += Manager_PropertyChanged;

            CommandBindingsInit();
            PART_mainMenu.Init(MainMenu_Operation);
            ViewsInit();

            CurrentDeviceSet(_manager.Search(Program.Config.LastDeviceSerial));

            Program.Config.PrefMain.Load(this);
        }

        #endregion

        #region device list

        /// <summary>
        /// Opens the device wizard. A nonzero serial comes from a detected device, whose serial and
        /// type the wizard then keeps. True when the wizard finished and its device was added; the
        /// device becomes current when no other is.
        /// </summary>
        public bool ShowCreateDeviceWindow(uint serial, MirevelDeviceTyp typ)
        {
            WizardWindow wizard = new WizardWindow(this);
            wizard.Data.Serial = serial;
            wizard.Data.DeviceTyp = typ;
            wizard.Data.IsDetectedDevice = serial != 0;
            wizard.ShowDialog();

            if (!wizard.AllComplete)
            {
                return false;
            }

            MirevelDeviceModel model = _manager.Add(wizard.Data.Model, true, true);
            if (model == null)
            {
                return false;
            }

            if (_manager.Current == null)
            {
                CurrentDeviceSet(model);
            }
            return true;
        }

        /// <summary>
        /// Makes the panel current; the manager saves the previous one, and every view then shows
        /// the new one (Manager_PropertyChanged).
        /// </summary>
        public void CurrentDeviceSet(MirevelDeviceModel model)
        {
            // The partition names edited in the captions go into the panel before it is saved.
            PartiteControlGet().Save();

            _manager.Current = model;
        }

        /// <summary>
        /// Current also changes in WindowDeviceList when the current panel is deleted.
        /// </summary>
        private void Manager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Current")
            {
                CurrentDeviceApply();
            }
        }

        private void CurrentDeviceApply()
        {
            MirevelDeviceModel model = _manager.Current;

            Program.Config.LastDeviceSerial = (model != null) ? model.Serial : 0;

            KernelStop();
            ViewsModelSet(model);
            KernelStart();

            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region menu

        private void CommandBindingsInit()
        {
            CommandBindings.Add(new CommandBinding(MainMenuControl.Add, CommandAdd_Executed));
            CommandBindings.Add(new CommandBinding(MainMenuControl.List, CommandList_Executed));
            CommandBindings.Add(new CommandBinding(MainMenuControl.Config, CommandConfig_Executed));
            CommandBindings.Add(new CommandBinding(MainMenuControl.ReadConf, CommandReadConf_Executed, CommandDevice_CanExecute));
            CommandBindings.Add(new CommandBinding(MainMenuControl.WriteConf, CommandWriteConf_Executed, CommandDevice_CanExecute));
            CommandBindings.Add(new CommandBinding(MainMenuControl.Reboot, CommandReboot_Executed, CommandDevice_CanExecute));
        }

        private void CommandDevice_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _manager.Current != null;
        }

        /// <summary>
        /// The wizard starts with serial 0 and type A4-02, as from the device list.
        /// </summary>
        private void CommandAdd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowCreateDeviceWindow(0, MirevelDeviceTyp.Mirag_A4_02);
        }

        private void CommandList_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowDeviceList window = new WindowDeviceList(_manager);
            // Its handlers cast Owner to MainWindow.
            window.Owner = this;
            window.ShowDialog();
        }

        private void CommandConfig_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConfigShow();
        }

        private void CommandReadConf_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConfigRead(_manager.Current);
        }

        private void CommandWriteConf_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ConfigWrite(_manager.Current);
        }

        private void CommandReboot_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceBaseRun(DeviceBaseOperation.Restart, _manager.Current);
        }

        /// <summary>
        /// The menu raises only Exit and About; the other entries are routed commands.
        /// </summary>
        private void MainMenu_Operation(MainMenuOperation operation)
        {
            switch (operation)
            {
                case MainMenuOperation.Exit:
                    Close();
                    break;
                case MainMenuOperation.About:
                    new WindowHistory().ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Application settings and the network settings of the current panel: the rows of the
        /// panel's blocks are shown when it has them, and only changed values mark a block dirty.
        /// </summary>
        private void ConfigShow()
        {
            MirevelDeviceModel model = _manager.Current;
            DeviceBlockSti sti = (model != null) ? model.Config.BlockSti : null;
            DeviceBlockSoftwdt softwdt = (model != null) ? model.Config.BlockSoftwdt : null;

            WindowConfig window = new WindowConfig(_manager.IsRunFromAdministrator);
            window.PortGprs = Program.Config.PortGprs;
            window.RssiGraphEnable = Program.Config.RssiGraphEnable;
            if (sti != null)
            {
                window.SimToolKitVisible = true;
                window.SimToolKit = sti.FlagSimToolKit;
                window.PPPAuthVisible = true;
                window.PPPAuth = sti.PPPAuth;
                window.SettingsBalanceSimVisible = true;
                window.BalanceNotifyType = sti.BalanceNotifyType;
                window.BalanceNotifyTime = sti.BalanceNotifyTime;
                window.BalancePeriodReq = sti.BalancePeriodReq;
            }
            if (softwdt != null)
            {
                window.WdtVisible = true;
                window.WdtSMSValue = softwdt.Items[DeviceBlockSoftwdt.SOFTWDT_ID_SMS_1].Value;
                window.WdtSMSTime = softwdt.Items[DeviceBlockSoftwdt.SOFTWDT_ID_SMS_1].Time;
                window.WdtCallValue = softwdt.Items[DeviceBlockSoftwdt.SOFTWDT_ID_CALL_1].Value;
                window.WdtCallTime = softwdt.Items[DeviceBlockSoftwdt.SOFTWDT_ID_CALL_1].Time;
            }

            if (window.ShowDialog() != true)
            {
                return;
            }

            Program.Config.RssiGraphEnable = window.RssiGraphEnable;
            if (Program.Config.PortGprs != window.PortGprs)
            {
                Program.Config.PortGprs = window.PortGprs;
                ManagerTcpStop();
                ManagerTcpStart();
            }

            if (sti != null)
            {
                bool isChanged = false;
                if (sti.FlagSimToolKit != window.SimToolKit)
                {
                    sti.FlagSimToolKit = window.SimToolKit;
                    isChanged = true;
                }
                // 255 is the window's value for an empty choice.
                if (window.PPPAuth != 255 && sti.PPPAuth != window.PPPAuth)
                {
                    sti.PPPAuth = window.PPPAuth;
                    isChanged = true;
                }
                if (sti.BalanceNotifyType != window.BalanceNotifyType)
                {
                    sti.BalanceNotifyType = window.BalanceNotifyType;
                    isChanged = true;
                }
                if (sti.BalanceNotifyTime != window.BalanceNotifyTime)
                {
                    sti.BalanceNotifyTime = window.BalanceNotifyTime;
                    isChanged = true;
                }
                if (window.BalancePeriodReq != 255 && sti.BalancePeriodReq != window.BalancePeriodReq)
                {
                    sti.BalancePeriodReq = window.BalancePeriodReq;
                    isChanged = true;
                }
                if (isChanged)
                {
                    sti.IsDirty = true;
                }
            }

            if (softwdt != null)
            {
                SoftwdtItem sms = softwdt.Items[DeviceBlockSoftwdt.SOFTWDT_ID_SMS_1];
                SoftwdtItem call = softwdt.Items[DeviceBlockSoftwdt.SOFTWDT_ID_CALL_1];
                if (sms.Value != window.WdtSMSValue || sms.Time != window.WdtSMSTime ||
                    call.Value != window.WdtCallValue || call.Time != window.WdtCallTime)
                {
                    sms.Value = window.WdtSMSValue;
                    sms.Time = window.WdtSMSTime;
                    call.Value = window.WdtCallValue;
                    call.Time = window.WdtCallTime;
                    softwdt.IsDirty = true;
                }
            }
        }

        #endregion

        #region device windows

        /// <summary>
        /// Shows a window that works with the panel, modal. The monitor thread is stopped for that
        /// time, since it shares the panel's connection.
        /// </summary>
        private void ShowDeviceWindow(Window window)
        {
            _deviceWindowCount++;
            KernelStop();
            try
            {
                window.ShowDialog();
            }
            finally
            {
                _deviceWindowCount--;
                KernelStart();
            }
        }

        private WindowWriteReadBase DeviceBaseRun(DeviceBaseOperation oper, MirevelDeviceModel model)
        {
            WindowWriteReadBase window = new WindowWriteReadBase(oper, model);
            ShowDeviceWindow(window);
            return window;
        }

        /// <summary>
        /// The views show the blocks read, also after a read that stopped half way.
        /// </summary>
        private void ConfigRead(MirevelDeviceModel model)
        {
            DeviceBaseRun(DeviceBaseOperation.Read, model);
            ViewsModelSet(model);
        }

        private void ConfigWrite(MirevelDeviceModel model)
        {
            PartiteControlGet().Save();
            DeviceBaseRun(DeviceBaseOperation.Write, model);
        }

        private void GuardSet(MirevelDeviceModel model, int razdel, bool isOn)
        {
            WindowWriteReadBase window = new WindowWriteReadBase(isOn ? DeviceBaseOperation.GuardOn : DeviceBaseOperation.GuardOff, model);
            window.RazdelIndex = razdel;
            ShowDeviceWindow(window);
        }

        /// <summary>
        /// number is the output number from 1; as in OutControl, an output with no relay control
        /// (global index 0) is not switched.
        /// </summary>
        private void RelaySet(MirevelDeviceModel model, int number, bool isOn)
        {
            if (model.Config.BlockRelays == null)
            {
                return;
            }

            int index = model.GetGlobalIndexFromCurrent(model.Addr, number - 1);
            if (index == 0)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("tacticReleControlNotSet").ToString());
                return;
            }

            WindowWriteReadBase window = new WindowWriteReadBase(isOn ? DeviceBaseOperation.RelayActivate : DeviceBaseOperation.RelayDeactivate, model);
            window.RelayIndexGlobal = index;
            ShowDeviceWindow(window);
        }

        #endregion

        #region views

        private void ViewsInit()
        {
            PartiteControlGet().Init(Partite_Callback);
            PART_configControl.PART_guardControl._callbackExtensionDeviceChanged = GuardControl_ExtensionDeviceChanged;
            PART_configControl.PART_outputControl.CallbackTacticChanged += TacticChanged;
            PART_configControl.PART_tempControl.Init(TempSensor_Operation);
            PART_integrationControl.Init(Integration_Callback);
            PART_journalControl.Init(Journal_Callback);
            PART_usersControl.Init(Users_ReadKey);
            PART_talraliaControl.CallbackProtoChanged += Talralia_ProtoChanged;
            PART_talraliaControl.CallbackTacticChanged += TacticChanged;
            PART_deviceCommandControl.Init(DeviceCommand_Operation);
        }

        private PartiteControl PartiteControlGet()
        {
            return PART_configControl.PART_guardControl.PART_partiteControl;
        }

        /// <summary>
        /// Pushes the panel to every view.
        /// </summary>
        private void ViewsModelSet(MirevelDeviceModel model)
        {
            PART_configControl.Model = model;
            PART_configControl.Load();
            // After ConfigControl: the integration callback may hide the panel's own zones.
            PART_integrationControl.Model = model;
            PART_monitorControl.Model = model;

            // These views rebuild only when their Model changes value, so a panel shown again is
            // set after null.
            PART_journalControl.Model = null;
            PART_journalControl.Model = model;
            PART_usersControl.Model = null;
            PART_usersControl.Model = model;
            PART_talraliaControl.Model = null;
            PART_talraliaControl.Model = model;
        }

        /// <summary>
        /// Deferred, since the views call back from inside their own setters.
        /// </summary>
        private void ViewsRefreshLater()
        {
            Dispatcher.BeginInvoke(new Action(() => ViewsModelSet(_manager.Current)));
        }

        private void GuardControl_ExtensionDeviceChanged(object sender, EventArgs e)
        {
            ViewsRefreshLater();
        }

        private void Talralia_ProtoChanged(object sender)
        {
            ViewsRefreshLater();
        }

        /// <summary>
        /// A tactic changed in the outputs or an outlet was added with a radio sensor: the other
        /// of the two lists and the partition layout are rebuilt.
        /// </summary>
        private void TacticChanged(object sender)
        {
            if (sender != PART_configControl.PART_outputControl)
            {
                PART_configControl.PART_outputControl.RunUIUpdateTimer();
            }
            if (sender != PART_talraliaControl)
            {
                PART_talraliaControl.RunUIUpdateTimer();
            }
            PART_configControl.PART_guardControl.Refresh();
        }

        /// <summary>
        /// With Astra or Strelec the zones are those of the integrated panel, shown on their own
        /// tab in place of the panel's zones.
        /// </summary>
        private void Integration_Callback(IntegrationEventTyp typ)
        {
            if (typ == IntegrationEventTyp.ActiveStrelecOrAstra)
            {
                PART_tabIntegration.Visibility = Visibility.Visible;
                PART_configControl.PART_expanderShls.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (PART_tabIntegration.IsSelected)
                {
                    PART_tabConfig.IsSelected = true;
                }
                PART_tabIntegration.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// number is the partition index or the output number from 1, state is 1 to switch on
        /// and 0 to switch off.
        /// </summary>
        private void Partite_Callback(PartiteEventTyp typ, int number, int state)
        {
            MirevelDeviceModel model = _manager.Current;
            if (model == null)
            {
                return;
            }

            switch (typ)
            {
                case PartiteEventTyp.GuardOnOff:
                    GuardSet(model, number, state == 1);
                    break;
                case PartiteEventTyp.OutputOnOff:
                    RelaySet(model, number, state == 1);
                    break;
                case PartiteEventTyp.Save:
                    _manager.Save();
                    break;
            }
        }

        /// <summary>
        /// Reads or clears the journal chosen in JournalControl; export reads it into a file of the
        /// export folder, which the journal writes while it reads.
        /// </summary>
        private void Journal_Callback(int rs485Adr, JournalCommandControlOperation oper, object data)
        {
            MirevelDeviceModel model = _manager.Current;
            MirevelDeviceModelConstJournal journal = data as MirevelDeviceModelConstJournal;
            if (model == null || journal == null)
            {
                return;
            }

            WindowReadJournal window;
            switch (oper)
            {
                case JournalCommandControlOperation.ReadJournal:
                    window = new WindowReadJournal(rs485Adr, JournalBaseOperation.Read, model, journal);
                    break;
                case JournalCommandControlOperation.DeleteJournal:
                    window = new WindowReadJournal(rs485Adr, JournalBaseOperation.Delete, model, journal);
                    break;
                case JournalCommandControlOperation.ExportJournal:
                    string fileName = JournalExportFileGet(model, journal);
                    if (fileName == null)
                    {
                        return;
                    }
                    window = new WindowReadJournal(rs485Adr, JournalBaseOperation.Read, model, journal);
                    window.JournalFile = fileName;
                    break;
                default:
                    return;
            }

            ShowDeviceWindow(window);

            PART_journalControl.JournalViewModel.ApplyViewModel(PART_journalControl.Model);
        }

        /// <summary>
        /// Null when the user cancels; the folder chosen is kept for the next export.
        /// </summary>
        private string JournalExportFileGet(MirevelDeviceModel model, MirevelDeviceModelConstJournal journal)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.FileName = model.Serial + "_" + journal.Name;
            fileDialog.Filter = @"Файлы журнала (*.txt)|*.txt|" + Application.Current.FindResource("docsAll").ToString() + " (*.*)|*.*";
            fileDialog.InitialDirectory = Program.GetInitialFolderOrDefault(AppConfig.PATH_IDX_EXPORT_JOURNAL);
            fileDialog.Title = Application.Current.FindResource("save").ToString();
            if (fileDialog.ShowDialog(this) != true)
            {
                return null;
            }

            Program.Config.FolderPaths[AppConfig.PATH_IDX_EXPORT_JOURNAL] = Path.GetDirectoryName(fileDialog.FileName);
            return fileDialog.FileName;
        }

        /// <summary>
        /// Reading a key in the user card (WindowIdent): the key touched to the panel's reader.
        /// </summary>
        private byte[] Users_ReadKey(object data, ref string strErr)
        {
            MirevelDeviceModel model = _manager.Current;
            if (model == null)
            {
                strErr = Application.Current.FindResource("hubNot").ToString();
                return null;
            }

            WindowSearchTm window = new WindowSearchTm(model);
            ShowDeviceWindow(window);

            if (window.AllComplete)
            {
                return window.TmKey;
            }
            strErr = window.TmErr;
            return null;
        }

        /// <summary>
        /// data is the temperature slot: Add searches the sensors on the panel and puts the chosen
        /// one there, Delete empties the slot.
        /// </summary>
        private void TempSensor_Operation(TempSensorOperation oper, object data)
        {
            MirevelDeviceModel model = _manager.Current;
            if (model == null || model.Config.BlockDallas == null)
            {
                return;
            }

            int idx = (int)data;
            if (oper == TempSensorOperation.Add)
            {
                WindowSearchDallas window = new WindowSearchDallas(model);
                ShowDeviceWindow(window);
                if (!window.AllComplete || window.SelectedRomId == 0)
                {
                    return;
                }
                TemperatureSensorSet(model, idx, window.SelectedGid, window.SelectedRomId);
            }
            else if (oper == TempSensorOperation.Delete)
            {
                TemperatureSensorSet(model, idx, 0, 0);
            }

            PART_configControl.PART_tempControl.Model = model;
        }

        /// <summary>
        /// Puts a sensor into temperature slot idx, or empties the slot for rom 0, the reverse of
        /// MirevelDeviceModel.TemperatureSensorGetID. Without extended telemetry slot n is DS1820
        /// ROM n - 1. With it the slot is a telemetry channel: a DS1820 takes the first free ROM
        /// and the channel names that ROM, a radio channel is named by its key.
        /// </summary>
        private static void TemperatureSensorSet(MirevelDeviceModel model, int idx, byte gid, ulong rom)
        {
            DeviceBlockDallas dallas = model.Config.BlockDallas;
            DeviceBlockTelemEx telemEx = model.Config.BlockTelemEx;

            if (telemEx == null)
            {
                if (idx >= 1 && idx - 1 < dallas.Roms.Length)
                {
                    dallas.Roms[idx - 1] = new DallasRomId(rom);
                    dallas.IsDirty = true;
                }
                return;
            }

            MirevelTelemEx channel = telemEx.TelemChannels[idx];
            // The ROM of the DS1820 that was in the slot is freed.
            if (channel.IndexGroup == MirevelTelemEx.TELEM_CH_GID_DS1820 && channel.IndexChannel < dallas.Roms.Length)
            {
                dallas.Roms[channel.IndexChannel] = new DallasRomId();
                dallas.IsDirty = true;
            }

            if (rom == 0)
            {
                channel.IndexGroup = 0;
                channel.IndexChannelEx = 0;
            }
            else if (gid == MirevelTelemEx.TELEM_CH_GID_DS1820)
            {
                int free = Array.FindIndex(dallas.Roms, item => item.Value64 == 0);
                if (free < 0)
                {
                    WindowMessageBox.ShowWarning("Нет свободного места для датчика DS1820");
                    return;
                }
                dallas.Roms[free] = new DallasRomId(rom);
                dallas.IsDirty = true;
                channel.IndexGroup = gid;
                channel.IndexChannelEx = (uint)free;
            }
            else
            {
                channel.IndexGroup = gid;
                channel.IndexChannelEx = (uint)rom;
            }
            telemEx.IsDirty = true;
        }

        private void DeviceCommand_Operation(DeviceCommandControlOperation oper, object data)
        {
            MirevelDeviceModel model = _manager.Current;
            if (model == null)
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("hubNot").ToString());
                return;
            }

            switch (oper)
            {
                case DeviceCommandControlOperation.ReadBase:
                    ConfigRead(model);
                    break;
                case DeviceCommandControlOperation.WriteBase:
                    ConfigWrite(model);
                    break;
                case DeviceCommandControlOperation.WriteSbin:
                    ShowDeviceWindow(new WindowWriteSbin(model, 0, ""));
                    break;
                case DeviceCommandControlOperation.ResetConfig:
                    if (WindowMessageBox.ShowQuestion("Сбросить конфигурацию устройства к заводским настройкам?") == MessageBoxResult.Yes)
                    {
                        DeviceBaseRun(DeviceBaseOperation.Factory, model);
                    }
                    break;
                case DeviceCommandControlOperation.CmdGuardOn:
                    GuardSet(model, (int)data, true);
                    break;
                case DeviceCommandControlOperation.CmdGuardOff:
                    GuardSet(model, (int)data, false);
                    break;
            }
        }

        #endregion

        #region monitor

        private bool IsMonitorShown
        {
            get { return PART_tabControl.SelectedItem == PART_tabMonitor; }
        }

        /// <summary>
        /// Starts the monitor thread on the current panel while the monitor is shown and no device
        /// window is open.
        /// </summary>
        private void KernelStart()
        {
            MirevelDeviceModel model = _manager.Current;
            if (!IsMonitorShown || _deviceWindowCount > 0 || model == null || !_kernel.IsStop)
            {
                return;
            }

            _kernel.Model = model;
            _kernel.Device = KernelDeviceGet(model);
            _kernel.EnableMonitorReads = true;
            _kernel.StartThread();
        }

        /// <summary>
        /// Stopping drops the connection (Kernel.OnSuspendingThread); the wait lets a read in
        /// progress end before another user takes the connection.
        /// </summary>
        private void KernelStop()
        {
            _kernel.EnableMonitorReads = false;
            _kernel.StopThread();

            int timeStart = Environment.TickCount;
            while (!_kernel.IsStop && (Environment.TickCount - timeStart < KERNEL_STOP_TIMEOUT))
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The panel's USB link, else its incoming GPRS link, else a connection of its own by its
        /// settings. Links through the monitoring station are shared by all panels and are not
        /// used by the monitor.
        /// </summary>
        private MirevelDeviceConnect KernelDeviceGet(MirevelDeviceModel model)
        {
            if (model.AttachedConnectUsb != null)
            {
                return model.AttachedConnectUsb;
            }

            MirevelDeviceConnect connect;
            if (_connectsGprs.TryGetValue(model.Serial, out connect))
            {
                return connect;
            }

            switch (model.ConnectTyp)
            {
                case DeviceConnectTyp.Tcp:
                case DeviceConnectTyp.Rs232:
                case DeviceConnectTyp.Com:
                case DeviceConnectTyp.VPort:
                case DeviceConnectTyp.Data:
                case DeviceConnectTyp.Modem:
                    return model.GetDeviceConnect(null);
            }
            return null;
        }

        private void Kernel_Callback(object sender, object data)
        {
            PART_monitorControl.Refresh();
        }

        private void PART_tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selectors inside the tabs raise the same routed event.
            if (e.Source != PART_tabControl || _kernel == null)
            {
                return;
            }

            if (IsMonitorShown)
            {
                KernelStart();
            }
            else
            {
                KernelStop();
            }
        }

        #endregion

        #region device detection

        private void ManagersStart()
        {
            _managerUsb = new MirevelDeviceManagerUsb(UsbAuthType.EncryptedThenUnencrypted);
            _managerUsb.Callback += ManagerUsb_Callback;

            ManagerTcpStart();

            // It connects to the station only through DoPcnConnect.
            _managerPcn = new MirevelDeviceManagerPcn(false);
            _managerPcn.Callback += ManagerPcn_Callback;
        }

        /// <summary>
        /// The managers start when the window has loaded, so a window closed before has none.
        /// </summary>
        private void ManagersStop()
        {
            if (_managerUsb != null)
            {
                _managerUsb.StopThread();
            }
            ManagerTcpStop();
            if (_managerPcn != null)
            {
                _managerPcn.DoPcnDisconnect();
            }
        }

        private void ManagerTcpStart()
        {
            try
            {
                _managerTcp = new MirevelDeviceManagerTcp(Program.Config.PortGprs);
                _managerTcp.Callback += ManagerTcp_Callback;
            }
            catch (SocketException ex)
            {
                _managerTcp = null;
                WindowMessageBox.ShowError("Порт GPRS подключения " + Program.Config.PortGprs + " недоступен: " + ex.Message);
            }
        }

        private void ManagerTcpStop()
        {
            if (_managerTcp != null)
            {
                _managerTcp.StopThread();
                _managerTcp.CloseAllConnections();
                _managerTcp = null;
            }
            _connectsGprs.Clear();
        }

        /// <summary>
        /// A panel plugged in: one the manager knows gets the link, an unknown one waits in
        /// ConnectNotInListUsb for the wizard (Add then attaches it). A panel unplugged loses it.
        /// </summary>
        private void ManagerUsb_Callback(object sender, bool isCreate, object data, UsbAuthType authMethod)
        {
            MirevelDeviceConnect connect = data as MirevelDeviceConnect;
            if (connect == null)
            {
                return;
            }

            uint serial = connect.Version.Serial;
            MirevelDeviceModel model = _manager.Search(serial);

            if (isCreate)
            {
                if (model != null)
                {
                    model.AttachedConnectUsb = connect;
                    model.OnlineUsb = MirevelOnline.Usb;
                }
                else
                {
                    NotInListSet(_manager.ConnectNotInListUsb, connect, serial, MirevelOnline.Usb);
                    DeviceDetected(serial, connect.Version.Typ);
                }
            }
            else
            {
                if (model != null && model.AttachedConnectUsb == connect)
                {
                    model.AttachedConnectUsb = null;
                    model.OnlineUsb = MirevelOnline.Offline;
                }
                NotInListRemove(_manager.ConnectNotInListUsb, connect);
            }

            KernelRestart(serial);
        }

        /// <summary>
        /// A panel calling in by GPRS: its link is kept for the monitor, an unknown panel opens
        /// the wizard.
        /// </summary>
        private void ManagerTcp_Callback(object sender, bool isCreate, object data)
        {
            MirevelDeviceConnect connect = data as MirevelDeviceConnect;
            if (connect == null)
            {
                return;
            }

            uint serial = connect.Version.Serial;

            if (isCreate)
            {
                _connectsGprs[serial] = connect;
                if (_manager.Search(serial) == null)
                {
                    DeviceDetected(serial, connect.Version.Typ);
                }
            }
            else
            {
                MirevelDeviceConnect known;
                if (_connectsGprs.TryGetValue(serial, out known) && known == connect)
                {
                    _connectsGprs.Remove(serial);
                }
            }

            KernelRestart(serial);
        }

        /// <summary>
        /// The station reports every panel it serves: one the manager knows gets the station's
        /// link and its state, the others wait in ConnectNotInListPcn (Add then attaches them).
        /// </summary>
        private void ManagerPcn_Callback(object sender, MirevelOnline online, object data, uint serial)
        {
            MirevelDeviceConnect connect = data as MirevelDeviceConnect;
            MirevelDeviceModel model = _manager.Search(serial);

            if (model != null)
            {
                model.AttachedConnectPcn = connect;
                model.OnlinePcn = online;
            }
            else
            {
                NotInListSet(_manager.ConnectNotInListPcn, connect, serial, online);
            }

            _manager.UpdatePcnConnected(_managerPcn.IsConnected);
        }

        /// <summary>
        /// The wizard opens after the manager's callback has returned, so its thread goes on.
        /// </summary>
        private void DeviceDetected(uint serial, MirevelDeviceTyp typ)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_manager.Search(serial) == null)
                {
                    ShowCreateDeviceWindow(serial, typ);
                }
            }));
        }

        private static void NotInListSet(ObservableCollection<MirevelDeviceNotInList> list, MirevelDeviceConnect connect, uint serial, MirevelOnline online)
        {
            foreach (MirevelDeviceNotInList item in list)
            {
                if (item.Serial == serial)
                {
                    item.Connect = connect;
                    item.Online = online;
                    return;
                }
            }
            list.Add(new MirevelDeviceNotInList(connect, serial, online));
        }

        private static void NotInListRemove(ObservableCollection<MirevelDeviceNotInList> list, MirevelDeviceConnect connect)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].Connect == connect)
                {
                    list.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The monitor takes the new link when the panel is the current one.
        /// </summary>
        private void KernelRestart(uint serial)
        {
            MirevelDeviceModel model = _manager.Current;
            if (model != null && model.Serial == serial)
            {
                KernelStop();
                KernelStart();
            }
        }

        #endregion

        #region window

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ManagersStart();
            KernelStart();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            KernelStop();
            ManagersStop();

            PartiteControlGet().Save();
            _manager.Save();

            Program.Config.PrefMain.Save(this);
        }

        #endregion
    }
}
