/*
 * Serializes a 4-byte record through Buffer: a MirevelPartitionTyp byte, a signed Parent byte and
 * 2 reserved bytes, in the same order for Read and Write. Factory sets the Unknow type with no
 * parent, and SetRazdel marks the record Normal under the given parent.
 */
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockPartiteRazdel
    {
        private const int RESERVED_SIZE = 2;
        public const int TOTAL_SIZE = 2 + RESERVED_SIZE;

        private MirevelPartitionTyp _typ;
        private sbyte _parent; // -1 .. no_parent
        private byte[] _reserved;

        public MirevelPartitionTyp Typ { get { return _typ; } set { _typ = value; } }
        public sbyte Parent { get { return _parent; } set { _parent = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        [XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        public DeviceBlockPartiteRazdel()
        {
            Reserved = new byte[RESERVED_SIZE];
        }
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Typ = MirevelPartitionTyp.Unknow;
            Parent = -1;
        }
        private byte[] Read()
        {
            ByteList fifo = new ByteList();

            fifo.AddByte8((byte)Typ);
            // Only the low byte of Typ is written before this. Parent -1 goes out as byte 0xFF,
            // and Write casts it back to sbyte, so 0xFF returns as -1.
            fifo.AddByte8((byte)Parent);
            fifo.AddBuffer(Reserved);

            return fifo.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList fifo = new ByteList(buffer);

            Typ  = (MirevelPartitionTyp) fifo.GetByte8();
            Parent = (sbyte)fifo.GetByte8();
            Reserved = fifo.GetBuffer(RESERVED_SIZE);
        }

        public void SetRazdel(sbyte parentRazdel)
        {
            Typ = MirevelPartitionTyp.Normal;
            this.Parent = parentRazdel;
            // Clears the reserved bytes in place, which needs Reserved to hold at least 2 bytes,
            // as the constructor and Factory arrange.
            this.Reserved[0] = 0;
            this.Reserved[1] = 0;
        }
    }
}
