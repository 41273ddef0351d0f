/*
 * Stores one calibration point as two floats and converts it to and from an 8-byte array through
 * the Buffer property, with PointIn first and PointReal second.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex {
    public class MirevelCalibPair {
        /// <summary>
        /// Two 4-byte floats; CommonBlockCalib slices exactly this many bytes per pair, so it must
        /// match what Read produces.
        /// </summary>
        public const int TOTAL_SIZE = 8;

        private float _pointIn;
        private float _pointReal;

        public float PointIn {
            get {
                return _pointIn;
            }

            set {
                _pointIn = value;
            }
        }

        public float PointReal {
            get {
                return _pointReal;
            }

            set {
                _pointReal = value;
            }
        }

        [XmlIgnore]
        public byte[] Buffer {
            get {
                return Read();
            }

            set {
                Write(value);
            }
        }

        public MirevelCalibPair() {

        }

        public void Factory() {
            PointIn = 0.0f;
            PointReal = 0.0f;
        }

        private byte[] Read() {
            ByteList bl = new ByteList();
            bl.AddFloat(PointIn);
            bl.AddFloat(PointReal);
            return bl.Buffer;
        }

        private void Write(byte[] buffer) {
            ByteList bl = new ByteList(buffer);
            // Must use the same order as Read, otherwise the two values swap on every round trip.
            PointIn = bl.GetFloat();
            PointReal = bl.GetFloat();
        }
    }
}
