/*
 * Watches the USB bus for Mirevel devices on a worker thread and keeps a list of connected
 * devices. The constructor starts WorkThread, which wakes every 100 ms and calls ScheduleSearch.
 * On every fifth call ScheduleSearch lists the bus, compares the names with _listUsbDevices,
 * disconnects names that are gone, and connects new names or known names that are not yet
 * connected. A successful RaiseUsbConnect adds the device to Devices and raises Callback on the UI
 * dispatcher. Only StopThread ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SolteRex
{
    public class MirevelDeviceManagerUsb : ModuleBase
    {
        private const int TIME_SEARCH_USB = 500;
        private const int TIME_THREAD_POLL = 100;
        private const int ATTEMPTS_MAX_POLL = 3;

        /// <summary>
        /// -1 means not running (set in the constructor and on exit), 1 means the loop is running,
        /// and 0 means StopThread has asked it to stop; volatile makes each thread see the other's
        /// writes.
        /// </summary>
        private volatile int _run;
        private AutoResetEvent _event;
        private Thread _thread;
        private int _countUsbTimeSearch;
        /// <summary>
        /// _listUsbDevices tracks every name seen on the bus, connected or not, while _listDevices
        /// holds only connected devices and is changed on the worker thread.
        /// </summary>
        private List<UsbDeviceInfo> _listUsbDevices;
        private List<MirevelDeviceConnect> _listDevices;

        public List<MirevelDeviceConnect> Devices { get { return _listDevices; } }
        public UsbAuthType AuthorizationType { get; set; }

        private MirevelDeviceManagerUsbHandler _callback;

        /// <summary>
        /// Add and remove swap the delegate with Interlocked.CompareExchange and retry when another
        /// thread changed _callback between the read and the swap, so concurrent subscriptions are
        /// not lost and no lock is needed.
        /// </summary>
        public event MirevelDeviceManagerUsbHandler Callback
        {
            add
            {
                MirevelDeviceManagerUsbHandler handler2;
                MirevelDeviceManagerUsbHandler callback = _callback;
                do
                {
                    handler2 = callback;
                    MirevelDeviceManagerUsbHandler handler3 = (MirevelDeviceManagerUsbHandler)Delegate.Combine(handler2, value);
                    callback = System.Threading.Interlocked.CompareExchange<MirevelDeviceManagerUsbHandler>(ref this._callback, handler3, handler2);
                }
                while (callback != handler2);
            }
            remove
            {
                MirevelDeviceManagerUsbHandler handler2;
                MirevelDeviceManagerUsbHandler callback = _callback;
                do
                {
                    handler2 = callback;
                    MirevelDeviceManagerUsbHandler handler3 = (MirevelDeviceManagerUsbHandler)Delegate.Remove(handler2, value);
                    callback = System.Threading.Interlocked.CompareExchange<MirevelDeviceManagerUsbHandler>(ref this._callback, handler3, handler2);
                }
                while (callback != handler2);
            }
        }

        /// <summary>
        /// The thread starts before the constructor returns; _run stays -1 until WorkThread sets it
        /// to 1, and the first bus listing comes on the fifth wake-up.
        /// </summary>
        public MirevelDeviceManagerUsb(UsbAuthType authorizationType)
            : base(ModuleTyp.DeviceConnectManagerUsb, "ManUsb")
        {
            this.AuthorizationType = authorizationType;
            this._countUsbTimeSearch = TIME_SEARCH_USB;
            this._listUsbDevices = new List<UsbDeviceInfo>();
            this._listDevices = new List<MirevelDeviceConnect>();
            this._callback = null;
            this._run = -1;
            this._event = new AutoResetEvent(false);
            this._thread = new Thread(new ThreadStart(this.WorkThread)) { Name = "SolteRex.ConnectManagerUsb" };
            this._thread.Start();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the handlers on the UI thread and blocks the worker until they
        /// return, so the next scan waits for them. With no subscriber nothing is dispatched.
        /// </summary>
        private void RaiseEventCallback(bool isCreate, object data, UsbAuthType authMethod)
        {
            Action invoke = null;
            if (this._callback != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                if (invoke == null)
                {
                    invoke = delegate
                        {
                            this._callback(this, isCreate, data, authMethod);
                        };
                }
                dispatcher.Invoke(invoke, new object[0]);
            }
        }

        /// <summary>
        /// On success the device is added to _listDevices, the callback reports the authorization
        /// actually used, and IsConnected is set so that ScheduleSearch stops retrying. On failure
        /// IsConnected stays false and ScheduleSearch calls this again on a later listing.
        /// </summary>
        private void RaiseUsbConnect(UsbDeviceInfo usbInfo)
        {
            // The discovery is logged only on the first attempt for this entry.
            if (!usbInfo.HaveSeenBefore)
            {
                usbInfo.HaveSeenBefore = true;
                base.trace_NOTIFY("Найдено устройство " + usbInfo.ToString());
            }
            MirevelDeviceConnect client = null;
            // The HTTP protocol is tried first, and both the channel and the protocol must open.
            // If the channel opens but the protocol does not, the channel is closed before falling
            // back to a new connection.
            MirevelDeviceConnect info2 = new MirevelDeviceConnect(usbInfo.Name, "11111", MirevelDeviceTyp.Unknow, 0);
            ProtoHttp http = new ProtoHttp { Channel = info2.Channel };
            info2.Prot = http;
            if (http.Channel.Open())
            {
                if (!info2.Prot.Open())
                {
                    http.Channel.Close();
                }
                else
                {
                    client = info2;
                }
            }
            if (client == null)
            {
                client = new MirevelDeviceConnect(usbInfo.Name, "11111", MirevelDeviceTyp.Unknow, 0);
            }
            if (client.Prot is ProtoHttp)
            {
                base.trace_NOTIFY("Добавлено устройство (без авторизации) " + client.Version.Title);
                ((ChannelUsb)client.Channel).Traffic = MirevelUsbTraffic.Http;
                ProtoHttp prot = (ProtoHttp)client.Prot;
                // The version is a dot-separated text: "1.4.3" gives 1, 4, 3 and "2.1" gives 2, 1,
                // 0. A part that is not a number from 0 to 255 makes byte.Parse throw, and a
                // version with no dot fails at strArray[1].
                string[] strArray = prot.DeviceInfo.Version.Split(new char[] { '.' });
                int type = prot.DeviceInfo.Type;
                byte num2 = byte.Parse(strArray[0]);
                byte num3 = byte.Parse(strArray[1]);
                int num4 = byte.Parse((strArray.Length > 2) ? strArray[2] : "0");
                
                MirevelDeviceVersion numver = new MirevelDeviceVersion((MirevelDeviceTyp)type, num2, num3, (byte)num4, (byte)0x00);
                numver.Serial =(uint)prot.DeviceInfo.Serial;
                client.Version =numver;
                this._listDevices.Add(client);
                this.RaiseEventCallback(true, client, UsbAuthType.No);
                usbInfo.IsConnected = true;
            }
            else if ((this.AuthorizationType == UsbAuthType.Encrypted) || (this.AuthorizationType == UsbAuthType.EncryptedThenUnencrypted))
            {
                // Encrypted tries only the encrypted query. When that query fails,
                // EncryptedThenUnencrypted tries the unencrypted query and then the encrypted one
                // again, and reports Encrypted if the second attempt works and Unencrypted
                // otherwise.
                if (client.EncryptedVersion())
                {
                    base.trace_NOTIFY("Добавлено устройство (шифрованным типом авторизации) " + client.Version.Title);
                    this._listDevices.Add(client);
                    this.RaiseEventCallback(true, client, UsbAuthType.Encrypted);
                    usbInfo.IsConnected = true;
                }
                else if (this.AuthorizationType == UsbAuthType.EncryptedThenUnencrypted)
                {
                    if (client.UnencryptedVersion())
                    {
                        if (client.EncryptedVersion())
                        {
                            base.trace_NOTIFY("Добавлено устройство (шифрованным типом авторизации) " + client.Version.Title);
                            this._listDevices.Add(client);
                            this.RaiseEventCallback(true, client, UsbAuthType.Encrypted);
                            usbInfo.IsConnected = true;
                        }
                        else
                        {
                            base.trace_NOTIFY("Добавлено устройство (нешифрованным типом авторизации) " + client.Version.Title);
                            this._listDevices.Add(client);
                            this.RaiseEventCallback(true, client, UsbAuthType.Unencrypted);
                            usbInfo.IsConnected = true;
                        }
                    }
                    else if (usbInfo.RepeatingError != client.LastError.Message)
                    {
                        // An error is logged only when its message differs from the last one
                        // logged for this entry, so a device that keeps failing the same way is
                        // reported once rather than on every retry.
                        usbInfo.RepeatingError = client.LastError.Message;
                        base.trace_ERROR(string.Concat(new object[] { "Ошибка подключения устройства (нешифрованным типом авторизации) ", usbInfo.ToString(), ", ", client.LastError.Message }));
                    }
                }
                else if (usbInfo.RepeatingError != client.LastError.Message)
                {
                    usbInfo.RepeatingError = client.LastError.Message;
                    base.trace_ERROR(string.Concat(new object[] { "Ошибка подключения устройства (шифрованным типом авторизации) ", usbInfo.ToString(), ", ", client.LastError.Message }));
                }
            }
            else if (client.UnencryptedVersion())
            {
                base.trace_NOTIFY("Добавлено устройство (нешифрованным типом авторизации) " + client.Version.Title);
                this._listDevices.Add(client);
                this.RaiseEventCallback(true, client, UsbAuthType.Unencrypted);
                usbInfo.IsConnected = true;
            }
            else if (usbInfo.RepeatingError != client.LastError.Message)
            {
                usbInfo.RepeatingError = client.LastError.Message;
                base.trace_ERROR(string.Concat(new object[] { "Ошибка подключения устройства (нешифрованным типом авторизации) ", usbInfo.ToString(), ", ", client.LastError.Message }));
            }
        }

        /// <summary>
        /// Removes the first connected device whose channel LinkName equals the USB name and raises
        /// the callback with isCreate false; a device that never connected is only logged.
        /// </summary>
        private void RaiseUsbDisconnect(UsbDeviceInfo usbInfo)
        {
            base.trace_NOTIFY("Потеряно устройство " + usbInfo.ToString());
            MirevelDeviceConnect k = null;
            foreach (MirevelDeviceConnect info2 in this._listDevices)
            {
                if (info2.Channel.LinkName == usbInfo.Name)
                {
                    k = info2;
                    break;
                }
            }
            if (k != null)
            {
                base.trace_NOTIFY("Удалено устройство " + k.Version.Title);
                this._listDevices.Remove(k);
                this.RaiseEventCallback(false, k, UsbAuthType.No);
            }
        }

        /// <summary>
        /// Lists the bus only when the countdown reaches zero, which is 500 ms of 100 ms steps. In
        /// the first loop a missing name is disconnected and removed. A present but unconnected
        /// name is retried only after DecimationCounter exceeds DecimationCounterMax, and the
        /// counter then restarts at 0. With DecimationCounterMax 2 the counter goes 1, 2, 3 over
        /// three listings, and the third listing retries.
        /// </summary>
        private void ScheduleSearch()
        {
            this._countUsbTimeSearch -= TIME_THREAD_POLL;
            if (this._countUsbTimeSearch <= 0)
            {
                this._countUsbTimeSearch = TIME_SEARCH_USB;
                List<string> list = Hardware.GetListMirevelUsb();
                bool flag;
                do
                {
                    flag = false;
                    foreach (UsbDeviceInfo info in this._listUsbDevices)
                    {
                        bool flag2 = true;
                        foreach (string item in list)
                        {
                            if (info.Name == item)
                            {
                                flag2 = false;
                                if (info.IsConnected)
                                {
                                    break;
                                }
                                info.DecimationCounter++;
                                if (info.DecimationCounter <= info.DecimationCounterMax)
                                {
                                    break;
                                }
                                info.DecimationCounter = 0;
                                this.RaiseUsbConnect(info);
                                break;
                            }
                        }
                        if (flag2)
                        {
                            this.RaiseUsbDisconnect(info);
                            // Removing an item during foreach would make the enumerator throw, so
                            // the scan stops after one removal and the do-while restarts it until
                            // a pass removes nothing.
                            this._listUsbDevices.Remove(info);
                            flag = true;
                            break;
                        }
                    }
                }
                while (flag);
                // Names on the bus that have no entry yet are added and connected at once, without
                // waiting on DecimationCounter. The scan restarts after each addition, so a name
                // listed twice is added only once.
                bool flag3;
                do
                {
                    flag3 = false;
                    foreach (string id in list)
                    {
                        bool flag4 = false;
                        foreach (UsbDeviceInfo info3 in this._listUsbDevices)
                        {
                            if (info3.Name == id)
                            {
                                flag4 = true;
                                break;
                            }
                        }
                        if (!flag4)
                        {
                            UsbDeviceInfo usbInfo = new UsbDeviceInfo(id);
                            this._listUsbDevices.Add(usbInfo);
                            this.RaiseUsbConnect(usbInfo);
                            flag3 = true;
                            break;
                        }
                    }
                }
                while (flag3);
            }
        }

        /// <summary>
        /// WaitOne returns after 100 ms, or at once when StopThread sets the event; _run is checked
        /// on each pass and set to -1 on exit so that StopThread can see the loop has finished.
        /// </summary>
        private void WorkThread()
        {
            this._run = 1;
            while (this._run > 0)
            {
                this._event.WaitOne(TIME_THREAD_POLL);
                this.ScheduleSearch();
            }
            this._run = -1;
        }

        /// <summary>
        /// Does nothing when _run is -1. Otherwise it asks the loop to stop and checks _run up to
        /// 30 times at 100 ms intervals, about 3 s. If _run is still not -1, the thread is aborted,
        /// any signal left unconsumed is cleared, _run is forced to -1 and an error is logged.
        /// </summary>
        public void StopThread()
        {
            if (this._run != -1)
            {
                this._run = 0;
                this._event.Set();
                int num = 30;
                int num2 = 0;
                while (num2 < num)
                {
                    Thread.Sleep(TIME_THREAD_POLL);
                    if (this._run == -1)
                    {
                        break;
                    }
                    num2++;
                }
                if (num2 >= num)
                {
                    this._thread.Abort();
                    this._event.Reset();
                    this._run = -1;
                    base.trace_ERROR("Истек период ожидания завершения потока " + this._thread.Name);
                }
            }
        }
    }
}
