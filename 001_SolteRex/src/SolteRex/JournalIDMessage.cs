/*
 * Holds a fixed, read-only table that pairs each journal event code with a display message and a
 * label for the event's extra data value. Each entry is a JournalIDMessageStruct built from a
 * JournalIDEventCode value, and its code is stored as a plain int. Ev wraps the array in a
 * ReadOnlyCollection, so callers can read and enumerate entries, but adding, removing or replacing
 * one through the IList interface throws NotSupportedException. Ev is a list rather than a
 * dictionary, so finding the entry for a code means comparing _nEventID with each element in turn.
 * Because the entries are structs, reading Ev[i] returns a copy, so assigning to that copy's
 * public fields leaves the table unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;


namespace SolteRex
{
    /// <summary>
    /// Класс определяющий описание и формат данных событий прибора
    /// МИРАЖ ID анализируется прослушка событий на
    /// значения для событий и описание событий ложны
    /// совпадать со строкой config.en_msg_events из конфигуратора
    /// </summary>
    class JournalIDMessage
    {
        /// <summary>
        /// Константа, описывающая элемент списка описания события МИРАЖ ПРО
        /// </summary>
        public struct JournalIDMessageStruct
        {
            /// <summary>
            /// Код события
            /// </summary>
            public int _nEventID;
            /// <summary>
            /// Сообщение
            /// </summary>
            public string _szMessage;
            /// <summary>
            /// Поле вывода данных
            /// </summary>
            public string _szDataMessage;

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="nEventID"><c>int</c> Код сообщения из JournalIDEventCode</param>
            /// <param name="szMessage"><c>string</c> Текст сообщения</param>
            /// <param name="szDataMessage"><c>string</c> Уточнение сообщения</param>
            public JournalIDMessageStruct(JournalIDEventCode nEventID, string szMessage, string szDataMessage)
            {
                // The enum argument is cast to its numeric value, so the entry can be compared
                // directly with plain integer codes without converting back to JournalIDEventCode.
                // Under older C# rules, a struct constructor must assign every field before it
                // returns. Any field added to this struct therefore needs an assignment here as
                // well.
                _nEventID = (int)nEventID;
                // The message text is stored as given, with no check for null or empty text.
                // Whatever is passed in is what a reader of the entry gets back.
                _szMessage = szMessage;
                // The data label is stored unchanged. Many entries in Ev pass an empty string here
                // rather than null, so code that reads this field will see "" for those events,
                // not a null reference.
                _szDataMessage = szDataMessage;
            }

        }

        /// <summary>
        /// Константный список кодов событий журнала МИРАЖ ID
        /// </summary>
        public static readonly IList<JournalIDMessageStruct> Ev = new ReadOnlyCollection<JournalIDMessageStruct>(new[] {
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_VALUE_LOW,	"Значение меньше порогового","" ), 
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_VALUE_HI,	"Значение больше порогового","" ),	
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_ON,	"Сработка реле","Номер реле" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_OFF,	"Восстановление реле","Номер реле" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LINE_LOST,	"Потеря телефонной линии","" ) ,
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LINE_RESTORE,	"Восстановление телефонной линии","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ETHERNET_LOST,	"Потеря Ethernet линии","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ETHERNET_RESTORE,	"Найдена Ethernet линия","" ) ,
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_DEVICE_LINK_LOST,	"Потеря связи с основным устройством","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_DEVICE_LINK_RESTORE,	"Восстановление связи с основным устройством","" ) ,
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_JUMP_TO_SIM1,	"Переход на SIM1","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_JUMP_TO_SIM2,	"Переход на SIM2","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LOAD_FACTORY_SETTINGS,	"Загрузка заводских настроек","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_UNKNOWN_KEY,	"Запрещенный электронный ключ","Номер" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ACCOUNT_BALANCE_SIM1,	"Баланс счета SIM1","Остаток" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ACCOUNT_BALANCE_SIM2,	"Баланс счета SIM2","Остаток" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_RESTART,	"Произведен рестарт устройства","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_REUSE,	"Произведено перевзятие","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TEST,	"Тест канала связи","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_READ_KEY,	"Считан зарегистрированный электронный ключ","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_FAIL_SIM1,	"Неисправность сотовой сети 1","Код неисправности" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_FAIL_SIM2,	"Неисправность сотовой сети 2","Код неисправности" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_UNKNOWN_PASSWORD,	"Неизвестный код доступа","Код" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_EVENT_LOG_CLEARED,	"Очищен журнал событий","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_SUPPRESSION,	"Возможное подавление сотового канала связи","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_NORMAL_SUPPRESSION,	"Восстановление канала после возможного подавления","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_OFF,	"Отключение питания","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NOTDEFINE ,	"            ", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_SHORT_CIRCUIT,	"Снят, короткое замыкание", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_GAP,	"Снят, обрыв", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL,	"Норма", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NOTDEFINE,	"Тревога", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_SHORT_CIRCUIT,	"Тревога, короткое замыкание", "Шлейф"	),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_GAP,	"Тревога, обрыв","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NORMAL,	"Тревога, готов к постановке","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_READY,	"Снят, готов к постановке","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_ON_GUARD,	"На охране, норма","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FAULTINESS,	"Неисправность пожарного ШС" ,"Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_ATTENTION,	"Внимание пожарного ШС","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FIRE,	"Пожар","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FAULTINESS_SENSOR,	"Неисправность ШС","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_WAIT_FOR,	"Задержка постановки","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_OFF_GUARD,	"Снят с охраны","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_OFF_GUARD,	"Снятие с охраны","Ключ" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD,	"Взятие под охрану","Ключ" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_MODE_CONTROL_WIRE_FAULTNESS,	"Неисправность линии управления <Лампа РЕЖИМ>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIREN_CONTROL_WIRE_FAULTNESS,	"Неисправность линии управления <СИРЕНА>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_STATUS_CONTROL_WIRE_FAULTNESS,	"Неисправность линии управления <Лампа НЕИСПРАВНОСТЬ>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_READER_WIRE_FAULTNESS,	"Неисправность линии <СЧИТЫВАТЕЛЬ>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_MODE_CONTROL_WIRE_NORMAL,	"Норма линии управления <Лампа РЕЖИМ>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIREN_CONTROL_WIRE_NORMAL,	"Норма линии управления <СИРЕНА>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_STATUS_CONTROL_WIRE_NORMAL,	"Норма линии управления <Лампа НЕИСПРАВНОСТЬ>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_READER_WIRE_NORMAL,	"Норма линии <СЧИТЫВАТЕЛЬ>","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_START_ON_GUARD_PROCESS,	"Запущен процесс постановки на охрану","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS, "Неисправность линии управления", "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_SHORT_CIRCUIT,	"Неисправность линии управления (короткое замыкание)", "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_GAP,	"Неисправность линии управления (обрыв)", "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL,	"Линия управления в норме", "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TM_LINE_FAULTINESS_SHORT_CIRCUIT,	"Неисправность линии <СЧИТЫВАТЕЛЬ> (короткое замыкание)",  "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TM_LINE_FAULTINESS_GAP,	"Неисправность линии <СЧИТЫВАТЕЛЬ> (обрыв)", "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL_ALL,	"Все линии контроля в норме", "Номер линии"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_SHORT_CIRCUIT,	"Неисправность шлейфа (короткое замыкание)", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_GAP,	"Неисправность шлейфа (обрыв)", "Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_SHORT_CIRCUIT, "Невзятие шлейфа (короткое замыкание)", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_GAP,	"Невзятие шлейфа (обрыв)", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR,	"Невзятие шлейфа", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_RESTORE,	"Восстановление после тревоги", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTNESS_RESTORE,	"Восстановление после неисправности", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_OFF_GUARD_UNDER,	"Снятие с охраны(под принуждением)", "Ключ"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD_UNDER,	"Постановка на охрану(под принуждением)", "Ключ"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD_WITHOUT_RESET,	"Постановка на охрану без сброса шлейфов", "Ключ"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_SHORT_CIRCUIT,	"Тихая тревога, короткое замыкание", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_GAP,	"Тихая тревога, обрыв", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_NORMAL,	"Тихая тревога, готов к постановке", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_ATTENTION,	"Норма после Внимание", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_FIRE,	"Норма после Пожар", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FIRE_AFTER_ATTENTION,	"Пожар после Внимание", "Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD_AFTER_REUSE,	"Постановка после Перевзять", "Ключ"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_ALARM,	"Тревога, тревожная кнопка","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_NORMAL,	"Восстановление, тревожная кнопка","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_NORMAL_AFTER_ERROR,	"Восстановление тревожной кнопки после невзятия","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LEAKAGE_ALARM,	"Тревога, утечка воды","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LEAKAGE_RESTORE,	"Восстановление, утечка воды","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GAS_DETECTED_ALARM,	"Тревога, утечка газа","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GAS_DETECTED_RESTORE,	"Восстановление, утечка газа","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_PRE_ALARM,	"Задержанная тревога","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_FAULT,	"Авария 220В","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_NORMAL,	"Норма 220В","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_FAULT,	"Авария RS-485","Адрес" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_NORMAL,	"Норма RS-485","Адрес" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FAULT,	"Разряд АКБ","Напряжение" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_NORMAL,	"Норма АКБ","Напряжение" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_TAMPER_FAULT,	"Вскрыт тампер","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_TAMPER_NORMAL,	"Тампер в норме","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_12V_FAULT,	"Потеря питания 12В","Напряжение" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_12V_NORMAL,	"Питание 12В в норме","Напряжение" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_PARTITION_FAULT,	"Авария RS-485 раздела","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_PARTITION_NORMAL,	"Норма RS-485 раздела","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RECEIVE_CONTROL_COMMAND_IMPULSE,	"Получена команда управления выходом (импульс)","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RECEIVE_CONTROL_COMMAND_TRIGGER,	"Получена команда управления выходом (триггер)","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_FAULT,	"Авария основного источника питания","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_FAULT,	"Авария резервного источника питания","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_NORMAL,	"Норма основного источника питания","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_NORMAL,	"Норма резервного источника питания","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_UPDATE_SOFTWARE,	"Обновление ПО","Версия" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_CONFIG_MODE,	"Выполнен вход в режим локального конфигурирования","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_ON,	"Включение ТШ","Номер" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_OFF,	"Выключение ТШ","Номер" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_FAULT,	"Авария ТШ","Номер" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FORCE_CHARGE,	"Быстрый заряд АКБ","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_SLOW_CHARGE,	"Тонкоструйный заряд АКБ","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_UNCHARGE,	"Разряд АКБ","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_CHARGE_PROCESS,	"Процесс ТКЦ","" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_SLOT_FAULT,	"Авария устройства 'Слот расширения'","Адрес" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_SLOT_NORMAL,	"Норма устройства 'Слот расширения'","Адрес" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_INCORRECT_SMS,	"Неизвестный формат SMS","SMS" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_TECNOLOGY,	"Норма технологического ШС" ,"Шлейф"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_TECNOLOGY,	"Тревога технологического ШС","Шлейф" ),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_LOCAL_CONFIGURE_EXIT ,	"Выход из локального конфигурирования", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC ,	"Событие Cтрелец", "Событие"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_FAULT ,		"Обобщенная неисправность", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_FAULT ,		"Основное питание (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_FAULT ,		"Основное питание (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_RESERV_POWER_NORMAL ,	"Резервное питание (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_RESERV_POWER_FAULT,		"Резервное питание (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CONNECT_NORMAL ,	"Отсуствие связи (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CONNECT_FAULT,		"Отсуствие связи (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_DUST_CHAMBER,			"Запыление дымовой камеры", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EXTERN_NOISE_FALSE ,	"Внешняя помеха (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EXTERN_NOISE_TRUE,	"Внешняя помеха (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_DISCHARGE_AKB_NORMAL,	"Разряд АКБ (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_DISCHARGE_AKB_FAULT,		"Разряд АКБ (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_AKB_NORMAL,			"Несправность АКБ (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_AKB_FAULT,				"Несправность АКБ (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_PRESENT,	"Отсутсвие основного питания (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_ABSENT,	"Отсутсвие основного питания (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_POWER_ON_PP,			"Включение питания PP", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_POWER_ON_DEVICE,			"Включение питания коммуникационного устройства", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_GROUP_RELAY_OFF_NORM,	"Отключение групп исполнительных устройств (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_GROUP_RELAY_OFF_FAULT,		"Отключение групп исполнительных устройств (сработка)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_SOUND_ALARM_OFF,		"Запуск блока звукового оповещателя (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_SOUND_ALARM_ON,		"Запуск блока звукового оповещателя (сработка)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CRACK_CASEAGE_OFF,	"Взлом корпуса (восстановление)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CRACK_CASEAGE_ON,		"Взлом корпуса (тревога)", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CODE_FITTING,			"Подбор кода", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CHILD_DEVICE_CHANGE,	"Попытка подмены дочернего устройства", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_PP_CHANGE,				"Попытка подмены PP", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MANAGE_REMOTE_DEVICE,	"Несанкционированное управление удаленным устройством", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_SYSTEM_DEVICE_CHANGE,	"Попытка подмены системного устройства", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_RESET_FIRE_AND_FAULT,	"Сброс пожаров и неисправностей", "Адрес"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EVENT_ALARM,			"Тревожное событие 'Стрелец'", "Пакет"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EVENT_WARNING,		"Системное событие 'Стрелец'", "Пакет"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_TURN_OFF_IGNITION,			"Выключено зажигание", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_TURN_ON_IGNITION,			"Включено зажигание", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_GUARD_OFF,				"Снятие с охраны штатной сигнализацией", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_GUARD_OFF_ALARM,			"Превышен интервал ожидания снятия с охраны", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_DELAY_ALARM,				"Превышен интервал ожидания", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_ALARM,					"Тревога штатной сигнализации", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_NORMALIZE,				"Восстановление штатной сигнализации", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_NORMALIZE_AFTER_ERROR,	"Восстановление штатной сигнализации после неисправности", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_GUARD_ON_FAIL,			"Невзятие штатной сигнализации", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_HAULAGE_ON,				"Начало буксировки", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_HAULAGE_OFF,				"Окончание буксировки", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TOTAL_ALARM,				"Общая тревога", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TOTAL_NORMAL,				"Общая норма", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_SEARCH_NET,			"Поиск сети", "Номер сети"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_FOUND_NET,			"Найдена сеть", "Номер сети"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_HW_MODEM_ERROR,		"Аппаратная ошибка модема", "Номер сети"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_REGULAR_SEARCH_NET,	"Регулярный поиск сети", "Номер сети"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_RETURN_NET,			"Возврат на сеть", "Номер сети"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_INTERNET,		"Дозвон до ISP", "Номер сети"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_PPP,				"Открытие PPP", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_PPP,			"Закрытие PPP", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_TCP,				"Открытие TCP", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_TCP,			"Закрытие TCP", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_VOICE,			"Дозвон VOICE", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_DATA,			"Дозвон DATA", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_SEND_SMS,				"Отправка SMS", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_INCOMING_RING,		"Входящий вызов", "Тип вызова"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_INCOMING_RING_INFO,	"Идентификация входящего вызова", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_HANG_UP,				"Поднятие трубки", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_HANG_DOWN,			"Отбой соединения", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_COMAMND_MODE,			"Переход в режим команд", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DATA_MODE,			"Переход в режим данных", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_READ_SMS,				"Чтение SMS", "Индекс SMS в телефоне"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DELETE_SMS,			"Удаление SMS", "Индекс SMS в телефоне"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_START_SENDING,		"Начало доставки событий", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_STOP_SENDING,			"Окончание доставки событий", "Интервал времени следующей попытки (сек)"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_VOICE_TEST_START,		"Начало тест VOICE", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_VOICE_TEST_STOP,		"Окончание тест VOICE", "Интервал времени следующей попытки (сек)"),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_INTERNET_TEST_ERROR,	"Неуспех теста MI", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_DATA_CONNECTION,	"Установлено DATA соединение", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_TCP_CONNECTION,	"Разорвано TCP-соединение", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_MAIN_IP_RETURN,		"Возврат на основной IP", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_TIMEOUT_GPRS_ACTIVITY,"Истекло время активности GPRS на текущей сети", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIB_MOTION_START,					"Начало движения", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIB_MOTION_STOP,					"Движение прекращено", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIB_MOTION_UNDEFINED,				"Движение неопределено (потеря спутников)", ""),
			new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_NO_SIM_CARDS,				"Нет SIM-карт", "")
		});
    }
}
