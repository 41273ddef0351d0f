/*
 * Lists selectable intervals whose numeric values are durations in seconds, each labelled by
 * EnumText; for example, Hours_2 is 60 * 60 * 2 = 7200 seconds.
 */
namespace SolteRex
{
    public enum LiviTimeLink
    {
        [EnumText("15 секунд")]
        Sec_15 = 15,

        [EnumText("30 секунд")]
        Sec_30 = 30,

        [EnumText("1 минута")]
        Minute_1 = 60,

        [EnumText("2 минуты")]
        Minute_2 = 60 * 2,

        [EnumText("5 минут")]
        Minute_5 = 60 * 5,

        [EnumText("10 минут")]
        Minute_10 = 60 * 10,

        [EnumText("30 минут")]
        Minute_30 = 60 * 30,

        [EnumText("1 час")]
        Hours_1 = 60 * 60,

        [EnumText("2 часа")]
        Hours_2 = 60 * 60 * 2,

        [EnumText("5 часов")]
        Hours_5 = 60 * 60 * 5,

        [EnumText("10 часов")]
        Hours_10 = 60 * 60 * 10,

        /// <summary>
        /// Zero stands for no interval; it is declared last but sorts first by value.
        /// </summary>
        [EnumText("Нет")]
        Hours_None = 0
    }
}
