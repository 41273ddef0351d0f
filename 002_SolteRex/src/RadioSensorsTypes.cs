/*
 * Maps a radio sensor's clver and info codes to a RadioSensor carrying a type and a display title.
 * The lookup table is chosen by the receiving device (DeviceBlockDvnBase). An Astra device type
 * selects ListAstraM; otherwise the protocol selects ListLivi, ListLeo, or ListTalralia for any
 * other protocol. Matches come back as new RadioSensor objects, flagged and given a prefixed title
 * when the device's hardware or firmware cannot use that sensor. Talralia-side codes with no entry
 * are described from the high nibbles of the two codes. Titles and fallback text come from WPF
 * application resources, so Application.Current and those resource keys must exist.
 */
using System.Collections.Generic;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// The tables below are public static mutable lists shared by every caller. Lookups match both
    /// ClVer and Info by a linear scan, and the first match wins.
    /// </summary>
    public static class RadioSensorsTypes
    {
        /// <summary>
        /// Получить тип и описание радиодатчика
        /// </summary>
        /// <param name="clver"></param>
        /// <param name="info"></param>
        /// <param name="blockDvn"></param>
        /// <returns></returns>
        public static RadioSensor GetRadioSensorsByType(int clver, int info, DeviceBlockDvnBase blockDvn)
        {
            // A null device gives the generic unknown result with codes 0 and 0. Every unmatched
            // path uses this same shape, except the nibble fallback at the end.
            if ( blockDvn == null ) { return new RadioSensor(RadioSensorTyp.Unknow, 0, 0, Application.Current.FindResource("liviUnk").ToString()); }

            RadioSensor result;

            // Astra is chosen by device type before the protocol is examined, so an Astra device
            // uses ListAstraM whatever its Proto is.
            if ( blockDvn.TypDevice == MirevelDeviceTyp.Stemax_TR_Astra )
            {
                // Протокол Астра-М
                foreach ( RadioSensor rs in ListAstraM )
                {
                    // Returns a new object, so changing the result does not touch the table. Every
                    // ListAstraM entry has ClVer 0, so any nonzero clver ends at the unknown
                    // result below, while clver 0 with info 0 matches the empty-title head entry.
                    if ( rs.ClVer == clver && rs.Info == info ) { result = new RadioSensor(rs.Typ, rs.ClVer, rs.Info, rs.Title); return result; }
                }
                return new RadioSensor(RadioSensorTyp.Unknow, 0, 0, Application.Current.FindResource("liviUnk").ToString());
            }
            else
            {
                if ( blockDvn.Proto == MirevelProto.Livi )
                {
                    // Протокол Livi
                    foreach ( RadioSensor rs in ListLivi )
                    {
                        // Every ListLivi entry has ClVer 0, so only clver 0 can match. Clver 0
                        // with info 0 matches the head entry, which gets no title and no flag and
                        // returns an empty title.
                        if ( rs.ClVer != clver || rs.Info != info ) { continue; }
                        // Если подходит, то задать заголовок
                        if ( rs.Info == 4096 ) { rs.Title = Application.Current.FindResource("liviMS").ToString(); }
                        // These assignments write the resource text into the shared ListLivi entry
                        // itself, replacing the Attributes.ToText title for every later caller.
                        // The result built below takes that text.
                        if ( rs.Info == 4097 ) { rs.Title = Application.Current.FindResource("liviCS").ToString(); }
                        if ( rs.Info == 4609 ) { rs.Title = Application.Current.FindResource("liviCS2").ToString(); }
                        if ( rs.Info == 4098 ) { rs.Title = Application.Current.FindResource("liviFS").ToString(); }
                        if ( rs.Info == 4354 ) { rs.Title = Application.Current.FindResource("liviFS2").ToString(); }
                        if ( rs.Info == 4099 ) { rs.Title = Application.Current.FindResource("liviLS").ToString(); }
                        if ( rs.Info == 4100 ) { rs.Title = Application.Current.FindResource("liviRC").ToString(); }
                        if ( rs.Info == 4101 ) { rs.Title = Application.Current.FindResource("liviSocket").ToString(); }
                        // The plain RFID code 4102 and the tamper variant 4358 share one title.
                        // Only the firmware gate below treats them differently, since 4358 alone
                        // needs IsLivi3.
                        if ( rs.Info == 4102 || rs.Info == 4358 ) { rs.Title = Application.Current.FindResource("liviRfid").ToString(); }
                        if ( rs.Info == 4103 ) { rs.Title = Application.Current.FindResource("liviKeyFob").ToString(); }
                        if ( rs.Info == 4104 ) { rs.Title = Application.Current.FindResource("liviGS").ToString(); }
                        if ( rs.Info == 4105 ) { rs.Title = Application.Current.FindResource("liviSiren").ToString(); }
                        if ( rs.Info == 4110 ) { rs.Title = Application.Current.FindResource("liviVS").ToString(); }
                        if ( rs.Info == 4366 ) { rs.Title = Application.Current.FindResource("liviVS2").ToString(); }
                        if ( rs.Info == 4357 ) { rs.Title = Application.Current.FindResource("liviRelay").ToString(); }
                        if ( rs.Info == 61445 ) { rs.Title = Application.Current.FindResource("liviRtr").ToString(); }
                        if ( rs.Info == 61701 ) { rs.Title = Application.Current.FindResource("liviRtr2").ToString(); }
                        if ( rs.Info == 4109 ) { rs.Title = Application.Current.FindResource("liviTS").ToString(); }
                        if ( rs.Info == 4112 ) { rs.Title = Application.Current.FindResource("liviHTS").ToString(); }
                        if ( rs.Info == 4613 ) { rs.Title = Application.Current.FindResource("liviRelay2").ToString(); }
                        if ( rs.Info == 4352 ) { rs.Title = Application.Current.FindResource("liviMSW").ToString(); }
                        if ( rs.Info == 4111 ) { rs.Title = Application.Current.FindResource("liviUS").ToString(); }
                        if ( rs.Info == 4117 ) { rs.Title = Application.Current.FindResource("liviKD").ToString(); }
                        if ( rs.Info == 4118 ) { rs.Title = Application.Current.FindResource("liviRLC").ToString(); }
                        if ( rs.Info == 4353 ) { rs.Title = Application.Current.FindResource("liviCSM").ToString(); }

                        // Задать результат
                        result = new RadioSensor(rs.Typ, rs.ClVer, rs.Info, rs.Title);
                        // The gates form one else-if chain keyed by Info, so at most one applies,
                        // and codes not named in it, such as 4096 or 4105, are never flagged. Each
                        // gate needs the device to report a given level from IsLivi2 to IsLivi8.
                        // Code 4100 is flagged as unsupported by hardware on every device.
                        if ( rs.Info == 4101 ) // Умная розетка
                        {
                            if ( !blockDvn.IsLivi2 ) { result.IsNotSupportedByFirmware = true; }
                        }
                        else if ( rs.Info == 4103 || rs.Info == 4110 || rs.Info == 4357 || rs.Info == 4358 || rs.Info == 4104 || rs.Info == 4613 || rs.Info == 4352 ) // Связь с брелком 2, МС комб, Реле, Реле тампер, Датчик разводящих линий. Добавлены для Max+.
                        {
                            if ( !blockDvn.IsLivi3 ) { result.IsNotSupportedByFirmware = true; }
                        }
                        else if ( rs.Info == 61445 || rs.Info == 4111 ) // Модуль ретрансляции 1, Датчик вибрации Livi-US
                        {
                            if ( !blockDvn.IsLivi4 ) { result.IsNotSupportedByFirmware = true; }
                        }
                        else if ( rs.Info == 4100 )// САРЭ-3
                        {
                            result.IsNotSupportedByHardware = true;
                        }
                        else if ( rs.Info == 61701 || rs.Info == 4117 || rs.Info == 4118 ) // Модуль ретрансляции 2, Кнопка двусторонняя,Реле Livi-RLC
                        {
                            if ( !blockDvn.IsLivi5 ) { result.IsNotSupportedByFirmware = true; }
                        }
                        else if ( rs.Info == 4354 || rs.Info == 4366 || rs.Info == 4609 ) // ФС-302Р, ВС-411РК', 'Модуль ДПЛС, '//Добавлены для Max+.
                        {
                            if ( !blockDvn.IsLivi7 ) { result.IsNotSupportedByFirmware = true; }
                        }
                        else if ( rs.Info == 4109 || rs.Info == 4112 ) // Датчик температуры, 'Волчок Livi-HTS'
                        {
                            if ( !blockDvn.IsLivi8 ) { result.IsNotSupportedByFirmware = true; }
                        }


                        // Задать заголовок ошибки
                        if ( result.IsNotSupportedByHardware )
                        {
                            // Hardware is tested first, so it wins if both flags were set. Its
                            // prefix is joined with a colon and space, the firmware prefix with a
                            // single space. Example: code 4111 on a device whose IsLivi4 is false
                            // returns the liviNotSuppByFw text, a space, then the liviUS title.
                            result.Title = Application.Current.FindResource("liviNotSuppByHw").ToString() + ": " + rs.Title;
                        }
                        else if ( result.IsNotSupportedByFirmware )
                        {
                            result.Title = Application.Current.FindResource("liviNotSuppByFw").ToString() + " " + rs.Title;
                        }

                        // Returns on the first match, so a code listed twice would only ever use
                        // its earliest entry.
                        return result;
                    }
                    // Livi never falls through to the Leo or Talralia lookups. An unmatched Livi
                    // code is reported as unknown here.
                    return new RadioSensor(RadioSensorTyp.Unknow, 0, 0, Application.Current.FindResource("liviUnk").ToString());
                }
            }

            // Reached only when the device is not Astra and the protocol is not Livi. Any protocol
            // other than Leo is treated as Talralia.
            if ( blockDvn.Proto == MirevelProto.Leo )
            {
                // Протокол Лео
                foreach ( RadioSensor rs in ListLeo )
                {
                    // Every ListLeo entry has ClVer 0, and Leo results get no support checks or
                    // title prefixes.
                    if ( rs.ClVer == clver && rs.Info == info ) { result = new RadioSensor(rs.Typ, rs.ClVer, rs.Info, rs.Title); return result; }
                }
                return new RadioSensor(RadioSensorTyp.Unknow, 0, 0, Application.Current.FindResource("liviUnk").ToString());
            }

            // Протокол Риэлта
            foreach ( RadioSensor rs in ListTalralia )
            {
                // The first entry with both codes equal wins. The 0/0 entry at the head of
                // ListTalralia means clver 0 with info 0 returns an empty title rather than the
                // generic fallback.
                if ( rs.ClVer != clver || rs.Info != info ) { continue; }

                // Найдено событие из списка
                RadioSensor radioSensor = new RadioSensor(rs.Typ, rs.ClVer, rs.Info, rs.Title);
                // These two sensors need firmware that reports IsTalralia4.
                if ( rs.ClVer == 33 && rs.Info == 65 && !blockDvn.IsTalralia4 ) { radioSensor.IsNotSupportedByFirmware = true; }
                if ( rs.ClVer == 17 && rs.Info == 133 && !blockDvn.IsTalralia4 ) { radioSensor.IsNotSupportedByFirmware = true; }
                // The RFID reader (153/1) is allowed only on the listed device types, each with
                // its own IsVerBelow threshold. The threshold is tested only when IsVerKnown is
                // true, so a device with unknown version is not flagged. Any other device type
                // gets the hardware flag. Example: a Mirag_A8_03 for which IsVerBelow(1, 2, 1) is
                // true is flagged as unsupported by firmware.
                if ( rs.ClVer == 153 && rs.Info == 1 )
                {
                    if ( blockDvn.TypDevice == MirevelDeviceTyp.Mirag_TR_433L )
                    {
                        // Mirag_TR_433L
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(1, 0, 0) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else if ( blockDvn.TypDevice == MirevelDeviceTyp.STEMAX_SX810 || blockDvn.TypDevice == MirevelDeviceTyp.STEMAX_SX820 )
                    {
                        // STEMAX_SX810, STEMAX_SX820
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(0, 0, 1) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else if ( blockDvn.TypDevice == MirevelDeviceTyp.Mirag_A8_03 )
                    {
                        // Mirag_A8_03
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(1, 2, 1) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else if ( blockDvn.TypDevice == MirevelDeviceTyp.Mirag_AXR_01 )
                    {
                        // Mirag_AXR_01
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(1, 4, 1) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else if ( blockDvn.TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 )
                    {
                        // Mirag_GE_RX4_02
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(1, 5, 1) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else
                    {
                        radioSensor.IsNotSupportedByHardware = true;
                    }
                }
                // The keypad pair 50/53 is allowed only on STEMAX_SX810 and STEMAX_SX820, each
                // with its own version threshold. Every other device type gets the hardware flag,
                // which then takes the colon prefix below.
                if ( rs.ClVer == 50 && rs.Info == 53 )
                {
                    if ( blockDvn.TypDevice == MirevelDeviceTyp.STEMAX_SX810 )
                    {
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(1, 0, 2) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else if ( blockDvn.TypDevice == MirevelDeviceTyp.STEMAX_SX820 )
                    {
                        if ( blockDvn.IsVerKnown() && blockDvn.IsVerBelow(0, 0, 3) ) { radioSensor.IsNotSupportedByFirmware = true; }
                    }
                    else
                    {
                        radioSensor.IsNotSupportedByHardware = true;
                    }
                }
                // Uses the same title prefixes as the Livi branch, with hardware tested first.
                if ( radioSensor.IsNotSupportedByHardware )
                {
                    radioSensor.Title = Application.Current.FindResource("liviNotSuppByHw").ToString() + ": " + rs.Title;
                }
                else if ( radioSensor.IsNotSupportedByFirmware )
                {
                    radioSensor.Title = Application.Current.FindResource("liviNotSuppByFw").ToString() + " " + rs.Title;
                }

                // Unlike the Livi branch, the table entry is left unchanged; only the new object's
                // title gets a prefix.
                return radioSensor;
            }

            // Определён только класс или класс+подкласс
            byte clasx = (byte)(( clver >> 4 ) & 0xf);
            byte subclasx = (byte)(( info >> 4 ) & 0xf);
            string s1, s2;

            // Classes 0 to 3 get a class label and a subclass label, with Не определено for any
            // unknown subclass. Class 4 and above return the generic unknown result with both
            // codes zeroed.
            switch ( clasx )
            {
                case 0: // Системные устройства (специальные)
                    s1 = "Системное устройство";

                    switch ( subclasx )
                    {
                        case 1: s2 = "Координатор"; break;
                        case 2: s2 = "Роутер"; break;
                        default: s2 = "Не определено"; break;
                    }
                    break;

                case 1: // Датчик
                    s1 = "Датчик";
                    switch ( subclasx )
                    {
                        case 1: s2 = "Извещатель охранный оптико-электронный"; break;
                        case 2: s2 = "Извещатель охранный магнитоконтактный"; break;
                        case 3: s2 = "Извещатель охранный поверхностный звуковой"; break;
                        case 4: s2 = "Извещатель пожарный дымовой"; break;
                        case 5: s2 = "Извещатель пожарный ручной"; break;
                        case 6: s2 = "Сигнализатор тревожный"; break;
                        case 7: s2 = "Логический датчик"; break;
                        case 8: s2 = "Аналоговый датчик"; break;
                        case 9: s2 = "Кнопка тревожная контролируемая"; break;
                        case 10: s2 = "Кнопка тревожная неконтролируемая"; break;
                        default: s2 = "Не определено"; break;
                    }
                    break;

                case 2: // Исполнительное устройство
                    s1 = "Исполнительное устройство";
                    switch ( subclasx )
                    {
                        case 1: s2 = "Оповещатель световой"; break;
                        case 2: s2 = "Оповещатель звуковой"; break;
                        case 3: s2 = "Реле"; break;
                        default: s2 = "Не определено"; break;
                    }
                    break;

                case 3: // Интерфэйсное устройство
                    s1 = "Интерфейсное устройство";
                    switch ( subclasx )
                    {
                        case 1: s2 = "Устройство ввода"; break;
                        case 2: s2 = "Устройство вывода"; break;
                        case 3: s2 = "Устройство ввода-вывода"; break;
                        default: s2 = "Не определено"; break;
                    }
                    break;

                default:
                    return new RadioSensor(RadioSensorTyp.Unknow, 0, 0, Application.Current.FindResource("liviUnk").ToString());
            }

            // Typ is Unknow, as in the other fallbacks, but ClVer and Info keep the input codes
            // instead of 0. The text is fixed Russian rather than a resource.
            return new RadioSensor(RadioSensorTyp.Unknow, clver, info, s1 + " (" + s2 + ")");
        }

        #region Списки

        /// <summary>
        /// Matched by the exact ClVer and Info pair in list order. Several entries share a ClVer or
        /// an Info value, and МК-РК appears under both 20/33 and 20/37, so neither code identifies
        /// a sensor alone.
        /// </summary>
        public static List<RadioSensor> ListTalralia = new List<RadioSensor>()
        {
            new RadioSensor(RadioSensorTyp.Unknow,0,0,""),
            new RadioSensor(RadioSensorTyp.Fire,17,65,"ПД-РК"),
            new RadioSensor(RadioSensorTyp.Guard,21,33,"МК-РК-1"),
            new RadioSensor(RadioSensorTyp.Guard,22,37,"МК-РК-2"),
            new RadioSensor(RadioSensorTyp.Fire,17,81,"ИПР-РК"),
            new RadioSensor(RadioSensorTyp.Mode,49,48,"КТС-РК"),
            new RadioSensor(RadioSensorTyp.Guard,20,17,"Фотон-12-РК"),
            new RadioSensor(RadioSensorTyp.Guard,21,17,"Фотон-19-РК"),
            new RadioSensor(RadioSensorTyp.Guard,22,16,"Фотон-Ш-РК"),
            new RadioSensor(RadioSensorTyp.Guard,19,16,"Фотон-Ш2-РК"),
            new RadioSensor(RadioSensorTyp.Guard,23,17,"Фотон-12Б-РК"),
            new RadioSensor(RadioSensorTyp.Guard,19,49,"Стекло-3-РК"),
            new RadioSensor(RadioSensorTyp.System,4,34,"БРШС-РК-РТР"),
            new RadioSensor(RadioSensorTyp.System,5,35,"БРШС-Р-РТР"),
            new RadioSensor(RadioSensorTyp.Siren,33,65,"Трубач-РК"),
            new RadioSensor(RadioSensorTyp.Leak,17,133,"СТЗ-РК"),
            new RadioSensor(RadioSensorTyp.Guard,20,49,"Грань-РК"),
            new RadioSensor(RadioSensorTyp.Guard,22,49,"Звон-РК"),
            new RadioSensor(RadioSensorTyp.Rfid,153,1,"STEMAX RFID Ladoga"),
            new RadioSensor(RadioSensorTyp.Klava,50,53,"ПУВ-РК"),
            new RadioSensor(RadioSensorTyp.Guard, 20,33, "МК-РК"),
            new RadioSensor(RadioSensorTyp.Guard, 20,37, "МК-РК"),
            new RadioSensor(RadioSensorTyp.Guard, 19,17, "Фотон-РК") // Фотон-РК
        };

        /// <summary>
        /// Every entry uses ClVer 0 and differs only by Info. It has the same 0/0 head entry with
        /// an empty title as the other tables.
        /// </summary>
        public static List<RadioSensor> ListPyronix = new List<RadioSensor>()
        {
            new RadioSensor(RadioSensorTyp.Unknow,0,0,""),
            new RadioSensor(RadioSensorTyp.Guard,0, 1, "ИК датчик двойной"),
            new RadioSensor(RadioSensorTyp.Guard,0, 3, "Датчик удара + МК"),
            new RadioSensor(RadioSensorTyp.Guard,0, 6, "Рольставни + МК"),
            new RadioSensor(RadioSensorTyp.Leak,0, 8, "Датчик воды"),
            new RadioSensor(RadioSensorTyp.Fire,0, 10, "Датчик дыма"),
            new RadioSensor(RadioSensorTyp.Gas,0, 12, "Датчик утечки газа"),
            new RadioSensor(RadioSensorTyp.Guard,0, 13, "МK датчик комбинированный"),
            new RadioSensor(RadioSensorTyp.Guard,0, 14, "Датчик удара"),
            new RadioSensor(RadioSensorTyp.Guard,0, 16, "ИК датчик (для дом. животных)"),
            new RadioSensor(RadioSensorTyp.Guard,0, 18, "МК датчик"),
            new RadioSensor(RadioSensorTyp.Guard,0, 20, "ИК датчик"),
            new RadioSensor(RadioSensorTyp.Mode,0, 22, "Брелок"),
            new RadioSensor(RadioSensorTyp.Siren,0, 24, "Сирена")
        };

        /// <summary>
        /// Entries are not sorted by Info, but the scan is linear, so order would matter only if a
        /// pair were repeated. Info 11 and 14 both name the Астра-3321 device, in different modes.
        /// </summary>
        public static List<RadioSensor> ListAstraM = new List<RadioSensor>()
        {
            new RadioSensor(RadioSensorTyp.Unknow,0,0,""),
            new RadioSensor(RadioSensorTyp.Guard,0, 12, "Астра-5131 исп. А, Б, Ш, Астра-7 исп РК"),
            new RadioSensor(RadioSensorTyp.Guard,0, 13, "Астра-5121 (оптико-электронный с защитой от животных)"),
            new RadioSensor(RadioSensorTyp.Guard,0, 10, "Астра-6131 (звуковой разбития стекла)"),
            new RadioSensor(RadioSensorTyp.Guard,0, 16, "Астра-8 исп. РК (совмещенный ИК + АК)"),
            new RadioSensor(RadioSensorTyp.Guard,0, 11, "Астра-3321 (магнитоконтактный)"),
            new RadioSensor(RadioSensorTyp.Mode,0, 20, "РПДК Астра-РИ-М или Астра-3221 (тревожная кнопка в режиме без контроля канала)"),
            new RadioSensor(RadioSensorTyp.Mode,0, 19, "Астра-3221 (тревожная кнопка в режиме с контролем канала)"),
            new RadioSensor(RadioSensorTyp.Guard,0, 14, "Астра-3321 (магнитоконтактный)в режиме универсального передатчика (РПДУ)"),
            new RadioSensor(RadioSensorTyp.Guard, 0,25, "Астра-351 (датчик положения)"),
            new RadioSensor(RadioSensorTyp.Leak,0,89, "Астра-361 исп. РК (датчик утечки воды)"),
            new RadioSensor(RadioSensorTyp.Fire,0, 40, "Астра-421 (дымовой, односторонний)"),
            new RadioSensor(RadioSensorTyp.Fire,0, 41, "Астра-421 РК2 (дымовой, двухсторонний)"),
            new RadioSensor(RadioSensorTyp.Fire,0, 42, "Астра-4511 (ручной, односторонний)"),
            new RadioSensor(RadioSensorTyp.Fire,0, 43, "Астра-4511 РК2 (ручной, двухсторонний)")
        };

        /// <summary>
        /// Info values 1 to 5, all with ClVer 0.
        /// </summary>
        public static List<RadioSensor> ListLeo = new List<RadioSensor>()
        {
            new RadioSensor(RadioSensorTyp.Unknow,0,0,""),
            new RadioSensor(RadioSensorTyp.Fire,0,1, "Оптический (датчик дыма)"),
            new RadioSensor(RadioSensorTyp.Fire,0,2, "Датчик температуры"),
            new RadioSensor(RadioSensorTyp.Fire,0,3, "Комбинированный (дым + температура)"),
            new RadioSensor(RadioSensorTyp.Fire,0,4, "ИПР - извещатель пожарный (кнопка)"),
            new RadioSensor(RadioSensorTyp.Fire,0,5, "Реле")
        };

        /// <summary>
        /// Initial titles come from Attributes.ToText on LiviTypSensor values.
        /// GetRadioSensorsByType overwrites the title of each entry it matches with a resource
        /// string. The Info codes here are the values its firmware gates compare, for example 61445
        /// and 61701 for the two LiviRtr entries.
        /// </summary>
        public static List<RadioSensor> ListLivi = new List<RadioSensor>()
        {
            new RadioSensor(RadioSensorTyp.Unknow,0,0,""),
            new RadioSensor(RadioSensorTyp.Guard,0,4096, Attributes.ToText( LiviTypSensor.MS ) ),
            new RadioSensor(RadioSensorTyp.Guard,0,4097, Attributes.ToText( LiviTypSensor.CS ) ),
            new RadioSensor(RadioSensorTyp.Guard,0,4609, Attributes.ToText( LiviTypSensor.CS2 ) ), // Добавлены для Max+.
            new RadioSensor(RadioSensorTyp.Guard,0,4353, Attributes.ToText( LiviTypSensor.CSM ) ), // Добавлены для Max+.
            new RadioSensor(RadioSensorTyp.Fire,0,4098, Attributes.ToText( LiviTypSensor.FS ) ),
            new RadioSensor(RadioSensorTyp.Fire,0,4354, Attributes.ToText( LiviTypSensor.FS2 ) ),
            new RadioSensor(RadioSensorTyp.Leak,0,4099, Attributes.ToText( LiviTypSensor.LS ) ),
            new RadioSensor(RadioSensorTyp.Outlet,0,4101, Attributes.ToText( LiviTypSensor.LiviSocket ) ),
            new RadioSensor(RadioSensorTyp.Rfid,0,4102, Attributes.ToText( LiviTypSensor.LiviRFID ) ),
            new RadioSensor(RadioSensorTyp.Mode,0,4103, Attributes.ToText( LiviTypSensor.LiviKeyFob ) ),
            new RadioSensor(RadioSensorTyp.Siren,0,4105, Attributes.ToText( LiviTypSensor.LiviSiren ) ),
            new RadioSensor(RadioSensorTyp.Guard,0,4110, Attributes.ToText( LiviTypSensor.VS ) ),
            new RadioSensor(RadioSensorTyp.Guard,0,4366, Attributes.ToText( LiviTypSensor.VS2 ) ),
            new RadioSensor(RadioSensorTyp.Relay,0,4357, Attributes.ToText( LiviTypSensor.LiviRelay ) ),
            new RadioSensor(RadioSensorTyp.Rfid,0,4358, Attributes.ToText( LiviTypSensor.LiviRFIDTamper ) ),
            new RadioSensor(RadioSensorTyp.Guard,0,4104, Attributes.ToText( LiviTypSensor.GS ) ),
            new RadioSensor(RadioSensorTyp.System,0,61445, Attributes.ToText( LiviTypSensor.LiviRtr ) ),
            new RadioSensor(RadioSensorTyp.System,0,61701, Attributes.ToText( LiviTypSensor.LiviRtr2 ) ),
            new RadioSensor(RadioSensorTyp.System,0,4100, Attributes.ToText( LiviTypSensor.RC ) ),
            new RadioSensor(RadioSensorTyp.System,0,4109, Attributes.ToText( LiviTypSensor.TS ) ),
            new RadioSensor(RadioSensorTyp.Relay,0,4613, Attributes.ToText( LiviTypSensor.LiviRelay2 ) ), // Добавлены для Max+.
            new RadioSensor(RadioSensorTyp.Guard,0,4352, Attributes.ToText( LiviTypSensor.MSW ) ), // Добавлены для Max+.
            new RadioSensor(RadioSensorTyp.Guard,0,4111, Attributes.ToText( LiviTypSensor.US ) ),
            new RadioSensor(RadioSensorTyp.Klava,0,4117, Attributes.ToText( LiviTypSensor.LiviKD ) ),
            new RadioSensor(RadioSensorTyp.Relay,0,4118, Attributes.ToText( LiviTypSensor.RLC ) ),
            new RadioSensor(RadioSensorTyp.System,0,4112, Attributes.ToText( LiviTypSensor.HTS ) )
        };
        #endregion

    }
}
