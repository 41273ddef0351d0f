/*
 * Holds the fixed per-model configuration, loaded once from an XML resource, and answers lookups
 * by device type. The static constructor deserializes the whole list; if loading gives null it
 * throws, and the first use of the class then fails with a TypeInitializationException. Most
 * static getters go through Search, which returns the first entry with a matching Typ or throws
 * for a type the XML lacks. Getters return the lists held by that shared entry, so a caller
 * changing one changes it for every later caller. The smaller classes are the XML sub-sections,
 * with defaults set in their parameterless constructors.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class MirevelDeviceModelConst
    {
        /// <summary>
        /// WPF pack URI of a resource compiled into an assembly; the static constructor reads it
        /// once.
        /// </summary>
        private const String XML_NAME = "pack://application:,,,/SLibX;component/Mirevel/Device/Device.xml";
        /// <summary>
        /// Filled once by the static constructor and shared by all callers; never replaced
        /// afterwards.
        /// </summary>
        private static List<MirevelDeviceModelConst> _devices;

        public MirevelDeviceTyp Typ { get; set; }
        public bool Alone { get; set; }
        public MirevelDeviceModelConstBase Base { get; set; }
        public MirevelDeviceModelConstShl Shls { get; set; }
        public MirevelDeviceModelConstRs485 Rs485 { get; set; }
        public MirevelDeviceModelConstOutputs Outputs { get; set; }
        public MirevelDeviceModelConstKeys Keys { get; set; }
        public List<MirevelDeviceModelConstJournal> Journals { get; set; }
        public List<MirevelSlot> Slots { get; set; }
        public int PartitionStart { get; set; }
        public bool SchedulesVisible { get; set; }
        public List<StiType> StiTypes { get; set; }

        public static List<MirevelDeviceModelConst> Devices
        {
            get { return _devices; }
        }

        static MirevelDeviceModelConst()
        {
            _devices = (List<MirevelDeviceModelConst>)Xmler.LoadResource(XML_NAME, typeof(List<MirevelDeviceModelConst>));
            if (_devices == null)
                throw new System.Exception("Ошибка загрузки '" + @"Device.xml" + "'");
            //загрузка удачна
        }

        /// <summary>
        /// Every section gets a non-null default, but the Rs485 section's Childs list is not
        /// created here and stays null unless the XML sets it.
        /// </summary>
        public MirevelDeviceModelConst()
        {
            Base = new MirevelDeviceModelConstBase();
            Shls = new MirevelDeviceModelConstShl();
            Rs485 = new MirevelDeviceModelConstRs485();
            Outputs = new MirevelDeviceModelConstOutputs();
            Keys = new MirevelDeviceModelConstKeys();
            Journals = new List<MirevelDeviceModelConstJournal>();
            Slots = new List<MirevelSlot>();
            PartitionStart = 0;
            SchedulesVisible = false;
            StiTypes = new List<StiType>();
        }

        public override string ToString()
        {
            return MirevelDevices.GetDesc(Typ);
        }

        /// <summary>
        /// Serializes a list holding one default-built entry to a fixed file path, giving XML of
        /// the shape the static constructor reads.
        /// </summary>
        private static void TestCreate()
        {
            List<MirevelDeviceModelConst> list = new List<MirevelDeviceModelConst>();

            MirevelDeviceModelConst device = new MirevelDeviceModelConst();
            list.Add(device);

            Xmler.SaveSerialize(@"C:\1.xml", list);
        }

        /// <summary>
        /// Linear scan that stops at the first match, so with duplicate Typ entries the later ones
        /// are never returned.
        /// </summary>
        public static MirevelDeviceModelConst Search(MirevelDeviceTyp typ)
        {
            foreach (MirevelDeviceModelConst device in _devices)
            {
                if (device.Typ == typ)
                    return device;
            }
            throw new System.Exception("Не реализовано устройство " + typ.ToString());
        }

        /// <summary>
        /// Collects the types whose entries have Alone set, in the order the XML lists them.
        /// </summary>
        public static List<MirevelDeviceTyp> GetAloneDevices()
        {
            List<MirevelDeviceTyp> list = new List<MirevelDeviceTyp>();
            foreach (MirevelDeviceModelConst device in _devices)
            {
                if (device.Alone == true)
                    list.Add(device.Typ);
            }
            return list;
        }

        /// <summary>
        /// Can return null when the entry's XML sets no Rs485 children, since that list has no
        /// default.
        /// </summary>
        public static List<MirevelDeviceTyp> GetChildsRs485(MirevelDeviceTyp typ)
        {
            return Search(typ).Rs485.Childs;
        }

        public static List<MirevelSlot> GetSlots(MirevelDeviceTyp typ)
        {
            return Search(typ).Slots;
        }

        /// <summary>
        /// Unknow is answered without Search, so a device whose type is not yet known gets only a
        /// Version block instead of an exception.
        /// </summary>
        public static List<DeviceBlockBaseTyp> GetBaseBlocks(MirevelDeviceTyp typ)
        {
            if (typ == MirevelDeviceTyp.Unknow)
                return new List<DeviceBlockBaseTyp> { DeviceBlockBaseTyp.Version };

            return Search(typ).Base.Childs;
        }

        public static int GetShlsCount(MirevelDeviceTyp typ)
        {
            return Search(typ).Shls.Count;
        }

        public static List<MirevelShlTyp> GetShlsTyp(MirevelDeviceTyp typ)
        {
            return Search(typ).Shls.Types;
        }

        public static int GetOutputsCount(MirevelDeviceTyp typ)
        {
            return Search(typ).Outputs.Count;
        }

        /// <summary>
        /// Fixed in code, not read from the XML. Example: STEMAX_MX840 gives 58, LiviSmartHub gives
        /// 63, and a type not listed gives 0.
        /// </summary>
        public static int GetOutputsCountRemote(MirevelDeviceTyp typ)
        {
            if ((typ == MirevelDeviceTyp.STEMAX_SX410) ||
                (typ == MirevelDeviceTyp.Mirag_S4) ||
                (typ == MirevelDeviceTyp.STEMAX_RX410) ||
                (typ == MirevelDeviceTyp.STEMAX_SX810) ||
                (typ == MirevelDeviceTyp.STEMAX_SX812) ||
                (typ == MirevelDeviceTyp.STEMAX_SX820) ||
                (typ == MirevelDeviceTyp.STEMAX_MX810) ||
                (typ == MirevelDeviceTyp.STEMAX_ESP) ||
                (typ == MirevelDeviceTyp.Mirag_M8_04) ||
                (typ == MirevelDeviceTyp.STEMAX_MX820))
            {
                return 16;
            }
            if ((typ == MirevelDeviceTyp.LiviSmartHub) ||
                (typ == MirevelDeviceTyp.LiviSmartHub4G))
            {
                return 63;
            }
            if (typ == MirevelDeviceTyp.STEMAX_MX840)
            {
                return 58;
            }
            if ((typ == MirevelDeviceTyp.Mirag_A4_04) ||
                (typ == MirevelDeviceTyp.Mirag_A8_04) ||
                (typ == MirevelDeviceTyp.Mirag_A8_05))
            {
                return 16;
            }
            return 0;
        }

        public static int GetKeysCount(MirevelDeviceTyp typ)
        {
            return Search(typ).Keys.Count;
        }

        public static bool GetKeysReadable(MirevelDeviceTyp typ)
        {
            return Search(typ).Keys.IsTouchReadable;
        }

        public static List<MirevelDeviceModelConstJournal> GetJournals(MirevelDeviceTyp typ)
        {
            return Search(typ).Journals;
        }

        public static int GetPartitionStartDefault(MirevelDeviceTyp typ)
        {
            return Search(typ).PartitionStart;
        }

        /// <summary>
        /// Maps the flag to a WPF Visibility value for binding: false gives Collapsed, so the
        /// element takes no layout space.
        /// </summary>
        public static Visibility GetSchedulesVisible(MirevelDeviceTyp typ)
        {
            if (Search(typ).SchedulesVisible == false)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public static List<StiType> GetStiTypes(MirevelDeviceTyp typ)
        {
            return Search(typ).StiTypes;
        }
    }

    public class MirevelDeviceModelConstBase
    {
        public List<DeviceBlockBaseTyp> Childs { get; set; }

        public MirevelDeviceModelConstBase()
        {
            Childs = new List<DeviceBlockBaseTyp>();
        }
    }

    public class MirevelDeviceModelConstShl
    {
        public int Count { get; set; }
        public List<MirevelShlTyp> Types { get; set; }

        public MirevelDeviceModelConstShl()
        {
            Count = 0;
            Types = new List<MirevelShlTyp>();
        }

        public override string ToString()
        {
            return String.Format("Кол-во: {0}", Count);
        }
    }

    /// <summary>
    /// No constructor, so Childs is null unless the XML supplies it.
    /// </summary>
    public class MirevelDeviceModelConstRs485
    {
        public List<MirevelDeviceTyp> Childs { get; set; }
    }

    public class MirevelDeviceModelConstOutputs
    {
        public int Count { get; set; }

        public MirevelDeviceModelConstOutputs()
        {
            Count = 0;
        }

        public override string ToString()
        {
            return String.Format("Кол-во: {0}", Count);
        }
    }

    public class MirevelDeviceModelConstKeys
    {
        public int Count { get; set; }
        public bool IsTouchReadable { get; set; } //определяет запрашивать/одтправлять клавиши на устройстве

        public MirevelDeviceModelConstKeys()
        {
            Count = 0;
            IsTouchReadable = false;
        }

        public override string ToString()
        {
            return String.Format("Кол-во: {0}", Count);
        }
    }

    public class MirevelDeviceModelConstJournal
    {
        public string Name { get; set; }
        public int Bank { get; set; }

        /// <summary>
        /// Defaults that stay when the XML omits the name or bank; -1 marks a journal with no bank
        /// given.
        /// </summary>
        public MirevelDeviceModelConstJournal()
        {
            Name = "Без имени";
            Bank = -1;
        }

        public override string ToString()
        {
            return String.Format("{0}, банк {1}", Name, Bank);
        }
    }
}
