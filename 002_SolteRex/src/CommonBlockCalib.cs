/*
 * Encodes and decodes one calibration table as a flat byte array in one of two layouts chosen by
 * TotalSize. The 142-byte layout holds table number, enable flag, point count, block number, one
 * reserved byte, then 17 eight-byte pairs; the 139-byte layout holds table number, point count,
 * then the same 17 pairs. The Buffer property is the only route to bytes: reading it builds the
 * array through Read, and assigning it parses through Write. Both depend on TotalSize, TableNum
 * and TableNumBlock being set first.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex {
    public class CommonBlockCalib {
        /// <summary>
        /// 1 + 1 + 2 + 1 + 1 header bytes plus 17 × 8 pair bytes = 142; the short layout has 1 + 2
        /// header bytes, so 3 + 136 = 139.
        /// </summary>
        public const int TOTAL_SIZE_142 = 142;
        public const int TOTAL_SIZE_139 = 139;

        private const int RESERVED_SIZE = 1;

        /// <summary>
        /// Picks the layout in Read and Write; any value other than TOTAL_SIZE_142 falls into the
        /// 139-byte branch.
        /// </summary>
        private int _totalSize;
        private byte _tableNum;
        private bool _tableEna;
        private ushort _pointsCount;
        private byte _tableNumBlock;
        private byte[] _reserved;
        private MirevelCalibPair[] _pair;

        public int TotalSize {
            get {
                return _totalSize;
            }

            set {
                _totalSize = value;
            }
        }

        public byte TableNum {
            get {
                return _tableNum;
            }

            set {
                _tableNum = value;
            }
        }

        public bool TableEna {
            get {
                return _tableEna;
            }

            set {
                _tableEna = value;
            }
        }

        public ushort PointsCount {
            get {
                return _pointsCount;
            }

            set {
                _pointsCount = value;
            }
        }

        public byte TableNumBlock {
            get {
                return _tableNumBlock;
            }

            set {
                _tableNumBlock = value;
            }
        }

        public byte[] Reserved {
            get {
                return _reserved;
            }

            set {
                _reserved = value;
            }
        }

        public MirevelCalibPair[] Pair {
            get {
                return _pair;
            }

            set {
                _pair = value;
            }
        }

        /// <summary>
        /// Excluded from XML serialization, so the XML form carries the individual properties while
        /// the byte form is built on demand.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer {
            get {
                return Read();
            }

            set {
                Write(value);
            }
        }

        public CommonBlockCalib() {
            TotalSize = TOTAL_SIZE_142;

            Reserved = new byte[RESERVED_SIZE];

            // Seventeen pairs are allocated here and always encoded and decoded, whatever
            // PointsCount holds.
            Pair = new MirevelCalibPair[17];
            for (int i = 0; i < 17; ++i) {
                Pair[i] = new MirevelCalibPair();
            }
        }

        /// <summary>
        /// Resets content only; TableNum, TableNumBlock and TotalSize are kept, so a block keeps
        /// its identity after a factory reset. PointsCount 15 leaves pairs 15 and 16 outside the
        /// counted range.
        /// </summary>
        public void Factory() {
            Reserved = new byte[RESERVED_SIZE];

            TableEna = false;
            PointsCount = 15;
            for (int i = 0; i < 17; ++i) {
                Pair[i].Factory();
            }
        }

        private byte[] Read() {
            ByteList bl = new ByteList();

            bl.AddByte8(TableNum);

            if (TotalSize == TOTAL_SIZE_142) {
                bl.AddByte8(TableEna ? (byte)1 : (byte)0);
                bl.AddByte16(PointsCount, Endianess.Little);
                bl.AddByte8(TableNumBlock);
                bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            } else {
                bl.AddByte16(PointsCount, Endianess.Little);
            }

            for (int i = 0; i < 17; ++i) {
                bl.AddBufferLimited(Pair[i].Buffer, MirevelCalibPair.TOTAL_SIZE);
            }

            return bl.Buffer;
        }
        private void Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);

            if (TotalSize == TOTAL_SIZE_142) {
                byte tableNum = bl.GetByte8();
                bool tableEna = (bl.GetByte8() == 0 ? false : true);
                ushort pointsCount = bl.GetByte16(Endianess.Little);
                byte tableNumBlock = bl.GetByte8();

                // A header naming another table or block leaves every property and pair untouched,
                // and the caller gets no signal of this.
                if (tableNum != TableNum || tableNumBlock != TableNumBlock) {
                    return;
                }

                TableEna = tableEna;
                PointsCount = pointsCount;
                // The 142-byte branch caps PointsCount at 64 and the 139-byte branch at 17, so a
                // received 100 becomes 64 or 17 depending on the layout.
                if (PointsCount > 64) {
                    PointsCount = 64;
                }

                Reserved = bl.GetBuffer(RESERVED_SIZE);
            } else {
                byte tableNum = bl.GetByte8();
                if (tableNum != TableNum) {
                    return;
                }

                PointsCount = bl.GetByte16(Endianess.Little);
                if (PointsCount > 17) {
                    PointsCount = 17;
                }
            }

            // Runs after either header and consumes 17 × 8 = 136 bytes in the same order Read
            // wrote them.
            for (int i = 0; i < 17; ++i) {
                Pair[i].Buffer = bl.GetBuffer(MirevelCalibPair.TOTAL_SIZE);
            }
        }
    }
}
