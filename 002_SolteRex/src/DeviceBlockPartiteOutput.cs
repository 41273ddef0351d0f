/*
 * Wraps the 32-bit mask MaskRazdel and exchanges it as 4 little-endian bytes through Buffer; the
 * Factory value 0x02 serialises as 02 00 00 00.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class DeviceBlockPartiteOutput
    {
        public const int TOTAL_SIZE = 4;

        private uint _maskRazdel;
        public uint MaskRazdel
        {
            get { return _maskRazdel; }
            set { _maskRazdel = value; }
        }

        /// <summary>
        /// Excluded from XML so only MaskRazdel is stored there; each get builds a fresh 4-byte
        /// array.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public DeviceBlockPartiteOutput()
        {
        }

        public void Factory()
        {
            MaskRazdel = 0x02;
        }

        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddByte32(MaskRazdel, Endianess.Little);
            return bl.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            MaskRazdel = bl.GetByte32(Endianess.Little);
        }
    }
}
