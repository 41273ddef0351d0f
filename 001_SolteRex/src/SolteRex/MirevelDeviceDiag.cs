/*
 * Keeps a device's diagnostic blocks in an observable collection and exposes each known block kind
 * through a typed property. The constructor walks MirevelDiagTable.Items and, for every entry
 * marked Stat, calls CreateBlock to instantiate the matching block class. The typed getters find a
 * block by its Typ through GetBlock, and the setters swap a block in place through SetBlock. The
 * setters never add or remove entries; they only replace existing ones.
 */
using System;
using System.Collections.ObjectModel;

namespace SolteRex
{
    /// <summary>
    /// Диагностика устройства
    /// </summary>
    public class MirevelDeviceDiag
    {
        /// <summary>
        /// Holds blocks in the order the table listed its Stat entries. Replacing the collection
        /// through Blocks makes every typed property search the new one.
        /// </summary>
        private ObservableCollection<MirevelDiagBlockBase> _blocks;

        #region OBJECT PROPERTIES...

        public ObservableCollection<MirevelDiagBlockBase> Blocks
        {
            get { return _blocks; }
            set { _blocks = value; }
        }

        #endregion

        #region DATA PROPERTIES...

        public MirevelDiagBlockTamper BlockTamper
        {
            // Returns null when no Tamper block was created. The cast assumes the block stored
            // under this type is of the matching class; the same holds for every typed getter
            // below.
            get { return (MirevelDiagBlockTamper)GetBlock(MirevelDiagBlockTyp.Tamper); }
            // The bool result of SetBlock is dropped, so assigning a block whose type is not
            // already in Blocks silently does nothing.
            set { SetBlock(value); }
        }

        public MirevelDiagBlockRcd BlockRcd
        {
            get { return (MirevelDiagBlockRcd)GetBlock(MirevelDiagBlockTyp.Rcd); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockPower BlockPower
        {
            get { return (MirevelDiagBlockPower)GetBlock(MirevelDiagBlockTyp.Power); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockShls BlockShls
        {
            get { return (MirevelDiagBlockShls)GetBlock(MirevelDiagBlockTyp.Shls); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockModem1 BlockModem1
        {
            get { return (MirevelDiagBlockModem1)GetBlock(MirevelDiagBlockTyp.Modem1); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockModem2 BlockModem2
        {
            get { return (MirevelDiagBlockModem2)GetBlock(MirevelDiagBlockTyp.Modem2); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockBalance BlockBalance
        {
            get { return (MirevelDiagBlockBalance)GetBlock(MirevelDiagBlockTyp.Balance); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockOutputs BlockOutputs
        {
            get { return (MirevelDiagBlockOutputs)GetBlock(MirevelDiagBlockTyp.Outputs); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockTemp BlockTemp
        {
            get { return (MirevelDiagBlockTemp)GetBlock(MirevelDiagBlockTyp.Temp); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockTalralia BlockTalralia
        {
            get { return (MirevelDiagBlockTalralia)GetBlock(MirevelDiagBlockTyp.Talralia); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockExDs18 BlockExDs18
        {
            get { return (MirevelDiagBlockExDs18)GetBlock(MirevelDiagBlockTyp.ExDs18); }
            set { SetBlock(value); }
        }

        public MirevelDiagBlockTouch BlockTouch
        {
            get { return (MirevelDiagBlockTouch)GetBlock(MirevelDiagBlockTyp.Touch); }
            set { SetBlock(value); }
        }

        #endregion

        public MirevelDeviceDiag()
        {
            _blocks = new ObservableCollection<MirevelDiagBlockBase>();
            foreach (MirevelDiagDesc item in MirevelDiagTable.Items)
            {
                // Entries with any other Prop produce no block, so their typed property returns
                // null.
                if (item.Prop == MirevelDiagBlockProp.Stat)
                {
                    this.CreateBlock(item.Typ);
                }
            }
        }

        private void CreateBlock(MirevelDiagBlockTyp typBlock)
        {
            MirevelDiagBlockBase item = null;
            switch (typBlock)
            {
                case MirevelDiagBlockTyp.Tamper: item = new MirevelDiagBlockTamper(); break;
                case MirevelDiagBlockTyp.Rcd: item = new MirevelDiagBlockRcd(); break;
                case MirevelDiagBlockTyp.Temp: item = new MirevelDiagBlockTemp(); break;
                case MirevelDiagBlockTyp.Touch: item = new MirevelDiagBlockTouch(); break;

                // Ins, StiSrv, Lls, DiagBluetooth, DiagCan and DiagCanlog are recognised but
                // create no block, leaving item null. A type not listed anywhere in the switch
                // throws instead.
                case MirevelDiagBlockTyp.Ins: break;
                case MirevelDiagBlockTyp.Shls: item = new MirevelDiagBlockShls(); break;
                case MirevelDiagBlockTyp.Power: item = new MirevelDiagBlockPower(); break;
                case MirevelDiagBlockTyp.Outputs: item = new MirevelDiagBlockOutputs(); break;
                case MirevelDiagBlockTyp.Modem1: item = new MirevelDiagBlockModem1(); break;
                case MirevelDiagBlockTyp.Modem2: item = new MirevelDiagBlockModem2(); break;
                // Telecom, Navigate, Radio and Presence create blocks that have no typed property
                // here, so they are reachable only through Blocks.
                case MirevelDiagBlockTyp.Telecom: item = new MirevelDiagBlockTelecom(); break;
                case MirevelDiagBlockTyp.Navigate: item = new MirevelDiagBlockNavigate(); break;
                case MirevelDiagBlockTyp.Radio: item = new MirevelDiagBlockRadio(); break;
                case MirevelDiagBlockTyp.Presence: item = new MirevelDiagBlockPresence(); break;
                case MirevelDiagBlockTyp.StiSrv: break;
                case MirevelDiagBlockTyp.ExDs18: item = new MirevelDiagBlockExDs18(); break;
                case MirevelDiagBlockTyp.Balance: item = new MirevelDiagBlockBalance(); break;
                case MirevelDiagBlockTyp.Lls: break;
                case MirevelDiagBlockTyp.Talralia: item = new MirevelDiagBlockTalralia(); break;
                case MirevelDiagBlockTyp.DiagBluetooth: break;
                case MirevelDiagBlockTyp.DiagCan: break;
                case MirevelDiagBlockTyp.DiagCanlog: break;

                default: throw new Exception("Не определен класс блока: " + typBlock);
            }
            if (item != null)
            {
                _blocks.Add(item);
            }
        }

        private MirevelDiagBlockBase GetBlock(MirevelDiagBlockTyp typ)
        {
            // Linear search that returns the first match. If the table listed a type twice as
            // Stat, GetBlock and SetBlock never reach the second block.
            foreach (MirevelDiagBlockBase item in _blocks)
            {
                if (item.Typ == typ)
                    return item;
            }
            return null;
        }
        private bool SetBlock(MirevelDiagBlockBase blockBase)
        {
            for (int idx = 0; idx < _blocks.Count; idx++)
            {
                MirevelDiagBlockBase item = _blocks[idx];
                if (item.Typ == blockBase.Typ)
                {
                    // Setting through the indexer replaces the item at the same position, which
                    // ObservableCollection reports as a Replace change rather than a remove and an
                    // add.
                    _blocks[idx] = blockBase;
                    return true;
                }
            }
            // No block of this type exists, and nothing is added.
            return false;
        }
    }
}
