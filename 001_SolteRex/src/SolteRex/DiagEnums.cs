using System;

namespace SolteRex
{
    // Diagnostic block enums that the code names and no file defined. Each is decoded with a
    // plain cast from the byte (or word) the panel sends, so a value with no member passes
    // through as a number. Where the code gives no member names, the enum has none: only the
    // cast is used.

    // ----------------------------------------------------------------------
    /// <summary>
    /// Loop and wireless sensor state (MirevelDiagTalraliaDevice, MirevelDiagBlockShl). Numbered
    /// in the order of the StateLocalized checks in MirevelDiagBlockDevices.cs; BreakSh and Mem
    /// come from 001 monitor.shl.model.cs. Undef is the name DeviceBlockLivi.GetStateInfo uses
    /// for Not_def (both show the "notDef" text).
    /// </summary>
    public enum DiagShlState
    {
        [EnumText("Не определено")]
        Not_def     = 0,

        [EnumText("Не определено")]
        Undef       = Not_def,

        [EnumText("Норма")]
        Norm        = 1,

        [EnumText("Норма")]
        Tech_0      = 2,        // shown as Norm

        [EnumText("Внимание")]
        Warning     = 3,

        [EnumText("Пожар")]
        Fire        = 4,

        [EnumText("Неисправность: короткое замыкание")]
        FaultShort  = 5,

        [EnumText("Неисправность: обрыв")]
        FaultBreak  = 6,

        [EnumText("Короткое замыкание")]
        Short       = 7,

        [EnumText("Обрыв")]
        Break       = 8,

        [EnumText("Обрыв")]
        Tech_1      = 9,        // shown as Break

        [EnumText("Отказ от взятия")]
        DontTake    = 10,

        [EnumText("Нет связи")]
        ErrLink     = 11,

        [EnumText("Пожар 1")]
        Fire_1      = 12,

        [EnumText("Вход: норма")]
        InNorm      = 13,

        [EnumText("Вход: тревога")]
        InAlarm     = 14,

        [EnumText("Вход: неисправность")]
        InFault     = 15,

        [EnumText("Обрыв")]
        BreakSh     = 16,

        [EnumText("Пожар 2")]
        Mem         = 17
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Fixed zone of a loop or wireless sensor, in the order of FixedZoneLocalized
    /// (MirevelDiagBlockDevices.cs).
    /// </summary>
    public enum DiagShlZone
    {
        [EnumText("Не определено")]
        Not_def     = 0,

        [EnumText("Норма")]
        Norm        = 1,

        [EnumText("Внимание")]
        Warning     = 2,

        [EnumText("Пожар")]
        Fire        = 3,

        [EnumText("Неисправность: короткое замыкание")]
        FaultShort  = 4,

        [EnumText("Неисправность: обрыв")]
        FaultBreak  = 5,

        [EnumText("Короткое замыкание")]
        Short       = 6,

        [EnumText("Обрыв")]
        Break       = 7,

        [EnumText("Нет связи")]
        ErrLink     = 8
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Guard mode of a loop: disarmed, armed, arming (the same order as DiagModeRcd).
    /// </summary>
    public enum DiagShlMode
    {
        [EnumText("Снят с охраны")]
        Not_def     = 0,

        [EnumText("На охране")]
        On          = 1,

        [EnumText("Постановка на охрану")]
        Go          = 2
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Zone and state of a power source; ZoneLocalized reads them as presence: unknown "no",
    /// normal "yes".
    /// </summary>
    public enum DiagPowerZone
    {
        [EnumText("Нет")]
        Unknow      = 0,

        [EnumText("Есть")]
        Norm        = 1,

        [EnumText("Разряд")]
        Discharge   = 2
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// State and previous state of the power block (MirevelDiagBlockPower).
    /// </summary>
    public enum DiagPowerState
    {
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Modem state. Unknow, Ready, Busy and Error are the StateLocalized cases
    /// (MirevelDiagBlockModem.cs); Active and Undefined are the names 001 MonitorNetsViewModel
    /// uses, Undefined for the unknown state.
    /// </summary>
    public enum DiagModemState
    {
        [EnumText("Не определено")]
        Unknow      = 0,

        [EnumText("Не определено")]
        Undefined   = Unknow,

        [EnumText("Готов")]
        Ready       = 1,

        [EnumText("Занят")]
        Busy        = 2,

        [EnumText("Ошибка")]
        Error       = 3,

        [EnumText("Активен")]
        Active      = 4
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Current and background task of the modem; shown through ToText (TaskLocalized).
    /// </summary>
    public enum DiagModemTask
    {
        [EnumText("Нет")]
        None        = 0
    }

    // ----------------------------------------------------------------------
    public enum DiagModemTaskTyp
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagModemInd
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagModemMode
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagModemRingTyp
    {
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Network registration type of the modem (MirevelDiagBlockModem.RegistrationTyp); the
    /// roaming ones are appended to the network state text.
    /// </summary>
    public enum DiagRegistrationTyp
    {
        [EnumText("Не зарегистрирован")]
        Inactive            = 0,

        [EnumText("Роуминг (данные)")]
        DataRoaming         = 1,

        [EnumText("Роуминг")]
        RoamingRegistered   = 2,

        [EnumText("Роуминг (голос)")]
        VoiceVoiceRoaming   = 3
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Tamper zone and state: closed case is Ok.
    /// </summary>
    public enum DiagTamperState
    {
        [EnumText("Норма")]
        Ok          = 0,

        [EnumText("Корпус вскрыт")]
        Fault       = 1
    }

    // ----------------------------------------------------------------------
    public enum DiagPresentceZone
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagBtConnState
    {
    }

    // ----------------------------------------------------------------------
    /// <summary>
    /// Bluetooth task, a 4-byte little-endian word on the wire.
    /// </summary>
    public enum DiagBtTask : uint
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagNavigateState
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagNavigateMotion
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagRadioTask
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagShlPowerMode
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagShlPowerTask
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTaskRcd
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTaskInRcd
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTelecomState
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTelecomTask
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTelecomError
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTelecomLineState
    {
    }

    // ----------------------------------------------------------------------
    public enum DiagTelecomHungState
    {
    }
}
