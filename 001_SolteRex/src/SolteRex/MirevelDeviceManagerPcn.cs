/*
 * Keeps a live list of the devices registered on a monitoring server and reports each device's
 * online state changes to subscribers. DoPcnConnect opens the connection in one of three ways:
 * directly, through a given client library, or by trying every matching client library in the
 * program folder. It then loads and processes the device list once and starts a background thread;
 * DoPcnDisconnect stops that thread and tears everything down. Every few seconds the thread checks
 * the connection and re-establishes it; when IsRefreshPcnState is set it also refetches states and
 * runs PcnDataProcess, which compares the server data with _listDevices and raises Callback on the
 * UI thread for every change. The library protocol is queried device by device through IOCTL calls
 * that return XML, while the other protocol is read through binary RPC packets parsed into object
 * records.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace SolteRex
{
    /// <summary>
    /// Holds the connection and the worker thread; the worker takes conn.Lock with TryEnter around
    /// each poll.
    /// </summary>
    public class MirevelDeviceManagerPcn : ModuleBase
    {
        #region Константы
        /// <summary>
        /// The worker counts down from this value in TIME_THREAD_POLL steps, so with 5000 and 100 a
        /// poll happens about every 50 wake-ups.
        /// </summary>
        const int TIME_PCN_QUERY = 5000;                // Ожидание до первого опроса ПЦН
        /// <summary>
        /// Used instead of TIME_PCN_QUERY when conn.Lock is held elsewhere, so the poll is retried
        /// after about 10 wake-ups.
        /// </summary>
        const int TIME_PCN_QUERY_SHORT = 1000;          // Ожидание до первого опроса ПЦН
        const int TIME_THREAD_POLL = 100;               // Таймаут события потока для опроса ПЦН
        #endregion

        #region Поля класса
        /// <summary>
        /// -1 means no worker thread, 1 means it is running, 0 asks it to stop; StopThread waits
        /// for the value to return to -1.
        /// </summary>
        volatile int _run;
        /// <summary>
        /// StopThread signals this to cut the worker's 100 ms wait short; otherwise WaitOne simply
        /// times out.
        /// </summary>
        AutoResetEvent _event;
        Thread _thread;

        /// <summary>
        /// Messages for the caller: _strErr is set by failed connect steps and _strOk only after a
        /// full successful connect; DoPcnConnect resets both at its start.
        /// </summary>
        string _strErr;
        string _strOk;
        int _countTimePcnQuery;             // Уменьшаемый счетчик до следующего опроса ПЦН
        /// <summary>
        /// Null whenever there is no connection; DoPcnConnect does nothing while this is non-null.
        /// </summary>
        MirevelDeviceConnect _pcnConnect;         // Класс установки соединения с ПЦН

        /// <summary>
        /// Connection parameters kept from DoPcnConnect so that autodetection can build new
        /// connections with them.
        /// </summary>
        string _pcnAddr;
        int _pcnPort;
        string _pcnUser;
        string _pcnPass;

        /// <summary>
        /// Filled only by ThrPcnBuildDataTable and dropped by PcnConnectStop.
        /// </summary>
        DataTable _serverTableItems;            // Таблица полученная с сервера в формате TreeView

        /// <summary>
        /// Reconciled on each PcnDataProcess pass, so it holds only the devices reported by the
        /// last pass.
        /// </summary>
        List<MirevelPcnDevices> _listDevices;     // Массив с состоянием всех устройств прописанных в ПЦН

        bool _isSibir;
        /// <summary>
        /// Path of the client library in use; an empty string makes DoPcnConnect search the program
        /// folder.
        /// </summary>
        string _dllPath;
        int _cliTyp;
        /// <summary>
        /// True until the library protocol's id list has been read once, so detailed per-device
        /// logging happens only on the first successful pass.
        /// </summary>
        bool _oneTimeLog;
        #endregion

        #region Свойства
        /// <summary>
        /// Returns the live list itself, which the worker thread changes during PcnDataProcess.
        /// </summary>
        public List<MirevelPcnDevices> PcnDevices { get { return _listDevices; } }
        public bool IsConnected { get { return _pcnConnect != null && _pcnConnect.IsConnected; } }
        public string ConnectError { get { return _strErr; } }
        public string ConnectOk { get { return _strOk; } }
        /// <summary>
        /// Public flag that asks the worker to refetch device states on its next poll. The worker
        /// also sets it after a reconnect and clears it after each refresh attempt.
        /// </summary>
        public bool IsRefreshPcnState;
        #endregion

        #region События
        /// <summary>
        /// Raised through RaiseEventCallback on the WPF dispatcher thread with the new state, the
        /// connection object and the device serial.
        /// </summary>
        public event MirevelDeviceManagerPcnHandler Callback;

        #endregion

        #region Конструктор / деструктор
        /// <summary>
        /// Only prepares state; no connection or thread exists until DoPcnConnect is called.
        /// </summary>
        public MirevelDeviceManagerPcn(bool isSibir)
            : base(ModuleTyp.DEVICE_MANAGER_PCN, "ManPcn")
        {
            _isSibir = isSibir;

            _listDevices = new List<MirevelPcnDevices> { };
            _strErr = "";
            _strOk = "";

            _countTimePcnQuery = 0;
            _run = -1;
            _event = new AutoResetEvent(false);

            _serverTableItems = null;
            _pcnConnect = null;
            _dllPath = "";
            _cliTyp = -1;
            _oneTimeLog = true;
        }
        #endregion

        #region Установка / разрыв соединения с ПЦН
        /// <summary>
        /// Tries each MS_ServerClientLib*.dll in the program folder as the client library of a
        /// single connection object and keeps the first one that connects. On success the file is
        /// stored in _dllPath and returned through dllPath. If none connect, _strErr lists each
        /// file with its error and _pcnConnect is reset to null. When the folder is absent it
        /// returns true without trying anything.
        /// </summary>
        bool ConnectByServerClientLibAutodetection(ref string dllPath)
        {
            string dirName = SLibX.DirName;
            if (Directory.Exists(dirName))
            {
                string[] files = Directory.GetFiles(dirName, "MS_ServerClientLib*.dll");
                // An empty folder fails at once with a localized message that names the pattern
                // and the folder.
                if (files.Length == 0)
                {
                    _strErr = System.Windows.Application.Current.FindResource("noFilesFound")?.ToString() + " MS_ServerClientLib*.dll " + System.Windows.Application.Current.FindResource("inFolder")?.ToString() + ": " + dirName;
                    return false;
                }

                // One connection object is reused for every candidate; only its library path
                // changes between attempts.
                _pcnConnect = new MirevelDeviceConnect(_isSibir, _pcnAddr, _pcnPort, _pcnUser, _pcnPass, _dllPath, _cliTyp);
                ProtoMscLib msc = _pcnConnect.Prot as ProtoMscLib;
                string errors = "";
                foreach (string file in files)
                {
                    msc.DllPath = file;
                    if (_pcnConnect.Connect(MirevelDeviceTyp.UNDEFINED, 0, null))
                    {
                        _dllPath = file;
                        dllPath = file;
                        break;
                    }
                    // Example: two failing files give two lines, each with the file name followed
                    // by that attempt's error text.
                    errors = errors + "\n" + Path.GetFileName(file) + " : " + _pcnConnect.LastError.Message;
                }

                // _dllPath is written only on success, so it is still empty here only if no
                // candidate connected.
                if (_dllPath == "")
                {
                    _strErr = errors + "\nПроверьте правильность всех параметров подключения";
                    _pcnConnect = null;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Connects only when no connection exists; a second call while connected returns true and
        /// changes nothing. The steps run in this order: pick the connect path, connect, load data
        /// from the server, process it into _listDevices, build the status text, then start the
        /// worker. Any failure after a connection object exists drops that object and returns false
        /// with _strErr set.
        /// </summary>
        public bool DoPcnConnect(string pcnAddr, int pcnPort, string pcnUser, string pcnPass, ref string dllPath, bool isDllUsed, int cliTyp)
        {
            if (_pcnConnect == null)
            {
                _pcnAddr = pcnAddr;
                _pcnPort = pcnPort;
                _pcnUser = pcnUser;
                _pcnPass = pcnPass;
                _dllPath = dllPath;
                _cliTyp = cliTyp;
                _strErr = "";
                _strOk = "";

                if (isDllUsed)
                {
                    // With isDllUsed set, a null path is an error, an empty path means search the
                    // folder, and any other path is used as given.
                    if (_dllPath == null)
                    {
                        _strErr = System.Windows.Application.Current.FindResource("errDllPath").ToString();
                        return false;
                    }

                    if (_dllPath == "")
                    {
                        if (ConnectByServerClientLibAutodetection(ref dllPath) == false)
                            return false;
                    }
                    else
                    {
                        _pcnConnect = new MirevelDeviceConnect(_isSibir, _pcnAddr, _pcnPort, _pcnUser, _pcnPass, _dllPath, _cliTyp);
                        if (_pcnConnect.Connect(MirevelDeviceTyp.UNDEFINED, 0, null) == false)
                        {
                            _strErr = _pcnConnect.LastError.Message;
                            // This exact server message is replaced by the localized
                            // errVerMismatch text; any other message is shown unchanged.
                            if (_strErr == "Версия сервера отличается от версии клиента.\r\nНеобходимо обновить приложение клиента")
                                _strErr = System.Windows.Application.Current.FindResource("errVerMismatch").ToString();
                            _pcnConnect = null;
                            return false;
                        }
                    }
                }
                else
                {
                    // Without a library the plain constructor is used, and its protocol object
                    // decides the data path later.
                    _pcnConnect = new MirevelDeviceConnect(_isSibir, _pcnAddr, _pcnPort, _pcnUser, _pcnPass);
                    if (_pcnConnect.Connect(MirevelDeviceTyp.UNDEFINED, 0, null) == false)
                    {
                        bool isConnected = false;
                        // Only this exact error message makes the code fall back to client library
                        // autodetection; any other error is reported directly.
                        if (_pcnConnect.LastError.Message == "Неверный формат запроса")
                            isConnected = ConnectByServerClientLibAutodetection(ref dllPath);
                        else
                            _strErr = _pcnConnect.LastError.Message;

                        if (isConnected == false)
                        {
                            _pcnConnect = null;
                            return false;
                        }
                    }
                }

                // Server data must load before processing; on failure the open connection is
                // closed before it is dropped.
                if (PcnGetDataFromServer() == false)
                {
                    _pcnConnect.Disconnect(false);
                    _pcnConnect = null;
                    return false;
                }
                // On this first pass every reported device is new, so each one raises Callback
                // once.
                PcnDataProcess();

                // The protocol type decides the success text; a connection with neither protocol
                // is treated as an internal error.
                ProtoMscLib msc = _pcnConnect.Prot as ProtoMscLib;
                ProtoMjgs mjgs = _pcnConnect.Prot as ProtoMjgs;
                
                if (msc != null)
                    _strOk = System.Windows.Application.Current.FindResource("pcnConnected").ToString() + " [ID:" + msc.PcnId.ToString() + "]";
                else if (mjgs != null)
                    _strOk = "Подключен к серверу Мираж Драйв версии " + mjgs.PcnVersionString + " [ID:" + mjgs.PcnId.ToString() +"]";
                else
                {
                    _strErr = "Внутренняя ошибка протокола";
                    _pcnConnect.Disconnect(false);
                    _pcnConnect = null;
                    return false;
                }

                // The worker starts only after the first data load succeeded, and it reads
                // _pcnConnect again on each poll.
                _thread = new Thread(new ThreadStart(WorkThread));
                _thread.Name = "SolteRex.ConnectManagerPcn";
                _thread.Start();
                return true;
            }
            
            return true;
        }

        /// <summary>
        /// The thread is stopped before PcnConnectStop so the two never work on _listDevices at the
        /// same time. Afterwards _pcnConnect is null, so DoPcnConnect can connect again.
        /// </summary>
        public void DoPcnDisconnect()
        {
            if (_pcnConnect != null)
            {
                StopThread();
                PcnConnectStop();
                _pcnConnect = null;
            }
        }

        /// <summary>
        /// Reports every known device as Offline, then disconnects if still connected and forgets
        /// the device list and the table. It is called on disconnect and by the worker when
        /// reconnecting or reading fails. _pcnConnect itself is kept in that case, so the worker
        /// tries to reconnect on its next poll.
        /// </summary>
        void PcnConnectStop()
        {
            foreach (MirevelPcnDevices item in _listDevices)
                RaiseEventCallback(MirevelOnline.Offline, _pcnConnect, item.Serial);

            if (_pcnConnect != null && _pcnConnect.IsConnected)
                _pcnConnect.Disconnect(false);

            _listDevices.Clear();
            _serverTableItems = null;
        }
        #endregion

        #region Передача / обработка данных с ПЦН
        /// <summary>
        /// For the library protocol only the connection state is checked here, because
        /// PcnDataProcess reads the devices itself. For the other protocol the object list is
        /// fetched into _listObjectDataMD; a failure sets _strErr and returns false.
        /// </summary>
        bool PcnGetDataFromServer()
        {
            _strErr = "";

            ProtoMscLib mscProt = _pcnConnect.Prot as ProtoMscLib;
            if (mscProt != null)
                return mscProt.MscIsConnected();

            if (ThrPcnRpc_GetObjectListMD() == false)
                _strErr = "Ошибка запроса списка объектов";
            if (_strErr != "")
                return false;

            return true;
        }

        /// <summary>
        /// Reconciles _listDevices with the server in three steps: clear Found and OnlineChanged on
        /// every entry, mark or add each device reported now, then sweep. In the sweep, found
        /// entries whose state changed raise Callback, and entries not found raise Offline and are
        /// removed. Example: with entries 10 and 20, and the server reporting 20 now online plus
        /// 30, entry 10 is removed with Offline, 20 raises Online, and 30 is added and raises its
        /// state.
        /// </summary>
        void PcnDataProcess()
        {
            foreach (MirevelPcnDevices item in _listDevices)
            {
                item.Found = false;
                item.OnlineChanged = false;
            }

            ProtoMscLib mscProt = _pcnConnect.Prot as ProtoMscLib;
            if (mscProt != null)
            {
                // Для одного соединения ПЦН-1 получаем список серийников, что подключены к нему
                bool res;
                byte[] buffer = null;

                // Asks the library for the ids of all devices; the reply must be a whole number of
                // 4-byte values.
                res = mscProt.MscIoCtrl_GetBytes((int)IO_CONTROL_CODES.CLIENT_LIB_IOCTRL_GET_DEVICE_IP_LIST, new byte[0], out buffer, true);
                if (res == false && _oneTimeLog)
                    trace_ERROR("Ошибка определения подключения ПЦН устройств (2): " + mscProt.LastError.Message);
                // Example: a 12-byte reply gives three ids, while a 10-byte reply is rejected as a
                // whole.
                if (res && buffer.Length % 4 != 0)
                {
                    res = false;
                    if (_oneTimeLog)
                        trace_ERROR("Ошибка определения подключения ПЦН устройств (3)");
                }

                List<uint> lst = new List<uint>();
                // When the id list cannot be read, no device is marked found, so the sweep below
                // reports every known device Offline and removes it.
                if (res)
                {
                    ByteList list = new ByteList(buffer);
                    // Each id is read as a 32-bit little-endian value, in the order they appear.
                    for (int i = 0; i < buffer.Length / 4; i++)
                        lst.Add(list.GetByte32(Endianess.Little));
                    if (_oneTimeLog)
                        trace_NOTIFY("От сервера принято " + lst.Count + " идентификаторов устройств, всего данных " + buffer.Length + " байт");

                    // Обработка данных от сервера
                    int count = 1;
                    // A failing step for a device skips it with continue; that device is then not
                    // found and, if it was known, the sweep reports it Offline and removes it.
                    foreach (uint deviceId in lst)
                    {
                        int ipCount = 0;
                        // A device starts as Exist and becomes Online only when its object has
                        // ping timers and a matching state bit.
                        MirevelOnline online = MirevelOnline.Exist;

                        ByteList inBufList = new ByteList();
                        inBufList.AddByte32(deviceId, Endianess.Little);
                        string xmlDevice = null;
                        // Device XML is requested by id, and the serial is taken from its Number
                        // variable.
                        res = mscProt.MscIoCtrl_GetString((int)IO_CONTROL_CODES.CLIENT_LIB_IOCTRL_GET_DEVICE_BY_ID, inBufList.Buffer, out xmlDevice);
                        if (res == false)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("CLIENT_LIB_IOCTRL_GET_DEVICE_BY_ID завершено с ошибкой для deviceId=" + deviceId);
                            continue;
                        }
                        if (xmlDevice.Length <= 0)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("CLIENT_LIB_IOCTRL_GET_DEVICE_BY_ID завершено с неправильной длиной xml=" + xmlDevice.Length + " для deviceId=" + deviceId);
                            continue;
                        }

                        int lastPos = 0;
                        string s = ExtensionString.GetBetween(xmlDevice, "<var name=\"Number\">", "</var>", ref lastPos);
                        if (s == null)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("Ошибка выделения серийного номера устройства из xml: " + xmlDevice + " для deviceId=" + deviceId);
                            continue;
                        }

                        // Parsed in base 10; zero is treated as a failed conversion, so a device
                        // numbered 0 is skipped as well.
                        uint serial = s.ToUInt32Ex(10);
                        if (serial == 0)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("Ошибка преобразования в целое число серийного номера устройства из xml: " + xmlDevice + " для deviceId=" + deviceId);
                            continue;
                        }

                        if (serial == 900926)
                            lastPos = 0;

                        s = ExtensionString.GetBetween(xmlDevice, "<var name=\"Type\">", "</var>", ref lastPos);
                        if (s == null)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("Ошибка выделения типа устройства из xml: " + xmlDevice + " для deviceId=" + deviceId);
                            continue;
                        }
                        // Maps the server's type code to MirevelDeviceTyp. Four codes have fixed
                        // replacements, codes from 0x3e9 to 0x4e7 are shifted down by 0x3e8, and
                        // anything else becomes 0. Example: 1005 (0x3ed) becomes 5, and 0x09
                        // becomes 0x33.
                        int devTyp = s.ToIntEx(10);
                        if (devTyp == 0x08)
                            devTyp = 0x2e;
                        else if (devTyp == 0x09)
                            devTyp = 0x33;
                        else if (devTyp == 0x1044e)
                            devTyp = 0x10066;
                        else if (devTyp == 0x2044e)
                            devTyp = 0x20066;
                        else if (devTyp > 0x3e8 && devTyp < 0x4e8)
                            devTyp -= 0x3e8;
                        else
                            devTyp = 0;

                        inBufList = new ByteList();
                        inBufList.AddByte32(deviceId, Endianess.Little);
                        string xmlObject = null;
                        // A second request with the same id returns the object bound to the
                        // device; its Settings and State decide whether the device is online.
                        res = mscProt.MscIoCtrl_GetString((int)IO_CONTROL_CODES.CLIENT_LIB_IOCTRL_GET_OBJECT_BY_DEVICE, inBufList.Buffer, out xmlObject);
                        if (res == false)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("CLIENT_LIB_IOCTRL_GET_OBJECT_BY_DEVICE завершено с ошибкой для deviceId=" + deviceId + ", SN=" + serial);
                            continue;
                        }
                        if (xmlObject.Length <= 0)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("CLIENT_LIB_IOCTRL_GET_OBJECT_BY_DEVICE завершено с неправильной длиной xml=" + xmlObject.Length + " для deviceId=" + deviceId + ", SN=" + serial);
                            continue;
                        }

                        lastPos = 0;
                        s = ExtensionString.GetBetween(xmlObject, "<var name=\"Settings\">", "</var>", ref lastPos);
                        if (s == null)
                        {
                            if (_oneTimeLog)
                                trace_ERROR("Ошибка получения свойств объекта из xml: " + xmlObject + " для deviceId=" + deviceId + ", SN=" + serial);
                            continue;
                        }

                        // Settings are lines separated by an escaped CR LF, each in key=value
                        // form, and the values of the three timers are summed. Example: timer
                        // values 60, 0 and 30 give ipCount 90, so State is read; if all three are
                        // 0 the device stays Exist.
                        foreach (string ss in s.SplitEx("&#x0D;&#x0A;"))
                        {
                            string[] ssDiv = ss.SplitEx("=");
                            if (ssDiv.Length == 2)
                            {
                                if (ssDiv[0] == "Timer." + (int)PrlTimer.TMR_PING_OPERATIVE)
                                    ipCount += (int)ssDiv[1].ToUInt32Ex(10);
                                if (ssDiv[0] == "Timer." + (int)PrlTimer.TMR_PING_STANDARD)
                                    ipCount += (int)ssDiv[1].ToUInt32Ex(10);
                                if (ssDiv[0] == "Timer." + (int)PrlTimer.TMR_GUARD_PCN_ONLINE)
                                    ipCount += (int)ssDiv[1].ToUInt32Ex(10);
                            }
                        }

                        if (ipCount > 0)
                        {
                            lastPos = 0;
                            s = ExtensionString.GetBetween(xmlObject, "<var name=\"State\">", "</var>", ref lastPos);
                            if (s == null)
                            {
                                if (_oneTimeLog)
                                    trace_ERROR("Ошибка получения состояния объекта из xml: " + xmlObject + " для deviceId=" + deviceId + ", SN=" + serial);
                                continue;
                            }

                            // State is a decimal number; any of the three bits in 0x07000000 being
                            // set means Online. Example: 0x01000000 is Online, while 0x00FFFFFF is
                            // not.
                            long status = s.ToUInt32Ex(10);
                            if ((status & 0x07000000) != 0)
                                online = MirevelOnline.Online;
                        }

                        // count only numbers the log lines, padded to five digits.
                        if (_oneTimeLog)
                            trace_NOTIFY(count.ToString("D5") + ", SN=" + serial + ", Online=" + online);

                        // Existing entries are matched by serial and their type is refreshed;
                        // OnlineChanged is set only when the state differs from the previous pass.
                        bool isNewAppend = true;
                        foreach (MirevelPcnDevices item in _listDevices)
                        {
                            if (item.Serial == serial)
                            {
                                isNewAppend = false;
                                item.Found = true;
                                if (item.Online != online)
                                {
                                    item.Online = online;
                                    item.OnlineChanged = true;
                                }
                                item.DevTyp = (MirevelDeviceTyp)devTyp;
                                break;
                            }
                        }
                        if (isNewAppend)
                            _listDevices.Add(new MirevelPcnDevices(serial, online, (MirevelDeviceTyp)devTyp));
                        count++;
                    }
                    // After the first pass in which the id list was read, detailed logging stops
                    // for the life of this object.
                    _oneTimeLog = false;
                }
            }

            else
            {
                // Other protocol: each object loaded by ThrPcnRpc_GetObjectListMD is one device;
                // bit 0 of its dynamic state set means Online, otherwise Exist.
                foreach (MD_ObjectData objData in _listObjectDataMD)
                {
                    MirevelOnline online = MirevelOnline.Exist;

                    if ((objData._nDynamicState & 1) != 0)
                        online = MirevelOnline.Online;

                    bool isNewAppend = true;
                    foreach (MirevelPcnDevices item in _listDevices)
                    {
                        if (item.Serial == objData._nDeviceNumber)
                        {
                            isNewAppend = false;
                            item.Found = true;
                            // Пролистываем ON/OFF только через событие
                            if (item.Online != online)
                            {
                                item.Online = online;
                                item.OnlineChanged = true;
                            }
                            break;
                        }
                    }
                    // New entries from this protocol get type 0, while existing entries keep the
                    // type they already have.
                    if (isNewAppend)
                        _listDevices.Add(new MirevelPcnDevices((uint)objData._nDeviceNumber, online, (MirevelDeviceTyp)0));
                }
            }
            // Removed entries are collected first because removing from _listDevices inside its
            // own foreach would throw InvalidOperationException.
            List<MirevelPcnDevices> newItems = new List<MirevelPcnDevices>();
            foreach (MirevelPcnDevices item in _listDevices)
            {
                if (item.Found == true)
                {
                    if (item.OnlineChanged == true)
                        RaiseEventCallback(item.Online, _pcnConnect, item.Serial);
                }
                else
                {
                    RaiseEventCallback(MirevelOnline.Offline, _pcnConnect, item.Serial);
                    newItems.Add(item);
                }
            }
            foreach (MirevelPcnDevices item in newItems)
                _listDevices.Remove(item);
        }
        #endregion

        #region Доп. функции
        /// <summary>
        /// Runs the handler synchronously on the WPF dispatcher, so the calling thread, often the
        /// worker holding conn.Lock, waits until every subscriber returns. Nothing happens when
        /// there are no subscribers.
        /// </summary>
        void RaiseEventCallback(MirevelOnline online, object data, uint serial)
        {
          if (Callback != null)
            System.Windows.Application.Current.Dispatcher.Invoke(
              new Action(() => Callback(this, online, data, serial)));
        }
        #endregion

        #region Рабочий поток
        /// <summary>
        /// Makes the next worker wake-up poll, within about TIME_THREAD_POLL; refetching states
        /// still needs IsRefreshPcnState.
        /// </summary>
        public void QueryNow()
        {
            _countTimePcnQuery = 0;
        }

        /// <summary>
        /// Loop of the background thread. It wakes every 100 ms or when signalled and counts down;
        /// every TIME_PCN_QUERY ms it reconnects if needed and, when IsRefreshPcnState is set,
        /// refetches and processes device states. The loop exits once _run drops to 0, then marks
        /// the thread finished with -1.
        /// </summary>
        void WorkThread()
        {
            _run = 1;

            _countTimePcnQuery = 0;
            while (_run > 0)
            {
                _event.WaitOne(TIME_THREAD_POLL);

                _countTimePcnQuery -= TIME_THREAD_POLL;
                if (_countTimePcnQuery <= 0)
                {
                    _countTimePcnQuery = TIME_PCN_QUERY;

                    // Copied once so the whole poll uses the same connection even if _pcnConnect
                    // is replaced or cleared meanwhile.
                    MirevelDeviceConnect conn = _pcnConnect;
                    if (conn != null)
                    {
                        // TryEnter keeps the worker from blocking when the lock is held elsewhere;
                        // in that case the poll is retried after TIME_PCN_QUERY_SHORT.
                        if (Monitor.TryEnter(conn.Lock))
                        {
                            try
                            {
                                // Установка / проверка соединения с ПЦН
                                if (conn.IsConnected == false)
                                {
                                    // A failed reconnect clears the device list with Offline
                                    // events; a successful one forces a full state refresh in the
                                    // same pass.
                                    if (conn.Connect(MirevelDeviceTyp.UNDEFINED, 0, null) == false)
                                        PcnConnectStop();
                                    else
                                        IsRefreshPcnState = true;
                                }

                                // Получение списка состояний устройств с ПЦН
                                if (conn.IsConnected && IsRefreshPcnState)
                                {
                                    // A failed fetch is handled like a lost connection. The flag
                                    // is cleared either way, so the next refresh needs a new
                                    // request or a reconnect.
                                    if (PcnGetDataFromServer() == false)
                                        PcnConnectStop();
                                    else
                                        PcnDataProcess();

                                    IsRefreshPcnState = false;
                                }
                            }
                            finally { Monitor.Exit(conn.Lock); }
                        }
                        else
                            _countTimePcnQuery = TIME_PCN_QUERY_SHORT;
                    }
                }
            }
            // Tells StopThread that the loop has ended.
            _run = -1;
        }

        /// <summary>
        /// Asks the worker to stop and waits up to maxBreath × TIME_THREAD_POLL, 30 × 100 = 3000
        /// ms, checking every 100 ms. If the worker has not finished by then, the thread is
        /// aborted, the event reset, the state forced to -1 and the timeout logged. Does nothing
        /// when no worker is running.
        /// </summary>
        void StopThread()
        {
            if (_run != -1)
            {
                _run = 0;
                _event.Set();
                const int maxBreath = 30;       // * TIME_THREAD_POLL
                int i;
                for (i = 0; i < maxBreath; i++)
                {
                    System.Threading.Thread.Sleep(TIME_THREAD_POLL);
                    if (_run == -1)
                        break;
                }
                if (i >= maxBreath)
                {
                    _thread.Abort();
                    _event.Reset();
                    _run = -1;
                    trace_ERROR("Истек период ожидания завершения потока " + _thread.Name);
                }
            }
        }
        #endregion

        #region Функции RPC вызовов
        /// <summary>
        /// Filled by the group list request and read when building the data table, to name an
        /// object's group.
        /// </summary>
        List<MS_GroupData> _listGroupData = new List<MS_GroupData>();
        /// <summary>
        /// Requests the group list and parses the plain data first. The partially decrypted data is
        /// parsed only if that first parse failed and the data is non-empty.
        /// </summary>
        private bool ThrPcnRpc_GetGroupList()
        {
            _listGroupData.Clear();

            ProtoMjgs mjgs = _pcnConnect.Prot as ProtoMjgs;
            
            MjgsPacket recvPacket = mjgs.MjgsSendPacketGetAnswer((int)MS_DM_CODE.MJGS_COMMAND_DM_GET_GIOUPS, null, 0, 0);
            if (recvPacket == null)
                return false;

            bool res = false;
            if (res == false)
                res = GroupListTryParse(recvPacket._pData, mjgs.PcnVersion);
            if ((recvPacket._pDataPartiallyDecrypted.Length > 0) && (res == false))
                res = GroupListTryParse(recvPacket._pDataPartiallyDecrypted, mjgs.PcnVersion);

            return res;
        }

        /// <summary>
        /// Reads consecutive group records until the buffer ends; one bad record stops parsing and
        /// returns false, keeping the records read so far. An empty buffer gives an empty list and
        /// true.
        /// </summary>
        bool GroupListTryParse(byte[] inBuf, uint pcnVersion)
        {
            _listGroupData.Clear();

            bool result = true;
            int pos = 0;
            while (pos < inBuf.Length)
            {
                MS_GroupData obj = new MS_GroupData();
                if (obj.LoadBytes(inBuf, ref pos, pcnVersion) == true)
                {
                    _listGroupData.Add(obj);
                }
                else
                {
                    result = false;
                    break;
                }
            }
            
            return result;
        }



        /// <summary>
        /// Objects are joined to devices by device id in ThrPcnBuildDataTable.
        /// </summary>
        List<MS_ObjectData> _listObjectData = new List<MS_ObjectData>();
        /// <summary>
        /// Tries ObjectListTryParse with the flag pairs (false,false), (true,false), (false,true),
        /// (true,true) on the plain data. The same four are then tried on the partially decrypted
        /// data when there is any. The first pair that parses the whole buffer wins.
        /// </summary>
        private bool ThrPcnRpc_GetObjectList()
        {
            _listObjectData.Clear();

            MjgsPacket recvPacket = (_pcnConnect.Prot as ProtoMjgs).MjgsSendPacketGetAnswer((int)MS_DM_CODE.MJGS_COMMAND_DM_GET_OBJECTS, null, 0, 0);
            if (recvPacket == null)
                return false;

            bool res = false;
            if (res == false)
                res = ObjectListTryParse(recvPacket._pData, false, false);
            if (res == false)
                res = ObjectListTryParse(recvPacket._pData, true, false);
            if (res == false)
                res = ObjectListTryParse(recvPacket._pData, false, true);
            if (res == false)
                res = ObjectListTryParse(recvPacket._pData, true, true);
            if (recvPacket._pDataPartiallyDecrypted.Length > 0)
            {
            if (res == false)
                res = ObjectListTryParse(recvPacket._pDataPartiallyDecrypted, false, false);
            if (res == false)
                res = ObjectListTryParse(recvPacket._pDataPartiallyDecrypted, true, false);
            if (res == false)
                res = ObjectListTryParse(recvPacket._pDataPartiallyDecrypted, false, true);
            if (res == false)
                res = ObjectListTryParse(recvPacket._pDataPartiallyDecrypted, true, true);
            }

            return res;
        }
        /// <summary>
        /// Each attempt starts from an empty list, so a failed earlier attempt leaves nothing
        /// behind. Success means records were read until the position reached the buffer end.
        /// </summary>
        bool ObjectListTryParse(byte[] inBuf, bool tryWithoutGuid, bool tryWithoutUnknown)
        {
            _listObjectData.Clear();

            ProtoMjgs mjgs = _pcnConnect.Prot as ProtoMjgs;

            bool result = true;
            int pos = 0;
            while (pos < inBuf.Length)
            {
                MS_ObjectData obj = new MS_ObjectData();
                if (obj.LoadBytes(inBuf, ref pos, mjgs.PcnVersion, tryWithoutGuid, tryWithoutUnknown) == true)
                {
                    _listObjectData.Add(obj);
                }
                else
                {
                    result = false;
                    break;
                }
            }
            
            return result;
        }


        /// <summary>
        /// Objects of the other protocol; PcnDataProcess turns each one into a device entry.
        /// </summary>
        List<MD_ObjectData> _listObjectDataMD = new List<MD_ObjectData>();
        /// <summary>
        /// Chooses the command and layout by server version. Version 0x20002 or later, unless
        /// IsBeforeVersionDecrease is set, uses the extended command, whose header holds two int32
        /// values, the first being the object count; older servers send a single int32 count.
        /// Records are read until the count is reached or the data ends, and a bad record returns
        /// false. A protocol other than ProtoMjgs, or a missing reply, also returns false.
        /// </summary>
        private bool ThrPcnRpc_GetObjectListMD()
        {
            _listObjectDataMD.Clear();

            ProtoMjgs mjgs = _pcnConnect.Prot as ProtoMjgs;
            if (mjgs == null)
                return false;

            bool returnValue = true;
            if (mjgs.PcnVersion >= 0x20002u && mjgs.IsBeforeVersionDecrease == false)
            {
                // Новый протокол (Временная)
                MjgsPacket recvPacket = mjgs.MjgsSendPacketGetAnswer((int)MS_DM_CODE.MJGS_COMMAND_DM_GET_OBJECTS_EX, null, 0, 0);
                if (recvPacket == null)
                    return false;

                int pos = 0;
                int objCount = 0;
                int objLen = 0;
                if (MS_Base.LoadBytes_Int32(recvPacket._pData, ref pos, ref objCount) == false) return false;
                if (MS_Base.LoadBytes_Int32(recvPacket._pData, ref pos, ref objLen) == false) return false;
                int count = 0;
                while (pos < recvPacket._pData.Length)
                {
                    MD_ObjectData obj = new MD_ObjectData();
                    if (obj.LoadBytesEx(recvPacket._pData, ref pos) == true)
                    {
                        _listObjectDataMD.Add(obj);
                        count++;
                        // The check runs after the increment, so a header count of 0 never matches
                        // and records are read to the end of the data.
                        if (count == objCount) 
                            break;
                    }
                    else
                    {
                        returnValue = false;
                        break;
                    }
                }
            }
            else
            {
                // Старый протокол (Временная)
                MjgsPacket recvPacket = mjgs.MjgsSendPacketGetAnswer((int)MS_DM_CODE.MJGS_COMMAND_DM_GET_OBJECTS, null, 0, 0);
                if (recvPacket == null)
                    return false;

                int pos = 0;
                int objCount = 0;
                if (MS_Base.LoadBytes_Int32(recvPacket._pData, ref pos, ref objCount) == false) return false;
                int count = 0;
                while (pos < recvPacket._pData.Length)
                {
                    MD_ObjectData obj = new MD_ObjectData();
                    if (obj.LoadBytes(recvPacket._pData, ref pos, mjgs.PcnVersion, mjgs.IsBeforeVersionDecrease) == true)
                    {
                        _listObjectDataMD.Add(obj);
                        count++;
                        if (count == objCount)
                            break;
                    }
                    else
                    {
                        returnValue = false;
                        break;
                    }
                }
            }
            
            return returnValue;
        }

        /// <summary>
        /// Device records; each one becomes a row of the data table.
        /// </summary>
        List<MS_DeviceData> _listDeviceData = new List<MS_DeviceData>();
        /// <summary>
        /// Tries the plain data with the flag false and then true, then does the same on the
        /// partially decrypted data when present; the first full parse wins.
        /// </summary>
        private bool ThrPcnRpc_GetDeviceList()
        {
            _listDeviceData.Clear();

            MjgsPacket recvPacket = (_pcnConnect.Prot as ProtoMjgs).MjgsSendPacketGetAnswer((int)MS_DM_CODE.MJGS_COMMAND_DM_GET_DEVICES, null, 0, 0);
            if (recvPacket == null)
                return false;

            bool res = false;
            if (res == false)
                res = DeviceListTryParse(recvPacket._pData, false);
            if (res == false)
                res = DeviceListTryParse(recvPacket._pData, true);
            if (recvPacket._pDataPartiallyDecrypted.Length > 0)
            {
            if (res == false)
                res = DeviceListTryParse(recvPacket._pDataPartiallyDecrypted, false);
            if (res == false)
                res = DeviceListTryParse(recvPacket._pDataPartiallyDecrypted, true);
            }

            return res;
        }

        bool DeviceListTryParse(byte[] inBuf, bool tryWithoutStrUnknown)
        {
            _listDeviceData.Clear();

            ProtoMjgs mjgs = _pcnConnect.Prot as ProtoMjgs;

            bool result = true;
            // A buffer of 4 bytes or less yields an empty list and true.
            int pos = 4;        // Первые 4 байта это точно не устройство
            while (pos < inBuf.Length)
            {
                MS_DeviceData obj = new MS_DeviceData();
                if (obj.LoadBytes(inBuf, ref pos, mjgs.PcnVersion, tryWithoutStrUnknown) == true)
                {
                    _listDeviceData.Add(obj);
                }
                else
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a flat table with one row per device and row_id counting from 1. Each row takes
        /// the first object whose device id matches and that object's first matching group. Where
        /// nothing matches, the row keeps 0 or empty strings.
        /// </summary>
        bool ThrPcnBuildDataTable()
        {
            _serverTableItems = new DataTable();

            DataColumn col = new DataColumn("row_id", System.Type.GetType("System.Int32"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_id", System.Type.GetType("System.Int32"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_name", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_number", System.Type.GetType("System.Int32"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_type", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_ver", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_sim1", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("dev_sim2", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);

            col = new DataColumn("obj_id", System.Type.GetType("System.Int32"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("obj_name", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("obj_settings", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("obj_state", System.Type.GetType("System.Int32"));
            _serverTableItems.Columns.Add(col);

            col = new DataColumn("group_id", System.Type.GetType("System.Int32"));
            _serverTableItems.Columns.Add(col);
            col = new DataColumn("group_name", System.Type.GetType("System.String"));
            _serverTableItems.Columns.Add(col);

            int rowId = 1;
            foreach (MS_DeviceData dev in _listDeviceData)
            {
                DataRow row = _serverTableItems.NewRow();
                row["row_id"] = rowId;
                row["dev_id"] = dev._nID;
                row["dev_name"] = dev._strName;
                row["dev_number"] = dev._nNumber;
                row["dev_type"] = dev._nType;
                row["dev_ver"] = "";
                row["dev_sim1"] = "";
                row["dev_sim2"] = "";
                row["obj_id"] = 0;
                row["obj_name"] = "";
                row["obj_settings"] = "";
                row["obj_state"] = 0;
                row["group_id"] = 0;
                row["group_name"] = "";

                foreach (MS_ObjectData obj in _listObjectData)
                {
                    if (obj._nDeviceID == dev._nID)
                    {
                        row["obj_id"] = obj._nID;
                        row["obj_name"] = obj._strName;
                        row["obj_settings"] = obj._strSettings;
                        row["obj_state"] = obj._nState;

                        foreach (MS_GroupData gr in _listGroupData)
                        {
                            if (gr._nID == obj._nGroup)
                            {
                                row["group_id"] = gr._nID;
                                row["group_name"] = gr._strName;
                                break;
                            }
                        }
                        break;
                    }
                }

                _serverTableItems.Rows.Add(row);
                rowId++;
            }

            return true;
        }
        #endregion
    }


    #region Класс состояний для List<>
    /// <summary>
    /// One known device. The constructor sets Found and OnlineChanged to true, so a device added
    /// during PcnDataProcess survives the sweep and raises Callback on that same pass.
    /// </summary>
    public class MirevelPcnDevices
    {
        public uint Serial { get; set; }
        public MirevelOnline Online { get; set; }
        public bool Found { get; set; }
        public bool OnlineChanged { get; set; }
        public MirevelDeviceTyp DevTyp { get; set; }

        public MirevelPcnDevices(uint serial, MirevelOnline online, MirevelDeviceTyp devTyp)
        {
            Serial = serial;
            Online = online;
            Found = true;
            OnlineChanged = true;
            DevTyp = devTyp;
        }
    }
    #endregion
}
