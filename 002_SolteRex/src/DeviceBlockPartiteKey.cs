/*
 * Holds a 9-byte record, a byte Razdel followed by 8 reserved bytes. Getting Buffer serialises the
 * record and setting Buffer parses it.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class DeviceBlockPartiteKey
    {
        private const int RESERVED_SIZE = 8;
        /// <summary>
        /// 1 + 8 = 9 bytes, the length Read produces and Write consumes.
        /// </summary>
        public const int TOTAL_SIZE = 1 + RESERVED_SIZE;

        private byte _razdel;
        public byte Razdel
        {
            get { return _razdel; }
            set { _razdel = value; }
        }

        private byte[] _reserved;
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }
    
        /// <summary>
        /// Excluded from XML, so XML stores Razdel and Reserved directly.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Razdel stays 0 until Factory or a Buffer assignment sets it; Factory sets it to 1 and
        /// zeroes the reserved bytes.
        /// </summary>
        public DeviceBlockPartiteKey()
        {
            Reserved = new byte[RESERVED_SIZE];
        }

        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Razdel = 0x01;
        }

        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddByte8(Razdel);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            return bl.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Razdel = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
        }
    }
}
