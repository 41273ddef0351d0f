/*
 * Parses a Bluetooth diagnostic reply into a task value, per-connection state and MAC address
 * records, and an existence flag.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagBluetooth {
        /// <summary>
        /// One record is a state byte followed by a 6-byte MAC address.
        /// </summary>
        public const int TOTAL_SIZE = 7;

        private DiagBtConnState _state;
        private MacAddr _adr;

        public DiagBtConnState State {
            get { return _state; }
            set { _state = value; }
        }

        public MacAddr Adr {
            get { return _adr; }
            set { _adr = value; }
        }

        public byte[] Buffer {
            // Getting returns null because these records are only parsed; setting parses the given
            // bytes into State and Adr.
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagBluetooth() {
            Adr = new MacAddr();
        }

        private byte[] Read() {
            return null;
        }

        private void Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            State = (DiagBtConnState)bl.GetByte8();
            // Assigns into the MacAddr created in the constructor, so Adr must still hold an
            // object when parsing runs.
            Adr.Buffer = bl.GetBuffer(6);
        }
    }


    public class MirevelDiagBlockBluetooth : MirevelDiagBlockBase {
        private DiagBtTask _task;
        private MirevelDiagBluetooth[] _bt;
        private byte _isBtExist;
        

        public DiagBtTask Task {
            get { return _task; }
            set { _task = value; }
        }

        public MirevelDiagBluetooth[] Bt {
            get { return _bt; }
            set { _bt = value; }
        }

        public byte IsBtExist {
            get { return _isBtExist; }
            set { _isBtExist = value; }
        }

        public MirevelDiagBlockBluetooth()
            : base(MirevelDiagBlockTyp.DiagBluetooth) {
            Bt = new MirevelDiagBluetooth[6];
            for (int i = 0; i < 6; i++) {
                Bt[i] = new MirevelDiagBluetooth();
            }
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout: a 4-byte little-endian task, three 7-byte records into Bt[0] to Bt[2],
            // then one existence byte, 26 bytes in all.
            ByteList bl = new ByteList(buffer);
            Task = (DiagBtTask)bl.GetByte32(Endianess.Little);
            for (int i = 0; i < 3; i++) {
                Bt[i].Buffer = bl.GetBuffer(MirevelDiagBluetooth.TOTAL_SIZE);
            }
            IsBtExist = bl.GetByte8();
            return true;
        }
    }
}
