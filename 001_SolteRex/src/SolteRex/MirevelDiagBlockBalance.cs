/*
 * Holds the balance diagnostic reply for two channels, each with a detect byte, a current value
 * and a minimum value; the block is only filled from the device, and Read returns null.
 */
namespace SolteRex
{
    public class MirevelDiagBlockBalance : MirevelDiagBlockBase
    {
        private byte _detect_1;
        private float _value_1;
        private float _minValue_1;
        private byte _detect_2;
        private float _value_2;
        private float _minValue_2;

        public byte Detect_1 { get { return _detect_1; } set { _detect_1 = value; } }
        public float Value_1 { get { return _value_1; } set { _value_1 = value; } }
        public float MinValue_1 { get { return _minValue_1; } set { _minValue_1 = value; } }
        public byte Detect_2 { get { return _detect_2; } set { _detect_2 = value; } }
        public float Value_2 { get { return _value_2; } set { _value_2 = value; } }
        public float MinValue_2 { get { return _minValue_2; } set { _minValue_2 = value; } }

        public MirevelDiagBlockBalance()
            : base(MirevelDiagBlockTyp.Balance)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// The fields are read in a fixed order, channel 1 then channel 2, each as the detect byte,
        /// the value and then its minimum; a reply in any other order lands in the wrong
        /// properties.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            Detect_1 = list.GetByte8();
            Value_1 = list.GetFloat();
            MinValue_1 = list.GetFloat();
            Detect_2 = list.GetByte8();
            Value_2 = list.GetFloat();
            MinValue_2 = list.GetFloat();

            return true;
        }
    }
}
