/*
 * Parses a CAN diagnostic reply into a bus baud rate and seventeen fixed slots, each holding a
 * validity byte and a float value.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagCan {
        /// <summary>
        /// A validity byte plus a 4-byte float.
        /// </summary>
        public const int TOTAL_SIZE = 5;

        private byte _itemValid;
        private float _itemValue;

        public byte ItemValid {
            get { return _itemValid; }
            set { _itemValid = value; }
        }

        public float ItemValue {
            get { return _itemValue; }
            set { _itemValue = value; }
        }

        public byte[] Buffer {
            // Getting returns null; setting parses the bytes into ItemValid and ItemValue.
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagCan() {
        }

        private byte[] Read() {
            return null;
        }

        private void Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // The float follows the byte with no padding, which matches TOTAL_SIZE of 5.
            ItemValid = bl.GetByte8();
            ItemValue = bl.GetFloat();
        }
    }




    public class MirevelDiagBlockCan : MirevelDiagBlockBase {
        private UInt32 _baudrateCan;
        private MirevelDiagCan[] _can;

        public MirevelDiagCan[] Can {
            get { return _can; }
            set { _can = value; }
        }

        public UInt32 BaudrateCan {
            get { return _baudrateCan; }
            set { _baudrateCan = value; }
        }

        public MirevelDiagBlockCan()
            : base(MirevelDiagBlockTyp.DiagCan) {
            // The slots are created once here and refilled in place by every Write.
            Can = new MirevelDiagCan[17];
            BaudrateCan = 0;
            for (int i = 0; i < 17; i++) {
                Can[i] = new MirevelDiagCan();
            }
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout: a 4-byte little-endian baud rate, then 17 five-byte slots, 89 bytes in
            // all.
            ByteList bl = new ByteList(buffer);
            BaudrateCan = bl.GetByte32(Endianess.Little);
            for (int i = 0; i < 17; i++) {
                Can[i].Buffer = bl.GetBuffer(MirevelDiagCan.TOTAL_SIZE);
            }
            return true;
        }
    }
}
