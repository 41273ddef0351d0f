/*
 * Keeps a static lookup table that links numeric device codes, MirevelDeviceTyp values and Russian
 * display names, and answers lookups in any direction by linear scan. A lookup by type or code
 * that finds nothing falls back to the first entry, code 0 with type Unknow, and lookups by name
 * return 0 or Unknow instead. IndexOf hands out the shared table instances, while the
 * MirevelDeviceInfo(typ) constructor copies a found entry's three values into a new object. Codes
 * are sparse: 82 to 84 and 87 to 250 have no entry.
 */
using System;

namespace SolteRex
{
   // Класс - Устройство
    public class MirevelDeviceInfo
    {
        private int _code;                   // Код устройства (полученный из DeviceVersion)
        private MirevelDeviceTyp _typ;         // Тип устройства  (Типизированное поле)
        private string _desc;                // Текстовое название устройства на русском языке

        public int Code
        {
            get { return _code; }
        }
        public MirevelDeviceTyp Typ
        {
            get { return _typ; }
        }
        /// <summary>
        /// Settable even on table entries; since IndexOf returns the shared instances, changing
        /// Desc on a returned item changes what every later GetDesc, GetCode and GetTyp sees for
        /// that entry.
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set { _desc = value; }
        }

        // Конструктор с параметрами
        public MirevelDeviceInfo(int code, MirevelDeviceTyp typ, string desc)
        {
            _code = code;
            _typ = typ;
            _desc = desc;
        }
        /// <summary>
        /// Copies the values of the table entry for typ, or of the code-0 entry when typ is not
        /// listed; the table itself is built with the three-argument constructor, so this one does
        /// not run while the table initialises.
        /// </summary>
        public MirevelDeviceInfo(MirevelDeviceTyp typ)
        {
            MirevelDeviceInfo dev = MirevelDevices.IndexOf(typ);
            _code = dev.Code;
            _typ = dev.Typ;
            _desc = dev.Desc;
        }

        public override string ToString()
        {
            return (_desc);
        }
    }
    public class MirevelDevices
    {
        // Коды устройств
        private static MirevelDeviceInfo[] _devices = new MirevelDeviceInfo[]
		{
			new MirevelDeviceInfo(0, MirevelDeviceTyp.Unknow, "Не определено"),
            new MirevelDeviceInfo(1, MirevelDeviceTyp.Mirag_T4_01, "Мираж T4"),
            new MirevelDeviceInfo(2, MirevelDeviceTyp.Mirag_C4_01, "Мираж С4"),
            new MirevelDeviceInfo(3, MirevelDeviceTyp.Mirag_M8_01, "Мираж M8"),
            new MirevelDeviceInfo(4, MirevelDeviceTyp.Mirag_S, "Мираж GSM-S (ВЭРС24)"),
            new MirevelDeviceInfo(5, MirevelDeviceTyp.Mirag_T, "Мираж GSM-T (ВЭРС1)"),
            new MirevelDeviceInfo(6, MirevelDeviceTyp.Reserved_6, "Код 6"),
            new MirevelDeviceInfo(7, MirevelDeviceTyp.SKP_08, "Мираж-CКП-08"),
            new MirevelDeviceInfo(8, MirevelDeviceTyp.Reserved_8, "Код 8"),
            new MirevelDeviceInfo(9, MirevelDeviceTyp.STM_01, "СТМ"),
            new MirevelDeviceInfo(10, MirevelDeviceTyp.SMKU_01, "СМКУ-01"),
            new MirevelDeviceInfo(11, MirevelDeviceTyp.USPD_01, "Мираж УСПД"),
            new MirevelDeviceInfo(12, MirevelDeviceTyp.OTK_01, "ОТК"),
            new MirevelDeviceInfo(13, MirevelDeviceTyp.DTMF_Receiver, "DTMF Reciever"),
            new MirevelDeviceInfo(14, MirevelDeviceTyp.SKP_08_01, "Мираж-CКП-08-01"),
            new MirevelDeviceInfo(15, MirevelDeviceTyp.SKP_08_02, "Мираж-CКП-08-02"),
            new MirevelDeviceInfo(16, MirevelDeviceTyp.LineConc, "Линейный концентратор"),
            new MirevelDeviceInfo(17, MirevelDeviceTyp.Sibir_100, "Терминал Сибирь-100"),
            new MirevelDeviceInfo(18, MirevelDeviceTyp.Sibir_Term_Flying, "Модуль CDMA (Flying)"),
            new MirevelDeviceInfo(19, MirevelDeviceTyp.Sibir_Term_TR800,"Модуль GSM (TR800)"),
            new MirevelDeviceInfo(20, MirevelDeviceTyp.Sibir_Term_SIM300, "Модуль GSM (SIM300)"),
            new MirevelDeviceInfo(21, MirevelDeviceTyp.Radio_Module, "Радио-модуль"),
            new MirevelDeviceInfo(22, MirevelDeviceTyp.StrelecConv, "Конвертор протоколов Стрелец"),
            new MirevelDeviceInfo(23, MirevelDeviceTyp.SMKU_Water, "Система телемеханики Водозабор"),
            new MirevelDeviceInfo(24, MirevelDeviceTyp.Mirag_CDMA, "Мираж-CDMA-M8"),
            new MirevelDeviceInfo(25, MirevelDeviceTyp.Mirag_HDD_01, "Мираж-HDD"),
            new MirevelDeviceInfo(26, MirevelDeviceTyp.Sibir_Term_TM2, "Модуль GSM (TM2)"),
            new MirevelDeviceInfo(27, MirevelDeviceTyp.Mirag_SD_01, "Мираж-GSM-SD-01"),
            new MirevelDeviceInfo(28, MirevelDeviceTyp.EvalBoard_Sam7, "Отладочная плата ARM7"),
            new MirevelDeviceInfo(29, MirevelDeviceTyp.STM_01_OEM, "СТМ (модуль ОЕМ)"),
            new MirevelDeviceInfo(30, MirevelDeviceTyp.ET_01_OEM, "Ethernet (модуль ОЕМ)"),
            new MirevelDeviceInfo(31, MirevelDeviceTyp.Sibir_Term_WM6615, "Модуль CDMA (WM6615)"),
            new MirevelDeviceInfo(32, MirevelDeviceTyp.Garnovel_A4_01, "Мираж-GSM-A4-01"),
            new MirevelDeviceInfo(33, MirevelDeviceTyp.SMKU_02_Univ, "СМКУ-02 (Универсал)"),
            new MirevelDeviceInfo(34, MirevelDeviceTyp.LigthDevice, "Light Device"),
            new MirevelDeviceInfo(35, MirevelDeviceTyp.SMKU_02_Prof, "Мираж-СМКУ-02"),
            new MirevelDeviceInfo(36, MirevelDeviceTyp.STM_02, "СТМ-02 (пультовая часть)"),
            new MirevelDeviceInfo(37, MirevelDeviceTyp.Mirag_M8_02, "Мираж-GSM-M8-02"),
            new MirevelDeviceInfo(38, MirevelDeviceTyp.Mirag_M4_02, "Мираж-GSM-M4-02"),
            new MirevelDeviceInfo(39, MirevelDeviceTyp.Mirag_KD_01, "Мираж-KD-01"),
            new MirevelDeviceInfo(40, MirevelDeviceTyp.Mirag_M8_02_CDMA, "Мираж-CDMA-M8-02"),
            new MirevelDeviceInfo(41, MirevelDeviceTyp.Mirag_M4_02_CDMA, "Мираж-CDMA-M4-02"),
            new MirevelDeviceInfo(42, MirevelDeviceTyp.Sibir_Term_Wismo218, "Модуль GSM (Wismo218)"),
            new MirevelDeviceInfo(43, MirevelDeviceTyp.Mirag_T4_02, "Мираж-GSM-T4-02"),
            new MirevelDeviceInfo(44, MirevelDeviceTyp.Mirag_T4_02_CDMA, "Мираж-CDMA-T4-02"),
            new MirevelDeviceInfo(45, MirevelDeviceTyp.Transcoder, "Транскодер"),
            new MirevelDeviceInfo(46, MirevelDeviceTyp.Mirag_M4_03, "Мираж-GSM-M4-03"),
            new MirevelDeviceInfo(47, MirevelDeviceTyp.Mirag_KTS_01, "Мираж-GSM-KTC-01"),
            new MirevelDeviceInfo(48, MirevelDeviceTyp.Mirag_A4_03, "Мираж-GSM-A4-03"),
            new MirevelDeviceInfo(49, MirevelDeviceTyp.Mirag_KD_02, "Мираж-КД-02"),
            new MirevelDeviceInfo(50, MirevelDeviceTyp.Mirag_SD_02, "Мираж-GSM-SD-02"),
            new MirevelDeviceInfo(51, MirevelDeviceTyp.Mirag_M8_03, "Мираж-GSM-M8-03"),
            new MirevelDeviceInfo(52, MirevelDeviceTyp.Mirag_A8_01, "Мираж-GSM-A8-01"),
            new MirevelDeviceInfo(53, MirevelDeviceTyp.KKP_04, "ККП-04"),
            new MirevelDeviceInfo(54, MirevelDeviceTyp.Mirag_A4_02, "Мираж-GSM-A4-02"),
            new MirevelDeviceInfo(55, MirevelDeviceTyp.Sibir_Term_Glonas, "Модуль ГЛОНАСС"),
            new MirevelDeviceInfo(56, MirevelDeviceTyp.Mirag_GE_X8_01, "Мираж-GE-X8-01"),
            new MirevelDeviceInfo(57, MirevelDeviceTyp.Mirag_GE_X4_01, "Мираж-GT-X4-01"),
            new MirevelDeviceInfo(58, MirevelDeviceTyp.Mirag_M0_01, "Мираж-M0-01"),
            new MirevelDeviceInfo(59, MirevelDeviceTyp.Mirag_A4_04, "Мираж-A4-04"),
            new MirevelDeviceInfo(60, MirevelDeviceTyp.Mirag_SD_03, "Мираж-GSM-SD-03"),
            new MirevelDeviceInfo(61, MirevelDeviceTyp.Sibir_120, "Терминал Сибирь-120"),
            new MirevelDeviceInfo(62, MirevelDeviceTyp.Mirag_M8_10, "Мираж-GSM-M8-10"),
            new MirevelDeviceInfo(63, MirevelDeviceTyp.Mirag_GE_RX4_01, "Мираж-GE-RX4-01"),
            new MirevelDeviceInfo(64, MirevelDeviceTyp.SKP_12_01, "Мираж-СКП-12-01"),
            new MirevelDeviceInfo(65, MirevelDeviceTyp.EvalBoard_Sam3, "Atmel Board (SAM3)"),
            new MirevelDeviceInfo(66, MirevelDeviceTyp.EvalBoard_Sam9, "Olimex L256-SAM9261)"),
            new MirevelDeviceInfo(67, MirevelDeviceTyp.EvalBoard_Devkit8000, "Devkit8000"),
            new MirevelDeviceInfo(68, MirevelDeviceTyp.SP_01, "SP-01"),
            new MirevelDeviceInfo(69, MirevelDeviceTyp.S_ETH, "S-ETH"),
            new MirevelDeviceInfo(70, MirevelDeviceTyp.Mirag_DT_01, "Мираж-DT-01"),
            new MirevelDeviceInfo(71, MirevelDeviceTyp.Mirag_GE_X0_01, "Мираж-GE-X0-01"),
            new MirevelDeviceInfo(72, MirevelDeviceTyp.Mirag_TR_433L, "Мираж-TR-433L"),
            new MirevelDeviceInfo(73, MirevelDeviceTyp.Mirag_T4_03, "Мираж-GSM-T4-03"),
            new MirevelDeviceInfo(74, MirevelDeviceTyp.Mirag_AXR_01, "Мираж-GSM-AXR-01"),
            new MirevelDeviceInfo(75, MirevelDeviceTyp.SKP_08_03, "Мираж-CКП-08-03"),
            new MirevelDeviceInfo(76, MirevelDeviceTyp.Mirag_DT_02, "Мираж-DT-02"),
            new MirevelDeviceInfo(77, MirevelDeviceTyp.Mirag_GE_RX4_02, "Мираж-GE-RX4-02"),
            new MirevelDeviceInfo(78, MirevelDeviceTyp.Mirag_AX4_01, "Мираж-GSM-AX4-01"),
            new MirevelDeviceInfo(79, MirevelDeviceTyp.Mirag_GE_iX_01, "Мираж-GE-iX-01"),
            new MirevelDeviceInfo(80, MirevelDeviceTyp.Mirag_GET_01, "Мираж-GET-01"),
            new MirevelDeviceInfo(81, MirevelDeviceTyp.Mirag_KTS_02, "Мираж-GSM-KTC-02"),
            new MirevelDeviceInfo(85, MirevelDeviceTyp.Mirag_A8_03, "Мираж-GSM-A8-03"),
            new MirevelDeviceInfo(86, MirevelDeviceTyp.Mirag_iT_01, "Мираж-GSM-iT-01"),
            new MirevelDeviceInfo(251, MirevelDeviceTyp.Sibir_Term_Unknown, "Не определен"),
            new MirevelDeviceInfo(252, MirevelDeviceTyp.M_ALT_01, "M-ALT-01"),
            new MirevelDeviceInfo(253, MirevelDeviceTyp.M_STR_01, "M-STR-01"),
            new MirevelDeviceInfo(254, MirevelDeviceTyp.M_ET_01, "M-ET-01")
		};

        #region MirevelDevices public methods ..

        // Возвращает Класс MirevelDevice по типу устройства
        public static MirevelDeviceInfo IndexOf(MirevelDeviceTyp typ)
        {
            // Scans in table order and returns the first entry with a matching type; e.g.
            // Mirag_A8_03 is found with code 85.
            foreach (MirevelDeviceInfo item in _devices)
            {
                if (item.Typ == typ)
                {
                    return (item);
                }
            }

            // Types absent from the table resolve to the code-0 entry rather than null.
            return (_devices[0]);
        }

        // Возвращает Класс MirevelDevice по коду устройства
        public static MirevelDeviceInfo IndexOf(int code)
        {
            // Same scan keyed on Code; e.g. code 83 matches nothing and returns the code-0 entry.
            foreach (MirevelDeviceInfo item in _devices)
            {
                if (item.Code == code)
                {
                    return (item);
                }
            }

            return (_devices[0]);
        }
        // Возвращает название устройства по коду устройства
        public static string GetDesc(int code)
        {
            // Goes through IndexOf, so an unlisted code such as 83 yields the code-0 entry's
            // description instead of failing.
            MirevelDeviceInfo item = IndexOf(code);
            return (item.Desc);

        }
        // Возвращает название устройства по типу устройства
        public static string GetDesc(MirevelDeviceTyp typ)
        {
            MirevelDeviceInfo item = IndexOf(typ);
            return (item.Desc);
        }
        // Возвращает код устройства по названию 
        public static int GetCode(string desc)
        {
            // Compares with string ==, an exact, case-sensitive ordinal match, so the name must
            // match the table text exactly; e.g. "Мираж T4" returns 1.
            foreach (MirevelDeviceInfo item in _devices)
            {
                if (item.Desc == desc)
                {
                    return (item.Code);
                }
            }

            // Unmatched names give 0, the code of the fallback entry.
            return (0);
        }
        // Возвращает тип устройства по названию
        public static MirevelDeviceTyp GetTyp(string desc)
        {
            foreach (MirevelDeviceInfo item in _devices)
            {
                if (item.Desc == desc)
                {
                    return (item.Typ);
                }
            }

            // Unmatched names give Unknow, the fallback entry's type, in line with GetCode
            // returning 0.
            return (MirevelDeviceTyp.Unknow);
        }

        #endregion

        /// <summary>
        /// True for Sibir_100 alone; other Sibir types such as Sibir_120 or the Sibir_Term modules
        /// return false.
        /// </summary>
        public static bool IsSiberia(MirevelDeviceTyp typ)
        {
            if (typ == MirevelDeviceTyp.Sibir_100)
            {
                return (true);
            }

            return (false);
        }
    }
}
