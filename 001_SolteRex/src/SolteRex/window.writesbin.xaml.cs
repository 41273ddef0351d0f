/*
 * Runs a WPF dialog that validates a .sbin or .sbinx firmware file with Sbin and then writes it to
 * a device on a background ModuleThreadBase thread. StartThread picks one of two workers:
 * ExecuteThreadHttpGarnovel sends base64 packets over HTTP, and ExecuteThread uses the block
 * protocol. Each worker takes the model lock, loops on connecting and sending, and reports through
 * RaiseCallbackAsync with WriteSbinStatus objects. OnThreadCallback applies those reports to the
 * bound Status, Progress and Result properties. The chosen file path lives in
 * Program.Config.SbinPath, which LoadSbinFile, the Start button and both workers share. When a
 * worker sets _allComplete, OnThreadFinished closes the window.
 */
using System.Windows;
using System;
using System.Threading;

using Microsoft.Win32;


namespace SolteRex
{
    public partial class WindowWriteSbin : Window
    {
        /// <summary>
        /// These dependency properties back the Status, Progress and Result bindings. Their
        /// defaults are "" and 0.0, and because the constructor sets DataContext to the window
        /// itself, the XAML binds to them directly.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(String), typeof(WindowWriteSbin), new PropertyMetadata(""));
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(Double), typeof(WindowWriteSbin), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(String), typeof(WindowWriteSbin), new PropertyMetadata(""));

        /// <summary>
        /// _thread is null while no transfer runs. StartThread sets it, and StopThread or
        /// OnThreadFinished clears it again.
        /// </summary>
        private ModuleThreadBase _thread;
        private MirevelDeviceModel _model;//Модель
        private MirevelDeviceConnect _device;//Устройство
        /// <summary>
        /// The worker thread writes _allComplete. OnThreadFinished reads it to decide whether to
        /// close the window.
        /// </summary>
        private Boolean _allComplete = false;
        /// <summary>
        /// When _adrTarget is greater than 0, Window_Loaded uses it to pick a sub-model for the
        /// title. The workers also pass it to Sbin and to WriteSbinPacket.
        /// </summary>
        private Int32 _adrTarget;

        public String Status
        {
            get { return (String)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public Double Progress
        {
            get { return (Double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public String Result
        {
            get { return (String)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public Boolean AllComplete
        {
            get { return _allComplete; }
        }

        /// <summary>
        /// SbinInfo is write-only and writes straight into the info text box.
        /// </summary>
        public String SbinInfo
        {
            set { PART_textBoxInfoSbin.Text = value; }
        }

        public ModuleThreadBase ThreadBase
        {
            get { return _thread; }
        }

        public MirevelDeviceModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }

        /// <summary>
        /// A non-empty _descOverride replaces the "[id] - description+version" part of the title.
        /// Window_Loaded reads its Length, so it must not be null.
        /// </summary>
        private String _descOverride;

        /// <summary>
        /// The owner is Program.CurrentWindow and the dialog stays out of the taskbar. No transfer
        /// starts until the user clicks Start.
        /// </summary>
        public WindowWriteSbin(MirevelDeviceModel model, int addr, String descOverride)
        {
            InitializeComponent();
            this.Owner = Program.CurrentWindow;
            this.ShowInTaskbar = false;
            this.DataContext = this;

            _thread = null;
            _model = model;
            _device = null;
            _allComplete = false;
            _adrTarget = addr;
            _descOverride = descOverride;
        }

        /// <summary>
        /// Builds the title as the resource text plus either the override or "[id] - Desc+version",
        /// then appends " - ObjName" when ObjName is not empty. Example: with Serial 12345 and Addr
        /// 3 the id becomes "[3]"; with Addr 0 it stays "[12345]".
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                MirevelDeviceModel m;
                if (_adrTarget > 0)
                {
                    // If GetModelByAddr finds no model, the title is left as it is.
                    m = _model.GetModelByAddr(_adrTarget);
                }
                else
                {
                    m = _model;
                }
                if (m != null)
                {
                    String s = m.Serial.ToString();
                    if (m.Addr > 0)
                    {
                        s = m.Addr.ToString();
                    }
                    String title = Application.Current.FindResource("softwareRecording").ToString() + " ";
					if (_descOverride.Length>0)
					{
						title += _descOverride;
					}
					else
					{
                    title += "[" + s + "] - " + m.Desc + m.VersionTextGet();
					}
                    if (m.ObjName != "")
                    {
                        title += " - " + m.ObjName;
                    }

                    Title = title;
                }
            }
            // Reloads the last path that was used. LoadSbinFile returns at once on null or "".
            LoadSbinFile(Program.Config.SbinPath);
        }

        /// <summary>
        /// Clearing _thread here lets StartThread create a new worker. If the run succeeded, the
        /// window also closes itself.
        /// </summary>
        private void OnThreadFinished(object sender, object data)
        {
            _thread = null;
            if (_allComplete)
            {
                Close();
            }
        }

        /// <summary>
        /// Does nothing while a thread already exists, so repeated Start clicks never start a
        /// second worker.
        /// </summary>
        public void StartThread()
        {
            if (_thread == null)
            {
                // The HTTP path is chosen only for a USB-attached model whose IsHttpGarnovel check
                // passes; everything else uses the block protocol.
                if(_model.AttachedConnectUsb!=null)
                {
                    if (_model.IsHttpGarnovel(false))
                    {
                        _thread = new ModuleThreadBase("SolteRex.WriteSbin", ExecuteThreadHttpGarnovel);
                    }
                }
                // Any model that did not qualify for HTTP falls back to the block-protocol worker.
                if (_thread == null)
                {
                    _thread = new ModuleThreadBase("SolteRex.WriteSbin", ExecuteThread);
                }
                
                // The handlers are attached before StartThread, so reports and the finish that
                // come right after the start are handled.
                _thread.Finished += OnThreadFinished;
                _thread.Callback += OnThreadCallback;
                _thread.StartThread();
                PART_buttonStart.IsEnabled = false;
            }
        }

        /// <summary>
        /// Остановить поток
        /// </summary>
        public void StopThread()
        {
            // Finished is detached before the stop, so a stopped run does not reach
            // OnThreadFinished and never closes the window by itself.
            if (_thread != null)
            {
                _thread.Finished -= OnThreadFinished;
                _thread.StopThread();
                _thread = null;
            }
        }

        private void PART_buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The filter accepts both .sbin and .sbinx. ExecuteThread retries .sbinx files with a
            // higher version ceiling.
            dlg.Filter = Application.Current.FindResource("controllerSoftware").ToString()+" (*.sbin;*.sbinx)|*.sbin;*.sbinx";
            if (dlg.ShowDialog(this) == true)
            {
                LoadSbinFile(dlg.FileName);
            }
        }

        /// <summary>
        /// Decodes the file with version ceiling 0 only to validate it and to show sbin.Info. On
        /// failure it clears Program.Config.SbinPath, so Start then refuses to run. On success it
        /// stores the path that both workers read.
        /// </summary>
        public void LoadSbinFile(String path)
        {
            if ((path == null) || (path == "")) return;
            Sbin sbin = new Sbin();
            if (!sbin.DecodeFile(path, 0))
            {
                WindowMessageBox.ShowError(Application.Current.FindResource("fileOpeningError").ToString() + " " + path);
                Program.Config.SbinPath = null;
                return;
            }
            Program.Config.SbinPath = path;
            PART_textBoxPathSbin.Text = path;
            SbinInfo = sbin.Info;
        }

        private void PART_buttonStart_Click(object sender, RoutedEventArgs e)
        {
            // Start needs a path that an earlier LoadSbinFile call accepted.
            if ((Program.Config.SbinPath == null) || (Program.Config.SbinPath == ""))
            {
                WindowMessageBox.ShowWarning(Application.Current.FindResource("softwareFileNotSelected").ToString());
                return;
            }
            if (_thread == null)
            {
                // Clears the previous run's Result so that old messages do not stay on screen.
                Result = "";
                StartThread();
            }
        }

        private void PART_buttonClose_Click(object sender, RoutedEventArgs e)
        {
            StopThread();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            StopThread();
        }

        /// <summary>
        /// Reads the Progress value as a code: exactly -1 is a message-only update that goes to
        /// Result and leaves the bar alone, 0 turns the bar indeterminate, and any other value is a
        /// percentage. Example: (0, "USB...") shows a spinning bar, while (42.5, text) sets the bar
        /// to 42.5. This handler touches controls, so it must run on the UI thread.
        /// </summary>
        private void OnThreadCallback(object sender, object data)
        {
            WriteSbinStatus d = (WriteSbinStatus)data;
            if (d.Progress == -1)
            {
                PART_progressBar.IsIndeterminate = false;
                Result = d.Message;
                return;
            }
            if (d.Progress == 0)
            {
                PART_progressBar.IsIndeterminate = true;
                Status = d.Message;
                Progress = d.Progress;
                return;
            }
            PART_progressBar.IsIndeterminate = false;
            Status = d.Message;
            Progress = d.Progress;
        }

        /// <summary>
        /// Поток
        /// </summary>
        private void ExecuteThreadHttpGarnovel()
        {
            // Each run starts not-complete, so a window reused after a failed run does not close
            // by mistake.
            _allComplete = false;

            // If the model lock is already held, the worker reports that the channel is busy and
            // exits without touching the device. Every later exit path calls ModelUnlock.
            if (!_model.ModelLockTry())
            {
                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), Application.Current.FindResource("ioChannelBusy").ToString()));
                return;
            }

           // DecodeInData fills data1 and bufFw and returns the header. A null header means
           // decoding failed, and the model must be unlocked before returning.
           Sbin sbin = new Sbin(_adrTarget, false);
            byte[] data1 = null;
            byte[] bufFw = null;
            HeaderSbin h = sbin.DecodeInData(Program.Config.SbinPath, ref data1, ref bufFw);
            if (h == null)
            {
                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), Application.Current.FindResource("softwareDecodingError").ToString()));
                _model.ModelUnlock();
                return;
            }

            // Pads the firmware with LegacyPrivateExtendBuffer(bufFw, 512, 1024) and encodes it
            // again. As read below, data2 holds a 128-byte header followed by 1024-byte packets.
            byte[] bufFwEx = sbin.LegacyPrivateExtendBuffer(bufFw, 512, 1024);
            byte[] data2 = sbin.EncodeInData(h, data1, bufFwEx);




#region "CYKL"



            // Each pass performs one step. Only an abort or a completion result leaves the loop,
            // and connection failures retry with no attempt limit.
            while (true)
            {
                if (!_thread.IsRun)
                {
                    _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), Application.Current.FindResource("operationAbort").ToString()));
                    break;
                }
                // Passing the previous _device lets the model hand the existing connection back.
                _device = _model.GetDeviceConnect(_device);
                if (_device == null)
                {
                    // Sends two reports: first a 0 progress with the connection type, which shows
                    // an indeterminate bar, then -1 with the model's reason, which goes to Result.
                    _thread.RaiseCallbackAsync(new WriteSbinStatus(0, Attributes.ToText(_model.ConnectTyp) + "..."));
                    _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), _model.GetDeviceConnectNullReason()));
                    Thread.Sleep(500);
                    continue;
                }
                if (!_device.IsConnected)
                {
                    _thread.RaiseCallbackAsync(new WriteSbinStatus(0, Attributes.ToText(_model.ConnectTyp) + "..."));
                    _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);
                }
                // If Connect did not succeed, the next pass starts at once, without the 500 ms
                // pause.
                if (!_device.IsConnected)
                {
                    continue;
                }

               // Casts the protocol to ProtoHttp. This worker is chosen only for models that pass
               // IsHttpGarnovel.
               ProtoHttp proto = (ProtoHttp)_device.Prot;

               // Once the device has answered with an HttpDeviceWFWAction, its Result and
               // PacketNumber decide the next step. Until then the header packet below is sent.
               if (proto.DeviceAction is HttpDeviceWFWAction)
               {
                   HttpDeviceWFWAction httpAction = (HttpDeviceWFWAction)proto.DeviceAction;
                   // Any of these three result codes counts as a finished update: the worker sets
                   // _allComplete and leaves the loop.
                   if (httpAction.Result == (int)SbinResult.FwChange || httpAction.Result == (int)SbinResult.FwDirectoryNotMatchFirmwareExists || httpAction.Result == (int)SbinResult.FwAlreadyUptoDate)
                   {
                       _allComplete = true;
                       break;
                   }
                   // Any other non-zero result is reported as text. The worker then drops an
                   // unresponsive connection and waits 500 ms before checking the device action
                   // again.
                   if (httpAction.Result != 0)
                   {
                       _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), Sbin.ResultToString((SbinResult)httpAction.Result)));
                       if ((_device != null) && (_device.IsConnected))
                       {
                           _device.DisconnectIfNotResponding();
                       }
                       Thread.Sleep(500);

                       continue;
                   }
                   // Progress is 1024*PacketNumber*100/(data2.Length-128), and the label shows
                   // PacketNumber+1. Example: with data2.Length 10368 (ten packets), packet 5
                   // gives 512000/10240 = 50%.
                   _thread.RaiseCallbackAsync(new WriteSbinStatus((((double)(1024 * httpAction.PacketNumber * 100)) / ((double)(data2.Length - 128))), Application.Current.FindResource("dataTransfer").ToString() + ": " + (httpAction.PacketNumber + 1).ToString()));
                   _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "OK"));

                   HttpPacket packet = new HttpPacket();
                   HttpObject action = new HttpObject();
                   action.SetName("ACTION");
                   action.GetAttribyte("code").Value = "write";
                   action.GetAttribyte("bank").Value = "soft";

                   packet.Objects.Add(action);

                   HttpObject sbin1 = new HttpObject();
                   sbin1.SetName("SBIN");
                   sbin1.GetAttribyte("packet").Value = httpAction.PacketNumber.ToString();
                   // The device supplies the packet number, and the payload is taken from offset
                   // 128+PacketNumber*1024 with length 1024. Example: packet 2 sends bytes 2176 to
                   // 3199 of data2.
                   sbin1.GetAttribyte("buf").Value = Convert.ToBase64String(data2, 128 + (httpAction.PacketNumber * 1024), 1024);
                   packet.Objects.Add(sbin1);

                   // After sending, the loop goes back and reads proto.DeviceAction again to
                   // decide what to send next.
                   proto.SendPacketGetAnswer(packet, 0);
                   continue;
               }

               //первый пакет
                   HttpPacket packet1 = new HttpPacket();
                   // With no WFW action present yet, the first request wraps the 128-byte header
                   // in base64 under SBIN "header", together with the same ACTION write/soft
                   // object.
                   HttpObject action1 = new HttpObject();
                   action1.SetName("ACTION");
                   action1.GetAttribyte("code").Value = "write";
                   action1.GetAttribyte("bank").Value = "soft";

                   packet1.Objects.Add(action1);

                   HttpObject sbin11 = new HttpObject();
                   sbin11.SetName("SBIN");
                   sbin11.GetAttribyte("header").Value = Convert.ToBase64String(data2, 0, 128);
                   packet1.Objects.Add(sbin11);

                   proto.SendPacketGetAnswer(packet1, 0);
                   continue;

               
            }
#endregion


            // Cleanup disconnects the device, clears IsLocked and releases the device's Monitor
            // lock if it is held, and only then frees the model lock.
            if (_device != null)
            {
                if ((_device.IsConnected))
                {
                    _device.Disconnect(false);
                }
                if (_device.IsLocked)
                {
                    _device.IsLocked = false;
                    Monitor.Exit(_device.Lock);
                }
            }
            _model.ModelUnlock();
            // On success the worker reports 100% and then counts down from 59 seconds with the
            // localized format. An abort stops the countdown after the current message, and a
            // final "OK" goes to Result.
            if (_allComplete)
            {
                _thread.RaiseCallbackAsync(new WriteSbinStatus(100, Application.Current.FindResource("success").ToString()));
                for (int i = 59; i > 0; i--)
                {
                    string format = (string)Application.Current.FindResource("WaitStringWindowProcent");
                    _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), String.Format(format,i.ToString())));                    
                    if (!_thread.IsRun)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "OK"));
            }
        }

        /// <summary>
        /// Поток
        /// </summary>
        private void ExecuteThread()
        {
            // Works through the file block by block. The outer loop runs again with a higher
            // sbinVerMax only when a .sbinx file is rejected for its version.
            _allComplete = false;

            // When the model lock is already held, the worker reports that the channel is busy and
            // exits.
            if (!_model.ModelLockTry())
            {
                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Идет обмен данными, канал связи с устройством занят"));
                return;
            }

            //Обмен данными разрешен
            Byte sbinVerMax = 0;
            // sbinVerMax starts at 0. Each repeat of this loop decodes the file again with a fresh
            // Sbin and a ceiling one higher. Example: a .sbinx rejected at ceiling 0 is decoded
            // again at ceiling 1.
            while (true)
            {
                Boolean isCycleSbinVer = true;
                Boolean sbinUpVerionError = false;
                // The extension check uses ToLower, so ".SBINX" also counts as an sbinx file.
                Boolean isSbinx = Program.Config.SbinPath.ToLower().EndsWith(".sbinx");
                Sbin sbin = new Sbin(_adrTarget, MirevelDevices.IsSiberia(_model.Typ));
                isCycleSbinVer = sbin.DecodeFile(Program.Config.SbinPath, sbinVerMax);
                // A decode failure skips the transfer. Because sbinUpVerionError stays false, the
                // outer loop then ends.
                if (!isCycleSbinVer)
                {
                    _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Файл ПО декодирован с ошибкой, запись ПО отменена."));
                }
                // Xmodem files need a COM connection. With any other connection type the write is
                // cancelled before the transfer starts.
                if (isCycleSbinVer && (sbin.IsXmodem) && (_model.ConnectTyp != DeviceConnectTyp.Com))
                {
                    _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Устройство требует подключения через COM порт, проверьте настройки приложения"));
                    isCycleSbinVer = false;
                }
                if (isCycleSbinVer)
                {
                    // sbinUpVerCount counts passes since the last device reply. sbinUpVer1 marks
                    // that the previous pass made progress, which exempts the next check from the
                    // attempt limit.
                    Boolean sbinUpVer1 = false;
                    int sbinUpVerCount = 0;
                    for (; ; sbinUpVerCount++)
                    {
                        // The worker gives up when the count reaches DeviceIOAttempts, unless that
                        // setting is -1 (no limit) or the last pass made progress. The
                        // for-increment also runs on continue. Example: with 3, failing passes at
                        // counts 0, 1 and 2 lead to a break at 3.
                        if (sbinUpVerCount >= Program.Config.DeviceIOAttempts && Program.Config.DeviceIOAttempts != -1 && !sbinUpVer1)
                        {
                            break;
                        }
                        // The exemption lasts only one pass, so it must be renewed by progress
                        // each time.
                        sbinUpVer1 = false;

                        if (!_thread.IsRun)
                        {
                            _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Операция прервана"));
                            break;
                        }
                        // Xmodem transfers use their own connection getter. Other transfers use
                        // the normal one.
                        if (sbin.IsXmodem)
                        {
                            _device = _model.GetDeviceConnectXmodem(_device);
                        }
                        else
                        {
                            _device = _model.GetDeviceConnect(_device);
                        }
                        if (_device == null)
                        {
                            _thread.RaiseCallbackAsync(new WriteSbinStatus(0, Attributes.ToText(_model.ConnectTyp) + "..."));
                            _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), _model.GetDeviceConnectNullReason()));
                            Thread.Sleep(500);
                            continue;
                        }
                        if (!_device.IsConnected)
                        {
                            // An Xmodem reconnect restarts from PacketNum -1 and asks the user to
                            // reset the device.
                            if (sbin.IsXmodem)
                            {
                                sbin.PacketNum = -1;
                                _thread.RaiseCallbackAsync(new WriteSbinStatus(0, Attributes.ToText(_model.ConnectTyp) + ", выполните сброс устройства..."));
                            }
                            else
                            {
                                _thread.RaiseCallbackAsync(new WriteSbinStatus(0, Attributes.ToText(_model.ConnectTyp) + "..."));
                            }
                            _device.Connect(_model.Typ, _model.Serial, _thread.EventInterruptThread);
                        }
                        if (!_device.IsConnected)
                        {
                            // The first failure shows only the error. Later failures add an
                            // attempt number, sbinUpVerCount+1.
                            if (sbinUpVerCount == 0)
                            {
                                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), _device.LastError.Message));
                            }
                            else
                            {
                                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), _device.LastError.Message + ", попыток: " + (sbinUpVerCount + 1).ToString()));
                            }
                            Thread.Sleep(500);
                            continue;
                        }

                        // Progress is PacketSize*PacketNum*100/Header.SoftSize, and the label
                        // shows PacketNum+2. Example: PacketSize 256, PacketNum 10 and SoftSize
                        // 5120 give 50%. At PacketNum 0 the value is 0, which OnThreadCallback
                        // shows as an indeterminate bar.
                        Byte[] sbinBlock = sbin.GetBlock();
                        _thread.RaiseCallbackAsync(new WriteSbinStatus(((((double)sbin.PacketSize) * ((double)sbin.PacketNum)) * 100) / ((double)sbin.Header.SoftSize), "Передача пакета: " + (sbin.PacketNum + 2)));
                        Byte[] recvBlock = _device.WriteSbinPacket(_adrTarget, sbinBlock);
                        if (recvBlock == null)
                        {
                            // Getting no reply counts as completion only when the block just sent
                            // was the last one. For any other block, the missing reply is a failed
                            // attempt.
                            if (sbin.IsLastBlock())
                            {
                                _allComplete = true;
                                break;
                            }
                            _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), _device.LastError.Message));
                            if ((_device != null) && (_device.IsConnected))
                            {
                                _device.DisconnectIfNotResponding();
                            }
                            Thread.Sleep(500);
                            continue;
                        }
                        // Any reply resets the attempt count, even one that reports an error.
                        sbinUpVerCount = 0;
                        SbinResult status = sbin.DecodeBlock(recvBlock);
                        // If NextBlock returns false there are no blocks left, so the update is
                        // complete. Otherwise the worker reports "OK" and marks progress.
                        if (status == SbinResult.BlockOk)
                        {
                            if (!sbin.NextBlock())
                            {
                                _allComplete = true;
                                break;
                            }
                            _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "OK"));
                            sbinUpVer1 = true;
                            continue;
                        }
                        // When the device reports an unknown version, or a wrong device for a
                        // Siberia model, a .sbinx file sets the flag that makes the outer loop
                        // retry with sbinVerMax+1. A .sbin file falls through to the generic error
                        // handling below.
                        if (status == SbinResult.UnknownVersion || (status == SbinResult.WrongDevice && _model.Typ == MirevelDeviceTyp.Siberia))
                        {
                            if (isSbinx)
                            {
                                sbinUpVerionError = true;
                                break;
                            }
                        }
                        // For this status the worker asks the user. Yes forces a base-version
                        // change and decodes the file again at the same ceiling, and an Xmodem
                        // link is disconnected so the transfer restarts. No cancels the write.
                        if (status == SbinResult.FwDirectoryContainsOldFirmware)
                        {
                            if (WindowMessageBox.ShowQuestion("Данное обновление ПО приведет к сбросу конфигурации прибора, при этом конфигурация в приложении сохранится, и ее можно будет записать в прибор. Продолжить?") == MessageBoxResult.Yes)
                            {
                                sbin.IsForceVerBaseChange = true;
                                isCycleSbinVer = sbin.DecodeFile(Program.Config.SbinPath, sbinVerMax);
                                if (!isCycleSbinVer)
                                {
                                    _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Файл ПО декодирован с ошибкой, запись ПО отменена."));
                                    break;
                                }
                                if ((sbin.IsXmodem) && (_device != null) && (_device.IsConnected))
                                {
                                    _device.Disconnect(false);
                                }
                            }
                            else
                            {
                                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Файл ПО отличается версией базы, запись ПО отменена по запросу."));
                                break;
                            }
                            // The restart counts as progress, so the attempt limit does not stop
                            // the next pass.
                            sbinUpVer1 = true;

                            continue;
                        }

                        // Any other status is reported as text. The worker drops an unresponsive
                        // connection, waits 500 ms and tries again, and the for-increment raises
                        // the count.
                        _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), Sbin.ResultToString(status)));
                        if ((_device != null) && (_device.IsConnected))
                        {
                            _device.DisconnectIfNotResponding();
                        }
                        Thread.Sleep(500);
                    }
                }
                // Only a version rejection of a .sbinx file repeats the outer loop. Every other
                // way out of the transfer ends here.
                if (!sbinUpVerionError)
                {
                    break;
                }
                sbinVerMax++;
            }
            // USB connections stay open after the run, while other connection types are
            // disconnected. Any device lock still held is released before the model lock.
            if (_device != null)
            {
                if ((_device.ConnectTyp != DeviceConnectTyp.Usb) && (_device.IsConnected))
                {
                    _device.Disconnect(false);
                }
                if (_device.IsLocked)
                {
                    _device.IsLocked = false;
                    Monitor.Exit(_device.Lock);
                }
            }
            _model.ModelUnlock();
            // On success the worker reports 100%. For every type except Pilot, Atol and Geliy it
            // then counts down 59 seconds while the device applies the update, and it sends a
            // final "OK" to Result.
            if (_allComplete)
            {
                _thread.RaiseCallbackAsync(new WriteSbinStatus(100, "Завершено"));
                //ждем сброса
                if (_model.Typ != MirevelDeviceTyp.Pilot && _model.Typ != MirevelDeviceTyp.Atol && _model.Typ != MirevelDeviceTyp.Geliy)
                {
                    for (int i = 59; i > 0; i--)
                    {
                        _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "Подождите " + i.ToString() + " сек., устройство обновляет ПО. Не выключайте питание."));
                        if (!_thread.IsRun)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
                _thread.RaiseCallbackAsync(new WriteSbinStatus((-1), "OK"));
            }
        }
    }

    /// <summary>
    /// Статус записи ПО
    /// </summary>
    public class WriteSbinStatus
    {
        /// <summary>
        /// Progress is a code: exactly -1 sends Message to Result only, 0 shows an indeterminate
        /// bar, and any other value is a percentage, as OnThreadCallback reads it.
        /// </summary>
        public Double Progress;
        public String Message;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="progress">Прогресс операции</param>
        /// <param name="message">Статусное сообщение</param>
        public WriteSbinStatus(Double progress, String message)
        {
            Progress = progress;
            Message = message;
        }
    }
}
