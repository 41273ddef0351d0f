namespace SolteRex
{
    /// <summary>
    /// константы для всего семейства СТЕЛС устройств
    /// </summary>
    public class MirevelDeviceConst
    {
        #region Сенсорные кнопки(0-32 диапазон);
        /// <summary>
        /// кол-во сенсорных кнопок для основного устройства
        /// </summary>
        public const int TOUCH_MAX_COUNT = 32;
        /// <summary>
        /// кол-во сенсорных кнопок для Mirag_GX/Mirag_SDT блока
        /// </summary>
        public const int TOUCH_MAX_COUNT_2 = TOUCH_MAX_COUNT * 2 + 4;
        /// <summary>
        /// кол-во сенсорных кнопок для Mirag_AX_SDT блока
        /// </summary>
        public const int PANEL_TOUCH_MAX_COUNT = 16;
        #endregion;

        #region Выходы (быстрые) 8 шт для Мираж М8-01;
        /// <summary>
        /// кол-во выходов
        /// </summary>
        public const int OUTPUT_MAX_COUNT = 8;
        /// <summary>
        /// кол-во выходов
        /// </summary>
        public const int PANEL_OUTPUT_MAX_COUNT = 3;
        #endregion;


        #region Входы (охранные) 10 шт;
        /// <summary>
        /// кол-во входов
        /// </summary>
        public const int INPUT_MAX_COUNT = 10;
        #endregion;

        #region Shl у Mirag_GX Mirag_SDT Mirag_AC;
        /// <summary>
        /// кол-во ШЛ
        /// </summary>
        public const int SHL_MAX_COUNT_16 = 16;
        /// <summary>
        /// кол-во ШЛ
        /// </summary>
        public const int SHL_MAX_COUNT_8 = 8;
        /// <summary>
        /// кол-во ШЛ
        /// </summary>
        public const int SHL_MAX_COUNT_12 = 12;
        /// <summary>
        /// кол-во ШЛ в разделе
        /// </summary>
        public const int RAZDEL_SHL_MAX_COUNT = 255;
        #endregion;

        #region  ШЛ part;
        /// <summary>
        /// кол-во ШЛ
        /// </summary>
        public const int SHL_MAX_PART_COUNT = 64;
        /// <summary>
        /// кол-во RAZDEL
        /// </summary>
        public const int RAZDEL_MAX_COUNT = 16;
        #endregion;

        #region RCD;
        /// <summary>
        /// кол-во RCD
        /// </summary>
        public const int RCD_MAX_COUNT = 17;
        #endregion;

        #region ИМ-01, 32 шт;
        /// <summary>
        /// кол-во Relay
        /// </summary>
        public const int RELAY_MAX_COUNT = 32;
        #endregion;

        #region Устройства;
        /// <summary>
        /// кол-во Device
        /// </summary>
        public const int DEVICE_MAX_COUNT = 32;
        #endregion;

        #region Пользователи 8 шт;
        /// <summary>
        /// кол-во User
        /// </summary>
        public const int USER_MAX_COUNT = 8;
        #endregion;

        #region Расписания 20 шт;
        /// <summary>
        /// кол-во Schedule
        /// </summary>
        public const int SCHEDULE_MAX_COUNT = 20;
        #endregion;

        #region Dallas 8 шт;
        /// <summary>
        /// кол-во одновременных Dallas
        /// </summary>
        public const int DALLAS_MAX_COUNT = 8;
        #endregion;

        #region Bluetooth;
        /// <summary>
        /// кол-во BLuetooth
        /// </summary>
        public const int BLUETOOTH_MAX_COUNT = 1;
        #endregion;

        #region Телеметрия;
        /// <summary>
        /// кол-во устройств
        /// </summary>
        public const int TELEM_MAX_COUNT = 8;
        #endregion;

        #region Лог, до 256 записей;
        /// <summary>
        /// кол-во записей лога
        /// </summary>
        public const int LOG_MOD_COUNT = 256;
        #endregion;

        #region SWTS 20;
        /// <summary>
        /// кол-во записей в таблице SWTS
        /// </summary>
        public const int SOFTWDT_MAX_COUNT = 20;
        #endregion;

        #region Датчики ASTRA;
        /// <summary>
        /// кол-во устройств
        /// </summary>
        public const int ASTRA_SENSOR_MAX_COUNT = 256;
        /// <summary>
        /// кол-во устройств
        /// </summary>
        public const int ASTRA_SENSOR_COUNT = 16;
        #endregion;

        #region Разделы STRELEC;
        /// <summary>
        /// кол-во устройств
        /// </summary>
        public const int STRELEC_RAZDEL_LOCAL_COUNT = 256;
        /// <summary>
        /// кол-во устройств
        /// </summary>
        public const int STRELEC_RAZDEL_GLOBAL_COUNT = 16;
        #endregion;

        #region 32 датчика TALRALIA;
        /// <summary>
        /// кол-во устройств
        /// </summary>
        public const int TALRALIA_SENSOR_MAX_COUNT = 32;
        #endregion;

        #region 129 адрес расширения;
        /// <summary>
        /// адрес устройства расширение
        /// </summary>
        public const int MIREVEL_ADDR_EX_DEVICE = 129;
        #endregion;

        #region Сервис коды;
        /// <summary>
        /// кол-во сервис кодов
        /// </summary>
        public const int SERVCODE_COUNT = 2;
        #endregion;

        #region СМКУ 20-23;
        /// <summary>
        /// мин адрес СМКУ
        /// </summary>
        public const int SMKU_ADR_MIN = 20;
        /// <summary>
        /// макс адрес СМКУ
        /// </summary>
        public const int SMKU_ADR_MAX = 23;
        /// <summary>
        /// кол-во СМКУ
        /// </summary>
        public const int SMKU_ADR_COUNT = 4;
        #endregion;

        #region Датчики ASTRA 5-197;
        /// <summary>
        /// кол-во датчиков
        /// </summary>
        public const int ASTRA_SENSORS_MAX_COUNT = 192;
        /// <summary>
        /// мин номер
        /// </summary>
        public const int ASTRA_SENSORS_MIN_DIGIT = 5;
        /// <summary>
        /// макс номер
        /// </summary>
        public const int ASTRA_SENSORS_MAX_DIGIT = 197;
        #endregion;

        #region Модули 129/130;
        /// <summary>
        /// базовый адр.модуля
        /// </summary>
        public const int MODULE_ADDR_MIN = 129;
        /// <summary>
        /// кол-во модулей
        /// </summary>
        public const int MODULE_ADR_COUNT = 2;
        /// <summary>
        /// адр.модуля 1
        /// </summary>
        public const int MODULE_ADDR_1 = 129;
        /// <summary>
        /// адр.модуля 2
        /// </summary>
        public const int MODULE_ADDR_2 = 130;
        #endregion;

        #region IO Сибирь лок;
        /// <summary>
        /// кол-во входов
        /// </summary>
        public const int SIBIR_INPUTS = 4;
        /// <summary>
        /// кол-во выходов
        /// </summary>
        public const int SIBIR_OUTS = 3;
        /// <summary>
        /// кол-во входов
        /// </summary>
        public const int SIBIR_INPUTS2 = 10;
        /// <summary>
        /// кол-во LLS датчиков
        /// </summary>
        public const int LLS_MAX_COUNT = 6;
        /// <summary>
        /// кол-во выходов
        /// </summary>
        public const int SIBIR_OUTS2 = 2;
        /// <summary>
        /// кол-во телеметр.
        /// </summary>
        public const int SIBIR_TELEM_MAX_COUNT = 6;
        /// <summary>
        /// кол-во телеметр.
        /// </summary>
        public const int TELEM2_MAX_COUNT = 26;

        /// <summary>
        /// кол-во телеметр.
        /// </summary>
        public const int TELEM2_MAX_COUNT_AVAIL = 15;
        #endregion;

        #region калибровочные точки для Сибирь;
        /// <summary>
        /// кол-во калибров.
        /// </summary>
        public const int SIB_CALIB_PAIRS_COUNT = 17;
        /// <summary>
        /// кол-во калибров.
        /// </summary>
        public const int CALIB_MAXCOUNT = 64;
        /// <summary>
        /// кол-во калибров.
        /// </summary>
        public const int CALIB_COUNT_IN_TABLE = 17;
        /// <summary>
        /// кол-во калибров.
        /// </summary>
        public const int CALIB_TABLES_COUNT = 4;
        /// <summary>
        /// кол-во калибров.
        /// </summary>
        public const int CALIB2_TABLES_COUNT = 10;
        #endregion;

        #region серийный номер для STRELEC;
        /// <summary>
        /// максимальный номер блока
        /// </summary>
        public const int ALTERNATE_SN_MAX = 9999;
        #endregion;

        #region Датчики температуры;
        /// <summary>
        /// максимальное количество датчиков температуры
        /// </summary>
        public const int TEMPERATURE_MAX_COUNT = 5;
        #endregion;

    }
}
