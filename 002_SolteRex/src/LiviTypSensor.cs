/*
 * Maps 16-bit sensor type codes to labels given by EnumText. The ushort base keeps every code
 * within two bytes, and the largest code, 0xf105, is 61701. Members are not listed in numeric
 * order, so TS (0x100D) follows the repeater codes.
 */
namespace SolteRex
{
    public enum LiviTypSensor : ushort
    {
        [EnumText("Livi MS Датчик движения")]
        MS = 0x1000,
        [EnumText("Livi CS Датчик открытия")]
        CS = 0x1001,
        [EnumText("Livi FS Датчик дыма")]
        FS = 0x1002,
        [EnumText("Livi LS Датчик протечки воды")]
        LS = 0x1003,
        [EnumText("Livi RC Датчик потребления ресурсов")]
        RC = 0x1004,
        [EnumText("Livi Socket Умная розетка")]
        LiviSocket = 0x1005,
        [EnumText("Livi RFID Пульт управления охраной")]
        LiviRFID = 0x1006,
        [EnumText("Livi Key Fob Пульт управления")]
        LiviKeyFob = 0x1007,
        [EnumText("Livi GS Датчик разбития стекла")]
        GS = 0x1008,
        [EnumText("Livi Siren Сирена")]
        LiviSiren = 0x1009,
        [EnumText("Livi VS Датчик удара")]
        VS = 0x100E,
        [EnumText("Livi Relay Реле")]
        LiviRelay = 0x1105,
        /// <summary>
        /// Shares its label with LiviRFID, and the two codes differ only in the high byte (0x11
        /// versus 0x10), so the label alone cannot tell them apart.
        /// </summary>
        [EnumText("Livi RFID Пульт управления охраной")]
        LiviRFIDTamper = 0x1106,
        [EnumText("Livi RTR Ретранслятор")]
        LiviRtr = 0xf005,
        [EnumText("Livi RTR Ретранслятор с АКБ")]
        LiviRtr2 = 0xf105,
        [EnumText("Livi TS Датчик температуры")]
        TS = 0x100D,
        [EnumText("Livi HTS Датчик температуры и влажности")]
        HTS = 0x1010,
        [EnumText("Livi Relay 12/24 Реле «сухой контакт»")]
        LiviRelay2 = 0x1205,
        [EnumText("Livi MSW Датчик движения «штора»")]
        MSW = 0x1100,
        [EnumText("Livi US Универсальный датчик")]
        US = 0x100F,
        [EnumText("Livi KD Клавиатура")]
        LiviKD = 0x1015,
        [EnumText("Livi RLC Выход управления")]
        RLC = 0x1016,
        /// <summary>
        /// CS, CSM and CS2 share the low byte 0x01 and differ only in the high byte: 0x10, 0x11 and
        /// 0x12.
        /// </summary>
        [EnumText("Livi CSM Датчик открытия")]
        CSM = 0x1101,
        [EnumText("Livi FS 2 Датчик дыма")]
        FS2 = 0x1102,
        [EnumText("Livi VS 2 Датчик удара")]
        VS2 = 0x110E,
        [EnumText("Livi CS 2 Датчик открытия")]
        CS2 = 0x1201,
    }
}
