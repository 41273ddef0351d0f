/*
 * Decodes a temperature reading from a byte buffer: Write takes a Present byte followed by a float
 * Value. Read returns null, so the block is not encoded back into bytes here.
 */
namespace SolteRex
{
    /// <summary>
    /// Данные модуля температуры
    /// </summary>
    public class MirevelDiagBlockTemp : MirevelDiagBlockBase
    {
        private byte _present;
        private float _value;

        /// <summary>
        /// Признак наличия данных
        /// </summary>
        public byte Present
        {
            get { return _present; }
            set
            {
                _present = value;
            }
        }

        /// <summary>
        /// Значение температуры
        /// </summary>
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;
            }
        }

        public MirevelDiagBlockTemp()
            : base(MirevelDiagBlockTyp.Temp)
        {
            
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            var byteList = new ByteList(buffer);
            // Present is read first and kept as a raw byte, and Value is decoded whatever Present
            // holds.
            Present = byteList.GetByte8();
            Value = byteList.GetFloat();


            return true;
        }

    }
}
