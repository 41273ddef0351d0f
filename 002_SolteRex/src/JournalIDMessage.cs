/*
 * Provides Russian display text for journal event codes and decides which of those events a given
 * device type can report. One static read-only list, built once when the class is first used,
 * holds one entry per event. Each entry pairs the event's numeric code with a description and a
 * caption for the value the event carries. A separate static check takes a device type and an
 * event code and answers whether that event applies to that device. The two parts share only the
 * event-code enum, and the check never reads the list; a caller can combine them by casting each
 * entry's integer code back to the enum.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolteRex
{
    /// <summary>
    /// Holds only static members: the event table and the support check. The class itself is not
    /// static, so it can be instantiated, but an instance carries no state of its own.
    /// </summary>
    public class JournalIDMessage
    {
        /// <summary>
        /// One row of the event table. Because this is a value type, reading an element from Ev
        /// gives back a copy. Assigning to that copy's public fields never changes the shared
        /// table. Writing a field directly on an indexer result such as Ev[i]._szMessage = "" does
        /// not compile, because the indexer result is not a variable.
        /// </summary>
        public struct JournalIDMessageStruct
        {
            /// <summary>
            /// The event code is kept as a plain int rather than as the enum, so comparisons
            /// against a JournalIDEventCode need a cast. For example, to find the text for
            /// MIRAJ_ID_EVENT_CODE_LINE_LOST, scan Ev for the entry where _nEventID ==
            /// (int)JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LINE_LOST. That entry's description is
            /// "Потеря телефонной линии" (phone line lost).
            /// </summary>
            public int _nEventID;
            /// <summary>
            /// Russian description of the event, for example "Включение выхода" (output switched
            /// on) or "Значение больше порогового" (value above threshold). The text is not unique
            /// across entries. The entries for SYSTEM_AKB_FAULT and SYSTEM_AKB_UNCHARGE both read
            /// "Разряд АКБ" (battery discharge), so matching on this text alone cannot recover a
            /// single code.
            /// </summary>
            public string _szMessage;
            /// <summary>
            /// Caption for the value carried with the event. For example, "Номер" (number) goes
            /// with output on/off, "Шлейф" (loop) with sensor-loop states, "Ключ" (key) with arming
            /// and disarming, "Напряжение" (voltage) with the battery and 12 V events, and "Адрес"
            /// (address) with RS-485 and expansion-slot events. Entries differ in what they put
            /// here, so code that shows the caption takes it exactly as written in the table.
            /// </summary>
            public string _szDataMessage;

            /// <summary>
            /// The constructor takes the typed enum, so every table row must name a member of
            /// JournalIDEventCode, and it narrows that member to int for storage. Both strings are
            /// stored as passed, with no null check, trimming or other change, so each row's text
            /// is exactly the literal written in Ev.
            /// </summary>
            public JournalIDMessageStruct(JournalIDEventCode nEventID, string szMessage, string szDataMessage)
            {
                // The explicit cast is required because C# has no implicit conversion from an enum
                // to int. After this point the row no longer depends on the enum type, and all
                // later comparisons work on integers.
                _nEventID = (int)nEventID;
                _szMessage = szMessage;
                _szDataMessage = szDataMessage;
            }
        }

        /// <summary>
        /// The whole table, wrapped in a ReadOnlyCollection over an array created inline. No other
        /// reference to that array exists, so the contents cannot change after the static
        /// initializer runs. Add, Remove, Clear or an indexer set through the IList interface throw
        /// NotSupportedException. Rows appear in the order written. Nothing here ties a row's
        /// position to its code value, so a lookup should match on _nEventID rather than index Ev
        /// by code. Since nothing writes to the list after initialization, concurrent readers see
        /// the same fixed content.
        /// </summary>
        public static readonly IList<JournalIDMessageStruct> Ev = new ReadOnlyCollection<JournalIDMessageStruct>(
            new[]
                    {
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_VALUE_LOW, "Значение меньше порогового", ""),                                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_VALUE_HI, "Значение больше порогового", ""),                                             
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_ON, "Включение выхода", "Номер"),                                            
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_POUT_OFF, "Выключение выхода", "Номер"),                                          
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LINE_LOST, "Потеря телефонной линии", ""),                                                
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LINE_RESTORE, "Восстановление телефонной линии", ""),                                     
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ETHERNET_LOST, "Потеря Ethernet линии", ""),                                             
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ETHERNET_RESTORE, "Найдена Ethernet линия", ""),                                          
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_EXCEPTION_FLASH, "Сбой флэш-памяти", ""),                                                 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_DEVICE_LINK_LOST, "Потеря связи с основным устройством", ""),                             
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_DEVICE_LINK_RESTORE, "Восстановление связи с основным устройством", "" ),                 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_JUMP_TO_SIM1, "Переход на SIM1", ""),                                                    
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_JUMP_TO_SIM2, "Переход на SIM2", ""),                                                    
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LOAD_FACTORY_SETTINGS, "Загрузка заводских настроек", ""),                               
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_UNKNOWN_KEY, "Запрещенный электронный ключ", "Номер"),                                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ACCOUNT_BALANCE_SIM1, "Баланс счета SIM1", "Остаток"),                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ACCOUNT_BALANCE_SIM2, "Баланс счета SIM2", "Остаток"),                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_RESTART, "Произведен рестарт устройства", "Причина"),                                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_REUSE, "Произведено перевзятие", ""),                                                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TEST, "Тест канала связи", ""),                                                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_READ_KEY, "Считан зарегистрированный электронный ключ", ""),                            
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_FAIL_SIM1, "Неисправность сотовой сети 1", "Код неисправности"),                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_FAIL_SIM2, "Неисправность сотовой сети 2", "Код неисправности"),                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_UNKNOWN_PASSWORD, "Неизвестный код доступа", "Код"),                                      
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_EVENT_LOG_CLEARED, "Очищен журнал событий", ""),                                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_SUPPRESSION, "Возможное подавление сотового канала связи", ""),                    
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_NORMAL_SUPPRESSION, "Восстановление канала после возможного подавления", ""),            
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_OFF, "Отключение питания", ""),                                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ANTENNA_EXT, "Подключена внешняя антенна", ""),                                         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ANTENNA_INT, "Подключена внутренняя антенна", ""),                                       
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_RF_SUPPRESS, "Подавление радио канала", ""),                                             
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_RF_SUPPRESS_NORM, "Восстановление после подавления радио канала", ""),                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_PHONE_SIM1, "Номер телефона основной сети", " "),                                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_PHONE_SIM2, "Номер телефона резервной сети", " "),                                       
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_IMEI_GSM, "IMEI GSM модема", ""),                                               
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NOTDEFINE, "            ", "Шлейф"),                                                 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_SHORT_CIRCUIT, "Снят, короткое замыкание", "Шлейф"),                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_GAP, "Снят, обрыв", "Шлейф"),                                               
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL, "Норма", "Шлейф"),                                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NOTDEFINE, "Тревога", "Шлейф"),                                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_SHORT_CIRCUIT, "Тревога, короткое замыкание", "Шлейф"),                 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_GAP, "Тревога, обрыв", "Шлейф"),                                       
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NORMAL, "Тревога, готов к постановке", "Шлейф"),                      
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_READY, "Снят, готов к постановке", "Шлейф"),                          
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_ON_GUARD, "На охране, норма", "Шлейф"),                              
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FAULTINESS, "Неисправность пожарного ШС", "Шлейф"),                     
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_ATTENTION, "Внимание пожарного ШС", "Шлейф"),                          
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FIRE, "Пожар", "Шлейф"),                                              
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_FAULTINESS_SENSOR, "Неисправность ШС", "Шлейф"),                      
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_WAIT_FOR, "Задержка постановки", "Шлейф"),                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_OFF_GUARD, "Снят с охраны", "Шлейф"),                                 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_OFF_GUARD, "Снятие с охраны", "Ключ"),                                                    
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD, "Взятие под охрану", "Ключ"),                                                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_MODE_CONTROL_WIRE_FAULTNESS, "Неисправность линии управления <Лампа РЕЖИМ>", ""), 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIREN_CONTROL_WIRE_FAULTNESS, "Неисправность линии управления <СИРЕНА>", ""),            
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_STATUS_CONTROL_WIRE_FAULTNESS, "Неисправность линии управления <Лампа НЕИСПРАВНОСТЬ>", ""),                       
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_READER_WIRE_FAULTNESS, "Неисправность линии <СЧИТЫВАТЕЛЬ>", ""),                         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_MODE_CONTROL_WIRE_NORMAL, "Норма линии управления <Лампа РЕЖИМ>", ""),             
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIREN_CONTROL_WIRE_NORMAL, "Норма линии управления <СИРЕНА>", ""),                        
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_LAMP_STATUS_CONTROL_WIRE_NORMAL, "Норма линии управления <Лампа НЕИСПРАВНОСТЬ>", ""),       
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_READER_WIRE_NORMAL, "Норма линии <СЧИТЫВАТЕЛЬ>", ""),                                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_START_ON_GUARD_PROCESS, "Запущен процесс постановки на охрану", ""),                   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS, "Неисправность линии управления", "Номер линии"),          
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_SHORT_CIRCUIT, "Неисправность линии управления (короткое замыкание)", "Номер линии"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_GAP, "Неисправность линии управления (обрыв)", "Номер линии"),                                
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL, "Линия управления в норме", "Номер линии"),                                  
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TM_LINE_FAULTINESS_SHORT_CIRCUIT, "Неисправность линии <СЧИТЫВАТЕЛЬ> (короткое замыкание)", "Номер линии"),                           
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TM_LINE_FAULTINESS_GAP, "Неисправность линии <СЧИТЫВАТЕЛЬ> (обрыв)", "Номер линии"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL_ALL, "Все линии контроля в норме", "Номер линии"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_SHORT_CIRCUIT, "Неисправность шлейфа (короткое замыкание)", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_GAP, "Неисправность шлейфа (обрыв)", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_SHORT_CIRCUIT, "Невзятие шлейфа (короткое замыкание)", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_GAP, "Невзятие шлейфа (обрыв)", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR, "Невзятие шлейфа", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_RESTORE, "Восстановление после тревоги", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTNESS_RESTORE, "Восстановление после неисправности", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_OFF_GUARD_UNDER, "Снятие с охраны(под принуждением)", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD_UNDER, "Постановка на охрану(под принуждением)", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD_WITHOUT_RESET, "Постановка на охрану без сброса шлейфов", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_SHORT_CIRCUIT, "Тихая тревога, короткое замыкание", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_GAP, "Тихая тревога, обрыв", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_NORMAL, "Тихая тревога", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_ATTENTION, "Норма после Внимание", "Шлейф"), 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_FIRE, "Норма после Пожар", "Шлейф"), 
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FIRE_AFTER_ATTENTION, "Пожар после Внимание", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ON_GUARD_AFTER_RETAKING, "Постановка после Перевзять", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_ALARM, "Тревога, тревожная кнопка", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_NORMAL, "Восстановление, тревожная кнопка", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_ALARM_BUTTON_NORMAL_AFTER_ERROR, "Восстановление тревожной кнопки после невзятия", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_TAMPER_NORM, "Датчик - Тампер норма", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_TAMPER_FAULT, "Датчик - Тампер авария", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_PRIM_POWER_NORM, "Датчик - Основное питание норма", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_PRIM_POWER_FAULT, "Датчик - Основное питание авария", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_SEC_POWER_NORM, "Датчик - Резервное питание норма", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_SEC_POWER_FAULT, "Датчик - Резервное питание авария", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_LINK_ALARM, "Датчик - Потеря связи", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_LINK_RESTORE, "Датчик - Восстановление связи", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_LINK_OFF_FAULT, "Датчик - Потеря связи (снят с охраны)", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_LINK_OFF_NORM, "Датчик - Восстановление связи (снят с охраны)", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_EXCHANGE_NORM, "Норма после попытки подмены", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_EXCHANGE_FAULT, "Попытка подмены", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_TOTAL_FAULT_NORM, "Норма после общей неисправности", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_TOTAL_FAULT_FAULT, "Общая неисправность", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_FIRMWARE_UPDATED, "Датчик - Обновлено ПО", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_WATER_LEAKAGE_ALARM, "Тревога, утечка воды", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_WATER_LEAKAGE_RESTORE, "Восстановление, утечка воды", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_GAS_DETECTED_ALARM, "Тревога, утечка газа", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_GAS_DETECTED_RESTORE, "Восстановление, утечка газа", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_EMERG_ALARM, "Тревога, аварийный датчик", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_EMERG_RESTORE, "Восстановление, аварийный датчик", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_ALARM, "Тревога вход <Пожар>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_NORM, "Норма вход <Пожар>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_SHORT, "КЗ вход <Пожар>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_BREAK, "Обрыв вход <Пожар>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_ALARM, "Тревога вход <Неисправность>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_NORM, "Норма вход <Неисправность>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_SHORT, "КЗ вход <Неисправность>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_BREAK, "Обрыв вход <Неисправность>", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_PRE_ALARM, "Задержанная тревога", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_NIGHT_ON, "Включен ночной режим", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_NIGHT_OFF, "Выключен ночной режим", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_FIRE_1, "Пожар 1", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_FIRE_2, "Пожар 2", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_NORMAL_AFTER_FIRE_1, "Норма после Пожар 1", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_NORMAL_AFTER_FIRE_2, "Норма после Пожар 2", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_PRESS_BUTTON_ALARM_QUIET, "Тихая тревога, тревожная кнопка", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_MODE_ON_ERROR, "Ошибка постановки на охрану", "Ключ"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_FAULT, "Авария 220В", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_NORMAL, "Норма 220В", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_FAULT, "Авария RS-485", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_NORMAL, "Норма RS-485", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FAULT, "Разряд АКБ", "Напряжение"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_NORMAL, "Норма АКБ", "Напряжение"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_TAMPER_FAULT, "Вскрыт тампер", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_TAMPER_NORMAL, "Тампер в норме", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_12V_FAULT, "Потеря питания 12В", "Напряжение"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_12V_NORMAL, "Питание 12В в норме", "Напряжение"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_PARTITION_FAULT, "Авария RS-485 раздела", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RS485_PARTITION_NORMAL, "Норма RS-485 раздела", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RECEIVE_CONTROL_COMMAND_IMPULSE, "Получена команда управления выходом (импульс)", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RECEIVE_CONTROL_COMMAND_TRIGGER, "Получена команда управления выходом (триггер)", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_FAULT, "Авария основного источника питания", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_FAULT, "Авария резервного источника питания", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_NORMAL, "Норма основного источника питания", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_NORMAL, "Норма резервного источника питания", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_UPDATE_SOFTWARE, "Обновление ПО", "Версия"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_CONFIG_MODE, "Выполнен вход в режим локального конфигурирования", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_ON, "Включение технологического шлейфа", "Номер"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_OFF, "Выключение технологического шлейфа", "Номер"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_PIN_FAULT, "Авария технологического шлейфа", "Номер"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FORCE_CHARGE, "Быстрый заряд АКБ", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_SLOW_CHARGE, "Тонкоструйный заряд АКБ", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_UNCHARGE, "Разряд АКБ", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_CHARGE_PROCESS, "Процесс ТКЦ", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_SLOT_FAULT, "Авария устройства 'Слот расширения'", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_SLOT_NORMAL, "Норма устройства 'Слот расширения'", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_INCORRECT_SMS, "Неизвестный формат SMS", "SMS"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_TECNOLOGY, "Норма технологического ШС", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_TECNOLOGY, "Тревога технологического ШС", "Шлейф"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_LOCAL_CONFIGURE_EXIT, "Выход из локального конфигурирования", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_RIP_FAULT, "220В - Авария РИП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_RIP_NORM, "220В - Норма РИП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_BIRP_SP_NORM, "Норма выходного напряжения БИРП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_BIRP_SP_FAULT, "Авария выходного напряжения БИРП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_BIRP_AKB_NORM, "Норма АКБ БИРП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_BIRP_AKB_FAULT, "Авария АКБ БИРП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_BIRP_220_NORM, "Норма сети 220В БИРП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_BIRP_220_FAULT, "Авария сети 220В БИРП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_CTRL_RIP_FAULT, "Авария Контроль РИП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_CTRL_RIP_NORM, "Норма Контроль РИП", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CID_TRANSIT, "Событие с данными Contact ID", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_UPDATE_SOFT_EX_ERR, "Ошибка обновления ПО в подчиненном устройстве", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SCE_USER, "Пользовательское событие сценария", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SCE_ACT_START, "Запуск сценария", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC, "Событие Cтрелец", "Событие"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_FAULT, "Обобщенная неисправность", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_FAULT, "Основное питание (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_FAULT, "Основное питание (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_RESERV_POWER_NORMAL, "Резервное питание (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_RESERV_POWER_FAULT, "Резервное питание (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CONNECT_NORMAL, "Отсуствие связи (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CONNECT_FAULT, "Отсуствие связи (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_DUST_CHAMBER, "Запыление дымовой камеры", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EXTERN_NOISE_FALSE, "Внешняя помеха (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EXTERN_NOISE_TRUE, "Внешняя помеха (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_DISCHARGE_AKB_NORMAL, "Разряд АКБ (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_DISCHARGE_AKB_FAULT, "Разряд АКБ (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_AKB_NORMAL, "Несправность АКБ (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_AKB_FAULT, "Несправность АКБ (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_PRESENT, "Отсутсвие основного питания (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MAIN_POWER_ABSENT, "Отсутсвие основного питания (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_POWER_ON_PP, "Включение питания PP", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_POWER_ON_DEVICE, "Включение питания коммуникационного устройства", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_GROUP_RELAY_OFF_NORM, "Отключение групп исполнительных устройств (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_GROUP_RELAY_OFF_FAULT, "Отключение групп исполнительных устройств (сработка)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_SOUND_ALARM_OFF, "Запуск блока звукового оповещателя (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_SOUND_ALARM_ON, "Запуск блока звукового оповещателя (сработка)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CRACK_CASEAGE_OFF, "Взлом корпуса (восстановление)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CRACK_CASEAGE_ON, "Взлом корпуса (тревога)", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CODE_FITTING, "Подбор кода", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_CHILD_DEVICE_CHANGE, "Попытка подмены дочернего устройства", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_PP_CHANGE, "Попытка подмены PP", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_MANAGE_REMOTE_DEVICE, "Несанкционированное управление удаленным устройством", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_SYSTEM_DEVICE_CHANGE, "Попытка подмены системного устройства", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_RESET_FIRE_AND_FAULT, "Сброс пожаров и неисправностей", "Адрес"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EVENT_ALARM, "Тревожное событие 'Стрелец'", "Пакет"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_STRELEC_EVENT_WARNING, "Системное событие 'Стрелец'", "Пакет"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_TURN_OFF_IGNITION, "Выключено зажигание", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_TURN_ON_IGNITION, "Включено зажигание", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_GUARD_OFF, "Снятие с охраны штатной сигнализацией", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_GUARD_OFF_ALARM, "Превышен интервал ожидания снятия с охраны", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_DELAY_ALARM, "Превышен интервал ожидания", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_ALARM, "Тревога штатной сигнализации", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_NORMALIZE, "Восстановление штатной сигнализации", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_NORMALIZE_AFTER_ERROR, "Восстановление штатной сигнализации после неисправности", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_GUARD_ON_FAIL, "Невзятие штатной сигнализации", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_HAULAGE_ON, "Начало буксировки", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_GPS_HAULAGE_OFF, "Окончание буксировки", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TOTAL_ALARM, "Общая тревога", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_TOTAL_NORMAL, "Общая норма", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_SEARCH_NET, "Поиск сети", "Номер сети"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_FOUND_NET, "Найдена сеть", "Номер сети"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_HW_MODEM_ERROR, "Аппаратная ошибка модема", "Номер сети"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_REGULAR_SEARCH_NET, "Регулярный поиск сети", "Номер сети"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_RETURN_NET, "Возврат на сеть", "Номер сети"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_INTERNET, "Дозвон до ISP", "Номер сети"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_PPP, "Открытие PPP", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_PPP, "Закрытие PPP", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_TCP, "Открытие TCP", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_TCP, "Закрытие TCP", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_VOICE, "Дозвон VOICE", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DIAL_DATA, "Дозвон DATA", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_SEND_SMS, "Отправка SMS", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_INCOMING_RING, "Входящий вызов", "Тип вызова"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_INCOMING_RING_INFO, "Идентификация входящего вызова", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_HANG_UP, "Поднятие трубки", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_HANG_DOWN, "Отбой соединения", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_COMAMND_MODE, "Переход в режим команд", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DATA_MODE, "Переход в режим данных", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_READ_SMS, "Чтение SMS", "Индекс SMS в телефоне"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_DELETE_SMS, "Удаление SMS", "Индекс SMS в телефоне"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_START_SENDING, "Начало доставки событий", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_STOP_SENDING, "Окончание доставки событий", "Интервал времени следующей попытки (сек)"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_VOICE_TEST_START, "Начало тест VOICE", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_VOICE_TEST_STOP, "Окончание тест VOICE", "Интервал времени следующей попытки (сек)"),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_INTERNET_TEST_ERROR, "Неуспех теста MI", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_OPEN_DATA_CONNECTION, "Установлено DATA соединение", ""),         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CLOSE_TCP_CONNECTION, "Разорвано TCP-соединение", ""),         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_MAIN_IP_RETURN, "Возврат на основной IP", ""),         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_TIMEOUT_GPRS_ACTIVITY, "Истекло время активности GPRS на текущей сети", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIB_MOTION_START, "Начало движения", ""),         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIB_MOTION_STOP, "Движение прекращено", ""),         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SIB_MOTION_UNDEFINED, "Движение неопределено (потеря спутников)", ""),
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_NO_SIM_CARDS, "Нет SIM-карт", ""),         
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_SIM_PRESENT, "Есть SIM-карта", "SIM"),   
                        new JournalIDMessageStruct(JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SERVICE_CH_LINK, "Статус канала", ""),   
                    });

        /// <summary>
        /// Answers whether device type typDevice can report event ev. The method only ever returns
        /// false for events it names explicitly; anything it does not name returns true. That
        /// covers events absent from every list and device types absent from every case. It decides
        /// in two stages: first a fixed set of eight input events regardless of device, then a
        /// switch that sorts devices into three groups. For example,
        /// MIRAJ_ID_EVENT_CODE_SENSOR_FIRE_2 is never named, so it returns true for every device
        /// type.
        /// </summary>
        public static bool IsEventSupportedByDevice(MirevelDeviceTyp typDevice, JournalIDEventCode ev)
        {
            // Decides the eight events for the <Пожар> (fire) and <Неисправность> (fault) inputs,
            // covering alarm, normal, short and break for each. This runs before the switch, for
            // every device type including those in no case. It returns true only for the single
            // device type compared in the return, and false for all others. The check must stay
            // above the switch. That device type also sits in the second group, which returns true
            // without looking at ev, so moving this check below would let every type in that group
            // report these eight events. Example: a fire-input short on any third-group device
            // returns false here.
            if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_ALARM ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_NORM ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_SHORT ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FIRE_BREAK ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_ALARM ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_NORM ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_SHORT ||
                ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SHLEIF_IN_FAULT_BREAK
                )
                return typDevice == MirevelDeviceTyp.STEMAX_TX440 ? true : false;

            // Sorts the device into one of three groups, each ending in its own return. A device
            // type not listed in any case skips the switch and reaches the final return true. The
            // second group ignores ev entirely. The first and third groups walk a list of
            // exclusions, returning false at the first match and true after the last.
            switch (typDevice)
            {
                // The first group, three device types sharing one body. It rejects 21 events: fire
                // after attention, first-stage fire and its restore, attention and its restore,
                // and loop fault short, gap and restore. It also rejects control-line short, gap
                // and normal, plus the fault and normal pairs for 220 V, main power, battery,
                // reserve power and RIP. Every other event, including the eight input events this
                // group already lost above, is settled by these checks or by the return true at
                // the end.
                case MirevelDeviceTyp.STEMAX_SX810:
                case MirevelDeviceTyp.STEMAX_SX812:
                case MirevelDeviceTyp.STEMAX_SX820:
                    // Only the first-stage fire events are excluded here. SENSOR_FIRE_2 and
                    // SENSOR_NORMAL_AFTER_FIRE_2 are not in this list, so a device in this group
                    // gets true for them and false for SENSOR_FIRE_1.
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FIRE_AFTER_ATTENTION) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_FIRE_1) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_NORMAL_AFTER_FIRE_1) return false;
                    // The attention alarm is rejected for all three types in this group without
                    // exception. In the third group, by contrast, two device types keep it.
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_ATTENTION) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_ATTENTION) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_SHORT_CIRCUIT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_GAP) return false;
                    // This group rejects the loop-fault restore together with the short and gap
                    // faults. The third group rejects only the short and gap faults, so there
                    // SENSOR_STATE_FAULTNESS_RESTORE returns true while here it returns false.
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTNESS_RESTORE) return false;
                    // Only the short, gap and normal control-line states are excluded. The plain
                    // CONTROL_LINE_STATE_FAULTINESS, CONTROL_LINE_STATE_NORMAL_ALL and the
                    // reader-line TM_LINE short and gap events are not named, so they return true
                    // for this group.
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_SHORT_CIRCUIT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_GAP) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL) return false;
                    // The power events are rejected as fault/normal pairs, with both halves of
                    // each pair listed. Other power-related pairs are not named and stay true,
                    // such as SYSTEM_12V_FAULT and SYSTEM_12V_NORMAL, the BIRP events and
                    // POWER_CTRL_RIP_FAULT and POWER_CTRL_RIP_NORM. So a first-group device with
                    // SYSTEM_12V_FAULT gets true, while with SYSTEM_220V_FAULT it gets false.
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_FAULT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_NORMAL) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_FAULT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_NORMAL) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FAULT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_NORMAL) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_FAULT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_NORMAL) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_RIP_FAULT) return false;
                    if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_RIP_NORM) return false;
                    // Reached for every event not matched by the checks above, so any code not
                    // named in this group's list or in the input-event test is reported as
                    // supported.
                    return true;

                // The second group, nine device types. Every event returns true here, because ev
                // is not examined. One of these types is also the type favoured by the input-event
                // check, so it supports every event. The other eight still get false for the eight
                // input events, because that check already returned before the switch. Example:
                // SYSTEM_220V_FAULT on any device in this group returns true.
                case MirevelDeviceTyp.STEMAX_MX810:
                case MirevelDeviceTyp.STEMAX_TX440:
                case MirevelDeviceTyp.STEMAX_ESP:
                case MirevelDeviceTyp.Mirag_M8_04:
                case MirevelDeviceTyp.STEMAX_MX820:
                case MirevelDeviceTyp.STEMAX_MX840:
                case MirevelDeviceTyp.STEMAX_FX810:
                case MirevelDeviceTyp.STEMAX_FX410:
                case MirevelDeviceTyp.STEMAX_FX210:
                    return true;

                // The third group, ten device types sharing one braced body; the braces add no
                // locals. Its exclusion list resembles the first group's, with these differences.
                // It also rejects ALARM_NOTDEFINE, MUTE_ALARM_NORMAL and the short and gap arming
                // failures. It does not reject the loop-fault restore. It lets two of its own
                // types keep the attention alarm.
                case MirevelDeviceTyp.STEMAX_SX400:
                case MirevelDeviceTyp.STEMAX_SX410:
                case MirevelDeviceTyp.STEMAX_SX510:
                case MirevelDeviceTyp.Mirag_S4:
                case MirevelDeviceTyp.LiviSmartHub:
                case MirevelDeviceTyp.LiviSmartHub4G:
                case MirevelDeviceTyp.STEMAX_RX410:
                case MirevelDeviceTyp.Mirag_A4_04:
                case MirevelDeviceTyp.Mirag_A8_04:
                case MirevelDeviceTyp.Mirag_A8_05:
                    {
                        // These three first-stage fire exclusions match the first group's. As
                        // there, the second-stage fire events are not named and return true.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FIRE_AFTER_ATTENTION) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_FIRE_1) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_NORMAL_AFTER_FIRE_1) return false;
                        // The only test in this group whose answer depends on which device
                        // matched. Because ten case labels share this body, typDevice is checked
                        // again inside it. The two types named below get true for the attention
                        // alarm, and the other eight get false. The next check,
                        // NORMAL_AFTER_ATTENTION, has no such exception and returns false for all
                        // ten. So one of those two types gets true for the attention alarm and
                        // false for normal-after-attention.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_ATTENTION)
                        {
                            if (typDevice == MirevelDeviceTyp.Mirag_A8_04 || typDevice == MirevelDeviceTyp.Mirag_A8_05)
                                return true;
                            return false;
                        }
                        // This applies to all ten types in the group, including the two that keep
                        // the attention alarm just above.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_NORMAL_AFTER_ATTENTION) return false;
                        // Only the undefined-state alarm and the plain silent alarm are rejected.
                        // The alarm short and gap variants and the silent-alarm short and gap
                        // variants are not named, so they return true here. The first group
                        // rejects neither of these two events.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ALARM_NOTDEFINE) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_MUTE_ALARM_NORMAL) return false;
                        // The loop short and gap faults are rejected, but
                        // SENSOR_STATE_FAULTNESS_RESTORE is not in this block. It therefore
                        // returns true for this group, while the first group returns false for it.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_SHORT_CIRCUIT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_FAULTINESS_GAP) return false;
                        // Arming-failure detail by short or gap is rejected only in this group.
                        // The plain SENSOR_STATE_ON_GUARD_ERROR is not named and stays true. The
                        // first group lists none of the three, so it returns true for all of them.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_SHORT_CIRCUIT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SENSOR_STATE_ON_GUARD_ERROR_GAP) return false;
                        // These are the same three control-line exclusions as the first group's.
                        // The generic line fault, the all-lines-normal event and the reader-line
                        // events are again left as supported.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_SHORT_CIRCUIT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_FAULTINESS_GAP) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_CONTROL_LINE_STATE_NORMAL) return false;
                        // The ten power exclusions repeat the first group's list event for event.
                        // The two lists are separate copies, so a change must be made in both for
                        // the groups to keep matching.
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_FAULT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_220V_NORMAL) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_FAULT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_MAIN_POWER_NORMAL) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_FAULT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_AKB_NORMAL) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_FAULT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_SYSTEM_RESERVE_POWER_NORMAL) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_RIP_FAULT) return false;
                        if (ev == JournalIDEventCode.MIRAJ_ID_EVENT_CODE_POWER_RIP_NORM) return false;
                        // Reached for every event not rejected above. Example: SENSOR_FIRE_2 or
                        // SENSOR_STATE_FAULTNESS_RESTORE on any of the ten types returns true.
                        return true;
                    }
            }
            // The result for device types outside all three case groups: every event is supported
            // except the eight input events already refused before the switch. Example: an
            // unlisted type with SYSTEM_AKB_FAULT gets true, and the same type with
            // SHLEIF_IN_FIRE_ALARM gets false.
            return true;
        }
    }


}
