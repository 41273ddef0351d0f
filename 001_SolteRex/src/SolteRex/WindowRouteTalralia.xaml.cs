/*
 * Sends a command to add or remove a sensor's route through a router and keeps this window open
 * until the device accepts or rejects it. Loading the window starts the worker, and the route
 * button restarts it after a failure or a cancel. ExecuteThread locks the model (or its
 * DeviceSti), connects, and repeats RouteTalraliaSensor every 300 ms while the device's error text
 * says the command is still running. The results land in RouteResult and RouteResultStr for
 * OnThreadFinished, while errors go to a message box through the Callback event. Cleanup
 * disconnects non-manual devices, releases the device lock and unlocks the model.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ValsaNex.Properties;

namespace SolteRex
{
    public partial class WindowRouteTalralia
    {
        #region Properties
        /// <summary>
        /// Non-null only while a worker runs, and StartThread uses it as its guard.
        /// </summary>
        private ModuleThreadBase _thread;
        private MirevelDeviceModel _model;
        private MirevelDeviceConnect _device;
        /// <summary>
        /// Both addresses are cast to byte when sent, so only the low 8 bits go out; for example,
        /// 260 is sent as 4.
        /// </summary>
        private int _addrPhySensor;
        private int _addrPhyRouter;
        private bool _isAdd;
        /// <summary>
        /// Set true only by OnThreadFinished when the result is OK or AlreadyRerouted; Cancel and
        /// Escape clear it.
        /// </summary>
        private bool _allComplete;

        /// <summary>
        /// Written by the worker and read by OnThreadFinished once the thread ends.
        /// </summary>
        public DranorixRouteState RouteResult { get; set; }
        public string RouteResultStr { get; set; }

        public bool AllComplete { get { return _allComplete; } }

        #endregion

        #region Window

        public WindowRouteTalralia(MirevelDeviceModel model, int addrPhySensor, int addrPhyRouter, bool isAdd)
        {
            _thread = null;
            _allComplete = false;
            RouteResult = DranorixRouteState.FALSE;
            RouteResultStr = "";

            _addrPhySensor = addrPhySensor;
            _addrPhyRouter = addrPhyRouter;
            _isAdd = isAdd;

            _model = model;
            _device = null;

            InitializeComponent();

            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PART_okCancelControl.PART_buttonOk.IsEnabled = false;
            StartThread();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StopThread();
        }

        private void StartThread()
        {
            if (_thread == null)
            {
                _thread = new ModuleThreadBase("RouteTalralia", ExecuteThread);
                _thread.Finished += OnThreadFinished;
                _thread.Callback += OnThreadCallback;
                _thread.StartThread();
                progressBarSearch.IsIndeterminate = true;
                PART_buttonRoute.IsEnabled = false;
                PART_buttonRoute.Content = Application.Current.FindResource("run").ToString() + "...";
                labelResult.Content = "Для ускорения маршрутизации нажмите и отпустите 'тампер' роутера";
            }
        }

        /// <summary>
        /// Only Finished is unsubscribed, so OnThreadFinished will not run for this thread. This
        /// method therefore restores the button and progress bar itself and shows a cancelled
        /// message.
        /// </summary>
        private void StopThread()
        {
            if (_thread != null)
            {
                _thread.Finished -= OnThreadFinished;
                _thread.StopThread();
                _thread = null;
                progressBarSearch.IsIndeterminate = false;
                PART_buttonRoute.IsEnabled = true;
                PART_buttonRoute.Content = "Маршрутизация";
                labelResult.Content = "Маршрутизация отменена";
            }
        }

        /// <summary>
        /// Only string payloads are shown, and as error boxes; any other payload is ignored.
        /// </summary>
        private void OnThreadCallback(object sender, object data)
        {
            var msg = data as string;

            if (msg != null)
            {
                WindowMessageBox.ShowError(msg);
            }
        }

        /// <summary>
        /// On OK or AlreadyRerouted the window closes with success. Any other result leaves the
        /// window open with RouteResultStr in the label and the route button enabled for a retry.
        /// </summary>
        private void OnThreadFinished(object sender, object data)
        {
            _thread = null;
            progressBarSearch.IsIndeterminate = false;
            PART_buttonRoute.IsEnabled = true;
            PART_buttonRoute.Content = "Маршрутизация";

            if (RouteResult == DranorixRouteState.OK || RouteResult == DranorixRouteState.AlreadyRerouted)
            {
                _allComplete = true;
                Close();
            }
            else
            {
                labelResult.Content = RouteResultStr;
            }
        }

        private void ExecuteThread()
        {
            // The state is reset so a retry from the route button never keeps the outcome of an
            // earlier run.
            _allComplete = false;
            RouteResult = DranorixRouteState.FALSE;
            RouteResultStr = "";

            // The lock and connection are taken on DeviceSti when it is present, but the route
            // command still sends _model.Addr.
            MirevelDeviceModel model = _model.DeviceSti != null ? _model.DeviceSti : _model;

            if (model == null)
            {
                _thread.RaiseCallbackAsync("Нет модели устройства для маршрутизации датчика");
                return;
            }

            // When the model is busy, the method returns without unlocking because it never held
            // the lock.
            if (!model.ModelLockTry())
            {
                RouteResultStr = "Идет обмен данными, канал связи с устройством занят";
                _thread.RaiseCallbackAsync(RouteResultStr);
                return;
            }

            bool isOk = true;
            _device = model.GetDeviceConnect(_device);
            if (_device == null)
            {
                RouteResultStr = model.GetDeviceConnectNullReason();
                _thread.RaiseCallbackAsync(RouteResultStr);
                isOk = false;
            }

            if (isOk)
            {
                if (!_device.IsConnected)
                {
                    _device.Connect(model.Typ, model.Serial, _thread.EventInterruptThread);
                }

                if (_device.IsConnected)
                {
                    // powerOn is true only for the first send of each run and false for every
                    // repeat.
                    bool powerOn = true;

                    for (int i = 0; ; i++)
                    {
                        if (!_thread.IsRun)
                        {
                            RouteResultStr = "Маршрутизация прервана";
                            break;
                        }

                        // RouteTalraliaSensor takes the model address, the two addresses, 1 for
                        // add or 0 for remove, and the powerOn flag.
                        RouteResult = _device.RouteTalraliaSensor(_model.Addr, (byte)_addrPhySensor, (byte)_addrPhyRouter, (byte)(_isAdd ? 1 : 0), powerOn);
                        powerOn = false;
                        if (RouteResult == DranorixRouteState.FALSE)
                        {
                            // FALSE with that text means the command is still running, so the loop
                            // waits and sends again; any other error ends the loop.
                            if (!_device.LastError.Message.Contains("Команда выполняется"))
                            {
                                RouteResultStr = _device.LastError.Message;
                                // A cancel error ends the loop without a message box, but its text
                                // still reaches the label through RouteResultStr.
                                if (_device.LastError.Message.Contains("Операция отменена"))
                                {
                                    break;
                                }
                                _thread.RaiseCallbackAsync(RouteResultStr);
                                break;
                            }
                        }
                        else
                        {
                            RouteResultStr = RouteResult.ToText();
                            break;
                        }
                        // The wait lasts 300 ms between sends and returns Break when the thread is
                        // interrupted.
                        if(_thread.WaitEvent(300) == ThreadWaitResult.Break)
                        {
                            RouteResultStr = "Маршрутизация прервана";
                            break;
                        } 
                    }
                }
                else
                {
                    RouteResultStr = _device.LastError.Message;
                    // A failed connection shows an error box unless the error text reports a
                    // cancellation.
                    if (!_device.LastError.Message.Contains("Операция отменена"))
                    {
                        _thread.RaiseCallbackAsync(RouteResultStr);
                    }
                }
            }

            // Non-manual connections are closed. A still-set IsLocked flag is cleared and its
            // monitor exited on this worker thread, because Monitor.Exit throws unless it is
            // called by the lock's owner.
            if (_device != null)
            {
                if (_device.ConnectTyp != DeviceConnectTyp.Manual)
                {
                    if (_device.IsConnected)
                    {
                        _device.Disconnect(false);
                    }
                }
                if (_device.IsLocked)
                {
                    _device.IsLocked = false;
                    Monitor.Exit(_device.Lock);
                }
            }
            model.ModelUnlock();
        }

        private void PART_buttonRouteClick(object sender, RoutedEventArgs e)
        {
            StartThread();
        }

        /// <summary>
        /// OK closes the window and leaves _allComplete unchanged.
        /// </summary>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing after clearing _allComplete marks the dialog as not completed, and
        /// Window_Closing then stops any running worker.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            _allComplete = false;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _allComplete = false;
                Close();
            }
        }

        #endregion
    }
}
