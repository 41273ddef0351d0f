/*
 * Waits on a background worker for a touch key to be read from a device, then hands the key bytes
 * back to the caller. Loading the window starts the worker, which reconnects and polls the device
 * every 300 ms. It stops when a key arrives, the retry limit or 30 seconds run out, or the thread
 * is told to stop. Status text reaches the labels through Callback. Finished either reports that
 * no key was read, or sets AllComplete and closes the window, and closing the window stops a
 * worker that is still running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace SolteRex
{
    public partial class WindowSearchTm : Window
    {
        /// <summary>
        /// Non-null only while a worker runs, so a second StartThread or StopThread does nothing;
        /// OnThreadFinished clears it when the worker returns.
        /// </summary>
        private ModuleThreadBase _thread;
        private MirevelDeviceModel _model;
        /// <summary>
        /// Kept across loop passes, because GetDeviceConnect receives the previous connection and
        /// may hand it back or return another one.
        /// </summary>
        private MirevelDeviceConnect _device;

        private bool _allComplete;
        /// <summary>
        /// Becomes true only when the worker produced a key and the window closed itself; Escape, a
        /// stop or a failed search leave it false, so callers should check it before using TmKey.
        /// </summary>
        public bool AllComplete
        {
            get { return _allComplete; }
        }

        public byte[] TmKey { get; set; }
        /// <summary>
        /// Holds the message of the latest connect or read failure and is cleared on a successful
        /// read.
        /// </summary>
        public string TmErr { get; set; }

        public WindowSearchTm(MirevelDeviceModel model)
        {
            _thread = null;
            _allComplete = false;
            TmKey = null;
            TmErr = "";

            _model = model;
            _device = null;

            InitializeComponent();
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            this.DataContext = this;
        }

        #region Flow form

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartThread();
        }

        /// <summary>
        /// When OnThreadFinished calls Close, _thread is already null and this stop does nothing;
        /// on Escape or a user close it interrupts the running worker.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopThread();
        }

        #endregion

        #region Working thread

        private void StartThread()
        {
            if (_thread == null)
            {
                _thread = new ModuleThreadBase("SearchTm", ExecuteThread);
                _thread.Finished += OnThreadFinished;
                _thread.Callback += OnThreadCallback;
                _thread.StartThread();

                progressBarSearch.IsIndeterminate = true;
                labelResult.Content = "Поднесите ключ к считывателю";
            }
        }

        private void StopThread()
        {
            if (_thread != null)
            {
                // Unsubscribing before the stop keeps OnThreadFinished from running for a
                // cancelled search, so AllComplete stays false and Close is not called a second
                // time.
                _thread.Finished -= OnThreadFinished;
                _thread.StopThread();
                _thread = null;

                progressBarSearch.IsIndeterminate = false;
                labelResult.Content = "Ключ не прочитан";
            }
        }

        private void OnThreadCallback(object sender, object data)
        {
            string str = data as string;
            if (str != null)
            {
                labelStatus.Content = str;
            }
        }

        /// <summary>
        /// Runs whenever the worker returns; a null TmKey means it ended on a stop, timeout, retry
        /// limit or busy channel, and the window stays open showing the last status.
        /// </summary>
        private void OnThreadFinished(object sender, object data)
        {
            _thread = null;
            progressBarSearch.IsIndeterminate = false;

            if (TmKey == null)
            {
                labelResult.Content = "Ключ не прочитан";
                return;
            }

            _allComplete = true;
            Close();
        }

        /// <summary>
        /// Runs on the worker thread; it reports only through TmKey, TmErr and RaiseCallbackAsync
        /// and never touches the labels directly.
        /// </summary>
        private void ExecuteThread()
        {
            _allComplete = false;
            TmErr = "";
            TmKey = null;

            // With a DeviceSti the key is read as a service block over that model's channel and
            // lock; otherwise the model itself is polled through its diagnostic touch block.
            MirevelDeviceModel stateDevice = null;
            if (_model.DeviceSti != null)
            {
                stateDevice = _model.DeviceSti;
            }
            else
            {
                stateDevice = _model;
            }

            // If another exchange holds the model lock, the worker returns at once without calling
            // ModelUnlock, because it never took the lock.
            if (!stateDevice.ModelLockTry())
            {
                _thread.RaiseCallbackAsync("Идет обмен данными, канал связи с устройством занят");
                return;
            }

            bool touchEate = true;
            DateTime startTime = DateTime.Now;

            int err = 0;
            while (true)
            {
                // Each pass waits 300 ms first; any result other than Timeout means the thread was
                // signalled to stop, which ends the search.
                ThreadWaitResult res = _thread.WaitEvent(300);
                if (res != ThreadWaitResult.Timeout)
                {
                    break;
                }
                
                // Failed passes are counted in err; with DeviceIOAttempts of 3 the loop ends on
                // the pass after the third failure, and -1 leaves only the 30-second limit.
                if (err >= Program.Config.DeviceIOAttempts && Program.Config.DeviceIOAttempts != -1)
                {
                    break;
                }
                if ((DateTime.Now - startTime).TotalMilliseconds > 30000)
                {
                    _thread.RaiseCallbackAsync("Истекло время 30 с.");
                    break;
                }
                
                _device = stateDevice.GetDeviceConnect(_device);
                if (_device == null)
                {
                    TmErr = stateDevice.GetDeviceConnectNullReason();
                    _thread.RaiseCallbackAsync(stateDevice.GetDeviceConnectNullReason());
                    err++;
                    continue;
                }

                if (!_device.IsConnected)
                {
                    _device.Connect(stateDevice.Typ, stateDevice.Serial, _thread.EventInterruptThread);
                }

                if (!_device.IsConnected)
                {
                    TmErr = _device.LastError.Message;
                    _thread.RaiseCallbackAsync(_device.LastError.Message);
                    err++;
                    continue;
                }
                
                // Clears the status label once the connection is up.
                _thread.RaiseCallbackAsync("");
                if (_model.DeviceSti != null)
                {
                    MirevelServiceBlockGetTm2 block = new MirevelServiceBlockGetTm2();
                    MirevelServiceBlockBase block2 = block;
                    if (_device.ReadService(_model.Addr, ref block2, 15000))
                    {
                        TmErr = "";

                        // Eight 0xFF bytes are taken as no key present, so polling continues
                        // without counting an error.
                        if (block.Key.Buffer[0] == 0xFF &&
                            block.Key.Buffer[1] == 0xFF &&
                            block.Key.Buffer[2] == 0xFF &&
                            block.Key.Buffer[3] == 0xFF &&
                            block.Key.Buffer[4] == 0xFF &&
                            block.Key.Buffer[5] == 0xFF &&
                            block.Key.Buffer[6] == 0xFF &&
                            block.Key.Buffer[7] == 0xFF)
                        {
                            continue;
                        }

                        TmKey = Mem.Clone(block.Key.Buffer);
                        break;
                    }
                    else
                    {
                        TmErr = _device.LastError.Message;
                        _thread.RaiseCallbackAsync(_device.LastError.Message);

                        _device.DisconnectIfNotResponding();
                        err++;
                        continue;
                    }
                }
                else
                {
                    MirevelDiagBlockBase block = _model.Diag.BlockTouch;
                    if (_device.ReadDiag(0, ref block, -1))
                    {
                        // touchEate stays true until the first successful read; a new-key flag on
                        // that first read is skipped once, so only a key flagged as new on a later
                        // read is accepted, and unflagged reads keep polling.
                        if (_model.Diag.BlockTouch.IsNewKey == 0)
                        {
                            touchEate = false;
                            if (_model.Diag.BlockTouch.Key.Buffer[0] != 0)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (touchEate)
                            {
                                touchEate = false;
                                continue;
                            }

                            TmErr = "";
                            TmKey = Mem.Clone(_model.Diag.BlockTouch.Key.Buffer);
                            break;
                        }
                    }
                    else
                    {
                        TmErr = _device.LastError.Message;
                        _thread.RaiseCallbackAsync(_device.LastError.Message);

                        _device.DisconnectIfNotResponding();
                        err++;
                        continue;
                    }
                }
            }

            // Network connections stay open while other types are disconnected; a connection
            // marked locked has its monitor released here before the model lock is dropped.
            if (_device != null)
            {
                if (_device.ConnectTyp != DeviceConnectTyp.Net &&
                    _device.IsConnected)
                {
                    _device.Disconnect(false);
                }
                if (_device.IsLocked)
                {
                    _device.IsLocked = false;
                    Monitor.Exit(_device.Lock);
                }
            }

            stateDevice.ModelUnlock();
        }

        #endregion

        #region Кнопки

        /// <summary>
        /// Escape closes without a result, and Window_Closing then stops the worker.
        /// </summary>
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
