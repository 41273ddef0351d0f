/*
 * Declares the shared vocabulary of the SolteRex protocol code as enumerations and one delegate.
 * The enums cover packet errors, protocol type and version, subpacket kinds, command codes,
 * command results, and the service and diagnostic operation codes. The rest hold device settings
 * such as output tactics, durations, siren and link timings and sensor kinds, plus firmware load
 * results and NMEA identifiers. Many members carry an EnumText attribute with a Russian label.
 * Most numbers are set explicitly and some enums leave gaps, so changing or inserting a member
 * changes what an integer maps to wherever the enum is cast to or from one.
 */
using System.Threading;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Callback that receives a Stdout tag with each text message, so a handler can tell the Output
    /// stream from the Error stream.
    /// </summary>
    public delegate void ProcessBatExecute(Stdout std, string message);

    public enum Stdout
    {
        Output = 0,
        Error  = 1,
    }

    /// <summary>
    /// Values follow implicitly from Ok = 0, so LenWrong is 1 and WrongSendAuth is 8. Inserting a
    /// member in the middle renumbers every member after it. CrcHeader and CrcBody separate a
    /// checksum failure on the header from one on the whole packet.
    /// </summary>
    public enum ProtoError
    {
        [EnumText("")]
        Ok = 0,

        [EnumText("Неверная длина пакета")]
        LenWrong,

        [EnumText("Ошибка контрольной суммы при декодировании заголовка")]
        CrcHeader,

        [EnumText("Ошибка контрольной суммы при декодировании всего пакета")]
        CrcBody,

        /// <summary>
        /// Its label also asks the user to check the connection, not just to report the timeout.
        /// </summary>
        [EnumText("Истекло время ожидания, проверьте подключение")]
        Timeout,

        [EnumText("Неверные параметры")]
        WrongParam,

        [EnumText("Ошибка выполнения команды")]
        CmdError,

        [EnumText("Операция отменена")]
        Interrupted,

        [EnumText("Ошибка отправки команды авторизации")]
        WrongSendAuth,
    }

    public enum ProtoType
    {
        Msrv = 1,
        Mjgs = 2,
    }

    /// <summary>
    /// The hex digits repeat the digits in each name, so Ver_12 = 0x12 = 18 and Ver_20 = 0x20 = 32.
    /// Because the values rise in the same order as the names, ordered comparisons between versions
    /// hold.
    /// </summary>
    public enum MsrvVersion
    {
        Ver_10 = 0x10,

        Ver_11 = 0x11,

        Ver_12 = 0x12,

        Ver_20 = 0x20,
    }

    /// <summary>
    /// Values run 0–8 with no gaps. GpsOnline (6) is a separate record kind from Gps (1), and
    /// LogEvent (7) is a separate kind from Log (8).
    /// </summary>
    public enum MsrvRecordTyp
    {
        [EnumText("Не определено")]
        Unknow = 0,

        [EnumText("Координаты")]
        Gps = 1,
       
        [EnumText("Событие")]
        Event = 2,
        
        [EnumText("Телеметрия (АЦП)")]
        TelemetryAdc = 3,
        
        [EnumText("Телеметрия (float)")]
        TelemetryFloat = 4,

        [EnumText("ContactID")]
        ContactID = 5,

        [EnumText("Координаты (онлайн)")]
        GpsOnline = 6,

        [EnumText("Лог + данные")]
        LogEvent = 7,

        [EnumText("Лог")]
        Log = 8,
    }

    public enum MsrvSign
    {
        MSRV = 1448235853,
        MSRS = 1397904205,
        MGPS = 1,
    }

    /// <summary>
    /// Every value is written out, from 0 to 17 with no gaps, so reordering the lines does not
    /// change any number.
    /// </summary>
    public enum MsrvSubpacket
    {
        Unknow  = 0,
        Test    = 1,
        Auth    = 2,
        Config  = 3,
        Diag    = 4,
        Service = 5,
        Record  = 6,
        Gps     = 7,
        Event   = 8,
        Command = 9,
        Mftp    = 10,
        Info    = 11,
        Sync    = 12,
        NotHappy = 13,
        Rmi     = 14,
        PostgreSql = 15,
        Close   = 16,
        Unencrypted = 17,
    }

    /// <summary>
    /// Numbering starts at Req = 1, so Ack is 2 and Async is 3. Zero is not a named member, so
    /// default(MsrvTyp) matches none of them.
    /// </summary>
    public enum MsrvTyp
    {
        Req = 1,
        Ack,
        Async,
    }

    /// <summary>
    /// Codes 0x00–0x29 run without gaps, and Unknow takes 0xFF, the top of a byte. Exception is 42,
    /// which is 0x2A.
    /// </summary>
    public enum MsrvCommandResult
    {
        Ok = 0x00,
	    CmdUnknow = 0x01,
	    DevNoAnswer = 0x02,
	    DevNotPresent = 0x03,
	    ReleNotPresent = 0x04,
	    ReleWrongNum = 0x05,
	    ReleNotRemote = 0x06,
	    CmdExecute = 0x07,
	    RazdelNotPresent = 0x08,
	    NotDiagnostic = 0x09,
	    DataLarger = 0x0A,
	    DataSmaller = 0x0B,
	    DataWrong = 0x0C,
	    PumpAlreadyOn = 0x0D,
	    PumpAlreadyOff = 0x0E,
	    PhaseNotPresent = 0x0F,
	    PressureNotPresent = 0x10,
	    NotSupport = 0x11,
        DestAdrWrong = 0x12,
        ChannelOpen = 0x13,
        ChannelClose = 0x14,
        ChannelSend = 0x15,
        NetworkInit = 0x16,
        InterfaceNotPresent = 0x17,
        InterfaceIdWrong = 0x18,
        OperationNotSupport = 0x19,
        HeapEof = 0x1A,
        BankTypWrong = 0x1B,
        UnknowParam = 0x1C,
        UnknowPowerNode = 0x1D,
        Error = 0x1E,
        UnknowConfig = 0x1F,
        UnknowDiagOperation = 0x20,
        TypMemNotSupport = 0x21,
        IdWrong = 0x22,
        DevBusy = 0x23,
        DevNoAnswerBoot = 0x24,
        DevBaseExist = 0x25,
        DevBaseOverflow = 0x26,
        DevBaseAbsent = 0x27,
        SlotAbsent = 0x28,
        DevReqRestart  = 0x29,
	    Unknow = 0xFF,
	    /// <summary>
	    /// Exception = 42 (0x2A) comes right after DevReqRestart = 0x29. A new result code given
	    /// the next hex value would therefore share its number with Exception.
	    /// </summary>
	    Exception = 42,
    }

    /// <summary>
    /// Most codes fit below 256. A variant of a command adds a multiple of 1000 to the base code:
    /// MSRV_WRITE_RELE2 = 1000 + 35, MSRV_CMD_WRITE_DVN3 = 2000 + 157 and MSRV_CMD_WRITE_DVN_ZE =
    /// 4000 + 157. Unused numbers include 79, 92–95, 111–126, 128, 225–226 and 231–239.
    /// </summary>
    public enum MsrvCommandCode
	{
		MSRV_UNKNOW = 0,
		MSRV_WRITE_SHLEIF = 1,
		MSRV_READ_SHLEIF = 2,
		MSRV_WRITE_POWER = 3,
		MSRV_READ_POWER = 4,
		MSRV_WRITE_KEY = 5,
		MSRV_READ_KEY = 6,
		MSRV_WRITE_OUTPUT = 7,
		MSRV_READ_OUTPUT = 8,
		MSRV_WRITE_TAMPER = 9,
		MSRV_READ_TAMPER = 10,
		MSRV_WRITE_GUARD = 11,
		MSRV_READ_GUARD = 12,
		MSRV_WRITE_PASS_STI = 13,
		MSRV_READ_DEVICE = 14,
		MSRV_WRITE_MI = 15,
		MSRV_READ_MI = 16,
		MSRV_WRITE_DATA = 17,
		MSRV_READ_DATA = 18,
		MSRV_WRITE_SMS = 19,
		MSRV_READ_SMS = 20,
		MSRV_WRITE_DTMF = 21,
		MSRV_READ_DTMF = 22,
		MSRV_WRITE_TTL = 23,
		MSRV_READ_TTL = 24,
		MSRV_WRITE_STI = 25,
		MSRV_READ_STI = 26,
		MSRV_WRITE_RS485 = 27,
		MSRV_READ_RS485 = 28,
		MSRV_RETAKING_RAZ = 29,
		MSRV_REFRESH_RAZ = 30,
		MSRV_GUARD_ON = 31,
		MSRV_GUARD_OFF = 32,
		MSRV_FIRE_RESET = 33,
		MSRV_ALARM_RESET = 34,
		MSRV_WRITE_RELE = 35,
		MSRV_READ_RELE = 36,
		/// <summary>
		/// Listed beside its base pair MSRV_WRITE_RELE (35) even though its number is 1035.
		/// Declaration order does not affect the value here.
		/// </summary>
		MSRV_WRITE_RELE2 = 1035,
		MSRV_READ_RELE2 = 1036,
		MSRV_WRITE_VOICE = 37,
		MSRV_READ_VOICE = 38,
		MSRV_RELE_ACTIVATION = 39,
		MSRV_RELE_DEACTIVATION = 40,
		MSRV_RELE_PULSE = 41,
		MSRV_READ_PASS_STI = 42,

		MSRV_WRITE_INPUT_SIBERIA = 43,
		MSRV_READ_INPUT_SIBERIA = 44,
		MSRV_WRITE_OUTPUT_SIBERIA = 45,
		MSRV_READ_OUTPUT_SIBERIA = 46,
		MSRV_WRITE_GUARD_SIBERIA = 47,
		MSRV_READ_GUARD_SIBERIA = 48,
		MSRV_WRITE_TELEMETRY_SIBERIA = 49,
		MSRV_READ_TELEMETRY_SIBERIA = 50,
		MSRV_WRITE_TOTAL_SIBERIA = 51,
		MSRV_READ_TOTAL_SIBERIA = 52,

		MSRV_WRITE_ETHERNET = 53,
		MSRV_READ_ETHERNET = 54,
		MSRV_WRITE_USART_CFG = 55,
		MSRV_READ_USART_CFG = 56,
		MSRV_WRITE_TEMPORARY_CONNECT = 57,
		MSRV_READ_TEMPORARY_CONNECT = 58,
		MSRV_REMOTE_RESTART = 59,
		MSRV_INTERFACE_SEND = 60,
		MSRV_INTERFACE_OPEN = 61,
		MSRV_READ_MEM = 62,
		MSRV_BANK_RECORD_READ_ADDR = 63,
		MSRV_BANK_RECORD_READ_DATA = 64,
		MSRV_BANK_RECORD_ERASE = 65,
		MSRV_READ_STATE_POWER = 66,
		MSRV_CLOSE_TMP_CONNECT = 67,
		MSRV_GET_ANALOG_INPUT_VALUE = 68,
		MSRV_WRITE_CALIBR_TABLE = 69,
		MSRV_READ_CALIBR_TABLE = 70,

		MSRV_WRITE_TELEMETRY_EX_SIBERIA = 71,
		MSRV_READ_TELEMETRY_EX_SIBERIA = 72,
		MSRV_WRITE_RELE_PANEL = 73,
		MSRV_READ_RELE_PANEL = 74,
		MSRV_WRITE_GPS_MOTION = 75,
		MSRV_READ_GPS_MOTION = 76,
		MSRV_WRITE_DVI = 77,
		MSRV_READ_DVI = 78,

		MSRV_SERVICE = 80,
		MSRV_WRITE_MODEL_SMKU = 81,
		MSRV_READ_MODEL_SMKU = 82,
		MSRV_WRITE_CFG_FROM_TMP_BUF = 83,
		MSRV_READ_CFG_TO_TMP_BUF = 84,
		MSRV_WRITE_TMP_BUF = 85,
		MSRV_READ_TMP_BUF = 86,
		MSRV_WRITE_KTS = 87,
		MSRV_READ_KTS = 88,
		MSRV_SET_POWER_MODE = 89,
		MSRV_TEST_CHANNEL = 90,
		MSRV_INTERFACE_CLOSE = 91,

		MSRV_RS485_PING = 96,
		MSRV_RS485_EVENT = 97,
		MSRV_RS485_WORK_MODE = 98,
		MSRV_RS485_WORK_SHL = 99,
		/// <summary>
		/// This member and MSRV_RS485_WORK_SHL both have the value 99. A received 99 cast to this
		/// enum compares equal to both names, and ToString on it is not tied to either one.
		/// </summary>
		MSRV_READ_STAT = 99,
		MSRV_BANK_WORK = 100,
		MSRV_WORK_REMSH = 101,
		MSRV_EXEC_AT = 102,
		MSRV_WRITE_MEM = 103,
		MSRV_MANAGE_RSENSORS = 104,
		MSRV_SEARCH_DS1820 = 105,
		MSRV_POWER_CHARGE_BAT = 106,
		MSRV_UNENCRYPTED_FACTORY = 107,
		MSRV_WRITE_TOKEN_SECRET = 108,
		MSRV_GET_TELEMETRY_VALUE = 109,
		MSRV_SEARCH_BLUETOOTH = 110,

		/// <summary>
		/// 127 stands alone between the 1xx group ending at 110 and the MSRV_CMD_ group starting at
		/// 129.
		/// </summary>
		MSRV_EX_COMMAND = 127,

		MSRV_CMD_WRITE_KEYS = 129,
		MSRV_CMD_READ_KEYS = 130,
		MSRV_CMD_WRITE_OUTPUTS = 131,
		MSRV_CMD_READ_OUTPUTS = 132,
		MSRV_CMD_WRITE_POWER = 133,
		MSRV_CMD_READ_POWER = 134,
		MSRV_CMD_WRITE_SHLS = 135,
		MSRV_CMD_READ_SHLS = 136,
		MSRV_CMD_WRITE_TAMPER = 137,
		MSRV_CMD_READ_TAMPER = 138,
		MSRV_CMD_WRITE_RCD = 139,
		MSRV_CMD_READ_RCD = 140,
		MSRV_CMD_WRITE_PASS = 141,
		MSRV_CMD_READ_PASS = 142,
		MSRV_CMD_WRITE_STI = 143,
		MSRV_CMD_READ_STI = 144,
		MSRV_CMD_WRITE_MI = 145,
		MSRV_CMD_READ_MI = 146,
		/// <summary>
		/// Same 1000-offset scheme: 1145 is the second variant of MSRV_CMD_WRITE_MI (145), and 1146
		/// pairs with READ_MI (146).
		/// </summary>
		MSRV_CMD_WRITE_MI2 = 1145,
		MSRV_CMD_READ_MI2 = 1146,
		MSRV_CMD_WRITE_SMS = 147,
		MSRV_CMD_READ_SMS = 148,
		MSRV_CMD_WRITE_DATA = 149,
		MSRV_CMD_READ_DATA = 150,
		MSRV_CMD_WRITE_VOICE = 151,
		MSRV_CMD_READ_VOICE = 152,
		MSRV_CMD_WRITE_ETH = 153,
		MSRV_CMD_READ_ETH = 154,
		MSRV_CMD_WRITE_ETH2 = 1153,
		MSRV_CMD_READ_ETH2 = 1154,
		MSRV_CMD_WRITE_TELECOM = 155,
		MSRV_CMD_READ_TELECOM = 156,
		MSRV_CMD_WRITE_DVN = 157,
		MSRV_CMD_READ_DVN = 158,
		MSRV_CMD_WRITE_DVN2 = 1157,
		MSRV_CMD_READ_DVN2 = 1158,
		MSRV_CMD_WRITE_DVN3 = 2157,
		MSRV_CMD_READ_DVN3 = 2158,
		MSRV_CMD_WRITE_DVN4 = 3157,
		MSRV_CMD_READ_DVN4 = 3158,
		MSRV_CMD_WRITE_DVN_ZE = 4157,
		MSRV_CMD_READ_DVN_ZE = 4158,
		MSRV_CMD_WRITE_CFG_LOG = 159,
		MSRV_CMD_READ_CFG_LOG = 160,
		MSRV_CMD_WRITE_TRANSIT = 161,
		MSRV_CMD_READ_TRANSIT = 162,
		MSRV_CMD_WRITE_USERS = 163,
		MSRV_CMD_READ_USERS = 164,
		MSRV_CMD_WRITE_STRINGS = 165,
		MSRV_CMD_READ_STRINGS = 166,
		MSRV_CMD_WRITE_SCHEDULES = 167,
		MSRV_CMD_READ_SCHEDULES = 168,
		MSRV_CMD_WRITE_DALLAS = 169,
		MSRV_CMD_READ_DALLAS = 170,
		MSRV_CMD_WRITE_TELEM = 171,
		MSRV_CMD_READ_TELEM = 172,
		MSRV_CMD_WRITE_NAVIGATE = 173,
		MSRV_CMD_READ_NAVIGATE = 174,
		MSRV_CMD_WRITE_INPUTS = 175,
		MSRV_CMD_READ_INPUTS = 176,
		MSRV_CMD_WRITE_PRESENCE = 177,
		MSRV_CMD_READ_PRESENCE = 178,
		MSRV_CMD_WRITE_SOFTWDT = 179,
		MSRV_CMD_READ_SOFTWDT = 180,
		MSRV_CMD_WRITE_TRANSCODE_KEYS = 181,
		MSRV_CMD_READ_TRANSCODE_KEYS = 182,
		MSRV_CMD_WRITE_PARTITE = 183,
		MSRV_CMD_READ_PARTITE = 184,
		MSRV_CMD_WRITE_STATS = 185,
		MSRV_CMD_READ_STATS = 186,
		MSRV_CMD_WRITE_CALIBR = 187,
		MSRV_CMD_READ_CALIBR = 188,
		MSRV_CMD_WRITE_KTS = 189,
		MSRV_CMD_READ_KTS = 190,
		MSRV_CMD_WRITE_PARTITE2 = 191,
		MSRV_CMD_READ_PARTITE2 = 192,
		MSRV_CMD_WRITE_SN = 193,
		MSRV_CMD_READ_SN = 194,
		MSRV_CMD_WRITE_TRANSFORM_TABLE = 195,
		MSRV_CMD_READ_TRANSFORM_TABLE = 196,
		MSRV_CMD_WRITE_TELEM_EXT = 197,
		MSRV_CMD_READ_TELEM_EXT = 198,
		MSRV_CMD_WRITE_LLS = 199,
		MSRV_CMD_READ_LLS = 200,
		MSRV_CMD_WRITE_EGTS = 201,
		MSRV_CMD_READ_EGTS = 202,
		MSRV_CMD_WRITE_BLUETOOTH = 203,
		MSRV_CMD_READ_BLUETOOTH = 204,
		MSRV_CMD_WRITE_CANLOG = 205,
		MSRV_CMD_READ_CANLOG = 206,
		MSRV_CMD_WRITE_CAN = 207,
		MSRV_CMD_READ_CAN = 208,

		MSRV_CMD_WRITE_KEYS2 = 209,
		MSRV_CMD_READ_KEYS2 = 210,
		MSRV_CMD_WRITE_TELEM_EVENTS = 211,
		MSRV_CMD_READ_TELEM_EVENTS = 212,
		MSRV_CMD_WRITE_PLAYLIST = 213,
		MSRV_CMD_READ_PLAYLIST = 214,
		MSRV_CMD_WRITE_WIFI = 215,
		MSRV_CMD_READ_WIFI = 216,
		MSRV_CMD_WRITE_USERS2 = 217,
		MSRV_CMD_READ_USERS2 = 218,
		MSRV_CMD_WRITE_OUTPUTS_REMOTE = 219,
		MSRV_CMD_READ_OUTPUTS_REMOTE = 220,
		MSRV_CMD_WRITE_PARTITE3 = 221,
		MSRV_CMD_READ_PARTITE3 = 222,
		MSRV_CMD_WRITE_DNS = 223,
		MSRV_CMD_READ_DNS = 224,
		MSRV_CMD_WRITE_SHLS_REMOTE = 227,
		MSRV_CMD_READ_SHLS_REMOTE = 228,
		MSRV_CMD_WRITE_TELEM_EASY = 229,
		MSRV_CMD_READ_TELEM_EASY = 230,
		/// <summary>
		/// 1223 and 1224 are the 1000-offset variants of MSRV_CMD_WRITE_DNS (223) and READ_DNS
		/// (224).
		/// </summary>
		MSRV_CMD_WRITE_DNS2 = 1223,
		MSRV_CMD_READ_DNS2 = 1224,

		MSRV_CMD_DIAG = 240,
		/// <summary>
		/// 4159 is one above MSRV_CMD_READ_DVN_ZE (4158), the largest other code, so it matches no
		/// command.
		/// </summary>
		Null = 4159,
	}

    /// <summary>
    /// Only some values are explicit. GetKey is 1 and StartDiag is 2, then counting restarts at
    /// StartShlResis = 10 and runs up to StartRs232 = 23. StartTamper jumps to 25, leaving 24
    /// unnamed, and counting resumes up to GetTamperDiag = 49. Inserting a member between explicit
    /// anchors renumbers the rest of that run.
    /// </summary>
    public enum MsrvCommandServiceCode
	{
		Unknow = 0,
		GetKey,
		StartDiag,
		StartShlResis = 10,
		GetShlResis,
		StartShlSpeed,
		GetShlSpeed,
		StartInd,
		StartTm,
		GetTm,
		StartOk,
		GetOutputsDiag,
		Start12V,
		Get12V,
		Start220V,
		Get220V,
		StartRs232,
		StartTamper = 25,
		ReadCalibrFactor,
		StartCalibr,
		CheckFlash,
		GetAkb,
		StartRele,
		StartMode,
		GetInputSibir,
		GetDigitalTermSibir,
		GetAnalogTermSibir,
		GetStatusGps,
		StartCharge,
		StopCharge,
		StartDischarge,
		StopDischarge,
		GetIAkb,
		GetUAkb,
		GetAnalogLevel,
		GetUPrimary,
		GetStatesSibir,
		GetStatesMirag,
        StartRs485,
        GetShlsDiag,
        GetTm2,
        GetTamperDiag,
	}

	/// <summary>
	/// Counting starts at Shl = 2, leaving 1 unnamed, and runs implicitly to DiagCanlog = 43.
	/// KeyboardRxStart is set to 45, so 44 is unnamed, and KeyboardRxStop and KeyboardRxGet become
	/// 46 and 47.
	/// </summary>
	public enum MsrvCommandDiagCode
	{
		Unknow = 0,
		Shl = 2,
		Power,
		Output,
		Tamper,
		Touch,
		Rcd,
		Modem_1,
		Modem_2,
		Event,
		Sti,
		ChannelSet,
		ChannelGet,
		ChannelWrite,
		ChannelRead,
		TestInd,
		Telecom,
		TelecomHungUp,
		TelecomHungDown,
		Navigate,
		Radio,
		ExDs18,
		Balance,
		Temp,
		Talralia,
		Presence,
		Astra,
		Strelec,
		CalibrStart,
		CalibrStop,
		CalibrGet,
		CalibrSet,
		TestVibro,
		TestTouchPad,
		TestBeep,
		Accel,
		TestRs232,
		Ins,
        Lls,
        DiagCan,
        DiagBluetooth,
        StiSrv,
        DiagCanlog,
        KeyboardRxStart = 45,
        KeyboardRxStop,
        KeyboardRxGet,
	}

    /// <summary>
    /// Internal to this assembly. Kinds 1–9 are contiguous, Error is set apart at 15, and 10–14 are
    /// unnamed.
    /// </summary>
    internal enum MsrvDataTyp
    {
        None = 0,
        IntegerData = 1,
        FloatData = 2,
        StringData = 3,
        Hex1000 = 4,
        IntHex = 5,
        Param= 6,
        CustomData = 7,
        StrelecData = 8,
        TelemData = 9,

        Error = 15,
    }

    /// <summary>
    /// The labels contrast the vehicle's standard alarm only (0) with the 'Sibir' alarm only (1).
    /// </summary>
    public enum SibirMasterTactic
    {
        [EnumText("Только штатная сигнализация")]
        StuffOnly = 0,

        [EnumText("Только сигнализация 'Сибирь'")]
        SibirOnly = 1,
    }

    /// <summary>
    /// The labels read independent (0) and joint (1) operation.
    /// </summary>
    public enum SibirMasterTactic2
    {
        [EnumText("Независимый")]
        Independent = 0,

        [EnumText("Совместный")]
        United = 1,
    }
    
    /// <summary>
    /// Each value is the interval in seconds, and the name spells it as hours, minutes and seconds.
    /// For example, hh_00_mm_30_ss_00 gives 30 × 60 = 1800, and hh_06_mm_00_ss_00 gives 6 × 3600 =
    /// 21600.
    /// </summary>
    public enum SibFixedTime
    {
        [EnumText("10 секунд")]
        hh_00_mm_00_ss_10 = 10,

        [EnumText("20 секунд")]
        hh_00_mm_00_ss_20 = 20,

        [EnumText("30 секунд")]
        hh_00_mm_00_ss_30 = 30,

        [EnumText("40 секунд")]
        hh_00_mm_00_ss_40 = 40,

        [EnumText("50 секунд")]
        hh_00_mm_00_ss_50 = 50,

        [EnumText("1 минута")]
        hh_00_mm_01_ss_00 = 60,

        [EnumText("2 минуты")]
        hh_00_mm_02_ss_00 = 120,

        [EnumText("5 минут")]
        hh_00_mm_05_ss_00 = 300,

        [EnumText("10 минут")]
        hh_00_mm_10_ss_00 = 600,

        [EnumText("30 минут")]
        hh_00_mm_30_ss_00 = 1800,

        [EnumText("1 час")]
        hh_01_mm_00_ss_00 = 3600,

        [EnumText("2 часа")]
        hh_02_mm_00_ss_00 = 7200,

        [EnumText("6 часов")]
        hh_06_mm_00_ss_00 = 21600,
    }

    /// <summary>
    /// Uses the same seconds-valued naming as SibFixedTime but allows only 30 to 600 seconds.
    /// Values shared with SibFixedTime, such as 30 and 600, carry the same meaning.
    /// </summary>
    public enum SibTimeStop
    {
        [EnumText("30 секунд")]
        hh_00_mm_00_ss_30 = 30,

        [EnumText("1 минута")]
        hh_00_mm_01_ss_00 = 60,

        [EnumText("2 минуты")]
        hh_00_mm_02_ss_00 = 120,

        [EnumText("5 минут")]
        hh_00_mm_05_ss_00 = 300,

        [EnumText("10 минут")]
        hh_00_mm_10_ss_00 = 600,
    }
    
    public enum RubezhShlPolicy
    {
        Guard = 0,
        Fire  = 1,
    }

    /// <summary>
    /// Values run 0–18 with no gaps. Unknow = 0 is the default, and the later members use lowercase
    /// names without changing the numbering.
    /// </summary>
    public enum RadioSensorTyp
    {
        Unknow = 0,
        Guard  = 1,
        Fire   = 2,
        Mode   = 3,
        System = 4,
        Siren  = 5,
        Leak   = 6,
        Gas    = 7,
        Rfid   = 8,
        Klava  = 9,
        Outlet = 10,
        Relay  = 11,
        pir = 12,
        smoke_kts = 13,
        outer = 14,
        smoke_iks = 15,
        tamper = 16,
        avar = 17,
        flood = 18,
    }

    /// <summary>
    /// Stored as a byte. The values match the digit in each name (RSR1 = 1, RSR3 = 3), leaving 2
    /// unnamed.
    /// </summary>
    public enum RubezhTyp : byte
    {
        [EnumText("RSR1")]
        RSR1 = 1,

        [EnumText("RSR3")]
        RSR3 = 3,
        /// <summary>
        /// Declared last but valued 0, so it is default(RubezhTyp). Unlike the other two members,
        /// it has no EnumText.
        /// </summary>
        NONE = 0,
    }

    /// <summary>
    /// Values are split into ranges. ErrOpenFile (-2) and WrongFormat (-1) are the negative codes,
    /// Ok is 0, codes 1–15 follow, 16–35 are unnamed, and 36–43 continue.
    /// </summary>
    public enum SbinResult
    {
        ErrOpenFile = -2,
        WrongFormat = -1,
        Ok = 0,
        DeviceWrong = 1,
        BaseWrong = 2,
        CrcError = 3,
        CrcErrorEeprom = 4,
        WriteError = 5,
        Busy = 6,
        UnexpectPacket = 7,
        LoadSuccess = 8,
        UnknowSbin = 9,
        UnknowTypAddr = 10,
        UnknowAddr = 11,
        HeaderNotReceived = 12,
        SbinWrongSize = 13,
        BootResSbinDone = 14,
        ProcRevWrong = 15,
        DevNoAnswer = 36,
        FwDirectoryNotMatchFirmwareExists = 37,
        FwAlreadyUptoDate = 38,
        FwChange = 39,
        BlockOk = 40,
        UnknownVersion = 41,
        WrongDevice = 42,
        FwDirectoryContainsOldFirmware = 43,
    }
    
    /// <summary>
    /// Implicit numbering gives Start 0, Data 1, StartWithAddr 2 and DataWithAddr 3. The WithAddr
    /// forms are the two upper values.
    /// </summary>
    public enum SbinPacketTyp
    {
        Start = 0,
        Data,
        StartWithAddr,
        DataWithAddr,
    }

    /// <summary>
    /// Members from Siren to RelayFault are numbered implicitly from 0 to 24. After Unknow, every
    /// member sets its value explicitly, resuming at 25. A new member added after RelayFault
    /// without a value would get 25 and collide with eGuard. One added after Unknow without a value
    /// would get 256.
    /// </summary>
    public enum OutputTactic
    {
        [EnumText("Сирена")]
        Siren = 0,

        [EnumText("Лампа 'Неисправность'")]
        Fault,

        [EnumText("Лампа 'Режим'")]
        Lamp,

        [EnumText("Удалённое управление")]
        Remote,
        
        [EnumText("Иммобилайзер")]
        Immobilazer,

        [EnumText("Сирена/фары")]
        SibirSiren,

        [EnumText("Блокировка дверей")]
        SibirDoors,

        [EnumText("Управление зажиганием")]
        SibirIgnition,

        [EnumText("Управление бензонасосом")]
        SibirPump,

        [EnumText("Режим")]
        SibirMode,

        [EnumText("Блокировка двигателя")]
        SibirEngine,

        [EnumText("Пожар")]
        Fire,

        [EnumText("Терморегулятор")]
        Termostat,

        [EnumText("Авария канала связи")]
        EmergencyChannel,

        [EnumText("Активировать при взятии")]
        ActivateModeOn,

        [EnumText("Активировать при снятии")]
        ActivateModeOff,

        [EnumText("Сирена (Тревога)")]
        MiragAlarm,

        [EnumText("Исполнительное устройство")]
        TechReaction,

        [EnumText("Внимание")]
        MiragWarning,

        [EnumText("Пользовательская")]
        UserReaction,

        [EnumText("Терморегуляция")]
        Termostat2,

        [EnumText("Управление роллетой")]
        RollerShutter,

        [EnumText("Блокировка охраны")]
        LockGuard,

        [EnumText("Авария линии связи")]
        OnlineStateAlarm,

        [EnumText("Неисправность ПЦН")]
        RelayFault,

        /// <summary>
        /// Set to 0xFF, outside the 0–67 range the other members use. Its label means "disabled".
        /// </summary>
        [EnumText("Отключен")]
        Unknow = 0xFF,
        [EnumText("Охрана")] eGuard = 25,
        [EnumText("Тестовая работа")] eTestWork = 26,
        [EnumText("Пожар: внешняя неисправность")] fire_ext_fault = 27,
        [EnumText("Сирена: охрана и прочее")] siren_guard_other = 28,
        [EnumText("Реле: технологическое")] relay_tech = 29,
        [EnumText("Определяется пользователем")] user_defined = 30,
        [EnumText("Пожар: звуковой сигнал")] fire_sound_signal = 31,
        [EnumText("Выход заблокирован")] OutputBlocked = 32,
        [EnumText("Релейный выход")] relay_output = 33,
        [EnumText("Выключен")] off = 34,
        [EnumText("Управление")] Control = 35,
        [EnumText("Постановка на охрану")] Arm = 36,
        [EnumText("Выкл.")] Off = 37,
        /// <summary>
        /// UserTune is 39, so 38 is left unnamed between Off (37) and this member.
        /// </summary>
        [EnumText("Пользовательская настройка")] UserTune = 39,
        [EnumText("Замок")] Lock = 40,
        [EnumText("Температура")] Temperature = 41,
        [EnumText("Тревога")] Alarm = 42,
        [EnumText("Внешнее: внимание")] ExWarning = 43,
        [EnumText("Внешнее: управление")] ExControl = 44,
        [EnumText("Внешнее: неисправность")] ExTrouble = 45,
        [EnumText("Внешнее: замок")] ExLocker = 46,
        [EnumText("Технологическая")] Tech = 47,
        [EnumText("Внешнее: норма")] ExOk = 48,
        [EnumText("Внешнее: местоположение")] ExLocation = 49,
        [EnumText("Внешнее: тревога")] ExAlarm = 50,
        /// <summary>
        /// TemperatureControl and several later members, such as Термо_2_Времени_и_2_Порога, Guard,
        /// Analog, Light and Rele, carry no EnumText, unlike their neighbours.
        /// </summary>
        TemperatureControl = 51,
        [EnumText("Менеджер выходов: пользовательская реакция")] МенеджерВыходов_ПользовательскаяРеакция = 52,
        [EnumText("Менеджер выходов: сирена")] МенеджерВыходов_Сирена = 53,
        [EnumText("Менеджер выходов: гашение сирены")] МенеджерВыходов_ГашениеСирены = 54,
        [EnumText("Менеджер выходов: командное управление реле")] МенеджерВыходов_КоммандноеУправлениеРеле = 55,
        [EnumText("Менеджер выходов: выключен")] МенеджерВыходов_Выключен = 56,
        [EnumText("АПС")] АПС = 57,
        [EnumText("Охранная")] Охранная = 58,
        [EnumText("Техническая")] Техническая = 59,
        Термо_2_Времени_и_2_Порога = 60,
        Термо_1_порог_и_цель = 61,
        Guard = 62,
        Analog = 63,
        Light = 64,
        Rele = 65,
        [EnumText("Пожарная автоматика")] FireAuto = 66,
        [EnumText("Термометр")] Thermometer = 67,
    }

    /// <summary>
    /// Values count tenths of a second. Sec_0_1 = 1 starts an implicit run up to Sec_0_9 = 9, then
    /// Sec_1 = 10 and Sec_10 = 100. For example, Sec_0_5 = 5 means 0.5 s. Zero is unnamed.
    /// </summary>
    public enum OutputDuration
    {
        [EnumText("0.1 сек")]
        Sec_0_1 = 1,

        [EnumText("0.2 сек")]
        Sec_0_2,

        [EnumText("0.3 сек")]
        Sec_0_3,

        [EnumText("0.4 сек")]
        Sec_0_4,

        [EnumText("0.5 сек")]
        Sec_0_5,

        [EnumText("0.6 сек")]
        Sec_0_6,

        [EnumText("0.7 сек")]
        Sec_0_7,

        [EnumText("0.8 сек")]
        Sec_0_8,

        [EnumText("0.9 сек")]
        Sec_0_9,

        [EnumText("1 сек")]
        Sec_1 = 10,

        [EnumText("2 сек")]
        Sec_2 = 20,

        [EnumText("3 сек")]
        Sec_3 = 30,

        [EnumText("4 сек")]
        Sec_4 = 40,

        [EnumText("5 сек")]
        Sec_5 = 50,

        [EnumText("6 сек")]
        Sec_6 = 60,

        [EnumText("7 сек")]
        Sec_7 = 70,

        [EnumText("8 сек")]
        Sec_8 = 80,

        [EnumText("9 сек")]
        Sec_9 = 90,

        [EnumText("10 сек")]
        Sec_10 = 100
    }

    /// <summary>
    /// The underlying type is uint because 0xffffffff is above int.MaxValue. These two top-of-range
    /// values lie far above the largest OutputDuration (100), so their numbers never overlap.
    /// </summary>
    public enum OutputRegime : uint
    {
        [EnumText("Постоянно")]
        Forever = 0xffffffff,

        [EnumText("Моргание")]
        Pulse_05_05 = 0xfffffffe
    }

    /// <summary>
    /// Implicit numbering gives No 0, Imitate 1 and Act 2. Imitate's label means "imitate fault".
    /// </summary>
    public enum OutputReaction : int
    {
        [EnumText("Нет реакции")]
        No = 0,

        [EnumText("Имитация неиспр.")]
        Imitate,

        [EnumText("Активация")]
        Act,
    }

    /// <summary>
    /// Implicit numbering gives NotUse 0, WithInterrupt 1 and Continious 2.
    /// </summary>
    public enum SibirReactionMode : int
    {
        [EnumText("Не использовать")]
        NotUse = 0,

        [EnumText("С прерыванием")]
        WithInterrupt,

        [EnumText("Непрерывный")]
        Continious,
    }

    /// <summary>
    /// The values are positions in the list, not durations. Forever is 0, Sec_30 is 1, Minute_05 is
    /// 5 and Hour_1 is 11. DranorixSirenTime_None is set to 12, so it continues that run.
    /// </summary>
    public enum DranorixSirenTime
    {
        [EnumText("Постояннно")]
        Forever = 0,

        [EnumText("30 секунд")]
        Sec_30,

        [EnumText("1 минута")]
        Minute_01,

        [EnumText("2 минуты")]
        Minute_02,

        [EnumText("3 минуты")]
        Minute_03,

        [EnumText("5 минут")]
        Minute_05,

        [EnumText("7 минут")]
        Minute_07,

        [EnumText("10 минут")]
        Minute_10,

        [EnumText("15 минут")]
        Minute_15,

        [EnumText("20 минут")]
        Minute_20,

        [EnumText("30 минут")]
        Minute_30,

        [EnumText("1 час")]
        Hour_1,
        [EnumText("Нет")] DranorixSirenTime_None = 12,
    }

    /// <summary>
    /// Unknow through Deleted are numbered implicitly as 0–6, and InProgress is 0xFF. OK and the
    /// later members resume explicitly at 7, so a new member added without a value after Deleted
    /// would get 7 and collide with OK.
    /// </summary>
    public enum DranorixRouteState
    {
        [EnumText("Неизвестный результат операции")]
        Unknow = 0,

        [EnumText("Нет ответа либо подтверждения в процессе маршрутизации")]
        NoReplyAck,

        [EnumText("Роутер не записан в конфигурации либо нет на связи")]
        RouterNotReady,

        [EnumText("Датчик не записан в конфигурации либо нет на связи")]
        SensorNotReady,

        [EnumText("Время маршрутизации истекло")]
        Timeout,

        [EnumText("Датчик добавлен роутеру")]
        Added,

        [EnumText("Датчик удален из роутера")]
        Deleted,

        [EnumText("Выполняется маршрутизация...")]
        InProgress = 0xFF,
        OK = 7,
        AlreadyRerouted = 8,
        FALSE = 9,
        DranorixRouteSet = 10,
        DranorixRouteUnset = 11,
    }

    /// <summary>
    /// Unlike DranorixSirenTime, these values are the link period in seconds. For example, Minute_5 =
    /// 5 × 60 = 300.
    /// </summary>
    public enum DranorixTimeLink
    {
        [EnumText("4 секунды")]
        Sec_4 = 4,

        [EnumText("10 секунд")]
        Sec_10 = 10,

        [EnumText("15 секунд")]
        Sec_15 = 15,

        [EnumText("30 секунд")]
        Sec_30 = 30,

        [EnumText("1 минута")]
        Minute_1 = 60,

        [EnumText("5 минут")]
        Minute_5 = 300,

        [EnumText("10 минут")]
        Minute_10 = 600,
        /// <summary>
        /// 601 is one above Minute_10 (600), the longest period, so this value matches no listed
        /// period. Its label means "disabled".
        /// </summary>
        [EnumText("Отключено")] DISABLE = 601,
        /// <summary>
        /// Declared last with value 0, which makes it default(DranorixTimeLink). Its label means
        /// "not monitored".
        /// </summary>
        [EnumText("Не контролируется")] Dranorix_Link_0 = 0,
    }

    /// <summary>
    /// Tactics are numbered 0–4 explicitly, and Default sits apart at 255.
    /// </summary>
    public enum PanelRelayTactic
    {
        [EnumText("Под охраной")]
        OnGuard = 0,

        [EnumText("Пожар")]
        Fire = 1,

        [EnumText("Тревога")]
        Alarm = 2,

        [EnumText("Активировать при взятии")]
        RelayActivateModeOn = 3,

        [EnumText("Активировать при снятии")]
        RelayActivateModeOff = 4,

        [EnumText("По умолчанию")]
        Default = 255,
    }

    /// <summary>
    /// ExternalA to ExternalD are numbered implicitly 1–4 after Internal = 0. External, the generic
    /// external input, is 0xFF.
    /// </summary>
    public enum SibAnalogInTyp : int
    {
        [EnumText("Внутренний")]
        Internal = 0,

        [EnumText("Внешний A")]
        ExternalA,

        [EnumText("Внешний B")]
        ExternalB,

        [EnumText("Внешний C")]
        ExternalC,

        [EnumText("Внешний D")]
        ExternalD,

        [EnumText("Внешний")]
        External = 0xFF,
    }

    /// <summary>
    /// Empty = 3 has no EnumText, unlike the other three modes.
    /// </summary>
    public enum SibTrackMode : int
    {
        [EnumText("Не определен")]
        Unknown   = 0,

        [EnumText("Интервал зависит от скорости")]
        Speed     = 1,

        [EnumText("Фиксированный интервал")]
        Fixed     = 2,
        Empty = 3,
    }

    public enum NotifyBalloonIcon
    {
        None    = 0,
        Info    = 1,
        Warning = 2,
        Error   = 3,
    }

    /// <summary>
    /// Systems are numbered 0–4, NotUse is 10, and 5–9 are unnamed.
    /// </summary>
    public enum NmeaSystem
    {
        Unknow   = 0,
        Gps      = 1,
        Glonass  = 2,
        Galileo  = 3,
        Several  = 4,

        NotUse   = 10,
    }

    /// <summary>
    /// Values 1–7 name standard-looking sentence types, 8–9 are unnamed, and Alver through Porzd
    /// take 10–13.
    /// </summary>
    public enum NmeaProto
    {
        Unknow = 0,
        GGA    = 1,
        GGL    = 2,
        GSA    = 3,
        GSV    = 4,
        RMC    = 5,
        VTG    = 6,
        ZDA    = 7,
        Alver  = 10,
        Pkon1  = 11,
        Ponme  = 12,
        Porzd  = 13,
    }
}
