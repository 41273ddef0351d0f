/*
 * Converts one IP endpoint setting between its fields and a 16-byte little-endian record. The
 * Buffer property is the only path between the two; it is left out of XML, so XML files store the
 * individual fields.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    public class MirevelIpPoint
    {
        private const int RESERVED_SIZE = 7;

        public const int TOTAL_SIZE = 16;

        private IpAddr _ip;
        private ushort _port;
        private byte _delta;
        private byte _proto;
        private byte _crypt;
        private byte[] _reserved;

        public IpAddr Ip { get { return _ip; } set { _ip = value; } }
        public ushort Port { get { return _port; } set { _port = value; } }
        public byte Delta { get { return _delta; } set { _delta = value; } }
        public byte Proto { get { return _proto; } set { _proto = value; } }
        public byte Crypt { get { return _crypt; } set { _crypt = value; } }
        public byte[] Reserved { get { return _reserved; } set { _reserved = value; } }

        /// <summary>
        /// Each get builds a new array, so editing the returned bytes does not change this object;
        /// a set parses the given bytes into the fields.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer { get { return Read(); } set { Write(value); } }

        public MirevelIpPoint()
        {
            Reserved = new byte[RESERVED_SIZE];
            Ip = new IpAddr();
        }

        /// <summary>
        /// Keeps the same IpAddr instance and zeroes its Value instead of replacing it.
        /// </summary>
        public void Factory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Ip.Value = 0;
            Port = 0;
            Delta = 0;
            Proto = 0;
            Crypt = 0;
        }

        /// <summary>
        /// Emits the IP at 0–3, the port at 4–5 (both little-endian), Delta at 6, Proto at 7, Crypt
        /// at 8 and reserved at 9–15, 16 bytes in all, matching TOTAL_SIZE. For example, port 8080
        /// (0x1F90) is written as 90 1F.
        /// </summary>
        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddByte32(Ip.Value, Endianess.Little);
            bl.AddByte16(Port, Endianess.Little);
            bl.AddByte8(Delta);
            bl.AddByte8(Proto);
            bl.AddByte8(Crypt);
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            return bl.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Ip.Value = bl.GetByte32(Endianess.Little);
            Port = (ushort)bl.GetByte16(Endianess.Little);
            Delta = bl.GetByte8();
            Proto = bl.GetByte8();
            Crypt = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
        }
    }
}
