/*
 * Defines shared enumerations and a native callback delegate used across the library. Diagnostic
 * and selection enums carry display text through EnumText attributes. Several enums mix explicit
 * and implicit values, so inserting or reordering members can shift the numbers of those that
 * follow. DeviceBlockBaseTyp supplies the type passed by block classes such as DeviceBlockPartite2
 * (Partite2) and DeviceBlockSms (Sms) to their base constructor. The delegate is marked StdCall so
 * it can be marshaled as a native function pointer, and a native caller can use it only while the
 * managed delegate is still referenced.
 */
using System;

namespace SolteRex
{
    // ----------------------------------------------------------------------
    public enum DiagModemHungState
    {
        /// <summary>
        /// The Russian text in EnumText is attached to each value. The numeric values are set
        /// explicitly.
        /// </summary>
        [EnumText("Трубка опущена")]
        Down        = 0x00,     // Трубка опущена
        
        [EnumText("Трубка поднята")]
        Up          = 0x01      // Трубка поднята
    }

    // ----------------------------------------------------------------------
    public enum DiagModemError
    {
        /// <summary>
        /// Values run from 0 to 15 without gaps. Each member's trailing comment names its matching
        /// native constant.
        /// </summary>
        [EnumText("Нет ошибки")]
        None            = 0,    // CLIENT_LIB_MODEM_ERR_NO
        
        [EnumText("Неизвестная ошибка")]
        Unknow          = 1,    // CLIENT_LIB_MODEM_ERR_UNKNOW    
        
        [EnumText("Модем не отвечает на AT-команды")]
        DontAnswer      = 2,    // CLIENT_LIB_MODEM_ERR_NO_ECHO   
        
        [EnumText("SIM не вставлена")]
        SimNotInserted  = 3,    // CLIENT_LIB_MODEM_ERR_NO_SIM    
        
        [EnumText("Операция не разрешена")]
        DontPermit      = 4,    // CLIENT_LIB_MODEM_ERR_1          
        
        [EnumText("Требуется PIN")]
        RequiredSimPim  = 5,    // CLIENT_LIB_MODEM_ERR_PIN_SIM  
        
        [EnumText("Неверный PIN")]
        PinWrong        = 6,    // CLIENT_LIB_MODEM_ERR_PIN_WRONG  
        
        [EnumText("Требуется PUK")]
        SimPuk          = 7,    // CLIENT_LIB_MODEM_ERR_PUK_SIM    
        
        [EnumText("Потеря несущей")]
        NoCarrier       = 8,    // CLIENT_LIB_MODEM_ERR_NO_CARRIER 
        
        [EnumText("Модем занят")]
        Busy            = 9,    // CLIENT_LIB_MODEM_ERR_BUSY       
        
        [EnumText("Абонент не отвечает")]
        NoAnswer        = 10,    // CLIENT_LIB_MODEM_ERR_NO_ANSWER  
        
        [EnumText("Не удалось установить PPP")]
        PppDontOpen     = 11,    // CLIENT_LIB_MODEM_ERR_NO_PPP     
        
        [EnumText("Не удалось установить TCP")]
        TcpDontOpen     = 12,    // CLIENT_LIB_MODEM_ERR_NO_TCP     
        
        [EnumText("Не удалось установить GPRS")]
        GprsFailed      = 13,    // CLIENT_LIB_MODEM_ERR_NO_BEARER  
        
        [EnumText("Абонент отключился")]
        Break           = 14,    // CLIENT_LIB_MODEM_ERR_NO_BREAK   
        
        [EnumText("Ошибка отправки SMS")]
        SmsSend         = 15     // CLIENT_LIB_MODEM_ERR_SMS_SEND   
    }

    // ----------------------------------------------------------------------
    public enum DiagModeRcd
    {
        /// <summary>
        /// Four states numbered 0 to 3, with display text for each.
        /// </summary>
        [EnumText("Снят с охраны")]
        Off     = 0,
        
        [EnumText("На охране")]
        On      = 1,
        
        [EnumText("Постановка на охрану")]
        OnGo    = 2,
        
        [EnumText("Снятие с охраны")]
        OffGo   = 3
    }

    // ----------------------------------------------------------------------
    public enum DiagModeTouch
    {
        /// <summary>
        /// Has no display text, unlike the neighbouring diagnostic enums.
        /// </summary>
        Single  = 0,
        Multi   = 1
    }

    // ----------------------------------------------------------------------
    public enum DebugLevel
    {
        None        = 0x00,
        Stage       = 0x01,
	    /// <summary>
	    /// Debug through Error take the implicit values 2 to 5. In then jumps to 10.
	    /// </summary>
	    Debug,
        Notify,
        Warn,
        Error,
        In          = 10,
        Out         = 11,
        Info        = 12,
        Success     = 13,
        EXCEPT      = 14,
        /// <summary>
        /// Off, Warning and Output are aliases with the same values as None, Warn and Out, so
        /// converting one of these values to text may yield either of its names.
        /// </summary>
        Off         = None,
        Warning     = Warn,
        Output      = Out
    }

    // ----------------------------------------------------------------------
    public enum DallasDeviceCode
    {
        /// <summary>
        /// Each value is the 1-Wire family code of the named part. Unknow = 0 covers anything else.
        /// </summary>
        Unknow  = 0x00,
        DS1990  = 0x01,
        DS18S20 = 0x10,
        DS18B20 = 0x28,
        DS1904  = 0x24
    }

    // ----------------------------------------------------------------------
    public enum ClientLibResult
    {
        /// <summary>
        /// Only Ok is explicit. The rest count up from 1, so InvalidHandle is 8, and inserting a
        /// member shifts every later value.
        /// </summary>
        Ok  = 0,    // CLIENT_LIB_RESULT_OK
        Error,      // CLIENT_LIB_RESULT_ERROR
        InvalidParam, // CLIENT_LIB_RESULT_INVALID_PARAM
        Timeout,    // CLIENT_LIB_RESULT_TIMEOUT
        ConnectFailed, // CLIENT_LIB_RESULT_CONNECT_FAILED
        AuthFailed, // CLIENT_LIB_RESULT_AUTH_FAILED
        QueueEmpty, // CLIENT_LIB_RESULT_QUEUE_EMPTY
        Cancelation, // CLIENT_LIB_RESULT_CANCELATION
        InvalidHandle // CLIENT_LIB_RESULT_INVALID_HANDLE
    }

    // ----------------------------------------------------------------------
    public enum ClientLibIoctrl
    {
        /// <summary>
        /// Members count up implicitly from 0, so GET_OBJECT_GROUP_BY_ID is 15.
        /// </summary>
        CLIENT_LIB_IOCTRL_GET_OBJECT_LIST,
        CLIENT_LIB_IOCTRL_GET_DEVICE_LIST,
        CLIENT_LIB_IOCTRL_GET_OBJECT_BY_ID,
        CLIENT_LIB_IOCTRL_GET_OBJECT_BY_NUMBER,
        CLIENT_LIB_IOCTRL_GET_OBJECT_BY_DEVICE,
        CLIENT_LIB_IOCTRL_GET_DEVICE_BY_ID,
        CLIENT_LIB_IOCTRL_GET_DEVICE_BY_NUMBER,
        CLIENT_LIB_IOCTRL_SEND_DEVICE_COMMAND,
        CLIENT_LIB_IOCTRL_GET_OBJECT_SENSORS,
        CLIENT_LIB_IOCTRL_GET_OBJECT_CLIENTS,
        CLIENT_LIB_IOCTRL_GET_OBJECT_PINS,
        CLIENT_LIB_IOCTRL_GET_OBJECT_SCHEDULES,
        CLIENT_LIB_IOCTRL_GET_SERVER_ID,
        CLIENT_LIB_IOCTRL_GET_OBJECT_IMAGES,
        CLIENT_LIB_IOCTRL_GET_OBJECT_GROUP_LIST,
        CLIENT_LIB_IOCTRL_GET_OBJECT_GROUP_BY_ID,
        /// <summary>
        /// Each operation group starts at an explicit hundred, and members after it count up from
        /// there. Example: CREATE_DEVICE is 101 and OBJECT_COMMAND is 402.
        /// </summary>
        CLIENT_LIB_IOCTRL_CREATE_OBJECT              = 100,
        CLIENT_LIB_IOCTRL_CREATE_DEVICE,
        CLIENT_LIB_IOCTRL_CREATE_OBJECT_SENSOR,
        CLIENT_LIB_IOCTRL_CREATE_OBJECT_CLIENT,
        CLIENT_LIB_IOCTRL_CREATE_OBJECT_PIN,
        CLIENT_LIB_IOCTRL_SET_OBJECT                 = 200,
        CLIENT_LIB_IOCTRL_SET_DEVICE,
        CLIENT_LIB_IOCTRL_SET_OBJECT_SENSOR,
        CLIENT_LIB_IOCTRL_SET_OBJECT_CLIENT,
        CLIENT_LIB_IOCTRL_SET_OBJECT_PIN,
        CLIENT_LIB_IOCTRL_REMOVE_OBJECT              = 300,
        CLIENT_LIB_IOCTRL_REMOVE_DEVICE,
        CLIENT_LIB_IOCTRL_REMOVE_OBJECT_SENSOR,
        CLIENT_LIB_IOCTRL_REMOVE_OBJECT_CLIENT,
        CLIENT_LIB_IOCTRL_REMOVE_OBJECT_PIN,
        CLIENT_LIB_IOCTRL_ATTACH_OBJECT              = 400,
        CLIENT_LIB_IOCTRL_DETACH_OBJECT,
        CLIENT_LIB_IOCTRL_OBJECT_COMMAND
    }

    // ------------------------------------------------------------------------
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    public unsafe delegate int ClientLibCallbackDelegate(IntPtr parameter, int eventCode, IntPtr pInBuffer, int pInBufferSize, IntPtr pOutBuffer, int pOutBufferSize, IntPtr returnBytes);

    // ----------------------------------------------------------------------
    public enum DeviceConnectTyp
    {
        /// <summary>
        /// Values run contiguously from 0 to 22.
        /// </summary>
        [EnumText("Не определен")]
        Unknow  = 0,
        
        [EnumText("Соединение через USB-кабель")]
        Usb     = 1,
        
        [EnumText("Соединение через TCP/IP сервера ПЦН Мираж")]
        Pcn     = 2,
        
        [EnumText("Соединение через RS-232 адаптер")]
        Rs232   = 3,
        
        [EnumText("Соединение через DATA-канал")]
        Data    = 4,
        
        [EnumText("Соединение через GPRS (входящее)")]
        GprsIncoming    = 5,
        
        [EnumText("Соединение через Ethernet-канал")]
        Tcp     = 6,
        
        [EnumText("Соединение через TCP/IP сервера Мираж Драйв")]
        PcnDrive = 7,
        
        [EnumText("Соединение через RS-485 адаптер")]
        Rs485   = 8,
        /// <summary>
        /// These later members are declared one per line, with the same attribute-then-value
        /// pattern as above.
        /// </summary>
        [EnumText("Соединение через USB-кабель (ПЦН)")] UsbPcn = 9,
        [EnumText("Соединение через COM-порт")] Com = 10,
        [EnumText("Соединение через модем")] Modem = 11,
        [EnumText("Соединение через ПК")] Pc1 = 12,
        [EnumText("Соединение через виртуальный порт")] VPort = 13,
        [EnumText("Соединение ASC")] ASC = 14,
        [EnumText("Ручной ввод")] Manual = 15,
        [EnumText("CAN-устройство")] CanDevice = 16,
        [EnumText("Соединение через сервер")] SrvReal = 17,
        [EnumText("Соединение через GSM-модем")] ModemGsm = 18,
        [EnumText("Сервер")] Srv = 19,
        [EnumText("Сеть")] Net = 20,
        [EnumText("Соединение через сервер Wialon")] Wia = 21,
        [EnumText("Соединение через сервер Сбер")] Sber = 22,
    }

    // ------------------------------------------------------------------------
    public enum DeviceBlockBaseTyp
    {
        /// <summary>
        /// Values run from 0 to 108. A few members take implicit values, as noted below.
        /// </summary>
        Unknow      = 0,
        Rcd         = 1,
        Tamper      = 2,
        Keys        = 3,
        Users       = 4,
        Outputs     = 5,
        Shls        = 6,
        Relays      = 7,
        Calibr      = 8,
        Dallas      = 9,
        Data        = 10,
        Dvn         = 11,
        Eth         = 12,
        Sms         = 13,
        Voice       = 14,
        Partite     = 15,
        Sti         = 16,
        Mi          = 17,
        Log         = 18,
        Pass        = 19,
        Schedules   = 20,
        Strings     = 21,
        Telem       = 22,
        Version     = 23,
        Rs485       = 24,
        Presence    = 25,
        Power       = 26,
        Softwdt     = 27,
        ShlsMars    = 28,
        RelaysPanel = 29,
        TamperMars  = 30,
        OutputsMars = 31,
        RcdMars     = 32,
        KeysMars    = 33,
        TranscodKeys = 34,
        Telecom     = 35,
        Kts         = 36,
        PassMars    = 37,
        /// <summary>
        /// DeviceBlockPartite2 passes this value to its base constructor.
        /// </summary>
        Partite2    = 38,
        Smku        = 39,
        MiMars      = 40,
        SibTactic   = 41,
        SibTelem    = 42,
        SibCalib_0_0 = 43,
        SibCalib_0_1 = 44,
        SibCalib_0_2 = 45,
        SibCalib_0_3 = 46,
        SibCalib_1_0 = 47,
        SibCalib_1_1 = 48,
        SibCalib_1_2 = 49,
        SibCalib_1_3 = 50,
        SibCalib_2_0 = 51,
        SibCalib_2_1 = 52,
        SibCalib_2_2 = 53,
        SibCalib_2_3 = 54, 
        SibCalib_3_0 = 55, 
        SibCalib_3_1 = 56, 
        SibCalib_3_2 = 57, 
        SibCalib_3_3 = 58,
        SibCalib_4_0 = 59,
        SibCalib_4_1 = 60,
        SibCalib_4_2 = 61,
        SibCalib_4_3 = 62,
        SibTrack     = 63,
        Sn      = 64,
        SibTelem2 = 65,
        SibCalib2_0 = 66,
        SibCalib2_1 = 67,
        SibCalib2_2 = 68,
        SibCalib2_3 = 69,
        SibCalib2_4 = 70,
        SibCalib2_5 = 71,
        SibCalib2_6 = 72,
        SibCalib2_7 = 73,
        SibCalib2_8 = 74,
        SibCalib2_9 = 75,
        SibTelem2Channels = 76,
        SibTrack2 = 77,
        SibLls = 78,
        Ins = 79,
        Egts = 80,
        Tranzit = 81,
        Bluetooth = 82,
        Canlog = 83,
        Can = 84,
        /// <summary>
        /// Keys2, SibTelemEvents and Playlist take the implicit values 85, 86 and 87. The explicit
        /// 88 that follows therefore continues without a gap or clash.
        /// </summary>
        Keys2,
        SibTelemEvents,
        Playlist,
        ServiceOperationRs485 = 88,
        ServiceOperationRele = 89,
        Siren2Rule = 90,
        Siren2ExEvent = 91,
        Siren2Rule2 = 92,
        Siren2ExEvent2 = 93,
        Diag = 94,
        AllowLog = 95,
        RmKvsAutoRequest = 96,
        WriteTaskTyp = 97,
        ModuleExtConfig = 98,
        Siren2ExDs18On2 = 99,
        WlanJl = 100,
        Outputs2 = 101,
        Outputs2Remote = 102,
        DvnZe = 103,
        Partite3 = 104,
        Relays2 = 105,
        TelemEx = 106,
        Users2 = 107,
        Wifi = 108,

    }

    // ------------------------------------------------------------------------
    [Flags]
    public enum DeviceBlockUserFlags : uint
    {
        /// <summary>
        /// A uint flags enum, so members combine with bitwise OR and can be tested with a bitwise
        /// AND.
        /// </summary>
        None    = 0x00000000,
        /// <summary>
        /// Every bit is set, including bits that have no named member.
        /// </summary>
        All     = 0xFFFFFFFF,
        /// <summary>
        /// Equal to All with only bit 0, the Alarm bit, cleared. Internal &amp; Alarm is therefore
        /// zero.
        /// </summary>
        Internal = 0xFFFFFFFE,
        /// <summary>
        /// Each named flag from Alarm to Fault occupies a single bit, from 0x1 up to 0x1000.
        /// </summary>
        Alarm   = 0x00000001,
        Restore = 0x00000002,
        Fire    = 0x00000004,
        ModeOn  = 0x00000008,
        ModeOff = 0x00000010,
        Power   = 0x00000020,
        Tamper  = 0x00000040,
        Balance = 0x00000080,
        Net     = 0x00000100,
        Sabotage= 0x00000200,
        Temp    = 0x00000400,
        Service = 0x00000800,
        Fault   = 0x00001000
    }

    // ------------------------------------------------------------------------
    public enum Calib2Type
    {
        /// <summary>
        /// Unknow is 255, not 0, so default(Calib2Type) is Table1, not Unknow.
        /// </summary>
        [EnumText("Не используется")]
        Unknow = 255,
        
        /// <summary>
        /// Each TableN has the value N - 1. Example: Table10 is 9.
        /// </summary>
        [EnumText("Таблица 1")]
        Table1 = 0,
        
        [EnumText("Таблица 2")]
        Table2 = 1,
        
        [EnumText("Таблица 3")]
        Table3 = 2,
        
        [EnumText("Таблица 4")]
        Table4 = 3,
        
        [EnumText("Таблица 5")]
        Table5 = 4,
        
        [EnumText("Таблица 6")]
        Table6 = 5,
        
        [EnumText("Таблица 7")]
        Table7 = 6,
        
        [EnumText("Таблица 8")]
        Table8 = 7,
        
        [EnumText("Таблица 9")]
        Table9 = 8,
        
        [EnumText("Таблица 10")]
        Table10 = 9
    }


    /// <summary>
    /// Each member's value equals the number in its display text. Zero is shown with the text for
    /// "none".
    /// </summary>
    public enum AveLevelType
    {
        [EnumText("Нет")]
        Zero = 0,
        
        [EnumText("1")]
        One = 1,
        
        [EnumText("2")]
        Two = 2,
        
        [EnumText("3")]
        Three = 3,
        
        [EnumText("4")]
        Four = 4,
        
        [EnumText("5")]
        Five = 5,
        
        [EnumText("6")]
        Six = 6,
        
        [EnumText("7")]
        Seven = 7,
        
        [EnumText("8")]
        Eight = 8,
        
        [EnumText("9")]
        Nine = 9,
        
        [EnumText("10")]
        Ten = 10
    }
}
