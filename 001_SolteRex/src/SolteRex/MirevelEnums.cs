using System;

namespace SolteRex
{
    // Enums that the code names and no file defined (the Diag* ones are in DiagEnums.cs).

    // ----------------------------------------------------------------------
    /// <summary>
    /// Kind of identification for arming and disarming (DeviceBlockRcd, DeviceBlockRcdMars,
    /// DeviceBlockZe, DeviceBlockSibTactic, the wizard and the guard settings). The byte is
    /// stored as is: "0 - Ключ, 1 - Кнопка, 2 - Клавиатура" (DeviceBlockRcdMars.OnRead) gives
    /// Touch, Switcher and Keyboard; the other names follow in the order the code lists them.
    /// ConfigGuardViewModel shows the stored value by its text and maps the chosen text back,
    /// so every member has a text and the guard modes have different ones.
    /// </summary>
    public enum IdentTyp
    {
        [EnumText("Ключ")]
        Touch                       = 0,

        [EnumText("Кнопка")]
        Switcher                    = 1,

        [EnumText("Клавиатура")]
        Keyboard                    = 2,

        [EnumText("Не используется")]
        None                        = 3,

        [EnumText("Неизвестно")]
        Unknown                     = 4,

        [EnumText("Не выбран")]
        Ident                       = 5,

        [EnumText("Электронный ключ")]
        TM_IBUTTONS                 = 6,

        [EnumText("Электронный ключ + код")]
        TM_IBUTTONS_PLUS_CODE       = 7,

        [EnumText("Электронный ключ или код")]
        TM_IBUTTONS_OR_CODE         = 8,

        [EnumText("Скрытый выключатель")]
        SECRET_TOUCH_MEMORY         = 9,

        [EnumText("Кнопка")]
        TOUCH_MEMORY_KEYBOARD       = 10,

        [EnumText("Электронный ключ и код")]
        TM_IBUTTONS_AND_CODE        = 11,

        [EnumText("MIFARE + код")]
        MIFARE_PLUS_CODE            = 12,

        [EnumText("Электронный ключ")]
        E_KEY                       = 13,

        [EnumText("Клавиатура Мираж-КД")]
        KEYBOARD_MIRAGE             = 14,

        [EnumText("Клавиатура ПУ-ТМ")]
        KEYBOARD_PU_TM              = 15,

        [EnumText("Скрытый выключатель")]
        SWITCH                      = 16,

        [EnumText("Кнопка")]
        BUTTON                      = 17,

        [EnumText("STEMAX TM")]
        STEMAX_TM                   = 18,

        [EnumText("STEMAX RFID")]
        STEMAX_RFID                 = 19,

        [EnumText("Электронный ключ 3")]
        Touch3                      = 20,

        [EnumText("Электронный ключ 4")]
        Touch4                      = 21,

        [EnumText("Код клавиатуры")]
        IbuttonKeyboard             = 22,

        [EnumText("Код клавиатуры 3")]
        IbuttonKeyboard3            = 23,

        [EnumText("Клавиатура + ключ, открытие")]
        IdentOpenCombo              = 24,

        [EnumText("Клавиатура + ключ, закрытие")]
        IdentCloseCombo             = 25,

        [EnumText("Датчик")]
        IdentSensor                 = 26,

        [EnumText("Клавиатура + ключ, открытие со страховкой")]
        IdentInsuranceOpenCombo     = 27,

        [EnumText("Клавиатура + ключ, закрытие со страховкой")]
        IdentInsuranceCloseCombo    = 28
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Tactic of an input (DeviceBlockIns, DeviceBlockSibTactic, MirevelDiagBlockIn), one byte.
    /// None first, the rest in the order DeviceBlockIns.OnFactory names them.
    /// </summary>
    public enum InputTactic
    {
        None        = 0,
        Ignition    = 1,
        PressButton = 2,
        Freq        = 3,
        Guard       = 4,
        Analog      = 5,
        Pulse       = 6,
        StaffMode   = 7
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Action of a key fob button: bits 0-4 of the button word (DeviceBlockLiviSensor.KFAction*).
    /// 0..3 are the positions of the action list in window.keyfob (an empty word is no action);
    /// the actions of the 002 defaults (KeyFobButtonsSetDefault) follow.
    /// </summary>
    public enum EAction
    {
        ACTION_NO_ACTION        = 0,
        ACTION_RAZDEL           = 1,
        ACTION_INVERT_OUTPUT    = 2,
        ACTION_ACTIVE_ALL       = 3,
        ACTION_GUARD            = 4,
        ACTION_ALARM            = 5,
        ACTION_OUTPUT           = 6
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// State of a key fob button: bits 5-7 of the button word (DeviceBlockLiviSensor.KFState*).
    /// 0..2 are the positions of the state list in window.keyfob; the states of the 002 defaults
    /// follow.
    /// </summary>
    public enum ELiviState
    {
        LIVI_STATE_NORMAL       = 0,
        LIVI_STATE_ALARM        = 1,
        LIVI_STATE_DISCHARGE    = 2,
        LIVI_STATE_ON           = 3,
        LIVI_STATE_OFF          = 4,
        LIVI_STATE_INV          = 5
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Journal event codes used by the output templates (ThisAppOutUserTactics). The value is
    /// the first number of the name, a JournalIDEventCode value: 884 is 0x374
    /// SENSOR_STATE_ALARM_NOTDEFINE, 976 is 0x3D0 SHLEIF_WATER_LEAKAGE_ALARM, 778 READ_KEY.
    /// </summary>
    public enum IndexEvents : ushort
    {
        index_778_762 = 778,
        index_884_868 = 884,
        index_885_869 = 885,
        index_886_870 = 886,
        index_896_880 = 896,
        index_897_881 = 897,
        index_919_903 = 919,
        index_931_915 = 931,
        index_932_916 = 932,
        index_966_930 = 966,
        index_967_931 = 967,
        index_976_940 = 976,
        index_977_941 = 977,
        index_978_942 = 978,
        index_979_943 = 979,
        index_980_944 = 980,
        index_981_945 = 981
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Type of the data carried by a journal event (Journal.ThrGetJrEvent), one byte; in the
    /// order of that switch.
    /// </summary>
    public enum JournalIDDataType
    {
        MIRAJ_ID_DATA_TYPE_INT              = 0,
        MIRAJ_ID_DATA_TYPE_FLOAT            = 1,
        MIRAJ_ID_DATA_TYPE_STRING           = 2,
        MIRAJ_ID_DATA_TYPE_FIXEDPOINT       = 3,
        MIRAJ_ID_DATA_TYPE_INT_HEXFORMAT    = 4,
        MIRAJ_ID_DATA_TYPE_RESERV           = 5,
        MIRAJ_ID_DATA_TYPE_STRELEC          = 6
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Request code that carries a panel command through the station server (ProtoMjgs). 001
    /// ProtoMjgs makes the same length check with 135 for the security server and 119 for the
    /// tracking one: MjgsPcn.MS_REQUEST_TYPE_SEND_DEVICE_COMMAND and
    /// MjgsSib.GPS_REQUEST_TYPE_SEND_DEVICE_COMMAND.
    /// </summary>
    public enum MsrvCheckResult
    {
        RequestToSendedCheck    = 135,
        RequestToSendedCheckSi  = 119
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Target byte of the version request (MsrvCmdReadVersion): the panel itself is 1, the
    /// byte MsrvCmdReadConfig sends with the same command to read the Version block.
    /// </summary>
    public enum MsrvReadTarget
    {
        Main    = 1
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// IOCtrl codes of the station client library (ProtoMscLib). 001 ProtoMscLib passes 7 and 12,
    /// which ClientLibIoctrl names SEND_DEVICE_COMMAND and GET_SERVER_ID. ClientLibIoctrl has no
    /// client type code; SetClientType takes the first free number of its "set" group (200..).
    /// </summary>
    public enum ClientLibIoCode
    {
        SendCommandMirevel  = 7,
        GetPcnId            = 12,
        SetClientType       = 205
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// IOCtrl codes used by MirevelDeviceManagerPcn, with the numbers of ClientLibIoctrl;
    /// GET_DEVICE_IP_LIST, which ClientLibIoctrl lacks, takes the first free number of the query
    /// group (0..).
    /// </summary>
    public enum IO_CONTROL_CODES
    {
        CLIENT_LIB_IOCTRL_GET_OBJECT_BY_DEVICE  = 4,
        CLIENT_LIB_IOCTRL_GET_DEVICE_BY_ID      = 5,
        CLIENT_LIB_IOCTRL_GET_DEVICE_IP_LIST    = 16
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Station server requests of MirevelDeviceManagerPcn, with the MjgsPcn numbers of the same
    /// requests (GET_OBJECT_LIST, GET_DEVICE_LIST, GET_OBJECT_GROUP_LIST). GET_OBJECTS_EX, the
    /// newer object list, has none there and takes 183, the next free request code.
    /// </summary>
    public enum MS_DM_CODE
    {
        MJGS_COMMAND_DM_GET_OBJECTS     = 100,
        MJGS_COMMAND_DM_GET_DEVICES     = 119,
        MJGS_COMMAND_DM_GET_GIOUPS      = 123,
        MJGS_COMMAND_DM_GET_OBJECTS_EX  = 183
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Timers of a station object; the number goes into the "Timer.N" settings key.
    /// </summary>
    public enum PrlTimer
    {
        TMR_PING_OPERATIVE      = 0,
        TMR_PING_STANDARD       = 1,
        TMR_GUARD_PCN_ONLINE    = 2
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Kind of a sensor in the first wireless catalogue (TalraliaSensor), with the numbers of
    /// RadioSensorTyp, which the second catalogue uses.
    /// </summary>
    public enum ReiltaSensorTyp
    {
        Unknow  = 0,
        Guard   = 1,
        Fire    = 2
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Day groups of a schedule's DayMask byte.
    /// </summary>
    [Flags]
    public enum MirevelScheduleDayMask : byte
    {
        WORKING_DAYS    = 0x01,
        WEEKENDS        = 0x02
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// A schedule duration runs at most a day; ShlViewModel wraps a duration by it when the
    /// start time moves.
    /// </summary>
    public enum MirevelScheduleConst
    {
        DURATION_MINUTES_MAX    = 24 * 60
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Channel of a wireless sensor (LNumCh): the main channel is 0 (DeviceBlockLivi).
    /// </summary>
    public enum MirevelShlLiviCh
    {
        CHANNEL1    = 0,
        CHANNEL2    = 1
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Wireless sensor type (LTyp) that switches an output without being a relay, socket or
    /// siren: LiviTypSensor.RLC, which DeviceBlockLiviSensor treats as a relay.
    /// </summary>
    public enum MirevelShlLiviTyp
    {
        RELAY_ON_OFF    = 0x1016
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Wireless device kinds compared with ShlFlagInfoTalralia.LiviTyp (Converters).
    /// </summary>
    public enum MirevelTalraliaStrTyp
    {
        eRadioSuitcaseReleOnly  = 0,
        eRadioBaseMinipig       = 1,
        eRadioSuitcaseRele      = 2
    }
}
