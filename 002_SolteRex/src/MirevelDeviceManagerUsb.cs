/*
 * Checks the list of USB device names every 500 ms from a background worker, tracks each name in a
 * UsbDeviceInfo entry and tries to open a device connection for names not yet connected. Additions
 * and removals are reported to subscribers on the WPF dispatcher thread. A connection attempt
 * first tries an HTTP protocol without authorization. If that fails, it falls back to encrypted
 * and/or unencrypted version exchange, as AuthorizationType selects. Entries whose name vanishes
 * from the hardware list are removed, and their connection is dropped from Devices. Retries on
 * names that stay unconnected are spaced by each entry's decimation counter, and an identical
 * error repeated by the same entry is logged only once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace SolteRex
{
    public class MirevelDeviceManagerUsb : ModuleBase
    {
        private const int TIME_SEARCH_USB = 500;
        private const int TIME_THREAD_POLL = 100;

        /// <summary>
        /// Worker state: -1 not running, 1 running, 0 stop requested; volatile so each thread sees
        /// the other's writes.
        /// </summary>
        private volatile int _run;
        private AutoResetEvent _event;
        private Thread _thread;
        private int _countUsbTimeSearch;
        /// <summary>
        /// One entry per device name seen; an entry is kept even when connecting fails, so its
        /// retry counter and last error survive between intervals.
        /// </summary>
        private List<UsbDeviceInfo> _listUsbDevices;
        private List<MirevelDeviceConnect> _listDevices;

        public List<MirevelDeviceConnect> Devices
        {
            get { return _listDevices; }
        }

        /// <summary>
        /// Read on each connection attempt, so a change applies from the next attempt on.
        /// </summary>
        public UsbAuthType AuthorizationType
        {
            get;
            set;
        }

        public event MirevelDeviceManagerUsbHandler Callback;

        public MirevelDeviceManagerUsb(UsbAuthType authorizationType)
            : base(ModuleTyp.DeviceConnectManagerUsb, "ManUsb")
        {
            AuthorizationType = authorizationType;

            _countUsbTimeSearch = TIME_SEARCH_USB;

            _listUsbDevices = new List<UsbDeviceInfo>();
            _listDevices = new List<MirevelDeviceConnect>();

            Callback = null;

            _run = -1;
            _event = new AutoResetEvent(false);
            _thread = new Thread(WorkThread);
            _thread.Name = "SolteRex.ConnectManagerUsb";
            _thread.Start();
        }

        /// <summary>
        /// Runs the handlers synchronously on the dispatcher; unlike the TCP manager, no try/catch
        /// wraps the call, so a handler exception comes back out of Invoke.
        /// </summary>
        private void RaiseEventCallback(bool isCreate, object data, UsbAuthType authMethod)
        {
            if (Callback != null)
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    Callback(this, isCreate, data, authMethod);
                }));
            }
        }

        /// <summary>
        /// The found message is logged once per entry, though this method runs again on every
        /// retry.
        /// </summary>
        private void RaiseUsbConnect(UsbDeviceInfo usb)
        {
            if (usb.HaveSeenBefore == false)
            {
                usb.HaveSeenBefore = true;
                trace_NOTIFY("Найдено устройство " + usb.ToString());
            }

            bool isConnected = false;
            MirevelDeviceConnect stsConnect = null;
            //пробуем без auth - для старых видов устройств
            MirevelDeviceConnect stsConnectTemp = new MirevelDeviceConnect(usb.Name, "11111", MirevelDeviceTyp.Unknow, 0);
            ProtoHttp protocol = new ProtoHttp();
            protocol.Channel = stsConnectTemp.Channel;
            stsConnectTemp.Prot = protocol;
            if (protocol.Channel.Open())
            {
                if (stsConnectTemp.Prot.Open())
                {
                    isConnected = true;
                    stsConnect = stsConnectTemp;
                }
                else
                {
                    protocol.Channel.Close(); //возможно с закрытыми каналами не будет работать протоколы
                }
            }
            if (isConnected == false)
            {
                // After a failed HTTP attempt, a new connection is built so the authorization
                // branches start from the constructor's state and not from the one the HTTP
                // attempt changed.
                stsConnect = new MirevelDeviceConnect(usb.Name, "11111", MirevelDeviceTyp.Unknow, 0);
            }


            if (stsConnect.Prot is ProtoHttp)
            {
                trace_NOTIFY("Добавлено устройство (без авторизации) " + stsConnect.Version.Title);

                (stsConnect.Channel as ChannelUsb).Traffic = MirevelUsbTraffic.Http;
                ProtoHttp protoHttp = (ProtoHttp)stsConnect.Prot;
                // Example: "2.5" gives 2, 5, 0 and "2.5.1" gives 2, 5, 1; a part that is not a
                // number from 0 to 255 makes Byte.Parse throw, and a string with no dot makes
                // parts[1] throw.
                String[] parts = protoHttp.DeviceInfo.Version.Split('.');
                MirevelDeviceVersion ver = new MirevelDeviceVersion((MirevelDeviceTyp)protoHttp.DeviceInfo.Type, Byte.Parse(parts[0]), Byte.Parse(parts[1]), (parts.Length > 2) ? Byte.Parse(parts[2]) : Byte.Parse("0"), 0, 0, 0, 0);
                ver.Serial = (uint)protoHttp.DeviceInfo.Serial;
                stsConnect.Version = ver;
                _listDevices.Add(stsConnect);
                RaiseEventCallback(true, stsConnect, UsbAuthType.No);

                // IsConnected makes ScheduleSearch skip this entry until its name vanishes from
                // the hardware list.
                usb.IsConnected = true;
            }
            else
            {
                // Both encrypted modes try EncryptedVersion first; only EncryptedThenUnencrypted
                // goes on to the unencrypted fallback.
                if (AuthorizationType == UsbAuthType.Encrypted || AuthorizationType == UsbAuthType.EncryptedThenUnencrypted)
                {

                    if (stsConnect.EncryptedVersion())
                    {
                        trace_NOTIFY("Добавлено устройство (шифрованным типом авторизации) " + stsConnect.Version.Title);

                        _listDevices.Add(stsConnect);
                        RaiseEventCallback(true, stsConnect, UsbAuthType.Encrypted);

                        usb.IsConnected = true;
                    }
                    else if (AuthorizationType == UsbAuthType.EncryptedThenUnencrypted)
                    {
                        // In the fallback, a successful unencrypted exchange is followed by one
                        // more encrypted try; success there is reported as Encrypted, otherwise
                        // the device is added as Unencrypted.
                        if (stsConnect.UnencryptedVersion())
                        {
                            if (stsConnect.EncryptedVersion())
                            {
                                trace_NOTIFY("Добавлено устройство (шифрованным типом авторизации) " + stsConnect.Version.Title);

                                _listDevices.Add(stsConnect);
                                RaiseEventCallback(true, stsConnect, UsbAuthType.Encrypted);

                                usb.IsConnected = true;
                            }
                            else
                            {
                                trace_NOTIFY("Добавлено устройство (нешифрованным типом авторизации) " + stsConnect.Version.Title);

                                _listDevices.Add(stsConnect);
                                RaiseEventCallback(true, stsConnect, UsbAuthType.Unencrypted);

                                usb.IsConnected = true;
                            }
                        }
                        else if (usb.RepeatingError != stsConnect.LastError.Message)
                        {
                            // Logs only when the message differs from the last one stored for this
                            // entry, so a device that fails the same way on every retry writes one
                            // line.
                            usb.RepeatingError = stsConnect.LastError.Message;
                            trace_ERROR("Ошибка подключения устройства (нешифрованным типом авторизации) " + usb.ToString() + ", " + stsConnect.LastError.Message);
                        }
                    }
                    else if (usb.RepeatingError != stsConnect.LastError.Message)
                    {
                        usb.RepeatingError = stsConnect.LastError.Message;
                        trace_ERROR("Ошибка подключения устройства (шифрованным типом авторизации) " + usb.ToString() + ", " + stsConnect.LastError.Message);
                    }

                }
                else
                {
                    // Any other AuthorizationType, such as No or Unencrypted, uses the unencrypted
                    // exchange only.
                    if (stsConnect.UnencryptedVersion())
                    {
                        trace_NOTIFY("Добавлено устройство (нешифрованным типом авторизации) " + stsConnect.Version.Title);

                        _listDevices.Add(stsConnect);
                        RaiseEventCallback(true, stsConnect, UsbAuthType.Unencrypted);

                        usb.IsConnected = true;
                    }
                    else if (usb.RepeatingError != stsConnect.LastError.Message)
                    {
                        usb.RepeatingError = stsConnect.LastError.Message;
                        trace_ERROR("Ошибка подключения устройства (нешифрованным типом авторизации) " + usb.ToString() + ", " + stsConnect.LastError.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Matches the channel's LinkName against the USB name; removal is always reported with
        /// UsbAuthType.No, whatever method connected the device.
        /// </summary>
        private void RaiseUsbDisconnect(UsbDeviceInfo usb)
        {
            trace_NOTIFY("Потеряно устройство " + usb.ToString());

            MirevelDeviceConnect stsConnect = null;
            foreach (MirevelDeviceConnect stsConnectTemp in _listDevices)
            {
                if (stsConnectTemp.Channel.LinkName == usb.Name)//найден необходимый
                {
                    stsConnect = stsConnectTemp;
                    break;
                }
            }
            if (stsConnect != null)
            {
                trace_NOTIFY("Удалено устройство " + stsConnect.Version.Title);

                _listDevices.Remove(stsConnect);
                RaiseEventCallback(false, stsConnect, UsbAuthType.No);
            }
        }

        /// <summary>
        /// Reads the hardware name list once per interval, and both passes below work on that one
        /// snapshot.
        /// </summary>
        private void ScheduleSearch()
        {
            _countUsbTimeSearch -= TIME_THREAD_POLL;
            if (_countUsbTimeSearch <= 0)           //истек интервал
            {
                _countUsbTimeSearch = TIME_SEARCH_USB;

                //из списка usb определяем сами
                List<String> listUsb = Hardware.GetListMirevelUsb();

                //проверка разорванных соединений
                bool isFound;
                // The foreach stops after one removal because the list changed; the do-loop
                // repeats until a pass removes nothing.
                do
                {
                    isFound = false;
                    foreach (UsbDeviceInfo usbTemp in _listUsbDevices)
                    {
                        bool isMissed = true;
                        foreach (string nameTemp in listUsb)
                        {
                            if (usbTemp.Name == nameTemp)
                            {
                                isMissed = false;

                                // A connected entry only needs to be confirmed present, so
                                // counting and reconnecting are skipped.
                                if (usbTemp.IsConnected)
                                    break;//уже есть такое соединение

                                // With DecimationCounterMax equal to n, the counter goes from 0 up
                                // to n+1 before a retry fires and resets it, so an unconnected
                                // device is retried every n+1 intervals, for example every 1.5 s
                                // when n is 2.
                                usbTemp.DecimationCounter++;
                                if (usbTemp.DecimationCounter > usbTemp.DecimationCounterMax)
                                {
                                    usbTemp.DecimationCounter = 0;

                                    //найден новый usb Mirevel - надо подключиться
                                    RaiseUsbConnect(usbTemp);
                                }
                                break;
                            }
                        }
                        if (isMissed == true) //соединения лишились
                        {
                            RaiseUsbDisconnect(usbTemp);
                            _listUsbDevices.Remove(usbTemp);

                            isFound = true;
                            break;
                        }
                    }
                }
                while (isFound);

                //проверка новых соединений
                do
                {
                    // Each pass adds at most one new name and rescans; a name listed twice gets
                    // one entry. A new entry connects at once, without waiting on its decimation
                    // counter.
                    isFound = false;
                    foreach (string nameTemp in listUsb)
                    {
                        bool isFoundCurr = false;
                        foreach (UsbDeviceInfo usbTemp in _listUsbDevices)
                        {
                            if (usbTemp.Name == nameTemp)
                            {
                                isFoundCurr = true;
                                break;
                            }
                        }
                        if (isFoundCurr == false)
                        {
                            UsbDeviceInfo usbNew = new UsbDeviceInfo(nameTemp);
                            _listUsbDevices.Add(usbNew);
                            RaiseUsbConnect(usbNew);
                            isFound = true;
                            break;
                        }
                    }
                }
                while (isFound);
            }
        }

        /// <summary>
        /// Same loop as the TCP manager but with no listener to stop and no ping step.
        /// </summary>
        private void WorkThread()
        {
            _run = 1;

            //обработка
            while (_run > 0)
            {
                _event.WaitOne(TIME_THREAD_POLL);

                ScheduleSearch();
            }
            _run = -1;
        }

        /// <summary>
        /// Polls every 100 ms up to 30 times (about 3 s) for the worker to reach -1, else aborts
        /// it, forces -1 and logs the timeout.
        /// </summary>
        public void StopThread()
        {
            if (_run != -1)
            {
                _run = 0;
                _event.Set();

                //ожидания останова потока
                int count = 30;
                int iCount;
                for (iCount = 0; iCount < count; iCount++)
                {
                    Thread.Sleep(TIME_THREAD_POLL);
                    if (_run == -1)
                        break;
                }

                //если не удалось доджаться останова потока по 'Friendly', то пробуем грубо завершить
                if (iCount >= count)
                {
                    _thread.Abort();
                    _event.Reset();
                    _run = -1;

                    trace_ERROR("Истек период ожидания завершения потока " + _thread.Name);
                }
            }
        }
    }
}
