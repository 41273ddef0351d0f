/*
 * Keeps a 32-bit mask, sent as 4 little-endian bytes through Buffer, and maps it to one Razdel
 * index. SetRazdel replaces the whole mask with only bit n set, so 3 gives 0x08. GetRazdel reads
 * back the lowest set bit.
 */
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockPartiteOutput
    {
        public const int TOTAL_SIZE = 4;
        private uint _maskRazdel;

        public uint MaskRazdel { get { return _maskRazdel; } set { _maskRazdel = value; } }

        [XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        public DeviceBlockPartiteOutput()
        {

        }
        public void Factory()
        {
            MaskRazdel = 0x02;
        }
        private byte[] Read()
        {
            ByteList fifo = new ByteList();
            fifo.AddByte32(MaskRazdel, Endianess.Little);
            return fifo.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList fifo = new ByteList(buffer);
            MaskRazdel = fifo.GetByte32(Endianess.Little);
        }

        /// <summary>
        /// Shifts right until bit 0 is set: 0x0C gives 2 and Factory's 0x02 gives 1. An empty mask
        /// stops at once and gives 0, the same as 0x01.
        /// </summary>
        public int GetRazdel()
        {
            int i = 0;
            uint m = MaskRazdel;
            while (m != 0 && (m & 1) != 1) {
                i++;
                m >>= 1;
            }
            return i;
        }

        public void SetRazdel(int razdel)
        {
            MaskRazdel = (uint)(1 << razdel);
        }
    }
}
