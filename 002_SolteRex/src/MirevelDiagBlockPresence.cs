/*
 * Parses a presence diagnostic block into an ADC reading, a float voltage, a counter and three
 * values of the same zone enum. Write reads them in sequence and always returns true, and Read
 * returns null. The constructor sets nothing, so every property holds its default until the first
 * Write.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagBlockPresence : MirevelDiagBlockBase
    {
        private UInt16 _adc;
        public UInt16 Adc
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

        private UInt16 _count;
        public UInt16 Count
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

        protected override byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        /// <summary>
        /// The layout is a 2-byte little-endian Adc, a 4-byte U, a 2-byte little-endian Count, then
        /// one byte each for Zone, State and StatePresence, 11 bytes in all. Bytes 0x00 0x04 for
        /// Adc read as 1024. The zone bytes are cast without range checks.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Adc = list.GetByte16(Endianess.Little);
            U = list.GetFloat();
            Count = list.GetByte16(Endianess.Little);
            Zone = (DiagPresentceZone)list.GetByte8();
            State = (DiagPresentceZone)list.GetByte8();
            StatePresence = (DiagPresentceZone)list.GetByte8();

            bool ret = true;
            return ret;
        }
    }
}
