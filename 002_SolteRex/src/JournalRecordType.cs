namespace SolteRex
{
    /// <summary>
    /// Тип записи журнала событий блока индикации
    /// </summary>
    public enum JournalRecordType
    {
        /// <summary>
        /// Неизвестный тип записи
        /// </summary>
        [EnumText("Неизвестный")]
        Unk = 0,

        /// <summary>
        /// GPS данные
        /// </summary>
        [EnumText("GPS данные")]
        GpsData = 1,

        /// <summary>
        /// Событие
        /// </summary>
        [EnumText("Событие")]
        Evt = 2,

        /// <summary>
        /// Телеметрические данные (значение АЦП)
        /// </summary>
        [EnumText("Телеметрические данные (значение АЦП)")]
        TelemDataAdc = 3,

        /// <summary>
        /// Телеметрические данные (float)
        /// </summary>
        [EnumText("Телеметрические данные (float)")]
        TelemDataFloat = 4,

        /// <summary>
        /// Событие протокола contactID
        /// </summary>
        [EnumText("Событие протокола contactID")]
        EvtContactId = 5,

        /// <summary>
        /// GPS данные (online)
        /// </summary>
        [EnumText("GPS данные (online)")]
        GpsDataOnline = 6,

        /// <summary>
        /// Лог (код + данные)
        /// </summary>
        [EnumText("Лог (код + данные)")]
        LogCodePlusData = 7,

        /// <summary>
        /// Лог (строка)
        /// </summary>
        [EnumText("Лог (строка)")]
        LogString = 8,

        /// <summary>
        /// Событие с отметкой GPS
        /// </summary>
        [EnumText("Событие с отметкой GPS")]
        EvtGps = 9,

        /// <summary>
        /// Телеметрические данные (id + index)
        /// </summary>
        [EnumText("Телеметрические данные (id + index)")]
        Telem2Data = 10,

        /// <summary>
        /// Телеметрические данные (id + index и отметка gps)
        /// </summary>
        [EnumText("Телеметрические данные (id + index и отметка gps)")]
        Telem2DataGps = 11,

        /// <summary>
        /// GPS данные с информацией о высоте
        /// </summary>
        [EnumText("GPS данные с информацией о высоте")]
        GpsDataHeight = 12,

        /// <summary>
        /// Последний перечислитель (всегда должен оставаться последним при добавлении новых!)
        /// </summary>
        [EnumText("Последний перечислитель (всегда должен оставаться последним при добавлении новых!)")]
        Length,
        [EnumText("Событие с отметкой GPS")] SysBit = EvtGps,
        [EnumText("Событие")] Sys = Evt,
        [EnumText("Телеметрические данные (float)")] Tm = TelemDataFloat,
        [EnumText("Телеметрические данные (id + index и отметка gps)")] StTmC = Telem2DataGps,
        [EnumText("Телеметрические данные (id + index)")] StTm = Telem2Data,
        [EnumText("Лог (строка)")] Log = LogString,
    }
}
