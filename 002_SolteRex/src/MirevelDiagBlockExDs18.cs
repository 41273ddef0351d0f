/*
 * Parses an external temperature-sensor diagnostic reply: two 32-bit counters followed by eight
 * fixed records. Each record holds an 8-byte ROM id, a float temperature, a presence byte and
 * reserved bytes.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagExDs18 {
        /// <summary>
        /// An 8-byte ROM id, a 4-byte float, a presence byte and 3 reserved bytes add up to 16.
        /// </summary>
        public const int TOTAL_SIZE = 16;
        public const int RESERVED_SIZE = 3;

        private DallasRomId _rom;
        private float _tmp;
        private byte _present;
        private byte[] _reserved;

        public DallasRomId Rom {
            get { return _rom; }
            set { _rom = value; }
        }

        public float Tmp {
            get { return _tmp; }
            set { _tmp = value; }
        }

        public byte Present {
            get { return _present; }
            set { _present = value; }
        }

        public byte[] Reserved {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public byte[] Buffer {
            // Getting returns null; setting parses the bytes into the record's fields.
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagExDs18() {
            _rom = new DallasRomId();
            _reserved = new byte[RESERVED_SIZE];
        }

        private byte[] Read() {
            return null;
        }

        private void Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // Assigns into the DallasRomId created in the constructor instead of replacing it.
            Rom.Buffer = bl.GetBuffer(8);
            Tmp = bl.GetFloat();
            Present = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
        }
    }




    public class MirevelDiagBlockExDs18 : MirevelDiagBlockBase {
        /// <summary>
        /// Every Write reads exactly this many records.
        /// </summary>
        private const int EX_DS18_MAX_COUNT = 8;

        private UInt32 _indexEx;
        private UInt32 _stepEx;
        private MirevelDiagExDs18[] _items;

        public UInt32 IndexEx {
            get { return _indexEx; }
            set { _indexEx = value; }
        }

        public UInt32 StepEx {
            get { return _stepEx; }
            set { _stepEx = value; }
        }

        public MirevelDiagExDs18[] Items {
            get { return _items; }
            set { _items = value; }
        }

        public MirevelDiagBlockExDs18()
            : base(MirevelDiagBlockTyp.ExDs18) {
            _items = new MirevelDiagExDs18[EX_DS18_MAX_COUNT];
            for (int i = 0; i < EX_DS18_MAX_COUNT; i++) {
                _items[i] = new MirevelDiagExDs18();
            }
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout: a 4-byte little-endian index, a 4-byte little-endian step, then eight
            // 16-byte records, 136 bytes in all.
            ByteList bl = new ByteList(buffer);
            IndexEx = bl.GetByte32(Endianess.Little);
            StepEx = bl.GetByte32(Endianess.Little);
            for (int i = 0; i < EX_DS18_MAX_COUNT; i++) {
                _items[i].Buffer = bl.GetBuffer(MirevelDiagExDs18.TOTAL_SIZE);
            }
            return true;
        }
    }
}
