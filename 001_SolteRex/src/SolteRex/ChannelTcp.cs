/*
 * Runs a TCP link that either dials IP:Port itself or reuses a socket handed in through
 * SocketAccepted, then receives continuously in the background. OnOpen connects asynchronously,
 * waits on _tcpConnectedEvent (set by socketEventArg_Completed) while polling EventInterrupt, and
 * then starts the first BeginReceive. ReadCallback passes each received chunk to NotifyReceived
 * and RaiseDataReceived, then re-arms itself with the same SocketPacket, so one receive is always
 * pending while the link is up. OnClose and ReadCallback share _isClosing as a handshake: closing
 * sets it, and the receive that fails with ObjectDisposedException clears it, which tells OnClose
 * the read loop has stopped.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;

namespace SolteRex
{
    public class ChannelTcp: LinkBase
    {
        #region Types

        /// <summary>
        /// Async state for BeginReceive: pairs the socket with the 8192-byte buffer that each
        /// ReadCallback refills, so one packet is reused for the whole life of the connection.
        /// </summary>
        public class SocketPacket
        {
            public Socket workSocket;
            public byte[] buffer = new byte[8192];
        }

        #endregion

        #region Private fileds

        private Socket _socket;
        private Socket _socketAccepted;

        private string _ip;
        private int _port;
        /// <summary>
        /// Set by OnClose and cleared by ReadCallback once the pending receive sees the disposed
        /// socket; OnClose polls it to know that reading has ended.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Manual-reset event that bridges the async connect back to the blocking OnOpen; it is
        /// reset before each connect attempt.
        /// </summary>
        private ManualResetEvent _tcpConnectedEvent;
  

        #endregion

        #region Public properties

        public string IP { get { return _ip; } set { _ip = value; } }
        public int Port { get { return _port; } set { _port = value; } }
        /// <summary>
        /// Setting this also replaces _socket, so the next OnOpen skips the outgoing connect and
        /// receives on this socket directly.
        /// </summary>
        public Socket SocketAccepted { get { return _socketAccepted; } set { _socket = value; _socketAccepted = value; } }
        /// <summary>
        /// True once the peer ended the stream or a receive failed; OnClose then has no pending
        /// read to wait for.
        /// </summary>
        public bool IsClosedByRemote { get; set; }


        #endregion

        #region Constructor / Destructor

        public ChannelTcp()
            : base(ModuleTyp.ChannelTcp, "TCP")
        {
            _socket = null;
            _socketAccepted = null;
            _ip = "127.0.0.1";
            // Defaults give a loopback endpoint on port 6101 until IP and Port are set.
            _port = 6101;
            _isClosing = false;
            _tcpConnectedEvent = new ManualResetEvent(false);
            IsClosedByRemote = false;
        }

        #endregion

        #region Protected socket commands

        protected override bool OnOpen()
        {
            try
            {
                // Both flags are cleared so state left over from a previous session does not skip
                // or shorten the close wait.
                IsClosedByRemote = false;
                _isClosing = false;

                if (_socketAccepted == null)
                {
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    string st_ip = _ip;

                    // IPAddress.Parse accepts only numeric literals, so "localhost" is the one
                    // host name mapped by hand; any other name fails parsing and OnOpen returns
                    // false.
                    if (st_ip == "localhost")
                    {
                        st_ip = "127.0.0.1";
                    }

                    IPAddress ipAddress;
                    try
                    {
                        ipAddress = IPAddress.Parse(st_ip);
                    }
                    catch (Exception e)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка IP адреса: " + e.ToString());
                        trace_ERROR("Ошибка IP адреса: " + e.ToString());
                        return false;
                    }

                    IPEndPoint endPoint = new IPEndPoint(ipAddress, _port);

                    SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                    socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(socketEventArg_Completed);

                    socketEventArg.RemoteEndPoint = endPoint;
                    socketEventArg.UserToken = _socket;

                    // Reset before ConnectAsync so a Set left over from an earlier connect cannot
                    // end the wait early.
                    _tcpConnectedEvent.Reset();

                    // ConnectAsync returns false when it finished synchronously, in which case
                    // Completed is not raised and no wait is needed.
                    if (_socket.ConnectAsync(socketEventArg) == true)
                    {
                        // Waits in 1-second slices. A timeout returns WaitHandle.WaitTimeout,
                        // which matches neither branch, so the loop keeps waiting and re-checks
                        // the interrupt each time.
                        while (true)
                        {
                            int index = 0;
                            int delay = 1000;

                            if (EventInterrupt != null)
                            {
                                index = WaitHandle.WaitAny
                                (
                                    new WaitHandle[] { _tcpConnectedEvent, EventInterrupt },
                                    delay
                                );
                            }
                            else
                            {
                                // With one handle WaitAny returns only 0 or a timeout, so the
                                // cancel branch cannot be taken here.
                                index = WaitHandle.WaitAny
                                (
                                    new WaitHandle[] { _tcpConnectedEvent },
                                    delay
                                );
                            }

                            // Index 0 means the connect attempt finished, but not that it
                            // succeeded; success is tested through _socket.Connected below.
                            if (index == 0)
                            {
                                break;
                            }
                            else if (index == 1)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Операция отменена пользователем");
                                trace_NOTIFY(LastError.Message);
                                _socket.Close();
                                _socket = null;
                                socketEventArg.Completed -= new EventHandler<SocketAsyncEventArgs>(socketEventArg_Completed);
                                return false;
                            }
                        }
                    }

                    // The handler is detached so the event args no longer call into this channel.
                    socketEventArg.Completed -= new EventHandler<SocketAsyncEventArgs>(socketEventArg_Completed);
                }
                else
                {
                    _socket = _socketAccepted;
                }

                // Covers both the dialled and the accepted socket. A connect that completed with
                // an error leaves Connected false and lands in the else branch.
                if (_socket.Connected)
                {
                    try
                    {
                        SocketPacket pkt = new SocketPacket();
                        pkt.workSocket = _socket;
                        _socket.BeginReceive(pkt.buffer, 0, pkt.buffer.Length, SocketFlags.None, new AsyncCallback(ReadCallback), pkt);
                    }
                    catch (Exception e)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка инициализации чтения: " + e.ToString());
                        trace_ERROR("Ошибка инициализации чтения: " + e.ToString());
                        OnClose(); 
                        return false;
                    }
                }
                else
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Канал не открыт: подключение не установлено");
                    trace_ERROR(LastError.Message);
                    _socket.Close();
                    _socket = null;
                    return false;
                }
            }
            catch (SocketException e)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Канал не открыт. " + e.Message);
                trace_ERROR("Канал не открыт. " + e.Message);
                OnClose(); 
                return false;
            }

            return true;
        }

        /// <summary>
        /// Signals on any completed Connect operation, successful or not; other operation kinds are
        /// ignored.
        /// </summary>
        void socketEventArg_Completed(object sender, SocketAsyncEventArgs e)
        {
                SocketAsyncOperation operation = e.LastOperation;
                if (operation != SocketAsyncOperation.Connect)
                    return;
                _tcpConnectedEvent.Set();
        }

        protected override bool OnClose()
        {
            try
            {
                // Raised before Close so that the ObjectDisposedException from the pending receive
                // is treated as an expected shutdown and clears the flag.
                _isClosing = true;

                if (_socket != null)
                {
                    this._socket.Close();
                    this._socket = null;
                }

                // Only a pending receive clears _isClosing, so OnClose waits for it only when the
                // remote side has not already ended reading.
                if(IsClosedByRemote == false)
                { 
                    int i = 0;
                    // Polls up to 10 × 100 ms. Breaking out leaves i below 10, while running to
                    // the end leaves i at 10 and reports the 1-second timeout.
                    for (i=0; i < 10; i++)
                    { 
                        if (_isClosing == false)
                            break;

                        System.Threading.Thread.Sleep(100);
                    }
  
                    if (i >= 10)
                    {
                        trace_ERROR("Ошибка закрытия канала: выход после 1с. ожидания закрытия потока чтения");
                    }
                }
                else
                {
                    // No receive is pending after a remote close, so the flag is cleared here
                    // instead of by ReadCallback.
                    _isClosing = false;
                }

                return true;
            }
            catch (Exception e)
            {
                trace_ERROR("Ошибка закрытия канала: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sends synchronously on the current socket and returns false, with LastError set, when
        /// there is no socket, it is not connected, or Send throws.
        /// </summary>
        protected override bool OnSend(byte[] buffer)
        {
            if (_socket == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "подключение не существует");

                trace_ERROR("Ошибка отправки: подключение не существует");

                return false;
            }

            try
            {
                if (this._socket.Connected)
                {
                    _socket.Send(buffer);
                    return true;
                }
                else
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "сервер не на связи");

                    trace_ERROR("Ошибка отправки: сервер не на связи");
                }
            }
            catch (Exception e)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, e.ToString());

                trace_ERROR("Ошибка отправки: " + e.ToString());
            }

            return false;
        }

        private void ReadCallback(IAsyncResult ar)
        {
            try
            {
                SocketPacket theSockId = (SocketPacket)ar.AsyncState;
                Socket localsocket;
                localsocket = theSockId.workSocket;

                int receivedBytesLen = localsocket.EndReceive(ar);
                if (receivedBytesLen > 0)
                {

                    // Copies only the bytes actually received into a new array, so the shared
                    // 8192-byte buffer can be refilled by the next receive while listeners keep
                    // their own copy; for example, a 10-byte read yields a 10-byte array.
                    List<byte> listBuffer = new List<byte>(theSockId.buffer);

                    byte[] buffer = listBuffer.GetRange(0, receivedBytesLen).ToArray();

                    NotifyReceived(buffer);

                    RaiseDataReceived(buffer);

                    // Re-arms the receive after the listeners return, so each ReadCallback runs
                    // after the previous one has finished.
                    localsocket.BeginReceive
                    (
                        theSockId.buffer, 0, theSockId.buffer.Length, SocketFlags.None,
                        new AsyncCallback(ReadCallback), theSockId
                    );
                }
                else
                {
                    // A zero-length read means the peer closed the stream; reading stops without
                    // re-arming.
                    trace_ERROR("Ошибка чтения OnDataReceived - пакет нулевой длины, закрытие TCP/IP канала");
                    IsClosedByRemote = true;
                }
            }
            catch (ObjectDisposedException)
            {
                // Close during a pending receive raises this. When OnClose caused it, clearing the
                // flag releases OnClose's wait; otherwise it is logged as an unexpected close.
                if(_isClosing == false)
                    trace_ERROR("Ошибка чтения OnDataReceived - подключение закрыто");
                else
                    _isClosing = false;
            }
            catch (SocketException se)
            {
                trace_ERROR("Ошибка чтения OnDataReceived: " + se.Message);
                IsClosedByRemote = true;
            }
        }
        #endregion
    }

}
