/*
 * Parses an inputs diagnostic reply into a count and up to ten 8-byte input records, each with an
 * index, type, tactic, range and float value. MirevelDiagBlockIn can also turn a record back into
 * bytes through its Buffer getter, which most records here do not.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagBlockIn {
        public const int TOTAL_SIZE = 8;

        private byte _index;
        private byte _typ;
        private InputTactic _tactic;
        private byte _range;
        private float _value;

        public byte Index {
            get { return _index; }
            set { _index = value; }
        }

        public byte Typ {
            get { return _typ; }
            set { _typ = value; }
        }

        public InputTactic Tactic {
            get { return _tactic; }
            set { _tactic = value; }
        }

        public byte Range {
            get { return _range; }
            set { _range = value; }
        }

        public float Value {
            get { return _value; }
            set { _value = value; }
        }

        public byte[] Buffer {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagBlockIn() {

        }

        private byte[] Read() {
            // Writes the same 8-byte layout that Write parses: four single bytes, then the float.
            ByteList bl = new ByteList();
            bl.AddByte8(Index);
            bl.AddByte8(Typ);
            bl.AddByte8((byte)Tactic);
            bl.AddByte8(Range);
            bl.AddFloat(Value);
            return bl.Buffer;
        }

        private void Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            Index = bl.GetByte8();
            Typ = bl.GetByte8();
            // The tactic byte is stored as an InputTactic even if it matches no named value.
            Tactic = (InputTactic)bl.GetByte8();
            Range = bl.GetByte8();
            Value = bl.GetFloat();
        }
    }


    public class MirevelDiagBlockIns : MirevelDiagBlockBase {
        private byte _count;
        private MirevelDiagBlockIn[] _ins;


        public byte Count {
            get { return _count; }
            set { _count = value; }
        }

        public MirevelDiagBlockIn[] Ins {
            get { return _ins; }
            set { _ins = value; }
        }

        public MirevelDiagBlockIns()
            : base(MirevelDiagBlockTyp.Ins) {
            // Ten slots are created up front and reused across replies.
            this.Ins = new MirevelDiagBlockIn[10];
            for (int i = 0; i < 10; i++) {
                this.Ins[i] = new MirevelDiagBlockIn();
            }
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // Count comes from the reply and sets how many records follow. Slots at or after Count
            // keep whatever an earlier reply or the constructor left in them.
            Count = bl.GetByte8();
            for (int i = 0; i < Count; i++) {
                this.Ins[i].Buffer = bl.GetBuffer(MirevelDiagBlockIn.TOTAL_SIZE);
            }
            return true;
        }
    }
}
