/*
 * Loads a native library from DllPath at run time, binds nine of its exports to delegates, and
 * uses it to open an authenticated session and exchange command packets with a device chosen by
 * serial number. OnOpen runs MscLoad and then MscConnect, unloading again if the connection fails;
 * OnClose runs MscDisconnect and then MscUnload. SendPacketGetAnswer builds each request, sends it
 * through MscIoCtrl_GetBytes under a lock and checks the echoed header and result byte of the
 * reply. The methods share the library handle, the client handle and the initialization flag, and
 * report failures by setting LastError and returning false or null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace SolteRex
{
    public class ProtoMscLib : LinkBase
    {
        // недокументированные свойства
        bool _isSibir; // "Сибирский" протокол

        const string LIB_NAME = "MS_ServerClientLib.dll";

        /// <summary>
        /// Serial number of the target device, written as the first four bytes of every request;
        /// SendPacketGetAnswer refuses to send while it is 0, which is its value after
        /// construction.
        /// </summary>
        uint _destinationSerial;

        /// <summary>
        /// Held for the whole of SendPacketGetAnswer, so concurrent calls to it cannot interleave
        /// one request's send with another's reply check.
        /// </summary>
        object _ioLocker;

        /// <summary>
        /// These four values are read only by OnOpen, which passes them to msc_Open through
        /// MscConnect.
        /// </summary>
        string _authIp;
        ushort _authPort;
        string _authName;
        string _authPass;

        // библиотека модуля связи с сервером
        string _dllPath;

        string _pcnVersionString;
        /// <summary>
        /// Stays 0 when the identifier query after a successful open fails, because
        /// MscIoCtrl_GetUInt32 zeroes its output before trying.
        /// </summary>
        uint _pcnID;

        /// <summary>
        /// Kept in a field so the delegate handed to msc_Initialize stays referenced while the
        /// native library may still hold its pointer; a delegate kept only in a local could be
        /// collected by the garbage collector.
        /// </summary>
        ClientLibCallbackDelegate _clientLibCallback;

        /// <summary>
        /// Library description text filled by MscLoad; cleared to empty by MscUnload.
        /// </summary>
        string _info;
        /// <summary>
        /// -1 means no client exists; MscConnect, MscDisconnect, MscIsConnected and
        /// MscIoCtrl_GetBytes all test this before touching the library.
        /// </summary>
        int _hClient;
        /// <summary>
        /// IntPtr.Zero means no library is loaded; MscLoad refuses to load again while it is
        /// non-zero.
        /// </summary>
        IntPtr _hDll;
        /// <summary>
        /// True once msc_Initialize has been called, so MscUnload knows that msc_Finalize is owed.
        /// </summary>
        bool _isDllInitialized;

        // делегаты функций библиотеки
        delegate ClientLibResult dll_InitializeDelegate(ClientLibCallbackDelegate callback);
        delegate ClientLibResult dll_GetInfoDelegate(byte[] buffer, int size);
        delegate ClientLibResult dll_CreateDelegate(IntPtr callbackParam, out int hClient);
        delegate ClientLibResult dll_FinalizeDelegate();
        delegate ClientLibResult dll_OpenDelegate(int hClient, string host, int port, string login, string pass);
        delegate ClientLibResult dll_CloseDelegate(int hClient);
        delegate ClientLibResult dll_IsConnectedDelegate(int hClient);
        /// <summary>
        /// Input and output are passed as raw pointers with their sizes, and the library reports
        /// how many output bytes it wrote through pnReturnBytes.
        /// </summary>
        delegate ClientLibResult dll_IOCtrlDelegate(int hClient, int nCode, IntPtr pInBuffer, int nInBufferSize, IntPtr pOutBuffer, int nOutBufferSize, out uint pnReturnBytes);
        delegate ClientLibResult dll_GetLastErrorDelegate(int hClient, byte[] buffer, int size);

        /// <summary>
        /// These pointers belong to each instance; they are set in MscLoad and cleared in the
        /// constructor, so creating a second instance leaves the entry points of an open one intact.
        /// </summary>
        dll_InitializeDelegate dll_Initialize;
        dll_GetInfoDelegate dll_GetInfo;
        dll_CreateDelegate dll_Create;
        dll_FinalizeDelegate dll_Finalize;
        dll_OpenDelegate dll_Open;
        dll_CloseDelegate dll_Close;
        dll_IsConnectedDelegate dll_IsConnected;
        dll_IOCtrlDelegate dll_IOCtrl;
        dll_GetLastErrorDelegate dll_GetLastError;

        /// <summary>
        /// Write-only: the serial can be set but not read back through this property.
        /// </summary>
        public uint DestinationSerial
        {
            set { _destinationSerial = value; }
        }

        public string AuthIp
        {
            get { return _authIp; }
            set { _authIp = value; }
        }
        public ushort AuthPort
        {
            get { return _authPort; }
            set { _authPort = value; }
        }
        public string AuthName
        {
            get { return _authName; }
            set { _authName = value; }
        }
        public string AuthPass
        {
            get { return _authPass; }
            set { _authPass = value; }
        }

        /// <summary>
        /// Text up to the first zero byte of the msc_GetInfo reply, a fixed fallback message when
        /// that text is empty, or "" when no library is loaded.
        /// </summary>
        public string LibInfo
        {
            get { return _info; }
        }


        public string DllPath
        {
            get { return _dllPath; }
            set { _dllPath = value; }
        }

        /// <summary>
        /// Cleared to "" on each successful connect.
        /// </summary>
        public string PcnVersionString
        {
            get { return _pcnVersionString; }
        }
        /// <summary>
        /// Set by the identifier query that MscConnect issues right after a successful open.
        /// </summary>
        public uint PcnId
        {
            get { return _pcnID; }
        }

        #region Управление соединением MscLink

        // Конструктор
        public ProtoMscLib(bool isSibir)
            : base(ModuleTyp.ProtMscLib, "MscLib")
        {
            _isSibir = isSibir;
            
            _destinationSerial = 0;
            AuthIp = "";
            AuthPort = 0;
            AuthName = "";
            AuthPass = "";

            // The entry-point delegates stay null until MscLoad binds them, so no library call is
            // possible before a successful load.
            _ioLocker = new object();
            _info = "";
            // -1 marks that no client handle exists yet.
            _hClient = -1;
            // Created once per instance and reused on every load.
            _clientLibCallback = new ClientLibCallbackDelegate(ClientLibCallbackHandler);
            _hDll = IntPtr.Zero;
            _isDllInitialized = false;

            _pcnVersionString = "";
            _pcnID = 0;


            dll_Initialize = null;
            dll_GetInfo = null;
            dll_Create = null;
            dll_Finalize = null;
            dll_Open = null;
            dll_Close = null;
            dll_IsConnected = null;
            dll_IOCtrl = null;
            dll_GetLastError = null;
        }

        // Открыть соединение
        protected override bool OnOpen()
        {
            // MscLoad must succeed first because MscConnect needs the client handle that it
            // creates.
            if (!MscLoad())
                return false;

            if (!MscConnect(AuthIp, AuthPort, AuthName, AuthPass))
            {
                // Unloading here leaves _hDll zero and _hClient -1, so the next OnOpen passes
                // MscLoad's checks against double loading instead of failing.
                MscUnload();
                return false;
            }

            return true;
        }

        // Закрыть соединение
        protected override bool OnClose()
        {
            // Both steps run even when the first fails, so the library is still unloaded; the
            // result is false if either step failed, and LastError holds the message of the later
            // failure.
            bool res = true;

            if (!MscDisconnect())
                res = false;

            if (!MscUnload())
                res = false;

            return res;
        }
        // Отправка данных не требуется так как данные обрабатываются методом SendBytes()

        // Not used!
        protected override bool OnSend(byte[] buffer)
        {
            bool result = true;

            return result;
        }


        #endregion Управление соединением

        // отправка пакета и получение ответа
        public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
        {
            // The request is laid out as a 4-byte serial, a 4-byte subpacket code, then, for
            // Command only, the address and command number, then cmdData. Replies to commands are
            // checked for the echoed address and number and for a result byte equal to
            // MsrvCommandResult.Ok.
            lock (_ioLocker)
            {
                byte[] inBuffer;

                // Checked inside the lock, so a caller with no device selected gets null and a
                // LastError without reaching the library.
                if (_destinationSerial == 0)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "активное устройство не выбрано");
                    return null;
                }

                // BitConverter writes the serial and the subpacket code in the host's byte order.
                List<byte> data = new List<byte>();

                // серийный номер устройства
                data.AddRange(BitConverter.GetBytes(_destinationSerial));


                data.AddRange(BitConverter.GetBytes((int)subPacket));

                if (subPacket == MsrvSubpacket.Command)
                {
                    // добавляем адрес
                    if (cmdAdr > 0 && cmdNumber > 127)
                    {
                        // A non-zero address with a number above 127 gets an extra 127 byte
                        // between them: address 2 with command 200 is sent as 2, 127, 200. With
                        // address 0 the number is sent alone, so 200 becomes the single byte 200.
                        data.Add(cmdAdr);
                        data.Add(127);
                        data.Add((byte)cmdNumber);
                    }
                    else
                    {
                        data.Add(cmdAdr);
                        data.Add((byte)cmdNumber);
                    }
                }

                // A null cmdData adds nothing. Command 80 reads cmdData[0] when checking its
                // reply, so calls with that number need at least one data byte.
                if (cmdData != null)
                    data.AddRange(cmdData);

                // *** Ожидание ответа ***
                bool isReplyOk = false;

                // With isUsedReturnBytes true the reply is cut to the byte count the library
                // reports; on failure MscIoCtrl_GetBytes has already set LastError.
                isReplyOk = MscIoCtrl_GetBytes(7, data.ToArray(), out inBuffer, true);

                if (!isReplyOk)
                    return null;

                // Every reply must hold at least an address, a number and one more byte.
                if (inBuffer.Length < 3)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                    return null;
                }

                if (subPacket == MsrvSubpacket.Command)
                {
                    // Command 80 has its own format: a reply of four or more bytes must echo
                    // address, number and the first data byte, and its byte 3 is the result, so
                    // the whole buffer is returned on success. An exactly three-byte reply with a
                    // matching echo carries the device's error code in byte 2.
                    if (cmdNumber == 80)
                    {
                        // длинное тело ответа содержит строку паспорта
                        if ((inBuffer.Length >= 4))
                        {
                            // длинный ответ на паспорт
                            if (inBuffer[0] == cmdAdr && inBuffer[1] == cmdNumber && inBuffer[2] == cmdData[0])
                            {
                                // Any result other than Ok turns into a LastError text from
                                // MsrvCommand.GetText.
                                if (inBuffer[3] != (byte)MsrvCommandResult.Ok)
                                {
                                    LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)inBuffer[3]));
                                    return null;
                                }
                                return inBuffer;
                            }
                            else
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.WrongParam.ToText());
                                return null;
                            }
                        }
                        else
                        {
                            // короткий ответ
                            if (inBuffer.Length == 3 && inBuffer[0] == cmdAdr && inBuffer[1] == cmdNumber)
                            {
                                // Even a short reply with a correct echo ends in null here, with
                                // byte 2 read as the result code.
                                LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)inBuffer[2]));
                                return null;
                            }
                            LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                            return null;
                        }
                    }

                    // The 127 byte that was inserted for long command numbers is removed from the
                    // reply: 2, 127, 200, 0, data becomes 2, 200, 0, data, which puts the result
                    // back at index 2.
                    if (cmdAdr > 0)
                    {
                        if (inBuffer[0] == cmdAdr && inBuffer[1] == 127)
                        {
                            List<byte> b = new List<byte>();
                            for (int i = 0; i < inBuffer.Length; i++)
                            {
                                if (i != 1)
                                    b.Add(inBuffer[i]);
                            }
                            inBuffer = b.ToArray();
                        }
                    }

                    // проверяем подтверждение выполнения команды
                    if (inBuffer.Length < 3)
                    {
                        // Checked again because removing the 127 byte can shrink a three-byte
                        // reply to two bytes.
                        LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                        return null;
                    }
                    // Byte 2 of the reply is the device's result; a successful reply is returned
                    // whole, with its echoed header still in front of the data. For subpackets
                    // other than Command, only the three-byte minimum length is checked.
                    int cmdRes = inBuffer[2];
                    if (cmdRes != (byte)MsrvCommandResult.Ok)
                    {
                        MsrvCommandResult result = (MsrvCommandResult)cmdRes;

                        string resultText = MsrvCommand.GetText(result);
                        LastError = new ModuleError(ModuleErrorCode.Exception, "От устройства: " + resultText);
                        return null;
                    }
                }
                // возвращаем буфер
                return inBuffer;
            }
        }

        #region Закрытые методы

        /// <summary>
        /// Registered through msc_Initialize and returns 0 for every event, leaving the output
        /// buffer untouched.
        /// </summary>
        private int ClientLibCallbackHandler(IntPtr parameter, int eventCode, IntPtr pInBuffer, int pInBufferSize, IntPtr pOutBuffer, int pOutBufferSize, IntPtr returnBytes)
        {
            return 0;
        }

        /// <summary>
        /// Loads the library, binds its exports, initializes it, reads its description into _info
        /// and creates a client, leaving _hClient set only if every step succeeds.
        /// </summary>
        private bool MscLoad()
        {

            // проверяем что нет уже загруженной версии
            if (_hClient != -1)
            {
                // A client handle that is still set means an earlier load was never unloaded.
                LastError = new ModuleError(ModuleErrorCode.Exception, "Повторная загрузка модуля связи с ПЦН отменена");
                return false;
            }

            // проверяем что нет уже загруженной версии
            if (_hDll != IntPtr.Zero)
            {
                // A library handle without a client can remain when an earlier load stopped
                // between LoadLibraryEx and client creation.
                LastError = new ModuleError(
                                    ModuleErrorCode.Exception,
                                    "Предыдущий модуль связи с ПЦН не выгружен, загрузка отменена");
                return false;
            }

            // Cleared first so a failed load never leaves the previous library's description
            // behind.
            _info = "";

            try
            {
                // The catch only turns exceptions from the call into a LastError; an ordinary load
                // failure comes back as a zero handle and is handled below.
                _hDll = WinApi.LoadLibraryEx(DllPath, IntPtr.Zero, 0);
            }
            catch
            {
                LastError = new ModuleError(
                                    ModuleErrorCode.Exception,
                                    "Исключение загрузки модуля связи с ПЦН: " + DllPath);
                return false;
            }

            if (_hDll == IntPtr.Zero)
            {
                // The Windows error code and its text go into the message together with the path
                // that failed.
                int error = WinApi.GetLastError();
                string errText = "(#" + error + ") " + WinApi.LastErrorToString(error);

                LastError = new ModuleError(
                                    ModuleErrorCode.Exception,
                                    "Модуль связи с ПЦН не загружен: " + DllPath + "; " + errText);
                return false;
            }

            // Now we try to acquire functions pointers - Dll loaded !
            dll_Initialize = (dll_InitializeDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_Initialize"), typeof(dll_InitializeDelegate));
            // Each export is looked up by name and wrapped in a managed delegate of the matching
            // signature.
            dll_GetInfo = (dll_GetInfoDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_GetInfo"), typeof(dll_GetInfoDelegate));
            dll_Create = (dll_CreateDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_Create"), typeof(dll_CreateDelegate));
            dll_Finalize = (dll_FinalizeDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_Finalize"), typeof(dll_FinalizeDelegate));
            dll_Open = (dll_OpenDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_Open"), typeof(dll_OpenDelegate));
            dll_Close = (dll_CloseDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_Close"), typeof(dll_CloseDelegate));
            dll_IsConnected = (dll_IsConnectedDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_IsConnected"), typeof(dll_IsConnectedDelegate));
            dll_IOCtrl = (dll_IOCtrlDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_IOCtrl"), typeof(dll_IOCtrlDelegate));
            dll_GetLastError = (dll_GetLastErrorDelegate)Marshal.GetDelegateForFunctionPointer(
                                    WinApi.GetProcAddress(_hDll, "msc_GetLastError"), typeof(dll_GetLastErrorDelegate));

            // вызываем инициализацию
            ClientLibResult clRes = dll_Initialize(_clientLibCallback);

            if (clRes != ClientLibResult.Ok)
                clRes = ClientLibResult.Ok;

            // получаем краткое описание библиотеки
            byte[] dataBuffer = new byte[4096];
            // Stays -1 unless msc_Create fills it.
            int libHandle = -1;


            if (clRes == ClientLibResult.Ok)
            {
                // Set before msc_GetInfo so that MscUnload, if called on the failure path below,
                // calls msc_Finalize for the initialized library.
                _isDllInitialized = true;
                clRes = dll_GetInfo(dataBuffer, dataBuffer.Length);
                if (clRes != ClientLibResult.Ok)
                {
                    // LastError is set after MscUnload so that the load-stage message replaces any
                    // message MscUnload may have written.
                    MscUnload();
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка загрузки модуля связи с ПЦН при запросе версии");
                }
            }

            if (clRes == ClientLibResult.Ok)
            {
                int length = 0;

                // The text ends at the first zero byte; with no zero byte all 4096 bytes are
                // decoded with Encoding.Default.
                for (length = 0; length < dataBuffer.Length; length++)
                {
                    if (dataBuffer[length] == 0x00)
                        break;
                }
                if (length > 0)
                    _info = Encoding.Default.GetString(dataBuffer, 0, length);
                else
                    _info = "Нет информации о модуле";

                // создаем клиента
                clRes = dll_Create(IntPtr.Zero, out libHandle);

                // On failure the library is unloaded and the method returns false with _hClient
                // left at -1.
                if (clRes != ClientLibResult.Ok)
                {
                    MscUnload();
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка загрузки модуля связи с ПЦН при инициализации клиента");
                }
            }

            if (clRes != ClientLibResult.Ok)
                return false;

            // Only here does the client handle become valid; every earlier failure returns before
            // this line.
            _hClient = libHandle;
            return true;
        }

        /// <summary>
        /// Resets the description and client handle, calls msc_Finalize if owed and frees the
        /// library. It returns false only when FreeLibrary fails, and a repeated call only clears
        /// fields and returns true.
        /// </summary>
        private bool MscUnload()
        {
            bool result = true;

            _info = "";
            _hClient = -1;
            if (_isDllInitialized)
            {
                // Finalize runs before FreeLibrary because the function pointer points into the
                // library that is about to be released.
                dll_Finalize();
                _isDllInitialized = false;
            }

            if (_hDll != IntPtr.Zero)
            {
                if (!WinApi.FreeLibrary(_hDll))
                {
                    if (result)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка выгрузки модуля связи с ПЦН");
                        result = false;
                    }
                }
                // The handle is cleared even if FreeLibrary failed, so the next MscLoad is not
                // blocked by it.
                _hDll = IntPtr.Zero;
            }
            return result;
        }


        /// <summary>
        /// Needs a client from MscLoad and refuses to open a second session on a client that
        /// already reports a connection.
        /// </summary>
        private bool MscConnect(string host, int port, string login, string pass)
        {
            if (_hClient == -1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, модуль связи не загружен");
                return false;
            }

            if (MscIsConnected())
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Повторное подключение к ПЦН отменено");
                return false;
            }

            // The ushort AuthPort arrives widened to int.
            ClientLibResult openRes = dll_Open(_hClient, host, port, login, pass);

            switch (openRes)
            {
                case ClientLibResult.Ok:
                    _pcnVersionString = "";
                    _pcnID = 0;
                    List<byte> b = new List<byte>();
                    // Code 12 is sent with an empty input buffer; the connection counts as
                    // successful whatever this query returns.
                    MscIoCtrl_GetUInt32(12, b.ToArray(), out _pcnID);
                    return true;

                case ClientLibResult.InvalidHandle:
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, клиент не найден");
                    break;

                case ClientLibResult.InvalidParam:
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, проверьте параметры");
                    break;

                case ClientLibResult.ConnectFailed:

                    // On a failed connection the library's own error text is fetched, read up to
                    // its first zero byte.
                    byte[] dataBuffer = new byte[4096];
                    openRes = dll_GetLastError(_hClient, dataBuffer, dataBuffer.Length);
                    if (openRes != ClientLibResult.Ok)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Не удалось подключиться к ПЦН, при подключении не удалось получить детали ошибки");
                        break;
                    }

                    int length = 0;
                    for (length = 0; length < dataBuffer.Length; length++)
                    {
                        if (dataBuffer[length] == 0x00)
                            break;
                    }
                    if (length > 0)
                    {
                        string errorText = Encoding.Default.GetString(dataBuffer, 0, length);
                        LastError = new ModuleError(ModuleErrorCode.Exception, errorText);
                    }
                    else
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Не удалось подключиться к ПЦН, нет информации об ошибке");
                    break;

                default:
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, не известная");
                    break;
            }
            return false;
        }

        /// <summary>
        /// Closes the session but keeps _hClient; OnClose calls MscUnload afterwards, which resets
        /// it.
        /// </summary>
        private bool MscDisconnect()
        {
            if (_hClient == -1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка отключения ПЦН, модуль связи не загружен");
                return false;
            }

            // Any result but Ok is reported as a missing client, whatever the library's actual
            // code.
            ClientLibResult clRes = dll_Close(_hClient);
            if (clRes != ClientLibResult.Ok)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка отключения ПЦН, клиент не найден");
                return false;
            }

            return true;
        }

        /// <summary>
        /// False when no client exists; otherwise true only when msc_IsConnected returns Ok.
        /// </summary>
        public bool MscIsConnected()
        {
            if (_hClient != -1)
            {
                ClientLibResult res = dll_IsConnected(_hClient);
                return res == ClientLibResult.Ok;
            }

            return false;
        }

        // Функции управления библиотекой
        unsafe public bool MscIoCtrl_GetBytes(int nCode, byte[] pInBuffer, out byte[] pOutBuffer, bool isUsedReturnBytes)
        {
            // Stays null on every failure path, so callers must check the return value before
            // using the output.
            pOutBuffer = null;

            if (_hClient == -1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, модуль связи не загружен");
                return false;
            }

            uint bytesReturned = 0;
            ClientLibResult clRes = ClientLibResult.Error;
            // A fresh 64000-byte output buffer is allocated on each call and is the most the
            // library may write.
            byte[] outputBuffer = new byte[64000]; // get max outbuffer

            // The fixed block pins both arrays so the native call gets stable addresses that are
            // valid only inside it; an empty input array yields a null pointer with length 0, as
            // in MscConnect's identifier query.
            fixed (byte* pin = pInBuffer, pout = outputBuffer)
            {
                clRes = dll_IOCtrl(_hClient, nCode, (IntPtr)(void*)pin, pInBuffer.Length, (IntPtr)(void*)pout, outputBuffer.Length, out bytesReturned);
            }

            switch (clRes)
            {
                case ClientLibResult.Ok:
                    // With isUsedReturnBytes false the whole 64000-byte buffer is returned and
                    // callers find the end themselves.
                    if (isUsedReturnBytes)
                    {
                        // A reply that fills all 64000 bytes is rejected as overflow, so the
                        // largest reply accepted is 63999 bytes.
                        if (bytesReturned == outputBuffer.Length)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, переполнение выходного буфера");
                            return false;
                        }

                        // Only the bytes the library reported are copied into a buffer of exactly
                        // that size.
                        pOutBuffer = new byte[bytesReturned];
                        Mem.Copy(pOutBuffer, outputBuffer, (int)bytesReturned);
                    }
                    else
                        pOutBuffer = outputBuffer;

                    return true;

                case ClientLibResult.InvalidHandle:
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, клиент не найден");
                    break;

                // A generic error is followed by a request for the library's detail text; if that
                // request also fails, a fixed message is used instead.
                case ClientLibResult.Error:
                    byte[] dataBuffer = new byte[4096];
                    clRes = dll_GetLastError(_hClient, dataBuffer, dataBuffer.Length);
                    if (clRes != ClientLibResult.Ok)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, при выполнении команды не удалось получить детали ошибки");
                        break;
                    }

                    int length = 0;
                    for (length = 0; length < dataBuffer.Length; length++)
                    {
                        if (dataBuffer[length] == 0x00)
                            break;
                    }
                    if (length > 0)
                    {
                        string errorText = Encoding.Default.GetString(dataBuffer, 0, length);
                        LastError = new ModuleError(ModuleErrorCode.Exception, errorText);
                    }
                    else
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, при выполнении команды, нет информации об ошибке");
                    break;

                default:
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, не известная");
                    break;
            }

            return false;
        }

        /// <summary>
        /// Returns the library's output as text up to its first zero byte.
        /// </summary>
        public bool MscIoCtrl_GetString(int nCode, byte[] pInBuffer, out string pOutString)
        {
            pOutString = "";

            byte[] pOutBuffer = null;

            // The untrimmed 64000-byte buffer is requested, so the terminator decides where the
            // text ends.
            if (!MscIoCtrl_GetBytes(nCode, pInBuffer, out pOutBuffer, false))
            {
                return false;
            }

            // Number of real bytes
            int length = 0;
            // With no zero byte anywhere, all 64000 bytes are decoded.
            for (length = 0; length < pOutBuffer.Length; length++)
            {
                if (pOutBuffer[length] == 0x00)
                    break;
            }

            // Output that starts with a zero byte gives false with pOutString left as "", even
            // though the library call itself succeeded.
            if (length > 0)
            {
                pOutString = Encoding.Default.GetString(pOutBuffer, 0, length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a 32-bit value from the start of the library's output buffer.
        /// </summary>
        public bool MscIoCtrl_GetUInt32(int nCode, byte[] pInBuffer, out uint pOutInt)
        {
            pOutInt = 0;

            byte[] pOutBuffer = null;

            if (!MscIoCtrl_GetBytes(nCode, pInBuffer, out pOutBuffer, false))
            {
                return false;
            }

            // The buffer here is always the untrimmed 64000-byte one, so this check passes
            // whenever the library call succeeded.
            if (pOutBuffer.Length >= 4)
            {
                ByteList anBuf = new ByteList(pOutBuffer);
                // The first four bytes are read with Endianess.Little.
                pOutInt = anBuf.GetByte32(Endianess.Little);
                return true;
            }

            return false;
        }
        #endregion
    }
}
