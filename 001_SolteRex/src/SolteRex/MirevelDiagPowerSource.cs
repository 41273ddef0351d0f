/*
 * Holds one power source reading and converts it to and from a fixed byte layout through the
 * Buffer property: getting Buffer encodes the current fields with Read, and setting it decodes a
 * buffer with Write. Both use the same order: 16-bit Adc, float U, 16-bit Count, then Zone and
 * State as single bytes, with the 16-bit values little-endian.
 */
namespace SolteRex
{
    /// <summary>
    /// Данные по источнику питания
    /// </summary>
    public class MirevelDiagPowerSource
    {
        /// <summary>
        /// Общий размер данных
        /// </summary>
        public const int TOTAL_SIZE = 10;

        /// <summary>
        /// Adc and Count take 2 bytes each, U takes 4 bytes as a single-precision float, and Zone
        /// and State take 1 byte each, so 2 + 4 + 2 + 1 + 1 = 10, matching TOTAL_SIZE.
        /// </summary>
        private ushort _adc;
        private float _u;
        private ushort _count;
        private DiagPowerZone _zone;
        private DiagPowerZone _state;

        public ushort Adc
        {
            get { return _adc; }
            set
            {
                _adc = value;
            }
        }

        public float U
        {
            get { return _u; }
            set
            {
                _u = value;
            }
        }

        public ushort Count
        {
            get { return _count; }
            set
            {
                _count = value;
            }
        }

        public DiagPowerZone Zone
        {
            get { return _zone; }
            set
            {
                _zone = value;
            }
        }

        public DiagPowerZone State
        {
            get { return _state; }
            set
            {
                _state = value;
            }
        }

        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagPowerSource()
        {
        }

        private byte[] Read()
        {
            var byteList = new ByteList();

            byteList.AddByte16(Adc, Endianess.Little);
            byteList.AddFloat(U);
            byteList.AddByte16(Count, Endianess.Little);
            byteList.AddByte8((byte)Zone);
            byteList.AddByte8((byte)State);

            return byteList.Buffer;
        }

        private void Write(byte[] buffer)
        {
            var byteList = new ByteList(buffer);
            Adc = byteList.GetByte16(Endianess.Little);
            U = byteList.GetFloat();
            Count = byteList.GetByte16(Endianess.Little);
            // Zone and State are cast from a byte, so values outside DiagPowerZone's named members
            // are kept as plain numbers.
            Zone = (DiagPowerZone)byteList.GetByte8();
            State = (DiagPowerZone)byteList.GetByte8();
        }
    }
}
