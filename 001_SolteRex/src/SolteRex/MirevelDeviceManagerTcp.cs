/*
 * Accepts incoming TCP connections from devices and keeps Devices in step with them from one
 * background thread started by the constructor. Each loop waits up to 100 ms on _event, runs
 * ScheduleSearch, then SchedulePingReplyAndRemoteDisconnect. The search drops sockets no longer
 * connected and accepts one pending connection, which RaiseTcpConnect probes before listing it.
 * Each add or removal is reported through Callback on the WPF dispatcher thread. StopThread ends
 * the loop, waiting about 3 seconds before aborting it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Windows.Threading;
using System.Windows;
using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>
    /// isCreate is true with the added MirevelDeviceConnect, or false with the removed one.
    /// </summary>
    public delegate void MirevelDeviceManagerTcpHandler(MirevelDeviceManagerTcp sender, bool isCreate, object data);

    public class MirevelDeviceManagerTcp : ModuleBase
    {
        private const int TIME_SEARCH_TCP = 500;
        const int TIME_PING_TCP = 5000;

        const int TIME_THREAD_POLL = 100;

        const int INCOMING_CONNECTIONS_LIMIT = 10;

        /// <summary>
        /// Thread state: -1 not running, 1 running, 0 stop requested. It is volatile because
        /// StopThread polls it from another thread.
        /// </summary>
        volatile int _run;
        /// <summary>
        /// StopThread sets this so the worker's timed wait ends early instead of running out the
        /// full 100 ms.
        /// </summary>
        AutoResetEvent _event;
        Thread _thread;
        int _countTcpTimeSearch;
        /// <summary>
        /// Holds accepted sockets, checked each search for lost connections. _listDevices receives
        /// only those whose probe succeeded.
        /// </summary>
        List<Socket> _listTcpDevices;
        List<MirevelDeviceConnect> _listDevices;
        TcpListener _server;

        public event MirevelDeviceManagerTcpHandler Callback;
        public List<MirevelDeviceConnect> Devices { get { return _listDevices; } }

        public MirevelDeviceManagerTcp(int portToListen) : base(ModuleTyp.DeviceConnectManagerTcp, "ManTcp")
        {
            _countTcpTimeSearch = TIME_SEARCH_TCP;
            _listTcpDevices = new List<System.Net.Sockets.Socket>();
            _listDevices = new List<MirevelDeviceConnect>();
            Callback = null;
            _server = new TcpListener(IPAddress.Any, portToListen);
            // The listener starts here, before the thread, with a backlog of 10 queued
            // connections, so a bind failure surfaces from the constructor.
            _server.Start(INCOMING_CONNECTIONS_LIMIT);

            _run = -1;
            _event = new AutoResetEvent(false);
            _thread = new Thread(WorkThread);
            _thread.Name = "SolteRex.ConnectManagerTcp";
            _thread.Start();
        }


        private void RaiseEventCallback(bool isCreate, object data)
        {
            if (this.Callback != null)
            {
                // Invoke is synchronous, so the worker thread waits until the UI thread has run
                // the handlers.
                Application.Current.Dispatcher.Invoke(new Action(() => this.Callback(this, isCreate, data)));
            }
        }

        private void RaiseTcpConnect(System.Net.Sockets.Socket tcpSocket)
        {
            trace_NOTIFY("Найдено устройство " + tcpSocket.ToString());

            MirevelDeviceConnect mirevelDevice = new MirevelDeviceConnect(tcpSocket, "11111", MirevelDeviceTyp.Unknow, 0);

            // Opens and closes the device once to check that it answers; only then is it listed
            // and announced.
            if (mirevelDevice.Connect(MirevelDeviceTyp.Unknow, 0, null)) {
                mirevelDevice.Disconnect(false);
                trace_NOTIFY("Добавлено устройство " + mirevelDevice.Version.Title);
                _listDevices.Add(mirevelDevice);
                // Актуализируем список устройств
                RaiseEventCallback(true, mirevelDevice);
            }
            else {
                trace_ERROR("Ошибка подключения устройства " + tcpSocket.ToString() + ", " + mirevelDevice.LastError.Message);
                // Порт должен быть закрыт здесь, т.к. ошибка после Accept
                tcpSocket.Close();
            }
        }

        private void RaiseTcpDisconnect(System.Net.Sockets.Socket tcpSocket)
        {
            trace_NOTIFY("Потеряно устройство " + tcpSocket.ToString());
            // Таймаут связи - вынимали кабель? Или - связь была, выключили - нет
            //  итак, находим в списке устройств и удаляем можно обеспортить, т.к. если устройство будет подключалось - устройтво само позвонит
            MirevelDeviceConnect device = null;
            foreach (MirevelDeviceConnect dev in _listDevices) {
                // Matches by reference the socket that the device's ChannelTcp accepted. A socket
                // whose probe failed has no device, so nothing is removed or announced.
                if ((dev.Channel as ChannelTcp).SocketAccepted == tcpSocket) {
                    device = dev;
                    break;
                }
            }
            if (device != null) {
                trace_NOTIFY("Удалено устройство " + device.Version.Title);
                _listDevices.Remove(device);
                // Актуализируем список устройств
                RaiseEventCallback(false, device);
            }
        }

        private void ScheduleSearch()
        {
            // Starting from 500 and stepping 100, the count reaches 0 on every fifth poll, about
            // every 500 ms plus the time the work takes.
            _countTcpTimeSearch -= TIME_THREAD_POLL;
            if (_countTcpTimeSearch <= 0) {
                _countTcpTimeSearch = TIME_SEARCH_TCP;

                // Поиск и дисконнект
                bool wasDisconnect;
                do {
                    wasDisconnect = false;
                    // Each removal breaks out of the foreach because changing a List during
                    // enumeration throws. The do-while rescans until a full pass finds no lost
                    // socket.
                    foreach (Socket socket in _listTcpDevices) {
                        if (!socket.Connected) {
                            RaiseTcpDisconnect(socket);
                            _listTcpDevices.Remove(socket);
                            wasDisconnect = true;
                            break;
                        }
                    }
                 } while (wasDisconnect);

                // Поиск и коннект
                if (_server.Pending()) {
                    // Pending was checked first, so AcceptSocket does not block; at most one
                    // connection is taken per search.
                    Socket socket = _server.AcceptSocket();
                    _listTcpDevices.Add(socket);
                    RaiseTcpConnect(socket);
                }
            }

        }

        private void SchedulePingReplyAndRemoteDisconnect()
        {
            foreach (MirevelDeviceConnect device in _listDevices) {
                // TryEnter skips a device whose lock another thread holds and retries it on the
                // next poll, instead of stalling the loop.
                if (Monitor.TryEnter(device.Lock)) {
                    try {
                        if (device.IsGprsIncoming()) {
                            ProtoMsrv g = device.Prot as ProtoMsrv;
                            // Answers a flagged ping once and clears the flag, so later polls do
                            // not send again.
                            if (g != null && g.IsReplyPing) {
                                g.SendTestAck();
                                g.IsReplyPing = false;
                            }
                        }

                        ChannelTcp chTcp = device.Channel as ChannelTcp;
                        if (chTcp != null && chTcp.IsClosedByRemote) {
                            device.Disconnect(true);
                            chTcp.IsClosedByRemote = false;
                        }
                    }
                    finally {
                        Monitor.Exit(device.Lock);
                    }
                }
            }
        }

        private void WorkThread()
        {
            _run = 1;

            while (_run > 0) {
                _event.WaitOne(TIME_THREAD_POLL);

                ScheduleSearch();

                // Прослушка подключенных клиентов
                SchedulePingReplyAndRemoteDisconnect();
            }

            // Reached once _run drops to 0. The listener stops before _run becomes -1, which
            // StopThread waits to see.
            _server.Stop(); // Close Connection
            _run = -1;
        }

        public void StopThread()
        {
            if (_run != -1) {
                _run = 0;
                _event.Set();

                bool isWaitSuccessful = false;
                int totalMs = 3 * 1000;
                // 3000 / 100 = 30 sleeps of 100 ms, about 3 seconds in all.
                int waitMs = totalMs / TIME_THREAD_POLL;

                for (int timeCounter = 0; timeCounter < waitMs; timeCounter++) {
                    Thread.Sleep(TIME_THREAD_POLL);
                    if (_run == -1) {
                        isWaitSuccessful = true;
                        break;
                    }
                }

                if (!isWaitSuccessful) {
                    trace_ERROR("Истек период ожидания завершения потока " + _thread.Name);
                    // If the worker has not reported -1 by then, it is aborted and the state
                    // reset, so a later StopThread returns at once.
                    _thread.Abort();
                    _event.Reset();
                    _run = -1;
                }
            }
        }
    }
}
