/*
 * Holds the service-block table loaded from the Service.xml resource and answers lookups from a
 * block type to its command code and description, as used by every service block constructor.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace SolteRex
{
    public class MirevelServiceDesc
    {
        private MirevelServiceBlockTyp _typ;
        private MirevelServiceBlockProp _prop;
        private MsrvCommandServiceCode _command;
        private string _desc;

        public MirevelServiceBlockTyp Typ { get { return _typ; } set { _typ = value; } }
        public MirevelServiceBlockProp Prop { get { return _prop; } set { _prop = value; } }
        public MsrvCommandServiceCode Command { get { return _command; } set { _command = value; } }
        public string Desc { get { return _desc; } set { _desc = value; } }

        public MirevelServiceDesc()
        {
        }
    }

    public static class MirevelServiceTable
    {
        private static string XML_PATH = "Service.xml";
        private static List<MirevelServiceDesc> _items;

        public static List<MirevelServiceDesc> Items { get { return _items; } }

        static MirevelServiceTable()
        {
            // Runs once, on first use of the class; if loading throws, every later use of the
            // class throws TypeInitializationException.
            _items = (List<MirevelServiceDesc>)Xmler.LoadResource(XML_PATH, typeof(List<MirevelServiceDesc>));
        }

        public static MsrvCommandServiceCode GetCode(MirevelServiceBlockTyp typ)
        {
            // A linear scan in which the first matching row wins, so a duplicated type uses its
            // earliest entry; if the loaded list is null the foreach throws.
            foreach (MirevelServiceDesc s in Items)
            {
                if (s.Typ == typ)
                    return s.Command;
            }

            return MsrvCommandServiceCode.Unknow;
        }

        public static string GetDesc(MirevelServiceBlockTyp typ)
        {
            foreach (MirevelServiceDesc s in Items)
            {
                if (s.Typ == typ)
                    return s.Desc;
            }

            // A type with no row is marked by an empty string, not null.
            return "";
        }
    }
}
