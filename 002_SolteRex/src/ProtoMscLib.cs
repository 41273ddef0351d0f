/*
 * Link module that reaches devices through a native client library loaded at run time. OnOpen
 * loads the library, binds its exports, initializes it, reads its info text and creates a client
 * handle in MscLoad, then connects with the stored credentials in MscConnect; OnClose disconnects
 * and unloads. SendPacketGetAnswer prefixes each request with the selected device serial and
 * subpacket code, passes it through the library's IO-control call, then checks and trims the
 * reply. _hClient of -1 marks the unloaded state, and connect, disconnect, the connection check
 * and IO-control all test it first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SolteRex
{
    public class ProtoMscLib : LinkBase
    {
        #region DO - Define

        private const string LIB_NAME = "MS_ServerClientLib.dll";
        #endregion DO - Define

        #region PV - Private variables

        private bool _isSibir;
        /// <summary>
        /// Serial of the device commands are addressed to. 0 means none is selected, and
        /// SendPacketGetAnswer refuses to send then. It can only be set from outside.
        /// </summary>
        private uint _destinationSerial;
        /// <summary>
        /// Lock for SendPacketGetAnswer, so one request and its reply pass through the client at a
        /// time.
        /// </summary>
        private object _ioLocker;

        /// <summary>
        /// Connection settings read by OnOpen and passed to MscConnect; the 16-bit port is widened
        /// to int for the library's open call.
        /// </summary>
        private string _authIp;
        private ushort _authPort;
        private string _authName;
        private string _authPass;

        private string _dllPath;
        private string _pcnVersionString;
        /// <summary>
        /// Filled by MscConnect from the GetPcnId IO-control after a successful open; it stays 0 if
        /// that query fails.
        /// </summary>
        private uint _pcnID;

        /// <summary>
        /// Kept in a field so the delegate handed to the native library stays reachable, and is not
        /// collected, for as long as this instance lives.
        /// </summary>
        private ClientLibCallbackDelegate _clientLibCallback;
        private string _info;

        /// <summary>
        /// Client handle from the library's create call; -1 before a load completes and after
        /// MscUnload.
        /// </summary>
        private Int32 _hClient;
        /// <summary>
        /// Module handle from LoadLibraryEx; IntPtr.Zero when nothing is loaded, which MscLoad
        /// requires before it loads again.
        /// </summary>
        private IntPtr _hDll;
        /// <summary>
        /// Set once initialize has been called, so MscUnload calls finalize only then.
        /// </summary>
        private bool _isDllInitialized;

        #endregion PV - Private variables

        #region PV - DLL functions

        /// <summary>
        /// Signatures of the library's exports; MscLoad binds each one by export name through
        /// GetProcAddress.
        /// </summary>
        private delegate ClientLibResult dll_CloseDelegate(Int32 hClient);
        private delegate ClientLibResult dll_CreateDelegate(IntPtr callbackParam, out Int32 hClient);
        private delegate ClientLibResult dll_FinalizeDelegate();
        private delegate ClientLibResult dll_GetInfoDelegate(byte[] buffer, Int32 size);
        private delegate ClientLibResult dll_GetLastErrorDelegate(Int32 hClient, byte[] buffer, Int32 size);
        /// <summary>
        /// Input and output buffers are raw pointers with their sizes; the library reports how many
        /// bytes it wrote through pnReturnBytes.
        /// </summary>
        private delegate ClientLibResult dll_IOCtrlDelegate(Int32 hClient, Int32 nCode, IntPtr pInBuffer, Int32 nInBufferSize, IntPtr pOutBuffer, Int32 nOutBufferSize, out UInt32 pnReturnBytes);
        private delegate ClientLibResult dll_InitializeDelegate(ClientLibCallbackDelegate callback); 
        private delegate ClientLibResult dll_IsConnectedDelegate(Int32 hClient);
        private delegate ClientLibResult dll_OpenDelegate(Int32 hClient, string host, Int32 port, string login, string pass);

        /// <summary>
        /// These belong to each instance; they are set in MscLoad, so a second instance leaves the
        /// entry points of an open one intact.
        /// </summary>
        private dll_InitializeDelegate dll_Initialize = null;
        private dll_GetInfoDelegate dll_GetInfo = null;
        private dll_CreateDelegate dll_Create = null;
        private dll_FinalizeDelegate dll_Finalize = null;
        private dll_OpenDelegate dll_Open = null;
        private dll_CloseDelegate dll_Close = null;
        private dll_IsConnectedDelegate dll_IsConnected = null;
        private dll_IOCtrlDelegate dll_IOCtrl = null;
        private dll_GetLastErrorDelegate dll_GetLastError = null;

        #endregion PV - DLL functions

        #region PP - Public property

        public uint DestinationSerial { set { _destinationSerial = value; } }
        public string AuthIp { get { return _authIp; } set { _authIp = value; } }
        public UInt16 AuthPort { get { return _authPort; } set { _authPort = value; } }
        public string AuthName { get { return _authName; } set { _authName = value; } }
        public string AuthPass { get { return _authPass; } set { _authPass = value; } }

        public string LibInfo { get { return _info; } }
        public string DllPath { get { return _dllPath; } set { _dllPath = value; } }
        public string PcnVersionString { get { return _pcnVersionString; } }
        public uint PcnId { get { return _pcnID; } }

        /// <summary>
        /// Тип клиента, дополнительно к логину, пароль: "pcn" -0, "msrvscli" -1
        /// </summary>
        public int CliTyp { get; set; }

        #endregion PP - Public property

        #region MF - Methods

        #region MF - Constructor

        public ProtoMscLib(bool isSibir)
            : base(ModuleTyp.ProtMscLib, "MscLib")
        {
            _isSibir = isSibir;
            _destinationSerial = 0;
            AuthIp = "";
            AuthPort = 0;
            AuthName = "";
            AuthPass = "";
            // -1 means no client type is sent before connecting.
            CliTyp = -1;

            _ioLocker = new object();

            _info = "";

            // -1 with a zero module handle is the unloaded state MscLoad needs in order to
            // proceed.
            _hClient = -1;
            _clientLibCallback = new ClientLibCallbackDelegate(this.ClientLibCallbackHandler);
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

        #endregion MF - Constructor

        #region MF - Override

        protected override bool OnOpen()
        {
            if (!MscLoad())
                return false;

            // A failed connect unloads the library again, so a later open starts from the unloaded
            // state MscLoad requires.
            if (!MscConnect(AuthIp, AuthPort, AuthName, AuthPass, CliTyp))
            {
                MscUnload();
                return false;
            }
            return true;
        }

        protected override bool OnClose()
        {
            bool res = true;
            // Unload is attempted even when disconnect fails; the result is false if either step
            // failed.
            if (!MscDisconnect())
                res = false;
            if (!MscUnload())
                res = false;
            return res;
        }

        protected override bool OnSend(byte[] buffer)
        {
            // Sends nothing and reports success; device requests in this class go through
            // SendPacketGetAnswer.
            return true;
        }


        #endregion MF - Override

        #region MF - Operation

        /// <summary>
        /// Returns the reply bytes, or null with LastError set. For command subpackets a reply
        /// starts with address, command number and result byte, and a non-Ok result becomes an
        /// error message through MsrvCommand.GetText.
        /// </summary>
        public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, Int32 cmdNumber, byte[] cmdData, int timeoutMsOverride = 0)
        {
            lock (_ioLocker)
            {
                if (_destinationSerial == 0)
                {
                    LastError = new ModuleError(ModuleErrorCode.Exception, "активное устройство не выбрано");
                    return null;
                }

                List<Byte> packetData = new List<byte>();
                // BitConverter uses the machine's byte order; on a little-endian machine serial
                // 1000 becomes E8,03,00,00, and the 4-byte subpacket code follows it.
                packetData.AddRange(BitConverter.GetBytes(_destinationSerial));
                packetData.AddRange(BitConverter.GetBytes((Int32)subPacket));

                // Only command subpackets get the address and number header; other subpackets
                // carry serial, subpacket code and cmdData alone.
                if (subPacket == MsrvSubpacket.Command)
                {
                    // With a nonzero address, command numbers above 127 are escaped as address,
                    // 127, number: address 3 with command 200 gives 3,127,200. Command 80 gives
                    // 3,80.
                    if (cmdAdr > 0 && cmdNumber > 127)
                    {
                        packetData.Add(cmdAdr);
                        packetData.Add(127);
                        packetData.Add((byte)cmdNumber);
                    }
                    else
                    {
                        packetData.Add(cmdAdr);
                        packetData.Add((byte)cmdNumber);
                    }
                }

                if (cmdData != null)
                    packetData.AddRange(cmdData);

                byte[] dataOut;
                // true makes the IO-control copy out exactly the returned byte count, so dataOut
                // has the reply's real length.
                if (MscIoCtrl_GetBytes((int)ClientLibIoCode.SendCommandMirevel, packetData.ToArray(), out dataOut, true))
                {
                    if (subPacket == MsrvSubpacket.Command)
                    {
                        // Command 80 replies echo address, command and the first data byte, with
                        // the result in byte 3; a 3-byte reply with matching address and command
                        // carries the result in byte 2 instead. This branch reads cmdData[0], so
                        // command 80 needs at least one data byte.
                        if (cmdNumber == 80)
                        {
                            if (dataOut.Length >= 4)
                            {
                                if (dataOut[0] == cmdAdr && dataOut[1] == cmdNumber && dataOut[2] == cmdData[0])
                                {
                                    if (dataOut[3] != (byte)MsrvCommandResult.Ok)
                                    {
                                        LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)dataOut[3]));
                                        return null;
                                    }
                                    // Returned whole, header included; the general length and
                                    // result checks below are not reached for command 80.
                                    return dataOut;
                                }
                                else
                                {
                                    LastError = new ModuleError(ModuleErrorCode.Exception, Attributes.ToText(ProtoError.WrongParam));
                                    return null;
                                }
                            }
                            else if (dataOut.Length == 3 && dataOut[0] == cmdAdr && dataOut[1] == cmdNumber)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, MsrvCommand.GetText((MsrvCommandResult)dataOut[2]));
                                return null;
                            }
                            else
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                                return null;
                            }
                        }
                        else
                        {
                            // Removes the 127 escape: dropping byte 1 turns 3,127,200,0,... into
                            // 3,200,0,..., so the result byte sits at index 2 as it does for short
                            // commands.
                            if (cmdAdr > 0 && dataOut.Length >= 3 && dataOut[0] == cmdAdr && dataOut[1] == 127)
                            {
                                List<byte> temp = new List<byte>();
                                for (int i = 0; i < dataOut.Length; i++)
                                    if (i != 1)
                                        temp.Add(dataOut[i]);

                                dataOut = temp.ToArray();
                            }
                        }

                        // Every command reply must hold at least address, command number and
                        // result byte.
                        if (dataOut.Length < 3)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "ошибка длины принятого пакета");
                            return null;
                        }
                        int cmdResult = dataOut[2];
                        if (cmdResult != (byte)MsrvCommandResult.Ok)
                        {
                            string errorText = MsrvCommand.GetText((MsrvCommandResult)cmdResult);
                            LastError = new ModuleError(ModuleErrorCode.Exception, "От устройства: " + errorText);
                            return null;
                        }
                    }
                    // Replies to non-command subpackets are returned as received, with no header
                    // checks.
                    return dataOut;
                }
                // IO-control failed; MscIoCtrl_GetBytes has already set LastError.
                return null;
            }
        }

#pragma warning disable 0168
        /// <summary>
        /// Handler passed to the library's initialize call; it answers every event with 0 and does
        /// nothing else.
        /// </summary>
        int ClientLibCallbackHandler(IntPtr parameter, Int32 eventCode, IntPtr pInBuffer, Int32 pInBufferSize,
                                     IntPtr pOutBuffer, Int32 pOutBufferSize, IntPtr returnBytes)
        {
            return 0;
        }
#pragma warning restore 0168

        #endregion MF - Operation

        #region MF - DLL

        /// <summary>
        /// Loads the library from DllPath, binds its nine exports, initializes it, reads its info
        /// text and creates one client. It refuses while a client or module handle is still
        /// present. Failures after initialization call MscUnload, which finalizes, frees the module
        /// and clears the handles.
        /// </summary>
        bool MscLoad()
        {
            if (_hClient != -1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Повторная загрузка модуля связи с ПЦН отменена");
                return false;
            }
            if (_hDll != IntPtr.Zero)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Предыдущий модуль связи с ПЦН не выгружен, загрузка отменена");
                return false;
            }
            _info = "";

            try
            {
                // LoadLibraryEx with flags 0 loads as LoadLibrary does; a zero handle is reported
                // below with the Win32 error number and its text.
                _hDll = WinApi.LoadLibraryEx(DllPath, IntPtr.Zero, 0);
            }
#pragma warning disable 0168
            catch (Exception ex)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Исключение загрузки модуля связи с ПЦН: " + DllPath);
                return false;
            }
#pragma warning restore 0168
            if (_hDll == IntPtr.Zero)
            {
                int err = WinApi.GetLastError();
                string errStr = "(#" + err.ToString() + ") " + WinApi.LastErrorToString(err);
                LastError = new ModuleError(ModuleErrorCode.Exception, "Модуль связи с ПЦН не загружен: " + DllPath + "; " + errStr);
                return false;
            }

            // Each GetProcAddress result goes straight to GetDelegateForFunctionPointer, so every
            // named export must exist in the loaded library.
            dll_Initialize = (dll_InitializeDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_Initialize"), typeof(dll_InitializeDelegate));
            dll_GetInfo = (dll_GetInfoDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_GetInfo"), typeof(dll_GetInfoDelegate));
            dll_Create = (dll_CreateDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_Create"), typeof(dll_CreateDelegate));
            dll_Finalize = (dll_FinalizeDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_Finalize"), typeof(dll_FinalizeDelegate));
            dll_Open = (dll_OpenDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_Open"), typeof(dll_OpenDelegate));
            dll_Close = (dll_CloseDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_Close"), typeof(dll_CloseDelegate));
            dll_IsConnected = (dll_IsConnectedDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_IsConnected"), typeof(dll_IsConnectedDelegate));
            dll_IOCtrl = (dll_IOCtrlDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_IOCtrl"), typeof(dll_IOCtrlDelegate));
            dll_GetLastError = (dll_GetLastErrorDelegate)Marshal.GetDelegateForFunctionPointer(WinApi.GetProcAddress(_hDll, "msc_GetLastError"), typeof(dll_GetLastErrorDelegate));

            // Any initialize result is replaced by Ok, so loading always goes on to the info and
            // create steps.
            ClientLibResult res = dll_Initialize(_clientLibCallback);
            if (res != ClientLibResult.Ok)
                res = ClientLibResult.Ok;

            byte[] buffer = new byte[4096];
            Int32 hClient = -1;

            if (res == ClientLibResult.Ok)
            {
                // Marked before GetInfo so that MscUnload on a later failure also calls finalize.
                _isDllInitialized = true;
                res = dll_GetInfo(buffer, buffer.Length);
                if (res != ClientLibResult.Ok)
                {
                    MscUnload();
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка загрузки модуля связи с ПЦН при запросе версии");
                }
            }

            if (res == ClientLibResult.Ok)
            {
                // The info text ends at the first zero byte and is decoded with Encoding.Default.
                // With no zero, all 4096 bytes are decoded; a zero in the first byte gives a fixed
                // placeholder text.
                int i = 0;
                for (; i < buffer.Length; i++)
                    if (buffer[i] == 0)
                        break;

                if (i > 0)
                {
                    _info = System.Text.Encoding.Default.GetString(buffer, 0, i);
                }
                else
                {
                    _info = "Нет информации о модуле";
                }

                // The callback parameter is passed as zero.
                res = dll_Create(IntPtr.Zero, out hClient);
                if (res != ClientLibResult.Ok)
                {
                    MscUnload();
                    LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка загрузки модуля связи с ПЦН при инициализации клиента");
                }
            }

            if (res != ClientLibResult.Ok)
                return false;

            // The handle is stored only on full success; until then _hClient stays -1, so a failed
            // load leaves the module in its unloaded state.
            _hClient = hClient;
            return true;
        }

        /// <summary>
        /// Clears the info text and client handle first, finalizes only if initialize ran, then
        /// frees the module. The module handle is cleared even when FreeLibrary fails; that case
        /// returns false with LastError set.
        /// </summary>
        bool MscUnload()
        {
            bool res = true;
            _info = "";
            _hClient = -1;
            if (_isDllInitialized)
            {
                dll_Finalize();
                _isDllInitialized = false;
            }
            if (_hDll != IntPtr.Zero)
            {
                if (!WinApi.FreeLibrary(_hDll))
                {
                    if (res)
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка выгрузки модуля связи с ПЦН");
                        res = false;
                    }
                }
                _hDll = IntPtr.Zero;
            }
            return res;
        }
       
        /// <summary>
        /// Requires a created client and no live connection. On success it reads PcnId; on failure
        /// it puts a message in LastError and returns false.
        /// </summary>
        bool MscConnect(string host, int port, string login, string pass,int cliTyp)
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
            // The client type is sent before opening as four bytes with the type in the first one;
            // for example, type 1 goes as 1,0,0,0.
            if (cliTyp != -1)
            {
                List<Byte> packetData = new List<byte>();
                packetData.Add((byte)cliTyp);
                packetData.Add(0); packetData.Add(0); packetData.Add(0);
                byte[] dataOut2;
                MscIoCtrl_GetBytes((int)ClientLibIoCode.SetClientType, packetData.ToArray(), out dataOut2, false);
            }
            ClientLibResult result = dll_Open(_hClient, host, port, login, pass);
            switch (result)
            {
                case ClientLibResult.Ok:
                    {
                        // Reset before the query, so a failed id read leaves PcnId at 0;
                        // PcnVersionString is only cleared here.
                        _pcnVersionString = "";
                        _pcnID = 0;
                        List<Byte> packetData = new List<byte>();
                        // Empty input; MscIoCtrl_GetUInt32 reads the id from the first four reply
                        // bytes, little-endian.
                        MscIoCtrl_GetUInt32((int)ClientLibIoCode.GetPcnId, packetData.ToArray(), out _pcnID);
                        return true;
                    }
                case ClientLibResult.InvalidHandle:
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, клиент не найден");
                        return false;
                    }
                case ClientLibResult.InvalidParam:
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, проверьте параметры");
                        return false;
                    }
                // On a connection failure the library's own error text for this client, cut at the
                // first zero byte, becomes LastError.
                case ClientLibResult.ConnectFailed:
                    {
                        byte[] buffer = new byte[4096];
                        ClientLibResult res = dll_GetLastError(_hClient, buffer, buffer.Length);
                        if (res != ClientLibResult.Ok)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не удалось подключиться к ПЦН, при подключении не удалось получить детали ошибки");
                            return false;
                        }

                        int i = 0;
                        for (; i < buffer.Length; i++)
                            if (buffer[i] == 0)
                                break;

                        if (i > 0)
                        {
                            string errString = System.Text.Encoding.Default.GetString(buffer, 0, i);
                            LastError = new ModuleError(ModuleErrorCode.Exception, errString);
                        }
                        else
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Не удалось подключиться к ПЦН, нет информации об ошибке");
                        }
                        return false;
                    }
                default:
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения к ПЦН, не известная");
                        return false;
                    }
            }
        }
        /// <summary>
        /// Closes the connection through the library but leaves _hClient set; OnClose calls
        /// MscUnload afterwards to reset it.
        /// </summary>
        bool MscDisconnect()
        {
            if (_hClient == -1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка отключения ПЦН, модуль связи не загружен");
                return false;
            }
            ClientLibResult res = dll_Close(_hClient);
            if (res != ClientLibResult.Ok)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка отключения ПЦН, клиент не найден");
                return false;
            }
            return true;
        }
        public bool MscIsConnected()
        {
            // Returns false without calling the library when no client exists.
            if (_hClient == -1)
                return false;

             return dll_IsConnected(_hClient) == ClientLibResult.Ok;
        }

        /// <summary>
        /// Runs one IO-control request with a 512000-byte output buffer. With isUsedReturnBytes,
        /// the reply is copied out at its reported length. Without it, the whole buffer is returned
        /// and callers locate the data themselves, as the string and UInt32 helpers do.
        /// </summary>
        public bool MscIoCtrl_GetBytes(Int32 nCode, byte[] pInBuffer, out byte[] pOutBuffer, bool isUsedReturnBytes)
        {
            pOutBuffer = null;
            if (_hClient == -1)
            {
                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, модуль связи не загружен");
                return false;
            }
            UInt32 nReturnBytes = 0;
            ClientLibResult res = ClientLibResult.Error;
            byte[] buffer = new byte[512 * 1000];
            unsafe
            {
                // fixed pins both arrays so the native call sees stable addresses while it runs;
                // pInBuffer must not be null, since its Length is read.
                fixed (byte* pIn = pInBuffer, pOut = buffer)
                {
                    res = dll_IOCtrl(_hClient, nCode, (IntPtr)pIn, pInBuffer.Length, (IntPtr)pOut, buffer.Length, out nReturnBytes);
                }
            }
            switch(res)
            {
                case ClientLibResult.Ok:
                    {
                        if (isUsedReturnBytes)
                        {
                            // A reply that fills the buffer exactly counts as overflow, so the
                            // longest accepted reply is 511999 bytes.
                            if (nReturnBytes == buffer.Length)
                            {
                                LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, переполнение выходного буфера");
                                return false;
                            }
                            pOutBuffer = new byte[nReturnBytes];
                            
                            Mem.Copy(pOutBuffer, buffer, (int)nReturnBytes);
                        }
                        else
                        {
                            pOutBuffer = buffer;
                        }
                        return true; 
                    }
                case ClientLibResult.InvalidHandle:
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, клиент не найден");
                        return false;
                    }
                // On Error, the library's text for this client's last error, cut at the first zero
                // byte, becomes LastError.
                case ClientLibResult.Error:
                    {
                        byte[] buffer2 = new byte[4096];
                        res = dll_GetLastError(_hClient, buffer2, buffer2.Length);
                        if (res != ClientLibResult.Ok)
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, при выполнении команды не удалось получить детали ошибки");
                            return false;
                        }

                        int i = 0;
                        for (; i < buffer2.Length; i++)
                            if (buffer2[i] == 0)
                                break;

                        if (i > 0)
                        {
                            string errString = System.Text.Encoding.Default.GetString(buffer2, 0, i);
                            LastError = new ModuleError(ModuleErrorCode.Exception, errString);
                        }
                        else
                        {
                            LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, при выполнении команды, нет информации об ошибке");
                        }
                        return false;
                    }
                default:
                    {
                        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка работы с ПЦН, не известная");
                        return false;
                    }
            }
        }
        /// <summary>
        /// The text ends at the first zero byte of the full output buffer. An empty string, meaning
        /// a zero at index 0, returns false even though the call itself worked.
        /// </summary>
        public bool MscIoCtrl_GetString(Int32 nCode, byte[] pInBuffer, out string pOutString)
        {
            pOutString = "";
            byte[] dataOut;
            if (!MscIoCtrl_GetBytes(nCode, pInBuffer, out dataOut, false))
                return false;

            int i = 0;
            for (; i < dataOut.Length; i++)
                if (dataOut[i] == 0)
                    break;

            if (i > 0)
            {
                pOutString = System.Text.Encoding.Default.GetString(dataOut, 0, i);
                return true;
            }
            return false;

        }
        public bool MscIoCtrl_GetUInt32(Int32 nCode, byte[] pInBuffer, out UInt32 pOutInt)
        {
            pOutInt = 0;
            byte[] dataOut;
            if (!MscIoCtrl_GetBytes(nCode, pInBuffer, out dataOut, false))
                return false;

            // GetBytes was called without trimming, so dataOut is the full 512000-byte buffer and
            // this check passes whenever the call succeeded; the value is the first four bytes,
            // little-endian.
            if (dataOut.Length >= 4)
            {
                ByteList lst = new ByteList(dataOut);
                pOutInt = lst.GetByte32(Endianess.Little);
                return true;
            }
            return false;

        }
        #endregion MF - DLL

        #endregion MF - Methods
    }
}
