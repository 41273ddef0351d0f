/*
 * Gathers shared compile-time limits and display strings for the device model: item counts for
 * each kind of block, address ranges and the fixed tactic names. Because every member is const,
 * callers in other assemblies copy the values in when they compile. A change made here reaches
 * them only after they are rebuilt.
 */
namespace SolteRex
{
    public class MirevelDeviceConst
    {
        public const string TACTIC_NAME_EMPTY = "Не настроена";

        public const string TACTIC_NAME_TECH = "Технологическая";

        public const string TACTIC_NAME_FAULT = "Неисправность";

        public const string TACTIC_NAME_MODE = "Режим охраны";

        public const string TACTIC_NAME_ALARM = "Тревога";

        public const int TOUCH_MAX_COUNT = 32;

        public const int TOUCH_MAX_COUNT_2 = 68;

        public const int PANEL_TOUCH_MAX_COUNT = 16;

        /// <summary>
        /// Related limits carry suffixes that do not follow size order: OUTPUT_MAX_COUNT is 8,
        /// OUTPUT_MAX_COUNT3 is 56 and OUTPUT_MAX_COUNT2 is 64. Choose the constant by its name,
        /// not by any assumed ordering.
        /// </summary>
        public const int OUTPUT_MAX_COUNT = 8;

        public const int OUTPUT_MAX_COUNT3 = 56;

        public const int OUTPUT_MAX_COUNT2 = 64;

        public const int PANEL_OUTPUT_MAX_COUNT = 3;

        public const int INPUT_MAX_COUNT = 10;

        public const int SHL_MAX_COUNT_16 = 16;

        public const int SHL_MAX_COUNT_10 = 10;

        /// <summary>
        /// This value, 254, and the 255 used below both still fit in a single byte.
        /// </summary>
        public const int RUBEZH_ZONE_MAX_COUNT = 254;

        public const int SHL_MAX_COUNT_8 = 8;

        public const int SHL_MAX_COUNT_12 = 12;

        public const int RAZDEL_SHL_MAX_COUNT = 255;

        public const int RAZDEL_SHL_MAX_COUNT_ZE = 223;

        public const int SHL_MAX_PART_COUNT = 64;

        public const int SHL_MAX_PART_COUNT2 = 191;

        public const int RAZDEL_MAX_COUNT = 16;

        public const int RCD_MAX_COUNT = 17;

        public const int RELAY_MAX_COUNT = 32;

        public const int RELAY_MAX_COUNT_64 = 64;

        public const int DEVICE_MAX_COUNT = 32;

        public const int USER_MAX_COUNT = 8;

        public const int SCHEDULE_MAX_COUNT = 20;

        public const int DALLAS_MAX_COUNT = 8;

        public const int BLUETOOTH_MAX_COUNT = 1;

        public const int TELEM_MAX_COUNT = 8;

        public const int TELEM_MAX_COUNT2 = 32;

        /// <summary>
        /// 256 is the number of distinct values a byte can hold, 0 through 255.
        /// </summary>
        public const int LOG_MOD_COUNT = 256;

        public const int SOFTWDT_MAX_COUNT = 20;

        public const int ASTRA_SENSOR_MAX_COUNT = 256;

        public const int ASTRA_SENSOR_COUNT = 16;

        public const int STRELEC_RAZDEL_LOCAL_COUNT = 256;

        public const int STRELEC_RAZDEL_GLOBAL_COUNT = 16;

        public const int TALRALIA_SENSOR_MAX_COUNT = 32;

        public const int LIVI_SENSOR_MAX_COUNT = 64;

        public const int LIVI_SENSOR_MAX_COUNT_255 = 255;

        public const int OUTPUTS_START_IN_TALRALIA = 27;

        public const int ZE_MAX_COUNT = 15;

        public const int RADIO_OUTS_11 = 11;

        public const int PYRO_AND_ASTRAM_SENSOR_MAX_COUNT = 66;

        public const int LEO_SENSOR_MAX_COUNT = 99;

        public const int MIREVEL_ADDR_EX_DEVICE = 129;

        public const int SERVCODE_COUNT = 2;

        /// <summary>
        /// The SMKU addresses form the inclusive range 20–23, which is SMKU_ADR_COUNT addresses: 23
        /// − 20 + 1 = 4.
        /// </summary>
        public const int SMKU_ADR_MIN = 20;

        public const int SMKU_ADR_MAX = 23;

        public const int SMKU_ADR_COUNT = 4;

        /// <summary>
        /// The gap between the digit bounds below equals this count: 197 − 5 = 192.
        /// </summary>
        public const int ASTRA_SENSORS_MAX_COUNT = 192;

        public const int ASTRA_SENSORS_MIN_DIGIT = 5;

        public const int ASTRA_SENSORS_MAX_DIGIT = 197;

        /// <summary>
        /// With MODULE_ADR_COUNT = 2 the module addresses are 129 and 130, matching MODULE_ADDR_1
        /// and MODULE_ADDR_2. MIREVEL_ADDR_EX_DEVICE holds the same 129.
        /// </summary>
        public const int MODULE_ADDR_MIN = 129;

        public const int MODULE_ADR_COUNT = 2;

        public const int MODULE_ADDR_1 = 129;

        public const int MODULE_ADDR_2 = 130;

        public const int SIBIR_INPUTS = 4;

        public const int SIBIR_OUTS = 3;

        public const int SIBIR_INPUTS2 = 10;

        public const int LLS_MAX_COUNT = 6;

        public const int SIBIR_OUTS2 = 2;

        public const int SIBIR_TELEM_MAX_COUNT = 6;

        /// <summary>
        /// TELEM2_MAX_COUNT_AVAIL (15) is smaller than TELEM2_MAX_COUNT (26); the two are separate
        /// limits.
        /// </summary>
        public const int TELEM2_MAX_COUNT = 26;

        public const int TELEM2_MAX_COUNT_AVAIL = 15;

        /// <summary>
        /// Has the same value, 17, as CALIB_COUNT_IN_TABLE further down.
        /// </summary>
        public const int SIB_CALIB_PAIRS_COUNT = 17;

        public const int TELEMEX_MAX_COUNT = 32;

        public const int TELEMEASY_MAX_COUNT = 32;

        public const int CALIB_MAXCOUNT = 64;

        public const int CALIB_COUNT_IN_TABLE = 17;

        public const int CALIB_TABLES_COUNT = 4;

        public const int CALIB2_TABLES_COUNT = 10;
        
        /// <summary>
        /// This is the largest value that has four decimal digits.
        /// </summary>
        public const int ALTERNATE_SN_MAX = 9999;

        public const int TEMPERATURE_MAX_COUNT = 5;

        public const int TEMPERATURE_MAX_COUNT_32 = 32;

        public const int SKP_SHLS_MAX_COUNT = 12;

        public const int SKP_OUTPUT_MAX_COUNT = 5;

        public const int SKP_MAX_COUNT = 4;

        public const int OUTPUTS_START_IN_SKP = 5;
    }
}
