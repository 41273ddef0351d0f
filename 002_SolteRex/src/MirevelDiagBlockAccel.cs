/*
 * Parses an accelerometer diagnostic reply into raw axis counts and float axis values; it sends no
 * payload of its own.
 */
using SolteRex;
using System;

namespace SolteRex {
    public class MirevelDiagBlockAccel : MirevelDiagBlockBase {
        private byte _id;
        private byte _scale;
        private UInt16 _raw_x;
        private UInt16 _raw_y;
        private UInt16 _raw_z;
        private float _x;
        private float _y;
        private float _z;

        public byte Id {
            get { return _id; }
            set { _id = value; }
        }

        public byte Scale {
            get { return _scale; }
            set { _scale = value; }
        }

        public UInt16 Raw_x {
            get { return _raw_x; }
            set { _raw_x = value; }
        }

        public UInt16 Raw_y {
            get { return _raw_y; }
            set { _raw_y = value; }
        }

        public UInt16 Raw_z {
            get { return _raw_z; }
            set { _raw_z = value; }
        }

        public float X {
            get { return _x; }
            set { _x = value; }
        }

        public float Y {
            get { return _y; }
            set { _y = value; }
        }

        public float Z {
            get { return _z; }
            set { _z = value; }
        }

        public MirevelDiagBlockAccel()
            : base(MirevelDiagBlockTyp.Accel) {
        }

        protected override byte[] Read() {
            // No request payload, so ToBuffer sends only the diag code byte.
            return null;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout after the code byte: Id, Scale, three little-endian 16-bit raw counts
            // for X, Y and Z, then three floats, 20 bytes in all. Scale and the raw counts are
            // stored as received; nothing here converts between raw and float values.
            ByteList bl = new ByteList(buffer);
            Id = bl.GetByte8();
            Scale = bl.GetByte8();
            Raw_x = bl.GetByte16(Endianess.Little);
            Raw_y = bl.GetByte16(Endianess.Little);
            Raw_z = bl.GetByte16(Endianess.Little);
            X = bl.GetFloat();
            Y = bl.GetFloat();
            Z = bl.GetFloat();
            return true;
        }
    }
}
