using System;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>
    /// Канал для передачи данных по протоколу TCP/IP
    /// </summary>
    public class ChannelTcp : LinkBase
    {
        #region Пакет SocketPacket
        /// <summary>
        /// Пакет обмена с сокетом
        /// </summary>
        public class SocketPacket
        {
            public Socket workSocket = null;
            /// <summary>
            /// A single read delivers at most 8192 bytes. A larger transfer arrives over several
            /// callbacks.
            /// </summary>
            public byte[] buffer = new byte[8192];
        }
        #endregion

        #region Socket
        /// <summary>
        /// Сокет
        /// </summary>
        private Socket _socket;
        #endregion

        /// <summary>
        /// Присоединенный сокет
        /// </summary>
        private Socket _socketAccepted;
        public Socket SocketAccepted
        {
            get { return _socketAccepted; }
            set
            {
                // Setting an accepted socket also makes it the working socket. OnOpen then skips
                // connecting and only starts reading from it.
                _socket = value;
                _socketAccepted = value;
            }
        }
        /// <summary>
        /// Признак прерывания соединения удаленной стороной 
        /// </summary>
        public bool IsClosedByRemote { get; set; }

        #region IP
        /// <summary>
        /// IP адрес
        /// </summary>
        private string _ip;
        public string IP
        {
            get { return _ip; }
            set { _ip = value; }
        }
        #endregion

        #region Port
        /// <summary>
        /// TCP/IP порт
        /// </summary>
        private int _port;
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        #endregion

        #region Closing
        /// <summary>
        /// Канал разрывается
        /// </summary>
        bool _isClosing;
        #endregion
        ManualResetEvent _tcpConnectedEvent;

        public ChannelTcp() : base(ModuleTyp.ChannelTcp, "TCP")
        {
            _socket = null;
            _socketAccepted = null;
            // The defaults are loopback and port 6101 until IP and Port are set.
            _ip = "127.0.0.1";
            _port = 6101;
            _isClosing = false;
            _tcpConnectedEvent = new ManualResetEvent(false);
            IsClosedByRemote = false;
        }

        /// <summary>
        /// Открыть канал
        /// </summary>
        protected override bool OnOpen()
        {
            try
            {
                IsClosedByRemote = false;
                _isClosing = false;

                if (_socketAccepted == null)
                {
                    // New instance of the Socket class.
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    IPAddress ipAddress;
                    string ipString = _ip;
                    // IPAddress.Parse does not resolve host names, so "localhost" is mapped to the
                    // loopback address first. Any other name fails to parse.
                    if (ipString == "localhost") ipString = "127.0.0.1";

                    try
                    {
                        ipAddress = IPAddress.Parse(ipString);
                    }
                    catch (Exception exc)
                    {
                        base.LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка IP адреса: " + exc.ToString());
                        trace_ERROR("Ошибка IP адреса: " + exc.ToString());
                        return false;
                    }
                    // Создать конечную точку подключения
                    IPEndPoint endPoint = new IPEndPoint(ipAddress, _port);
                    // Обьект для синхронизации асинхронного вызова
                    SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                    socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(socketEventArg_Completed);
                    socketEventArg.RemoteEndPoint = endPoint;
                    // ConnectAsync returns false when the connect finished synchronously. In that
                    // case Completed is not raised and the wait below is skipped.
                    socketEventArg.UserToken = _socket;

                    // The event is reset before each connect, so a signal left over from an
                    // earlier open does not end the wait.
                    _tcpConnectedEvent.Reset();
                    if (_socket.ConnectAsync(socketEventArg))
                    {
                        // This loop has no overall timeout. It waits in 1 s slices until Completed
                        // fires or EventInterrupt is signalled.
                        for (; ; )
                        {
                            int result;
                            if (EventInterrupt != null)
                            {
                                // WaitAny returns the index of the handle that fired (0 = connect
                                // done, 1 = interrupt). On a 1 s timeout it returns
                                // WaitHandle.WaitTimeout and the loop goes round again.
                                result = WaitHandle.WaitAny(new WaitHandle[] { _tcpConnectedEvent, EventInterrupt }, 1000);
                            }
                            else
                            {
                                result = WaitHandle.WaitAny(new WaitHandle[] { _tcpConnectedEvent }, 1000);
                            }

                            // Соединение
                            if (result == 0)
                            {
                                // Completed fires for a failed connect as well. Success is judged
                                // by _socket.Connected below, and no read is started when it is
                                // false.
                                break;
                            }

                            // Отбой пользователя
                            else if (result == 1)
                            {
                                base.LastError = new ModuleError(ModuleErrorCode.Exception, "Операция отменена пользователем");
                                trace_NOTIFY(LastError.Message);

                                // Закрыть сокет, чтобы инициировать появление ошибки в событии завершения
                                _socket.Close();
                                // The handler is detached after closing, so the Completed event
                                // caused by this close does not set _tcpConnectedEvent.
                                _socket = null;

                                // Закрыть событие завершения 
                                socketEventArg.Completed -= new EventHandler<SocketAsyncEventArgs>(socketEventArg_Completed);

                                return false;
                            }
                        }
                    }

                    // Закрыть событие завершения 
                    socketEventArg.Completed -= new EventHandler<SocketAsyncEventArgs>(socketEventArg_Completed);
                }
                else
                {
                    _socket = _socketAccepted;
                }
                // Если подключение к серверу успешно, инициализировать первую операцию чтения
                if (_socket.Connected)
                {
                    try
                    {
                        // One SocketPacket and its buffer are reused for every read in the chain
                        // started here.
                        SocketPacket sp = new SocketPacket();
                        sp.workSocket = _socket;
                        _socket.BeginReceive(
                            sp.buffer, // Массив байт, на который будет принята информация
                            0, // Смещение в буфере, с которого начать разбор
                            sp.buffer.Length, // Количество заполненных байт в буфере
                            SocketFlags.None, // Битовая маска, определяющая специальные параметры получения
                            new AsyncCallback(ReadCallback), // Делегат AsyncCallback, который получает информацию об окончании чтения
                            sp); // Параметр, с которым сокет будет работать далее (то, что передано сюда, будет доступно в AsyncResult.AsyncState)
                    }
                    catch (Exception exc)
                    {
                        base.LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка инициализации чтения: " + exc.ToString());
                        trace_ERROR("Ошибка инициализации чтения: " + exc.ToString());
                        OnClose();
                        return false;
                    }
                }
                else
                {
                    base.LastError = new ModuleError(ModuleErrorCode.Exception, "Канал не открыт, нет подключения к " + _ip + ":" + _port.ToString());
                    trace_ERROR(LastError.Message);
                    _socket.Close();
                    _socket = null;
                    return false;
                }
            }
            catch (SocketException exc)
            {
                base.LastError = new ModuleError(ModuleErrorCode.Exception, "Канал не открыт. " + exc.Message);
                trace_ERROR("Канал не открыт. " + exc.Message);
                // Закрыть сокет выполняется без контроля ошибок
                OnClose();
                return false;
            }
            return true;
        }

        void socketEventArg_Completed(object sender, SocketAsyncEventArgs e)
        {
            if (e.LastOperation == SocketAsyncOperation.Connect)
            {
                _tcpConnectedEvent.Set();
            }
        }

        /// <summary>
        /// Закрыть канал
        /// </summary>
        protected override bool OnClose()
        {
            try
            {
                // The flag is set before Close. That way the ObjectDisposedException from the
                // pending read is taken as expected and clears the flag.
                _isClosing = true;
                if (_socket != null)
                {
                    _socket.Close();
                    _socket = null;
                }

                // Ожидание закрытия потока чтения
                if (!IsClosedByRemote)
                {
                    int i = 0;
                    // The wait is up to 10 × 100 ms = 1 s for ReadCallback to clear _isClosing.
                    for (; i < 10; i++) // тики по 100 мс
                    {
                        if (!_isClosing) break;
                        Thread.Sleep(100);
                    }
                    if (i >= 10)
                    {
                        trace_ERROR("Ошибка закрытия канала: выход после 1с. ожидания закрытия потока чтения");
                    }
                }
                else
                {
                    // After a zero-length read no receive is pending, so nothing will clear the
                    // flag and the wait is skipped.
                    _isClosing = false;
                }
            }
            catch (Exception exc)
            {
                trace_ERROR("Ошибка закрытия канала: " + exc.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Передать байты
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
                if (_socket.Connected)
                {
                    // Connected reflects the last socket operation, so a peer that is already gone
                    // may only show up as an exception from Send.
                    _socket.Send(buffer);
                    return true;
                }
                else
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "сервер не на связи");
                    trace_ERROR("Ошибка отправки: сервер не на связи");
                }
            }
            catch (Exception exc)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, exc.ToString());
                trace_ERROR("Ошибка отправки: " + exc.ToString());
            }
            return false;
        }

        private void ReadCallback(IAsyncResult ar)
        {
            try
            {
                SocketPacket sp = (SocketPacket)ar.AsyncState; // Получить параметр из переменной AsyncState
                Socket workSocket = sp.workSocket; // Получить сокет
                // EndReceive returns 0 only when the remote side has shut down the connection.
                int nBytesRec = workSocket.EndReceive(ar); // Возобновить незавершенную операцию чтения

                if (nBytesRec > 0)
                {
                    // Only the first nBytesRec bytes are copied out. This must happen before
                    // BeginReceive below, because it reuses sp.buffer.
                    List<byte> bytes = new List<byte>(sp.buffer);
                    // Передать полученные данные во внутренний приемник NotifyReceived
                    byte[] receiveBytes = bytes.GetRange(0, nBytesRec).ToArray();
                    // The internal receiver gets the bytes before the external DataReceived
                    // subscribers.
                    NotifyReceived(receiveBytes);

                    // Дублировать на внешний приемник OnDataReceived
                    RaiseDataReceived(receiveBytes);

                    // Запросить повтор чтения, пока Connected
                    workSocket.BeginReceive(
                        sp.buffer, // Массив байт, на который будет принята информация
                        0, // Смещение в буфере, с которого начать разбор
                        sp.buffer.Length, // Количество заполненных байт в буфере
                        SocketFlags.None, // Битовая маска, определяющая специальные параметры получения
                        new AsyncCallback(ReadCallback), // Делегат AsyncCallback, который получает информацию об окончании чтения
                        sp); // Параметр, с которым сокет будет работать далее (то, что передано сюда, будет доступно в AsyncResult.AsyncState)
                }
                else
                {
                    // Пакет нулевой длины - соединение закрыто удаленной стороной
                    trace_ERROR("Ошибка чтения OnDataReceived - пакет нулевой длины, закрытие TCP/IP канала");
                    // No new receive is started, so the read chain ends here. OnClose then skips
                    // its 1 s wait.
                    IsClosedByRemote = true;
                }
            }
            catch (ObjectDisposedException)
            {
                // A closed socket is expected only while OnClose runs. Clearing the flag tells
                // OnClose that the read chain has ended.
                if (!_isClosing)
                {
                    trace_ERROR("Ошибка чтения OnDataReceived - подключение закрыто");
                }
                else
                {
                    _isClosing = false;
                }
            }
            catch (SocketException exc)
            {
                // A socket error also ends the read chain without re-arming, so the channel is
                // marked closed by the remote side like a zero-length read.
                trace_ERROR("Ошибка чтения OnDataReceived: " + exc.Message);
                IsClosedByRemote = true;
            }
        }
    }
}
