/*
 * Holds the expanded, selected and tab-name state of device tree nodes, as public read-write
 * properties that XmlSerializer can persist. Fields marked XmlIgnore live only for the session.
 * The constructor fixes the array sizes: 16 partitions, 17 rcd entries, 17 times 16 rcd tab names,
 * 4 smku, 2 modules and 8 ups. The Change methods route index ranges into those arrays, and they
 * ignore calls while MirevelDeviceModel.TreeStructureBlocked is set. CheckAfterDeserialize repairs
 * the rcd array sizes after loading.
 */
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
	public class DeviceTreeStructure
	{
		#region Fields

		private bool _stiExpanded;
		private bool _stiSelected;
		/// <summary>
		/// One entry per partition, indexed 0 to 15.
		/// </summary>
		private bool[] _razdelExpanded;
		private bool[] _razdelSelected;
		/// <summary>
		/// Seventeen entries, filled through RcdSelectedChange for rcd values 0 to 16.
		/// </summary>
		private bool[] _rcdSelected;
		private bool _groupReleSelected;
		private bool _slotSelected;
		private string[] _objNameRazdel; // Названия объектов в каждом разделе
		private StiType _stiTypeSaved; // Сохранённое значение последнего выбора в комбобоксе шаблонов ИУ
		private StiType _stiTypeSavedForSlot;
		private TaskType _taskTypeSaved; // Сохранённое значение последнего выбора в задачах
		private string _stiTabName;
		private string[] _razdelTabName;
		/// <summary>
		/// A flat array of 17 times 16, 272 entries, all set to empty text by the constructor.
		/// </summary>
		private string[] _rcdTabName;
		/// <summary>
		/// Four entries, reached by RcdSelectedChange through rcd values 20 to 23.
		/// </summary>
		private bool[] _smkuSelected;
		/// <summary>
		/// Two entries, reached by ModuleSelectedChange through addresses 0x81 and 0x82.
		/// </summary>
		private bool[] _moduleSelected;
		private bool[] _upsSelected;
		#endregion
		#region Properties
		public bool StiExpanded
		{
			get
			{
				return _stiExpanded;
			}
			set
			{
				_stiExpanded = value;
			}
		}
		public bool StiSelected
		{
			get
			{
				return _stiSelected;
			}
			set
			{
				_stiSelected = value;
			}
		}
		public bool[] RazdelExpanded
		{
			get
			{
				return _razdelExpanded;
			}
			set
			{
				_razdelExpanded = value;
			}
		}
		public bool[] RazdelSelected
		{
			get
			{
				return _razdelSelected;
			}
			set
			{
				_razdelSelected = value;
			}
		}
		public bool[] RcdSelected
		{
			get
			{
				return _rcdSelected;
			}
			set
			{
				_rcdSelected = value;
			}
		}
		public bool GroupReleSelected
		{
			get
			{
				return _groupReleSelected;
			}
			set
			{
				_groupReleSelected = value;
			}
		}
		public bool SlotSelected
		{
			get
			{
				return _slotSelected;
			}
			set
			{
				_slotSelected = value;
			}
		}
		public string[] ObjNameRazdel
		{
			get
			{
				return _objNameRazdel;
			}
			set
			{
				_objNameRazdel = value;
			}
		}
		public string StiTabName
		{
			get
			{
				return _stiTabName;
			}
			set
			{
				_stiTabName = value;
			}
		}		
		public string[] RazdelTabName
		{
			get
			{
				return _razdelTabName;
			}
			set
			{
				_razdelTabName = value;
			}
		}

		public string[] RcdTabName
		{
			get
			{
				return _rcdTabName;
			}
			set
			{
				_rcdTabName = value;
			}
		}
		public bool[] SmkuSelected
		{
			get
			{
				return _smkuSelected;
			}
			set
			{
				_smkuSelected = value;
			}
		}
		public bool[] ModuleSelected
		{
			get
			{
				return _moduleSelected;
			}
			set
			{
				_moduleSelected = value;
			}
		}
		public bool[] UpsSelected
		{
			get
			{
				return _upsSelected;
			}
			set
			{
				_upsSelected = value;
			}
		}

		/// <summary>
		/// Not written to XML. Because XmlSerializer runs the parameterless constructor, a reloaded
		/// object gets eAnyType here, and FirmwareUpd for the saved task type.
		/// </summary>
		[XmlIgnore]
		public StiType StiTypeSaved
		{
			get
			{
				return _stiTypeSaved;
			}
			set
			{
				_stiTypeSaved = value;
			}
		}

		[XmlIgnore]
		public StiType StiTypeSavedForSlot
		{
			get
			{
				return _stiTypeSavedForSlot;
			}
			set
			{
				_stiTypeSavedForSlot = value;
			}
		}

		[XmlIgnore]
		public TaskType TaskTypeSaved
		{
			get
			{
				return _taskTypeSaved;
			}
			set
			{
				_taskTypeSaved = value;
			}
		}

		#endregion
		public DeviceTreeStructure()
		{
			StiExpanded = true;
			StiSelected = true;
			// Partitions start expanded but not selected, and every rcd flag starts false.
			RazdelExpanded = new bool[16];
			RazdelSelected = new bool[16];
			RcdSelected = new bool[17];
			for (int i = 0; i < 16; i++)
			{
				RazdelExpanded[i] = true;
			}
			GroupReleSelected = false;
			SlotSelected = false;
			ObjNameRazdel = new string[16];
			for (int i = 0; i < 16; i++)
			{
				ObjNameRazdel[i] = "";
			}
			StiTypeSaved = StiType.eAnyType;
			StiTypeSavedForSlot = StiType.eAnyType;
			TaskTypeSaved = TaskType.FirmwareUpd;
			StiTabName = "";
			RazdelTabName = new string[16];
			for (int i = 0; i < 16; i++)
			{
				RazdelTabName[i] = "";
			}
			RcdTabName = new string[17 * 16];
			for (int i = 0; i < (17 * 16); i++)
			{
				RcdTabName[i] = "";
			}
			// The smku, module and ups flags are left at their false defaults.
			SmkuSelected = new bool[4];
			ModuleSelected = new bool[2];
			UpsSelected = new bool[8];
		}

		/// <summary>
		/// All the *Change setters do nothing while MirevelDeviceModel.TreeStructureBlocked is
		/// set, so selection events raised during a tree rebuild leave the stored state as it was.
		/// </summary>
		public void StiSelectedChange(bool val)
		{
			if (MirevelDeviceModel.TreeStructureBlocked == true)
				return;
			StiSelected = val;
		}

		public void RazdelSelectedChange(int razdel, bool val)
		{
			if (MirevelDeviceModel.TreeStructureBlocked == true)
				return;
			// A partition outside 0 to 15 throws IndexOutOfRangeException; it is not ignored.
			RazdelSelected[razdel] = val;
		}

		public void RcdSelectedChange(int rcd, bool val)
		{
			if (MirevelDeviceModel.TreeStructureBlocked == true)
				return;
			// The rcd value 21 sets SmkuSelected[1]. Values 17 to 19, and values above 23, are
			// silently ignored. A negative rcd throws.
			if (rcd < 17)
			{
				RcdSelected[rcd] = val;
			}
			else if ((rcd >= 20) && (rcd <= 23))
			{
				SmkuSelected[rcd - 20] = val;
			}
		}

		public void GroupReleSelectedChange(bool val)
		{
			if (MirevelDeviceModel.TreeStructureBlocked == true)
				return;
			GroupReleSelected = val;
		}

		public void SlotSelectedChange(bool val)
		{
			if (MirevelDeviceModel.TreeStructureBlocked == true)
				return;
			SlotSelected = val;
		}

		public void ModuleSelectedChange(int adr, bool val)
		{
			if (MirevelDeviceModel.TreeStructureBlocked == true)
				return;
			// Address 0x81 maps to index 0 and 0x82 to index 1. Any other address is ignored.
			if ((adr >= 0x81) && (adr < 0x83))
			{
				ModuleSelected[adr - 0x81] = val;
			}
		}

		/// <summary>
		/// Only the two rcd arrays are checked. A wrong-length RcdSelected is replaced by an
		/// all-false array, and wrong-length tab names by 272 empty strings, so the loaded values
		/// are lost.
		/// </summary>
		public void CheckAfterDeserialize()
		{
			if (RcdSelected.Length != 17)
			{
				RcdSelected = new bool[17];
			}
			if (RcdTabName.Length != 17 * 16)
			{
				RcdTabName = new string[17 * 16];
				for (int i = 0; i < (17 * 16); i++)
				{
					RcdTabName[i] = "";
				}
			}
		}

	}


  /// <summary>
  /// Holds up to 32 device and output names for a relay group. Unset slots stay null, and
  /// RelaysCount is not tied to the array lengths.
  /// </summary>
  public class DeviceReleGroup
  {
    #region fields
    private int _relaysCount;
    private string[] _namesDevices;
    private string[] _namesOutputs;
    #endregion
    #region Properties
    public int RelaysCount
    {
      get
      {
        return _relaysCount;
      }
      set
      {
        _relaysCount=value;
      }
    }
    public string[] NamesDevices
    {
      get
      {
        return _namesDevices;
      }
      set
      {
        _namesDevices = value;
      }
    }
    public string[] NamesOutputs
    {
      get
      {
        return _namesOutputs;
      }
      set
      {
        _namesOutputs = value;
      }
    }
    #endregion
    public DeviceReleGroup()
    {
      NamesDevices = new string[32];
      NamesOutputs = new string[32];
    }
  }
  /// <summary>
  /// Keeps the caller's key-owner array reference as given.
  /// </summary>
  public class DeviceDataSafe
  {
    public int Razdel { get; set; }
    public int Addr { get; set; }
    public string[] KeyOwners { get; set; }

    public DeviceDataSafe(int razdel, int addr, string[] keyOwners)
    {
      Razdel = razdel;
      Addr = addr;
      KeyOwners = keyOwners;
    }
  }
}
