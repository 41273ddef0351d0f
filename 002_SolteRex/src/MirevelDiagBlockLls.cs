/*
 * Parses a block of up to six sensor records, each holding a level and a temperature value with a
 * validity byte. MirevelDiagBlockLls.Write reads a count byte, then hands each sensor a 10-byte
 * slice through its Buffer setter, which unpacks the four fields in order. The six sensor objects
 * are created once in the constructor and reused by every parse.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagLlsSensor
    {
        public const int TOTAL_SIZE = 10;

        private byte _levelValid;
        public byte LevelValid
        {
            get { return _levelValid; }
            set { _levelValid = value; }
        }

        private float _levelValue;
        public float LevelValue
        {
            get { return _levelValue; }
            set { _levelValue = value; }
        }

        private byte _tempValid;
        public byte TempValid
        {
            get { return _tempValid; }
            set { _tempValid = value; }
        }

        private float _tempValue;
        public float TempValue
        {
            get { return _tempValue; }
            set { _tempValue = value; }
        }

        /// <summary>
        /// Assigning parses the bytes into the four properties. Reading calls Read, which returns
        /// null here.
        /// </summary>
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagLlsSensor()
        { 
        }

        private byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        /// <summary>
        /// The layout is 1 + 4 + 1 + 4 bytes (validity byte, float, validity byte, float), which
        /// matches TOTAL_SIZE of 10 with four-byte floats.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            LevelValid = list.GetByte8();
            LevelValue = list.GetFloat();

            TempValid = list.GetByte8();
            TempValue = list.GetFloat();
        }
    }

    public class MirevelDiagBlockLls : MirevelDiagBlockBase
    {
        private byte _count;
        public byte Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private MirevelDiagLlsSensor[] _lls;
        public MirevelDiagLlsSensor[] Lls
        {
            get { return _lls; }
            set { _lls = value; }
        }
                
        public MirevelDiagBlockLls()
            : base(MirevelDiagBlockTyp.Lls)
        {
            // The array is fixed at six entries. Write fills only the first Count of them and
            // assigns to their Buffer, so each instance must already exist.
            Lls = new MirevelDiagLlsSensor[6];

            for (int i = 0; i < 6; i++)
            {
                Lls[i] = new MirevelDiagLlsSensor();
            }
        }
        protected override byte[] Read()
        {
            byte[] buffer = null;

            return buffer;
        }

        protected override bool Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Count = list.GetByte8();

            // A count above 6 is still stored in Count, but no sensor is parsed and all six keep
            // their previous values. With Count 2, only Lls[0] and Lls[1] change, and 20 bytes
            // follow the count byte.
            if (Count <= 6)
            {
                for (int i = 0; i < Count; i++)
                {
                    Lls[i].Buffer = list.GetBuffer(MirevelDiagLlsSensor.TOTAL_SIZE);
                }
            }

            bool ret = true;
            return ret;
        }
    }
}
