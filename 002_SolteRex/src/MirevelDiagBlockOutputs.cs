/*
 * Parses an outputs diagnostic block holding up to 64 three-byte output records. The block's Write
 * reads a count byte and passes each record a slice through its Buffer setter. Each record's Read
 * and Write pack State, Tactic and Info in the same order, so assigning a record's Buffer back to
 * it restores the same values.
 */
using System;

namespace SolteRex
{
    public class MirevelDiagBlockOutput
    {
        public const int TOTAL_SIZE = 3;  // 3 байта
        
        private byte _state;
        public byte State
        {
            get { return _state; }
            set { _state = value; }
        }

        private OutputTactic _tactic;
        public OutputTactic Tactic
        {
            get { return _tactic; }
            set { _tactic = value; }
        }

        private byte _info;
        public byte Info
        {
            get { return _info; }
            set { _info = value; }
        }

        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }


        public MirevelDiagBlockOutput()
        {
        }

        /// <summary>
        /// Emits State, Tactic and Info as one byte each, mirroring Write, for 3 bytes in total.
        /// </summary>
        private byte[] Read()
        {
            ByteList outB = new ByteList();

            outB.AddByte8(State);
            outB.AddByte8((byte)Tactic);
            outB.AddByte8(Info);

            return outB.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList inB = new ByteList(buffer);

            State = inB.GetByte8();
            // Tactic is cast from the raw byte without a range check.
            Tactic = (OutputTactic)inB.GetByte8();
            Info = inB.GetByte8();
        }
    }



    public class MirevelDiagBlockOutputs : MirevelDiagBlockBase
    {
        private byte _count;
        public byte Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private MirevelDiagBlockOutput[] _outputs;
        public MirevelDiagBlockOutput[] Outputs
        {
            get { return _outputs; }
            set { _outputs = value; }
        }


        public MirevelDiagBlockOutputs()
            : base(MirevelDiagBlockTyp.Outputs)
        {
            // All 64 records are created up front so Write can fill them in place.
            Outputs = new MirevelDiagBlockOutput[64];

            for (int i = 0; i < 64; i++)
            {
                Outputs[i] = new MirevelDiagBlockOutput();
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
            // A count above 64 is stored but parses nothing. Otherwise Count × 3 bytes follow:
            // Count 5 reads 15 bytes into Outputs[0] through Outputs[4] and leaves the later
            // records unchanged.
            if (Count <= Outputs.Length)
            {
                for (int i = 0; i < Count; i++)
                {
                    Outputs[i].Buffer = list.GetBuffer(MirevelDiagBlockOutput.TOTAL_SIZE);
                }
            }

            bool ret = true;
            return ret;
        }        
    }
}
