/*
 * Packs a contact ID record as a type byte, a 32-bit little-endian packed timestamp and 8 data
 * bytes, 13 bytes in all, and parses the same layout back.
 */
namespace SolteRex
{
    class MsrvRecordContactID : MsrvRecord
    {
        private const int DATA_SIZE = 8;

        private TimePacked _timeStamp;

        public TimePacked TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        private byte[] _data;

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public MsrvRecordContactID()
            : base(MsrvRecordTyp.ContactID)
        {
            _timeStamp = new TimePacked(0);
            _data = new byte[DATA_SIZE];
        }

        protected override byte[] GetBuffer()
        {
            ByteList buf = new ByteList();

            buf.AddByte8((byte)Typ);

            buf.AddByte32(TimeStamp.Data32, Endianess.Little);

            // Data has a public setter, so the record length follows the array's actual length
            // rather than DATA_SIZE.
            buf.AddBuffer(Data);

            return buf.Buffer;
        }

        protected override void SetBuffer(byte[] buffer)
        {
            ByteList buf = new ByteList(buffer);

            Typ = (MsrvRecordTyp)buf.GetByte8();

            // This writes into the existing TimePacked object, so any caller holding the TimeStamp
            // reference sees the new value.
            TimeStamp.Data32 = buf.GetByte32(Endianess.Little);

            Data = buf.GetBuffer(DATA_SIZE);
        }
    }
}
