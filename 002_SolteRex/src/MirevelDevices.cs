/*
 * Maps device type codes read from a device to host-side enum values and display descriptions,
 * using one static table of MirevelDeviceInfo entries. Every lookup in MirevelDevices scans that
 * table from the start and returns the first entry whose code, type or description matches.
 * Lookups by code or type fall back to the first entry (code 0, Unknow) when nothing matches,
 * while lookups by description return 0 or Unknow. MirevelDeviceInfo objects carry the three
 * values, and its type-only constructor copies them out of the table.
 */
namespace SolteRex {
    /// <summary>
    /// Класс, содержащий информацию об устройстве "Мираж", "Сибирь"
    /// </summary>
    public class MirevelDeviceInfo {
        /// <summary>
        /// _code and _typ are assigned only in the constructors, so they stay fixed for the
        /// object's lifetime; only _desc can change afterwards, through Desc.
        /// </summary>
        private int _code;
        /// <summary>
        /// _typ has no access modifier, so it is private like the other two fields.
        /// </summary>
        SolteRex.MirevelDeviceTyp _typ;
        private string _desc;

        /// <summary>
        /// идентификатор типа устройства, читаемый внутри устройства (SKP_TypDevice)
        /// </summary>
        public int Code {
            get {
                return _code;
            }
        }
        /// <summary>
        /// перечисление типов устройств, созданное специально для хост-программы
        /// </summary>
        public SolteRex.MirevelDeviceTyp Typ {
            get {
                return _typ;
            }
        }
        /// <summary>
        /// описание устройства, которое будет отображаться в хост-программе
        /// </summary>
        public string Desc {
            get {
                return _desc;
            }

            // Desc is the only writable value. The lookup methods of MirevelDevices return the
            // table's own entry objects, so setting Desc on one of them changes what every later
            // GetDesc, GetCode and GetTyp call sees for that entry.
            set {
                _desc = value;
            }
        }
        /// <summary>
        /// конструктор, создающий объект по параметрам
        /// </summary>
        /// <param name="code">идентификатор типа устройства, читаемый внутри устройства</param>
        /// <param name="typ">перечисление типов устройств, созданное специально для хост-программы</param>
        /// <param name="desc">описание устройства, которое будет отображаться в хост-программе</param>
        public MirevelDeviceInfo(int code, MirevelDeviceTyp typ, string desc) {
            // The three values are stored as given, with no check against the static table, so a
            // pair of code and type that disagrees with the table is accepted.
            _code = code;
            _typ = typ;
            _desc = desc;
        }
        /// <summary>
        /// конструктор, создающий объект по типу устройства внутри хост-программы
        /// </summary>
        /// <param name="typ">перечисление типов устройств, созданное специально для хост-программы</param>
        public MirevelDeviceInfo(MirevelDeviceTyp typ) {
            // The type is resolved through the table, and a type with no entry yields entry 0. The
            // object then gets code 0, type Unknow and description "Не определено" rather than the
            // type that was passed in. The values are copied into this object rather than keeping
            // the table entry, so setting Desc here leaves the table unchanged.
            MirevelDeviceInfo devInfo = SolteRex.MirevelDevices.IndexOf(typ);
            this._code = devInfo.Code;
            this._typ = devInfo.Typ;
            this._desc = devInfo.Desc;
        }
        /// <summary>
        /// Метод возвращает описание устройства
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Returns Desc unchanged, so anything that formats the object with ToString shows the
            // same text. The result is null if null was passed as the description to the
            // three-argument constructor.
            return _desc;
        }
    }

    /// <summary>
    /// Класс, содержащий информацию об устройствах "Мираж", "Сибирь"
    /// </summary>
    public class MirevelDevices {
        /// <summary>
        /// Linear scan in table order that returns the entry object itself, not an array position.
        /// For a type that is present, the match is the entry carrying that type.
        /// </summary>
        public static SolteRex.MirevelDeviceInfo IndexOf(SolteRex.MirevelDeviceTyp typ) {
            foreach (SolteRex.MirevelDeviceInfo i in _devices) {
                if (i.Typ == typ) return i;
            }
            // Reached only on a miss. Entry 0 holds Unknow, so a missing type looks exactly like a
            // request for Unknow unless the caller compares the returned Typ with the one it asked
            // for.
            return _devices[0];
        }
        /// <summary>
        /// Same scan, matching by code. Codes in the table have gaps, so an entry is found by value
        /// and not by position. For example, code 59 has no entry and returns entry 0, while code
        /// 60 returns the entry for Mirag_SD_03.
        /// </summary>
        public static SolteRex.MirevelDeviceInfo IndexOf(int code) {
            foreach (SolteRex.MirevelDeviceInfo i in _devices) {
                if (i.Code == code) return i;
            }
            return _devices[0];
        }
        /// <summary>
        /// A code that is absent yields "Не определено", the description of entry 0, so this never
        /// returns null for a missing code.
        /// </summary>
        public static string GetDesc(int code) {
            return SolteRex.MirevelDevices.IndexOf(code).Desc;
        }
        /// <summary>
        /// A type with no table entry gets the description of entry 0, exactly as in the code-based
        /// overload.
        /// </summary>
        public static string GetDesc(SolteRex.MirevelDeviceTyp typ) {
            return SolteRex.MirevelDevices.IndexOf(typ).Desc;
        }
        /// <summary>
        /// Compares whole strings with ==, which is exact and case-sensitive, and the first match
        /// wins. Descriptions are not unique: "STEMAX ZE10" belongs to both code 122 and code
        /// 16777338, and this returns 122 because that entry comes first.
        /// </summary>
        public static int GetCode(string desc) {
            foreach (SolteRex.MirevelDeviceInfo i in _devices) {
                if (i.Desc == desc) return i.Code;
            }
            // Returned for an unknown or null description. It equals entry 0's own code, so the
            // caller cannot tell a miss from a lookup of "Не определено".
            return 0;
        }
        /// <summary>
        /// Same first-match rule as GetCode, so "STEMAX ZE10" gives STEMAX_ZE10 and never SKP_ZE.
        /// "Не определено" and "Не определен" are different strings and give Unknow and
        /// Sibir_Term_Unknown respectively.
        /// </summary>
        public static SolteRex.MirevelDeviceTyp GetTyp(string desc) {
            foreach (SolteRex.MirevelDeviceInfo i in _devices) {
                if (i.Desc == desc) return i.Typ;
            }
            // Unknow is also the type of entry 0, so a miss is indistinguishable from looking up
            // "Не определено".
            return SolteRex.MirevelDeviceTyp.Unknow;
        }
        #region свойства устройств (выделены в функции для более удобного поиска)
        /// <summary>
        /// True only for Sibir_100. Sibir_120 and every Sibir_Term_* type give false.
        /// </summary>
        public static bool IsSiberia(SolteRex.MirevelDeviceTyp typ) {
            if (typ == SolteRex.MirevelDeviceTyp.Sibir_100) return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Every member of the class is static, so an instance carries no state and is not needed
        /// to call any of them.
        /// </summary>
        public MirevelDevices() {
        }

        /// <summary>
        /// Lookup table shared by every static method above. Entry 0 must stay at the front,
        /// because IndexOf and both GetDesc overloads fall back to _devices[0] on a miss. Order
        /// also decides which entry wins when a description repeats. Codes have gaps, and the last
        /// three are far larger than the rest, so an entry's position tells nothing about its code.
        /// The array is built when the class is first used, including through the type-only
        /// MirevelDeviceInfo constructor.
        /// </summary>
        static MirevelDeviceInfo[] _devices = new MirevelDeviceInfo[]{
                new SolteRex.MirevelDeviceInfo(0,SolteRex.MirevelDeviceTyp.Unknow,"Не определено"),
                new SolteRex.MirevelDeviceInfo(1,SolteRex.MirevelDeviceTyp.Mirag_T4_01,"Мираж T4"),
                new SolteRex.MirevelDeviceInfo(2,SolteRex.MirevelDeviceTyp.Mirag_C4_01,"Мираж С4"),
                new SolteRex.MirevelDeviceInfo(3,SolteRex.MirevelDeviceTyp.Mirag_M8_01,"Мираж M8"),
                new SolteRex.MirevelDeviceInfo(4,SolteRex.MirevelDeviceTyp.Mirag_S,"Мираж GSM-S (ВЭРС24)"),
                new SolteRex.MirevelDeviceInfo(5,SolteRex.MirevelDeviceTyp.Mirag_T,"Мираж GSM-T (ВЭРС1)"),
                new SolteRex.MirevelDeviceInfo(6,SolteRex.MirevelDeviceTyp.Reserved_6,"Код 6"),
                new SolteRex.MirevelDeviceInfo(7,SolteRex.MirevelDeviceTyp.SKP_08,"Мираж-CКП-08"),
                new SolteRex.MirevelDeviceInfo(8,SolteRex.MirevelDeviceTyp.Reserved_8,"Код 8"),
                new SolteRex.MirevelDeviceInfo(9,SolteRex.MirevelDeviceTyp.STM_01,"СТМ"),
                new SolteRex.MirevelDeviceInfo(10,SolteRex.MirevelDeviceTyp.SMKU_01,"СМКУ-01"),
                new SolteRex.MirevelDeviceInfo(11,SolteRex.MirevelDeviceTyp.USPD_01,"Мираж УСПД"),
                new SolteRex.MirevelDeviceInfo(12,SolteRex.MirevelDeviceTyp.OTK_01,"ОТК"),
                new SolteRex.MirevelDeviceInfo(13,SolteRex.MirevelDeviceTyp.DTMF_Receiver,"DTMF Reciever"),
                new SolteRex.MirevelDeviceInfo(14,SolteRex.MirevelDeviceTyp.SKP_08_01,"Мираж-CКП-08-01"),
                new SolteRex.MirevelDeviceInfo(15,SolteRex.MirevelDeviceTyp.SKP_08_02,"Мираж-CКП-08-02"),
                new SolteRex.MirevelDeviceInfo(16,SolteRex.MirevelDeviceTyp.LineConc,"Линейный концентратор"),
                new SolteRex.MirevelDeviceInfo(17,SolteRex.MirevelDeviceTyp.Sibir_100,"Терминал Сибирь-100"),
                new SolteRex.MirevelDeviceInfo(18,SolteRex.MirevelDeviceTyp.Sibir_Term_Flying,"Модуль CDMA (Flying)"),
                new SolteRex.MirevelDeviceInfo(19,SolteRex.MirevelDeviceTyp.Sibir_Term_TR800,"Модуль GSM (TR800)"),
                new SolteRex.MirevelDeviceInfo(20,SolteRex.MirevelDeviceTyp.Sibir_Term_SIM300,"Модуль GSM (SIM300)"),
                new SolteRex.MirevelDeviceInfo(21,SolteRex.MirevelDeviceTyp.Radio_Module,"Радио-модуль"),
                new SolteRex.MirevelDeviceInfo(22,SolteRex.MirevelDeviceTyp.StrelecConv,"Конвертор протоколов Стрелец"),
                new SolteRex.MirevelDeviceInfo(23,SolteRex.MirevelDeviceTyp.SMKU_Water,"Система телемеханики Водозабор"),
                new SolteRex.MirevelDeviceInfo(24,SolteRex.MirevelDeviceTyp.Mirag_CDMA,"Мираж-CDMA-M8"),
                new SolteRex.MirevelDeviceInfo(25,SolteRex.MirevelDeviceTyp.Mirag_HDD_01,"Мираж-HDD"),
                new SolteRex.MirevelDeviceInfo(26,SolteRex.MirevelDeviceTyp.Sibir_Term_TM2,"Модуль GSM (TM2)"),
                new SolteRex.MirevelDeviceInfo(27,SolteRex.MirevelDeviceTyp.Mirag_SD_01,"Мираж-GSM-SD-01"),
                new SolteRex.MirevelDeviceInfo(28,SolteRex.MirevelDeviceTyp.EvalBoard_Sam7,"Отладочная плата ARM7"),
                new SolteRex.MirevelDeviceInfo(29,SolteRex.MirevelDeviceTyp.STM_01_OEM,"СТМ (модуль ОЕМ)"),
                new SolteRex.MirevelDeviceInfo(30,SolteRex.MirevelDeviceTyp.ET_01_OEM,"Ethernet (модуль ОЕМ)"),
                new SolteRex.MirevelDeviceInfo(31,SolteRex.MirevelDeviceTyp.Sibir_Term_WM6615,"Модуль CDMA (WM6615)"),
                new SolteRex.MirevelDeviceInfo(32,SolteRex.MirevelDeviceTyp.Garnovel_A4_01,"Мираж-GSM-A4-01"),
                new SolteRex.MirevelDeviceInfo(33,SolteRex.MirevelDeviceTyp.SMKU_02_Univ,"СМКУ-02 (Универсал)"),
                new SolteRex.MirevelDeviceInfo(34,SolteRex.MirevelDeviceTyp.LigthDevice,"Light Device"),
                new SolteRex.MirevelDeviceInfo(35,SolteRex.MirevelDeviceTyp.SMKU_02_Prof,"Мираж-СМКУ-02"),
                new SolteRex.MirevelDeviceInfo(36,SolteRex.MirevelDeviceTyp.STM_02,"СТМ-02 (пультовая часть)"),
                new SolteRex.MirevelDeviceInfo(37,SolteRex.MirevelDeviceTyp.Mirag_M8_02,"Мираж-GSM-M8-02"),
                new SolteRex.MirevelDeviceInfo(38,SolteRex.MirevelDeviceTyp.Mirag_M4_02,"Мираж-GSM-M4-02"),
                new SolteRex.MirevelDeviceInfo(39,SolteRex.MirevelDeviceTyp.Mirag_KD_01,"Мираж-KD-01"),
                new SolteRex.MirevelDeviceInfo(40,SolteRex.MirevelDeviceTyp.Mirag_M8_02_CDMA,"Мираж-CDMA-M8-02"),
                new SolteRex.MirevelDeviceInfo(41,SolteRex.MirevelDeviceTyp.Mirag_M4_02_CDMA,"Мираж-CDMA-M4-02"),
                new SolteRex.MirevelDeviceInfo(42,SolteRex.MirevelDeviceTyp.Sibir_Term_Wismo218,"Модуль GSM (Wismo218)"),
                new SolteRex.MirevelDeviceInfo(43,SolteRex.MirevelDeviceTyp.Mirag_T4_02,"Мираж-GSM-T4-02"),
                new SolteRex.MirevelDeviceInfo(44,SolteRex.MirevelDeviceTyp.Mirag_T4_02_CDMA,"Мираж-CDMA-T4-02"),
                new SolteRex.MirevelDeviceInfo(45,SolteRex.MirevelDeviceTyp.Transcoder,"Транскодер"),
                new SolteRex.MirevelDeviceInfo(46,SolteRex.MirevelDeviceTyp.Mirag_M4_03,"Мираж-GSM-M4-03"),
                new SolteRex.MirevelDeviceInfo(47,SolteRex.MirevelDeviceTyp.Mirag_KTS_01,"Мираж-GSM-KTC-01"),
                new SolteRex.MirevelDeviceInfo(48,SolteRex.MirevelDeviceTyp.Mirag_A4_03,"Мираж-GSM-A4-03"),
                new SolteRex.MirevelDeviceInfo(49,SolteRex.MirevelDeviceTyp.Mirag_KD_02,"Мираж-КД-02"),
                new SolteRex.MirevelDeviceInfo(50,SolteRex.MirevelDeviceTyp.Mirag_SD_02,"Мираж-GSM-SD-02"),
                new SolteRex.MirevelDeviceInfo(51,SolteRex.MirevelDeviceTyp.Mirag_M8_03,"Мираж-GSM-M8-03"),
                new SolteRex.MirevelDeviceInfo(52,SolteRex.MirevelDeviceTyp.Mirag_A8_01,"Мираж-GSM-A8-01"),
                new SolteRex.MirevelDeviceInfo(53,SolteRex.MirevelDeviceTyp.KKP_04,"ККП-04"),
                new SolteRex.MirevelDeviceInfo(54,SolteRex.MirevelDeviceTyp.Mirag_A4_02,"Мираж-GSM-A4-02"),
                new SolteRex.MirevelDeviceInfo(55,SolteRex.MirevelDeviceTyp.Sibir_Term_Glonas,"Модуль ГЛОНАСС"),
                new SolteRex.MirevelDeviceInfo(56,SolteRex.MirevelDeviceTyp.Mirag_GE_X8_01,"Мираж-GE-X8-01"),
                new SolteRex.MirevelDeviceInfo(57,SolteRex.MirevelDeviceTyp.Mirag_GE_X4_01,"Мираж-GT-X4-01"),
                new SolteRex.MirevelDeviceInfo(58,SolteRex.MirevelDeviceTyp.Mirag_M0_01,"Мираж-M0-01"),
                new SolteRex.MirevelDeviceInfo(60,SolteRex.MirevelDeviceTyp.Mirag_SD_03,"Мираж-GSM-SD-03"),
                new SolteRex.MirevelDeviceInfo(61,SolteRex.MirevelDeviceTyp.Sibir_120,"Терминал Сибирь-120"),
                new SolteRex.MirevelDeviceInfo(62,SolteRex.MirevelDeviceTyp.Mirag_M8_10,"Мираж-GSM-M8-10"),
                new SolteRex.MirevelDeviceInfo(63,SolteRex.MirevelDeviceTyp.Mirag_GE_RX4_01,"Мираж-GE-RX4-01"),
                new SolteRex.MirevelDeviceInfo(64,SolteRex.MirevelDeviceTyp.SKP_12_01,"Мираж-СКП-12-01"),
                new SolteRex.MirevelDeviceInfo(65,SolteRex.MirevelDeviceTyp.EvalBoard_Sam3,"Atmel Board (SAM3)"),
                new SolteRex.MirevelDeviceInfo(66,SolteRex.MirevelDeviceTyp.EvalBoard_Sam9,"Olimex L256-SAM9261)"),
                new SolteRex.MirevelDeviceInfo(67,SolteRex.MirevelDeviceTyp.EvalBoard_Devkit8000,"Devkit8000"),
                new SolteRex.MirevelDeviceInfo(68,SolteRex.MirevelDeviceTyp.SP_01,"SP-01"),
                new SolteRex.MirevelDeviceInfo(69,SolteRex.MirevelDeviceTyp.S_ETH,"S-ETH"),
                new SolteRex.MirevelDeviceInfo(70,SolteRex.MirevelDeviceTyp.Mirag_DT_01,"Мираж-DT-01"),
                new SolteRex.MirevelDeviceInfo(71,SolteRex.MirevelDeviceTyp.Mirag_GE_X0_01,"Мираж-GE-X0-01"),
                new SolteRex.MirevelDeviceInfo(72,SolteRex.MirevelDeviceTyp.Mirag_TR_433L,"Мираж-TR-Ladoga"),
                new SolteRex.MirevelDeviceInfo(73,SolteRex.MirevelDeviceTyp.Mirag_T4_03,"Мираж-GSM-T4-03"),
                new SolteRex.MirevelDeviceInfo(74,SolteRex.MirevelDeviceTyp.Mirag_AXR_01,"Мираж-GSM-AXR-01"),
                new SolteRex.MirevelDeviceInfo(75,SolteRex.MirevelDeviceTyp.SKP_08_03,"Мираж-CКП-08-03"),
                new SolteRex.MirevelDeviceInfo(76,SolteRex.MirevelDeviceTyp.Mirag_DT_02,"Мираж-DT-02"),
                new SolteRex.MirevelDeviceInfo(77,SolteRex.MirevelDeviceTyp.Mirag_GE_RX4_02,"Мираж-GE-RX4-02"),
                new SolteRex.MirevelDeviceInfo(78,SolteRex.MirevelDeviceTyp.Mirag_AX4_01,"Мираж-GSM-AX4-01"),
                new SolteRex.MirevelDeviceInfo(79,SolteRex.MirevelDeviceTyp.Mirag_GE_iX_01,"Мираж-GE-iX-01"),
                new SolteRex.MirevelDeviceInfo(80,SolteRex.MirevelDeviceTyp.Mirag_GET_01,"Мираж-GET-01"),
                new SolteRex.MirevelDeviceInfo(81,SolteRex.MirevelDeviceTyp.Mirag_KTS_02,"Мираж-GSM-KTC-02"),
                new SolteRex.MirevelDeviceInfo(85,SolteRex.MirevelDeviceTyp.Mirag_A8_03,"Мираж-GSM-A8-03"),
                new SolteRex.MirevelDeviceInfo(86,SolteRex.MirevelDeviceTyp.Mirag_iT_01,"Мираж-GSM-iT-01"),
                new SolteRex.MirevelDeviceInfo(87,SolteRex.MirevelDeviceTyp.STEMAX_SX820,"STEMAX SX820"),
                new SolteRex.MirevelDeviceInfo(88,SolteRex.MirevelDeviceTyp.Mirag_KD_04,"Мираж-КД-04"),
                new SolteRex.MirevelDeviceInfo(89,SolteRex.MirevelDeviceTyp.Stemax_TR_Pyronix,"Мираж-TR-Enforcer"),
                new SolteRex.MirevelDeviceInfo(90,SolteRex.MirevelDeviceTyp.F_USB_01,"F-USB-01"),
                new SolteRex.MirevelDeviceInfo(91,SolteRex.MirevelDeviceTyp.Stemax_TR_Astra,"Мираж-TR-Astra"),
                new SolteRex.MirevelDeviceInfo(92,SolteRex.MirevelDeviceTyp.STEMAX_SX810,"STEMAX SX810"),
                new SolteRex.MirevelDeviceInfo(93,SolteRex.MirevelDeviceTyp.Mirag_M8_11,"Мираж-GSM-M8-11"),
                new SolteRex.MirevelDeviceInfo(95,SolteRex.MirevelDeviceTyp.STEMAX_MX810,"STEMAX MX810"),
                new SolteRex.MirevelDeviceInfo(96,SolteRex.MirevelDeviceTyp.STEMAX_SX410,"STEMAX SX410"),
                new SolteRex.MirevelDeviceInfo(98,SolteRex.MirevelDeviceTyp.STEMAX_SX400,"STEMAX SX400"),
                new SolteRex.MirevelDeviceInfo(99,SolteRex.MirevelDeviceTyp.Mirag_A4_04,"Мираж-GSM-A4-04"),
                new SolteRex.MirevelDeviceInfo(102,SolteRex.MirevelDeviceTyp.STEMAX_FX810,"STEMAX FX810"),
                new SolteRex.MirevelDeviceInfo(103,SolteRex.MirevelDeviceTyp.Stemax_UPS122,"STEMAX UPS122"),
                new SolteRex.MirevelDeviceInfo(104,SolteRex.MirevelDeviceTyp.Stemax_RZE_Livi, "STEMAX RZE Livi"),
                new SolteRex.MirevelDeviceInfo(105,SolteRex.MirevelDeviceTyp.LiviSmartHub,"Livi Smart Hub"),
                new SolteRex.MirevelDeviceInfo(107,SolteRex.MirevelDeviceTyp.Mirag_S4, "Мираж-GSM-S4"),
                new SolteRex.MirevelDeviceInfo(108,SolteRex.MirevelDeviceTyp.STEMAX_MX820, "STEMAX MX820"),
                new SolteRex.MirevelDeviceInfo(110,SolteRex.MirevelDeviceTyp.Mirag_A8_04,"Мираж-GSM-A8-04"),
                new SolteRex.MirevelDeviceInfo(111,SolteRex.MirevelDeviceTyp.STEMAX_MX830,"STEMAX MX830"),
                new SolteRex.MirevelDeviceInfo(112,SolteRex.MirevelDeviceTyp.STEMAX_RX410,"STEMAX RX410"),
                new SolteRex.MirevelDeviceInfo(113,SolteRex.MirevelDeviceTyp.Mirag_M8_04,"Мираж-GSM-M8-04"),
                new SolteRex.MirevelDeviceInfo(118,SolteRex.MirevelDeviceTyp.Mirag_DT_03,"Мираж-DT-03"),
                new SolteRex.MirevelDeviceInfo(119,SolteRex.MirevelDeviceTyp.Mirag_T4_04,"Мираж-GSM-T4-04"),
                new SolteRex.MirevelDeviceInfo(120,SolteRex.MirevelDeviceTyp.STEMAX_MX840,"STEMAX MX840"),
                new SolteRex.MirevelDeviceInfo(121,SolteRex.MirevelDeviceTyp.STEMAX_ESP,"STEMAX ESP"),
                new SolteRex.MirevelDeviceInfo(122,SolteRex.MirevelDeviceTyp.STEMAX_ZE10,"STEMAX ZE10"),
                new SolteRex.MirevelDeviceInfo(123,SolteRex.MirevelDeviceTyp.LiviSmartHub4G,"Livi Smart Hub 4G"),
                new SolteRex.MirevelDeviceInfo(124,SolteRex.MirevelDeviceTyp.STEMAX_TX440, "STEMAX TX440"),
                new SolteRex.MirevelDeviceInfo(125,SolteRex.MirevelDeviceTyp.STEMAX_SX812, "STEMAX SX812"),
                new SolteRex.MirevelDeviceInfo(127,SolteRex.MirevelDeviceTyp.Mirag_A8_05,"Мираж-GSM-A8-05"),
                new SolteRex.MirevelDeviceInfo(129,SolteRex.MirevelDeviceTyp.STEMAX_SX510,"STEMAX SX510"),
                new SolteRex.MirevelDeviceInfo(130,SolteRex.MirevelDeviceTyp.STEMAX_BX110,"STEMAX BX110"),
                new SolteRex.MirevelDeviceInfo(245,SolteRex.MirevelDeviceTyp.M_AZE_LEO,"UN Leonardo"),
                new SolteRex.MirevelDeviceInfo(246,SolteRex.MirevelDeviceTyp.LiviFsGsmCom,"Livi FS GSM (COM порт)"),
                new SolteRex.MirevelDeviceInfo(247,SolteRex.MirevelDeviceTyp.LiviFsGsm,"Livi FS GSM (SMS)"),
                new SolteRex.MirevelDeviceInfo(248,SolteRex.MirevelDeviceTyp.UN_Ladoga,"UN Ladoga"),
                new SolteRex.MirevelDeviceInfo(249,SolteRex.MirevelDeviceTyp.UN_Ethernet,"UN Ethernet"),
                new SolteRex.MirevelDeviceInfo(250,SolteRex.MirevelDeviceTyp.UN_WiFi,"UN WiFi"),
                new SolteRex.MirevelDeviceInfo(251,SolteRex.MirevelDeviceTyp.Sibir_Term_Unknown,"Не определен"),
                new SolteRex.MirevelDeviceInfo(252,SolteRex.MirevelDeviceTyp.M_ALT_01,"M-ALT-01"),
                new SolteRex.MirevelDeviceInfo(253,SolteRex.MirevelDeviceTyp.M_STR_01,"M-STR-01"),
                new SolteRex.MirevelDeviceInfo(254,SolteRex.MirevelDeviceTyp.M_ET_01,"M-ET-01"),
                new SolteRex.MirevelDeviceInfo(65638,SolteRex.MirevelDeviceTyp.STEMAX_FX410, "STEMAX FX410"),
                new SolteRex.MirevelDeviceInfo(131174,SolteRex.MirevelDeviceTyp.STEMAX_FX210, "STEMAX FX210"),
                new SolteRex.MirevelDeviceInfo(16777338,SolteRex.MirevelDeviceTyp.SKP_ZE, "STEMAX ZE10")
        };
    }
}
