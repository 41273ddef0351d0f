/*
 * Wraps a single Razdel byte as a 1-byte Buffer, built and parsed with ByteList, and Factory sets
 * it to 1; XmlIgnore leaves only Razdel in XML output.
 */
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockPartiteShl
    {
        public const int TOTAL_SIZE = 1;
        private byte _razdel;

        public byte Razdel { get { return _razdel; } set { _razdel = value; } }

        [XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        public DeviceBlockPartiteShl()
        {
        }
        public void Factory()
        {
            Razdel = 1;
        }

        private byte[] Read()
        {
            ByteList fifo = new ByteList();

            fifo.AddByte8(Razdel);

            return fifo.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList fifo = new ByteList(buffer);

            Razdel = fifo.GetByte8();
        }
    }
}
