using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// The program's model of one alarm panel: its type and serial, the configuration blocks
    /// (Config), the last read state (Diag), the connection settings and the devices on its RS-485
    /// bus and in its module slots (Devices). It is the XML root of devices\&lt;serial&gt;.xml and of
    /// the template files: members without XmlIgnore are written by Save and read back by
    /// MirevelDeviceManager.LoadAll, which then calls ProcessAfterDeserialize. Everything that only
    /// lives while the program runs (connections, locks, diagnostics, online flags) is XmlIgnore.
    /// </summary>
    public class MirevelDeviceModel : ModuleNotifyBase
    {
        #region Constants

        /// <summary>
        /// Bus addresses from here up are the module slots (129 and 130, slot 1 and slot 2); lower
        /// non-zero addresses are devices on the RS-485 bus. Address 0 is the panel itself.
        /// </summary>
        private const int MODULE_ADDR_FIRST = 0x81;

        /// <summary>
        /// Loop numbers run 1..255, so the "used" tables have one entry per number, 0-based.
        /// </summary>
        private const int SHL_NUMBERS_COUNT = 256;

        /// <summary>
        /// Each ZE extension takes three remote outputs (R, D, L), at the top of the remote range.
        /// </summary>
        private const int ZE_OUTPUTS_PER_DEVICE = 3;

        /// <summary>
        /// The low 6 bits of a radio sensor's LPrm (and of a key fob button's output field) hold
        /// the code of the output it drives: 0 none, 1..N the panel's outputs, then the remote ones.
        /// </summary>
        private const int OUT_CODE_MASK = 0x3F;

        /// <summary>
        /// Livi RLC relay: the one remote output owner whose timings can be edited.
        /// </summary>
        private const ushort LIVI_TYP_RLC = 0x1016;

        /// <summary>
        /// Radio temperature channels of the Livi TS (inner, outer 1, outer 2) and HTS sensors.
        /// </summary>
        private const byte LIVI_CH_TS_TEMP_IN = 3;
        private const byte LIVI_CH_TS_TEMP_EX_1 = 4;
        private const byte LIVI_CH_TS_TEMP_EX_2 = 5;
        private const byte LIVI_CH_HTS_TEMP = 3;

        /// <summary>
        /// Temperature slots: 32 with extended telemetry, otherwise the board sensor and four
        /// DS1820 (slot n maps to BlockDallas.Roms[n - 1]).
        /// </summary>
        private const int TEMP_SLOTS_TELEM_EX = 32;
        private const int TEMP_SLOTS_DALLAS = 5;

        /// <summary>
        /// How long GetDeviceConnect waits for a manager's poll to release a shared connection.
        /// </summary>
        private const int ATTACHED_LOCK_TIMEOUT_MS = 5000;

        #endregion

        #region Fields

        private static bool _treeStructureBlocked = false;

        private string _title;
        private object _modelLock;                      // Блокировка модели на время обмена с устройством
        private MirevelDeviceConnect _deviceConnect;    // Последнее соединение, построенное моделью (TCP, RS-232, модем)
        private string _deviceConnectNullReason;        // Почему GetDeviceConnect вернул null

        #endregion

        #region Constructors

        /// <summary>
        /// For XmlSerializer: collections start empty, because the serializer adds the loaded
        /// items to the instances it finds. Config and the rest are filled from the file, and
        /// ProcessAfterDeserialize completes the model.
        /// </summary>
        public MirevelDeviceModel()
        {
            Typ = MirevelDeviceTyp.Unknow;
            Serial = 0;
            _title = "";
            Addr = 0;
            Razdel = 0;
            IsMaster = false;
            Config = null;
            Devices = new ObservableCollection<MirevelDeviceModel>();

            ConnectTyp = DeviceConnectTyp.Usb;
            Rs232Port = "";
            Rs232Baudrate = "";
            ModemPort = "";
            ModemBaudrate = "";
            ModemInitString = "";
            TcpAddress = "";
            TcpPort = "";

            TreeStructure = null;
            ReleGroup = null;
            TaskCollOrdered = new ObservableCollection<MirevelDeviceTask>();
            TemplateTyp = DeviceTreeItemTyp.Unknow;
            TemplateName = "";
            Imsi1 = "";
            Imsi2 = "";
            ModelWasNeverRead = false;
            VersionWasNeverRead = true;

            InitRuntime();
        }

        /// <summary>
        /// A new panel of the given type: factory configuration blocks for the type, an empty
        /// diagnostic state and one task of each kind.
        /// </summary>
        public MirevelDeviceModel(MirevelDeviceTyp typ, uint serial)
            : this()
        {
            Typ = typ;
            Serial = serial;
            Config = new MirevelDeviceConfig(typ);
            Diag = new MirevelDeviceDiag(typ);
            TreeStructure = new DeviceTreeStructure();
            ReleGroup = new DeviceReleGroup();
            TasksRefill();
        }

        /// <summary>
        /// Members that are not in the file, set the same way after construction and after
        /// loading.
        /// </summary>
        private void InitRuntime()
        {
            _modelLock = new object();
            _deviceConnect = null;
            _deviceConnectNullReason = "";

            Diag = null;
            DeviceSti = null;
            AttachedConnectUsb = null;
            AttachedConnectPcn = null;
            OnlineUsb = MirevelOnline.Offline;
            OnlinePcn = MirevelOnline.Offline;
            IsPcnConnected = false;
            IsDeviceDeleted = false;
            DeviceProbeByVersionRequest = -1;
            LinkPassNew = "";

            JournalTyp = null;
            JournalEventsList = new List<JournalLogEvent>();

            RadioStatHourColl = new ObservableCollection<RadioStatisticHour>();
            RadioStatHourPtr = 0;
            RadioStatIsChanged = false;
            RadioStatIsEnabled = false;
        }

        public override string ToString()
        {
            return Desc + ", SN " + Serial;
        }

        #endregion

        #region Identity (saved)

        public MirevelDeviceTyp Typ { get; set; }

        public uint Serial { get; set; }

        /// <summary>
        /// Name the user gives the panel; the device list binds to it.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Address on the panel's bus: 0 for the panel itself, the RS-485 address of a bus device,
        /// 129 or 130 for a module slot. Commands to this model go to this address.
        /// </summary>
        public int Addr { get; set; }

        /// <summary>
        /// Partition of a bus device, from the panel's RS-485 table. Shown offset by the panel's
        /// own partition (DeviceSti.PartiteGetSelfNumber()).
        /// </summary>
        public int Razdel { get; set; }

        /// <summary>
        /// Master flag of the bus device in the RS-485 table. Rules and events are read and written
        /// only for the master.
        /// </summary>
        public bool IsMaster { get; set; }

        /// <summary>
        /// Set when the panel is created and cleared after the first full read of its
        /// configuration.
        /// </summary>
        public bool ModelWasNeverRead { get; set; }

        /// <summary>
        /// Cleared once the version of a module in a slot has been read from the device.
        /// </summary>
        public bool VersionWasNeverRead { get; set; }

        /// <summary>
        /// IMSI of SIM 1 and SIM 2 as last read, so they can be shown before the next read.
        /// </summary>
        public string Imsi1 { get; set; }
        public string Imsi2 { get; set; }

        /// <summary>
        /// Type name of the panel.
        /// </summary>
        [XmlIgnore]
        public string Desc
        {
            get { return MirevelDevices.GetDesc(Typ); }
        }

        /// <summary>
        /// Object name of this model's partition, kept in the panel's device tree; "" when none.
        /// </summary>
        [XmlIgnore]
        public string ObjName
        {
            get
            {
                MirevelDeviceModel head = DeviceSti ?? this;
                if ((head.TreeStructure == null) || (head.TreeStructure.ObjNameRazdel == null))
                    return "";
                if ((Razdel < 0) || (Razdel >= head.TreeStructure.ObjNameRazdel.Length))
                    return "";
                return head.TreeStructure.ObjNameRazdel[Razdel] ?? "";
            }
        }

        /// <summary>
        /// ", версия x.y.z" after a version has been read, otherwise "".
        /// </summary>
        public string VersionTextGet()
        {
            if (Config == null)
                return "";
            DeviceBlockVersion version = Config.BlockVersion;
            if ((version == null) || ((version.Hi == 0) && (version.Lo == 0) && (version.Lit == 0)))
                return "";
            return ", версия " + version.ToString();
        }

        #endregion

        #region Configuration and state

        /// <summary>
        /// Configuration blocks of the panel (saved).
        /// </summary>
        public MirevelDeviceConfig Config { get; set; }

        /// <summary>
        /// State last read from the panel. Not saved: built for the type on creation and load.
        /// </summary>
        [XmlIgnore]
        public MirevelDeviceDiag Diag { get; private set; }

        /// <summary>
        /// Device-tree view state (selection, expansion, tab names) of the panel (saved).
        /// </summary>
        public DeviceTreeStructure TreeStructure { get; set; }

        /// <summary>
        /// Names of the devices and outputs of the relay group (saved).
        /// </summary>
        public DeviceReleGroup ReleGroup { get; set; }

        /// <summary>
        /// While set, the DeviceTreeStructure *Change setters ignore selection events, so a tree
        /// rebuild does not overwrite the saved state. Shared by all models.
        /// </summary>
        public static bool TreeStructureBlocked
        {
            get { return _treeStructureBlocked; }
            set { _treeStructureBlocked = value; }
        }

        /// <summary>
        /// Version probe state used during a read or write: -1 not asked yet, 0 the device refused
        /// the request, 1 the version was read and the type matches, 2 the type does not match.
        /// </summary>
        [XmlIgnore]
        public int DeviceProbeByVersionRequest { get; set; }

        #endregion

        #region Sub-devices (RS-485 bus and module slots)

        /// <summary>
        /// Devices on the panel's RS-485 bus and in its module slots, each a model of its own
        /// (saved with the panel).
        /// </summary>
        [XmlArrayItem("Device")]
        public ObservableCollection<MirevelDeviceModel> Devices { get; set; }

        /// <summary>
        /// The panel a bus device or module belongs to; null for the panel itself.
        /// </summary>
        [XmlIgnore]
        public MirevelDeviceModel DeviceSti { get; set; }

        /// <summary>
        /// This model when addr is its own address, else the sub-device at that address, or null.
        /// </summary>
        public MirevelDeviceModel GetModelByAddr(int addr)
        {
            if (addr == Addr)
                return this;
            foreach (MirevelDeviceModel model in Devices)
            {
                MirevelDeviceModel found = model.GetModelByAddr(addr);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The model in module slot adr (129 or 130), or null.
        /// </summary>
        public MirevelDeviceModel GetModelByModule(int adr)
        {
            if (adr < MODULE_ADDR_FIRST)
                return null;
            foreach (MirevelDeviceModel model in Devices)
            {
                if (model.Addr == adr)
                    return model;
            }
            return null;
        }

        /// <summary>
        /// The first model, the panel first, whose partition is razdel, or null.
        /// </summary>
        public MirevelDeviceModel GetModelByRazdel(int razdel)
        {
            if (Razdel == razdel)
                return this;
            foreach (MirevelDeviceModel model in Devices)
            {
                if (model.Razdel == razdel)
                    return model;
            }
            return null;
        }

        /// <summary>
        /// Puts a module of type typ into slot addr: an existing module of that type is kept, one
        /// of another type is replaced by a new model (keeping its partition). Returns the module
        /// now in the slot.
        /// </summary>
        public MirevelDeviceModel AddOrReplaceModule(MirevelDeviceTyp typ, int addr)
        {
            for (int i = 0; i < Devices.Count; i++)
            {
                if (Devices[i].Addr == addr)
                {
                    if (Devices[i].Typ == typ)
                        return Devices[i];

                    MirevelDeviceModel replacement = CreateSubModel(typ, addr, Devices[i].Razdel, Devices[i].IsMaster);
                    Devices[i] = replacement;
                    return replacement;
                }
            }

            MirevelDeviceModel module = CreateSubModel(typ, addr, 0, false);
            Devices.Add(module);
            return module;
        }

        /// <summary>
        /// Brings Devices in line with the panel's RS-485 table (Config.BlockRs485): entry with
        /// address 0 is the panel itself (its partition and master flag), every other filled entry
        /// is a bus device of the entry's type. Devices that left the table are dropped, a device
        /// whose type changed is replaced; module slots are left as they are. Types the program
        /// does not know (not in Device.xml) are skipped.
        /// </summary>
        public void SetRs485()
        {
            if ((Config == null) || (Config.BlockRs485 == null) || (Config.BlockRs485.Devices == null))
                return;

            List<MirevelDeviceModel> busDevices = new List<MirevelDeviceModel>();
            foreach (DeviceBlockRs485Device entry in Config.BlockRs485.Devices)
            {
                // The table is packed: the first empty entry ends it.
                if ((entry.Adr == 0) && (entry.Razdel == 0) && (entry.Master == 0) && (entry.Code == 0))
                    break;

                if (entry.Adr == 0)
                {
                    Razdel = entry.Razdel;
                    IsMaster = (entry.Master != 0);
                    continue;
                }

                if ((entry.Adr >= MODULE_ADDR_FIRST) || !IsTypKnown(entry.Code))
                    continue;

                MirevelDeviceModel model = null;
                foreach (MirevelDeviceModel existing in Devices)
                {
                    if ((existing.Addr == entry.Adr) && (existing.Typ == entry.Code))
                    {
                        model = existing;
                        break;
                    }
                }
                if (model == null)
                {
                    model = CreateSubModel(entry.Code, entry.Adr, entry.Razdel, entry.Master != 0);
                }
                model.Razdel = entry.Razdel;
                model.IsMaster = (entry.Master != 0);
                busDevices.Add(model);
            }

            // Modules stay, bus devices follow the table order.
            List<MirevelDeviceModel> modules = new List<MirevelDeviceModel>();
            foreach (MirevelDeviceModel existing in Devices)
            {
                if (existing.Addr >= MODULE_ADDR_FIRST)
                    modules.Add(existing);
            }
            Devices.Clear();
            foreach (MirevelDeviceModel model in busDevices)
                Devices.Add(model);
            foreach (MirevelDeviceModel model in modules)
                Devices.Add(model);
        }

        /// <summary>
        /// Clears the read and write flags of every block of the panel and of all its sub-devices,
        /// after bringing the sub-devices in line with the RS-485 table (it may have just been
        /// read), so a new operation starts from a clean set.
        /// </summary>
        public void RecursiveBlockOperationClear()
        {
            SetRs485();
            BlockOperationClear(this);
        }

        private static void BlockOperationClear(MirevelDeviceModel model)
        {
            if ((model.Config != null) && (model.Config.Blocks != null))
            {
                foreach (DeviceBlockBase block in model.Config.Blocks)
                {
                    block.IsRead = false;
                    block.IsWrite = false;
                }
            }
            foreach (MirevelDeviceModel sub in model.Devices)
            {
                BlockOperationClear(sub);
            }
        }

        /// <summary>
        /// A bus device or module of the panel: serial 0 until its version is read, the panel's
        /// connection settings.
        /// </summary>
        private MirevelDeviceModel CreateSubModel(MirevelDeviceTyp typ, int addr, int razdel, bool isMaster)
        {
            MirevelDeviceModel model = new MirevelDeviceModel(typ, 0);
            model.Addr = addr;
            model.Razdel = razdel;
            model.IsMaster = isMaster;
            model.DeviceSti = this;
            model.CopyConnectSettingsFrom(this);
            return model;
        }

        private static bool IsTypKnown(MirevelDeviceTyp typ)
        {
            if (typ == MirevelDeviceTyp.Unknow)
                return false;
            foreach (MirevelDeviceModelConst device in MirevelDeviceModelConst.Devices)
            {
                if (device.Typ == typ)
                    return true;
            }
            return false;
        }

        #endregion

        #region Connection settings (saved)

        /// <summary>
        /// How the program reaches the panel; GetDeviceConnect builds or picks the connection for
        /// it.
        /// </summary>
        public DeviceConnectTyp ConnectTyp { get; set; }

        public string Rs232Port { get; set; }
        public string Rs232Baudrate { get; set; }

        public string ModemPort { get; set; }
        public string ModemBaudrate { get; set; }
        public string ModemInitString { get; set; }

        public string TcpAddress { get; set; }
        public string TcpPort { get; set; }

        private void CopyConnectSettingsFrom(MirevelDeviceModel model)
        {
            ConnectTyp = model.ConnectTyp;
            Rs232Port = model.Rs232Port;
            Rs232Baudrate = model.Rs232Baudrate;
            ModemPort = model.ModemPort;
            ModemBaudrate = model.ModemBaudrate;
            ModemInitString = model.ModemInitString;
            TcpAddress = model.TcpAddress;
            TcpPort = model.TcpPort;
            IsPcnConnected = model.IsPcnConnected;
        }

        #endregion

        #region Attached connections and online state (runtime)

        /// <summary>
        /// Connection to this panel found on USB by the USB manager; shared with its poll thread.
        /// </summary>
        [XmlIgnore]
        public MirevelDeviceConnect AttachedConnectUsb { get; set; }

        /// <summary>
        /// Connection of the monitoring station (PCN) server that reaches this panel; shared with
        /// the PCN manager's poll thread.
        /// </summary>
        [XmlIgnore]
        public MirevelDeviceConnect AttachedConnectPcn { get; set; }

        [XmlIgnore]
        public MirevelOnline OnlineUsb { get; set; }

        [XmlIgnore]
        public MirevelOnline OnlinePcn { get; set; }

        /// <summary>
        /// Whether the program is connected to the PCN server (set for all models by the manager).
        /// </summary>
        [XmlIgnore]
        public bool IsPcnConnected { get; set; }

        /// <summary>
        /// Set when the panel is removed from the list; its connections are kept for a panel of
        /// the same serial added later, but it is no longer saved.
        /// </summary>
        [XmlIgnore]
        public bool IsDeviceDeleted { get; set; }

        /// <summary>
        /// True when the panel's USB connection talks HTTP (firmware then goes by HTTP).
        /// isRequireConnected asks also that the link is open now.
        /// </summary>
        public bool IsHttpGarnovel(bool isRequireConnected)
        {
            MirevelDeviceConnect connect = AttachedConnectUsb;
            if ((connect == null) || !(connect.Prot is ProtoHttp))
                return false;
            return !isRequireConnected || connect.IsConnected;
        }

        #endregion

        #region Device connection

        /// <summary>
        /// The connection to use for the panel with its ConnectTyp. previous (the caller's last
        /// connection) is returned again while it still fits the settings; otherwise a connection
        /// is built (TCP, RS-232, modem) with the panel's settings, link password, Typ and Serial,
        /// or the attached USB/PCN connection is taken. The shared USB/PCN connections are locked
        /// (IsLocked, Monitor on Lock) for the calling thread, which releases them when done. A
        /// bus device or module is reached through its panel. Returns null when there is no
        /// connection; GetDeviceConnectNullReason() then tells why.
        /// </summary>
        public MirevelDeviceConnect GetDeviceConnect(MirevelDeviceConnect previous)
        {
            if (DeviceSti != null)
            {
                MirevelDeviceConnect viaPanel = DeviceSti.GetDeviceConnect(previous);
                _deviceConnectNullReason = DeviceSti.GetDeviceConnectNullReason();
                return viaPanel;
            }

            _deviceConnectNullReason = "";
            MirevelDeviceConnect connect = null;

            switch (ConnectTyp)
            {
                case DeviceConnectTyp.Usb:
                    connect = AttachedGet(AttachedConnectUsb, previous, "Устройство не подключено к USB");
                    break;

                case DeviceConnectTyp.Pcn:
                case DeviceConnectTyp.PcnDrive:
                    connect = PcnGet(previous);
                    break;

                case DeviceConnectTyp.UsbPcn:
                    // USB when the cable is in, otherwise through the PCN server.
                    if (AttachedConnectUsb != null)
                        connect = AttachedGet(AttachedConnectUsb, previous, "Устройство не подключено к USB");
                    else
                        connect = PcnGet(previous);
                    break;

                case DeviceConnectTyp.Tcp:
                    connect = TcpGet(previous);
                    break;

                case DeviceConnectTyp.Rs232:
                case DeviceConnectTyp.Com:
                case DeviceConnectTyp.VPort:
                    connect = SerialGet(previous);
                    break;

                case DeviceConnectTyp.Data:
                case DeviceConnectTyp.Modem:
                    connect = ModemGet(previous);
                    break;

                default:
                    _deviceConnectNullReason = "Тип подключения '" + ConnectTyp.ToText() + "' не поддерживается для работы с устройством";
                    break;
            }

            // A shared connection the caller held before and does not get again is released.
            if ((previous != null) && (previous != connect))
                ReleaseLocked(previous);

            return connect;
        }

        /// <summary>
        /// Connection for loading firmware by Xmodem through the serial port (Rs232Port at
        /// Rs232Baudrate), no password; previous is returned again while it fits. Null when no
        /// port is set, see GetDeviceConnectNullReason().
        /// </summary>
        public MirevelDeviceConnect GetDeviceConnectXmodem(MirevelDeviceConnect previous)
        {
            if (DeviceSti != null)
            {
                MirevelDeviceConnect viaPanel = DeviceSti.GetDeviceConnectXmodem(previous);
                _deviceConnectNullReason = DeviceSti.GetDeviceConnectNullReason();
                return viaPanel;
            }

            _deviceConnectNullReason = "";
            MirevelDeviceConnect connect = null;

            if (string.IsNullOrEmpty(Rs232Port))
            {
                _deviceConnectNullReason = "Не указан COM-порт для загрузки ПО по протоколу Xmodem";
            }
            else
            {
                int baudrate = Rs232Baudrate.ToIntEx(10);
                if ((previous != null) && (previous.Prot is ProtoXmodem) && IsSerialChannel(previous.Channel, Rs232Port, baudrate))
                {
                    connect = previous;
                }
                else
                {
                    connect = new MirevelDeviceConnect(Rs232Port, baudrate);
                }
            }

            if ((previous != null) && (previous != connect))
                ReleaseLocked(previous);

            return connect;
        }

        /// <summary>
        /// Why the last GetDeviceConnect or GetDeviceConnectXmodem returned null; "" after a
        /// success.
        /// </summary>
        public string GetDeviceConnectNullReason()
        {
            return _deviceConnectNullReason;
        }

        /// <summary>
        /// Takes a connection shared with a manager's poll thread: locks it for the calling thread
        /// (once: a connection the caller already holds is returned as it is).
        /// </summary>
        private MirevelDeviceConnect AttachedGet(MirevelDeviceConnect attached, MirevelDeviceConnect previous, string reasonIfNone)
        {
            if (attached == null)
            {
                _deviceConnectNullReason = reasonIfNone;
                return null;
            }
            if ((attached == previous) && attached.IsLocked && Monitor.IsEntered(attached.Lock))
                return attached;

            if (!Monitor.TryEnter(attached.Lock, ATTACHED_LOCK_TIMEOUT_MS))
            {
                _deviceConnectNullReason = "Канал связи с устройством занят";
                return null;
            }
            attached.IsLocked = true;
            attached.LinkPass = LinkPassGet();
            return attached;
        }

        private MirevelDeviceConnect PcnGet(MirevelDeviceConnect previous)
        {
            if ((AttachedConnectPcn == null) || !IsPcnConnected)
            {
                _deviceConnectNullReason = "Нет соединения с сервером ПЦН";
                return null;
            }
            if (OnlinePcn != MirevelOnline.Online)
            {
                _deviceConnectNullReason = "Устройство не на связи с сервером ПЦН";
                return null;
            }
            return AttachedGet(AttachedConnectPcn, previous, "Нет соединения с сервером ПЦН");
        }

        private MirevelDeviceConnect TcpGet(MirevelDeviceConnect previous)
        {
            if (string.IsNullOrEmpty(TcpAddress) || string.IsNullOrEmpty(TcpPort))
            {
                _deviceConnectNullReason = "Не указан адрес или порт TCP";
                return null;
            }
            int port = TcpPort.ToIntEx(10);
            MirevelDeviceConnect connect = PrivateReuse(previous, c =>
            {
                ChannelTcp channel = c.Channel as ChannelTcp;
                return (c.ConnectTyp == DeviceConnectTyp.Tcp) && (channel != null) &&
                       (channel.IP == TcpAddress) && (channel.Port == port);
            });
            if (connect == null)
                connect = PrivateNew(new MirevelDeviceConnect(TcpAddress, TcpPort, LinkPassGet(), Typ, Serial));
            return connect;
        }

        private MirevelDeviceConnect SerialGet(MirevelDeviceConnect previous)
        {
            if (string.IsNullOrEmpty(Rs232Port))
            {
                _deviceConnectNullReason = "Не указан COM-порт";
                return null;
            }
            int baudrate = Rs232Baudrate.ToIntEx(10);
            MirevelDeviceConnect connect = PrivateReuse(previous, c =>
                (c.Prot is ProtoMsrv) && IsSerialChannel(c.Channel, Rs232Port, baudrate));
            if (connect == null)
                connect = PrivateNew(new MirevelDeviceConnect(Rs232Port, baudrate, LinkPassGet(), Typ, Serial));
            return connect;
        }

        private MirevelDeviceConnect ModemGet(MirevelDeviceConnect previous)
        {
            if (string.IsNullOrEmpty(ModemPort))
            {
                _deviceConnectNullReason = "Не указан COM-порт модема";
                return null;
            }
            string telephone = TelephoneGet();
            if (telephone == "")
            {
                _deviceConnectNullReason = "Не указан телефонный номер SIM-карты устройства";
                return null;
            }
            int baudrate = ModemBaudrate.ToIntEx(10);
            string initString = ModemInitString ?? "";
            MirevelDeviceConnect connect = PrivateReuse(previous, c =>
            {
                ChannelModem channel = c.Channel as ChannelModem;
                return (channel != null) && (channel.Telephone == telephone) && (channel.InitString == initString) &&
                       IsSerialChannel(channel.Channel, ModemPort, baudrate);
            });
            if (connect == null)
                connect = PrivateNew(new MirevelDeviceConnect(ModemPort, baudrate, telephone, initString, LinkPassGet(), Typ, Serial));
            return connect;
        }

        /// <summary>
        /// The caller's connection, or else the one this model built last (a TCP link stays open
        /// between windows), when it still fits; null otherwise.
        /// </summary>
        private MirevelDeviceConnect PrivateReuse(MirevelDeviceConnect previous, Func<MirevelDeviceConnect, bool> fits)
        {
            MirevelDeviceConnect[] candidates = { previous, _deviceConnect };
            foreach (MirevelDeviceConnect candidate in candidates)
            {
                if ((candidate != null) && (candidate != AttachedConnectUsb) && (candidate != AttachedConnectPcn) && fits(candidate))
                {
                    candidate.LinkPass = LinkPassGet();
                    _deviceConnect = candidate;
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps a newly built connection as the model's own; the one it replaces is closed.
        /// </summary>
        private MirevelDeviceConnect PrivateNew(MirevelDeviceConnect connect)
        {
            MirevelDeviceConnect old = _deviceConnect;
            _deviceConnect = connect;
            if ((old != null) && old.IsConnected)
                old.Disconnect(true);
            return connect;
        }

        private static bool IsSerialChannel(LinkBase link, string portName, int baudrate)
        {
            ChannelSerial channel = link as ChannelSerial;
            return (channel != null) && (channel.PortName == portName) && (channel.Baudrate == baudrate);
        }

        /// <summary>
        /// Releases a shared connection locked by GetDeviceConnect on this thread.
        /// </summary>
        private static void ReleaseLocked(MirevelDeviceConnect connect)
        {
            if (connect.IsLocked && Monitor.IsEntered(connect.Lock))
            {
                connect.IsLocked = false;
                Monitor.Exit(connect.Lock);
            }
        }

        /// <summary>
        /// Number the modem dials: the first SIM phone of the panel (BlockSti), "" when none.
        /// </summary>
        private string TelephoneGet()
        {
            if ((Config == null) || (Config.BlockSti == null) || (Config.BlockSti.Nets == null))
                return "";
            foreach (var net in Config.BlockSti.Nets)
            {
                if ((net != null) && !string.IsNullOrWhiteSpace(net.Phone))
                    return net.Phone.Trim();
            }
            return "";
        }

        #endregion

        #region Model lock

        /// <summary>
        /// Takes the model for one exchange with the panel (a window's worker thread). False when
        /// another exchange holds it. A bus device shares the lock of its panel.
        /// </summary>
        public bool ModelLockTry()
        {
            if (DeviceSti != null)
                return DeviceSti.ModelLockTry();
            return Monitor.TryEnter(_modelLock);
        }

        /// <summary>
        /// Releases the lock taken by ModelLockTry on the same thread; does nothing when this
        /// thread does not hold it.
        /// </summary>
        public void ModelUnlock()
        {
            if (DeviceSti != null)
            {
                DeviceSti.ModelUnlock();
                return;
            }
            if (Monitor.IsEntered(_modelLock))
                Monitor.Exit(_modelLock);
        }

        #endregion

        #region Link password

        /// <summary>
        /// Password the panel is to get when a WriteLinkPass operation writes BlockPass.
        /// </summary>
        [XmlIgnore]
        public string LinkPassNew { get; set; }

        /// <summary>
        /// Link password of the panel: the one kept in its password block, or the default.
        /// </summary>
        public string LinkPassGet()
        {
            MirevelDeviceModel head = DeviceSti ?? this;
            if ((head.Config != null) && (head.Config.BlockPass != null) && !string.IsNullOrEmpty(head.Config.BlockPass.Pass))
                return head.Config.BlockPass.Pass;
            return ProtoMsrv.MSRV_PASS_DEFAULT;
        }

        /// <summary>
        /// Records the password the panel has now (after a reset or a failed change) and hands it
        /// to the open connection, without marking the block for writing.
        /// </summary>
        public void LinkPassSet(string pass)
        {
            MirevelDeviceModel head = DeviceSti ?? this;
            if ((head.Config != null) && (head.Config.BlockPass != null))
                head.Config.BlockPass.Pass = pass;
            if (head._deviceConnect != null)
                head._deviceConnect.LinkPass = LinkPassGet();
        }

        #endregion

        #region Save and load

        /// <summary>
        /// Path of the panel's file: &lt;program folder&gt;\devices\&lt;serial&gt;.xml, the folder
        /// MirevelDeviceManager.LoadAll reads.
        /// </summary>
        public string GetDeviceFileName()
        {
            return SLibX.DirName + "\\devices\\" + Serial + ".xml";
        }

        /// <summary>
        /// Writes the panel, with its sub-devices, to its file; a sub-device saves its panel.
        /// </summary>
        public void Save()
        {
            if (DeviceSti != null)
            {
                DeviceSti.Save();
                return;
            }
            try
            {
                Xmler.SaveSerialize(GetDeviceFileName(), this);
            }
            catch (Exception ex)
            {
                SLibX.TraceMod(DebugLevel.Error, "Model", "Ошибка сохранения " + GetDeviceFileName() + ": " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Completes a model read from a file: the blocks the type needs, the diagnostic state,
        /// the tree state, the tasks and the links from the sub-devices to the panel. True when the
        /// saved configuration had to be changed to fit this version of the program.
        /// </summary>
        public bool ProcessAfterDeserialize()
        {
            bool isChanged = false;

            if (Config == null || Config.Blocks == null)
            {
                Config = new MirevelDeviceConfig(Typ);
                isChanged = true;
            }
            else
            {
                if (Config.Typ != Typ)
                {
                    Config.Typ = Typ;
                    isChanged = true;
                }
                int blocksCount = Config.Blocks.Count;
                if (Config.CheckBlocksAfterDeserialize() || (blocksCount != Config.Blocks.Count))
                    isChanged = true;
            }

            if ((Config.BlockPartite2 != null) && (Config.BlockPartite != null))
                Config.BlockPartite2.CheckKeysDefaultPartiteAfterDeserialize(Config.BlockPartite.GetPartitionStart());

            Diag = new MirevelDeviceDiag(Typ);

            if (TreeStructure == null)
                TreeStructure = new DeviceTreeStructure();
            else
                TreeStructure.CheckAfterDeserialize();
            if (ReleGroup == null)
                ReleGroup = new DeviceReleGroup();

            if (Title == null)
                Title = "";
            if (TemplateName == null)
                TemplateName = "";

            TasksRefill();

            foreach (MirevelDeviceModel model in Devices)
            {
                model.DeviceSti = this;
                if (model.ProcessAfterDeserialize())
                    isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// Completes a model read from a template file: a template carries settings only, so all
        /// its blocks are marked to be written when it is applied and it counts as never read.
        /// </summary>
        public void ProcessAfterDeserializeTemplate()
        {
            MarkAllDirty(this);
            ModelWasNeverRead = true;
        }

        private static void MarkAllDirty(MirevelDeviceModel model)
        {
            if ((model.Config != null) && (model.Config.Blocks != null))
            {
                foreach (DeviceBlockBase block in model.Config.Blocks)
                    block.IsDirty = true;
            }
            foreach (MirevelDeviceModel sub in model.Devices)
                MarkAllDirty(sub);
        }

        #endregion

        #region Templates

        /// <summary>
        /// Tree item a template was made from (its folder under templates\).
        /// </summary>
        public DeviceTreeItemTyp TemplateTyp { get; set; }

        /// <summary>
        /// Template name, also its file name.
        /// </summary>
        public string TemplateName { get; set; }

        #endregion

        #region Tasks

        /// <summary>
        /// Background tasks of the panel, one of each kind in TaskType order (saved). TaskTyp is
        /// not in the file, so the kind is given back by position after loading.
        /// </summary>
        [XmlArrayItem("Task")]
        public ObservableCollection<MirevelDeviceTask> TaskCollOrdered { get; set; }

        private void TasksRefill()
        {
            if (TaskCollOrdered == null)
                TaskCollOrdered = new ObservableCollection<MirevelDeviceTask>();

            int index = 0;
            foreach (TaskType typ in Enum.GetValues(typeof(TaskType)))
            {
                if (typ == TaskType.Unknown)
                    continue;
                if (index >= TaskCollOrdered.Count)
                    TaskCollOrdered.Add(new MirevelDeviceTask(typ));
                TaskCollOrdered[index].TaskTyp = typ;
                TaskCollOrdered[index].TaskIndex = index;
                index++;
            }
            while (TaskCollOrdered.Count > index)
                TaskCollOrdered.RemoveAt(TaskCollOrdered.Count - 1);
        }

        #endregion

        #region Journals

        /// <summary>
        /// Journal chosen last for reading, clearing or export.
        /// </summary>
        [XmlIgnore]
        public MirevelDeviceModelConstJournal JournalTyp { get; set; }

        /// <summary>
        /// Records of the journal read last.
        /// </summary>
        [XmlIgnore]
        public List<JournalLogEvent> JournalEventsList { get; set; }

        #endregion

        #region Partitions

        /// <summary>
        /// The panel's own (start) partition.
        /// </summary>
        public int PartiteGetSelfNumber()
        {
            if ((Config != null) && (Config.BlockPartite != null))
                return Config.BlockPartite.GetPartitionStart();
            return MirevelDeviceModelConst.GetPartitionStartDefault(Typ);
        }

        /// <summary>
        /// Whether partitions are shown for loops and outputs: the panel has a partition block its
        /// firmware supports.
        /// </summary>
        public bool IsPartitionsVisible()
        {
            return (Config != null) && (Config.BlockPartite != null) && Config.BlockPartite.IsSupportedByFirmware;
        }

        /// <summary>
        /// Fills the partition table from the partitions the loops, keys and outputs belong to: a
        /// partition holding any of them is Normal, the others are empty; the panel's own partition
        /// always stays Normal. With ParentOnAll/ParentOffAll set, the three partitions after the
        /// panel's own get it as parent.
        /// </summary>
        public void RazdelsRefill()
        {
            if ((Config == null) || (Config.BlockPartite == null))
                return;

            DeviceBlockPartite partite = Config.BlockPartite;
            DeviceBlockPartite3 partite3 = Config.BlockPartite3;
            int selfRazdel = PartiteGetSelfNumber();

            for (int k = 0; k < partite.Razdels.Length; k++)
            {
                bool isUsed = (k == selfRazdel);

                for (int q = 0; !isUsed && (q < partite.Shls.Length); q++)
                    isUsed = (partite.Shls[q].Razdel == k);
                for (int q = 0; !isUsed && (q < partite.Keys.Length); q++)
                    isUsed = (partite.Keys[q].Razdel == k);
                for (int q = 0; !isUsed && (q < partite.Outputs.Length); q++)
                    isUsed = ((partite.Outputs[q].MaskRazdel & (1u << k)) != 0);
                if ((partite3 != null) && partite3.IsSupportedByFirmware)
                {
                    for (int q = 0; !isUsed && (q < partite3.Shls.Length); q++)
                        isUsed = (partite3.Shls[q].Razdel == k);
                    for (int q = 0; !isUsed && (q < partite3.Outputs.Length); q++)
                        isUsed = ((partite3.Outputs[q].MaskRazdel & (1u << k)) != 0);
                }

                MirevelPartitionTyp typ = isUsed ? MirevelPartitionTyp.Normal : MirevelPartitionTyp.Unknow;
                sbyte parent = -1;
                if (isUsed && ((partite.ParentOnAll != 0) || (partite.ParentOffAll != 0)) &&
                    (k > selfRazdel) && (k <= selfRazdel + 3))
                {
                    parent = (sbyte)selfRazdel;
                }

                if ((partite.Razdels[k].Typ != typ) || (partite.Razdels[k].Parent != parent))
                {
                    partite.Razdels[k].Typ = typ;
                    partite.Razdels[k].Parent = parent;
                    partite.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Keeps the second partition block in line with the partition layout: every key belongs
        /// to one of the panel's own partitions (SelfRazdelMask), others go to the panel's
        /// partition. Marks the block for writing when something changed.
        /// </summary>
        public void SetPartite2()
        {
            if ((Config == null) || (Config.BlockPartite2 == null) || (Config.BlockPartite2.RazdelKeys2 == null))
                return;

            DeviceBlockPartite2 partite2 = Config.BlockPartite2;
            int selfRazdel = PartiteGetSelfNumber();
            uint selfMask = (Config.BlockPartite != null) ? Config.BlockPartite.SelfRazdelMask : (1u << selfRazdel);

            for (int i = 0; i < partite2.RazdelKeys2.Length; i++)
            {
                int razdel = partite2.RazdelKeys2[i];
                if ((razdel >= MirevelDeviceConst.RAZDEL_MAX_COUNT) || ((selfMask & (1u << razdel)) == 0))
                {
                    partite2.RazdelKeys2[i] = (byte)selfRazdel;
                    partite2.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// A loop with Pause (entry delay) needs an entry time: the common entry time is raised
        /// from 0 to 1 s, and with per-partition times (BlockPartite2) each partition holding a
        /// paused loop or radio sensor gets the common time when its own is 0.
        /// </summary>
        public void CheckTimeEntries()
        {
            if (Config == null)
                return;

            bool[] razdelNeedsEntry = new bool[MirevelDeviceConst.RAZDEL_MAX_COUNT];
            bool isAnyPaused = false;

            int shlCount = MirevelDeviceModelConst.GetShlsCount(Typ);
            for (int i = 0; i < shlCount; i++)
            {
                DeviceBlockShl shl = ShlCommonBlockGet(i);
                if ((shl != null) && shl.Pause)
                {
                    isAnyPaused = true;
                    MarkRazdel(razdelNeedsEntry, ShlRazdelGet(i));
                }
            }
            if (Config.BlockDvn != null)
            {
                foreach (int idx in Config.BlockDvn.GetRadioSensorsList(false))
                {
                    DeviceBlockShl shl = GetRadioSensorsBlockShlAbsolute(idx);
                    if ((shl != null) && shl.Pause)
                    {
                        isAnyPaused = true;
                        MarkRazdel(razdelNeedsEntry, ShlRazdelGet(shlCount + idx));
                    }
                }
            }
            if (!isAnyPaused)
                return;

            if ((Config.BlockShls != null) && (Config.BlockShls.TimeEntry == 0))
            {
                Config.BlockShls.TimeEntry = 1;
                Config.BlockShls.IsDirty = true;
            }

            DeviceBlockPartite2 partite2 = Config.BlockPartite2;
            if ((partite2 != null) && partite2.IsSupportedByFirmware && (partite2.TimeEntry2 != null))
            {
                ushort time = (Config.BlockShls != null) ? Config.BlockShls.TimeEntry : (ushort)1;
                for (int k = 0; (k < razdelNeedsEntry.Length) && (k < partite2.TimeEntry2.Length); k++)
                {
                    if (razdelNeedsEntry[k] && (partite2.TimeEntry2[k] == 0))
                    {
                        partite2.TimeEntry2[k] = time;
                        partite2.IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Partition of loop or radio sensor shlIndex (wired loops first): 0..63 in BlockPartite,
        /// from 64 in BlockPartite3; the panel's partition without a partition block.
        /// </summary>
        private int ShlRazdelGet(int shlIndex)
        {
            if ((Config.BlockPartite != null) && (shlIndex < Config.BlockPartite.Shls.Length))
                return Config.BlockPartite.Shls[shlIndex].Razdel;
            if ((Config.BlockPartite3 != null) && (shlIndex >= 64) && (shlIndex - 64 < Config.BlockPartite3.Shls.Length))
                return Config.BlockPartite3.Shls[shlIndex - 64].Razdel;
            return PartiteGetSelfNumber();
        }

        private static void MarkRazdel(bool[] razdels, int razdel)
        {
            if ((razdel >= 0) && (razdel < razdels.Length))
                razdels[razdel] = true;
        }

        /// <summary>
        /// While access keypads (SKP, ZE) are configured on the panel, its loops, sensors and
        /// outputs must stay in the panel's own partition.
        /// </summary>
        public bool IsSkpProhibitsSelfRazdelChange()
        {
            foreach (MirevelDeviceModel model in Devices)
            {
                if ((model.Typ == MirevelDeviceTyp.SKP_ZE) || (model.Typ == MirevelDeviceTyp.STEMAX_ZE10))
                    return true;
            }
            if ((Config != null) && (Config.BlockDvn != null) && (Config.BlockDvn.Ze != null) && (Config.BlockDvn.Ze.Zes != null))
            {
                foreach (ZeDevice ze in Config.BlockDvn.Ze.Zes)
                {
                    if ((ze != null) && (ze.ZeAdr485 != 0))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether an output may belong to several partitions while SKPs are configured: the
        /// firmware must support joint arming (and, for an output in guard mode, arming through
        /// the parent partition). Otherwise versionLimit gets the reason and the result is false.
        /// </summary>
        public bool IsOutputCanBeSharedBtwSkp(bool isGuardMode, ref string versionLimit)
        {
            DeviceBlockPartite partite = (Config != null) ? Config.BlockPartite : null;
            if ((partite == null) || !partite.IsJointOnOffSupported)
            {
                versionLimit = "Версия ПО устройства не поддерживает общие выходы для нескольких СКП";
                return false;
            }
            if (isGuardMode && !partite.IsParentOnOffAllSupported)
            {
                versionLimit = "Версия ПО устройства не поддерживает общий выход режима охраны для нескольких СКП";
                return false;
            }
            return true;
        }

        #endregion

        #region Loops (wired zones)

        /// <summary>
        /// Start of the loop numbering of the panel, 0-based (BlockShls.Index).
        /// </summary>
        [XmlIgnore]
        public byte ShleifsIndex
        {
            get { return ((Config != null) && (Config.BlockShls != null)) ? Config.BlockShls.Index : (byte)0; }
            set
            {
                if ((Config != null) && (Config.BlockShls != null))
                    Config.BlockShls.Index = value;
            }
        }

        /// <summary>
        /// Common entry time of the loops, seconds (BlockShls.TimeEntry).
        /// </summary>
        [XmlIgnore]
        public ushort ShleifsTimeEntry
        {
            get { return ((Config != null) && (Config.BlockShls != null)) ? Config.BlockShls.TimeEntry : (ushort)0; }
            set
            {
                if ((Config != null) && (Config.BlockShls != null))
                    Config.BlockShls.TimeEntry = value;
            }
        }

        /// <summary>
        /// Loop idx of the panel's loop block, or null.
        /// </summary>
        public DeviceBlockShl ShlCommonBlockGet(int idx)
        {
            if ((Config == null) || (Config.BlockShls == null) || (Config.BlockShls.Shls == null))
                return null;
            if ((idx < 0) || (idx >= Config.BlockShls.Shls.Length))
                return null;
            return Config.BlockShls.Shls[idx];
        }

        public void ShlCommonBlockSetDirty(bool isDirty)
        {
            if ((Config != null) && (Config.BlockShls != null))
                Config.BlockShls.IsDirty = isDirty;
        }

        /// <summary>
        /// Type text of loop idx as the loop type list shows it.
        /// </summary>
        public string TypStrGet(int idx)
        {
            DeviceBlockShl shl = ShlCommonBlockGet(idx);
            if (shl == null)
                return "";

            string key = null;
            switch (shl.Typ)
            {
                case MirevelShlTyp.Guard:
                    if (shl.IsMark_Kts) key = "shlsTypPanicButton";
                    else if (shl.IsMark_Water) key = "shlsTypWaterLeak";
                    else if (shl.IsMark_Gas) key = "shlsTypGasLeak";
                    else key = "shlsTypGuard";
                    break;
                case MirevelShlTyp.Fire: key = "shlsTypFire"; break;
                case MirevelShlTyp.FirePcn: key = "shlsTypFireInput"; break;
                case MirevelShlTyp.Tech: key = "shlsTypTech"; break;
                case MirevelShlTyp.Birp: key = "shlsTypBirp"; break;
                case MirevelShlTyp.Emerg: key = "shlsTypEmerg"; break;
                case MirevelShlTyp.None: key = "typOff"; break;
                case MirevelShlTyp.FireIn: key = "shlsTypFireIn"; break;
                case MirevelShlTyp.DefectIn: key = "shlsTypDefectIn"; break;
            }

            object text = (key != null) && (Application.Current != null) ? Application.Current.TryFindResource(key) : null;
            return text != null ? text.ToString() : shl.Typ.ToText();
        }

        /// <summary>
        /// Detailed type text of loop idx.
        /// </summary>
        public string TypDetailedStrGet(int idx)
        {
            DeviceBlockShl shl = ShlCommonBlockGet(idx);
            return shl != null ? shl.TypDetailedOverride.ToText() : "";
        }

        /// <summary>
        /// Which loop numbers (index = number - 1) are taken in partition razdel by the panel and
        /// its bus devices there: their wired loops and, with isIncludeRadio, their radio sensors.
        /// </summary>
        public bool[] GetShlsUsed(int razdel, bool isIncludeRadio = true)
        {
            bool[] used = new bool[SHL_NUMBERS_COUNT];

            List<MirevelDeviceModel> models = new List<MirevelDeviceModel>();
            if (Razdel == razdel)
                models.Add(this);
            foreach (MirevelDeviceModel model in Devices)
            {
                if (model.Razdel == razdel)
                    models.Add(model);
            }

            foreach (MirevelDeviceModel model in models)
            {
                int shlCount = MirevelDeviceModelConst.GetShlsCount(model.Typ);
                int first = model.ShleifsIndex;
                for (int i = 0; i < shlCount; i++)
                    MarkUsed(used, first + i);

                if (isIncludeRadio && (model.Config != null) && (model.Config.BlockDvn != null))
                {
                    foreach (int idx in model.Config.BlockDvn.GetRadioSensorsList(false))
                        MarkUsed(used, first + shlCount + idx);
                }
            }
            return used;
        }

        private static void MarkUsed(bool[] used, int index)
        {
            if ((index >= 0) && (index < used.Length))
                used[index] = true;
        }

        /// <summary>
        /// Whether loops and sensors carry numbers of their own, apart from their position. This
        /// configuration has no table of such numbers, so numbers follow positions.
        /// </summary>
        public bool IsSensorNumbersFlexible()
        {
            return false;
        }

        /// <summary>
        /// Number shown for the loop or sensor with the given positional number; the same number
        /// while numbers are not flexible.
        /// </summary>
        public int ShlOriginalToFlexible(int number)
        {
            return number;
        }

        /// <summary>
        /// Whether another loop or sensor with this flexible number is already in partition razdel.
        /// Positional numbers are unique, so only flexible numbers can repeat.
        /// </summary>
        public bool IsSameFlexibleSensorExistInRazdel(int number, int razdel)
        {
            if (!IsSensorNumbersFlexible())
                return false;

            int count = MirevelDeviceModelConst.GetShlsCount(Typ) + GetRadioSensorsAbsoluteCount();
            int found = 0;
            for (int i = 0; i < count; i++)
            {
                if ((ShlOriginalToFlexible(i + 1 + ShleifsIndex) == number) && (ShlRazdelGet(i) == razdel))
                    found++;
            }
            return found > 0;
        }

        #endregion

        #region Radio sensors (configuration)

        /// <summary>
        /// Number of radio sensor slots of the panel's radio block.
        /// </summary>
        public int GetRadioSensorsAbsoluteCount()
        {
            if ((Config == null) || (Config.BlockDvn == null))
                return 0;
            return Config.BlockDvn.GetRadioSensorsMaxCount();
        }

        /// <summary>
        /// Livi radio sensor in slot idx, or null.
        /// </summary>
        public DeviceBlockLiviSensor GetRadioSensorAbsolute(int idx)
        {
            if ((Config == null) || (Config.BlockDvn == null) || (Config.BlockDvn.Livi == null))
                return null;
            DeviceBlockLiviSensor[] sensors = Config.BlockDvn.Livi.Sensors;
            if ((sensors == null) || (idx < 0) || (idx >= sensors.Length))
                return null;
            return sensors[idx];
        }

        /// <summary>
        /// Loop settings of the radio sensor in slot idx, for the panel's radio protocol.
        /// </summary>
        public DeviceBlockShl GetRadioSensorsBlockShlAbsolute(int idx)
        {
            if ((Config == null) || (Config.BlockDvn == null))
                return null;
            return Config.BlockDvn.GetRadioSensorsBlockShl(idx);
        }

        public string GetRadioSensorsTypeStrAbsolute(int idx)
        {
            if ((Config == null) || (Config.BlockDvn == null))
                return "";
            return Config.BlockDvn.GetRadioSensorsTypeStr(idx);
        }

        /// <summary>
        /// Occupied radio sensor slots; isIncludeHidden adds key fob button channels.
        /// </summary>
        public List<int> GetRadioSensorsListAbsolute(bool isIncludeHidden)
        {
            if ((Config == null) || (Config.BlockDvn == null))
                return new List<int>();
            return Config.BlockDvn.GetRadioSensorsList(isIncludeHidden);
        }

        /// <summary>
        /// Livi slot with this serial and channel, or null.
        /// </summary>
        public DeviceBlockLiviSensor GetChannelBySerialAbsolute(uint serial, int channel)
        {
            if ((Config == null) || (Config.BlockDvn == null) || (Config.BlockDvn.Livi == null))
                return null;
            return Config.BlockDvn.Livi.GetChannelBySerial(serial, channel);
        }

        /// <summary>
        /// Marks the radio block, which holds sensor idx, for writing.
        /// </summary>
        public void SetDirtyRadioSensorAbsolute(int idx)
        {
            if ((Config != null) && (Config.BlockDvn != null))
                Config.BlockDvn.IsDirty = true;
        }

        #endregion

        #region Radio sensors (state)

        /// <summary>
        /// Radio devices reported in the radio state blocks, Talralia to Talralia4 in turn; the
        /// "absolute" diagnostic index runs over them in that order.
        /// </summary>
        public int GetDiagRadioSensorsCount()
        {
            int count = 0;
            foreach (MirevelDiagBlockTalraliaBase block in DiagRadioBlocks())
                count += block.Count;
            return count;
        }

        /// <summary>
        /// State of the radio device with diagnostic index idx, or null.
        /// </summary>
        public MirevelDiagTalraliaDevice GetRadioSensorDiagAbsolute(int idx)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.Devs[local] : null;
        }

        public double GetOpacityAlarmAbsolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityAlarm(local, typDetailedStr) : 0;
        }

        public double GetOpacityGuardAbsolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityGuard(local, typDetailedStr) : 0;
        }

        public double GetOpacityDischargeSecAbsolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityDischargeSec(local, typDetailedStr) : 0;
        }

        public double GetOpacityDischargePrimAbsolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityDischargePrim(local, typDetailedStr) : 0;
        }

        public double GetOpacityDefect_1Absolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityDefect_1(local, typDetailedStr) : 0;
        }

        public double GetOpacityDefect_2Absolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityDefect_2(local, typDetailedStr) : 0;
        }

        public double GetOpacitySabotageAbsolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacitySabotage(local, typDetailedStr) : 0;
        }

        public double GetOpacityOfflineAbsolute(int idx, string typDetailedStr)
        {
            int local;
            MirevelDiagBlockTalraliaBase block = DiagRadioBlockGet(idx, out local);
            return block != null ? block.GetOpacityOffline(local, typDetailedStr) : 0;
        }

        private List<MirevelDiagBlockTalraliaBase> DiagRadioBlocks()
        {
            List<MirevelDiagBlockTalraliaBase> blocks = new List<MirevelDiagBlockTalraliaBase>();
            if ((Diag == null) || (Diag.Blocks == null))
                return blocks;
            if (Diag.BlockTalralia != null) blocks.Add(Diag.BlockTalralia);
            if (Diag.BlockTalralia2 != null) blocks.Add(Diag.BlockTalralia2);
            if (Diag.BlockTalralia3 != null) blocks.Add(Diag.BlockTalralia3);
            if (Diag.BlockTalralia4 != null) blocks.Add(Diag.BlockTalralia4);
            return blocks;
        }

        private MirevelDiagBlockTalraliaBase DiagRadioBlockGet(int idx, out int local)
        {
            local = 0;
            if (idx < 0)
                return null;
            foreach (MirevelDiagBlockTalraliaBase block in DiagRadioBlocks())
            {
                if (idx < block.Count)
                {
                    if (idx >= block.Devs.Length)
                        return null;
                    local = idx;
                    return block;
                }
                idx -= block.Count;
            }
            return null;
        }

        #endregion

        #region Radio statistics (runtime)

        /// <summary>
        /// Signal level samples grouped by hour, oldest first.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<RadioStatisticHour> RadioStatHourColl { get; set; }

        /// <summary>
        /// Hour shown in the chart.
        /// </summary>
        [XmlIgnore]
        public int RadioStatHourPtr { get; set; }

        /// <summary>
        /// Set when samples were added since the chart was last drawn.
        /// </summary>
        [XmlIgnore]
        public bool RadioStatIsChanged { get; set; }

        /// <summary>
        /// Whether samples are being collected.
        /// </summary>
        [XmlIgnore]
        public bool RadioStatIsEnabled { get; set; }

        /// <summary>
        /// Puts a sample into the hour it was taken in (a new hour is created in order), keeping
        /// the samples of an hour in time order.
        /// </summary>
        public void RadioStatSampleInsert(RadioStatisticSample sample)
        {
            if (sample == null)
                return;

            DateTime hourBeg = new DateTime(sample.Dt.Year, sample.Dt.Month, sample.Dt.Day, sample.Dt.Hour, 0, 0, sample.Dt.Kind);

            int pos = 0;
            RadioStatisticHour hour = null;
            for (; pos < RadioStatHourColl.Count; pos++)
            {
                if (RadioStatHourColl[pos].DtBeg == hourBeg)
                {
                    hour = RadioStatHourColl[pos];
                    break;
                }
                if (RadioStatHourColl[pos].DtBeg > hourBeg)
                    break;
            }
            if (hour == null)
            {
                hour = new RadioStatisticHour();
                hour.DtBeg = hourBeg;
                hour.DtEnd = hourBeg.AddHours(1);
                RadioStatHourColl.Insert(pos, hour);
                if ((RadioStatHourColl.Count > 1) && (pos <= RadioStatHourPtr))
                    RadioStatHourPtr++;
            }

            int at = hour.RadioStatColl.Count;
            while ((at > 0) && (hour.RadioStatColl[at - 1].Dt > sample.Dt))
                at--;
            hour.RadioStatColl.Insert(at, sample);

            RadioStatIsChanged = true;
        }

        #endregion

        #region Outputs

        /// <summary>
        /// Common settings of output idx (idxRemote -1), or of remote output idxRemote (radio
        /// outlets, relays and sirens); null when there is none.
        /// </summary>
        public CommonBlockOutput OutCommonBlockGet(int idx, int idxRemote = -1)
        {
            if (Config == null)
                return null;

            if (idxRemote >= 0)
            {
                DeviceBlockOutput2 remote = RemoteOutputGet(idxRemote);
                return remote != null ? remote.CommonDataBlock : null;
            }

            if (idx < 0)
                return null;
            if (Config.BlockOutputs2 != null)
                return idx < Config.BlockOutputs2.Outputs.Count ? Config.BlockOutputs2.Outputs[idx].CommonDataBlock : null;
            if ((Config.BlockOutputs != null) && (Config.BlockOutputs.Outputs != null))
                return idx < Config.BlockOutputs.Outputs.Length ? Config.BlockOutputs.Outputs[idx].CommonDataBlock : null;
            return null;
        }

        /// <summary>
        /// Marks for writing the block holding the output edited: the remote block for
        /// idxRemote &gt;= 0, else the panel's output block.
        /// </summary>
        public void OutCommonBlockSetDirty(int idxRemote)
        {
            if (Config == null)
                return;
            if (idxRemote >= 0)
            {
                if (Config.BlockOutputs2Remote != null)
                    Config.BlockOutputs2Remote.IsDirty = true;
            }
            else if (Config.BlockOutputs2 != null)
            {
                Config.BlockOutputs2.IsDirty = true;
            }
            else if (Config.BlockOutputs != null)
            {
                Config.BlockOutputs.IsDirty = true;
            }
        }

        /// <summary>
        /// Output idx in the list of outputs (the panel's first, then the remote ones), or null.
        /// </summary>
        public DeviceBlockOutput2 DeviceBlockOutput2Get(int idx)
        {
            if ((Config == null) || (idx < 0))
                return null;
            int outCount = MirevelDeviceModelConst.GetOutputsCount(Typ);
            if (idx < outCount)
            {
                if ((Config.BlockOutputs2 == null) || (idx >= Config.BlockOutputs2.Outputs.Count))
                    return null;
                return Config.BlockOutputs2.Outputs[idx];
            }
            return RemoteOutputGet(idx - outCount);
        }

        /// <summary>
        /// Whether the radio block has an outlet, relay or siren (owners of remote outputs).
        /// </summary>
        public bool IsOutletExistAbsolute()
        {
            return (Config != null) && (Config.BlockDvn != null) && Config.BlockDvn.IsOutletExist;
        }

        /// <summary>
        /// Remote outputs the firmware handles, less those at the top of the range that belong to
        /// ZE extensions (three each).
        /// </summary>
        public int GetOutCountRemoteExcludingZe()
        {
            if ((Config == null) || (Config.BlockOutputs2Remote == null))
                return 0;
            int count = Config.BlockOutputs2Remote.GetOutCountLimitByVersion();
            if ((Config.BlockDvn != null) && (Config.BlockDvn.Ze != null) && (Config.BlockDvn.Ze.Zes != null))
                count -= Config.BlockDvn.Ze.Zes.Length * ZE_OUTPUTS_PER_DEVICE;
            return count > 0 ? count : 0;
        }

        /// <summary>
        /// Whether remote output idxRemote is driven by a radio device: a sensor whose output code
        /// points to it, or, with isIncludeHidden, a key fob button that inverts it.
        /// </summary>
        public bool OutRemoteIsUsed(int idxRemote, bool isIncludeHidden)
        {
            return RemoteOutputOwnerGet(idxRemote, isIncludeHidden) != null;
        }

        /// <summary>
        /// Whether remote output idxRemote belongs to a Livi RLC relay.
        /// </summary>
        public bool OutRemoteIsRLC(int idxRemote)
        {
            DeviceBlockLiviSensor owner = RemoteOutputOwnerGet(idxRemote, false);
            return (owner != null) && (owner.LTyp == LIVI_TYP_RLC);
        }

        /// <summary>
        /// Remote outputs no radio device drives any more get the Unknow tactic.
        /// </summary>
        public void SetAllUnusedRemoteOutsToUnknown()
        {
            int count = GetOutCountRemoteExcludingZe();
            for (int i = 0; i < count; i++)
            {
                DeviceBlockOutput2 output = RemoteOutputGet(i);
                if ((output != null) && !OutRemoteIsUsed(i, true) && (output.Tactic != OutputTactic.Unknow))
                {
                    output.Tactic = OutputTactic.Unknow;
                    Config.BlockOutputs2Remote.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Outputs a key fob button or panic button can drive: "Нет" (code 0), the panel's outputs
        /// (code 1..N), then the remote ones (code N+1..).
        /// </summary>
        public List<string> GetKeyFobOutControlItems()
        {
            List<string> items = new List<string>();
            items.Add("Нет");
            int outCount = MirevelDeviceModelConst.GetOutputsCount(Typ);
            for (int i = 0; i < outCount; i++)
                items.Add("Выход " + (i + 1));
            int remoteCount = GetOutCountRemoteExcludingZe();
            for (int i = 0; (i < remoteCount) && (outCount + 1 + i <= OUT_CODE_MASK); i++)
                items.Add("Выход E" + (i + 1));
            return items;
        }

        /// <summary>
        /// Item of GetKeyFobOutControlItems for output code v; "" when out of range.
        /// </summary>
        public string GetKeyFobOutControlSelected(byte v)
        {
            List<string> items = GetKeyFobOutControlItems();
            return v < items.Count ? items[v] : "";
        }

        /// <summary>
        /// Output code of an item of GetKeyFobOutControlItems (0 when it is none of them); the
        /// radio sensor sensorIndex, whose setting changes, is marked for writing.
        /// </summary>
        public byte SetKeyFobOutControlSelected(string item, int sensorIndex)
        {
            List<string> items = GetKeyFobOutControlItems();
            int v = items.IndexOf(item);
            SetDirtyRadioSensorAbsolute(sensorIndex);
            return v > 0 ? (byte)v : (byte)0;
        }

        /// <summary>
        /// Through-number of relay local (0-based) of the device at bus address addr, from the
        /// relay table; 0 when it has none.
        /// </summary>
        public int GetGlobalIndexFromCurrent(int addr, int local)
        {
            if ((Config == null) || (Config.BlockRelays == null) || (Config.BlockRelays.Relays == null))
                return 0;
            foreach (DeviceBlockRelay relay in Config.BlockRelays.Relays)
            {
                if ((relay.Adr == addr) && (relay.Local == local) && (relay.Global != 0xFF))
                    return relay.Global;
            }
            return 0;
        }

        /// <summary>
        /// Through-numbers taken in the relay table: entry i is number i + 1.
        /// </summary>
        public bool[] GetGlobalIndexesInUse()
        {
            int count = ((Config != null) && (Config.BlockRelays != null) && (Config.BlockRelays.Relays != null)) ? Config.BlockRelays.Relays.Length : 32;
            bool[] used = new bool[count];
            if ((Config == null) || (Config.BlockRelays == null) || (Config.BlockRelays.Relays == null))
                return used;
            foreach (DeviceBlockRelay relay in Config.BlockRelays.Relays)
            {
                if ((relay.Global >= 1) && (relay.Global <= count))
                    used[relay.Global - 1] = true;
            }
            return used;
        }

        private DeviceBlockOutput2 RemoteOutputGet(int idxRemote)
        {
            if ((Config == null) || (Config.BlockOutputs2Remote == null) || (idxRemote < 0))
                return null;
            // The call also grows Outputs up to the count the firmware handles.
            int limit = Config.BlockOutputs2Remote.GetOutCountLimitByVersion();
            if ((idxRemote >= limit) || (idxRemote >= Config.BlockOutputs2Remote.Outputs.Count))
                return null;
            return Config.BlockOutputs2Remote.Outputs[idxRemote];
        }

        /// <summary>
        /// Radio sensor driving remote output idxRemote: its output code (LPrm) points to it, or,
        /// with isIncludeHidden, a key fob button channel inverts it.
        /// </summary>
        private DeviceBlockLiviSensor RemoteOutputOwnerGet(int idxRemote, bool isIncludeHidden)
        {
            if ((idxRemote < 0) || (Config == null) || (Config.BlockDvn == null) || (Config.BlockDvn.Livi == null))
                return null;
            int code = MirevelDeviceModelConst.GetOutputsCount(Typ) + idxRemote + 1;
            if (code > OUT_CODE_MASK)
                return null;

            foreach (int idx in Config.BlockDvn.GetRadioSensorsList(isIncludeHidden))
            {
                DeviceBlockLiviSensor sensor = GetRadioSensorAbsolute(idx);
                if ((sensor == null) || (sensor.LTyp == 0))
                    continue;
                if (sensor.LiviIsKeyFob)
                {
                    if (sensor.LNumCh == 0)
                        continue;
                    if (((sensor.KFAction1 == EAction.ACTION_INVERT_OUTPUT) && (sensor.KFParamOut1 == code)) ||
                        ((sensor.KFAction2 == EAction.ACTION_INVERT_OUTPUT) && (sensor.KFParamOut2 == code)) ||
                        ((sensor.KFAction3 == EAction.ACTION_INVERT_OUTPUT) && (sensor.KFParamOut3 == code)) ||
                        ((sensor.KFAction4 == EAction.ACTION_INVERT_OUTPUT) && (sensor.KFParamOut4 == code)))
                        return sensor;
                }
                else if ((sensor.LPrm & OUT_CODE_MASK) == code)
                {
                    return sensor;
                }
            }
            return null;
        }

        #endregion

        #region Keys

        /// <summary>
        /// Stores key romId in key slot index; the same key in another slot is cleared there, so a
        /// key belongs to one slot only. Marks the key block for writing when it changed.
        /// </summary>
        public void KeySaveBufferAvoidDuplicates(int index, byte[] romId)
        {
            if ((Config == null) || (Config.BlockKeys == null) || (Config.BlockKeys.Keys == null) || (romId == null))
                return;
            DallasRomId[] keys = Config.BlockKeys.Keys;
            if ((index < 0) || (index >= keys.Length))
                return;

            DallasRomId key = new DallasRomId((byte[])romId.Clone());
            if (key.Value64 != 0)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if ((i != index) && (keys[i].Value64 == key.Value64))
                    {
                        keys[i].Buffer = new byte[8];
                        Config.BlockKeys.IsDirty = true;
                    }
                }
            }
            if (keys[index].Value64 != key.Value64)
            {
                keys[index].Buffer = key.Buffer;
                Config.BlockKeys.IsDirty = true;
            }
        }

        #endregion

        #region Temperature sensors

        /// <summary>
        /// Temperature slots: 32 with extended telemetry, otherwise 5 (board and four DS1820).
        /// </summary>
        public int TemperatureSensorGetMaxCount()
        {
            return ((Config != null) && (Config.BlockTelemEx != null)) ? TEMP_SLOTS_TELEM_EX : TEMP_SLOTS_DALLAS;
        }

        /// <summary>
        /// Identity text of the sensor in temperature slot idx; "" for an empty slot. With
        /// extended telemetry a slot is a telemetry channel (DS1820 by its ROM slot, Livi by radio
        /// and channel); otherwise slot 0 is the board sensor and slot n is DS1820 ROM n - 1.
        /// </summary>
        public string TemperatureSensorGetID(int idx)
        {
            if ((Config == null) || (idx < 0) || (idx >= TemperatureSensorGetMaxCount()))
                return "";

            if (Config.BlockTelemEx != null)
            {
                MirevelTelemEx channel = Config.BlockTelemEx.TelemChannels[idx];
                if (channel.IndexGroup == MirevelTelemEx.TELEM_CH_GID_DS1820)
                    return DallasRomStrGet(channel.IndexChannel);
                if (channel.IndexGroup == MirevelTelemEx.TELEM_CH_GID_LIVI)
                    return TemperatureSensorGetStrLivi(channel.IndexChannelEx);
                return idx == 0 ? "Датчик платы" : "";
            }

            if (idx == 0)
                return "Датчик платы";
            return DallasRomStrGet(idx - 1);
        }

        /// <summary>
        /// Identity text of a DS1820 by its ROM code.
        /// </summary>
        public string TemperatureSensorGetStrDallas(ulong rom)
        {
            return "DS1820 " + new DallasRomId(rom).ToString();
        }

        /// <summary>
        /// Identity text of a radio temperature channel, key = (radio slot &lt;&lt; 8) | channel;
        /// "" when that slot has no such channel (TS: 3 inner, 4 and 5 outer; HTS: 3).
        /// </summary>
        public string TemperatureSensorGetStrLivi(ulong rom)
        {
            int radio = (int)(rom >> 8);
            byte channel = (byte)(rom & 0xFF);
            DeviceBlockLiviSensor sensor = GetRadioSensorAbsolute(radio);
            if ((sensor == null) || (sensor.LTyp == 0) || (sensor.LNumCh != 0))
                return "";

            string channelName = null;
            if (sensor.LiviIsTS)
            {
                if (channel == LIVI_CH_TS_TEMP_IN) channelName = "внутренний";
                else if (channel == LIVI_CH_TS_TEMP_EX_1) channelName = "внешний 1";
                else if (channel == LIVI_CH_TS_TEMP_EX_2) channelName = "внешний 2";
            }
            else if (sensor.LiviIsHTS)
            {
                if (channel == LIVI_CH_HTS_TEMP) channelName = "температура";
            }
            if (channelName == null)
                return "";

            int number = MirevelDeviceModelConst.GetShlsCount(Typ) + ShleifsIndex + radio + 1;
            return string.Format("Радиодатчик {0} ({1}, SN {2}), {3}", number, GetRadioSensorsTypeStrAbsolute(radio), sensor.LSrl, channelName);
        }

        private string DallasRomStrGet(int romIndex)
        {
            if ((Config.BlockDallas == null) || (Config.BlockDallas.Roms == null) ||
                (romIndex < 0) || (romIndex >= Config.BlockDallas.Roms.Length))
                return "";
            ulong rom = Config.BlockDallas.Roms[romIndex].Value64;
            return rom != 0 ? TemperatureSensorGetStrDallas(rom) : "";
        }

        #endregion
    }
}
