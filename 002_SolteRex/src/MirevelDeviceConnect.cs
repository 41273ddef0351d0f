/*
 * Manages one connection to a device and runs device commands over it. Each constructor pairs a
 * transport in _channel (USB, serial, modem over serial, TCP, an already accepted socket, or none)
 * with a protocol object in _prot that wraps that transport. Connect opens the channel and then
 * the protocol, and for some protocols it reads the device version to confirm the expected type
 * and serial. The command methods each build a command object and pass it to SendCommandGetAnswer,
 * which remaps some codes, sends through _prot, splits off the result byte and stamps MsPingStart.
 * Connect and Disconnect run under a private lock, and piecewise config and diagnostic transfers
 * keep one command object in fields between calls, so their parts must arrive in order.
 */
using System;
using System.Xml.Serialization;
using System.Threading;
using System.Net.Sockets;
using System.Collections.ObjectModel;

namespace SolteRex
{
    public class MirevelDeviceConnect : ModuleBase
    {
        /// <summary>
        /// Transport under the protocol. The constructor that uses ProtoMscLib sets it to null, so
        /// Connect opens only the protocol in that case.
        /// </summary>
        private LinkBase _channel;              // Только для Usb, Serial, Modem, Pcn, Tcp, GprsIncoming
        /// <summary>
        /// Protocol layer that every command goes through. Where a transport exists, the
        /// constructors attach it to the protocol as its channel; the Prot setter can replace the
        /// protocol without touching _channel or the connection flag.
        /// </summary>
        private LinkBase _prot;                 // Для всех, Msrv, Mjgs, RemLib, Xmodem
        /// <summary>
        /// Only Connect and Disconnect take this lock. The command methods run without it, so a
        /// caller that sends commands while another thread reconnects must order the calls itself.
        /// </summary>
        private object _connectLocker;          // Блокировщик функций Connect, Disconnect
        /// <summary>
        /// Handed out through Lock for callers to coordinate their own tasks; no method in this
        /// class takes it.
        /// </summary>
        private object _lock;                   // Блокировщик одновременных обращений для защиты разных тасков
        /// <summary>
        /// Starts as an empty version object. ConnectCompareTypSerial, EncryptedVersion and
        /// UnencryptedVersion replace it only after a version read succeeds, so a failed read keeps
        /// the previous value.
        /// </summary>
        private MirevelDeviceVersion _version;    // Версия объекта
        /// <summary>
        /// Set by Connect on success, cleared by Connect on failure and by Disconnect; nothing else
        /// changes it, so a link that drops later still reads as connected until one of those runs.
        /// </summary>
        private bool _isConnected;              // Флаг того что устройство подключено
        /// <summary>
        /// Kept in step with ProtoMsrv.Pass through the LinkPass setter; the constructors also copy
        /// it straight into the protocol.
        /// </summary>
        private string _linkPass;                // Пароль соединения
        /// <summary>
        /// The sentinels Unknow and 0 mean "do not check", both here and in _expectedSerial below;
        /// ConnectCompareTypSerial skips the matching test for either sentinel.
        /// </summary>
        private MirevelDeviceTyp _expectedTyp;    // Ожидаемый тип объекта
        private uint _expectedSerial;           // Ожидаемый серийник объекта

        //------------------------------------------------------------------------------------------
        // Накопление блока в кусочном чтении-записи конфигурации
        private MsrvCmdWriteConfig _cmdBlockWrite = null;
        /// <summary>
        /// Holds the read-config command between calls of a piecewise read, so each later part
        /// reuses the object that part 0 created. The write field above works the same way for
        /// WriteConfig.
        /// </summary>
        private MsrvCmdReadConfig _cmdBlockRead = null;

        // Накопление блока в кусочном чтении диагностики
        private MsrvCommandDiag _cmdDiag = null;

        //------------------------------------------------------------------------------------------
        public LinkBase Channel        // Канал (ChannelUsb или ChannelAny)
        {
            get { return (_channel); }
        }
        /// <summary>
        /// Setting a new protocol does not close the old one or move the interrupt event across;
        /// Connect sets the event on whatever protocol is current when it runs.
        /// </summary>
        public LinkBase Prot        // Протокол
        {
            get { return (_prot); }
            set { _prot = value; }
        }
        public MirevelDeviceVersion Version   // Версия - аргумент функции подключения
        {
            get { return (_version); }
            set { _version = value; }
        }
        /// <summary>
        /// Reflects only the last Connect or Disconnect, not a live check;
        /// DisconnectIfNotResponding is the method that probes the link and clears the flag.
        /// </summary>
        public bool IsConnected   // Подключен
        {
            get { return (_isConnected); }
        }
        public string LinkPass
        {
            get { return (_linkPass); }
            set 
            {
                _linkPass = value;
                // The new password reaches the protocol only when it is a ProtoMsrv. The Mjgs and
                // library protocols keep the AuthPass their constructor set.
                ProtoMsrv protoMsrv = _prot as ProtoMsrv;
                if (protoMsrv != null)
                {
                    // Обновляем пароль соединения
                    protoMsrv.Pass = _linkPass;
                }
            }
        }
        /// <summary>
        /// Read by SendCommandGetAnswer, which pauses before each USB command, and by
        /// ConnectCompareTypSerial and ReadCalibData, which talk to address 1 instead of 0 on
        /// RS-485.
        /// </summary>
        public DeviceConnectTyp ConnectTyp { get; set; }            // Тип соединения
        /// <summary>
        /// The same object as the private _lock, exposed so several callers can serialize their
        /// work on this connection.
        /// </summary>
        public object Lock { get { return (_lock); } }              // Блокировщик
        public bool IsLocked { get; set; }                          // Флаг того что объект на котнроле в Device
        /// <summary>
        /// Filled with the local creation time by the parameterless constructor, which every other
        /// constructor chains to.
        /// </summary>
        public DateTime TimeOfCreation { get; set; }                // Время создания (для GprsIncoming)
        /// <summary>
        /// Environment.TickCount of the last successful SendCommandGetAnswer, in milliseconds. The
        /// counter wraps after about 24.9 days, so elapsed time should be taken as TickCount minus
        /// this value, not by comparing the two.
        /// </summary>
        public int MsPingStart { get; set; }                        // Время последней удачной активности

        /// <summary>
        /// Both calibration values stay 0 until ReadCalibData reads the calibration block
        /// successfully.
        /// </summary>
        public uint FreqRadioCalib { get; set; }                    // Калибровка радиоканала
        public uint FreqRadioCalib2 { get; set; }                   // Калибровка радиоканала

        /// <summary>
        /// Set by UnencryptedVersion when the device answers at a nonzero address and is sent as
        /// the address by UnencryptedFactory; it stays 0 when the device answers at address 0.
        /// </summary>
        public int EmergencyAddr { get; set; }                      // Аварийный адрес "подпольного" соединения

        //=====================================================================
        // Конструкторы
        //=====================================================================
        // Минимальный состав - для удачного создания объекта принять              

        public MirevelDeviceConnect(): base(ModuleTyp.DeviceConnect, "DevConn")
        {
            _isConnected = false;
            _connectLocker = new object();
            _lock = new object();
            IsLocked = false;
            _version = new MirevelDeviceVersion();
            // A fixed default link password. The constructors that take linkPass overwrite it, and
            // the raw-serial Xmodem constructor sets it to an empty string.
            _linkPass = "11111";
            _expectedTyp = MirevelDeviceTyp.Unknow;
            _expectedSerial = 0;
            ConnectTyp = DeviceConnectTyp.Unknow;
            TimeOfCreation = DateTime.Now;
            // Starting the ping time at creation makes idle time count from construction until the
            // first command succeeds.
            MsPingStart = Environment.TickCount;
            FreqRadioCalib = 0;
            FreqRadioCalib2 = 0;
            EmergencyAddr = 0;
        }

        //---------------------------------------------------------------------
        public MirevelDeviceConnect(bool isSibir, string pcnAddr, int pcnPort, string pcnUser, string pcnPass)
            : this()
        {
            // Подключение с помощью ЛИБа
            if(isSibir == false)
            {
                // Подключение через ПК-НЕД
                ConnectTyp = DeviceConnectTyp.Pcn;
            }
            else
            {
                // Подключение ЧЕРЕЗ ДРАЙВЕР
                ConnectTyp = DeviceConnectTyp.PcnDrive;
            }
            // Network access goes through a plain TCP channel, with ProtoMjgs on top carrying the
            // account name and password. The isSibir flag chooses the connection type above and is
            // also handed to the protocol.
            ChannelTcp newChannel = new ChannelTcp();
            newChannel.IP = pcnAddr;
            newChannel.Port = pcnPort;
            this._channel = newChannel;
            ProtoMjgs protoChannel = new ProtoMjgs(isSibir);
            protoChannel.Channel = newChannel;
            protoChannel.AuthName = pcnUser;
            protoChannel.AuthPass = pcnPass;
            _prot = protoChannel;
        }
        /// <summary>
        /// Library variant of the constructor above: no transport object is built, and ProtoMscLib
        /// receives the address, port, credentials, library path and client type to make the
        /// connection itself.
        /// </summary>
        public MirevelDeviceConnect(bool isSibir, string pcnAddr, int pcnPort, string pcnUser, string pcnPass, string dllPath, int cliTyp)
            : this()
        {
            // Подключение с помощью ЛИБа
            if(isSibir == false)
            {
                // Подключение через ПК-НЕД
                ConnectTyp = DeviceConnectTyp.Pcn;
            }
            else
            {
                // Подключение ЧЕРЕЗ ДРАЙВЕР
                ConnectTyp = DeviceConnectTyp.PcnDrive;
            }
            _channel = null;
            ProtoMscLib newProto = new ProtoMscLib(isSibir);
            newProto.AuthIp = pcnAddr;
            // The port is narrowed to ushort, so a value above 65535 wraps; 70000, for example,
            // becomes 4464 (70000 − 65536).
            newProto.AuthPort = (ushort)pcnPort;
            newProto.AuthName = pcnUser;
            newProto.AuthPass = pcnPass;
            newProto.DllPath = dllPath;
            newProto.CliTyp = cliTyp;
            _prot = newProto;
        }
        /// <summary>
        /// USB transport with protocol version 11, so Connect reads the version and checks type and
        /// serial after opening.
        /// </summary>
        public MirevelDeviceConnect(string usbName, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0)
            : this()
        {
            ConnectTyp = DeviceConnectTyp.Usb;
            _expectedTyp = expectedTyp;
            _expectedSerial = expectedSerial;
            _linkPass = linkPass;
            // Подключение через USB
            ChannelUsb newChannel = new ChannelUsb();
            newChannel.LinkName = usbName;
            this._channel = newChannel;
            ProtoMsrv newProto = new ProtoMsrv();
            newProto.Channel = newChannel;
            newProto.Pass = linkPass;
            // The expected serial goes into the protocol as its remote id, and is 0 when no serial
            // is given.
            newProto.RemoteId = expectedSerial;
            newProto.Version = MsrvVersion.Ver_11;
            _prot = newProto;
        }
        /// <summary>
        /// Serial transport with protocol version 10. Connect accepts this version without reading
        /// the device version, so expectedTyp and expectedSerial are stored but not checked.
        /// </summary>
        public MirevelDeviceConnect(string rsName, int rsBaudrate, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0)
            : this()
        {
            ConnectTyp = DeviceConnectTyp.Rs232;
            _expectedTyp = expectedTyp;
            _expectedSerial = expectedSerial;
            _linkPass = linkPass;
            // Подключение через Serial
            ChannelSerial newChannel = new ChannelSerial();
            newChannel.PortName = rsName;
            newChannel.Baudrate = rsBaudrate;
            this._channel = newChannel;
            ProtoMsrv newProto = new ProtoMsrv();
            newProto.Channel = newChannel;
            newProto.Pass = linkPass;
            newProto.RemoteId = expectedSerial;
            newProto.Version = MsrvVersion.Ver_10;
            _prot = newProto;
        }
        public MirevelDeviceConnect(string rsName, int rsBaudrate, MirevelDeviceTyp expectedTyp)
            : this()
        {

        }
        /// <summary>
        /// Raw serial with ProtoXmodem and an empty password. Connect accepts an Xmodem protocol as
        /// soon as it opens, with no version check.
        /// </summary>
        public MirevelDeviceConnect(string rsName, int rsBaudrate)
            : this()
        {
            ConnectTyp = DeviceConnectTyp.Rs232;
            _expectedTyp = MirevelDeviceTyp.Unknow;
            _expectedSerial = 0;
            _linkPass = "";
            // Подключение через Serial
            ChannelSerial newChannel = new ChannelSerial();
            newChannel.PortName = rsName;
            newChannel.Baudrate = rsBaudrate;
            this._channel = newChannel;
            ProtoXmodem newProto = new ProtoXmodem();
            newProto.Channel = newChannel;
            _prot = newProto;
        }
        /// <summary>
        /// Dial-up: the modem channel wraps a serial channel for the given port and speed and gets
        /// the phone number and init string. The Msrv protocol uses the modem channel as its
        /// transport.
        /// </summary>
        public MirevelDeviceConnect(string rsName, int rsBaudrate, string telephone, string initString, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0)
            : this()
        {
            ConnectTyp = DeviceConnectTyp.Data;
            _expectedTyp = expectedTyp;
            _expectedSerial = expectedSerial;
            _linkPass = linkPass;
            // Подключение через Modem
            ChannelSerial serialChannel = new ChannelSerial();
            serialChannel.PortName = rsName;
            serialChannel.Baudrate = rsBaudrate;
            // The modem object, not the inner serial channel, becomes _channel, so Connect opens
            // and closes the modem, which owns the serial port.
            ChannelModem newChannel = new ChannelModem();
            newChannel.Channel = serialChannel;
            newChannel.Telephone = telephone;
            newChannel.InitString = initString;
            this._channel = newChannel;
            ProtoMsrv newProto = new ProtoMsrv();
            newProto.Channel = newChannel;
            newProto.Pass = linkPass;
            newProto.RemoteId = expectedSerial;
            newProto.Version = MsrvVersion.Ver_11;
            _prot = newProto;
        }
        /// <summary>
        /// Incoming connection on a socket that is already accepted. Because SocketAccepted is set,
        /// IsGprsIncoming returns true, which makes CloseChannel and CloseProto leave this link
        /// open unless they are forced.
        /// </summary>
        public MirevelDeviceConnect(Socket acceptedSocket, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0)
            : this()
        {
            ConnectTyp = DeviceConnectTyp.GprsIncoming;
            _expectedTyp = expectedTyp;
            _expectedSerial = expectedSerial;
            _linkPass = linkPass;
            ChannelTcp newChannel = new ChannelTcp();
            // Соединение УЖЕ УСТАНОВЛЕНО, а сокет ПОЛУЧЕН с параметрами
            newChannel.SocketAccepted = acceptedSocket;
            this._channel = newChannel;
            ProtoMsrv newProto = new ProtoMsrv();
            newProto.Channel = newChannel;
            newProto.Pass = linkPass;
            newProto.RemoteId = expectedSerial;
            newProto.Version = MsrvVersion.Ver_11;
            _prot = newProto;
        }
        /// <summary>
        /// Outgoing TCP with the Msrv protocol; the port arrives as text and is converted with
        /// ToIntEx.
        /// </summary>
        public MirevelDeviceConnect(string tcpAddr, string tcpPort, string linkPass, MirevelDeviceTyp expectedTyp = MirevelDeviceTyp.Unknow, uint expectedSerial = 0)
            : this()
        {
            ConnectTyp = DeviceConnectTyp.Tcp;
            _expectedTyp = expectedTyp;
            _expectedSerial = expectedSerial;
            _linkPass = linkPass;
            ChannelTcp newChannel = new ChannelTcp();
            newChannel.IP = tcpAddr;
            newChannel.Port = tcpPort.ToIntEx(10);
            this._channel = newChannel;
            ProtoMsrv newProto = new ProtoMsrv();
            newProto.Channel = newChannel;
            newProto.Pass = linkPass;
            newProto.RemoteId = expectedSerial;
            newProto.Version = MsrvVersion.Ver_11;
            _prot = newProto;
        }

        //=====================================================================
        // Служебные функции - Релизация ModuleBase
        //=====================================================================
        public static string CheckChannelNamesValid(string chName)
        {
            // Возвращает правильное имя канала, если указано
            string channelName = DeviceConnectTyp.Usb.ToText();

            // Each test compares chName with the text of one connection type and, on a match,
            // returns that same text. Ten types are tested. Any other input, null included, falls
            // through to the USB text set at the start; for example, "abc" yields the USB name.
            if (chName == DeviceConnectTyp.Usb.ToText())
            {
                channelName = DeviceConnectTyp.Usb.ToText();
            }
            if (chName == DeviceConnectTyp.Pcn.ToText())
            {
                channelName = DeviceConnectTyp.Pcn.ToText();
            }
            if (chName == DeviceConnectTyp.Rs232.ToText())
            {
                channelName = DeviceConnectTyp.Rs232.ToText();
            }
            if (chName == DeviceConnectTyp.Data.ToText())
            {
                channelName = DeviceConnectTyp.Data.ToText();
            }
            if (chName == DeviceConnectTyp.GprsIncoming.ToText())
            {
                channelName = DeviceConnectTyp.GprsIncoming.ToText();
            }
            if (chName == DeviceConnectTyp.Tcp.ToText())
            {
                channelName = DeviceConnectTyp.Tcp.ToText();
            }
            if (chName == DeviceConnectTyp.PcnDrive.ToText())
            {
                channelName = DeviceConnectTyp.PcnDrive.ToText();
            }
            if (chName == DeviceConnectTyp.Rs485.ToText())
            {
                channelName = DeviceConnectTyp.Rs485.ToText();
            }
            if (chName == DeviceConnectTyp.Wia.ToText())
            {
                channelName = DeviceConnectTyp.Wia.ToText();
            }
            if (chName == DeviceConnectTyp.Sber.ToText())
            {
                channelName = DeviceConnectTyp.Sber.ToText();
            }
            return (channelName);
        }

        //---------------------------------------------------------------------
        public bool Connect(MirevelDeviceTyp expectedTyp, uint expectedSerial, System.Threading.ManualResetEvent eventInterrupt)
        {
            // Opening and the type and serial checks run under the connect lock, so a Disconnect
            // on another thread waits until they finish.
            lock (_connectLocker)
            {
                // The caller's interrupt event is given to the protocol and, below, to the
                // channel, so both share the same event.
                Prot.EventInterrupt = eventInterrupt;
                // A null channel means the library protocol, which opens its own connection; only
                // _prot.Open runs then.
                if (_channel != null)
                {
                    _channel.EventInterrupt = eventInterrupt;
                    // If the channel fails to open, its error is copied into LastError and the
                    // method returns at once, without touching the protocol.
                    if (_channel.Open() == false)
                    {
                        // Проблема с открытием линка, выходим с ярлычем канал еще не открыт
                        LastError = _channel.LastError;
                        _isConnected = false;
                        return (false);
                    }
                }
                // Открываем протокол
                if (_prot.Open() == true)
                {
                    // Протокол открылся
                    _expectedTyp = expectedTyp;
                    // These are stored before the checks because ConnectCompareTypSerial compares
                    // the device against these fields, not against the arguments.
                    _expectedSerial = expectedSerial;

                    // Проверяем - совпадает ли серийник и тип
                    ProtoMjgs protMjgs = _prot as ProtoMjgs;
                    ProtoMscLib protMscLib = _prot as ProtoMscLib;
                    // For the Mjgs and library protocols, the serial is passed on as the target.
                    // The device is queried only when a serial is given: with serial 0, opening is
                    // enough; with serial 1234, a version read that does not match or fails falls
                    // through to closing.
                    if (protMjgs != null)
                    {
                        // Называем серийник для подключения
                        protMjgs.DestinationSerial = expectedSerial;
                        // Проверяем версию в этом случае если серийник определен, если нет то все равно
                        if (expectedSerial != 0)
                        {
                            // Опрашиваем устройство
                            if (ConnectCompareTypSerial() == true)
                            {
                                // Подключение прошло успешно выходим
                                _isConnected = true;
                                return (true);
                            }
                        }
                        else
                        {
                            _isConnected = true;
                            return (true);
                        }
                    }
                    else if (protMscLib != null)
                    {
                        // Называем серийник для подключения
                        protMscLib.DestinationSerial = expectedSerial;
                        // Проверяем версию в этом случае если серийник определен, если нет то все равно
                        if (expectedSerial != 0)
                        {
                            // Опрашиваем устройство
                            if (ConnectCompareTypSerial() == true)
                            {
                                // Подключение прошло успешно выходим
                                _isConnected = true;
                                return (true);
                            }
                        }
                        else
                        {
                            _isConnected = true;
                            return (true);
                        }
                    }
                    else
                    {
                        // Xmodem, Msrv version 10 and HTTP are accepted as soon as they open. Any
                        // other protocol that is not Msrv is accepted too.
                        if (_prot is ProtoXmodem)
                        {
                            // Проверять не надо для 12и
                            _isConnected = true;
                            return (true);
                        }
                        // Reaching this point with Msrv means a version other than 10, and those
                        // always run the type and serial check, even when both expected values are
                        // sentinels. A connection with Unknow and 0 therefore still needs one
                        // successful version read.
                        ProtoMsrv protMsrv = _prot as ProtoMsrv;
                        if (protMsrv != null && protMsrv.Version == MsrvVersion.Ver_10)
                        {
                            // Проверять не надо для 10и
                            _isConnected = true;
                            return (true);
                        }
                        if (_prot is ProtoHttp)
                        {
                            // Проверять не надо для HTTP
                            _isConnected = true;
                            return (true);
                        }
                        // Для протокола MSRV нужна проверка связности
                        if (protMsrv != null)
                        {
                            // On failure, LastError already holds the mismatch or read error set
                            // by ConnectCompareTypSerial, and the code falls through to close the
                            // protocol and the channel.
                            if (ConnectCompareTypSerial() == true)
                            {
                                // Подключение прошло успешно выходим
                                _isConnected = true;
                                return (true);
                            }
                        }
                        else
                        {
                            // Подключение прошло успешно выходим
                            _isConnected = true;
                            return (true);
                        }
                    }
                    // Закрываем если подключение группы не выполнется
                    CloseProto(false);
                }
                else
                {
                    // If the protocol fails to open, its error is recorded; the channel that was
                    // opened above is still closed afterwards.
                    LastError = _prot.LastError;
                }
                // Закрываем если подключение группы не выполнется
                CloseChannel(false);
            }
            // Подключается не прошло
            _isConnected = false;
            // Reached after the lock is released, on every failure path.
            return (false);
        }
        /// <summary>
        /// Always returns true. Without isAnyway it does nothing unless a connection is marked
        /// open, so a second call is a no-op. With isAnyway it closes regardless, including the
        /// socket of an incoming connection.
        /// </summary>
        public bool Disconnect(bool isAnyway = false)
        {
            lock (_connectLocker)
            {
                // The protocol is closed before the channel it runs on, then the flag is cleared.
                if (_isConnected | isAnyway)
                {
                    // Закрываем протокол
                    CloseProto(isAnyway);
                    // Закрываем канал
                    CloseChannel(isAnyway);
                    _isConnected = false;
                }
            }
            return (true);
        }
        /// <summary>
        /// An incoming connection's accepted socket is kept open unless the close is forced, so a
        /// failed Connect or a plain Disconnect does not drop a link someone else accepted.
        /// </summary>
        private void CloseChannel(bool isAnyway = false)
        {
            // Закрываем канал
            if (_channel != null && (IsGprsIncoming() == false | isAnyway))
            {
                _channel.Close();
            }
        }
        /// <summary>
        /// Same rule as CloseChannel, applied to the protocol: an accepted-socket link is skipped
        /// unless isAnyway is set.
        /// </summary>
        private void CloseProto(bool isAnyway = false)
        {
            // Закрываем протокол
            if ((_prot != null && IsGprsIncoming() == false) | isAnyway)
            {
                _prot.Close();
            }
        }

        //---------------------------------------------------------------------
        public void PcnApplySameTypSerial(MirevelDeviceTyp expectedTyp, uint expectedSerial)
        {
            // Retargets when the type differs, or when a different nonzero serial is given. With
            // stored (T, 100), a call with (T, 0) changes nothing, and (T, 200) switches the
            // library's target serial to 200.
            if (expectedTyp != _expectedTyp | (expectedSerial != _expectedSerial && expectedSerial != 0))
            {
                // Only the library protocol is retargeted, and the stored expected values change
                // only in that case; other protocols leave everything as it was.
                ProtoMscLib protMscLib = _prot as ProtoMscLib;
                if (protMscLib != null)
                {
                    protMscLib.DestinationSerial = expectedSerial;
                    _expectedTyp = expectedTyp;
                    _expectedSerial = expectedSerial;
                }
            }
        }
        /// <summary>
        /// Library connections ask the library whether it is still connected. Other protocols probe
        /// with a version read at address 0, and a successful probe also refreshes MsPingStart. If
        /// the check fails, Disconnect runs without force, so an incoming connection's socket is
        /// kept.
        /// </summary>
        public void DisconnectIfNotResponding()
        {
            // Проверка - не отвечает ли подключение
            ProtoMscLib protMscLib = _prot as ProtoMscLib;
            if (protMscLib != null)
            {
                if (protMscLib.MscIsConnected() == true)
                {
                    // Кросс-контроллер на связи - НЕ ОТКЛЮЧАЕМ (чтобы не было ошибок и проблем друг с другом)
                    return;
                }
            }
            else if (ReadVersion() != null)
            {
                // НАрмально прочитали версию - на связи
                return;
            }
            // Отключаем
            Disconnect();
        }
        /// <summary>
        /// RS-485 talks to address 1; every other connection type uses 0.
        /// </summary>
        private bool ConnectCompareTypSerial()
        {
            int addr = 0;
            if (ConnectTyp == DeviceConnectTyp.Rs485)
            {
                addr = 1;
            }
            // Прочитали версию - проверяем адреса
            MirevelDeviceVersion deviceVersion = ReadVersion(addr);
            // A failed first read is retried once, with the same address, before giving up.
            if (deviceVersion == null)
            {
                // Может быть какое-то устройство - не один раз читаем все же
                deviceVersion = ReadVersion(addr);
            }

            if (deviceVersion != null)
            {
                // Прочитали версию
                _version = deviceVersion;

                // Type and serial are turned into text up front because both error messages report
                // the device that actually answered.
                string typ = MirevelDevices.GetDesc(deviceVersion.Typ);
                string serial = deviceVersion.Serial.ToString();

                // Для протокола 11
                ProtoMsrv protMsrv = _prot as ProtoMsrv;
                // With the Msrv protocol, the serial shown and compared is the remote id the
                // protocol reports, not the serial in the version data.
                if (protMsrv != null)
                {
                    serial = protMsrv.RemoteIdReal.ToString();
                }

                // An Unknow expectation accepts any type; otherwise the device type must match
                // exactly.
                if (_expectedTyp != MirevelDeviceTyp.Unknow && _expectedTyp != deviceVersion.Typ)
                {
                    // Типы не совпадают
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Тип несовпадает, подключен " + typ + ", S/N " + serial);
                    return (false);
                }

                uint serialDeviceAdr = deviceVersion.Serial;
                if (protMsrv != null)
                {
                    serialDeviceAdr = protMsrv.RemoteIdReal;
                }

                // Серийники не совпадают
                if (_expectedSerial != 0 && _expectedSerial != serialDeviceAdr)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Серийный номер не совпадает, подключен " + typ + ", S/N " + serial);
                    return (false);
                }
                return (true);
            }
            else
            {
                // Версию не прочитали
                LastError = _prot.LastError;
                return (false);
            }
        }
        //---------------------------------------------------------------------
        public bool ReadCalibData()
        {
            // Сначала проверяем, факт - ReadCalibData читает втрой кусок блока инициализации для 12и, 03и, 01и
            int addr = 0;
            // As in ConnectCompareTypSerial, RS-485 reads from address 1 and everything else from
            // address 0.
            if (ConnectTyp == DeviceConnectTyp.Rs485)
            {
                addr = 1;
            }
            // blockCalibr and blockBase are the same object. The base-typed reference is what
            // ReadConfig takes by ref, and the typed one is used afterwards to read the fields.
            DeviceBlockCalibr blockCalibr = new DeviceBlockCalibr();
            DeviceBlockBase blockBase = blockCalibr;
            // A part index of −1 asks for the whole block in one command, so no piecewise state is
            // touched.
            if (ReadConfig(addr, ref blockBase, -1))
            {
                FreqRadioCalib = blockCalibr.FreqXtalRadio;
                FreqRadioCalib2 = blockCalibr.FreqXtalRadio2;
                return (true);
            }
            // On failure, LastError is taken from the protocol, which replaces any error set on
            // the way through ReadConfig.
            LastError = _prot.LastError;
            return (false);
        }
        //---------------------------------------------------------------------
        public bool EncryptedVersion()
        {
            // Работа через него
            if (_channel.Open())
            {
                // Открываем протокол
                if (_prot.Open() == true)
                {
                    // Opens the channel and protocol outside the connect lock, reads the version
                    // at address 0, and closes both again on every path. IsConnected is never
                    // changed, and the close calls skip an accepted socket as usual.
                    MirevelDeviceVersion deviceVersion = ReadVersion();
                    if (deviceVersion != null)
                    {
                        // Прочитали версию
                        _version = deviceVersion;
                        CloseProto(false);
                        CloseChannel(false);
                        return (true);
                    }
                    // Закрываем заход
                    CloseProto(false);
                }
                else
                {
                    // Не открыли протокол
                    LastError = _prot.LastError;
                }
                // Закрываем заход
                CloseChannel(false);
            }
            else
            {
                // Не открыли канал
                LastError = _channel.LastError;
            }

            return (false);
        }
        /// <summary>
        /// Pins the expected type and serial to the last version read; for Msrv the remote id
        /// follows the serial and the protocol timeout is set to 7001.
        /// </summary>
        public void UpdateExpectedTypSerialFromVersion()
        {
            // Обновляем ожидаемые тип и серийник из версии устройства
            _expectedTyp = _version.Typ;
            _expectedSerial = _version.Serial;
            ProtoMsrv protMsrv = _prot as ProtoMsrv;
            if (protMsrv != null)
            {
                protMsrv.RemoteId = _version.Serial;
                protMsrv.TimeOut = 7001;
            }
        }
        /// <summary>
        /// Only USB or serial transports with the Msrv protocol are accepted, and each mismatch
        /// returns false with its own message before anything is opened.
        /// </summary>
        public bool UnencryptedVersion()
        {
            ChannelUsb linkUsb = _channel as ChannelUsb;
            ChannelSerial linkSerial = _channel as ChannelSerial;
            if (linkUsb == null && linkSerial == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Тип канала не совпадает, должен быть USB");
                return (false);
            }
            ProtoMsrv protoMsrv = _prot as ProtoMsrv;
            if (protoMsrv == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Тип протокола не совпадает, должен быть MSRV");
                return (false);
            }

            // Работа через него
            if (_channel.Open())
            {
                // Открываем протокол
                protoMsrv.UnencryptedOpen();
                // The protocol is opened with UnencryptedOpen instead of Open, and the version is
                // first requested at address 0.
                MirevelDeviceVersion deviceVersion = null;
                MsrvCmdReadVersion cmdVersion = new MsrvCmdReadVersion();
                if (SendCommandGetAnswer(cmdVersion) == true)
                {
                    deviceVersion = cmdVersion.Version;
                }
                if (deviceVersion != null)
                {
                    // Прочитали версию
                    _version = deviceVersion;
                    // Закрываем протокол
                    protoMsrv.UnencryptedClose();
                    // Закрываем канал
                    _channel.Close();
                    return (true);
                }
                else
                {
                    // When address 0 gives no version, addresses 1 to 255 are tried in turn, but
                    // only while the protocol's last error text equals the text for a wrong
                    // destination address. Any other error stops the scan.
                    string adrNotResponse = MsrvCommand.GetText(MsrvCommandResult.DestAdrWrong);
                    for (int i = 1; i < 256; i++)
                    {
                        if (protoMsrv.LastError.Message != adrNotResponse)
                        {
                            break;
                        }
                        cmdVersion = new MsrvCmdReadVersion();
                        cmdVersion.Addr = i;
                        if (SendCommandGetAnswer(cmdVersion) == true)
                        {
                            deviceVersion = cmdVersion.Version;
                        }
                        if (deviceVersion != null)
                        {
                            // Определяем альнейность
                            MirevelDeviceModelConst consts = MirevelDeviceModelConst.Search(deviceVersion.Typ);
                            // A version only counts if the model constants for its type exist and
                            // mark it Alone. For example, such a device answering at address 5
                            // sets _version and EmergencyAddr to 5; a device that is not Alone is
                            // passed over and the scan goes on.
                            if (consts != null && consts.Alone)
                            {
                                _version = deviceVersion;
                                // Закрываем протокол
                                protoMsrv.UnencryptedClose();
                                // Закрываем канал
                                _channel.Close();
                                EmergencyAddr = i;
                                return (true);
                            }
                        }
                    }
                }
                // Every path that finds nothing closes the unencrypted session and the channel
                // before returning false.
                protoMsrv.UnencryptedClose();
                // Закрываем канал
                _channel.Close();
            }
            else
            {
                // Не открыли канал
                LastError = _channel.LastError;
            }

            return (false);
        }
        //---------------------------------------------------------------------
        public bool UnencryptedFactory()
        {
            ChannelUsb linkUsb = _channel as ChannelUsb;
            ChannelSerial linkSerial = _channel as ChannelSerial;
            if (linkUsb == null && linkSerial == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Тип канала не совпадает, должен быть USB");
                return (false);
            }
            ProtoMsrv protoMsrv = _prot as ProtoMsrv;
            if (protoMsrv == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Тип протокола не совпадает, должен быть MSRV");
                return (false);
            }
            // For a serial transport, interrupt events left signalled from earlier are reset
            // first, so they cannot cut this exchange short.
            if (linkSerial != null)
            {
                // Только для сериал
                if (_channel.EventInterrupt != null)
                {
                    _channel.EventInterrupt.Reset();
                }
                if (protoMsrv.EventInterrupt != null)
                {
                    protoMsrv.EventInterrupt.Reset();
                }
            }
            // Работа через него
            if (_channel.Open())
            {
                // Открываем протокол
                protoMsrv.UnencryptedOpen();
                MsrvCmdUnencryptedFactory cmdFactory = new MsrvCmdUnencryptedFactory();
                // Sent to EmergencyAddr, which is 0 unless UnencryptedVersion found an Alone
                // device at another address.
                cmdFactory.Addr = EmergencyAddr;
                // The result is kept so the session and channel can be closed before it is
                // returned.
                bool result = SendCommandGetAnswer(cmdFactory);
                // Закрываем протокол
                protoMsrv.UnencryptedClose();
                // Закрываем канал
                _channel.Close();
                return (result);
            }
            else
            {
                // Не открыли канал
                LastError = _channel.LastError;
            }
            return (false);
        }
        //=====================================================================
        // Высшие функции - Операции из протокола MSRV
        //=====================================================================
        public bool SendCommandGetAnswer(MsrvCommand command, int timeoutMsOverride = 0)
        {
            // Every USB command is preceded by a 50 ms pause.
            if (ConnectTyp == DeviceConnectTyp.Usb)
            {
                // USB чувствительный для последовательных обращений - защита
                Thread.Sleep(50);
            }
            // FillSend builds the request payload in command.Data, which is what gets sent below.
            command.FillSend();
            // Формируем ответ по команде
            int intCode = (int)command.Code;
            if (intCode == 1146)
            {
                intCode = 146;
            }
            else if (intCode == 1145)
            {
                intCode = 145;
            }
            else if (intCode == 1224)
            {
                // Ответ из Mirevel MODBUS
                intCode = 224;
            }
            else if (intCode == 1223)
            {
                // Ответ из Mirevel MODBUS
                intCode = 223;
            }
            else if (intCode == 1154)
            {
                // Ответ из Mirevel MODBUS
                intCode = 154;
            }
            else if (intCode == 1153)
            {
                // Ответ из Mirevel MODBUS
                intCode = 153;
            }
            else if (intCode == 1157)
            {
                // Ответ из Mirevel MODBUS
                intCode = 157;
            }
            else if (intCode == 2157)
            {
                // Ответ из Mirevel MODBUS
                intCode = 157;
            }
            else if (intCode == 3157)
            {
                // Ответ из Mirevel MODBUS
                intCode = 157;
            }
            else if (intCode == 4157)
            {
                // Ответ из Mirevel MODBUS
                intCode = 157;
            }
            else if (intCode == 1158)
            {
                // Ответ из Mirevel MODBUS
                intCode = 158;
            }
            else if (intCode == 2158)
            {
                // Ответ из Mirevel MODBUS
                intCode = 158;
            }
            else if (intCode == 3158)
            {
                // Ответ из Mirevel MODBUS
                intCode = 158;
            }
            else if (intCode == 4158)
            {
                // Ответ из Mirevel MODBUS
                intCode = 158;
            }
            else if (intCode == 1035)
            {
                // Ответ из Mirevel MODBUS
                intCode = 35;
            }
            else if (intCode == 1036)
            {
                // Ответ из Mirevel MODBUS
                intCode = 36;
            }

            // Выполняем команду
            byte[] buffer = _prot.SendPacketGetAnswer(MsrvSubpacket.Command, (byte)command.Addr, intCode, command.Data, timeoutMsOverride);
            // A null answer means the exchange failed, and the protocol's error is passed on. The
            // command address is narrowed to a byte when sent, so 256 would go out as 0.
            if (buffer != null)
            {
                // Обрезаем результат
                if (command.Code == MsrvCommandCode.MSRV_SERVICE)
                {
                    // У сервисных команд по другому
                    command.Result = (MsrvCommandResult)buffer[3];
                }
                else
                {
                    // У всех других - в старшем байте длинны
                    command.Result = (MsrvCommandResult)buffer[2];
                }
                // The payload handed to FillAnswer is everything from index 3 onward, so a service
                // command's result byte is also its first data byte. A 10-byte answer, for
                // example, leaves 7 bytes.
                command.Data = Mem.Clone(buffer, 3, buffer.Length - 3);
                // FillAnswer decodes the answer bytes into the command's own properties, which the
                // calling methods then read.
                command.FillAnswer();
                // Для понимания подключенности - последняя удачная операция
                MsPingStart = Environment.TickCount;
                return (true);
            }
            else
            {
                LastError = _prot.LastError;
                return (false);
            }
        }

        //---------------------------------------------------------------------
        public bool IsGprsIncoming()
        {
            // True only for a TCP channel built around an accepted socket; a TCP channel built
            // from an address and port returns false.
            ChannelTcp channelTcp = _channel as ChannelTcp;
            if (channelTcp != null)
            {
                if (channelTcp.SocketAccepted != null)
                {
                    return (true);
                }
            }
            return (false);
        }
        //---------------------------------------------------------------------
        public MirevelDeviceVersion ReadVersion(int addr = 0)
        {
            // Address 0 unless one is given. A null result means the exchange failed, and
            // LastError holds the protocol error.
            MsrvCmdReadVersion cmdVersion = new MsrvCmdReadVersion();
            cmdVersion.Addr = addr;
            if (SendCommandGetAnswer(cmdVersion) == true)
            {
                return (cmdVersion.Version);
            }
            else
            {
                return (null);
            }
        }

        //---------------------------------------------------------------------
        public DallasRomId[] SearchTemperatureSensors()
        {
            // No address is assigned here. On success the found sensor ids are returned; on
            // failure null is returned.
            MsrvCmdSearchDs1820 cmdSearch = new MsrvCmdSearchDs1820();
            if (SendCommandGetAnswer(cmdSearch) == true)
            {
                return (cmdSearch.DsId);
            }
            else
            {
                return (null);
            }
        }

        //---------------------------------------------------------------------
        public DeviceBlockTalraliaSensor SearchTalraliaSensor(int addr, byte addrPhy, byte addrLog, ushort timeLink, bool startSearch)
        {
            // The search parameters all go into the command; on failure null is returned and
            // LastError is set.
            MsrvCmdSearchTalralia cmdSearch = new MsrvCmdSearchTalralia(addr, addrPhy, addrLog, timeLink, startSearch);
            if (SendCommandGetAnswer(cmdSearch) == true)
            {
                return (cmdSearch.TalraliaFound);
            }
            else
            {
                return (null);
            }
        }
        public DranorixRouteState RouteTalraliaSensor(int addr, byte addrPhySensor, byte addrPhyRouter, byte isAdd, bool startRoute)
        {
            // The return type is an enum, so a failed exchange is reported as Unknow instead of
            // null.
            MsrvCmdRouteTalralia cmdSearch = new MsrvCmdRouteTalralia(addr, addrPhySensor, addrPhyRouter, isAdd, startRoute);
            if (SendCommandGetAnswer(cmdSearch) == true)
            {
                return (cmdSearch.RouteState);
            }
            else
            {
                return (DranorixRouteState.Unknow);
            }
        }

        //---------------------------------------------------------------------
        public DeviceBlockPyronixSensor OperateSensor(int addr, byte category, byte index, ushort opKey, bool startSearch)
        {
            // Category, index, key and start flag go into the search command; null on failure.
            MsrvCmdSearchPyronix cmdSearch = new MsrvCmdSearchPyronix(addr, category, index, opKey, startSearch);
            if (SendCommandGetAnswer(cmdSearch) == true)
            {
                return (cmdSearch.PyronixFound);
            }
            else
            {
                return (null);
            }
        }

        //---------------------------------------------------------------------
        public DeviceBlockLiviSensor OperateLiviSensor(int addr, byte category, byte index, ushort opKey, bool startSearch, uint serial)
        {
            // Same pattern as OperateSensor, with the sensor serial added to the command.
            MsrvCmdSearchLivi cmdSearch = new MsrvCmdSearchLivi(addr, category, index, opKey, startSearch, serial);
            if (SendCommandGetAnswer(cmdSearch) == true)
            {
                return (cmdSearch.LiviFound);
            }
            else
            {
                return (null);
            }
        }
        public ObservableCollection<LiviSearchInfo> LiviSensorGetList(int addr, bool startSearch)
        {
            // Returns the collection built by the command, or null when the exchange fails.
            MsrvCmdGetLiviSensorsList cmdSearch = new MsrvCmdGetLiviSensorsList(addr, startSearch);
            if (SendCommandGetAnswer(cmdSearch) == true)
            {
                return (cmdSearch.LiviFoundList);
            }
            else
            {
                return (null);
            }
        }

        //---------------------------------------------------------------------
        public uint ReadMemSize(MirevelMemType memTyp)
        {
            // Asking at the special info address with size 0 returns the memory size. Failure
            // returns uint.MaxValue instead of 0, so callers must test for that value.
            MsrvCmdReadMem cmdRead = new MsrvCmdReadMem(memTyp, MsrvCmdReadMem.ADDR_GET_MEM_INFO , 0);
            if (SendCommandGetAnswer(cmdRead) == true)
            {
                return (cmdRead.MemSize);
            }
            else
            {
                return (uint.MaxValue);
            }
        }
        public byte[] ReadMem(MirevelMemType memTyp, uint addr, ushort size)
        {
            // The size is a ushort, so one call reads at most 65535 bytes; null means the exchange
            // failed.
            MsrvCmdReadMem cmdRead = new MsrvCmdReadMem(memTyp, addr, size);
            if (SendCommandGetAnswer(cmdRead) == true)
            {
                return (cmdRead.Data);
            }
            else
            {
                return (null);
            }
        }
        public bool WriteMem(MirevelMemType memTyp, uint addr, byte[] buffer)
        {
            // Операции с памятью удаленного устройства - запись
            MsrvCmdWriteMem cmdWrite = new MsrvCmdWriteMem(memTyp, addr, buffer);
            // Returns only whether the exchange succeeded, with no read-back of the written bytes.
            return (SendCommandGetAnswer(cmdWrite));
        }

        //---------------------------------------------------------------------
        public bool SetRele(int globalIndex, bool state)
        {
            // Операции с РЕЛЕ
            if (state)
            {
                // Setting and clearing a relay use two separate command classes built from the
                // same global index.
                MsrvCmdReleSet cmdSet = new MsrvCmdReleSet(globalIndex);
                return (SendCommandGetAnswer(cmdSet));
            }
            else
            {
                MsrvCmdReleClear cmdSet = new MsrvCmdReleClear(globalIndex);
                return (SendCommandGetAnswer(cmdSet));
            }
        }

        //---------------------------------------------------------------------
        public bool KeysSecretWrite(int addr, byte stage, byte[] keysSecret8Bytes)
        {
            // The stage and key bytes go into the command unchanged; the result is only whether
            // the exchange succeeded.
            MsrvCmdWriteTokenSecret cmdRead = new MsrvCmdWriteTokenSecret(addr, stage, keysSecret8Bytes);
            return (SendCommandGetAnswer(cmdRead));
        }
        //---------------------------------------------------------------------
        public bool SetTime()
        {
            // Time sync calls the Msrv protocol directly instead of SendCommandGetAnswer, so it
            // does not refresh MsPingStart, and it fails at once for any other protocol.
            ProtoMsrv protoMsrv = _prot as ProtoMsrv;
            if (protoMsrv == null)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Синхронизация поддерживается только для подключений USB, Ethernet, DATA");
                return (false);
            }
            ProtoError ret = protoMsrv.TimeSynchro();
            if (ret == ProtoError.Ok)
            {
                return (true);
            }
            else
            {
                // The error text comes from the protocol's error code.
                LastError = new ModuleError(ModuleErrorCode.Exception, ret.ToText());
                return (false);
            }
        }
        //---------------------------------------------------------------------
        public bool SetGuard(int razdel, int mode)
        {
            // Операции с ОХРАНОЙ раздела razdel
            if (mode == 1)
            {
                MsrvCmdGuardOn cmdSet = new MsrvCmdGuardOn(razdel);
                return (SendCommandGetAnswer(cmdSet));
            }
            else
            {
                MsrvCmdGuardOff cmdSet = new MsrvCmdGuardOff(razdel);
                return (SendCommandGetAnswer(cmdSet));
            }
        }
        //---------------------------------------------------------------------
        public bool SetPowerCharge(bool enable)
        {
            // Операции с зарадным устройством
            MsrvPowerChargeBat cmdPower;
            if (enable)
            {
                // Address 0, with 2 as the mode argument when enabling and 1 when disabling.
                cmdPower = new MsrvPowerChargeBat(0, 2, 0);
            }
            else
            {
                cmdPower = new MsrvPowerChargeBat(0, 1, 0);
            }
            bool result = SendCommandGetAnswer(cmdPower);
            return (result);
        }
        //---------------------------------------------------------------------
        public bool BatteryHoursGet(int addr, ref int batHours)
        {
            // Получаем время работы резервного питания
            MsrvPowerChargeBat cmdPower;
            // Mode 3 asks for the hours value. A nonzero address gets a 16000 ms timeout, while
            // address 0 uses the protocol default.
            cmdPower = new MsrvPowerChargeBat(addr, 3, 0);     // (charge=3)
            bool result = false;
            if (addr != 0)
            {
                // Устройство УДАЛЕННОЕ discr - расчитывать время разреда аккум.
                result = SendCommandGetAnswer(cmdPower, 16000);
            }
            else
            {
                // Устройство ИЗБРАННОЕ - НЕ ПЕРЕДАЕТСЯ время разреда
                result = SendCommandGetAnswer(cmdPower);
            }
            // batHours is assigned even when the exchange failed, in which case it gets whatever
            // _wHours holds at that point.
            batHours = cmdPower._wHours;
            return (result);
        }
        //---------------------------------------------------------------------
        public bool BatteryHoursSet(int addr, int batHours)
        {
            // Устанавливаем время работы резервного питания
            MsrvPowerChargeBat cmdPower;
            // Mode 4 carries the new hours value, with the same timeout rule as BatteryHoursGet.
            cmdPower = new MsrvPowerChargeBat(addr, 4, batHours);     // (powerSet=4)
            bool result = false;
            if (addr != 0)
            {
                // Устройство УДАЛЕННОЕ discr - расчитывать время разреда аккум.
                result = SendCommandGetAnswer(cmdPower, 16000);
            }
            else
            {
                // Устройство ИЗБРАННОЕ - НЕ ПЕРЕДАЕТСЯ время разреда
                result = SendCommandGetAnswer(cmdPower);
            }
            return (result);
        }
        //---------------------------------------------------------------------
        public bool RemoteRestart()
        {
            // Sends the restart command and returns only whether the exchange succeeded.
            MsrvCmdRemoteRestart cmdRestart = new MsrvCmdRemoteRestart();
            bool result = SendCommandGetAnswer(cmdRestart);
            return (result);
        }
        //---------------------------------------------------------------------
        public bool GetSibAnalogIn(int idChannel, ref float valueIn, ref float valueReal)
        {
            // Both ref values are left untouched when the exchange fails.
            MsrvCmdReadSibAnalogIn cmdRead = new MsrvCmdReadSibAnalogIn(idChannel);
            if (SendCommandGetAnswer(cmdRead) == true)
            {
                valueIn = cmdRead.VoltageIn;
                valueReal = cmdRead.VoltageReal;
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //---------------------------------------------------------------------
        public bool GetSibAnalogIn2(int idGroup, int idChannel, ref float valueIn)
        {
            // Group and channel together pick the input; valueIn is left untouched on failure.
            MsrvCmdReadSibAnalogIn2 cmdRead = new MsrvCmdReadSibAnalogIn2(idGroup, idChannel);
            if (SendCommandGetAnswer(cmdRead) == true)
            {
                valueIn = cmdRead.VoltageIn;
                return (true);
            }
            else
            {
                return (false);
            }
        }

        //---------------------------------------------------------------------
        public bool GetTelemExDiag(ref float[] valueTelemEx)
        {
            MsrvCmdReadTelemExDiag cmdRead = new MsrvCmdReadTelemExDiag();
            if (SendCommandGetAnswer(cmdRead) == true)
            {
                // Copies 32 values into the caller's array, which must already hold at least 32
                // elements or the copy throws.
                for (int i = 0; i < 32; i++)
                {
                    valueTelemEx[i] = cmdRead.VoltageIn[i];
                }
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //=====================================================================
        // Высшие функции - Операции с БАНКОМ СОБЫТИЙ-ТРЕВОГ  RS485 ПЦН - SibPult
        //=====================================================================
        public bool BankReadAddr(int rs485Adr, MsrvBankTyp bank, int deep, ref uint addr, ref int total)
        {
            // deep is narrowed to ushort, and this read always waits up to 7000 ms.
            MsrvCmdBankReadAddr cmdRead = new MsrvCmdBankReadAddr(rs485Adr, bank, (ushort)deep);
            if (SendCommandGetAnswer(cmdRead, 7000) == true)
            {
                addr = cmdRead.AddrRecord;
                total = cmdRead.Total;
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //---------------------------------------------------------------------
        public byte[] BankReadData(int rs485Adr, MsrvBankTyp bank, uint addr, int size, ref uint addrNext, ref ushort sizeActual)
        {
            // size is narrowed to ushort. On success, addrNext and sizeActual receive the record
            // address and size that the answer reports.
            MsrvCmdBankReadData cmdRead = new MsrvCmdBankReadData(rs485Adr, bank, addr, (ushort)size);
            if (SendCommandGetAnswer(cmdRead) == true)
            {
                byte[] buffer = cmdRead.Data;
                addrNext = cmdRead.AddrRecord;
                sizeActual = cmdRead.Size;
                return (buffer);
            }
            else
            {
                return (null);
            }
        }
        //---------------------------------------------------------------------
        public bool BankErase(int rs485Adr, MsrvBankTyp bank)
        {
            // Erases the chosen bank at the given RS-485 address; returns only whether the
            // exchange succeeded.
            MsrvCmdBankErase cmdErase = new MsrvCmdBankErase(rs485Adr, bank);
            return (SendCommandGetAnswer(cmdErase));
        }
        //---------------------------------------------------------------------
        public bool BankGetAll(MsrvBankTyp bank, ref uint idFirst, ref uint idLast, ref uint idDeliv)
        {
            // One GetAll request returns the first, last and delivered record ids; the outputs are
            // left untouched on failure.
            MsrvCmdBankWork cmdWork = new MsrvCmdBankWork(bank, MsrvBankOper.GetAll, 0);
            if (SendCommandGetAnswer(cmdWork) == true)
            {
                idFirst = cmdWork.IdFirst;
                idLast = cmdWork.IdLast;
                idDeliv = cmdWork.IdDeliv;
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //---------------------------------------------------------------------
        public byte[] BankRecordFrom(MsrvBankTyp bank, uint idRecFrom)
        {
            // The starting record id is set after construction; returns the raw record bytes, or
            // null.
            MsrvCmdBankWork cmdWork = new MsrvCmdBankWork(bank, MsrvBankOper.GetRecordFrom, 0);
            cmdWork.IdRecordFrom = idRecFrom;
            if (SendCommandGetAnswer(cmdWork) == true)
            {
                return (cmdWork.Data);
            }
            else
            {
                return (null);
            }
        }
        //---------------------------------------------------------------------
        public bool BankSetDeliv(MsrvBankTyp bank, uint idRec)
        {
            // Marks record idRec as delivered in the chosen bank.
            MsrvCmdBankWork cmdWork = new MsrvCmdBankWork(bank, MsrvBankOper.SetDeliv, idRec);
            return (SendCommandGetAnswer(cmdWork));
        }

        //=====================================================================
        // Высшие функции - Операции с ДИАГНОСТИЧЕСКИМИ каналами
        //=====================================================================
        // Операции с аналоговыми выходами (влкл. ШД)
        //=====================================================================
        public bool DiagGetChannel(int idChannel, ref float value)
        {
            // Diagnostic commands here go to address 0. The value is read back from diagBase, the
            // block the command was built with.
            MirevelDiagBlockGetChannel diagBase = new MirevelDiagBlockGetChannel(idChannel);
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            if (SendCommandGetAnswer(cmdDiag) == true)
            {
                value = diagBase.Value;
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //---------------------------------------------------------------------
        public bool DiagSetChannel(int idChannel, float value)
        {
            // Returns only whether the exchange succeeded; nothing is read back.
            MirevelDiagBlockSetChannel diagBase = new MirevelDiagBlockSetChannel(idChannel, value);
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            if (SendCommandGetAnswer(cmdDiag) == true)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //=====================================================================
        // Операции с каналами чтения-записи
        //=====================================================================
        public byte[] DiagReadChannel(int idChannel, int size)
        {
            // size goes into the block; the bytes come back in the same block's Data, or null on
            // failure.
            MirevelDiagBlockReadChannel diagBase = new MirevelDiagBlockReadChannel(idChannel, size);
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            if (SendCommandGetAnswer(cmdDiag) == true)
            {
                return (diagBase.Data);
            }
            else
            {
                return (null);
            }
        }
        //---------------------------------------------------------------------
        public bool DiagWriteChannel(int idChannel, byte[] data, int timeoutMsOverride = 0)
        {
            // The optional timeout passes straight through; 0 means the protocol default.
            MirevelDiagBlockWriteChannel diagBase = new MirevelDiagBlockWriteChannel(idChannel, data);
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            if (SendCommandGetAnswer(cmdDiag, timeoutMsOverride) == true)
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }
        //=====================================================================
        // Индикация удаленного тестирования
        //=====================================================================
        public bool DiagSetInd()
        {
            bool result = false;
            // Three paths depend on the last version read. Two types get a service command at
            // address 1; two radio types get a diagnostic at address 1; everything else gets a
            // diagnostic at address 0 with a 5000 ms timeout.
            if (Version.Typ == MirevelDeviceTyp.SKP_12_01 || Version.Typ == MirevelDeviceTyp.SKP_08_03)
            {
                MirevelServiceBlockBase blockService = new MirevelServiceBlockStartInd();
                MsrvCommandService cmdService = new MsrvCommandService(1, blockService);
                return (SendCommandGetAnswer(cmdService));
            }
            else if(Version.Typ == MirevelDeviceTyp.Mirag_TR_433L || Version.Typ == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                MirevelDiagBlockTestInd blockDiag = new MirevelDiagBlockTestInd();
                MsrvCommandDiag cmdDiag = new MsrvCommandDiag(1, blockDiag);
                result = SendCommandGetAnswer(cmdDiag);
            }
            else
            {
                MirevelDiagBlockTestInd blockDiag = new MirevelDiagBlockTestInd();
                MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, blockDiag);
                result = SendCommandGetAnswer(cmdDiag, 5000);
            }
            return (result);
        }
        //=====================================================================
        // Функции диагностирования - 05 85
        //=====================================================================
        public bool ReadDiag(int addr, ref MirevelDiagBlockBase blockBase, int partialBlock)
        {
            // Команда диагностики состояния устройства
            MsrvCommandDiag cmdDiag = null;
            // Здесь реализуется кусочное чтение диагностики - для уменьшиения RAM при передаче 480 байт
            if (partialBlock >= 0)
            {
                // Определяем кусочное чтение - если -1, то чтение целиком не кусочное
                if (partialBlock == 0)
                {
                    // Обрабатываем первый кусок - создаем блок чтения диагностики
                    _cmdDiag = new MsrvCommandDiag(addr, blockBase);
                }
                else
                {
                    // Не первый - проверяем - такая же команда что и предыдущая
                    if (_cmdDiag.Addr != addr ||
                        _cmdDiag.DiagBase != blockBase)
                    {
                        // Part −1 sends one complete command. Part 0 stores a new command, and
                        // later parts must use the same address and the same block object,
                        // compared by reference. Parts 0, 1, 2 on one block share one command;
                        // part 1 with a new block fails here.
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка последовательности кусочного чтения блока диагностики");
                        return (false);
                    }
                }
                cmdDiag = _cmdDiag;
                // The part index is written into the block before sending, so each exchange
                // carries its own part number.
                cmdDiag.DiagBase.DiagPartialBlock = partialBlock;
            }
            else
            {
                // Обычное чтение
                cmdDiag = new MsrvCommandDiag(addr, blockBase);
            }
            // Выполняем команду
            if (addr != 0)
            {
                // Remote addresses get a 16000 ms timeout; address 0 uses the default.
                return (SendCommandGetAnswer(cmdDiag, 16000));
            }
            else
            {
                return (SendCommandGetAnswer(cmdDiag));
            }
        }

        //---------------------------------------------------------------------
        public bool DoMsrvCommandTestRadioOnIndustrialARM(int addr)
        {
            // One command built from the address; the result is only whether the exchange
            // succeeded.
            MsrvCommandRemShl cmdRemShl = new MsrvCommandRemShl(addr);
            return (SendCommandGetAnswer(cmdRemShl));
        }

        //---------------------------------------------------------------------
        public bool DiagKtsVibroTest(uint vibroPower)
        {
            // The vibration power goes into the diagnostic block, sent to address 0.
            MirevelDiagBlockKtsVibroTest diagBase = new MirevelDiagBlockKtsVibroTest(vibroPower);
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            return (SendCommandGetAnswer(cmdDiag));
        }

        //---------------------------------------------------------------------
        public bool DiagBeeperTest()
        {
            // Beeper test diagnostic at address 0.
            MirevelDiagBlockBeeperTest diagBase = new MirevelDiagBlockBeeperTest();
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            return (SendCommandGetAnswer(cmdDiag));
        }
        //---------------------------------------------------------------------
        public bool DiagRs232Test()
        {
            // RS-232 test diagnostic at address 0.
            MirevelDiagBlockRs232Test diagBase = new MirevelDiagBlockRs232Test();
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            return (SendCommandGetAnswer(cmdDiag));
        }
        public bool DiagLlsTest()
        {
            MirevelDiagBlockRs232Test diagBase = new MirevelDiagBlockRs232Test();
            MsrvCommandDiag cmdDiag = new MsrvCommandDiag(0, diagBase);
            return (SendCommandGetAnswer(cmdDiag));
        }

        //=====================================================================
        // Функции служебные - 05 87
        //=====================================================================
        public bool ReadService(int addr, ref MirevelServiceBlockBase blockBase, int timeoutMsOverride = 0)
        {
            // The block is filled in through the command; the timeout override passes straight
            // through.
            MsrvCommandService cmdService = new MsrvCommandService(addr, blockBase);
            return (SendCommandGetAnswer(cmdService, timeoutMsOverride));
        }
        //=====================================================================
        // Функции работы с конфигурацией - 0B AB
        //=====================================================================
        public bool WriteConfig(int addr, DeviceBlockBase blockBase, int partialBlock)
        {
            // Same piecewise scheme as ReadDiag, with its own stored command in _cmdBlockWrite.
            MsrvCmdWriteConfig cmdWriteConfig = null;
            // Здесь реализуется кусочная запись конфигурации - для уменьшиения RAM при передаче 480 байт
            if (partialBlock >= 0)
            {
                // Определяем кусочную запись - если -1, то запись целиком не кусочная
                if (partialBlock == 0)
                {
                    // Обрабатываем первый кусок - создаем блок записи конфигурации
                    _cmdBlockWrite = new MsrvCmdWriteConfig(addr, blockBase);
                }
                else
                {
                    // Не первый - проверяем - такая же команда что и предыдущая
                    if (_cmdBlockWrite.Addr != addr ||
                        _cmdBlockWrite.BlockBase != blockBase)
                    {
                        // A later part with a different address or block object is refused without
                        // sending anything.
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка последовательности кусочной записи блока конфигурации");
                        return (false);
                    }
                }
                cmdWriteConfig = _cmdBlockWrite;
                cmdWriteConfig.BlockBase.PartialBlock = partialBlock;
            }
            else
            {
                // Обычная запись
                cmdWriteConfig = new MsrvCmdWriteConfig(addr, blockBase);
            }
            // Выполняем команду
            if (addr != 0)
            {
                // Remote addresses get a 16000 ms timeout, as in ReadDiag.
                return (SendCommandGetAnswer(cmdWriteConfig, 16000));
            }
            else
            {
                return (SendCommandGetAnswer(cmdWriteConfig));
            }
        }
        //---------------------------------------------------------------------
        public bool ReadConfig(int addr, ref DeviceBlockBase blockBase, int partialBlock)
        {
            // Reads keep their own stored command, apart from writes and diagnostics, so a
            // piecewise read and a piecewise write can be interleaved without clashing.
            MsrvCmdReadConfig cmdReadConfig = null;
            // Здесь реализуется кусочное чтение конфигурации - для уменьшиения RAM при передаче 480 байт
            if (partialBlock >= 0)
            {
                // Определяем кусочное чтение - если -1, то чтение целиком не кусочное
                if (partialBlock == 0)
                {
                    // Обрабатываем первый кусок - создаем блок чтения конфигурации
                    _cmdBlockRead = new MsrvCmdReadConfig(addr, blockBase);
                }
                else
                {
                    // Не первый - проверяем - такая же команда что и предыдущая
                    if (_cmdBlockRead.Addr != addr ||
                        _cmdBlockRead.BlockBase != blockBase)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка последовательности кусочного чтения блока конфигурации");
                        return (false);
                    }
                }
                cmdReadConfig = _cmdBlockRead;
                // The part index is set on the shared block before each exchange.
                cmdReadConfig.BlockBase.PartialBlock = partialBlock;
            }
            else
            {
                // Обычное чтение
                cmdReadConfig = new MsrvCmdReadConfig(addr, blockBase);
            }
            // Выполняем команду
            if (addr != 0)
            {
                return (SendCommandGetAnswer(cmdReadConfig, 16000));
            }
            else
            {
                return (SendCommandGetAnswer(cmdReadConfig));
            }
        }
        //=====================================================================
        // Низкие функции - Операции с ЯДРОМ ПРОШИВКИ из протокола MJGS
        //=====================================================================
        public byte[] WriteSbinPacket(int addr, byte[] data)
        {
            // The address only chooses the timeout: 16000 ms when it is nonzero, otherwise 0, the
            // same value SendCommandGetAnswer uses with no override. The packet itself goes out
            // with address and code 0.
            int timeOut = 0;
            if (addr != 0)
            {   
                // Операция проходит через глобальный канал - в тайм-аут нужно добавить COORD_TIMEOUT и запускать ВНЕ Lock
                timeOut = 16000;
            }
            // Команда - 15
            byte[] buffer = _prot.SendPacketGetAnswer(MsrvSubpacket.Mftp, 0, 0, data, timeOut);
            // The raw answer buffer is returned without splitting off a result byte, and this path
            // skips the USB pause and the MsPingStart update.
            if (buffer == null)
            {
                LastError = _prot.LastError;
            }
            return (buffer);
        }

        //=====================================================================
        // Функции работы с интерфейсом RS485 OPEN()
        //=====================================================================
        public bool InterfaceOpen(MirevelInterfaceType iFace, byte interfaceId, byte dataBits, MirevelSerialParity parity, MirevelSerialStopbits stopBits, uint speed, ushort ifaceTimeout)
        {
            // Interface settings all go into one open command.
            MsrvCmdInterfaceOpen cmdOpen = new MsrvCmdInterfaceOpen(iFace, interfaceId, dataBits, parity, stopBits, speed, ifaceTimeout);
            return (SendCommandGetAnswer(cmdOpen));
        }
        //---------------------------------------------------------------------
        public bool InterfaceConfig(MirevelInterfaceType iFace, byte interfaceId, byte dataBits, MirevelSerialParity parity, MirevelSerialStopbits stopBits, uint speed, ushort ifaceTimeout)
        {
            MsrvCmdInterfaceOpen cmdOpen = new MsrvCmdInterfaceOpen(iFace, interfaceId, dataBits, parity, stopBits, speed, ifaceTimeout);
            return (SendCommandGetAnswer(cmdOpen));
        }
        //---------------------------------------------------------------------
        public bool InterfaceClose(MirevelInterfaceType iFace, byte interfaceId)
        {
            // Работа через него
            MsrvCmdInterfaceClose cmdOpen = new MsrvCmdInterfaceClose(iFace, interfaceId);
            // Closes the interface chosen by type and id.
            return (SendCommandGetAnswer(cmdOpen));
        }
        //=====================================================================
        // Функции работы с интерфейсом RS485 SEND()
        //=====================================================================
        public bool InterfaceSend(MirevelInterfaceType iFace, byte interfaceId, byte[] buffer)
        {
            // The buffer is carried in the send command as given.
            MsrvCmdInterfaceSend cmdOpen = new MsrvCmdInterfaceSend(iFace, interfaceId, buffer);
            return (SendCommandGetAnswer(cmdOpen));
        }
        //=====================================================================
        // Функции работы с интерфейсом RS485 RECV()
        //=====================================================================
        public bool InterfaceReadAsyncInit()
        {
            // Clears the Msrv protocol's queue of asynchronously received packets, so a later
            // InterfaceReadAsync sees only new ones; returns false for other protocols.
            ProtoMsrv protoMsrv = _prot as ProtoMsrv;
            if (protoMsrv != null)
            {
                // Сбрасываем очередь
                protoMsrv.ReadPacketAsync.Clean();
                return (true);
            }
            return (false);
        }
        //---------------------------------------------------------------------
        public byte[] InterfaceReadAsync(int msTimeout)
        {
            ProtoMsrv protoMsrv = _prot as ProtoMsrv;
            if (protoMsrv == null)
            {
                // Without the Msrv protocol there is no queue, so the call waits out the full
                // timeout and returns null.
                Thread.Sleep(msTimeout);
                return (null);
            }
            int msStart = Environment.TickCount;
            object packet = protoMsrv.ReadPacketAsync.Get();
            while(packet == null)
            {
                Thread.Sleep(20);
                // Checks the queue every 20 ms. The difference of tick counts stays correct across
                // wraparound. With msTimeout 100, null comes back after about 120 ms if nothing
                // arrives.
                if(Environment.TickCount - msStart > msTimeout)
                {
                    return (null);
                }
                packet = protoMsrv.ReadPacketAsync.Get();
            }
            // Each queued item is treated as an MsrvPacket, and only its Data is returned.
            return (((MsrvPacket)packet).Data);
        }
        public bool ModemExecAt(byte indexOfModem, string atCmd, out string atReply)
        {
            // AT exchanges wait up to 10000 ms; on failure atReply is an empty string, because an
            // out parameter must be assigned.
            MsrvCmdExecAt cmdExecAt = new MsrvCmdExecAt(indexOfModem, atCmd);
            if (SendCommandGetAnswer(cmdExecAt, 10000))
            {
                atReply = cmdExecAt.AtReply;
                return (true);
            }
            atReply = "";
            return (false);
        }
    }
}
