/*
 * Carries calibration readings in two parallel sets of fields, the second suffixed with 2. Write
 * fills both sets from an incoming buffer, while Read builds an outgoing buffer from Busy, Freq
 * and Packet of the first set alone.
 */
namespace SolteRex
{
    public class MirevelDiagBlockCalibrGet : MirevelDiagBlockBase
    {
        private byte _busy;
        private uint _freq;
        private ushort _packet;
        private sbyte _rssi;
        private byte _lqi;

        private byte _busy2;
        private uint _freq2;
        private ushort _packet2;
        private sbyte _rssi2;
        private byte _lqi2;

        public byte Busy { get { return _busy; } set { _busy = value; } }
        public byte Busy2 { get { return _busy2; } set { _busy2 = value; } }
        public uint Freq { get { return _freq; } set { _freq = value; } }
        public uint Freq2 { get { return _freq2; } set { _freq2 = value; } }
        public ushort Packet { get { return _packet; } set { _packet = value; } }
        public ushort Packet2 { get { return _packet2; } set { _packet2 = value; } }
        public sbyte Rssi { get { return _rssi; } set { _rssi = value; } }
        public sbyte Rssi2 { get { return _rssi2; } set { _rssi2 = value; } }
        public byte Lqi { get { return _lqi; } set { _lqi = value; } }
        public byte Lqi2 { get { return _lqi2; } set { _lqi2 = value; } }

        public MirevelDiagBlockCalibrGet() : base(MirevelDiagBlockTyp.CalibrGet)
        {

        }

        protected override byte[] Read()
        {
            // Outgoing layout: Busy (1 byte), Freq (4, little-endian), Packet (2, little-endian),
            // 7 bytes in all.
            ByteList fifo = new ByteList();
            fifo.AddByte8(this.Busy);
            fifo.AddByte32(this.Freq, Endianess.Little);
            fifo.AddByte16(this.Packet, Endianess.Little);

            return fifo.Buffer;
        }

        protected override bool Write(byte[] buffer)
        {
            // Incoming layout is two 9-byte groups of Busy, Freq, Packet, Rssi and Lqi, 18 bytes
            // in all, with multi-byte values little-endian.
            ByteList fifo = new ByteList(buffer);
            this.Busy = fifo.GetByte8();
            this.Freq = fifo.GetByte32(Endianess.Little);
            this.Packet = fifo.GetByte16(Endianess.Little);
            // The byte is reinterpreted as signed, so 0xC4 becomes -60 rather than 196.
            this.Rssi = (sbyte)fifo.GetByte8();
            this.Lqi = fifo.GetByte8();
            this.Busy2 = fifo.GetByte8();
            this.Freq2 = fifo.GetByte32(Endianess.Little);
            this.Packet2 = fifo.GetByte16(Endianess.Little);
            this.Rssi2 = (sbyte)fifo.GetByte8();
            this.Lqi2 = fifo.GetByte8();

            return true;
        }
    }
}
