/*
 * Keeps one process-wide list of block descriptors, loaded once by the static constructor from the
 * "Base.xml" resource through Xmler.LoadResource, and answers lookups by block type. Each public
 * getter calls Search, which scans Items in order, and returns a fixed fallback when no entry
 * matches: MSRV_UNKNOW, 0 or an empty string. Replacing Items through its setter changes what
 * every later lookup sees.
 */
using System;
using System.Collections.Generic;

namespace SolteRex
{
    public class DeviceBlockBaseDesc
    {
        public DeviceBlockBaseTyp Typ;
        public Int32 Size;
        public MsrvCommandCode CmdWrite;
        public MsrvCommandCode CmdRead;
        public string Desc;
    }

    public class DeviceBlockBaseTable
    {
        private const string XML_PATH = "Base.xml";
        private static List<DeviceBlockBaseDesc> _items;

        public static List<DeviceBlockBaseDesc> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }
        static DeviceBlockBaseTable()
        {
            _items = (List<DeviceBlockBaseDesc>)Xmler.LoadResource(XML_PATH,  typeof(List<DeviceBlockBaseDesc>));
        }
        /// <summary>
        /// Linear scan that returns the first entry with a matching Typ, so a duplicate type later
        /// in the list is never reached; returns null when nothing matches.
        /// </summary>
        private static DeviceBlockBaseDesc Search(DeviceBlockBaseTyp typ)
        {
            foreach (DeviceBlockBaseDesc db in Items)
            {
                if (db.Typ == typ) return db;
            }
            return null;
        }
        /// <summary>
        /// For a found entry, write=true selects CmdWrite and write=false selects CmdRead.
        /// </summary>
        public static MsrvCommandCode GetCommandCode(DeviceBlockBaseTyp typ, bool write)
        {
            DeviceBlockBaseDesc db = Search(typ);
            if (db != null)
            {
                if (write)
                {
                    return db.CmdWrite;
                }
                else
                {
                    return db.CmdRead;
                }
            }
            return MsrvCommandCode.MSRV_UNKNOW;
        }
        public static Int32 GetSize(DeviceBlockBaseTyp typ)
        {
            DeviceBlockBaseDesc db = Search(typ);
            if (db != null)
            {
                return db.Size;
            }
            return 0;
        }
        public static string GetDesc(DeviceBlockBaseTyp typ)
        {
            DeviceBlockBaseDesc db = Search(typ);
            if (db != null)
            {
                return db.Desc;
            }
            return "";
        }
    }
}
