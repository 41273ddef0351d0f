/*
 * Decodes a presence diagnostic block from device data. Write parses a 16-bit little-endian ADC
 * reading, a float voltage, a 16-bit count and three one-byte zone or state codes, in that order.
 * Read returns null, so the block is only filled from incoming data.
 */
namespace SolteRex
{
	public class MirevelDiagBlockPresence : MirevelDiagBlockBase
    {
        private ushort _adc;
        public ushort Adc
        {
            get { return _adc; }
            set { _adc = value; }
        }

        private float _u;
        public float U
        {
            get { return _u; }
            set { _u = value; }
        }

        private ushort _count;
        public ushort Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private DiagPresentceZone _zone;
        public DiagPresentceZone Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        private DiagPresentceZone _state;
        public DiagPresentceZone State
        {
            get { return _state; }
            set { _state = value; }
        }

        private DiagPresentceZone _statePresence;
        public DiagPresentceZone StatePresence
        {
            get { return _statePresence; }
            set { _statePresence = value; }
        }

        public MirevelDiagBlockPresence()
            : base(MirevelDiagBlockTyp.Presence)
        {

		}

        /// <summary>
        /// Returns null; this block is never packed back into bytes.
        /// </summary>
        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// Each Get advances the reader, so reordering two lines shifts every later field.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList rdr = new ByteList(buffer);

            Adc = rdr.GetByte16(Endianess.Little);
            U = rdr.GetFloat();
            Count = rdr.GetByte16(Endianess.Little);
            // All three codes are cast to the same enum without range checks.
            Zone = (DiagPresentceZone)rdr.GetByte8();
            State = (DiagPresentceZone)rdr.GetByte8();
            StatePresence = (DiagPresentceZone)rdr.GetByte8();
            return true;
        }
    }
}
