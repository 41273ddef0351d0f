/*
 * Holds per-model device constants loaded once from the XML resource Device.xml: counts of lines,
 * outputs and keys, allowed line types, journals, slots, RS-485 child devices, base blocks and UI
 * visibility switches. The static constructor fills the shared list before any static member is
 * used. Each static Get helper finds its model through Search and returns a field of it. Most
 * section classes default to empty lists and zero counts, so a section the XML leaves out reads as
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class MirevelDeviceModelConst
    {
        const string XML_NAME = "Device.xml";
        /// <summary>
        /// Shared by every lookup and assigned only in the static constructor.
        /// </summary>
        static List<MirevelDeviceModelConst> _devices;

        #region Static

        public static List<MirevelDeviceModelConst> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// Runs once before the type is first used. If the resource fails to load, the exception
        /// surfaces as a TypeInitializationException, and the type stays unusable afterwards.
        /// </summary>
        static MirevelDeviceModelConst()
        {
            _devices = (List<MirevelDeviceModelConst>)Xmler.LoadResource(XML_NAME, typeof(List<MirevelDeviceModelConst>));
            if (_devices == null)
                throw new Exception("Ошибка загрузки '" + XML_NAME + "'");
        }

        #endregion
        #region Properties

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
        public bool PartitionsVisible { get; set; }

        #endregion
        #region ctor

        /// <summary>
        /// Parameterless constructor used by XmlSerializer; each section gets an empty default, so
        /// fields the XML omits read as empty rather than null.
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
            PartitionsVisible = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Delegates the display text to MirevelDevices.GetDesc for this model's Typ.
        /// </summary>
        public override string ToString()
        {
            string str = MirevelDevices.GetDesc(Typ);
            return str;
        }

        #endregion

        #region Static.Search

        /// <summary>
        /// Linear scan returning the first model with the given type, so a later duplicate in the
        /// XML is never found. An unknown type throws instead of returning null, and every Get
        /// helper below inherits that.
        /// </summary>
        public static MirevelDeviceModelConst Search(MirevelDeviceTyp typ)
        {
            foreach (MirevelDeviceModelConst model in _devices)
            {
                if (model.Typ == typ)
                {
                    return model;
                }
            }
            throw new Exception("Не реализовано устройство " + typ);
        }

        #endregion
        #region Static.GetAloneDevices

        /// <summary>
        /// Builds a new list on each call holding the types flagged Alone, in XML order; an empty
        /// list means no model is flagged.
        /// </summary>
        public static List<MirevelDeviceTyp> GetAloneDevices()
        {
            List<MirevelDeviceTyp> lt = new List<MirevelDeviceTyp>();

            foreach (MirevelDeviceModelConst model in _devices)
            {
                if (model.Alone)
                    lt.Add(model.Typ);
            }
            return lt;
        }

        #endregion
        #region Static.GetChildsRs485

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by the caller affect every
        /// later lookup; Childs is null when the XML gives none.
        /// </summary>
        public static List<MirevelDeviceTyp> GetChildsRs485(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Rs485.Childs;
        }

        #endregion
        #region Static.GetSlots

        /// <summary>
        /// Hands back the model's own list instance, as the other list getters do.
        /// </summary>
        public static List<MirevelSlot> GetSlots(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Slots;
        }

        #endregion
        #region Static.GetBaseBlocks

        public static List<DeviceBlockBaseTyp> GetBaseBlocks(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Base.Childs;
        }

        #endregion
        #region Static.GetShlsCount

        /// <summary>
        /// Number of lines for the model; 0 when the XML leaves it unset.
        /// </summary>
        public static int GetShlsCount(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Shls.Count;
        }

        #endregion
        #region Static.GetShlsTyp

        public static List<MirevelShlTyp> GetShlsTyp(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Shls.Types;
        }

        #endregion
        #region Static.GetOutputsCount

        public static int GetOutputsCount(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Outputs.Count;
        }

        #endregion
        #region Static.GetKeysCount

        public static int GetKeysCount(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Keys.Count;
        }

        #endregion
        #region Static.GetKeysReadable

        /// <summary>
        /// Whether this model's keys can be read by touch; false by default.
        /// </summary>
        public static bool GetKeysReadable(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Keys.IsTouchReadable; ;
        }

        #endregion
        #region Static.GetJournals

        /// <summary>
        /// The lookup here uses the typ argument.
        /// </summary>
        public static List<MirevelDeviceModelConstJournal> GetJournals(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.Journals;
        }

        #endregion
        #region Static.GetPartitionStart

        public static int GetPartitionStart(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.PartitionStart;
        }

        #endregion
        #region Static.GetSchedulesVisible

        /// <summary>
        /// Maps the flag to Visible or Collapsed, so a hidden schedule UI also takes no layout
        /// space.
        /// </summary>
        public static Visibility GetSchedulesVisible(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return (model.SchedulesVisible) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
        #region Static.GetPartitionsVisible

        /// <summary>
        /// Same mapping as GetSchedulesVisible, applied to the partitions flag.
        /// </summary>
        public static Visibility GetPartitionsVisible(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return (model.PartitionsVisible) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
        #region Static.GetStiTypes

        public static List<StiType> GetStiTypes(MirevelDeviceTyp typ)
        {
            MirevelDeviceModelConst model = Search(typ);
            return model.StiTypes;
        }

        #endregion
    }

    /// <summary>
    /// Section listing the base block types of a model.
    /// </summary>
    public class MirevelDeviceModelConstBase
    {
        #region Properties

        public List<DeviceBlockBaseTyp> Childs { get; set; }

        #endregion
        #region ctor

        public MirevelDeviceModelConstBase()
        {
            Childs = new List<DeviceBlockBaseTyp>();
        }

        #endregion
    }

    public class MirevelDeviceModelConstShl
    {
        #region Properties

        public int Count { get; set; }
        public List<MirevelShlTyp> Types { get; set; }

        #endregion
        #region ctor

        public MirevelDeviceModelConstShl()
        {
            Count = 0;
            Types = new List<MirevelShlTyp>();
        }

        #endregion
        #region Methods

        public override string ToString()
        {
            string str = string.Format("Кол-во: {0}", Count);
            return str;

        }

        #endregion
    }

    /// <summary>
    /// RS-485 section; unlike the other sections it has no constructor, so Childs starts as null.
    /// </summary>
    public class MirevelDeviceModelConstRs485
    {
        #region Properties

        public List<MirevelDeviceTyp> Childs { get; set; }

        #endregion

    }

    public class MirevelDeviceModelConstOutputs
    {
        #region Properties

        public int Count { get; set; }

        #endregion
        #region ctor

        public MirevelDeviceModelConstOutputs()
        {
            Count = 0;

        }

        #endregion
        #region Methods

        public override string ToString()
        {
            string str = string.Format("Кол-во: {0}", Count);
            return str;
        }

        #endregion
    }

    public class MirevelDeviceModelConstKeys
    {
        #region Properties

        public int Count { get; set; }
        public bool IsTouchReadable { get; set; }

        #endregion
        #region ctor

        public MirevelDeviceModelConstKeys()
        {
            Count = 0;
            IsTouchReadable = false;
        }

        #endregion
        #region Methods

        public override string ToString()
        {
            string str = string.Format("Кол-во: {0}", Count);
            return str;
        }

        #endregion
    }

    /// <summary>
    /// Journal description; Bank defaults to -1 and Name to a placeholder until the XML supplies
    /// them.
    /// </summary>
    public class MirevelDeviceModelConstJournal
    {
        #region Properties

        public string Name { get; set; }
        public int Bank { get; set; }

        #endregion
        #region ctor

        public MirevelDeviceModelConstJournal()
        {
            Name = "Без имени";
            Bank = -1;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Shows name and bank; for example, a journal named Events in bank 2 prints as "Events,
        /// банк 2".
        /// </summary>
        public override string ToString()
        {
            string str = string.Format("{0}, банк {1}",
                Name, Bank);
            return str;
        }

        #endregion
    }
}
