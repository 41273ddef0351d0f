/*
 * Carries one or two frequencies to send. The constructor sets Freq and leaves Freq2 at 0, and
 * Read appends Freq2 only when it is non-zero.
 */
namespace SolteRex
{
    public class MirevelDiagBlockCalibrSet : MirevelDiagBlockBase
    {
        private uint _freq;
        private uint _freq2;

        public uint Freq { get { return _freq; } set { _freq = value; } }
        public uint Freq2 { get { return _freq2; } set { _freq2 = value; } }

        public MirevelDiagBlockCalibrSet(uint freq) : base(MirevelDiagBlockTyp.CalibrSet)
        {
            _freq = freq;
            _freq2 = 0;
        }

        protected override byte[] Read()
        {
            ByteList fifo = new ByteList();
            fifo.AddByte32(this.Freq, Endianess.Little);
            // A zero Freq2 counts as absent, so the buffer is 4 bytes, or 8 with Freq2 set.
            if (this.Freq2 != 0)
            {
                fifo.AddByte32(this.Freq2, Endianess.Little);
            }

            return fifo.Buffer;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList fifo = new ByteList(buffer);
            // Only the first 4 bytes are parsed; Freq2 keeps its current value.
            this.Freq = fifo.GetByte32(Endianess.Little);
            return true;
        }
    }
}
