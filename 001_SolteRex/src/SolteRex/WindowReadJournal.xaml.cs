/*
 * Reads or clears one journal bank of a device on a worker thread while this modal window shows
 * progress. For a read, loading first asks the user how many events to fetch, then starts a
 * ModuleThreadBase that runs ExecuteThread. The worker locks the model, gets a device connection
 * and retries the load or clear until it succeeds, is interrupted or runs out of configured
 * attempts. It reports through JournalStatus callbacks, which OnThreadCallback turns into the
 * bound Status, Progress and Result values. When the thread finishes, the window closes itself
 * only if _allComplete is still true; otherwise it stays open showing the last message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ValsaNex.Properties;

namespace SolteRex
{
    public partial class WindowReadJournal
    {
        #region Properties

        /// <summary>
        /// Fixed at construction, this chooses whether the worker reads or clears the journal, and
        /// it also picks the title and whether the event-count prompt appears.
        /// </summary>
        private JournalBaseOperation _oper;
        /// <summary>
        /// Non-null only while a worker exists. StartThread uses it as its guard, and StopThread
        /// and OnThreadFinished reset it so the operation can be started again.
        /// </summary>
        private ModuleThreadBase _thread;
        /// <summary>
        /// Kept across retry attempts and passed back into GetDeviceConnect, so a later attempt can
        /// reuse the connection from the previous one.
        /// </summary>
        private MirevelDeviceConnect _device;
        private MirevelDeviceModel _model;
        private MirevelDeviceModelConstJournal _journal;
        /// <summary>
        /// Read by OnThreadFinished to decide whether to close automatically, and exposed through
        /// AllComplete so the caller can tell whether the operation succeeded.
        /// </summary>
        private bool _allComplete;
        /// <summary>
        /// 65535 stands for "all events" here; the prompt in Window_Loaded can lower it.
        /// </summary>
        private int _maxEvents;
        /// <summary>
        /// Passed to Journal and used after a successful load to find the model that receives the
        /// event list.
        /// </summary>
        private int _rs485Adr;

        /// <summary>
        /// The three values are dependency properties so the XAML can bind to them through
        /// DataContext = this.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(string), typeof(WindowReadJournal), new PropertyMetadata(""));

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(double), typeof(WindowReadJournal), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(string), typeof(WindowReadJournal), new PropertyMetadata(""));

        public string Status
        {
            get
            {
                return (string)GetValue(StatusProperty);
            }
            set
            {
                SetValue(StatusProperty, value);
            }
        }

        public double Progress
        {
            get
            {
                return (double)GetValue(ProgressProperty);
            }
            set
            {
                SetValue(ProgressProperty, value);
            }
        }

        public string Result
        {
            get
            {
                return (string)GetValue(ResultProperty);
            }
            set
            {
                SetValue(ResultProperty, value);
            }
        }

        public bool AllComplete { get { return _allComplete; }}

        public ModuleThreadBase ThreadBase { get { return _thread; } }

        public MirevelDeviceModel Model { get { return _model; } set { _model = value; } }

        public MirevelDeviceModelConstJournal Journal { get { return _journal; } set { _journal = value; } }

        /// <summary>
        /// File the read events are also written to (Journal.JournalFile); empty writes no file.
        /// </summary>
        public string JournalFile { get; set; }

        #endregion

        #region Window

        public WindowReadJournal(int rs485Adr, JournalBaseOperation oper, MirevelDeviceModel model, MirevelDeviceModelConstJournal journal)
        {
            InitializeComponent();

            // Making the current main window the owner keeps this dialog tied to it.
            Owner = Program.CurrentWindow;
            ShowInTaskbar = false;
            DataContext = this;

            _oper = oper;
            _model = model;
            _journal = journal;
            _device = null;
            _thread = null;
            _allComplete = false;
            _maxEvents = 65535;
            _rs485Adr = rs485Adr;
            JournalFile = "";
        }

        /// <summary>
        /// For a read, the user picks an event count in a modal prompt, and cancelling that prompt
        /// closes the window without starting the worker. A clear skips the prompt and starts
        /// straight away.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_oper == JournalBaseOperation.Read)
            {
                Title = (Application.Current.FindResource("read")).ToString() + " '" + JournalNameLocalize(_journal.Name) + "', " + (Application.Current.FindResource("bank")).ToString() + " " + _journal.Bank;

                _maxEvents = 65535;
                var window = new WindowPromt((Application.Current.FindResource("numberOfLogEvents")).ToString(), true, false);
                window.PART_comboBox.Items.Add((Application.Current.FindResource("all")).ToString());
                window.PART_comboBox.Items.Add("10");
                window.PART_comboBox.Items.Add("50");
                window.PART_comboBox.Items.Add("100");
                window.PART_comboBox.Items.Add("500");
                window.PART_comboBox.Items.Add("1000");
                window.PART_comboBox.Items.Add("2000");
                window.PART_comboBox.Items.Add("3000");
                window.PART_comboBox.Items.Add("4000");
                window.PART_comboBox.Items.Add("5000");
                window.PART_comboBox.Items.Add("10000");
                window.PART_comboBox.Items.Add("15000");
                window.PART_comboBox.Items.Add("20000");
                window.PART_comboBox.SelectedValue = (Application.Current.FindResource("all")).ToString();
                if (window.ShowDialog() != true)
                {
                    Close();
                    return;
                }
                // Any entry other than the localized "all" text is converted with ToIntEx, so
                // choosing "500" sets 500. A result of 0 falls back to 65535, the same as choosing
                // all.
                if (window.PART_comboBox.Text != (Application.Current.FindResource("all")).ToString())
                {
                    _maxEvents = window.PART_comboBox.Text.ToIntEx(10);
                    if (_maxEvents == 0)
                    {
                        _maxEvents = 65535;
                    }
                }
            }
            else
            {
                Title = (Application.Current.FindResource("cleaning")).ToString() + " '" + JournalNameLocalize(_journal.Name) + "', " + (Application.Current.FindResource("bank")).ToString() + " " + _journal.Bank;
            }
            StartThread();
        }

        /// <summary>
        /// Two fixed Russian journal names are mapped to localized resource strings; any other name
        /// is returned unchanged.
        /// </summary>
        private string JournalNameLocalize(string name)
        {
            if (name == "Рабочие записи")
                return (Application.Current.FindResource("workRecords")).ToString();
            if (name == "Сервисные записи")
                return (Application.Current.FindResource("serviceRecords")).ToString();
            return name;
        }

        /// <summary>
        /// This relabels the button to close and clears _thread so the operation could be started
        /// again. It closes the window only on success, so after a failure the last Result message
        /// stays visible.
        /// </summary>
        void OnThreadFinished(object sender, object data)
        {
            PART_buttonClose.Content = (Application.Current.FindResource("close")).ToString();
            _thread = null;
            if (_allComplete)
            {
                Close();
            }
        }

        /// <summary>
        /// Both handlers are subscribed before the thread starts so no early event is missed, and
        /// the button reads "cancel" while the worker runs.
        /// </summary>
        public void StartThread()
        {
            if (_thread == null)
            {
                _thread = new ModuleThreadBase("SolteRex.ReadJournal", ExecuteThread);
                _thread.Finished += OnThreadFinished;
                _thread.Callback += OnThreadCallback;
                _thread.StartThread();
                PART_buttonClose.Content = (Application.Current.FindResource("cancel")).ToString();
            }
        }

        /// <summary>
        /// The handlers are unsubscribed before stopping, so OnThreadFinished does not run for a
        /// stopped thread and a cancel never triggers the automatic close.
        /// </summary>
        public void StopThread()
        {
            if (_thread != null)
            {
                _thread.Callback -= OnThreadCallback;
                _thread.Finished -= OnThreadFinished;
                _thread.StopThread();
                _thread = null;
            }
        }

        private void PART_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            StopThread();
        }

        /// <summary>
        /// Stopping here keeps the worker from going on using the device after the window has gone.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StopThread();
        }

        /// <summary>
        /// A progress of -1 carries a final or error message: it goes to Result and leaves Status
        /// and Progress untouched. A progress of 0, as sent while connecting, makes the bar
        /// indeterminate. Any other value sets a determinate bar.
        /// </summary>
        private void OnThreadCallback(object sender, object data)
        {
            var status = (JournalStatus)data;

            if (status.Progress == -1)
            {
                PART_progressBar.IsIndeterminate = false;
                Result = status.Message;
            }
            else if (status.Progress == 0)
            {
                PART_progressBar.IsIndeterminate = true;
                Status = status.Message;
                Progress = status.Progress;
            }
            else
            {
                PART_progressBar.IsIndeterminate = false;
                Status = status.Message;
                Progress = status.Progress;
            }
        }

        //Рабочий поток
        private void ExecuteThread()
        {
            // Success is assumed up front. Only a busy model, a journal writer that cannot be
            // opened (it reports its own error) or used-up attempts clear it, and the window
            // closes by itself after the thread finishes only while it stays true.
            _allComplete = true;

            // If the lock cannot be taken, the method returns without reaching ModelUnlock,
            // because it holds nothing to release.
            if(!_model.ModelLockTry())
            {
                _thread.RaiseCallbackAsync(new JournalStatus(-1, "Идет обмен данными, канал связи с устройством занят"));
                _allComplete = false;
                return;
            }

            bool isOk = true;

            // The journal is given the RS-485 address, the worker thread and the model type.
            var journal = new Journal(_rs485Adr, _thread, _model.Typ);

            if (_oper == JournalBaseOperation.Read)
            {
                journal.JournalMaxEvents = _maxEvents;
                journal.JournalFile = JournalFile;
                // If the writer fails to open, isOk skips the retry loop, but the code still falls
                // through to JournalWriterClose and the unlock.
                if (!journal.JournalWriterOpen())
                {
                    isOk = false;
                    _allComplete = false;
                }
            }

            if (isOk)
            {
                // The loop has no upper bound of its own. It ends on success, on interruption or
                // when the attempts run out, and a DeviceIOAttempts of -1 means unlimited. With 3
                // attempts, i = 0, 1 and 2 run, and i = 3 breaks with _allComplete false.
                for (var i = 0; ; i++)
                {
                    if (i >= Program.Config.DeviceIOAttempts && Program.Config.DeviceIOAttempts != -1)
                    {
                        _allComplete = false;
                        break;
                    }

                    string lastError = "";

                    // This is checked at the start of every attempt, so a stop request ends the
                    // retries before the next connection try.
                    if (_thread.IsRun == false)
                    {
                        _thread.RaiseCallbackAsync(new JournalStatus(-1, "Операция прервана"));
                        break;
                    }

                    _device = _model.GetDeviceConnect(_device);

                    // When no connection is available, the worker shows the connecting state, then
                    // the reason, waits 500 ms and counts this as an attempt.
                    if (_device == null)
                    {
                        _thread.RaiseCallbackAsync(new JournalStatus(0, _model.ConnectTyp.ToText() + "..."));
                        _thread.RaiseCallbackAsync(new JournalStatus(-1, _model.GetDeviceConnectNullReason()));
                        Thread.Sleep(500);
                    }
                    else
                    {
                        journal.Device = _device;

                        if (!_device.IsConnected)
                        {
                            _thread.RaiseCallbackAsync(new JournalStatus(0, _model.ConnectTyp.ToText() + "..."));
                            _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);
                        }

                        if (_device.IsConnected)
                        {
                            journal.JournalBank = _journal.Bank;
                            // The model's event list is emptied before each load or clear attempt.
                            _model.JournalEventsList.Clear();

                            bool result;
                            if (_oper == JournalBaseOperation.Read)
                            {
                                result = journal.JournalLoad();
                            }
                            else
                            {
                                result = journal.JournalClear();
                            }

                            if (result)
                            {
                                // On success, journal.List is stored on the model found by the
                                // RS-485 address. If no such model exists, the loop still ends as
                                // a success without storing it.
                                if (_model == null)
                                {
                                    break;
                                }
                                MirevelDeviceModel model = _model.GetModelByAddr(_rs485Adr);
                                if (model == null)
                                {
                                    break;
                                }
                                model.JournalEventsList = journal.List;
                                break;
                            }

                            // On failure, the journal's error is kept and a device that no longer
                            // responds is dropped, so the next attempt can reconnect.
                            lastError = journal.JournalError;
                            _device.DisconnectIfNotResponding();
                        }
                        else
                        {
                            lastError = _device.LastError.Message;
                        }

                        // The first failure shows the bare error, and later ones append the
                        // attempt number i + 1, so i = 2 shows 3.
                        if (i == 0)
                        {
                            _thread.RaiseCallbackAsync(new JournalStatus(-1, lastError));
                        }
                        else
                        {
                            _thread.RaiseCallbackAsync(new JournalStatus(-1, lastError + ", попыток: " + (i + 1)));
                        }

                        Thread.Sleep(500);
                    }
                }
            }
            // This runs on every path that got the model lock, including when opening the writer
            // failed.
            journal.JournalWriterClose();

            // Non-manual connections are closed, while manual ones stay open. A still-set IsLocked
            // flag is cleared and its monitor exited here in the worker, because Monitor.Exit
            // throws unless it is called by the thread that owns the lock.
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

            // This balances the ModelLockTry at the start of the method.
            _model.ModelUnlock();
        }

        #endregion
    }
}
