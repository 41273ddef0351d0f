/*
 * Wraps the single byte Razdel, exchanged as a 1-byte array through Buffer, with Factory setting
 * it to 1.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

namespace SolteRex
{
    public class DeviceBlockPartiteShl
    {
        public const int TOTAL_SIZE = 1;

        private byte _razdel;
        public byte Razdel
        {
            get { return _razdel; }
            set { _razdel = value; }
        }

        /// <summary>
        /// Ignored by XML serialisation, so Razdel is saved instead.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Razdel keeps the default 0 until Factory or a Buffer assignment sets it.
        /// </summary>
        public DeviceBlockPartiteShl()
        {
        }

        public void Factory()
        {
            Razdel = 0x01;
        }

        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddByte8(Razdel);
            return bl.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Razdel = bl.GetByte8();
        }
    }
}
