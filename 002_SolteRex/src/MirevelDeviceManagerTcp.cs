/*
 * Accepts incoming TCP connections on one port and keeps a list of device connections for the
 * sockets whose protocol handshake succeeds, reporting each addition and removal to subscribers on
 * the WPF dispatcher thread. The constructor starts the listener and then a background worker. On
 * each pass the worker waits up to 100 ms on an event and runs two steps. The search step does its
 * work every 500 ms: it drops sockets that lost their connection and accepts at most one pending
 * socket. The ping step answers pending acknowledgements and handles remote closes for every
 * connection. Devices returns the same list the worker adds to and removes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;

namespace SolteRex
{
    public class MirevelDeviceManagerTcp : ModuleBase
    {
        /// <summary>
        /// Search period in ms; ScheduleSearch subtracts TIME_THREAD_POLL from a counter each pass,
        /// so the socket checks run on every fifth pass.
        /// </summary>
        private const int TIME_SEARCH_TCP = 500;
        private const int TIME_PING_TCP = 5000;
        private const int TIME_THREAD_POLL = 100;
        /// <summary>
        /// Backlog given to TcpListener.Start: the most connections the OS queues before
        /// AcceptSocket takes them.
        /// </summary>
        private const int INCOMING_CONNECTIONS_LIMIT = 10;

        /// <summary>
        /// Worker state: -1 not running, 1 running, 0 stop requested; volatile so each thread reads
        /// the other's latest write.
        /// </summary>
        private volatile int _run;
        /// <summary>
        /// StopThread sets it to end the worker's 100 ms wait early instead of waiting out the
        /// timeout.
        /// </summary>
        private AutoResetEvent _event;
        private Thread _thread;
        private int _countTcpTimeSearch;
        /// <summary>
        /// Every accepted socket, kept apart from _listDevices: a socket whose handshake failed is
        /// closed but stays here until its Connected turns false.
        /// </summary>
        private List<Socket> _listTcpDevices;
        private List<MirevelDeviceConnect> _listDevices;
        private TcpListener _server;

        public List<MirevelDeviceConnect> Devices
        {
            get { return _listDevices; }
        }

        public event MirevelDeviceManagerTcpHandler Callback;

        /// <summary>
        /// Listens on all interfaces; if the port is already in use, TcpListener.Start throws and
        /// no worker thread is created.
        /// </summary>
        public MirevelDeviceManagerTcp(int portToListen)
            : base(ModuleTyp.DeviceConnectManagerTcp, "ManTcp")
        {
            _countTcpTimeSearch = TIME_SEARCH_TCP;
            _listTcpDevices = new List<Socket>();
            _listDevices = new List<MirevelDeviceConnect>();
            Callback = null;

            _server = new TcpListener(IPAddress.Any, portToListen);
            _server.Start(INCOMING_CONNECTIONS_LIMIT);

            // Stays -1 until the worker thread itself sets 1 at its start.
            _run = -1;
            _event = new AutoResetEvent(false);
            _thread = new Thread(WorkThread);
            _thread.Name = "SolteRex.ConnectManagerTcp";
            _thread.Start();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the worker waits until every handler returns;
        /// handler exceptions are swallowed and do not reach the worker loop.
        /// </summary>
        private void RaiseEventCallback(bool isCreate, object data)
        {
            if (Callback != null)
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    try
                    {
                        Callback(this, isCreate, data);
                    }
                    catch (System.Exception)
                    {
                    }
                }));
            }
        }

        /// <summary>
        /// On a successful Connect the connection is added and announced with isCreate true; on
        /// failure the socket is closed and no connection object is kept.
        /// </summary>
        private void RaiseTcpConnect(Socket tcpSocket)
        {
            trace_NOTIFY("Найдено устройство " + tcpSocket.ToString());

            MirevelDeviceConnect stsConnect = new MirevelDeviceConnect(tcpSocket, "11111", MirevelDeviceTyp.Unknow, 0);

            bool isConnect = stsConnect.Connect(MirevelDeviceTyp.Unknow, 0, null);
            if (isConnect)
            {
                stsConnect.Disconnect(false);

                trace_NOTIFY("Добавлено устройство " + stsConnect.Version.Title);

                _listDevices.Add(stsConnect);
                RaiseEventCallback(true, stsConnect);
            }
            else
            {
                trace_ERROR("Ошибка подключения устройства " + tcpSocket.ToString() + ", " + stsConnect.LastError.Message);

                tcpSocket.Close(); //без работающего протокола - данный сокет не нужен
            }
        }

        /// <summary>
        /// Matches by reference against the socket each ChannelTcp accepted; a socket whose
        /// handshake failed has no entry, so nothing is raised for it.
        /// </summary>
        private void RaiseTcpDisconnect(Socket tcpSocket)
        {
            trace_NOTIFY("Потеряно устройство " + tcpSocket.ToString());

            MirevelDeviceConnect stsConnect = null;
            foreach (MirevelDeviceConnect stsConnectTemp in _listDevices)
            {
                if ((stsConnectTemp.Channel as ChannelTcp).SocketAccepted == tcpSocket)//найден необходимый
                {
                    stsConnect = stsConnectTemp;
                    break;
                }
            }
            if (stsConnect != null)
            {
                trace_NOTIFY("Удалено устройство " + stsConnect.Version.Title);

                _listDevices.Remove(stsConnect);
                RaiseEventCallback(false, stsConnect);
            }
        }

        /// <summary>
        /// Calls Disconnect(true) on each connection but leaves them in the list and raises no
        /// callback.
        /// </summary>
        public void CloseAllConnections()
        {
            foreach (MirevelDeviceConnect stsConnect in _listDevices)
            {
                stsConnect.Disconnect(true);
            }
        }

        /// <summary>
        /// Example: the counter starts at 500 and drops 100 per call, reaching 0 on the fifth call,
        /// which runs the checks and resets it to 500.
        /// </summary>
        private void ScheduleSearch()
        {
            _countTcpTimeSearch -= TIME_THREAD_POLL;
            if (_countTcpTimeSearch <= 0)         //истек интервал
            {
                _countTcpTimeSearch = TIME_SEARCH_TCP;

                //проверка разорванных соединений
                bool isFound;
                // The foreach stops after one removal because changing the list invalidates its
                // enumerator; the do-loop restarts until a full pass finds no dropped socket.
                do
                {
                    isFound = false;
                    foreach (System.Net.Sockets.Socket socketTcp in _listTcpDevices)
                    {
                        if (socketTcp.Connected == false) //соединения лишились
                        {
                            RaiseTcpDisconnect(socketTcp);
                            _listTcpDevices.Remove(socketTcp);

                            isFound = true;
                            break;
                        }
                    }
                }
                while (isFound);

                //проверка новых соединений
                if(_server.Pending())
                {
                    // Pending guards the accept so AcceptSocket never blocks the worker; a second
                    // waiting client is taken in a later interval.
                    Socket newSocket = _server.AcceptSocket();
                    _listTcpDevices.Add(newSocket);
                    RaiseTcpConnect(newSocket);
                }
            }
        }

        /// <summary>
        /// Runs on every pass. TryEnter skips a connection whose Lock another thread holds, so the
        /// worker never blocks on it; that connection is retried on the next pass.
        /// </summary>
        private void SchedulePingReplyAndRemoteDisconnect()
        {
            foreach (MirevelDeviceConnect stsConnect in _listDevices)
            {
                if (Monitor.TryEnter(stsConnect.Lock))
                {
                    try
                    {
                        if (stsConnect.IsGprsIncoming())
                        {
                            ProtoMsrv prot = stsConnect.Prot as ProtoMsrv;
                            if (prot != null)
                            {
                                // Each reply flag is cleared only after its acknowledgement is
                                // sent, so each request set on the protocol is answered once.
                                if (prot.IsReplyPing)
                                {
                                    prot.SendTestAck();
                                    prot.IsReplyPing = false;
                                }
                                if (prot.IsReplyRecord)
                                {
                                    prot.SendRecordAck(new byte[1] { 0 });
                                    prot.IsReplyRecord = false;
                                }
                            }
                        }

                        //проверка disconnect
                        ChannelTcp channelTcp = stsConnect.Channel as ChannelTcp;
                        if (channelTcp != null)
                        {
                            // The flag is cleared after Disconnect so a single remote close is
                            // handled once.
                            if (channelTcp.IsClosedByRemote)
                            {
                                stsConnect.Disconnect(true);
                                channelTcp.IsClosedByRemote = false;
                            }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(stsConnect.Lock);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the listener only after the loop ends, then sets -1, the value StopThread polls
        /// for.
        /// </summary>
        private void WorkThread()
        {
            _run = 1;

            //обработка
            while (_run > 0)
            {
                _event.WaitOne(TIME_THREAD_POLL);

                ScheduleSearch();
                SchedulePingReplyAndRemoteDisconnect();
            }
            _server.Stop();
            _run = -1;
        }

        /// <summary>
        /// Signals, then polls every 100 ms up to 30 times (about 3 s); if the worker has not
        /// reached -1 by then, the thread is aborted and the state forced to -1.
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
                    trace_ERROR("Истек период ожидания завершения потока " + _thread.Name);
                    _thread.Abort();
                    _event.Reset();
                    _run = -1;
                }
            }
        }
    }
}
