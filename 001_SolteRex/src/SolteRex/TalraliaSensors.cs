/*
 * Keeps a static catalog of radio sensor types keyed by ClVer, Info and Desc, and looks up the
 * entry for given type bytes, returning a new Unknow entry when none matches.
 */
using System;
using System.Collections.Generic;

namespace SolteRex
{
    /// <summary>
    /// Description of one sensor type whose values are fixed by the constructor and exposed
    /// read-only.
    /// </summary>
    public class TalraliaSensor
    {
        private ReiltaSensorTyp _typ;
        private Int32 _clver;
        private Int32 _info;
        private Int32 _desc;
        private String _title;

        public ReiltaSensorTyp Typ { get { return this._typ; } }
        public Int32 ClVer { get { return this._clver; } }
        public Int32 Info { get { return this._info; } }
        public Int32 Desc { get { return this._desc; } }
        public String Title { get { return this._title; } }

        public TalraliaSensor(ReiltaSensorTyp typ, Int32 clver, Int32 info, Int32 desc, String title)
        {
            this._typ = typ;
            this._clver = clver;
            this._info = info;
            this._desc = desc;
            this._title = title;
        }
    }

    public static class TalraliaSensorsTypes
    {
        /// <summary>
        /// Linear scan of List that compares ClVer only on its high nibble and requires Info and
        /// Desc to match exactly; the first match in list order wins. Example: clver 0x1F, info
        /// 0x41, desc 0x10 masks to 0x10, the same as the 0x11 entry, so that Fire entry is
        /// returned.
        /// </summary>
        public static TalraliaSensor GetTalraliaSensorsByType(Int32 clver, Int32 info, Int32 desc)
        {
            foreach (TalraliaSensor item in List)
            {
                if (((item.ClVer & 0xF0) == (clver & 0xF0)) && (item.Info == info) && (item.Desc == desc))
                {
                    return item;
                }
            }
            return new TalraliaSensor(ReiltaSensorTyp.Unknow, 0, 0, 0, "Неизвестный тип");
        }

        /// <summary>
        /// Entry order matters because lookup returns the first hit; the leading Unknow entry
        /// catches any ClVer below 0x10 with Info and Desc both 0.
        /// </summary>
        public static List<TalraliaSensor> List = new List<TalraliaSensor>()
        {
            new TalraliaSensor(ReiltaSensorTyp.Unknow, 0, 0, 0, ""),

            #region из кода на момент 3.7.1

            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x13, 0x10, 0x10, "Фотон-Ш2-РК"),
            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x13, 0x11, 0x10, "Фотон-РК"),
            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x13, 0x11, 0x10, "Фотон-РК"),
            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x14, 0x21, 0x10, "МК-РК-1"),
            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x14, 0x25, 0x20, "МК-РК-2"),
            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x13, 0x31, 0x10, "Стекло-3-РК"),
            new TalraliaSensor(ReiltaSensorTyp.Fire, 0x11, 0x41, 0x10, "ПД-РК"),
            new TalraliaSensor(ReiltaSensorTyp.Fire, 0x11, 0x51, 0x10, "ИПР-РК"),
            new TalraliaSensor(ReiltaSensorTyp.Guard, 0x31, 0x30, 0x80, "КТС-РК"),

            #endregion
        };
    }

}
