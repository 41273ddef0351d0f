/*
 * Runs one radio-sensor operation, chosen by OpCode, on a background ModuleThreadBase and reports
 * the outcome in labelResult. The operations are searching for a sensor by address, binding or
 * deleting a sensor, listing sensors found over the air, binding the selected ones, or deleting
 * one. Window_Loaded sets the captions and calls StartThread, whose thread body ExecuteThread
 * locks the model, connects, runs the retry loop for the OpCode and leaves its result in the
 * *Found properties, SensorLiviList or the add counters. OnThreadFinished then reads those results
 * to either close with AllComplete true or show a message. In the list flow, OK turns LiviSearch
 * into LiviBind and reruns the thread, the search button turns it back, and the row and checkbox
 * handlers reserve a free slot and number for each selected item before binding.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace SolteRex
{
    public partial class WindowSearchTalralia
    {
        #region Private Variables

        /// <summary>
        /// Non-null only while an operation runs. StartThread does nothing while it is set, and
        /// both StopThread and OnThreadFinished set it back to null so the next start can create a
        /// fresh thread.
        /// </summary>
        private ModuleThreadBase _thread = null;
        /// <summary>
        /// Model the window was opened for. Its Addr and Config feed every device call, while the
        /// lock and the connection come from DeviceSti when that is set.
        /// </summary>
        private MirevelDeviceModel _model;
        /// <summary>
        /// Connection kept between runs. ExecuteThread passes the previous value to
        /// GetDeviceConnect and stores what comes back, so a reopened run can reuse it.
        /// </summary>
        private MirevelDeviceConnect _device;
        /// <summary>
        /// Outcome exposed through AllComplete. It is set true on a found or deleted sensor, on a
        /// sensor already absent from the device, on a full Livi bind, or by the force-delete
        /// button.
        /// </summary>
        private bool _allComplete = false;
        /// <summary>
        /// Set by the delete loops when the device says the sensor is not in its configuration.
        /// Cancel and Escape then keep _allComplete as it is, and OnThreadFinished treats the
        /// deletion as complete.
        /// </summary>
        private bool _allCompleteAlreadyDeleted = false;
        /// <summary>
        /// Count of list items bound in the last LiviBind run. Together with _liviCountNotAdded it
        /// picks the message in OnThreadFinished.
        /// </summary>
        private int _liviCountAdded;
        /// <summary>
        /// Count of selected items whose bind failed in the last LiviBind run. Zero closes the
        /// window as complete.
        /// </summary>
        private int _liviCountNotAdded;
        /// <summary>
        /// Set by a double-click on a list row and consumed by the following mouse-up, which then
        /// acts as OK. It is also cleared whenever a new list search clears the list.
        /// </summary>
        private bool _isDblClick;

        #endregion

        #region Properties

        /// <summary>
        /// Result of TalraliaSearch. It is only set when the returned physical and logical
        /// addresses match the requested ones, and OnThreadFinished treats non-null as success.
        /// </summary>
        public DeviceBlockTalraliaSensor SensorTalraliaFound { get; set; }
        /// <summary>
        /// Result of SensorBind and SensorDelete. For delete, any non-null block returned by the
        /// device counts as removed.
        /// </summary>
        public DeviceBlockPyronixSensor SensorFound { get; set; }
        /// <summary>
        /// Result of LiviDelete. Non-null makes OnThreadFinished close the window as complete.
        /// </summary>
        public DeviceBlockLiviSensor SensorLiviFound { get; set; }
        /// <summary>
        /// List from LiviSensorGetList, replaced on each search. Null means no list was received,
        /// while an empty list means the device answered with no sensors. LiviBind and the
        /// selection handlers read and change its items.
        /// </summary>
        public ObservableCollection<LiviSearchInfo> SensorLiviList { get; set; }
        /// <summary>
        /// Extra slot indices reserved for key fobs. LookForEmptyIndex treats them as taken
        /// although no list item carries them.
        /// </summary>
        public List<int> LiviBusyListInvisible { get; set; }
        public bool AllComplete
        {
            get { return _allComplete; }
        }
        public bool AllCompleteAlreadyDeleted
        {
            get { return _allCompleteAlreadyDeleted; }
        }

        public RadioSensorOpCode OpCode { get; set; } // Код операции
        public int TalraliaAddrPhy { get; set; } // Физический адрес, который будет назначен датчику Риэлта
        public int TalraliaAddrLog { get; set; } // Логический адрес, который будет назначен датчику Риэлта
        public UInt16 TalraliaTimeLink { get; set; } // Таймслот, который будет назначен датчику Риэлта

        public int SensorCategory { get; set; } // Категория устройства (ShleifType)
        public int SensorIndex { get; set; } // Индекс шлейфа или линии
        public int SensorNumberFlex { get; set; } // Номер МА, если у линии не задан 
        public UInt16 SensorOpKey { get; set; } // Ключ id
        /// <summary>
        /// When false, SensorBind accepts the returned sensor only if PyroCategory + 1 equals
        /// SensorCategory; for example SensorCategory 3 accepts PyroCategory 2. When true, any
        /// returned sensor is accepted.
        /// </summary>
        public bool IsSkipPyroCategoryCompare { get; set; }

        /// <summary>
        /// Level images exposed as properties so the XAML can bind to them, since DataContext is
        /// this window.
        /// </summary>
        public ImageSource Lvl020Png { get { return GuiImages.Lvl020.Source; } }
        public ImageSource Lvl040Png { get { return GuiImages.Lvl040.Source; } }
        public ImageSource Lvl060Png { get { return GuiImages.Lvl060.Source; } }
        public ImageSource Lvl080Png { get { return GuiImages.Lvl080.Source; } }
        public ImageSource Lvl100Png { get { return GuiImages.Lvl100.Source; } }

        #endregion

        #region Init

        /// <summary>
        /// Properties assigned after construction and before the window loads take effect, because
        /// Window_Loaded reads OpCode and starts the operation at once.
        /// </summary>
        public WindowSearchTalralia(MirevelDeviceModel model)
        {
            SensorTalraliaFound = null;
            SensorFound = null;
            SensorLiviFound = null;
            SensorLiviList = null;
            TalraliaAddrPhy = 0;
            TalraliaAddrLog = 0;
            TalraliaTimeLink = 0;
            SensorCategory = 0;
            SensorIndex = 0;
            // -1 means no flex number is set. OnSensorSelChanged then derives the shown number
            // from the slot index instead of searching free flex numbers.
            SensorNumberFlex = -1;
            SensorOpKey = 0;
            _model = model;
            _device = null;
            OpCode = RadioSensorOpCode.TalraliaSearch;
            IsSkipPyroCategoryCompare = false;

            // Created once per window so key-fob reservations survive repeated searches and binds
            // within this window.
            LiviBusyListInvisible = new List<int>();
            _liviCountAdded = 0;
            _liviCountNotAdded = 0;
            _isDblClick = false;

            InitializeComponent();

            // Owned by the current program window and kept off the taskbar, so it behaves as a
            // dialog of that window.
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            // Bindings in the XAML resolve against this window's properties, such as the level
            // images.
            DataContext = this;
        }

        /// <summary>
        /// Delete modes get removal captions and the force-delete button. OK stays disabled until a
        /// list item is selected, and the operation starts without any click.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PART_expander.Visibility = Visibility.Collapsed;
            PART_okCancelControl.PART_buttonOk.IsEnabled = false;

            // The force-delete button closes with AllComplete true without any reply from the
            // device.
            if (OpCode == RadioSensorOpCode.SensorDelete || OpCode == RadioSensorOpCode.LiviDelete)
            {
                Title = Application.Current.FindResource("removingSensor").ToString();
                buttonSearch.Content = Application.Current.FindResource("removal").ToString();
                PART_buttonForceDelete.Visibility = Visibility.Visible;
            }
            else
            {
                PART_buttonForceDelete.Visibility = Visibility.Collapsed;

                if(OpCode == RadioSensorOpCode.LiviSearch)
                {
                    this.Title = Application.Current.FindResource("searchSensors")?.ToString();
                }
            }

            StartThread();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopThread();
        }

        #endregion

        #region Thread

        /// <summary>
        /// Creates and starts the worker only when none is running, wiring Finished and Callback
        /// first so no event from the new thread is missed. It then locks the controls that could
        /// start a second run; they are re-enabled by OnThreadFinished or StopThread.
        /// </summary>
        private void StartThread()
        {

            if (_thread == null)
            {
                _thread = new ModuleThreadBase("SearchTalralia", ExecuteThread);
                _thread.Finished += OnThreadFinished;
                _thread.Callback += OnThreadCallback;
                _thread.StartThread();

                progressBarSearch.IsIndeterminate = true;
                buttonSearch.IsEnabled = false;
                PART_okCancelControl.PART_buttonOk.IsEnabled = false;
                PART_listView.IsEnabled = false;


                // A new list search hides the previous results. In LiviBind the list stays shown
                // but disabled while items are being added.
                if (OpCode == RadioSensorOpCode.LiviSearch)
                {
                    PART_listView.ItemsSource = null;
                    PART_expander.IsExpanded = false;
                    PART_expander.Visibility = Visibility.Collapsed;
                }

                // Delete modes show a deletion-in-progress caption with an empty result line.
                // Search modes show a hint telling the user to reset the sensor or sensors so the
                // device can catch them.
                if (OpCode == RadioSensorOpCode.SensorDelete || OpCode == RadioSensorOpCode.LiviDelete)
                {
                    buttonSearch.Content = Application.Current.FindResource("deleteInProgress")?.ToString();
                    labelResult.Content = "";
                    return;
                }
                else
                {
                    buttonSearch.Content = Application.Current.FindResource("searchInProgress")?.ToString();

                    if (OpCode == RadioSensorOpCode.LiviSearch)
                    {
                        labelResult.Content = Application.Current.FindResource("toSuccessfullySearchSensorsResetThemMakeSureTheyFlashingBlue")?.ToString();
                    }
                    else
                    {
                        labelResult.Content = Application.Current.FindResource("toSuccessfullyCompleteSensorSearchResetIt")?.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Detaches Finished before stopping, so OnThreadFinished does not run for this operation
        /// and the cancel message set here remains. Then it restores the controls the same way
        /// OnThreadFinished does.
        /// </summary>
        private void StopThread()
        {
            if (_thread != null)
            {
                _thread.Finished -= OnThreadFinished;
                _thread.StopThread();
                _thread = null;
                progressBarSearch.IsIndeterminate = false;
                buttonSearch.IsEnabled = true;
                ActivateOkButtonIfAtLeastOneSensorSelected();
                PART_listView.IsEnabled = true;

                if (OpCode == RadioSensorOpCode.SensorDelete || OpCode == RadioSensorOpCode.LiviDelete)
                {
                    buttonSearch.Content = Application.Current.FindResource("removal").ToString();
                    labelResult.Content = Application.Current.FindResource("deletionCanceledSensorNotDeleted").ToString();
                    return;
                }
                else
                {
                    buttonSearch.Content = Application.Current.FindResource("search")?.ToString();
                    labelResult.Content = Application.Current.FindResource("searchCanceledSensorNotFound").ToString();
                }
            }
        }

        /// <summary>
        /// The worker reports errors as strings through Callback and each one is shown as an error
        /// box; other payload types are ignored.
        /// </summary>
        private void OnThreadCallback(object sender, object data)
        {
            string smessage = data as string;
            if (smessage !=null )
            {
                WindowMessageBox.ShowError(smessage);
            }
        }

        /// <summary>
        /// Turns the worker's results into UI state. Delete modes close on a returned block,
        /// otherwise they show why not. Single searches close on a found sensor, LiviSearch shows
        /// the list, and LiviBind closes only if no selected item failed. For example, 2 added and
        /// 1 not added shows the one-of-sensors message and keeps the window open.
        /// </summary>
        private void OnThreadFinished(object sender, object data)
        {
            _thread = null;
            progressBarSearch.IsIndeterminate = false;
            buttonSearch.IsEnabled = true;
            ActivateOkButtonIfAtLeastOneSensorSelected();
            PART_listView.IsEnabled = true;

            if (OpCode == RadioSensorOpCode.SensorDelete || OpCode == RadioSensorOpCode.LiviDelete)
            {
                buttonSearch.Content = Application.Current.FindResource("removal").ToString();
                // An absent sensor counts as completed but the window stays open to show the
                // message; Cancel or Escape then keeps AllComplete true.
                if (_allCompleteAlreadyDeleted)
                {
                    _allComplete = true;
                    labelResult.Content = Application.Current.FindResource("removalCompletedSensorAlreadyRemoved").ToString();
                }
                else
                {
                    if (SensorTalraliaFound == null && SensorFound == null && SensorLiviFound == null)
                    {
                        labelResult.Content = Application.Current.FindResource("removalCompletedSensorNotRemoved").ToString();
                    }
                    else
                    {
                        _allComplete = true;
                        Close();
                    }
                }
            }
            else
            {
                buttonSearch.Content = Application.Current.FindResource("search")?.ToString();
                // For LiviSearch a non-null but empty list skips this message. The label then
                // keeps the not-found text written by ExecuteThread and the list is not shown.
                if (SensorTalraliaFound == null && SensorFound == null && SensorLiviList == null)
                {
                    labelResult.Content = Application.Current.FindResource("searchCompletedSensorNotFound").ToString();
                }
                else
                {
                    if (OpCode == RadioSensorOpCode.LiviSearch)
                    {
                        if (SensorLiviList != null && SensorLiviList.Count > 0)
                        {
                            PART_listView.ItemsSource = SensorLiviList;
                            PART_expander.Visibility = Visibility.Visible;
                            PART_expander.IsExpanded = true;
                        }
                    }
                    else if (OpCode == RadioSensorOpCode.LiviBind)
                    {
                        // If nothing was attempted, both counts are zero and the window also
                        // closes as complete.
                        if (_liviCountNotAdded == 0)
                        {
                            _allComplete = true;
                            Close();
                        }
                        else
                        {
                            // The four messages differ by whether any item was added and whether
                            // more than one failed. For example, 0 added and 1 failed gives the
                            // single-sensor text.
                            if (_liviCountAdded == 0)
                            {
                                if (_liviCountNotAdded > 1)
                                {
                                    labelResult.Content = Application.Current.FindResource("sensorsNotAddedMakeSureSensorsAreFlashingBlueAndClickOKAgain")?.ToString();
                                }
                                else
                                {
                                    labelResult.Content = Application.Current.FindResource("sensorIsNotAddedMakeSureSensorIsBlinkingBlueAndPressOKAgain")?.ToString();
                                }
                            }
                            else
                            {
                                if (_liviCountNotAdded > 1)
                                {
                                    labelResult.Content = Application.Current.FindResource("severalSensorsAreNotAddedMakeSureTheyAreBlinkingBlueAndPressOKAgain")?.ToString();
                                }
                                else
                                {
                                    labelResult.Content = Application.Current.FindResource("oneOfSensorsIsNotAddedMakeSureItIsBlinkingBlueAndPressOKAgain")?.ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        _allComplete = true;
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Body of the worker thread. Each result is written either directly to a property or,
        /// where it touches the UI or list items, through Dispatcher.Invoke. Invoke is synchronous,
        /// so every such update is done before this method returns and Finished follows.
        /// </summary>
        private void ExecuteThread()
        {
            // Results from any previous run are cleared first, so OnThreadFinished judges only
            // this run.
            _allComplete = false;
            _allCompleteAlreadyDeleted = false;
            DeviceBlockTalraliaSensor sensorTalralia = null;
            DeviceBlockPyronixSensor sensor = null;
            DeviceBlockLiviSensor sensorLivi = null;
            SensorTalraliaFound = null;
            SensorFound = null;
            SensorLiviFound = null;

            // Locking and the connection use DeviceSti when present, but the addresses sent to the
            // device still come from _model.
            MirevelDeviceModel model = (_model.DeviceSti != null) ? _model.DeviceSti : _model;
            if (model == null) { _thread.RaiseCallbackAsync("Нет модели устройства для поиска датчика"); return; }
            // When the lock cannot be taken the method returns without ModelUnlock, since it holds
            // nothing to release.
            if (!model.ModelLockTry())
            {
                _thread.RaiseCallbackAsync("Идет обмен данными, канал связи с устройством занят");
                return;
            }

            // True when a connection object exists and work may proceed.
            bool hasDevice = true;
            _device = model.GetDeviceConnect(_device);
            if (_device == null)
            {
                _thread.RaiseCallbackAsync(model.GetDeviceConnectNullReason());
                hasDevice = false;
            }

            if (hasDevice)
            {
                // The thread's interrupt event is passed so stopping the thread can break off a
                // pending connect.
                if (!_device.IsConnected) { _device.Connect(model.Typ, model.Serial, _thread.EventInterruptThread); }
                if (_device.IsConnected)
                {
                    // Only the first call of each retry loop passes true, and later calls pass
                    // false. LiviBind sets it back to true for every item.
                    bool firstTry = true;
                    // Each loop below repeats its device call every 300 ms while LastError
                    // contains "Команда выполняется". A message with "Операция отменена" ends the
                    // loop silently, any other error is sent through the callback and ends it, and
                    // a stop event during the wait also ends it.
                    if (OpCode == RadioSensorOpCode.TalraliaSearch)
                    {
                        int shadowRetryCounter = 0;
                        sensorTalralia = null;
                        while (_thread.IsRun)
                        {
                            sensorTalralia = _device.SearchTalraliaSensor(_model.Addr, (byte)TalraliaAddrPhy, (byte)TalraliaAddrLog, TalraliaTimeLink, firstTry);
                            firstTry = false;
                            if (sensorTalralia != null) { break; }

                            if (!_device.LastError.Message.Contains("Команда выполняется"))
                            {
                                if (_device.LastError.Message.Contains("Операция отменена"))
                                {
                                    break;
                                }
                                else
                                {
                                    _thread.RaiseCallbackAsync(_device.LastError.Message);
                                    break;
                                }
                            }
                            if (_thread.WaitEvent(300) == ThreadWaitResult.StopEvent) { break; }
                            shadowRetryCounter++;
                        }
                        // A reply with other addresses is reported as a bad response format and
                        // leaves SensorTalraliaFound null, so OnThreadFinished shows not-found.
                        if (sensorTalralia != null && sensorTalralia.AdrPhy == (byte)TalraliaAddrPhy && sensorTalralia.AdrLog == (byte)TalraliaAddrLog)
                        {
                            SensorTalraliaFound = sensorTalralia;

                            // Runs on the UI thread and finishes before the worker goes on. The
                            // found block's loop type is therefore set before the caller reads
                            // SensorTalraliaFound.
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // IsTalralia2 chooses the type table. RadioSensorsTypes is looked
                                // up by Clver and Info and maps many types, while
                                // TalraliaSensorsTypes also uses Desc and only changes the type
                                // for pir.
                                if (((DeviceBlockDvnBase)_model.Config.BlockDvn).IsTalralia2)
                                {
                                    RadioSensor sensor_info = RadioSensorsTypes.GetRadioSensorsByType(sensorTalralia.Clver, sensorTalralia.Info, (DeviceBlockDvnBase)_model.Config.BlockDvn);
                                    // pir gets the Pir loop type. The other listed types get Fire,
                                    // with the Kts, water or gas marks for smoke_kts, flood and
                                    // Gas. Types not listed keep the loop type the block already
                                    // has.
                                    if (sensor_info.Typ == RadioSensorTyp.pir)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Pir;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.smoke_kts)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                        sensorTalralia.Shl.IsMark_Kts = true;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.outer)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.smoke_iks)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.tamper)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.avar)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.flood)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                        sensorTalralia.Shl.IsMark_Water = true;
                                    }
                                    else if (sensor_info.Typ == RadioSensorTyp.Gas)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Fire;
                                        sensorTalralia.Shl.IsMark_Gas = true;
                                    }

                                    // Called after the type and marks are set. The detailed
                                    // override is assigned afterwards, and only for the outer,
                                    // smoke_iks, tamper and avar types.
                                    sensorTalralia.Shl.DecideShlTypDetailed();

                                    if (sensor_info.Typ == RadioSensorTyp.outer)
                                    {
                                        sensorTalralia.Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire_RadiusMii_2ShpsPih;
                                    }

                                    if (sensor_info.Typ == RadioSensorTyp.smoke_iks)
                                    {
                                        sensorTalralia.Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire_IkiTamper_1ShpsPih;
                                    }

                                    if (sensor_info.Typ == RadioSensorTyp.tamper)
                                    {
                                        sensorTalralia.Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire_RadiusMii_2ShpsPih_Gas;
                                    }

                                    if (sensor_info.Typ == RadioSensorTyp.avar)
                                    {
                                        sensorTalralia.Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire_RadiusMii_2ShpsPih_Water;
                                    }

                                    // The label shows the found text followed by the title from
                                    // the type table.
                                    labelResult.Content = Application.Current.FindResource("sensorFound")?.ToString() + ": " + sensor_info.Title;
                                }
                                else
                                {
                                    TalraliaSensor talralia_info = TalraliaSensorsTypes.GetTalraliaSensorsByType(sensorTalralia.Clver, sensorTalralia.Info, sensorTalralia.Desc);

                                    if (talralia_info.Typ == RadioSensorTyp.pir)
                                    {
                                        sensorTalralia.Shl.Typ = MirevelShlTyp.Pir;
                                    }

                                    labelResult.Content = Application.Current.FindResource("sensorFound")?.ToString() + ": " + talralia_info.Title;
                                }
                            }));
                        }
                        else if (sensorTalralia != null)
                        {
                            _thread.RaiseCallbackAsync("Неправильный формат ответа поиска датчика");
                        }
                    }
                    else if (OpCode == RadioSensorOpCode.SensorBind)
                    {
                        int shadowRetryCounter = 0;
                        sensor = null;
                        while (_thread.IsRun)
                        {
                            sensor = _device.OperateSensor(_model.Addr, (byte)SensorCategory, (byte)SensorIndex,
                                SensorOpKey, firstTry);
                            firstTry = false;
                            if (sensor != null) { break; }

                            if (!_device.LastError.Message.Contains("Команда выполняется"))
                            {
                                if (_device.LastError.Message.Contains("Операция отменена"))
                                {
                                    break;
                                }
                                else
                                {
                                    _thread.RaiseCallbackAsync(_device.LastError.Message);
                                    break;
                                }
                            }
                            if (_thread.WaitEvent(300) == ThreadWaitResult.StopEvent) { break; }
                            shadowRetryCounter++;
                        }
                        // For example, with the check on and SensorCategory 5, a reply with
                        // PyroCategory 4 is accepted and one with PyroCategory 5 is reported as a
                        // bad format.
                        if (sensor != null &&
                            ((!IsSkipPyroCategoryCompare && (sensor.PyroCategory + 1) == (byte)SensorCategory) || IsSkipPyroCategoryCompare))
                        {
                            SensorFound = sensor;

                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Looked up with Clver 0 and PyroType. The mapping matches the
                                // Talralia2 one except that tamper and avar have no cases here and
                                // only outer and smoke_iks get a detailed override.
                                RadioSensor sensor_info = RadioSensorsTypes.GetRadioSensorsByType(0,
                                    sensor.PyroType, (DeviceBlockDvnBase)_model.Config.BlockDvn);

                                if (sensor_info.Typ == RadioSensorTyp.pir)
                                {
                                    sensor.Shl.Typ = MirevelShlTyp.Pir;
                                }
                                else if (sensor_info.Typ == RadioSensorTyp.smoke_kts)
                                {
                                    sensor.Shl.Typ = MirevelShlTyp.Fire;
                                    sensor.Shl.IsMark_Kts = true;
                                }
                                else if (sensor_info.Typ == RadioSensorTyp.outer)
                                {
                                    sensor.Shl.Typ = MirevelShlTyp.Fire;
                                }
                                else if (sensor_info.Typ == RadioSensorTyp.smoke_iks)
                                {
                                    sensor.Shl.Typ = MirevelShlTyp.Fire;
                                }
                                else if (sensor_info.Typ == RadioSensorTyp.flood)
                                {
                                    sensor.Shl.Typ = MirevelShlTyp.Fire;
                                    sensor.Shl.IsMark_Water = true;
                                }
                                else if (sensor_info.Typ == RadioSensorTyp.Gas)
                                {
                                    sensor.Shl.Typ = MirevelShlTyp.Fire;
                                    sensor.Shl.IsMark_Gas = true;
                                }
                                sensor.Shl.DecideShlTypDetailed();

                                if (sensor_info.Typ == RadioSensorTyp.outer)
                                {
                                    sensor.Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire_RadiusMii_2ShpsPih;
                                }

                                if (sensor_info.Typ == RadioSensorTyp.smoke_iks)
                                {
                                    sensor.Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire_IkiTamper_1ShpsPih;
                                }

                                labelResult.Content = Application.Current.FindResource("sensorFound")?.ToString() + ": " + sensor_info.Title;
                            }));
                        }
                        else if (sensor != null)
                        {
                            _thread.RaiseCallbackAsync("Неправильный формат ответа поиска датчика");
                        }
                    }
                    else if (OpCode == RadioSensorOpCode.SensorDelete)
                    {
                        int shadowRetryCounter = 0;
                        while (_thread.IsRun)
                        {
                            sensor = _device.OperateSensor(_model.Addr, (byte)SensorCategory, (byte)SensorIndex,
                                SensorOpKey, firstTry);
                            firstTry = false;
                            if (sensor != null) { break; }

                            if (!_device.LastError.Message.Contains("Команда выполняется"))
                            {
                                if (!_device.LastError.Message.Contains("Операция отменена"))
                                {
                                    _thread.RaiseCallbackAsync(_device.LastError.Message);
                                }
                                if (_device.LastError.Message.Contains("Устройство отсутствует в конфигурации"))
                                {
                                    _allCompleteAlreadyDeleted = true;
                                }
                                break;
                            }
                            if (_thread.WaitEvent(300) == ThreadWaitResult.StopEvent) { break; }
                            shadowRetryCounter++;
                        }
                        SensorFound = sensor;
                    }
                    else if (OpCode == RadioSensorOpCode.LiviSearch)
                    {
                        int shadowRetryCounter = 0;
                        while (_thread.IsRun)
                        {
                            if (SensorLiviList != null)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    _isDblClick = false;
                                    SensorLiviList.Clear();
                                }));
                            }

                            SensorLiviList = _device.LiviSensorGetList(_model.Addr, firstTry);
                            firstTry = false;
                            if (SensorLiviList != null) { break; }

                            if (!_device.LastError.Message.Contains("Команда выполняется"))
                            {
                                if (_device.LastError.Message.Contains("Операция отменена"))
                                {
                                    break;
                                }
                                else
                                {
                                    _thread.RaiseCallbackAsync(_device.LastError.Message);
                                    break;
                                }
                            }
                            if (_thread.WaitEvent(300) == ThreadWaitResult.StopEvent) { break; }
                            shadowRetryCounter++;
                        }
                        // The label follows the count: 0 shows not found, 1 shows sensor found,
                        // and more shows sensors found. Every item receives the device's BlockDvn.
                        if (SensorLiviList != null)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                string search_res = Application.Current.FindResource("sensorFound")?.ToString();

                                if (SensorLiviList.Count == 0)
                                {
                                    search_res = Application.Current.FindResource("sensorNotFound")?.ToString();
                                }
                                else if (SensorLiviList.Count > 1)
                                {
                                    search_res = Application.Current.FindResource("sensorsFound")?.ToString();
                                }

                                labelResult.Content = search_res;

                                foreach (LiviSearchInfo item in SensorLiviList)
                                {
                                    item.BlDvn = _model.Config.BlockDvn;
                                }
                            }));
                        }
                    }
                    else if (OpCode == RadioSensorOpCode.LiviBind)
                    {
                        int count_bind = 0;

                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            count_bind = SensorLiviList.Count;
                        }));

                        _liviCountAdded = 0;
                        _liviCountNotAdded = 0;

                        for (int index_bind = 0; index_bind < count_bind; index_bind++)
                        {
                            // -1 means this item is skipped, because the UI-thread check did not
                            // fill it in.
                            int sen_index = -1;
                            uint sen_srl = 0;

                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                LiviSearchInfo item = SensorLiviList[index_bind];
                                if (item.LNumCh == 0 && item.SelectedToAdd && item.EnabledToAdd)
                                {
                                    labelResult.Content = Application.Current.FindResource("adding").ToString() + " " + item.TypeStrAfterAdd + "...";

                                    sen_index = item.IndexAfterAdd;
                                    sen_srl = item.LSrl;
                                }
                            }));

                            if (sen_index != -1)
                            {
                                firstTry = true;
                                int shadowRetryCounter = 0;
                                while (_thread.IsRun)
                                {
                                    // Binds into the slot reserved at selection time, passing
                                    // category 1, key 0 and the item's serial number.
                                    sensorLivi = _device.OperateLiviSensor(_model.Addr, 1, (byte)sen_index, 0, firstTry, sen_srl);
                                    firstTry = false;
                                    if (sensorLivi != null) { break; }

                                    if (!_device.LastError.Message.Contains("Команда выполняется"))
                                    {
                                        // A non-responding interface also ends this item's loop
                                        // without an error box. The item is counted as not added,
                                        // and the next item is still attempted.
                                        if (_device.LastError.Message.Contains("Операция отменена") ||
                                            _device.LastError.Message.Contains("Интерфейсное устройство не отвечает"))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            _thread.RaiseCallbackAsync(_device.LastError.Message);
                                            break;
                                        }
                                    }
                                    if (_thread.WaitEvent(300) == ThreadWaitResult.StopEvent) { break; }
                                    shadowRetryCounter++;
                                }

                                // On success the returned buffer is copied into the item's sensor
                                // and the item is disabled, so a later OK skips it and only failed
                                // items are retried. On failure only the not-added count grows.
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    LiviSearchInfo item = SensorLiviList[index_bind];
                                    if (sensorLivi != null)
                                    {
                                        labelResult.Content = "Датчик " + item.TypeStrAfterAdd + " добавлен";

                                        item.DblSensor.Buffer = sensorLivi.Buffer;
                                        item.EnabledToAdd = false;
                                        _liviCountAdded++;
                                    }
                                    else
                                    {
                                        labelResult.Content = "Датчик " + item.TypeStrAfterAdd + " не добавлен";
                                        _liviCountNotAdded++;
                                    }
                                }));
                            }
                        }
                    }
                    else if (OpCode == RadioSensorOpCode.LiviDelete)
                    {
                        int shadowRetryCounter = 0;
                        while (_thread.IsRun)
                        {
                            sensorLivi = _device.OperateLiviSensor(_model.Addr, (byte)SensorCategory, (byte)SensorIndex, SensorOpKey, firstTry, 0);
                            firstTry = false;
                            if (sensorLivi != null) { break; }

                            if (!_device.LastError.Message.Contains("Команда выполняется"))
                            {
                                if (!_device.LastError.Message.Contains("Операция отменена"))
                                {
                                    _thread.RaiseCallbackAsync(_device.LastError.Message);
                                }
                                if (_device.LastError.Message.Contains("Устройство отсутствует в конфигурации"))
                                {
                                    _allCompleteAlreadyDeleted = true;
                                }
                                break;
                            }
                            if (_thread.WaitEvent(300) == ThreadWaitResult.StopEvent) { break; }
                            shadowRetryCounter++;
                        }
                        SensorLiviFound = sensorLivi;
                    }

                }
                else
                {
                    // Connecting failed: the reason is reported unless the operation was
                    // cancelled.
                    if (!_device.LastError.Message.Contains("Операция отменена"))
                    {
                        _thread.RaiseCallbackAsync(_device.LastError.Message);
                    }
                }
            }
            // Cleanup runs after every branch that got past the model lock. TCP connections stay
            // open for reuse, other connection types are disconnected, and the connection lock is
            // released only when IsLocked says it is held.
            if (_device != null)
            {
                if (_device.ConnectTyp != DeviceConnectTyp.Tcp)
                {
                    if (_device.IsConnected) { _device.Disconnect(); }
                }
                if (_device.IsLocked)
                {
                    _device.IsLocked = false;
                    System.Threading.Monitor.Exit(_device.Lock);
                }
            }
            // Pairs with the successful ModelLockTry above.
            model.ModelUnlock();
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// After a bind, the search button switches back to listing, so a rerun fetches a fresh
        /// list instead of binding again.
        /// </summary>
        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            if (OpCode == RadioSensorOpCode.LiviBind) { OpCode = RadioSensorOpCode.LiviSearch; }
            StartThread();
        }

        /// <summary>
        /// Closes as complete without touching the device.
        /// </summary>
        private void PART_buttonForceDelete_Click(object sender, RoutedEventArgs e)
        {
            _allComplete = true;
            Close();
        }

        /// <summary>
        /// OK after a list search switches to LiviBind, so the thread adds the selected items. In
        /// other modes the current operation is run again.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (OpCode == RadioSensorOpCode.LiviSearch) { OpCode = RadioSensorOpCode.LiviBind; }
            StartThread();
        }

        /// <summary>
        /// A sensor found already absent stays complete even on cancel; otherwise cancelling clears
        /// the result.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            if (!_allCompleteAlreadyDeleted)
            {
                _allComplete = false;
            }
            Close();
        }

        /// <summary>
        /// Escape behaves like Cancel.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (!_allCompleteAlreadyDeleted)
                {
                    _allComplete = false;
                }
                Close();
            }
        }

        //Возвращает индекс в датчиках без сдвига
        private int LookForEmptyIndex(int searchIdx, bool isReverse)
        {
            // Checks at most count slots, starting at searchIdx and wrapping at the ends. A slot
            // is free when its LTyp is 0, no list item has it as IndexAfterAdd and it is not
            // reserved in LiviBusyListInvisible. For example, with 8 slots and a forward search
            // from 6 it tries 6, 7, 0, 1 and so on; -1 means none is free.
            int retIdx = -1;
            int count = _model.GetRadioSensorsAbsoluteCount();
            for (int i = 0; i < count; i++)
            {
                // SensorLiviList must be non-null here; it is only called from the selection
                // handlers, which run after a list was shown.
                if (_model.GetRadioSensorAbsolute(searchIdx).LTyp == 0)
                {
                    bool isBusyByLiviList = false;
                    foreach (LiviSearchInfo item in SensorLiviList)
                    {
                        if (item.IndexAfterAdd == searchIdx)
                        {
                            isBusyByLiviList = true;
                            break;
                        }
                    }
                    if (!isBusyByLiviList)
                    {
                        foreach (int item in LiviBusyListInvisible)
                        {
                            if (item == searchIdx)
                            {
                                isBusyByLiviList = true;
                                break;
                            }
                        }
                        if (!isBusyByLiviList)
                        {
                            retIdx = searchIdx;
                        }
                    }
                }

                if (retIdx != -1)
                {
                    break;
                }

                // A reverse search steps down and wraps from 0 to the last slot, as used for key
                // fobs from the top end.
                if (isReverse)
                {
                    searchIdx--;
                    if (searchIdx < 0)
                    {
                        searchIdx = count - 1;
                    }
                }
                else
                {
                    searchIdx++;
                    if (searchIdx >= count)
                    {
                        searchIdx = 0;
                    }
                }
            }
            return retIdx;
        }

        //Возвращает номер
        private int LookForEmptyFlexNumber(int sensorNumberFlex)
        {
            // Checks at most 255 numbers from the given one, wrapping from 254 to 0. For example,
            // a start of 253 tries 253, 254, 0 and so on. A number is free when the device marks
            // it unused and no list item already holds it as NumberFlexAfterAdd; -1 means none is
            // free.
            int retNum = -1;
            bool[] shlsUsed;
            int iobusNum = 0;

            // shlsUsed[n] true means number n is used; the scan looks for a false entry.
            shlsUsed = _model.GetShlsUsed(iobusNum);
            for (int i = 0; i < 255; i++)
            {
                if (!shlsUsed[sensorNumberFlex])
                {
                    bool isBusyByLiviList = false;
                    foreach (LiviSearchInfo item in SensorLiviList)
                    {
                        if (item.NumberFlexAfterAdd == sensorNumberFlex)
                        {
                            isBusyByLiviList = true;
                            break;
                        }
                    }
                    if (!isBusyByLiviList)
                    {
                        retNum = sensorNumberFlex;
                    }
                }

                if (retNum != -1)
                {
                    break;
                }

                sensorNumberFlex++;
                if (sensorNumberFlex >= 255)
                {
                    sensorNumberFlex = 0;
                }
            }
            return retNum;
        }

        #endregion

        #region Выбор датчиков для добавления

        /// <summary>
        /// The checkbox Tag carries the item's position in SensorLiviList. Int32.Parse throws if it
        /// is not an integer.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = (CheckBox)sender;
            int indexInFound = Int32.Parse(cb.Tag.ToString());
            OnSensorSelChanged(indexInFound, cb.IsChecked == true);
        }

        /// <summary>
        /// Assigns or releases the slot, number and extra reservations for one list item. Positions
        /// outside the list are ignored.
        /// </summary>
        private void OnSensorSelChanged(int indexInFound, bool isSelected)
        {
            if (indexInFound >= 0 && indexInFound < SensorLiviList.Count)
            {
                LiviSearchInfo item = SensorLiviList[indexInFound];

                if (isSelected)
                {
                    // Base for the shown number when no flex number is set. For example, 8 loops,
                    // ShleifsIndex 2 and free slot 3 show "14".
                    int shlsCount = MirevelDeviceModelConst.GetShlsCount(_model.Typ);
                    int searchIdx = shlsCount + 1 + _model.ShleifsIndex;

                    // The slot search starts at SensorIndex and runs forward.
                    int foundEmptyIdx = LookForEmptyIndex(SensorIndex, false);
                    if (foundEmptyIdx == -1)
                    {
                        item.SelectedToAdd = false;
                        WindowMessageBox.ShowError(Application.Current.FindResource("errAddSens")?.ToString());
                        return;
                    }
                    item.IndexAfterAdd = foundEmptyIdx;

                    if (SensorNumberFlex != -1) //Номер МА задан
                    {
                        // The shown number is the free flex number plus one; for example, flex 4
                        // shows "5".
                        item.NumberFlexAfterAdd = LookForEmptyFlexNumber(SensorNumberFlex);
                        if (item.NumberFlexAfterAdd == -1)
                        {
                            item.SelectedToAdd = false;
                            WindowMessageBox.ShowError("Ошибка при добавлении датчика, нет свободных номеров датчиков в разделе");
                            return;
                        }
                        item.NumberAfterAdd = (item.NumberFlexAfterAdd + 1).ToString();
                    }
                    else
                    {
                        item.NumberAfterAdd = (searchIdx + foundEmptyIdx).ToString();
                    }

                    // A key fob also reserves a slot found by searching backwards from the last
                    // one, kept in LiviBusyListInvisible. If none is free, the whole selection of
                    // the item is undone.
                    if (item.DblSensor.LiviIsKeyFob)
                    {
                        int from = _model.GetRadioSensorsAbsoluteCount();
                        int idxToUse = LookForEmptyIndex(from - 1, true);
                        if (idxToUse == -1)
                        {
                            item.SelectedToAdd = false;
                            item.NumberFlexAfterAdd = -1;
                            item.IndexAfterAdd = -1;
                            item.NumberAfterAdd = "";
                            WindowMessageBox.ShowError(Application.Current.FindResource("errAddSens")?.ToString() + " " + Application.Current.FindResource("errAddSensNoPlace")?.ToString());
                            return;
                        }

                        LiviBusyListInvisible.Add(idxToUse);
                    }

                    // Selecting a multichannel base item enables its other channels with the same
                    // serial. Deselecting it resets and disables them.
                    if (item.DblSensor.LiviIsMultichannel && item.LNumCh == 0)
                    {
                        foreach (LiviSearchInfo sch in SensorLiviList)
                        {
                            if (sch.LSrl == item.LSrl && sch.LNumCh != 0)
                            {
                                sch.EnabledToAdd = true;
                            }
                        }
                    }
                }
                else
                {
                    item.NumberFlexAfterAdd = -1;
                    item.IndexAfterAdd = -1;
                    item.NumberAfterAdd = "";

                    // Deselecting a key fob releases the smallest index in LiviBusyListInvisible,
                    // if there is one.
                    if (item.DblSensor.LiviIsKeyFob)
                    {
                        int min = -1;
                        foreach (int busyIdx in LiviBusyListInvisible)
                        {
                            if (min == -1 || busyIdx < min)
                            {
                                min = busyIdx;
                            }
                        }
                        if (min != -1)
                        {
                            LiviBusyListInvisible.Remove(min);
                        }
                    }

                    if (item.DblSensor.LiviIsMultichannel && item.LNumCh == 0)
                    {
                        foreach (LiviSearchInfo sch in SensorLiviList)
                        {
                            if (sch.LSrl == item.LSrl && sch.LNumCh != 0)
                            {
                                sch.NumberFlexAfterAdd = -1;
                                sch.IndexAfterAdd = -1;
                                sch.NumberAfterAdd = "";
                                sch.SelectedToAdd = false;
                                sch.EnabledToAdd = false;
                            }
                        }
                    }
                }

                ActivateOkButtonIfAtLeastOneSensorSelected();
            }
        }

        /// <summary>
        /// OK is enabled when at least one base-channel item is selected and still enabled. A null
        /// list leaves OK disabled.
        /// </summary>
        private void ActivateOkButtonIfAtLeastOneSensorSelected()
        {
            bool isSensorSelected = false;
            if (SensorLiviList != null)
            {
                foreach (LiviSearchInfo item in SensorLiviList)
                {
                    if (item.LNumCh == 0 && item.SelectedToAdd && item.EnabledToAdd)
                    {
                        isSensorSelected = true;
                        break;
                    }
                }
            }

            PART_okCancelControl.PART_buttonOk.IsEnabled = isSensorSelected;
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the list view to see whether the
        /// click hit a row. Only a single selected row is handled. A normal click toggles the row's
        /// selection unless it is disabled. After a double-click on an enabled row the row ends up
        /// selected and OK runs, while on a disabled row the flag is cleared and OK does not run.
        /// </summary>
        private void PART_listView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && (dep != PART_listView))
            {
                if (dep.GetType() == typeof(ListViewItem))
                {
                    if (PART_listView.SelectedItems.Count != 1) { return; }
                    LiviSearchInfo info = PART_listView.SelectedItems[0] as LiviSearchInfo;
                    if (info == null) { return; }


                    bool cancelSel = false;
                    if (_isDblClick)
                    {
                        if (!info.EnabledToAdd)
                        {
                            _isDblClick = false;
                        }
                        else if (info.SelectedToAdd)
                        {
                            //Уже выбран, не нужно инвертировать
                            cancelSel = true;
                        }
                    }
                    else
                    {
                        if (!info.EnabledToAdd)
                        {
                            cancelSel = true;
                        }
                    }
                    if (!cancelSel)
                    {
                        info.SelectedToAdd = !info.SelectedToAdd;
                        OnSensorSelChanged(info.IndexInFound, info.SelectedToAdd);
                    }

                    if (!_isDblClick)
                    {
                        return;
                    }
                    _isDblClick = false;
                    // The double-click acts as OK, which binds every selected item, not just this
                    // row.
                    OkClick(sender, e);
                    return;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }
        }

        /// <summary>
        /// Only marks the double-click on a row. The mouse-up handler that follows does the
        /// selecting and runs OK.
        /// </summary>
        private void PART_listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && (dep != PART_listView))
            {
                if (dep.GetType() == typeof(ListViewItem))
                {
                    _isDblClick = true;
                    return;
                }
                dep = VisualTreeHelper.GetParent(dep);
            }
        }

        #endregion

        /// <summary>
        /// Centres the window vertically in the work area when the list expands. A height under 300
        /// is increased by 300 for the expanded list. Math.Max keeps the top edge inside the work
        /// area; for example, a work area at Y 0, 1000 high, and a window 250 high give 550 and a
        /// Top of 225.
        /// </summary>
        private void PART_expander_Expanded(object sender, RoutedEventArgs e)
        {
            System.Windows.Rect screen = System.Windows.SystemParameters.WorkArea;

            double height = this.Height;
            if (height < 300)
            {
                height += 300;
            }

            this.Top = Math.Max(screen.Y, screen.Y + (screen.Height - height) / 2);
        }
    }
}
