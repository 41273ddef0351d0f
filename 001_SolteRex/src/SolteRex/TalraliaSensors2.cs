/*
 * Maps a radio device's pair of codes (clver, info) to an entry holding a type, the two codes and
 * a display title. GetTalraliaSensorsByType first scans the static List table and returns a fresh
 * copy of the first match, which may be flagged and retitled as unsupported by the panel firmware.
 * When nothing matches, it builds a generic title from the upper four bits of each code instead.
 * TalraliaSensor2 is the plain holder that both paths return.
 */
using System;
using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>
    /// Typ, ClVer and Info are fixed at construction; only Title and IsNotSupportedByFirmware can
    /// change afterwards.
    /// </summary>
    public class TalraliaSensor2
    {
        private RadioSensorTyp _typ;
        private Int32 _clver;
        private Int32 _info;

        private String _title;

        public RadioSensorTyp Typ { get { return this._typ; } }
        public Int32 ClVer { get { return this._clver; } }
        public Int32 Info { get { return this._info; } }

        public String Title
        {
            get { return this._title; }
            // A null assignment is ignored and the previous title stays. The constructor does not
            // make this check, so it can still store a null title.
            set { if (value != null) { this._title = value; } }
        }


        /// <summary>
        /// GetTalraliaSensorsByType sets this on the copy it returns, never on the entries of List.
        /// </summary>
        public Boolean IsNotSupportedByFirmware { get; set; }


        public TalraliaSensor2(RadioSensorTyp typ, Int32 clver, Int32 info, String title)
        {
            this._typ = typ;
            this._clver = clver;
            this._info = info;
            this._title = title;
            this.IsNotSupportedByFirmware = false;
        }
    }

    public static class TalraliaSensorsTypes2
    {
        /// <summary>
        /// The first List entry whose ClVer and Info both equal the arguments wins, so entry order
        /// decides the result if a pair ever appears twice. The fallback classification runs only
        /// when the loop finds no match.
        /// </summary>
        public static TalraliaSensor2 GetTalraliaSensorsByType(Int32 clver, Int32 info, Int32 desc, MirevelDeviceModel model)
        {
            foreach (TalraliaSensor2 item in List)
            {
                if (item.ClVer == clver && item.Info == info)
                {
                    // A new object is built so that the flagging and retitling below leave the
                    // shared table entry unchanged for later lookups.
                    var result = new TalraliaSensor2(item.Typ, item.ClVer, item.Info, item.Title);

                    // Without a model or its BlockDvn, the copy is returned unflagged, with the
                    // plain table title.
                    if(model != null && model.Config.BlockDvn != null)
                    {
                        // Codes 0x21/0x41 and 0x11/0x85 are marked unsupported only when
                        // BlockDvn.IsTalralia4 is false.
                        if (item.ClVer == 0x21 && item.Info == 0x41 && model.Config.BlockDvn.IsTalralia4 == false)
                        {
                            result.IsNotSupportedByFirmware = true;
                        }
                        if (item.ClVer == 0x11 && item.Info == 0x85 && model.Config.BlockDvn.IsTalralia4 == false)
                        {
                            result.IsNotSupportedByFirmware = true;
                        }

                        // The firmware-update warning is prepended to the table title; the copy
                        // keeps the table's type and codes.
                        if (result.IsNotSupportedByFirmware == true)
                        {
                            result.Title = "Обновите ПО, не поддерживается " + item.Title;
                        }
                    }


                    return result;


                }
            }

            // The fallback reads the upper nibble of each code. For example, clver 0x12 with info
            // 0x35 is not in List, gives sysClass 1 and sysType 3, and produces the sensor class
            // with its surface acoustic detector subtype, keeping the original codes.
            Byte sysClass = (Byte)((clver >> 4) & 0x0F);
            Byte sysType = (Byte)((info >> 4) & 0x0F);

            String typeClass;
            // Each known class has its own subtype table, and an unlisted subtype in a known class
            // gets the undefined suffix. For example, clver 0x2F with info 0x90 gives sysClass 2
            // and sysType 9, so the title is the actuator class marked undefined.
            switch (sysClass)
            {
                case 0:
                    typeClass = "Системное устройство";
                    switch (sysType)
                    {
                        case 1:
                            typeClass = typeClass + " (" + "Координатор" + ")";
                            break;
                        case 2:
                            typeClass = typeClass + " (" + "Роутер" + ")";
                            break;
                        default:
                            typeClass = typeClass + " (" + "Неопределено" + ")";
                            break;
                    }
                    break;
                case 1:
                    typeClass = "Датчик";
                    switch (sysType)
                    {
                        case 1:
                            typeClass = typeClass + " (" + "Извещатель охранный оптико-электронный" + ")";
                            break;
                        case 2:
                            typeClass = typeClass + " (" + "Извещатель охранный магнитоконтактный" + ")";
                            break;
                        case 3:
                            typeClass = typeClass + " (" + "Извещатель охранный поверхностный звуковой" + ")";
                            break;
                        case 4:
                            typeClass = typeClass + " (" + "Извещатель пожарный дымовой" + ")";
                            break;
                        case 5:
                            typeClass = typeClass + " (" + "Извещатель пожарный ручной" + ")";
                            break;
                        case 6:
                            typeClass = typeClass + " (" + "Сигнализатор тревожный" + ")";
                            break;
                        case 7:
                            typeClass = typeClass + " (" + "Логический датчик" + ")";
                            break;
                        case 8:
                            typeClass = typeClass + " (" + "Аналоговый датчик" + ")";
                            break;
                        case 9:
                            typeClass = typeClass + " (" + "Кнопка тревожная контролируемая" + ")";
                            break;
                        case 10:
                            typeClass = typeClass + " (" + "Кнопка тревожная неконтролируемая" + ")";
                            break;
                        default:
                            typeClass = typeClass + " (" + "Неопределено" + ")";
                            break;
                    }
                    break;
                case 2:
                    typeClass = "Исполнительное устройство";
                    switch (sysType)
                    {
                        case 1:
                            typeClass = typeClass + " (" + "Оповещатель световой" + ")";
                            break;
                        case 2:
                            typeClass = typeClass + " (" + "Оповещатель звуковой" + ")";
                            break;
                        case 3:
                            typeClass = typeClass + " (" + "Реле" + ")";
                            break;
                        default:
                            typeClass = typeClass + " (" + "Неопределено" + ")";
                            break;
                    }
                    break;
                case 3:
                    typeClass = "Интерфейсное устройство";
                    switch (sysType)
                    {
                        case 1:
                            typeClass = typeClass + " (" + "Устройство ввода" + ")";
                            break;
                        case 2:
                            typeClass = typeClass + " (" + "Устройство вывода" + ")";
                            break;
                        case 3:
                            typeClass = typeClass + " (" + "Устройство ввода-вывода" + ")";
                            break;
                        default:
                            typeClass = typeClass + " (" + "Неопределено" + ")";
                            break;
                    }
                    break;
                default:
                    // Classes 4 to 15 return the unknown-device entry with both codes set to zero,
                    // so the caller's codes are not kept. For example, clver 0x45 gives sysClass 4
                    // and lands here.
                    return new TalraliaSensor2(RadioSensorTyp.Unknow, 0, 0, "Неизвестное устройство");
            }
            // A known-class fallback keeps the caller's codes but carries the Unknow type, since
            // no table entry supplied one.
            return new TalraliaSensor2(RadioSensorTyp.Unknow, clver, info, typeClass);
        }

        /// <summary>
        /// GetTalraliaSensorsByType scans this table in order. The first entry, with codes 0 and 0
        /// and an empty title, answers a 0/0 lookup before the fallback can run. Several code pairs
        /// may share one title, as the last three entries show.
        /// </summary>
        public static List<TalraliaSensor2> List = new List<TalraliaSensor2>()
        {
            new TalraliaSensor2(RadioSensorTyp.Unknow, 0, 0, ""),

            new TalraliaSensor2(RadioSensorTyp.Fire, 0x11, 0x41, "ПД-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x15, 0x21, "МК-РК-1"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x16, 0x25, "МК-РК-2"),
            new TalraliaSensor2(RadioSensorTyp.Fire, 0x11, 0x51, "ИПР-РК"),
            new TalraliaSensor2(RadioSensorTyp.Mode, 0x31, 0x30, "КТС-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x14, 0x11, "Фотон-12-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x15, 0x11, "Фотон-19-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x16, 0x10, "Фотон-Ш-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x17, 0x11, "Фотон-12Б-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x13, 0x31, "Стекло-3-РК"),
            new TalraliaSensor2(RadioSensorTyp.System, 0x04, 0x22, "БРШС-РК-РТР"),
            new TalraliaSensor2(RadioSensorTyp.System, 0x05, 0x23, "БРШС-Р-РТР"),
            new TalraliaSensor2(RadioSensorTyp.Siren, 0x21, 0x41, "Трубач-РК"),
            new TalraliaSensor2(RadioSensorTyp.Leak, 0x11, 0x85, "СТЗ-РК"),

            new TalraliaSensor2(RadioSensorTyp.Guard, 0x14, 0x21, "МК-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x14, 0x25, "МК-РК"),
            new TalraliaSensor2(RadioSensorTyp.Guard, 0x13, 0x11, "Фотон-РК"),

        };
    }


}
