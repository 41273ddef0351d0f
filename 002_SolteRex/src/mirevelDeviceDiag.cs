/*
 * Holds the diagnostic state of one device as a collection of typed blocks plus a 32-slot
 * telemetry buffer. The constructor that takes a device type walks MirevelDiagTable.Items, and for
 * each entry marked Stat, CreateBlock builds the matching block class, tags it with the device
 * type and appends it. Some block types are added only for particular devices, and some never
 * produce a block. Typed properties find a block by its Typ in that collection and return null
 * when none is present. Their setters replace a matching block in place and never add one.
 */
using System.Collections.ObjectModel;

namespace SolteRex {
    // Класс с описанием состояния устроства ("Диагностика")
    public class MirevelDeviceDiag {
        private ObservableCollection<MirevelDiagBlockBase> _blocks; // переменные для свойств - блоков диагностики
        public float[] TelemExDiag; // последнее считанное значение телеметрии. Предусмотрен всего 32 канала
        public bool TelemExDiagIsReadAtLeastOnce; // хоть раз было считано хоть одно значение телеметрии

        /// <summary>
        /// Setting Blocks swaps in a whole new collection; the typed properties then read and
        /// replace blocks in the new one.
        /// </summary>
        public ObservableCollection<MirevelDiagBlockBase> Blocks {
            get { return _blocks; }
            set { _blocks = value; }
        }
        public MirevelDiagBlockTamper BlockTamper {
            // The getter returns null when no Tamper block exists. The setter matches by the Typ
            // of the assigned block, not by the property, and does nothing when no block has that
            // Typ. Every Block property below follows this same pattern.
            get { return (MirevelDiagBlockTamper)this.GetBlock(MirevelDiagBlockTyp.Tamper); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockRcd BlockRcd {
            get { return (MirevelDiagBlockRcd)this.GetBlock(MirevelDiagBlockTyp.Rcd); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockPower BlockPower {
            get { return (MirevelDiagBlockPower)this.GetBlock(MirevelDiagBlockTyp.Power); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockShls BlockShls {
            get { return (MirevelDiagBlockShls)this.GetBlock(MirevelDiagBlockTyp.Shls); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockModem1 BlockModem1 {
            get { return (MirevelDiagBlockModem1)this.GetBlock(MirevelDiagBlockTyp.Modem1); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockModem2 BlockModem2 {
            get { return (MirevelDiagBlockModem2)this.GetBlock(MirevelDiagBlockTyp.Modem2); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockBalance BlockBalance {
            get { return (MirevelDiagBlockBalance)this.GetBlock(MirevelDiagBlockTyp.Balance); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockOutputs BlockOutputs {
            get { return (MirevelDiagBlockOutputs)this.GetBlock(MirevelDiagBlockTyp.Outputs); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTemp BlockTemp {
            get { return (MirevelDiagBlockTemp)this.GetBlock(MirevelDiagBlockTyp.Temp); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTalralia BlockTalralia {
            get { return (MirevelDiagBlockTalralia)this.GetBlock(MirevelDiagBlockTyp.Talralia); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTalralia2 BlockTalralia2 {
            // Returns null for any device other than LiviSmartHub and LiviSmartHub4G, because
            // CreateBlock adds no Talralia2 block for them; BlockTalralia3 and BlockTalralia4
            // behave the same way.
            get { return (MirevelDiagBlockTalralia2)this.GetBlock(MirevelDiagBlockTyp.Talralia2); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTalralia3 BlockTalralia3 {
            get { return (MirevelDiagBlockTalralia3)this.GetBlock(MirevelDiagBlockTyp.Talralia3); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTalralia4 BlockTalralia4 {
            get { return (MirevelDiagBlockTalralia4)this.GetBlock(MirevelDiagBlockTyp.Talralia4); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTalralia5_Ze BlockTalralia5_Ze {
            // Only a STEMAX_ZE10 device can get this block. SKP_ZE, whose table description is
            // also "STEMAX ZE10", gets null here.
            get { return (MirevelDiagBlockTalralia5_Ze)this.GetBlock(MirevelDiagBlockTyp.Talralia5_Ze); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockExDs18 BlockExDs18 {
            get { return (MirevelDiagBlockExDs18)this.GetBlock(MirevelDiagBlockTyp.ExDs18); }
            set { this.SetBlock(value); }
        }
        public MirevelDiagBlockTouch BlockTouch {
            get { return (MirevelDiagBlockTouch)this.GetBlock(MirevelDiagBlockTyp.Touch); }
            set { this.SetBlock(value); }
        }

        /// <summary>
        /// Leaves _blocks and TelemExDiag null, so Blocks must be assigned before any Block
        /// property is read or set; otherwise GetBlock and SetBlock dereference null.
        /// </summary>
        public MirevelDeviceDiag() {
        }
        public MirevelDeviceDiag(MirevelDeviceTyp typ) {
            // Created before the loop because CreateBlock appends to it.
            _blocks = new ObservableCollection<MirevelDiagBlockBase>();
            // Only table entries whose Prop is Stat produce blocks. Blocks are added in table
            // order, so the order of Blocks follows MirevelDiagTable.Items.
            foreach (MirevelDiagDesc desc in MirevelDiagTable.Items) {
                if (desc.Prop == MirevelDiagBlockProp.Stat) {
                    // A Stat entry whose Typ has no case in CreateBlock makes this constructor
                    // throw, so adding such an entry to the table needs a matching case there.
                    this.CreateBlock(typ,desc.Typ);
                }
            }
            // All 32 values start at zero until telemetry is stored into them.
            TelemExDiag = new float[32];
            TelemExDiagIsReadAtLeastOnce = false;
        }
        private void CreateBlock(MirevelDeviceTyp typDevice, MirevelDiagBlockTyp typBlock) {
            MirevelDiagBlockBase blockBase = null;
            switch (typBlock) {
                // Each creating case jumps to the shared tail at Ins, which tags and appends the
                // block. goto case is needed because C# does not let a non-empty case fall through
                // into the next one.
                case MirevelDiagBlockTyp.Tamper: blockBase = new MirevelDiagBlockTamper(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Rcd: blockBase = new MirevelDiagBlockRcd(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Temp: blockBase = new MirevelDiagBlockTemp(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Touch: blockBase = new MirevelDiagBlockTouch(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Shls: blockBase = new MirevelDiagBlockShls(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Power: blockBase = new MirevelDiagBlockPower(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Outputs: blockBase = new MirevelDiagBlockOutputs(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Modem1: blockBase = new MirevelDiagBlockModem1(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Modem2: blockBase = new MirevelDiagBlockModem2(); goto case MirevelDiagBlockTyp.Ins;
                // Telecom, Navigate, Radio and Presence blocks are created when the table asks for
                // them, but no typed property exposes them; they are reachable only through
                // Blocks.
                case MirevelDiagBlockTyp.Telecom: blockBase = new MirevelDiagBlockTelecom(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Navigate: blockBase = new MirevelDiagBlockNavigate(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Radio: blockBase = new MirevelDiagBlockRadio(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Presence: blockBase = new MirevelDiagBlockPresence(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.ExDs18: blockBase = new MirevelDiagBlockExDs18(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Balance: blockBase = new MirevelDiagBlockBalance(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Talralia: blockBase = new MirevelDiagBlockTalralia(); goto case MirevelDiagBlockTyp.Ins;
                // For devices other than the two Livi hubs, control jumps with blockBase still
                // null, so no Talralia2 block is added. The same applies to Talralia3 and Talralia4.
                case MirevelDiagBlockTyp.Talralia2: if (typDevice != MirevelDeviceTyp.LiviSmartHub && typDevice != MirevelDeviceTyp.LiviSmartHub4G) goto case MirevelDiagBlockTyp.Ins;
                    blockBase = new MirevelDiagBlockTalralia2(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Talralia3: if (typDevice != MirevelDeviceTyp.LiviSmartHub && typDevice != MirevelDeviceTyp.LiviSmartHub4G) goto case MirevelDiagBlockTyp.Ins;
                    blockBase = new MirevelDiagBlockTalralia3(); goto case MirevelDiagBlockTyp.Ins;
                case MirevelDiagBlockTyp.Talralia4: if (typDevice != MirevelDeviceTyp.LiviSmartHub && typDevice != MirevelDeviceTyp.LiviSmartHub4G) goto case MirevelDiagBlockTyp.Ins;
                    blockBase = new MirevelDiagBlockTalralia4(); goto case MirevelDiagBlockTyp.Ins;
                // The check uses the enum value, not the description, so a device typed SKP_ZE
                // does not qualify.
                case MirevelDiagBlockTyp.Talralia5_Ze:if (typDevice != MirevelDeviceTyp.STEMAX_ZE10) goto case MirevelDiagBlockTyp.Ins;
                    blockBase = new MirevelDiagBlockTalralia5_Ze();goto case MirevelDiagBlockTyp.Ins;
                // Ins, StiSrv, Lls, DiagBluetooth, DiagCan and DiagCanlog create nothing; entering
                // here directly leaves blockBase null.
                case MirevelDiagBlockTyp.Ins:
                case MirevelDiagBlockTyp.StiSrv:
                case MirevelDiagBlockTyp.Lls:
                case MirevelDiagBlockTyp.DiagBluetooth:
                case MirevelDiagBlockTyp.DiagCan:
                case MirevelDiagBlockTyp.DiagCanlog:
                    // A null check is needed because the gated Talralia cases and the Ins-group
                    // types arrive here without creating a block.
                    if (blockBase != null) {
                        // The device type is set before Add, so any CollectionChanged handler on
                        // Blocks already sees the block tagged with its device.
                        blockBase.SetTypDevice(typDevice);
                        _blocks.Add(blockBase);
                    }
                    break;
                // Any block type missing from this switch, such as one newly added to the enum and
                // marked Stat in the table, throws here and aborts the whole constructor.
                default: throw new System.Exception("Не определен класс блока: " + typBlock.ToString());
            }
        }
        /// <summary>
        /// Linear scan returning the first block with the given Typ, or null. If two blocks ever
        /// share a Typ, only the first is found.
        /// </summary>
        private MirevelDiagBlockBase GetBlock(MirevelDiagBlockTyp typ) {
            foreach (MirevelDiagBlockBase bb in _blocks) {
                if (bb.Typ == typ) return bb;
            }
            return null;
        }
        /// <summary>
        /// Replaces through the indexer, so the block keeps its position and the
        /// ObservableCollection raises a Replace notification instead of Remove and Add. When no
        /// block has that Typ, nothing is added and the method returns false; the property setters
        /// ignore that result.
        /// </summary>
        private bool SetBlock(MirevelDiagBlockBase blockBase) {
            for (int i = 0; i < _blocks.Count; i++) {
                if (_blocks[i].Typ == blockBase.Typ) {
                    _blocks[i] = blockBase;
                    return true;
                }
            }
            return false;
        }
    }
}
