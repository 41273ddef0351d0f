/*
 * Holds a 9-byte block of one Razdel byte followed by 8 reserved bytes. Reading Buffer builds a
 * fresh array with ByteList, and assigning it parses one back into the fields. Factory restores
 * Razdel 1 with zeroed reserved bytes.
 */
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockPartiteKey
    {
        const int RESERVED_SIZE = 8;
        public const int TOTAL_SIZE = 1 + RESERVED_SIZE;

        private byte _razdel;
        private byte[] _reserved;

        public byte Razdel { get { return _razdel; } set { _razdel = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        /// <summary>
        /// XmlSerializer skips this property, so the block is stored through Razdel and Reserved
        /// alone. Its length equals TOTAL_SIZE only while Reserved stays 8 bytes long.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        public DeviceBlockPartiteKey()
        {
            this.Reserved = new byte[RESERVED_SIZE];
        }

        public void Factory()
        {
            this.Reserved = new byte[RESERVED_SIZE];
            Razdel = 1;
        }
        private byte[] Read()
        {
            ByteList fifo = new ByteList();

            fifo.AddByte8(Razdel);
            fifo.AddBuffer(this.Reserved);

            return fifo.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList fifo = new ByteList(buffer);

            Razdel = fifo.GetByte8();
            this.Reserved = fifo.GetBuffer(RESERVED_SIZE);
        }
    }
}
