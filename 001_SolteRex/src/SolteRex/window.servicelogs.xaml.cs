/*
 * Lets the user pick, add and delete named sets of device log settings, each kept as an XML file
 * in a "log" folder, and edit which blocks are logged for the model's device type. The constructor
 * gathers the configurations, picks the one matching the model's current settings or saves an
 * unnamed copy, and builds one row per log block the device type supports. The combo box shows
 * localized names. Switching, adding or deleting saves as needed and reloads the rows through
 * UpdateUIState. OK saves the selected configuration, which BlockLog exposes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    public partial class WindowServiceLogs : Window
    {
        private MirevelDeviceModel _model;
        /// <summary>
        /// Every configuration in combo order: the two built-in ones first, then those loaded from
        /// files, then unnamed or newly added ones.
        /// </summary>
        private ObservableCollection<DeviceBlockLog> _blockLogColl;
        /// <summary>
        /// Built once in the constructor; the rows are refreshed from the current configuration but
        /// never rebuilt.
        /// </summary>
        private ObservableCollection<ServiceLogsViewModel> _logsViewModelColl;

        private DeviceBlockLog _blockLog;
        /// <summary>
        /// The configuration selected when the dialog closed; OK has already saved it to its file.
        /// </summary>
        public DeviceBlockLog BlockLog
        {
            get { return _blockLog; }
        }

        public WindowServiceLogs(MirevelDeviceModel model)
        {
            _model = model;
            _blockLog = null;

            InitializeComponent();
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;

            _blockLogColl = new ObservableCollection<DeviceBlockLog>();
            // For these two names LoadConfigCreateIfNotExist skips the file search, so both are
            // rebuilt from factory settings and saved again on every opening.
            LoadConfigCreateIfNotExist("Выкл.");
            LoadConfigCreateIfNotExist("Вкл.");

            string dirname = GetServiceLogFileDir();
            if (Directory.Exists(dirname))
            {
                // Other XML files are loaded, and those that load as null or carry a built-in name
                // are skipped; identity comes from the ConfigName stored inside the file, not from
                // the file name.
                string[] files = Directory.GetFiles(dirname, "*.xml");
                foreach (string filename in files)
                {
                    DeviceBlockLog blockLog = (DeviceBlockLog)Xmler.LoadSerialize(filename, typeof(DeviceBlockLog));
                    if (blockLog != null && blockLog.ConfigName != "Выкл." && blockLog.ConfigName != "Вкл.")
                    {
                        _blockLogColl.Add(blockLog);
                    }
                }
            }

            // If several configurations match the model's settings, the last one wins, and it then
            // takes the model's settings through CopyConfig.
            foreach (DeviceBlockLog blockLog in _blockLogColl)
            {
                if (_model.Config.BlockLog.IsSame(blockLog))
                {
                    _blockLog = blockLog;
                    _blockLog.CopyConfig(_model.Config.BlockLog);
                }
            }

            // When nothing matches, the model's settings are kept as an unnamed configuration and
            // saved immediately under that name.
            if (_blockLog == null)
            {
                _blockLog = new DeviceBlockLog();
                _blockLog.CopyConfig(_model.Config.BlockLog);
                _blockLog.ConfigName = "Без имени";
                _blockLogColl.Add(_blockLog);
                LogConfigSave(_blockLog);
            }

            // The order of these calls is the row order in the list. Types tg5, qg5 and qg510 skip
            // every block in the "not one of these types" branches and get DynChCalc, EepPhSet and
            // Notify instead; CounterName goes only to qg5 and qg510.
            _logsViewModelColl = new ObservableCollection<ServiceLogsViewModel>();
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Prg));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Device));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Diag));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Test));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Eep));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepSr));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepPhSr));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Time));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Disp));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Schd));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Act));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ActSr));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.OutDat));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Relay));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Refp));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Coef));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Dig));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepCf));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepCor));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ChCalc));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.PhSr));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Pga));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Line));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Txt));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Ph));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.PhSet));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.PhCfg));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.PhCell));
            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepDyn));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepDynCalc));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepDynIp));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepMac));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Comm));

            if (_model.Typ == MirevelDeviceTyp.tg5 || _model.Typ == MirevelDeviceTyp.qg5 || _model.Typ == MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.DynChCalc));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepPhSet));
            }
            else
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepIp));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Mac));
            }

            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Dynamic));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.EepPath));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.DynamicTime));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.DynamicDate));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ChStatus));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ChPortSet));

            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.SelSr));
            }
                        
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Graph));

            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.TgPnt));
            }

            if (_model.Typ == MirevelDeviceTyp.qg5 || _model.Typ == MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.CounterName));
            }

            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Modbus));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ModbusClient));
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Firmware));

            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Archiver));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Archive));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ArchiveVoltage));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.ArchivePowerOn));
            }

            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Alarm));

            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.History));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.HistoryTable1));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.HistoryTable2));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.HistoryTableD));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.HistoryTableW));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.HistoryTableM));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.HistoryTableY));
            }
            _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Quick));

            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Sms));
            }

            if (_model.Typ == MirevelDeviceTyp.tg5 || _model.Typ == MirevelDeviceTyp.qg5 || _model.Typ == MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Notify));
            }

            if (_model.Typ != MirevelDeviceTyp.tg5 && _model.Typ != MirevelDeviceTyp.qg5 && _model.Typ != MirevelDeviceTyp.qg510)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.St1));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.St2));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.St3));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.St4));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.St5));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Stc));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Arc));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Arc2));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.MiniModem));
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.GsmConnect));
            }

            // Because tn3 is none of the four trk types, this reduces to: Interval is shown for
            // every type except trk20, trk21, trk22 and trk23.
            if (_model.Typ == MirevelDeviceTyp.tn3 ||
                (_model.Typ != MirevelDeviceTyp.trk21 && _model.Typ != MirevelDeviceTyp.trk20 && _model.Typ != MirevelDeviceTyp.trk22 && _model.Typ != MirevelDeviceTyp.trk23))
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.Interval));
            }

            if (_model.Typ == MirevelDeviceTyp.trk11 || _model.Typ == MirevelDeviceTyp.trk12 || _model.Typ == MirevelDeviceTyp.trk23)
            {
                _logsViewModelColl.Add(new ServiceLogsViewModel(MirevelBlock.WintTime));
            }
        }

        #region Конфигурации журнала

        private string GetServiceLogFileDir()
        {
            return Program.DirName + "\\log";
        }

        /// <summary>
        /// The configuration name is the file name, e.g. "Main" gives Program.DirName\log\Main.xml,
        /// so two configurations with the same name share one file.
        /// </summary>
        private string GetServiceLogFileName(string configName)
        {
            return GetServiceLogFileDir() + "\\" + configName + ".xml";
        }

        /// <summary>
        /// Creates the folder on the first save, then writes the configuration to the file of its
        /// current name.
        /// </summary>
        private void LogConfigSave(DeviceBlockLog blockLog)
        {
            string dirname = GetServiceLogFileDir();
            if (!Directory.Exists(dirname))
            {
                Directory.CreateDirectory(dirname);
            }

            Xmler.SaveSerialize(GetServiceLogFileName(blockLog.ConfigName), blockLog);
        }

        /// <summary>
        /// Removes both the list entry and its file; callers choose the new current configuration
        /// afterwards.
        /// </summary>
        private void LogConfigDelete(DeviceBlockLog blockLog)
        {
            _blockLogColl.Remove(blockLog);
            Files.DeleteFile(GetServiceLogFileName(blockLog.ConfigName));
        }

        /// <summary>
        /// For names other than the two built-ins, the first file whose stored ConfigName matches
        /// is added as it is. Otherwise, and always for the built-ins, a factory configuration for
        /// the model's device type is created, added and saved, with device logging off for "Выкл."
        /// and on for "Вкл.".
        /// </summary>
        private void LoadConfigCreateIfNotExist(string configName)
        {
            DeviceBlockLog blockLog = null;
            string dirname = GetServiceLogFileDir();
            if (Directory.Exists(dirname))
            {
                if (configName != "Вкл." && configName != "Выкл.")
                {
                    string[] files = Directory.GetFiles(dirname, "*.xml");
                    foreach (string filename in files)
                    {
                        blockLog = (DeviceBlockLog)Xmler.LoadSerialize(filename, typeof(DeviceBlockLog));
                        if (blockLog != null && blockLog.ConfigName == configName)
                        {
                            _blockLogColl.Add(blockLog);
                            return;
                        }
                    }
                }
            }

            blockLog = new DeviceBlockLog();
            blockLog.SetTypDevice(_model.Typ);
            blockLog.Factory();
            blockLog.ConfigName = configName;

            if (blockLog.ConfigName == "Выкл.")
            {
                blockLog.IsLogEnableOnDevice = false;
            }
            else if (blockLog.ConfigName == "Вкл.")
            {
                blockLog.IsLogEnableOnDevice = true;
            }

            _blockLogColl.Add(blockLog);
            LogConfigSave(blockLog);
        }

        #endregion

        #region Кнопки

        /// <summary>
        /// Fills the combo and loads the rows for the current configuration once the controls
        /// exist.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OnServiceLogListChanged();
        }

        /// <summary>
        /// Saving here keeps edits made in the rows before the dialog closes with DialogResult
        /// true.
        /// </summary>
        private void PART_buttonOk_Click(object sender, RoutedEventArgs e)
        {
            LogConfigSave(_blockLog);
            DialogResult = true;
        }

        /// <summary>
        /// Only the three fixed names are translated through application resources, and user names
        /// pass through unchanged; the combo holds these display strings, so selections are matched
        /// against this localized form.
        /// </summary>
        private string LocalizeLogConfigName(string strLogConfig)
        {
            if (strLogConfig == "Выкл.")
            {
                return Application.Current.FindResource("comboOff").ToString();
            }
            else if (strLogConfig == "Вкл.")
            {
                return Application.Current.FindResource("comboOn").ToString();
            }
            else if (strLogConfig == "Без имени")
            {
                return Application.Current.FindResource("comboNoName").ToString();
            }

            return strLogConfig;
        }

        /// <summary>
        /// An empty old text, as while the combo is being filled, or picking the same item does
        /// nothing. Otherwise the current configuration is saved before the switch so its edits are
        /// kept, and the rows are reloaded from the newly selected one.
        /// </summary>
        private void PART_comboBoxLogConfig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string strOld = (sender as ComboBox).Text;
            string strNew = "";
            if ((sender as ComboBox).SelectedItem != null)
            {
                strNew = (sender as ComboBox).SelectedItem.ToString();

                if (strNew != strOld && strOld != "")
                {
                    foreach (DeviceBlockLog blockLog in _blockLogColl)
                    {
                        if (strNew == LocalizeLogConfigName(blockLog.ConfigName))
                        {
                            LogConfigSave(_blockLog);
                            _blockLog = blockLog;
                            UpdateUIState();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the current configuration's name is no longer in the collection, the first entry
        /// becomes current; it is then selected and the rows updated.
        /// </summary>
        private void OnServiceLogListChanged()
        {
            PART_comboBoxLogConfig.Items.Clear();

            bool config = false;
            foreach (DeviceBlockLog blockLog in _blockLogColl)
            {
                PART_comboBoxLogConfig.Items.Add(LocalizeLogConfigName(blockLog.ConfigName));
                if (blockLog.ConfigName == _blockLog.ConfigName)
                {
                    config = true;
                }
            }

            if (!config && _blockLogColl.Count > 0)
            {
                _blockLog = _blockLogColl[0];
            }

            PART_comboBoxLogConfig.SelectedItem = LocalizeLogConfigName(_blockLog.ConfigName);
            UpdateUIState();
        }

        /// <summary>
        /// Stays false while UpdateUIState reapplies the rows, so selection changes raised by the
        /// rows' combo boxes during that refresh skip LogDaysRecalculate; only later changes
        /// trigger it.
        /// </summary>
        private bool _comboBoxInListChangedByHuman = false;
        private void UpdateUIState()
        {
            _comboBoxInListChangedByHuman = false;

            // Built-in configurations cannot be deleted and give canApplyViewModel false to the
            // rows; only user and unnamed configurations allow both.
            bool canApplyViewModel = false;
            if (_blockLog.ConfigName == "Выкл.")
            {
                PART_buttonMinus.IsEnabled = false;
            }
            else if (_blockLog.ConfigName == "Вкл.")
            {
                PART_buttonMinus.IsEnabled = false;
            }
            else
            {
                PART_buttonMinus.IsEnabled = true;
                canApplyViewModel = true;
            }

            // Clearing and restoring the DataContext makes the list view rebind to the rows after
            // their values changed.
            PART_listViewLogBlocks.DataContext = null;
            foreach (ServiceLogsViewModel vm in _logsViewModelColl)
            {
                vm.ApplyViewModel(_blockLog, canApplyViewModel);
            }
            PART_listViewLogBlocks.DataContext = _logsViewModelColl;

            // A CountLogRes of ushort.MaxValue is shown as an empty box rather than 65535.
            PART_textBoxLogActivity.Text = _blockLog.CountLogRes == ushort.MaxValue ? "" : _blockLog.CountLogRes.ToString();

            _comboBoxInListChangedByHuman = true;
        }

        /// <summary>
        /// Adds a copy of the current configuration under a name the user enters and makes that
        /// copy current.
        /// </summary>
        private void PART_buttonPlus_Click(object sender, RoutedEventArgs e)
        {
            WindowPromt form = new WindowPromt(Application.Current.FindResource("templateEnterName").ToString(), false, false);
            form.Text = "";

            bool? ok = form.ShowDialog();
            if (ok == true)
            {
                // Invalid file-name characters are removed from anywhere in the name.
                string str = string.Concat(form.Text.Split(System.IO.Path.GetInvalidFileNameChars()));

                // A name made only of invalid characters, such as "??", becomes empty, and the
                // addition is cancelled.
                if (str.Length == 0)
                {
                    WindowMessageBox.ShowError(Application.Current.FindResource("nameNotAssignedAdditionCanceled").ToString());
                    return;
                }
                // Names over 150 characters are cut to their first 150 after a warning.
                if (str.Length > 150)
                {
                    WindowMessageBox.ShowWarning(Application.Current.FindResource("templateLenExceeds").ToString());
                    str = str.Substring(0, 150);
                }

                // Names are compared with an exact, case-sensitive match against the stored
                // ConfigName, not the localized text.
                foreach (var x in _blockLogColl)
                {
                    if (x.ConfigName == str)
                    {
                        WindowMessageBox.ShowError(Application.Current.FindResource("templateAlreadyExist").ToString());
                        return;
                    }
                }

                DeviceBlockLog newLog = new DeviceBlockLog();
                newLog.CopyConfig(_blockLog);
                newLog.ConfigName = str;
                newLog.LogDaysRecalculate();

                DeviceBlockLog oldLog = _blockLog;
                _blockLog = newLog;
                _blockLogColl.Add(_blockLog);
                LogConfigSave(_blockLog);
                // Once the unnamed configuration is saved under a real name, it and its file are
                // removed; any other previous configuration stays.
                if (oldLog.ConfigName == "Без имени")
                {
                    LogConfigDelete(oldLog);
                }

                OnServiceLogListChanged();
            }
        }

        /// <summary>
        /// The minus button is disabled for the built-ins, so they always remain; after a deletion
        /// the first entry, the built-in "Выкл." configuration, becomes current.
        /// </summary>
        private void PART_buttonMinus_Click(object sender, RoutedEventArgs e)
        {
            if (WindowMessageBox.ShowQuestion(Application.Current.FindResource("delConfig").ToString() + " '" + LocalizeLogConfigName(_blockLog.ConfigName) + "'?") == MessageBoxResult.Yes)
            {
                LogConfigDelete(_blockLog);
                if (_blockLogColl.Count > 0)
                {
                    _blockLog = _blockLogColl[0];
                }
                OnServiceLogListChanged();
            }
        }

        /// <summary>
        /// Handles selection changes in the rows' combo boxes; after an edit, LogDaysRecalculate
        /// runs on the current configuration and the activity box is refreshed.
        /// </summary>
        private void ListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_comboBoxInListChangedByHuman)
            {
                _blockLog.LogDaysRecalculate();
                PART_textBoxLogActivity.Text = _blockLog.CountLogRes == ushort.MaxValue ? "" : _blockLog.CountLogRes.ToString();
            }
        }

        #endregion
    }
}
