using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Management;
using System.Windows;

namespace SolteRex
{
    #region Devices enums

    #region MirevelBlock

    /// <summary>
    /// Firmware block codes. Each value is set explicitly and none is derived from its position.
    /// Codes 0 to 84 are contiguous. After that, 85–89, 92–99, 103–119, 125–134 and 137–254 have no
    /// member, so casting a received number can give an unnamed value for which Enum.IsDefined
    /// returns false.
    /// </summary>
    public enum MirevelBlock
    {
        /// <summary>
        /// Zero is the "unknown block" code, so an uninitialised MirevelBlock field reads as None
        /// rather than as a real block.
        /// </summary>
        [EnumText("Неизвестный блок")] None = 0,
        [EnumText("Локальный конфигуратор")] Config = 1,
        [EnumText("Менеджер сетей")] Netman = 2,
        [EnumText("STI")] Sti = 3,
        [EnumText("Kernel")] Kernel = 4,
        [EnumText("RCD")] Rcd = 5,
        [EnumText("DVN")] Dvn = 6,
        [EnumText("Канал RS-485")] Rs485 = 7,
        [EnumText("Менеджер модема")] ManModem = 8,
        [EnumText("Менеджер Ethernet")] ManEth = 9,
        [EnumText("Менеджер телефонных соединений")] ManTelecom = 10,
        [EnumText("Bootloader")] Boot = 11,
        [EnumText("Менеджер радио соединений")] ManRadio = 12,
        [EnumText("Телеметрия")] Telemetry = 13,
        [EnumText("Менеджер последовательных соединений")] ManSerial = 14,
        [EnumText("Менеджер модема 2")] ManModem_2 = 15,
        [EnumText("Программный WDT")] SoftWdt = 16,
        [EnumText("Статистика")] Stats = 17,
        [EnumText("Отключение питания")] Shutdown = 18,
        [EnumText("Антенна")] Antenna = 19,
        [EnumText("Реализация тестов")] Test = 20,

        /// <summary>
        /// From here the labels start to include "Plugin" entries, but the numbering carries
        /// straight on from Test (20) with no gap.
        /// </summary>
        [EnumText("Plugin - Доставка данных")] Record = 21,
        [EnumText("Реализация сервисных функций")] Service = 22,
        [EnumText("Plugin - Чтение уровня сигнала")] Level = 23,
        [EnumText("Plugin - Чтение баланса")] Balance = 24,
        [EnumText("Plugin - Контроль регистрации")] Reg = 25,
        [EnumText("Plugin - Чтение/Удаление SMS")] ReadSms = 26,
        [EnumText("Plugin - Прием входящих звонков")] Incoming = 27,
        [EnumText("Plugin - Поддержание активности SIM2")] Sim2 = 28,
        [EnumText("Plugin - Планирование задач")] Planning = 29,
        [EnumText("Plugin - Синхронизация времени через SMS")] SyncSms = 30,
        [EnumText("Plugin - Установка TCP соединения с сервером")] Gprs = 31,
        [EnumText("Plugin - Установка транзитного соединения")] Transit = 32,
        [EnumText("Plugin - Доставка событий в системе Приват")] Private = 33,
        [EnumText("Обработка входящих SMS управления/конфигурации")] SmsCommand = 34,
        [EnumText("Доставка GPS пакетов")] Gps = 35,
        [EnumText("Plugin - Уведомление о событиях")] EventNotify = 36,
        [EnumText("Plugin - Исходящие вызовы")] CallOutgoing = 37,
        [EnumText("Отключения модема")] ModemPower = 38,
        [EnumText("Cпящий режим модема")] ModemSleep = 39,
        [EnumText("Канал MI")] ChMi = 40,
        [EnumText("Канал DATA")] ChData = 41,
        [EnumText("Канал SMS")] ChSms = 42,
        [EnumText("Канал VOICE")] ChVoice = 43,
        [EnumText("Канал ETH")] ChEth = 44,
        [EnumText("Канал USB")] ChUsb = 45,
        [EnumText("Канал телефонной линии")] ChTelecom = 46,
        [EnumText("Канал сервисный")] ChService = 47,
        [EnumText("Канал Bluetooth")] ChBluetooth = 48,
        [EnumText("Канал WIFI")] ChWifi = 49,
        [EnumText("Сокет")] Sock = 50,
        [EnumText("Модем")] Modem = 51,
        [EnumText("Протокол MSRV")] ProtoMsrv = 52,
        [EnumText("Телефонный модем")] Telecom = 53,
        [EnumText("Протокол FB")] ProtoFB = 54,
        [EnumText("Протокол CID")] ProtoCid = 55,
        [EnumText("Протокол SIA")] ProtoSia = 56,
        [EnumText("Dallas")] Dallas = 57,
        [EnumText("Модуль внешней клавиатуры")] ExKd = 58,
        [EnumText("Меню")] Menu = 59,
        [EnumText("Сеть датчиков температуры DSx18")] ExDs18 = 60,
        [EnumText("Протокол системы 'Альтоника'")] ProtoAloton = 61,
        [EnumText("Адаптер Ethernet")] Eth = 62,
        [EnumText("Последовательный порт")] Serial = 63,
        [EnumText("Последовательный порт через SPI")] SerialSpi = 64,
        [EnumText("Модуль позиционирования")] Navigate = 65,
        [EnumText("Адаптер радио-канала")] Radio = 66,
        [EnumText("Встроенная сенсорная клавиатура")] TouchPad = 67,
        [EnumText("Адаптер радио-канала")] Sleep = 68,
        [EnumText("Протокол EGTS")] ProtEgts = 69,
        [EnumText("Драйвер RS-485")] DrvRs485 = 70,
        [EnumText("Драйвер Астра")] DrvAstra = 71,
        [EnumText("Драйвер Стрелец")] DrvStrelec = 72,
        [EnumText("Драйвер 'Транзит данных'")] DrvTransit = 73,
        [EnumText("Драйвер радио")] DrvRadio = 74,
        [EnumText("Драйвер PSTN")] DrvPstn = 75,
        [EnumText("Драйвер Bolid")] DrvBolid = 76,
        [EnumText("Драйвер Talralia")] DRV_TALRALIA = 77,
        [EnumText("Драйвер GSM")] DRV_GSM = 78,
        [EnumText("Драйвер СТМ")] DRV_CTM = 79,
        [EnumText("Драйвер Pyronix")] DRV_PYRONIX = 80,
        [EnumText("Драйвер Астра М")] DRV_ASTRAM = 81,
        [EnumText("Драйвер Livi")] DRV_LIVI = 82,
        [EnumText("Драйвер Leonardo")] DRV_LEO = 83,
        [EnumText("Драйвер Рубеж")] DRV_RUBEZH = 84,
        /// <summary>
        /// Numbering jumps from 84 to 90 here. Codes 85–89 belong to no member.
        /// </summary>
        [EnumText("Протокол IPS")] PROTO_IPS = 90,
        [EnumText("Протокол DNS")] PROTO_DNS = 91,
        /// <summary>
        /// A second jump, from 91 to 100.
        /// </summary>
        [EnumText("Менеджер WiFi")] MAN_WIFI = 100,
        [EnumText("Сценарии")] SCE = 101,
        [EnumText("Сброс к заводским настройкам")] FACTORY = 102,
        /// <summary>
        /// A third jump, from 102 to 120.
        /// </summary>
        [EnumText("Plugin - Передачи команд")] CMD = 120,
        [EnumText("Реализация тестов 2")] Test2 = 121,
        [EnumText("Plugin - Доставка данных 2")] Record2 = 122,
        [EnumText("Plugin - Доставка данных обновления")] REFRESH = 123,
        [EnumText("Plugin - Доставка данных обновления 2")] REFRESH_2 = 124,
        /// <summary>
        /// The second MI and ETH channels sit at 135 and 136, away from the first ones at 40 and
        /// 44. The distance between them is not a fixed offset.
        /// </summary>
        [EnumText("Канал MI2")] ChMi2 = 135,
        [EnumText("Канал ETH2")] ChEth2 = 136,
        /// <summary>
        /// 255 is the largest value a single byte can hold, which keeps the abstract block apart
        /// from every concrete block code.
        /// </summary>
        [EnumText("Абстрактный блок")] SUPERVISOR = 255,
        LocalBlock = 137,
        GsmBlock = 138,
        Disp = 139,
        Schd = 140,
        Act = 141,
        ActSr = 142,
        OutDat = 143,
        Relay = 144,
        Refp = 145,
        Coef = 146,
        Dig = 147,
        EepCf = 148,
        EepCor = 149,
        ChCalc = 150,
        PhSr = 151,
        Pga = 152,
        Line = 153,
        Txt = 154,
        Ph = 155,
        PhSet = 156,
        PhCfg = 157,
        PhCell = 158,
        EepDyn = 159,
        EepDynCalc = 160,
        EepDynIp = 161,
        EepMac = 162,
        Comm = 163,
        DynChCalc = 164,
        EepPhSet = 165,
        EepIp = 166,
        Mac = 167,
        Dynamic = 168,
        EepPath = 169,
        DynamicTime = 170,
        DynamicDate = 171,
        ChStatus = 172,
        ChPortSet = 173,
        SelSr = 174,
        Graph = 175,
        TgPnt = 176,
        CounterName = 177,
        Modbus = 178,
        ModbusClient = 179,
        Firmware = 180,
        Archiver = 181,
        Archive = 182,
        ArchiveVoltage = 183,
        ArchivePowerOn = 184,
        Alarm = 185,
        History = 186,
        HistoryTable1 = 187,
        HistoryTable2 = 188,
        HistoryTableD = 189,
        HistoryTableW = 190,
        HistoryTableM = 191,
        HistoryTableY = 192,
        Quick = 193,
        Sms = 194,
        Notify = 195,
        St1 = 196,
        St2 = 197,
        St3 = 198,
        St4 = 199,
        St5 = 200,
        Stc = 201,
        Arc = 202,
        Arc2 = 203,
        MiniModem = 204,
        GsmConnect = 205,
        Interval = 206,
        WintTime = 207,
        Prg = 208,
        Device = 209,
        Diag = 210,
        Eep = 211,
        EepSr = 212,
        EepPhSr = 213,
        Time = 214,

    }

    #endregion

    #region MirevelCanData

    /// <summary>
    /// Values are implicit, from CanSpeed = 0 to CanEngineIgnition = 16. Inserting or reordering
    /// members above CAN_END_OF_LIST renumbers every member after the change.
    /// </summary>
    public enum MirevelCanData
    {
        [EnumText("Скорость (км/ч)")] CanSpeed,
        [EnumText("Уровень топлива (%)")] CanFuelLevel,
        [EnumText("Общий пробег (км)")] CanDistanceTotal,
        [EnumText("Общий вес (кг)")] CanWeightTotal,
        [EnumText("Вес груза (кг)")] CanWeightCargo,
        [EnumText("Температура охл. жидкости (°C)")] CanTempCooliant,
        [EnumText("Состояние двери 1")] CanDoorOpen1,
        [EnumText("Состояние двери 2")] CanDoorOpen2,
        [EnumText("Состояние двери 3")] CanDoorOpen3,
        [EnumText("Состояние двери 4")] CanDoorOpen4,
        [EnumText("Состояние двери 5")] CanDoorOpen5,
        [EnumText("Мгновенный расход (л/100км)")] CanFuelEconomy,
        [EnumText("Средний расход (л/100км)")] CanFuelEconomyAvg,
        [EnumText("Обороты двигателя (об./мин)")] CanEngineRotationSpeed,
        [EnumText("Моточасы (мин)")] CanEngineHoursTotal,
        [EnumText("Общий расход топлива (л)")] CanFuelEconomyTotal,
        [EnumText("Состояние зажигания")] CanEngineIgnition,
        /// <summary>
        /// The end marker equals the number of real items (17), so it can serve as a count or as an
        /// upper bound. New items must go before it.
        /// </summary>
        [EnumText("Не определен")] CAN_END_OF_LIST
    }

    #endregion

    #region MirevelCanSpeed

    /// <summary>
    /// Each value is the bit rate in bits per second, for example Kbit125 = 125000 and Kbit1000 =
    /// 1000000. Both fit easily in an int.
    /// </summary>
    public enum MirevelCanSpeed
    {
        /// <summary>
        /// Zero means no fixed rate is chosen, and its label is "Авто".
        /// </summary>
        [EnumText("Авто")] KbitAuto = 0,

        ///<summary>
        ///10 Кбит/с
        ///</summary>
        [EnumText("10 Кбит/с")] Kbit10 = 10000,

        ///<summary>
        ///20 Кбит/с
        ///</summary>
        [EnumText("20 Кбит/с")] Kbit20 = 20000,

        ///<summary>
        ///50 Кбит/с
        ///</summary>
        [EnumText("50 Кбит/с")] Kbit50 = 50000,

        ///<summary>
        ///125 Кбит/с
        ///</summary>
        [EnumText("125 Кбит/с")] Kbit125 = 125000,

        ///<summary>
        ///250 Кбит/с
        ///</summary>
        [EnumText("250 Кбит/с")] Kbit250 = 250000,

        ///<summary>
        ///500 Кбит/с
        ///</summary>
        [EnumText("500 Кбит/с")] Kbit500 = 500000,

        ///<summary>
        ///800 Кбит/с
        ///</summary>
        [EnumText("800 Кбит/с")] Kbit800 = 800000,

        ///<summary>
        ///1000 Кбит/с
        ///</summary>
        [EnumText("1000 Кбит/с")] Kbit1000 = 1000000,
    }

    #endregion

    #region MirevelCanlogData

    /// <summary>
    /// Values are implicit, from CanlogFuelLevel = 0 to CanlogIgnition = 12. The end marker is
    /// therefore 13, the count of real items, and new items must go before it.
    /// </summary>
    public enum MirevelCanlogData
    {
        [EnumText("Уровень топлива (%)")] CanlogFuelLevel,
        [EnumText("Уровень топлива (л)")] CanlogFuelLevelL,
        [EnumText("Общий расход топлива (л)")] CanlogFuelTotal,
        [EnumText("Температура охл. жидкости (°C)")] CanlogTempCooliant,
        [EnumText("Общий пробег (км)")] CanlogDistanceTotal,
        [EnumText("Моточасы (мин)")] CanlogEngineHoursTotal,
        [EnumText("Обороты двигателя (об./мин)")] CanlogEngineRotationSpeed,
        /// <summary>
        /// The five axle loads have consecutive codes 7–11. Axle n is CanlogWeightTotal1 + (n − 1),
        /// for example axle 3 gives 7 + 2 = 9. Keep them together and in order.
        /// </summary>
        [EnumText("Нагрузка на ось 1 (кг)")] CanlogWeightTotal1,
        [EnumText("Нагрузка на ось 2 (кг)")] CanlogWeightTotal2,
        [EnumText("Нагрузка на ось 3 (кг)")] CanlogWeightTotal3,
        [EnumText("Нагрузка на ось 4 (кг)")] CanlogWeightTotal4,
        [EnumText("Нагрузка на ось 5 (кг)")] CanlogWeightTotal5,
        [EnumText("Зажигание")] CanlogIgnition,
        [EnumText("Не определен")] CANLOG_END_OF_LIST
    }

    #endregion

    #region MirevelChannelModeSmku

    /// <summary>
    /// Implicit values: Manual = 0 and Auto = 1. The default value of this type is Manual.
    /// </summary>
    public enum MirevelChannelModeSmku
    {
        [EnumText("Ручной")] Manual,
        [EnumText("Автоматический")] Auto
    }

    #endregion

    #region MirevelDeviceLogLevel

    /// <summary>
    /// Levels 0–4 rise with verbosity, so a "level &gt;= threshold" test picks the messages to
    /// keep.
    /// </summary>
    public enum MirevelDeviceLogLevel
    {
        [EnumText("Выкл.")] Off = 0,
        [EnumText("Ошибки")] Error = 1,
        [EnumText("Предупреждения")] Warning = 2,
        [EnumText("Информация")] Info = 3,
        [EnumText("Отладка")] Debug = 4,
        /// <summary>
        /// 255 rather than 5, so this level is above every other level and passes any threshold.
        /// </summary>
        [EnumText("Всё включено")] Max = 255,
        [EnumText("Критические")] Critical = 5,
    }


    #endregion


    #region MirevelDeviceManager Delegates

    /// <summary>
    /// The payload arrives as object, so handlers cast it themselves. Unlike the USB variant, this
    /// one carries no authentication type.
    /// </summary>
    public delegate void MirevelDeviceManagerTcpHandler(object sender, bool isCreate, object data);
    /// <summary>
    /// Same shape as the TCP handler, plus the UsbAuthType in effect for the USB connection.
    /// </summary>
    public delegate void MirevelDeviceManagerUsbHandler(object sender, bool isCreate, object data, UsbAuthType authMethod);

    #endregion

    #region MirevelDeviceTyp

    /// <summary>
    /// Device model codes, all set explicitly. Most fit in one byte, but the numbering has holes:
    /// 0x50, 0x52, 0x53, 0x5E, 0x61, 0x64, 0x65, 0x6A, 0x6D, 0x72–0x75, 0x7E, 0x80, 0x83–0xF4 and
    /// 0xFF have no member. Reserved_6, Reserved_8 and Reserved_59 hold slots 6, 8 and 59. Three
    /// members go beyond a byte, and their low byte repeats another model's code. STEMAX_FX410 =
    /// 0x00010066 and STEMAX_FX210 = 0x00020066 both end in 0x66, which is STEMAX_FX810. SKP_ZE =
    /// 0x0100007A ends in 0x7A, which is STEMAX_ZE10. Truncating any of these to a byte turns it
    /// into that other model, so the full int value must be kept wherever a device type is stored
    /// or compared.
    /// </summary>
    public enum MirevelDeviceTyp
    {
        ///<summary>
        ///Не определен.
        ///</summary>
        Unknow = 0,

        ///<summary>
        ///Мираж-T4-01.
        ///</summary>
        Mirag_T4_01 = 0x01,

        ///<summary>
        ///Мираж-C4-01.
        ///</summary>
        Mirag_C4_01 = 0x02,

        ///<summary>
        ///Мираж-M8-01.
        ///</summary>
        Mirag_M8_01 = 0x03,

        ///<summary>
        ///Мираж-S.
        ///</summary>
        Mirag_S = 0x04,

        ///<summary>
        ///Мираж-Т.
        ///</summary>
        Mirag_T = 0x05,

        ///<summary>
        ///Не определен.
        ///</summary>
        Reserved_6 = 0x06,

        ///<summary>
        ///SKP-08.
        ///</summary>
        SKP_08 = 0x07,

        ///<summary>
        ///Не определен.
        ///</summary>
        Reserved_8 = 0x08,

        ///<summary>
        ///STM-01.
        ///</summary>
        STM_01 = 0x09,

        ///<summary>
        ///SMKU-01.
        ///</summary>
        SMKU_01 = 0x0A,

        ///<summary>
        ///USPD-01.
        ///</summary>
        USPD_01 = 0x0B,

        ///<summary>
        ///OTK-01.
        ///</summary>
        OTK_01 = 0x0C,

        ///<summary>
        ///DTMF-Receiver.
        ///</summary>
        DTMF_Receiver = 0x0D,

        ///<summary>
        ///SKP-08-01.
        ///</summary>
        SKP_08_01 = 0x0E,

        ///<summary>
        ///SKP-08-02.
        ///</summary>
        SKP_08_02 = 0x0F,

        ///<summary>
        ///Линейный концентратор.
        ///</summary>
        LineConc = 0x10,

        ///<summary>
        ///Мираж-Сибирь-100
        ///</summary>
        Sibir_100 = 0x11,

        ///<summary>
        ///Мираж-Сибирь-Термить-Flying
        ///</summary>
        Sibir_Term_Flying = 0x12,

        ///<summary>
        ///Мираж-Сибирь-Термить-TR800
        ///</summary>
        Sibir_Term_TR800 = 0x13,

        ///<summary>
        ///Мираж-Сибирь-Термить-SIM300
        ///</summary>
        Sibir_Term_SIM300 = 0x14,

        ///<summary>
        ///Radio-Module
        ///</summary>
        Radio_Module = 0x15,

        ///<summary>
        ///Преобразователь STRELEC_V2
        ///</summary>
        StrelecConv = 0x16,

        ///<summary>
        ///Преобразователь Мираж-SMKU-Water
        ///</summary>
        SMKU_Water = 0x17,

        ///<summary>
        ///Мираж-CDMA-00
        ///</summary>
        Mirag_CDMA = 0x18,

        ///<summary>
        ///Мираж-HDD-01
        ///</summary>
        Mirag_HDD_01 = 0x19,

        ///<summary>
        ///Мираж-Сибирь-Термить-TM2
        ///</summary>
        Sibir_Term_TM2 = 0x1A,

        ///<summary>
        ///Мираж-SD-01
        ///</summary>
        Mirag_SD_01 = 0x1B,

        ///<summary>
        ///EvalBoard-SAM7
        ///</summary>
        EvalBoard_Sam7 = 0x1C,

        ///<summary>
        ///STM-01-OEM
        ///</summary>
        STM_01_OEM = 0x1D,

        ///<summary>
        ///ET-01-OEM
        ///</summary>
        ET_01_OEM = 0x1E,

        ///<summary>
        ///Мираж-Сибирь-Термить-WM-6615
        ///</summary>
        Sibir_Term_WM6615 = 0x1F,

        ///<summary>
        ///Мираж-Приват-A4-01
        ///</summary>
        Garnovel_A4_01 = 0x20,

        ///<summary>
        ///SMKU-02-Univ
        ///</summary>
        SMKU_02_Univ = 0x21,

        ///<summary>
        ///STS-01
        ///</summary>
        LigthDevice = 0x22,

        ///<summary>
        ///SMKU-02-Prof
        ///</summary>
        SMKU_02_Prof = 0x23,

        ///<summary>
        ///STM-02
        ///</summary>
        STM_02 = 0x24,

        ///<summary>
        ///Мираж-M8-02
        ///</summary>
        Mirag_M8_02 = 0x25,

        ///<summary>
        ///Мираж-M4-02
        ///</summary>
        Mirag_M4_02 = 0x26,

        ///<summary>
        ///Мираж-KD-01
        ///</summary>
        Mirag_KD_01 = 0x27,

        ///<summary>
        ///Мираж-M8-02-CDMA
        ///</summary>
        Mirag_M8_02_CDMA = 0x28,

        ///<summary>
        ///Мираж-M4-02-CDMA
        ///</summary>
        Mirag_M4_02_CDMA = 0x29,

        ///<summary>
        ///Sibir-Term-Wismo218
        ///</summary>
        Sibir_Term_Wismo218 = 0x2A,

        ///<summary>
        ///Мираж-T4-02
        ///</summary>
        Mirag_T4_02 = 0x2B,

        ///<summary>
        ///Мираж-T4-02-CDMA
        ///</summary>
        Mirag_T4_02_CDMA = 0x2C,

        ///<summary>
        ///Transcoder
        ///</summary>
        Transcoder = 0x2D,

        ///<summary>
        ///Мираж-M4-03
        ///</summary>
        Mirag_M4_03 = 0x2E,

        ///<summary>
        ///Мираж-KTS-01
        ///</summary>
        Mirag_KTS_01 = 0x2F,

        ///<summary>
        ///Мираж-A4-03
        ///</summary>
        Mirag_A4_03 = 0x30,

        ///<summary>
        ///Мираж-KD-02
        ///</summary>
        Mirag_KD_02 = 0x31,

        ///<summary>
        ///Мираж-SD-02
        ///</summary>
        Mirag_SD_02 = 0x32,

        ///<summary>
        ///Мираж-M8-03
        ///</summary>
        Mirag_M8_03 = 0x33,

        ///<summary>
        ///Мираж-A8-01
        ///</summary>
        Mirag_A8_01 = 0x34,

        ///<summary>
        ///KKP-04
        ///</summary>
        KKP_04 = 0x35,

        ///<summary>
        ///Мираж-A4-02
        ///</summary>
        Mirag_A4_02 = 0x36,

        ///<summary>
        ///Мираж-Сибирь-Термить-Glonas
        ///</summary>
        Sibir_Term_Glonas = 0x37,

        ///<summary>
        ///Мираж-GE-X8-01
        ///</summary>
        Mirag_GE_X8_01 = 0x38,

        ///<summary>
        ///Мираж-GE-X4-01
        ///</summary>
        Mirag_GE_X4_01 = 0x39,

        ///<summary>
        ///Мираж-M0-01
        ///</summary>
        Mirag_M0_01 = 0x3A,

        ///<summary>
        ///Мираж-M0-01-x
        ///</summary>
        Reserved_59 = 0x3B,

        ///<summary>
        ///Мираж-SD-03
        ///</summary>
        Mirag_SD_03 = 0x3C,

        ///<summary>
        ///Мираж-Сибирь-120
        ///</summary>
        Sibir_120 = 0x3D,   // Мираж-Сибирь-120

        ///<summary>
        ///Мираж-M8-10
        ///</summary>
        Mirag_M8_10 = 0x3E,

        ///<summary>
        ///Мираж-GE-RX4-01
        ///</summary>
        Mirag_GE_RX4_01 = 0x3F, // Мираж-GE-RX4-01

        ///<summary>
        ///Мираж-SKP-12-01
        ///</summary>
        SKP_12_01 = 0x40,

        ///<summary>
        ///EvalBoard-SAM3
        ///</summary>
        EvalBoard_Sam3 = 0x41,

        ///<summary>
        ///EvalBoard-SAM9
        ///</summary>
        EvalBoard_Sam9 = 0x42,

        ///<summary>
        ///EvalBoard-Devkit8000
        ///</summary>
        EvalBoard_Devkit8000 = 0x43,
        ///<summary>
        ///Мираж-SP-01
        ///</summary>
        SP_01 = 0x44,

        ///<summary>
        ///Мираж-S-ETH
        ///</summary>
        S_ETH = 0x45,

        ///<summary>
        ///Мираж-DT-01
        ///</summary>
        Mirag_DT_01 = 0x46,

        ///<summary>
        ///Мираж-GE-X0-01
        ///</summary>
        Mirag_GE_X0_01 = 0x47,

        ///<summary>
        ///Мираж-TR-433L
        ///</summary>
        Mirag_TR_433L = 0x48,

        ///<summary>
        ///Мираж-T4-03
        ///</summary>
        Mirag_T4_03 = 0x49,

        ///<summary>
        ///Мираж-AXR-01
        ///</summary>
        Mirag_AXR_01 = 0x4A,

        ///<summary>
        ///Мираж-SKP-08-03
        ///</summary>
        SKP_08_03 = 0x4B,

        ///<summary>
        ///Мираж-DT-02
        ///</summary>
        Mirag_DT_02 = 0x4C,

        ///<summary>
        ///Мираж-GE-RX4-02
        ///</summary>
        Mirag_GE_RX4_02 = 0x4D,

        ///<summary>
        ///Мираж-AX4-01
        ///</summary>
        Mirag_AX4_01 = 0x4E,

        ///<summary>
        ///Мираж-GE-iX-01
        ///</summary>
        Mirag_GE_iX_01 = 0x4F,

        ///<summary>
        ///Мираж-KTS-02
        ///</summary>
        Mirag_KTS_02 = 0x51,

        ///<summary>
        ///Мираж-GET-01
        ///</summary>
        Mirag_GET_01 = 0x54,

        ///<summary>
        ///Мираж-A8-03
        ///</summary>
        Mirag_A8_03 = 0x55,

        ///<summary>
        ///Мираж-iT-01
        ///</summary>
        Mirag_iT_01 = 0x56,

        ///<summary>
        ///Stemax-SX820
        ///</summary>
        STEMAX_SX820 = 0x57,

        ///<summary>
        ///Мираж-KD-04
        ///</summary>
        Mirag_KD_04 = 0x58,

        ///<summary>
        ///Stemax-TR-Pyronix
        ///</summary>
        Stemax_TR_Pyronix = 0x59,

        ///<summary>
        ///STS-USB-01
        ///</summary>
        F_USB_01 = 0x5A,

        ///<summary>
        ///Stemax-TR-Astra
        ///</summary>
        Stemax_TR_Astra = 0x5B,

        ///<summary>
        ///Stemax-SX810
        ///</summary>
        STEMAX_SX810 = 0x5C,

        ///<summary>
        ///Мираж-M8-11
        ///</summary>
        Mirag_M8_11 = 0x5D,

        ///<summary>
        ///Stemax-MX810
        ///</summary>
        STEMAX_MX810 = 0x5F,

        ///<summary>
        ///Stemax-SX410
        ///</summary>
        STEMAX_SX410 = 0x60,

        ///<summary>
        ///Stemax-SX400
        ///</summary>
        STEMAX_SX400 = 0x62,

        ///<summary>
        ///Мираж-A4-04
        ///</summary>
        Mirag_A4_04 = 0x63,

        ///<summary>
        ///Stemax-FX810
        ///</summary>
        STEMAX_FX810 = 0x66,

        ///<summary>
        ///Stemax-UPS122
        ///</summary>
        Stemax_UPS122 = 0x67,

        ///<summary>
        ///Stemax-RZE-Livi
        ///</summary>
        Stemax_RZE_Livi = 0x68,

        ///<summary>
        ///Stemax-Livi-SmartHub
        ///</summary>
        LiviSmartHub = 0x69,

        ///<summary>
        ///Мираж-S4
        ///</summary>
        Mirag_S4 = 0x6B,

        ///<summary>
        ///Stemax-MX820
        ///</summary>
        STEMAX_MX820 = 0x6C,

        ///<summary>
        ///Мираж-A8-04
        ///</summary>
        Mirag_A8_04 = 0x6E,

        ///<summary>
        ///Stemax-MX830
        ///</summary>
        STEMAX_MX830 = 0x6F,

        ///<summary>
        ///Stemax-RX410
        ///</summary>
        STEMAX_RX410 = 0x70,

        ///<summary>
        ///Мираж-M8-04
        ///</summary>
        Mirag_M8_04 = 0x71,

        ///<summary>
        ///Мираж-DT-03
        ///</summary>
        Mirag_DT_03 = 0x76,

        ///<summary>
        ///Мираж-T4-04
        ///</summary>
        Mirag_T4_04 = 0x77,

        ///<summary>
        ///Stemax-MX840
        ///</summary>
        STEMAX_MX840 = 0x78,

        ///<summary>
        ///Stemax-ESP
        ///</summary>
        STEMAX_ESP = 0x79,

        ///<summary>
        ///Stemax-ZE10
        ///</summary>
        STEMAX_ZE10 = 0x7A,

        ///<summary>
        ///Stemax-Livi-SmartHub4G
        ///</summary>
        LiviSmartHub4G = 0x7B,

        ///<summary>
        ///Stemax-TX440
        ///</summary>
        STEMAX_TX440 = 0x7C,

        ///<summary>
        ///Stemax-SX812
        ///</summary>
        STEMAX_SX812 = 0x7D,

        ///<summary>
        ///Мираж-А8-05
        ///</summary>
        Mirag_A8_05 = 0x7F,

        ///<summary>
        ///Стемакс-SX510   
        ///</summary>
        STEMAX_SX510 = 0x81,

        ///<summary>
        ///Стемакс-BX110
        ///</summary>
        STEMAX_BX110 = 0x82,

        ///<summary>
        ///Мираж-AZE-Leonardo.
        ///</summary>
        M_AZE_LEO = 0xF5,

        ///<summary>
        ///Livi Fs GSM COM
        ///</summary>
        LiviFsGsmCom = 0xF6,

        ///<summary>
        ///Livi Fs GSM
        ///</summary>
        LiviFsGsm = 0xF7,

        ///<summary>
        ///UN-Ladoga
        ///</summary>
        UN_Ladoga = 0xF8,

        ///<summary>
        ///UN-Ethernet
        ///</summary>
        UN_Ethernet = 0xF9,

        ///<summary>
        ///USB-01-WiFi
        ///</summary>
        UN_WiFi = 0xFA,

        ///<summary>
        ///Мираж-Сибирь-Термить-03-Unknown
        ///</summary>
        Sibir_Term_Unknown = 0xFB,

        ///<summary>
        ///Универсальный рекордер Мираж-Альтоника-01
        ///</summary>
        M_ALT_01 = 0xFC,

        ///<summary>
        ///Универсальный рекордер Мираж-Стрелец-01
        ///</summary>
        M_STR_01 = 0xFD,

        ///<summary>
        ///Мираж-ET-01
        ///</summary>
        M_ET_01 = 0xFE,

        ///<summary>
        ///Stemax-FX410
        ///</summary>
        STEMAX_FX410 = 0x00010066,

        ///<summary>
        ///Stemax-FX210
        ///</summary>
        STEMAX_FX210 = 0x00020066,

        ///<summary>
        ///Mirevel-Kid-ZE
        ///</summary>
        SKP_ZE = 0x0100007A,
        eIpo4_2 = 255,
        eIpo4 = 256,
        eIpo8_2 = 257,
        eGuard3PlusObjectsMaxi = 258,
        eGuard3_2 = 259,
        eGuard3PlusUniversal = 260,
        ePultRelay = 261,
        eRadioRouter = 262,
        eGuard3Plus_ShlBr = 263,
        eBirp = 264,
        eGuard3Plus = 265,
        eStel8b = 266,
        eStel8d = 267,
        eAsp = 268,
        MIREVEL8 = 269,
        MIREVEL10_CD = 270,
        MIREVEL10_CT = 271,
        TypAtsv4 = 272,
        TypAvers = 273,
        TypAtsv5 = 274,
        TypVetraS = 275,
        TypAA = 276,
        TypAtsv5rs = 277,
        TypTornadoV10 = 278,
        TypTornadoV3 = 279,
        TypTornado3 = 280,
        TypTornado = 281,
        TypTornadoV2 = 282,
        TypTornadoMini1 = 283,
        TypTornadoMini1G = 284,
        TypTornadoMini2 = 285,
        TypVanadR = 286,
        TypTornadoMiniL = 287,
        TypVezuviy = 288,
        TypTornadoV = 289,
        TypSirius = 290,
        TypBolidTornado45 = 291,
        TypMirazhGsmM8 = 292,
        TypMirazhGsmA4 = 293,
        TypMirazhGsmA8 = 294,
        TypMirazhGsmL = 295,
        TypMirazhGsmT = 296,
        TypMirazhGsmM4v = 297,
        TypMirazhGsmM8v = 298,
        TypMirazhGsmM4 = 299,
        TypVetraL = 300,
        TypVetraM = 301,
        TypModemGsm = 302,
        TypAtsv5Lite = 303,
        TypAntaresH = 304,
        TypAntaresG = 305,
        TypAntaresE = 306,
        TypAntaresS = 307,
        TypAntaresM = 308,
        TypVts2 = 309,
        TypVts4 = 310,
        TypVts4v = 311,
        TypVts8 = 312,
        TypProtectorA = 313,
        TypMps = 314,
        TypMsz = 315,
        TypVggs = 316,
        TypA5 = 317,
        Sti1_1000 = 318,
        Hai425_5N = 319,
        UNDEFINED = 320,
        MIREVEL12 = 321,
        MIREVEL5_RS = 322,
        MIREVEL10T = 323,
        MIREVEL13 = 324,
        MIREVEL17 = 325,
        MIREVEL10_IP = 326,
        Mirevel200 = 327,
        Mirevel105 = 328,
        Mirevel123 = 329,
        Mirevel305 = 330,
        Mirevel2102 = 331,
        Mirevel300 = 332,
        MIREVEL_ZE_EMB = 333,
        STEL_M001 = 334,
        H_DIM_IP = 335,
        MIREVEL_GV_1ZONE_NAGREV = 336,
        MIREVEL_GV_1ZONE = 337,
        MIREVEL_GV_KLAPAN = 338,
        MIREVEL_GV_3ZONE = 339,
        MIREVEL_RRU_1ZONE = 340,
        MIREVEL_GV_RPT = 341,
        MIREVEL_TH_5_WEB = 342,
        MIREVEL_GV_RPT_ETH = 343,
        BK_RMV_06_Rdu01 = 344,
        RPT_WATER_TIGHT = 345,
        MIREVEL_LPT_2 = 346,
        TELES_B = 347,
        Т_ТЛМ = 348,
        TelesPHM = 349,
        MirevelIT_212 = 350,
        U_THERMO_M = 351,
        U_THERMO_M_V2 = 352,
        UE_CONSOLE = 353,
        U_CONSOLE = 354,
        UC_TEMP = 355,
        UCL = 356,
        СКАТ2 = 357,
        СКАТ_2GSM = 358,
        TELES = 359,
        Астра_РИП_16 = 360,
        Астра_841 = 361,
        KSD1 = 362,
        SI30M = 363,
        KMB = 364,
        SKP1 = 365,
        KII = 366,
        UR1 = 367,
        ZeuStk4 = 368,
        KRL = 369,
        KRL2 = 370,
        WUS = 371,
        TK4 = 372,
        KBB = 373,
        A5Plus = 374,
        A5PLUS_PR = 375,
        KRK_Rf = 376,
        Indicator = 377,
        PENTA = 378,
        WUZ = 379,
        RVE = 380,
        KII2 = 381,
        KII_M = 382,
        KAD02 = 383,
        KAC = 384,
        KPN11 = 385,
        EnergyRf = 386,
        KRK_RS = 387,
        MirevelStk = 388,
        KAD01 = 389,
        KAD = 390,
        BD = 391,
        Si1 = 392,
        KVC = 393,
        ZAP = 394,
        KSD = 395,
        dtR3Ext = 396,
        UO_LIVI_A = 397,
        Md = 398,
        Vdu = 399,
        LanIa08Fw = 400,
        MtInd1Di = 401,
        Rbz610LAir = 402,
        Tz = 403,
        Tel14Rel = 404,
        Mdar01 = 405,
        None = 406,
        Reo500 = 407,
        Vr32 = 408,
        MtInd1Do = 409,
        Rbz610L = 410,
        Bp01 = 411,
        Rsr01 = 412,
        Ar08 = 413,
        LanIa08 = 414,
        Ia08 = 415,
        Iar08 = 416,
        Ar06 = 417,
        ArHal08 = 418,
        LanSig04 = 419,
        Sti1Pa = 420,
        Sti1PaAir = 421,
        SRCU3_869 = 422,
        SR2_SMOKE_2_868_Astra = 423,
        MSU4_E_CROW = 424,
        MSU4_E_CROW_short = 425,
        MSU4_E_AQUILA = 426,
        MSU4_E_TAUR_4 = 427,
        MSU4_E_GORIZONT = 428,
        MSU4_E_VIRGO = 429,
        MSU4_E_LYNX = 430,
        MSU_E_ARION = 431,
        MSU4_E_OMEGA = 432,
        MSU4_E_CROW_4_868 = 433,
        MSU4_E_DEER = 434,
        MSU_E_POLYUS = 435,
        MSU_E_OPERA = 436,
        MSU4_E_BRAVA = 437,
        MSU4_E_BRAVA_SHORT = 438,
        MSU_E_ARGUS = 439,
        STEL_M2N = 440,
        STEL_M2WN = 441,
        STELM_M2N = 442,
        PRIZ_M = 443,
        MIREVEL_ADAM_DIN = 444,
        STI = 445,
        MIREVEL_ADAM = 446,
        MIREVEL_SI = 447,
        STELM = 448,
        stTalralia = 449,
        stSlan = 450,
        stExtensionDevice = 451,
        stStsDoor = 452,
        stMirevelR08 = 453,
        stMirevelR04SpartanRemote = 454,
        stMirevelDt360 = 455,
        stKbrotus = 456,
        stSmk8 = 457,
        stStrim = 458,
        stStrKrab = 459,
        stStpe = 460,
        stStplUpt = 461,
        stStrIm = 462,
        stStrDim = 463,
        stStimM = 464,
        stSmk8pro = 465,
        stDaskh = 466,
        stMirevelRt361 = 467,
        stStalker = 468,
        stDy = 469,
        stMetapult = 470,
        stStalker2 = 471,
        stCascade = 472,
        stUniversal = 473,
        stUniversal2 = 474,
        stUniversal3 = 475,
        stBrand = 476,
        stDanko = 477,
        stPeranForte = 478,
        stIrit = 479,
        stGrunt = 480,
        stKatran = 481,
        stMirevelSmr07 = 482,
        SR2_TELEMETRY_LIGHT = 483,
        SR2_TELEMETRY_STRELETS_UNI = 484,
        SR2_AMT02M = 485,
        SR2_MAP01_01 = 486,
        SR2_MICROSIREN_01 = 487,
        SR2_AMT05_01 = 488,
        SR2_PCN01_01 = 489,
        SR2_MP15 = 490,
        SR2_PLB02_04 = 491,
        SR2_AMT03_02 = 492,
        WATERBEAM = 493,
        PAR55 = 494,
        EXTENSION_DEVICE = 495,
        GarnovelNetGsm = 496,
        Garnovel4G = 497,
        GarnovelGsm = 498,
        GarnovelCombo = 499,
        GarnovelYandex = 500,
        GarnovelRs500 = 501,
        GarnovelGsm_V1 = 502,
        Garnovel7 = 503,
        IbacUniverBigBoard = 504,
        IbacUniverSmallBoard = 505,
        STI1 = 506,
        FireControlPanelModuleSti = 507,
        SrvRealUwc = 508,
        AlarmBtRs = 509,
        Xm4 = 510,
        Sirena4XSmartIo = 511,
        Xm4SmartIo = 512,
        Mirevel7M = 513,
        Mirevel4M = 514,
        MirevelEnergy = 515,
        New = 516,
        MirevelSmallHw2RcweDigital = 517,
        SrvReal6Radio = 518,
        SrvRealRadio = 519,
        SrvRealRadio2 = 520,
        Siren2 = 521,
        SrvReal = 522,
        Siberia = 523,
        Slan4 = 524,
        TalraliaSPRT_512 = 525,
        Ze5 = 526,
        Vega = 527,
        SigurR2M = 528,
        SigurSPM_R4_5A = 529,
        SigurSPM_4_400 = 530,
        SigurSPM_216P = 531,
        SigurSPT_216 = 532,
        SigurSPM_SA = 533,
        ExBusPs = 534,
        SigurR2 = 535,
        БРЛE = 536,
        С2000КДЛ = 537,
        БРЛЕvac = 538,
        БРЛE_16 = 539,
        БРЛE_bolid = 540,
        СвязнойBolid = 541,
        БРЛE_zv = 542,
        БРЛE_24up = 543,
        StiStatusIndicationModule = 544,
        Сигнал20П = 545,
        С2000СпСчитывательПротокол2 = 546,
        ASTRA_M = 547,
        OKO_77 = 548,
        OKO_60 = 549,
        OKO_71 = 550,
        ASTRA_MMC = 551,
        ASTRA_RM = 552,
        OKO_76 = 553,
        OKO_56 = 554,
        OKO_89 = 555,
        OKO_51 = 556,
        OKO_59 = 557,
        OKO_85 = 558,
        OKO_O02 = 559,
        OKO_86 = 560,
        OKO_84 = 561,
        OKO_63 = 562,
        OKO_74 = 563,
        E1 = 564,
        OKO_68 = 565,
        OKO_72 = 566,
        OKO_54 = 567,
        E2 = 568,
        OKO_93 = 569,
        OKO_101 = 570,
        DGS_M4000 = 571,
        OKO_104 = 572,
        RecPin = 573,
        RecDat = 574,
        qg510 = 575,
        tg5 = 576,
        qg5 = 577,
        tn3 = 578,
        trk22 = 579,
        trk23 = 580,
        trk21 = 581,
        trk20 = 582,
        trk11 = 583,
        trk12 = 584,
        Geliy = 585,
        Pilot = 586,
        Atol = 587,
        ST5412GSM_STAR = 588,
        ST5412GSM_STAR_2 = 589,
        ST5412 = 590,
        ST12DK = 591,
        ST12 = 592,
        ST10 = 593,
        MS_U_ETHERNET = 594,
        MS_U_GSM16_4 = 595,
        MS_U_GSM2_1 = 596,
        MS_U_GSM8_4 = 597,
    }

    #endregion

    #region MirevelDiagBlockProp

    ///<summary>
    ///Описывает свойства блоков диагностики системы.
    ///Перечисление используется в утилитах (цифровой пульт) и подсистеме мониторинга и диагностики.
    ///</summary>
    public enum MirevelDiagBlockProp
    {
        ///<summary>
        ///Неизвестный блок диагностики.
        ///</summary>
        Unknow = 0,
        ///<summary>
        ///Информационный блок диагностики.
        ///</summary>
        Stat = 1,
        ///<summary>
        ///Блок диагностики тестового режима.
        ///</summary>
        Exec = 2
    }

    #endregion

    #region MirevelDiagBlockTyp

    ///<summary>
    ///Описывает типы блоков диагностики.
    ///Перечисление используется в утилитах (цифровой пульт) и подсистеме мониторинга и диагностики.
    ///Перечисление используется для номера блоков в структурах данных идентификации ДОС системы.
    ///</summary>
    public enum MirevelDiagBlockTyp
    {
        ///<summary>
        ///Неизвестный блок.
        ///</summary>
        Unknow = 0,
        ///<summary>
        ///Блок диагностики тампера.
        ///</summary>
        Tamper = 1,
        ///<summary>
        ///Блок диагностики подсистемы RCD.
        ///</summary>
        Rcd = 2,
        ///<summary>
        ///Блок диагностики шлейфов.
        ///</summary>
        Shls = 3,
        ///<summary>
        ///Блок диагностики выходов управления.
        ///</summary>
        Outputs = 4,
        ///<summary>
        ///Блок диагностики напряжений внешних источников питания.
        ///</summary>
        Power = 5,
        ///<summary>
        ///Блок диагностики температуры контролера.
        ///</summary>
        Temp = 6,
        ///<summary>
        ///Блок диагностики сенсорной встроенной клавиатуры.
        ///</summary>
        Touch = 7,
        ///<summary>
        ///Блок диагностики GSM-модема 1.
        ///</summary>
        Modem1 = 8,
        ///<summary>
        ///Блок диагностики GSM-модема 2.
        ///</summary>
        Modem2 = 9,
        ///<summary>
        ///Блок диагностики телефонной линии.
        ///</summary>
        Telecom = 10,
        ///<summary>
        ///Блок диагностики модуля позиционирования.
        ///</summary>
        Navigate = 11,
        ///<summary>
        ///Блок диагностики модуля радиоканала.
        ///</summary>
        Radio = 12,
        ///<summary>
        ///Блок диагностики пассивного датчика движения.
        ///</summary>
        Presence = 13,
        ///<summary>
        ///Блок диагностики цифровых датчиков температуры.
        ///</summary>
        ExDs18 = 14,
        ///<summary>
        ///Диагностика блока чтения баланса оператора.
        ///</summary>
        Balance = 15,
        ///<summary>
        ///Диагностика блока Риэлта - счётчики опроса шлейфов от исполнительных устройств.
        ///</summary>
        Talralia = 16,
        ///<summary>
        ///Блок диагностики чтения комплексных данных автомобильного трекера FB.
        ///</summary>
        ChannelGet = 17,
        ///<summary>
        ///Блок диагностики записи комплексных данных автомобильного трекера FB.
        ///</summary>
        ChannelSet = 18,
        ///<summary>
        ///Блок диагностики короткой записи комплексных данных автомобильного трекера FB.
        ///</summary>
        ChannelWrite = 19,
        ///<summary>
        ///Блок диагностики короткого чтения комплексных данных автомобильного трекера FB.
        ///</summary>
        ChannelRead = 20,
        ///<summary>
        ///Диагностика начала технологического режима датчика ПАССИВ-IR.
        ///</summary>
        CalibrStart = 21,
        ///<summary>
        ///Диагностика окончания технологического режима датчика ПАССИВ-IR.
        ///</summary>
        CalibrStop = 22,
        ///<summary>
        ///Диагностика запроса технологической информации с датчика ПАССИВ-IR.
        ///</summary>
        CalibrGet = 23,
        ///<summary>
        ///Диагностика установки технологических параметров датчика ПАССИВ-IR.
        ///</summary>
        CalibrSet = 24,
        ///<summary>
        ///Диагностика снятия трубки с телефонного аппарата
        ///</summary>
        TelecomHungUp = 25,
        ///<summary>
        ///Диагностика положения трубки телефонного аппарата
        ///</summary>
        TelecomHungDown = 26,
        ///<summary>
        ///Диагностика индикатора локального пульта
        ///</summary>
        TestInd = 27,
        ///<summary>
        ///Диагностика вибратора локального пульта
        ///</summary>
        TestVibro = 28,
        ///<summary>
        ///Диагностика тесто тачпад-клавиатуры локального пульта
        ///</summary>
        TestTouchPad = 29,
        ///<summary>
        ///Диагностика пьезоизлучателя локального пульта
        ///</summary>
        TestBeep = 30,
        ///<summary>
        ///Диагностика инклинометра
        ///</summary>
        Ins = 31,
        ///<summary>
        ///Диагностика акселерометра
        ///</summary>
        Accel = 32,
        ///<summary>
        ///Диагностика теста RS232.
        ///</summary>
        TestRs232 = 33,
        ///<summary>
        ///Диагностика STI сервера
        ///</summary>
        StiSrv = 34,
        ///<summary>
        ///Диагностика датчика уровня топлива
        ///</summary>
        Lls = 35,
        ///<summary>
        ///Диагностика Bluetooth-канала
        ///</summary>
        DiagBluetooth = 36,
        ///<summary>
        ///Диагностика CAN-шины
        ///</summary>
        DiagCan = 37,
        ///<summary>
        ///Диагностика CAN-журналирования
        ///</summary>
        DiagCanlog = 38,
        ///<summary>
        ///Диагностика блока Риэлта2 - выключатель сторожевой группы(щитка)
        ///</summary>
        Talralia2 = 39,
        ///<summary>
        ///Диагностика блока Риэлта3 - давление в первичном контуре
        ///</summary>
        Talralia3 = 40,
        ///<summary>
        ///Диагностика блока Риэлта4 - Датчики/Кнопки/Выключатели
        ///</summary>
        Talralia4 = 41,
        ///<summary>
        ///Диагностика начала прослушивания клавиатуры на СКP-12
        ///</summary>
        KeyboardRxStart = 42,
        ///<summary>
        ///Диагностика окончания прослушивания клавиатуры на СКP-12
        ///</summary>
        KeyboardRxStop = 43,
        ///<summary>
        ///Диагностика запроса прослушанного кода с клавиатуры на СКP-12
        ///</summary>
        KeyboardRxGet = 44,
        ///<summary>
        ///Диагностика блока Риэлта5 - записание параметров в ZE10 через TALRALIA2
        ///</summary>
        Talralia5_Ze = 45,


    }

    #endregion

    #region MirevelInterfaceType

    ///<summary>
    ///Описывает типы интерфейсов для взаимодействия с AT-устройствами.
    ///Перечисление используется в утилитах (цифровой пульт).
    ///</summary>
    public enum MirevelInterfaceType
    {
        ///<summary>
        ///Неизвестный интерфейс.
        ///</summary>
        Unknown = 0,
        ///<summary>
        ///Интерфейс RS-485.
        ///</summary>
        Rs485 = 1,
        ///<summary>
        ///Интерфейс Intel HEX.
        ///</summary>
        Intel = 2,
        ///<summary>
        ///Интерфейс радиомодуля.
        ///</summary>
        Radio = 3,
        ///<summary>
        ///Интерфейс RS-232.
        ///</summary>
        Rs232 = 4,
        ///<summary>
        ///Интерфейс USB.
        ///</summary>
        Usb = 5
    }

    #endregion

    #region MirevelKtsAttribute

    /// <summary>
    /// Each value is a single distinct bit in the high nibble of a byte (0x10, 0x20, 0x40, 0x80),
    /// and the low four bits are not used here. The type has no zero member, so
    /// default(MirevelKtsAttrib) names nothing.
    /// </summary>
    public enum MirevelKtsAttrib
    {
        ///<summary>
        ///Переключает режим охрана с задержкой прохода или без задержки.
        ///</summary>
        [EnumText("Управление режимом")]
        CmdModeLock = 0x10,

        ///<summary>
        ///Переключает режим охрана с задержкой прохода или без задержки даже если в зоне находится нарушитель.
        ///</summary>
        [EnumText("Управление режимом (принуждение)")]
        CmdModeForceLock = 0x20,

        ///<summary>
        ///Используется для тревоги длинным нажатием (~3 сек.).
        ///</summary>
        [EnumText("Тревога длинным нажатием (~3с.)")]
        AlarmLock = 0x40,

        ///<summary>
        ///Используется для тревоги коротким нажатием (~0,2 сек.).
        ///</summary>
        [EnumText("Тревога коротким нажатием (~0,2с.)")]
        AlarmShortLock = 0x80
    }

    #endregion

    #region MirevelLiviAttrib

    /// <summary>
    /// Values are implicit, from 0 to 7. Positions 1–6 have the same names as in MirevelShlAttrib
    /// (Pause, Auto, Always, Invert, Quiet, Night). Positions 0 and 7 differ between the two, so a
    /// numeric cast between the types keeps the meaning only for 1–6.
    /// </summary>
    public enum MirevelLiviAttrib
    {
        ///<summary>
        ///Активен
        ///</summary>
        WakeOnRadio = 0,   

        ///<summary>
        ///Пауза
        ///</summary>
        Pause,   

        ///<summary>
        ///Авто
        ///</summary>
        Auto,         

        ///<summary>
        ///В норме
        ///</summary>
        Always,        

        ///<summary>
        ///Инверс
        ///</summary>
        Invert,        

        ///<summary>
        ///Без сирены
        ///</summary>
        Quiet,         

        ///<summary>
        ///Ночной
        ///</summary>
        Night,         

        ///<summary>
        ///Резерв
        ///</summary>
        Res2
    }

    #endregion

    #region MirevelMemType

    /// <summary>
    /// There is no zero member, so default(MirevelMemType) names no memory type. Each external
    /// kind is its internal kind plus 3: Flash 1 → ExFlash 4, Eeprom 2 → ExEeprom 5, Sram 3 →
    /// ExSram 6.
    /// </summary>
    public enum MirevelMemType
    {
        Flash   = 0x01,
        Eeprom  = 0x02,
        Sram    = 0x03,
        ExFlash = 0x04,
        ExEeprom= 0x05,
        ExSram  = 0x06
    }

    #endregion

    #region MirevelOutAttrib

    /// <summary>
    /// Values are implicit, from SirenOnExit = 0 to TechGas = 8. The Siren members take codes 0–5
    /// and the Tech members take 6–8. Inserting a member shifts every code after it.
    /// </summary>
    public enum MirevelOutAttrib
    {
        SirenOnExit     = 0x00,
        SirenOnEntrance,
        SirenGuard,
        SirenFire,
        SirenSuppress,
        SirenLink,
        TechTech,
        TechWater,
        TechGas,
        eOutTechnoActivation = 9,
        eOutTechnoReset = 10,
        eActivationDoubleTakt = 11,
        eType = 12,
        eOutOpenCircAlarm = 13,
        eOutShortCircAlarm = 14,
        eContactType = 15,
        eIsInvert = 16,
        eRelayOrNpn = 17,
        OutSoundExit = 18,
        OutSoundEnter = 19,
    }

    #endregion

    #region MirevelPartitionTyp

    /// <summary>
    /// Unknow = 0 is what an uninitialised field holds. Only 1 and 2 name a real partition kind.
    /// </summary>
    public enum MirevelPartitionTyp
    {
        ///<summary>
        ///Неизвестный тип 
        ///</summary>
        Unknow = 0x00,
        ///<summary>
        ///Физический разделом 
        ///</summary>
        Normal = 0x01,
        ///<summary>
        ///Логический раздел
        ///</summary>
        Virtual = 0x02,
        PARTITION = 3,
        On = 4,
    }

    #endregion

    #region MirevelPlayMaskTyp

    /// <summary>
    /// There is no zero member, so default(MirevelPlayMaskTyp) names nothing. Only the codes 1 and
    /// 2 are defined.
    /// </summary>
    public enum MirevelPlayMaskTyp
    {
        ///<summary>
        ///Сброс маски
        ///</summary>
        Shl     = 0x01,
        ///<summary>
        ///Битовая маска активных разделов
        ///</summary>
        Razdel  = 0x02
    }

    #endregion

    #region MirevelPowerTyp

    /// <summary>
    /// Codes run from 1 to 5 and there is no zero member, so default(MirevelPowerTyp) is not a
    /// valid source.
    /// </summary>
    public enum MirevelPowerTyp
    {
        ///<summary>
        ///Напряжения внешних источников питания.
        ///</summary>
        PowerBp         = 0x01,
        ///<summary>
        ///Напряжения резервного источника питания.
        ///</summary>
        PowerAkb        = 0x02,
        ///<summary>
        ///Напряжения резервного источника питания.
        ///</summary>
        PowerBat        = 0x03,
        ///<summary>
        ///Ток ПАССИВ-IR
        ///</summary>
        PowerRip        = 0x04,
        ///<summary>
        ///Напряжения внешнего управляющего источника ПАССИВ-IR
        ///</summary>
        PowerCtrlRip    = 0x05
    }

    #endregion

    #region MirevelProto

    /// <summary>
    /// Codes run contiguously from 0x00 to 0x16, and None = 0 means the protocol is off. An
    /// uninitialised field is therefore "off", not some protocol. New protocols take the next free
    /// code (0x17) so that existing codes keep their numbers.
    /// </summary>
    public enum MirevelProto
    {
        ///<summary>
        ///Выкл.
        ///</summary>
        [EnumText("Выключен")]
        None = 0x00,

        ///<summary>
        ///Seltero FB
        ///</summary>
        [EnumText("Seltero FB")]
        FB = 0x01,

        ///<summary>
        ///Contact ID.
        ///</summary>
        [EnumText("Contact ID")]
        ContactID = 0x02,

        ///<summary>
        ///SIA.
        ///</summary>
        [EnumText("SIA")]
        Sia = 0x03,

        ///<summary>
        ///TCP.
        ///</summary>
        [EnumText("TCP")]
        Tcp = 0x04,

        ///<summary>
        ///UDP.
        ///</summary>
        [EnumText("UDP")]
        Udp = 0x05,

        ///<summary>
        ///MSRV.
        ///</summary>
        [EnumText("MSRV")]
        Msrv = 0x06,

        ///<summary>
        ///CSD v32
        ///</summary>
        [EnumText("CSD v32")]
        V32 = 0x07,

        ///<summary>
        ///CSD v110 
        ///</summary>
        [EnumText("CSD v110")]
        V110 = 0x08,

        /// <summary>
        /// Binary protocol, code 0x09. It lies between the two CSD modes and Astra, and its number
        /// must stay fixed for the same reason as the others.
        /// </summary>
        [EnumText("Бинарный")]
        Bin = 0x09,

        ///<summary>
        ///Астра
        ///</summary>
        [EnumText("Астра")]
        Astra = 0x0A,

        ///<summary>
        ///Стрелец
        ///</summary>
        [EnumText("Стрелец")]
        Strelec = 0x0B,

        ///<summary>
        ///MIREVEL-LAN
        ///</summary>
        [EnumText("MIREVEL-LAN")]
        Slan = 0x0C,

        ///<summary>
        ///Риэлта
        ///</summary>
        [EnumText("Риэлта")]
        Talralia = 0x0D,

        ///<summary>
        ///Болид.
        ///</summary>
        [EnumText("Болид")]
        Bolid = 0x0E,

        ///<summary>
        ///EGTS.
        ///</summary>
        [EnumText("EGTS")]
        Egts = 0x0F,

        ///<summary>
        ///Wialon IPS.
        ///</summary>
        [EnumText("Wialon IPS")]
        Wialon = 0x10,

        ///<summary>
        ///Pyronix
        ///</summary>
        [EnumText("Pyronix")]
        Pyronix = 0x11,

        ///<summary>
        ///ASTRA_M
        ///</summary>
        [EnumText("Astra M")]
        AstraM = 0x12,

        ///<summary>
        ///LIVI
        ///</summary>
        [EnumText("Livi")]
        Livi = 0x13,

        ///<summary>
        ///Leonardo
        ///</summary>
        [EnumText("Leonardo")]
        Leo = 0x14,

        ///<summary>
        ///Рубеж 10-02
        ///</summary>
        [EnumText("Рубеж")]
        Rubezh = 0x15,

        ///<summary>
        ///ZE10
        ///</summary>
        [EnumText("ZE10")]
        Ze = 0x16,
        eMirevelProtoTalraliaMin = 23,
        SKP12 = 24,
        SKP13 = 25,
        SKP19 = 26,
        dpDirTalralia = 27,
        dpWirelessR3 = 28,
        dpWireless33 = 29,
        PROTO_AYAX = 30,
        PROTO_MIREVEL_KS = 31,
        PROTO_LEOCONT = 32,
        Proto12 = 33,
        PROTO_SRP_LI = 34,
        PROTO_RSR = 35,
        PROTO_UN_NONE = 36,
        PROTO_LEONARDO = 37,
        MIREVEL_BRIDGE_PROTO_LIVI3 = 38,
        ST_SRV1_Talralia = 39,
        ST_SRV1_SLAN = 40,
        ST_SRV1_SINTEZ = 41,
    }

    #endregion

    #region MirevelScheduleTyp

    /// <summary>
    /// MaskAll = 0xFF has all eight bits set, while MaskDay = 0 has none. These are the only two
    /// values this type names.
    /// </summary>
    public enum MirevelScheduleTyp
    {
        ///<summary>
        ///Неопределенный тип
        ///</summary>
        MaskDay = 0x00,
        ///<summary>
        ///Неопределенный тип
        ///</summary>
        MaskAll = 0xFF,
        scTimeBased = 1,
    }

    #endregion

    #region MirevelSerialParity

    ///<summary>
    ///Описывает варианты четности последовательного порта.
    ///Перечисление используется в утилитах (цифровой пульт) и используется при вызове методов AT-интерфейса.
    ///</summary>
    public enum MirevelSerialParity
    {
        ///<summary>
        ///Нет.
        ///</summary>
        [EnumText("Нет")]  None = 0,
        ///<summary>
        ///Нечет.
        ///</summary>
        [EnumText("Нечет")] Odd = 1,
        ///<summary>
        ///Чет.
        ///</summary>
        [EnumText("Чет")] Even = 2,
        ///<summary>
        ///Всегда '1'.
        ///</summary>
        [EnumText("Всегда '1'")] Mark = 3,
        ///<summary>
        ///Всегда '0'.
        ///</summary>
        [EnumText("Всегда '0'")] Space = 4
    }

    #endregion

    #region MirevelSerialStopbits

    /// <summary>
    /// These codes do not follow System.IO.Ports.StopBits, where One = 1, Two = 2 and OnePointFive
    /// = 3. A direct cast would turn SB_10 (0) into StopBits.None, so map the members by name.
    /// </summary>
    public enum MirevelSerialStopbits
    {
        ///<summary>
        ///СТоп-бит 1.0.
        ///</summary>
        [EnumText("1")] SB_10 = 0,
        ///<summary>
        ///CТоп-бит 1.5.
        ///</summary>
        [EnumText("1,5")] SB_15 = 1,
        ///<summary>
        ///Стоп-бит 2.0.
        ///</summary>
        [EnumText("2")] SB_20 = 2
    }

    #endregion

    #region MirevelServiceBlockProp

    ///<summary>
    ///Тип сервиса управления и мониторинга.
    ///</summary>
    public enum MirevelServiceBlockProp
    {
        ///<summary>
        ///Неизвестный сервис.
        ///</summary>
        Unknow = 0,
        ///<summary>
        ///Информационный сервис.
        ///</summary>
        Stat = 1,
        ///<summary>
        ///Сервис управления.
        ///</summary>
        Exec = 2
    }
    #endregion

    #region MirevelServiceBlockTyp

    ///<summary>
    ///Тип сервиса управления и мониторинга
    ///</summary>
    public enum MirevelServiceBlockTyp
    {
        ///<summary>
        ///Неизвестный сервис
        ///</summary>
        Unknow = 0x00,
        ///<summary>
        ///Команда - Запуск диагностики
        ///</summary>
        StartDiag = 0x01,
        ///<summary>
        ///Запрос - Получить сопротивление шлейфа в шлейфов
        ///</summary>
        GetShlResis = 0x02,
        ///<summary>
        ///Команда - Диагностика. Запуск теста Ok
        ///</summary>
        StartOk = 0x03,
        ///<summary>
        ///Команда - Диагностика. Запуск теста Tm
        ///</summary>
        StartTm = 0x04,
        ///<summary>
        ///Запрос - Диагностика. Чтение Tm диагностики.
        ///</summary>
        GetTm = 0x05,
        ///<summary>
        ///Команда - Диагностика. Запуск теста Ind
        ///</summary>
        StartInd = 0x06,
        ///<summary>
        ///Команда - Диагностика. Запуск теста Tamper
        ///</summary>
        StartTamper = 0x07,
        ///<summary>
        ///Команда - Диагностика. Запуск теста Rele
        ///</summary>
        StartRele = 0x08,
        ///<summary>
        ///Команда - Диагностика. Запуск теста Mode
        ///</summary>
        StartMode = 0x09,
        ///<summary>
        ///Команда - Диагностика. Запуск теста RS-485-a
        ///</summary>
        StartRs485 = 0x0A,
        ///<summary>
        ///Запрос - Диагностика. Чтение Tm диагностики(старых модулей без модуля Rs485).
        ///</summary>
        GetTm2 = 0x0B,
        ///<summary>
        ///Запрос - Диагностика.Получить информацию о ШС.
        ///</summary>
        GetShlsDiag = 0x0C,
        ///<summary>
        ///Запрос - Диагностика. Чтение информации о работе шлейфов.
        ///</summary>
        GetTamperDiag = 0x0D,
        ///<summary>
        ///Запрос - Диагностика. Чтение информации о работе выходов.
        ///</summary>
        GetOutputsDiag = 0x0E

    }
    #endregion

    #region MirevelShlAttrib

    /// <summary>
    /// Values are implicit, from Quick = 0 to Sched = 7. Reordering renumbers them. Positions 1–6
    /// match the names used in MirevelLiviAttrib.
    /// </summary>
    public enum MirevelShlAttrib
    {
        ///<summary>
        ///Режим - Тихая контрольная тревога 
        ///</summary>
        Quick   = 0x00,
        ///<summary>
        ///Режим - Активен
        ///</summary>
        Pause,
        ///<summary>
        ///Режим -Авто
        ///</summary>
        Auto,
        ///<summary>
        ///Параметр - В норме
        ///</summary>
        Always,
        ///<summary>
        ///Парамер - Инверс
        ///</summary>
        Invert,
        ///<summary>
        ///Режим - Без сирены
        ///</summary>
        Quiet,
        ///<summary>
        ///Режим - Ночной
        ///</summary>
        Night,
        ///<summary>
        ///Режим - Расписание
        ///</summary>
        Sched,
        eLiviType = 8,
        eCmdType = 9,
        eResistType = 10,
        eBitIsInCase = 11,
        ePcnFireInvertAuto = 12,
        eModuleNumberOfDevice = 13,
        ePult = 14,
        eScheduleEnabled = 15,
    }

    #endregion

    #region MirevelShlMarkEx

    /// <summary>
    /// Implicit values: None = 0, Kts = 1, Water = 2 and Gas = 3. The default value is None.
    /// </summary>
    public enum MirevelShlMarkEx
    {
        ///<summary>
        ///Не определена
        ///</summary>
        None    = 0x00,
        ///<summary>
        ///Тревоожная кнопка
        ///</summary>
        Kts,
        ///<summary>
        ///Датчик утечки воды
        ///</summary>
        Water,
        ///<summary>
        ///Датчик утечки газа
        ///</summary>
        Gas
    }

    #endregion

    #region MirevelShlPolicy

    /// <summary>
    /// Explicit codes 0–3. OneSmoke and TwoSmoke differ in the count of alarms needed, and TwoHot
    /// and One differ in the count of contacts needed.
    /// </summary>
    public enum MirevelShlPolicy
    {
        ///<summary>
        ///Параметр - Авария при двойной тревоге
        ///</summary>
        TwoSmoke    = 0x00,
        ///<summary>
        ///Парамер - Авария при одной тревоге
        ///</summary>
        OneSmoke    = 0x01,
        ///<summary>
        ///Параметр - Авария при двух контактах
        ///</summary>
        TwoHot      = 0x02,
        ///<summary>
        ///Параметр - Авария при одном контакте
        ///</summary>
        One         = 0x03,
        POLICY_FULL = 4,
        stDeviceChoice = 5,
    }

    #endregion

    #region MirevelShlPowerTyp

    /// <summary>
    /// Implicit values: Auto = 0 and V28 = 1, so an uninitialised field reads as Auto.
    /// </summary>
    public enum MirevelShlPowerTyp
    {
        Auto    = 0x00,
        V28
    }

    #endregion

    #region MirevelShlTyp

    /// <summary>
    /// Codes 0x00–0x04 match MirevelShlTypDetailed exactly. From 0x05 on they differ: Emerg is
    /// 0x05 here but 0x10 there, None is 0x06 versus 0x11, FireIn 0x07 versus 0x13, and DefectIn
    /// 0x08 versus 0x14. Convert between the two types by name, not by casting the number.
    /// </summary>
    public enum MirevelShlTyp
    {
        ///<summary>
        ///Охранный
        ///</summary>
        [EnumText("Охранный")]
        Guard = 0x00,
        ///<summary>
        ///Пожарный
        ///</summary>
        [EnumText("Пожарный")]
        Fire = 0x01,
        ///<summary>
        ///Пожарный вход
        ///</summary>
        [EnumText("Пожарный вход")]
        FirePcn = 0x02,
        ///<summary>
        ///Технологиический
        ///</summary>
        [EnumText("Технологический")]
        Tech = 0x03,

        ///<summary>
        ///Мираж-УКП
        ///</summary>
        [EnumText("Мираж-УКП-01")]
        Birp = 0x04,

        /// <summary>
        /// Аварийный шлейф
        /// </summary>
        [EnumText("Аварийный")]
        Emerg = 0x05,

        /// <summary>
        /// Отключен
        /// </summary>
        [EnumText("Отключен")]
        None = 0x06,
        
        /// <summary>
        /// Вход Пожар
        /// </summary>
        [EnumText("Вход Пожар")]
        FireIn = 0x07,

        /// <summary>
        /// Вход Неисправность
        /// </summary>
        [EnumText("Вход Неисправность")]
        DefectIn = 0x08,
        Pir = 15,
        OFF = 16,
    }

    #endregion

    #region MirevelShlTypDetailed

    /// <summary>
    /// A wider set of loop types. It shares codes 0x00–0x04 with MirevelShlTyp and adds radio
    /// device kinds at 0x05–0x0F. Unknow = 0xFF lies outside the contiguous range 0x00–0x14.
    /// </summary>
    public enum MirevelShlTypDetailed
    {
        ///<summary>
        ///Охранный
        ///</summary>
        [EnumText("Охранный")]
        Guard = 0x00,
        ///<summary>
        ///Пожарный
        ///</summary>
        [EnumText("Пожарный")]
        Fire = 0x01,
        ///<summary>
        ///Пожарный вход
        ///</summary>
        [EnumText("Пожарный вход")]
        FirePcn = 0x02,
        ///<summary>
        ///Технологиический
        ///</summary>
        [EnumText("Технологический")]
        Tech = 0x03,

        ///<summary>
        ///Мираж-УКП
        ///</summary>
        [EnumText("Мираж-УКП-01")]
        Birp = 0x04,

        /// <summary>
        /// Радио роутер
        /// </summary>
        [EnumText("Роутер")]
        RadioRouter = 0x05,

        /// <summary>
        /// Тревожная кнопка
        /// </summary>
        [EnumText("Тревожная кнопка")]
        Kts = 0x06,

        /// <summary>
        /// Радио сирена
        /// </summary>
        [EnumText("Оповещатель звуковой")]
        RadioSiren = 0x07,

        /// <summary>
        /// Датчик затопления
        /// </summary>
        [EnumText("Датчик затопления")]
        WaterLeaks = 0x08,

        /// <summary>
        /// Датчик утечки газа
        /// </summary>
        [EnumText("Датчик утечки газа")]
        GasLeaks = 0x09,

        /// <summary>
        /// STEMAX RFID Ladoga
        /// </summary>
        [EnumText("STEMAX RFID Ladoga")]
        RadioRfid = 0x0A,

        /// <summary>
        /// STEMAX ПУВ-РК
        /// </summary>
        [EnumText("ПУВ-РК")]
        RadioKlava = 0x0B,

        /// <summary>
        /// STEMAX 2 контакта 
        /// </summary>
        [EnumText("Розетка")]
        RadioOutlet = 0x0C,

        /// <summary>
        /// STEMAX 4 контакта 
        /// </summary>
        [EnumText("Реле")]
        RadioRelay = 0x0D,

        /// <summary>
        /// Без параметров ШС
        /// </summary>
        [EnumText("Без параметров")]
        NoParameters = 0x0E,

        /// <summary>
        /// Датчик температуры
        /// </summary>
        [EnumText("Датчик температуры")]
        TempSensor = 0x0F,

        /// <summary>
        /// Аварийный шлейф
        /// </summary>
        [EnumText("Аварийный")]
        Emerg = 0x10,

        /// <summary>
        /// Отключен
        /// </summary>
        [EnumText("Отключен")]
        None = 0x11,

        /// <summary>
        /// Ретранслятор с АКБ
        /// </summary>
        [EnumText("Ретранслятор с АКБ")]
        RtrWithAkb = 0x12,
        
        /// <summary>
        /// Вход Пожар
        /// </summary>
        [EnumText("Вход Пожар")]
        FireIn = 0x13,

        /// <summary>
        /// Вход Неисправность
        /// </summary>
        [EnumText("Вход Неисправность")]
        DefectIn = 0x14,

        ///<summary>
        ///Не определен.
        ///</summary>
        [EnumText("Не определен")]
        Unknow = 0xFF,
        [EnumText("Технологический (проводной)")] eTechno = 23,
        [EnumText("Универсальный радиодатчик")] eRadioUNV = 24,
        [EnumText("Радиодатчик затопления")] eRadioWaterLeakage = 25,
        [EnumText("Технологический радиодатчик")] eRadioTechno = 26,
        [EnumText("Клавиатура")] eKlava = 28,
        [EnumText("Розетка ИПО")] eIpoOutlet = 29,
        [EnumText("Реле пульта")] ePultRelay = 30,
        [EnumText("Универсальный")] eUNV = 31,
        sdCellFuel = 32,
        sdCellFuelExt = 33,
        [EnumText("RFID без ключа")] RfidKeyless = 34,
        LowTemperature = 35,
        [EnumText("Сирена")] SIREN = 36,
        [EnumText("Радиокнопка тревожная")] RadioKts = 37,
        Fire_RadiusMii_2ShpsPih = 38,
        Fire_IkiTamper_1ShpsPih = 39,
        Fire_RadiusMii_2ShpsPih_Gas = 40,
        Fire_RadiusMii_2ShpsPih_Water = 41,
        [EnumText("Розетка (выход)")] OUTLET = 42,
        [EnumText("Реле (выход)")] RELAY = 43,
    }

    #endregion

    #region MirevelShlTypEx

    /// <summary>
    /// Implicit values: None = 0, Schedule = 1 and Mark = 2.
    /// </summary>
    public enum MirevelShlTypEx
    {
        ///<summary>
        ///Не определена
        ///</summary>
        None = 0x00,
        ///<summary>
        ///Расписание
        ///</summary>
        Schedule,

        ///<summary>
        ///Маркированые шлейфы
        ///</summary>
        Mark
    }

    #endregion

    #region MirevelSlot

    /// <summary>
    /// Unknow (0x00) and None (0xFF) mean different things: an unrecognised module versus no module
    /// installed. A test for an empty slot must compare against 0xFF. Codes 0x04 and 0x05 have no
    /// member.
    /// </summary>
    public enum MirevelSlot
    {
        ///<summary>
        ///Неизвестный модуль.
        ///</summary>
        [EnumText("Неизвестный модуль")]
        Unknow = 0x00,
        ///<summary>
        ///Мираж ET-01.
        ///</summary>
        [EnumText("Мираж-ЕТ-01")]
        ET_01 = 0x01,
        ///<summary>
        ///Мираж-Альотоника-01.
        ///</summary>
        [EnumText("Мираж-Риф Стринг-01")]
        Altonika = 0x02,
        ///<summary>
        ///Мираж-Стрелец-01.
        ///</summary>
        [EnumText("Мираж-Стрелец-01")]
        Strelec = 0x03,
        ///<summary>
        ///UN Leonardo
        ///</summary>
        [EnumText("UN Leonardo")]
        Leonard = 0x06,
        ///<summary>
        ///Модуль не установлен.
        ///</summary>
        [EnumText("Модуль не установлен")]
        None = 0xFF
    }

    #endregion

    #region MirevelTelemFlag

    /// <summary>
    /// Implicit values: Disable = 0, Enable = 1 and Log = 2. The default value is Disable.
    /// </summary>
    public enum MirevelTelemFlag
    {
        ///<summary>
        ///USB интерфейс выключен
        ///</summary>
        Disable     = 0x00,
        ///<summary>
        ///USB интерфес работает в телеметрическом режиме
        ///</summary>
        Enable,
        ///<summary>
        ///USB интерфес работает в телеметрическом режиме c журналом
        ///</summary>
        Log
    }

    #endregion

    #region MirevelUsbTraffic

    /// <summary>
    /// Traffic kinds for the USB interface, with Http = 0 as the default value.
    /// </summary>
    public enum MirevelUsbTraffic
    {
        Http = 0x00,
        Bin = 0x01,
        Debug = 0x02,
        // The debug traffic is text: ChannelUsb passes Text frames on to DataReceived, where the
        // other copy of ChannelUsb names the same frames Debug.
        Text = Debug
    }

    #endregion

    #region MirevelWdtCallVal

    /// <summary>
    /// Each value equals the call count it names, for example 0x1E = 30 and 0x64 = 100. Only these
    /// five counts are named.
    /// </summary>
    public enum MirevelWdtCallVal
    {
        ///<summary>
        ///10 входящих звонков
        ///</summary>
        [EnumText("10 звонков")]
        Call10 = 0x0A,
        ///<summary>
        ///20 входящих звонков
        ///</summary>
        [EnumText("20 звонков")]
        Call20 = 0x14,
        ///<summary>
        ///30 входящих звонков
        ///</summary>
        [EnumText("30 звонков")]
        Call30 = 0x1E,
        ///<summary>
        ///60 входящих звонков
        ///</summary>
        [EnumText("60 звонков")]
        Call60 = 0x3C,
        ///<summary>
        ///100 входящих звонков
        ///</summary>
        [EnumText("100 звонков")]
        Call100 = 0x64
    }

    #endregion

    #region MirevelWdtSmsVal

    /// <summary>
    /// Each value equals the SMS count it names, for example 0x3C = 60. Only these five counts are
    /// named.
    /// </summary>
    public enum MirevelWdtSmsVal
    {
        ///<summary>
        ///10 входящих SMS
        ///</summary>
        [EnumText("10 SMS")]
        Sms10       = 0x0A,
        ///<summary>
        ///20 входящих SMS
        ///</summary>
        [EnumText("20 SMS")]
        Sms20       = 0x14,
        ///<summary>
        ///30 входящих SMS
        ///</summary>
        [EnumText("30 SMS")]
        Sms30       = 0x1E,
        ///<summary>
        ///60 входящих SMS
        ///</summary>
        [EnumText("60 SMS")]
        Sms60       = 0x3C,
        ///<summary>
        ///100 входящих SMS
        ///</summary>
        [EnumText("100 SMS")]
        Sms100      = 0x64
    }

    #endregion

    #region MirevelWdtTime

    /// <summary>
    /// Values are in minutes. For example, Hour03 = 3 × 60 = 180 and Hour12 = 12 × 60 = 720.
    /// </summary>
    public enum MirevelWdtTime
    {
        ///<summary>
        ///30 минут
        ///</summary>
        [EnumText("30 мин.")]
        Min30 = 30,
        ///<summary>
        ///1 час
        ///</summary>
        [EnumText("1 час")]
        Hour01 = 60,
        ///<summary>
        ///3 часа
        ///</summary>
        [EnumText("3 часа")]
        Hour03 = 180,
        ///<summary>
        ///6 часов
        ///</summary>
        [EnumText("6 часов")]
        Hour06 = 360,
        ///<summary>
        ///12 часов
        ///</summary>
        [EnumText("12 часов")]
        Hour12 = 720
    }
    #endregion

    #endregion

    #region StiType

    /// <summary>
    /// Known channels take codes 0x00–0x0A, and Unknown comes right after them at 0x0B. Because
    /// TcpIp is 0, an uninitialised StiType reads as TCP/IP GPRS, not as Unknown.
    /// </summary>
    public enum StiType
    {
        [EnumText("TCP/IP - GPRS")]
        TcpIp = 0x00, //	0x00	TCP/IP - GPRS.
        [EnumText("DATA")]
        Data = 0x01, //	0x01	Данные - GSM коммутации каналов.
        [EnumText("SMS")]
        Sms = 0x02, //	0x02	SMS - GSM.
        [EnumText("VOICE")]
        Voice = 0x03, //	0x03	Голос - GSM.
        [EnumText("ETHERNET")]
        Ethernet = 0x04, //	0x04	Ethernet.
        [EnumText("ЛИНИЯ ГТС")]
        Telecom = 0x05, //	0x05	Линия ГТС ч ол/д.
        [EnumText("TCP/IP")]
        TcpIpMars = 0x06, //	0x06	TCP/IP - Тритан.
        [EnumText("ТРАНЗИТ")]
        Tranzit = 0x07, // 0x07 ТРАНЗИТ - через MIREVEL-LAN.
        [EnumText("ETHERNET/WIFI")]
        EthernetWifi = 0x08, // 0x08 Точка доступа WiFi
        /// <summary>
        /// The second Ethernet and GPRS channels come after EthernetWifi, at 0x09 and 0x0A. They
        /// are not next to their first instances at 0x04 and 0x00.
        /// </summary>
        [EnumText("ETHERNET 2")]
        Ethernet2 = 0x09,
        [EnumText("TCP/IP - GPRS 2")]
        TcpIp2 = 0x0A, //	0x0A	TCP/IP - GPRS 2.

        /// <summary>
        /// If a new channel is added, it needs a code other than 0x0B, because this member already
        /// holds that code.
        /// </summary>
        [EnumText("Не известный")] Unknown = 0x0B,
        eAnyType = 12,
    }

    #endregion

    #region TelemInput

    /// <summary>
    /// None = 0 marks the sensor input as unused, and that is also the default value.
    /// </summary>
    public enum TelemLlsType
    {
        [EnumText("Не используется")] None = 0x00, //Не используется
        [EnumText("Уровень топлива")] FuelLevel = 0x01, //Уровень топлива
        [EnumText("Температура")] Temperature = 0x02, //Температура
    }

    /// <summary>
    /// Only the codes 1, 4 and 5 are named. 0, 2 and 3 have no member, so default(TelemType) names
    /// nothing.
    /// </summary>
    public enum TelemType
    {
        [EnumText("Температура терминала, °С")] Temperature = 0x01, //Температура терминала, °С
        [EnumText("Напряжение внешнего источника, В")] ExtPowerVoltage = 0x04, //Напряжение внешнего источника, В
        [EnumText("Аналоговый вход")] AnalogIn = 0x05,
    }

    #endregion

    #region ThreadWaitResult

    /// <summary>
    /// Unknow = 0 is the default value, so a result that was never set is not mistaken for Timeout
    /// or Event.
    /// </summary>
    public enum ThreadWaitResult
    {
        Unknow = 0,
        Timeout = 1,
        Break = 2,
        Event = 3,
        StopEvent = Break,
        Interrupted = Break,
        EventInterrupt = Break,
    }

    #endregion

    #region TimeStampFormat

    /// <summary>
    /// The members are sequential codes, not separate bits. For example, Time (0x03) equals
    /// DateTimeMsec | DateTime, and AsText (0x07) equals DateTimeMsec | DateTime | Date. Test for a
    /// format with ==, because HasFlag(DateTime) is also true for Time and AsText.
    /// </summary>
    [Flags]
    public enum TimeStampFormat
    {
        DateTimeMsec = 0x01,
        DateTime = 0x02,
        Time = 0x03,
        Date = 0x04,
        TimeMSec = 0x05,
        YYYYMMDD = 0x06,
        AsText = 0x07,
        Backup = 0x08,
        Date2 = 9,
        CfgFile = 10,
        DdMmYyyyHhMmSs = 11,
    }

    #endregion

    #region UsbAuthType

    /// <summary>
    /// No = 0 means no authentication is set, and that is the default value. The value 3 is its own
    /// mode: encrypted first, then unencrypted.
    /// </summary>
    public enum UsbAuthType
    {
        [EnumText("Не установлен")]
        No = 0,
        [EnumText("Без шифрования")]
        Unencrypted = 1,
        [EnumText("С шифрованием")]
        Encrypted = 2,
        [EnumText("C шифрованием, затем без шифрования")]
        EncryptedThenUnencrypted = 3
    }

    #endregion
}
