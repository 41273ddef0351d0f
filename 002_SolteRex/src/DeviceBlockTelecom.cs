/*
 * Holds telecom settings and four phone numbers and converts them to and from a fixed layout. The
 * layout has 32 bytes of fixed fields (version, flag, 32-bit object id, protocol byte, 16-bit DTMF
 * time and a reserved area), followed by four phone slots of PHONE_SIZE each. OnRead and OnWrite
 * walk the fields in the same order and treat the multi-byte values as little-endian, so a change
 * to one must be matched in the other.
 */
using System;
using System.Text;

namespace SolteRex
{
    public class DeviceBlockTelecom : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 23;
        private const int PHONE_COUNT = 4;
        /// <summary>
        /// By the layout comments, the four phone slots follow the 32-byte header, giving 32 + 4 ×
        /// 24 = 128 bytes.
        /// </summary>
        public const int PHONE_SIZE = 24;

        private byte _flag;
        private uint _objectId;
        private MirevelProto _proto;
        private UInt16 _dtmfTime;
        private byte[] _reserved;
        private string[] _phones;

        public byte Flag
        {
            get
            {
                return _flag;
            }
            set
            {
                _flag = value;
            }
        }

        public uint ObjectId
        {
            get
            {
                return _objectId;
            }
            set
            {
                _objectId = value;
            }
        }

        public MirevelProto Proto
        {
            get
            {
                return _proto;
            }
            set
            {
                _proto = value;
            }
        }

        public UInt16 DtmfTime
        {
            get
            {
                return _dtmfTime;
            }
            set
            {
                _dtmfTime = value;
            }
        }

        public byte[] Reserved
        {
            get
            {
                return _reserved;
            }
            set
            {
                _reserved = value;
            }
        }

        public string[] Phones
        {
            get
            {
                return _phones;
            }
            set
            {
                _phones = value;
            }
        }

        public DeviceBlockTelecom()
            : base(DeviceBlockBaseTyp.Telecom)
        {
            Reserved = new byte[RESERVED_SIZE];
            // The phone entries stay null until OnFactory or OnWrite fills them.
            Phones = new string[PHONE_COUNT];
        }

        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Flag = 0;
            ObjectId = 0;
            Proto = MirevelProto.FB;
            // The factory DTMF time is 50, held as a 16-bit value.
            DtmfTime = 50;
            for (int i = 0; i < PHONE_COUNT; i++)
            {
                Phones[i] = "";
            }
        }

        protected override byte[] OnRead()
        {
            ByteList lst = new ByteList();

            lst.AddByte8(Version); // 1

            lst.AddByte8(Flag); // 1 + 1 = 2

            lst.AddByte32(ObjectId, Endianess.Little); // 2 + 4 = 6

            lst.AddByte8((byte)Proto); // 6 + 1 = 7

            lst.AddByte16(DtmfTime, Endianess.Little); // 7 + 2 = 9

            lst.AddBufferLimited(Reserved, RESERVED_SIZE); // 9 + 23 = 32

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                lst.AddString(Phones[i], PHONE_SIZE); // 32 + 24 * 4 = 128
            }

            return lst.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            Version = lst.GetByte8(); // 1

            Flag = lst.GetByte8(); // 1 + 1 = 2

            ObjectId = lst.GetByte32(Endianess.Little); // 2 + 4 = 6

            // An enum cast does not validate in C#, so a protocol byte that matches no named
            // MirevelProto member is kept as its raw number.
            Proto = (MirevelProto)lst.GetByte8(); // 6 + 1 = 7

            DtmfTime = lst.GetByte16(Endianess.Little); // 7 + 2 = 9

            Reserved = lst.GetBuffer(RESERVED_SIZE); // 9 + 23 = 32

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                // Each phone is read with the fixed length PHONE_SIZE, matching the slot size that
                // OnRead passes to AddString.
                Phones[i] = lst.GetString(PHONE_SIZE, null); // 32 + 24 * 4 = 128
            }

            return true;
        }

    }
}
