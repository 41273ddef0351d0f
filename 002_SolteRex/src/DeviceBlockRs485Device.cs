/*
 * Represents one RS-485 slot as four one-byte fields and packs or unpacks them as a fixed
 * four-byte record in the order Adr, Razdel, Master, Code.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockRs485Device
    {
        /// <summary>
        /// Must equal the four bytes that Read writes and Write consumes; DeviceBlockRs485 slices
        /// its buffer by this size.
        /// </summary>
        public const int TOTAL_SIZE = 4;

        private byte _adr;
        private byte _razdel;
        private byte _master;
        private MirevelDeviceTyp _code;

        public byte Adr
        {
            get { return _adr; }
            set
            {
                _adr = value;
            }
        }

        public byte Razdel
        {
            get { return _razdel; }
            set
            {
                _razdel = value;
            }
        }

        public byte Master
        {
            get { return _master; }
            set
            {
                _master = value;
            }
        }

        public MirevelDeviceTyp Code
        {
            get { return _code; }
            set
            {
                _code = value;
            }
        }

        /// <summary>
        /// Kept out of XML serialization, so only the four fields are stored there. Each get builds
        /// a new array from the current fields, and each set overwrites all four.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public DeviceBlockRs485Device()
        {
        }

        public void Factory()
        {
            Adr = 0;
            Razdel = 0;
            Master = 0;
            Code = MirevelDeviceTyp.Unknow;
        }

        private byte[] Read()
        {
            ByteList bufferList = new ByteList();

            bufferList.AddByte8(Adr);
            bufferList.AddByte8(Razdel);
            bufferList.AddByte8(Master);
            // Code is packed as a single byte, so only enum values that fit in one byte round-trip
            // unchanged.
            bufferList.AddByte8((byte)Code);

            return bufferList.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList bufferList = new ByteList(buffer);

            Adr = bufferList.GetByte8();
            Razdel = bufferList.GetByte8();
            Master = bufferList.GetByte8();

            Code = (MirevelDeviceTyp)bufferList.GetByte8();
        }
    }
}
