/*
 * Holds one tamper diagnostic packet received from the device. Write unpacks a time value, a zone
 * state, a tamper state and an event byte into the four properties. Read returns null, so the
 * block is only ever filled and yields nothing to send back.
 */
namespace SolteRex
{
    /// <summary>
    /// Tamper - 2019
    /// </summary>
    public class MirevelDiagBlockTamper : MirevelDiagBlockBase
    {
        private ushort _time;
        private DiagTamperState _zone;    // normaly = closed
        private DiagTamperState _state;   // normaly = opened
        private byte _event;

        // Пакет от исходной STM
        public MirevelDiagBlockTamper()
            :base(MirevelDiagBlockTyp.Tamper)
        {            
        }

        // // ---------------------------------------------------------------------------
        // IReadWrite
        protected override byte[] Read() { return null; }

        /// <summary>
        /// Reads the fields in a fixed order: a little-endian 16-bit time first, then three single
        /// bytes. Each zone and state byte is cast to DiagTamperState as is, and the method reports
        /// success every time.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            // Incoming packet from the original STM
            ByteList bufferByteList = new ByteList(buffer);
            this.Time = bufferByteList.GetByte16(Endianess.Little);
            Zone = (DiagTamperState)(bufferByteList.GetByte8());
            State = (DiagTamperState)(bufferByteList.GetByte8());
            Event = bufferByteList.GetByte8();
            return true;
        }

        // === Binding
        public ushort Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public DiagTamperState Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        public DiagTamperState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public byte Event
        {
            get { return _event; }
            set { _event = value; }
        }
    }
}
