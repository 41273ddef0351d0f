/*
 * Holds two flag bytes, reserved bytes and two pairs of phone strings, and converts them to and
 * from a fixed binary block. OnRead and OnWrite use the same field order: version, Flag,
 * FlagUsers, 13 reserved bytes, two 16-byte phone fields, then two 16-byte user phone fields, 80
 * bytes in all. OnFactory clears the flags and sets each phone to an empty string.
 */
using System;

namespace SolteRex
{
    // ------------------------------------------------------------------------
    // SmsBlock
    // ------------------------------------------------------------------------
    public class DeviceBlockSms : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 13;
        /// <summary>
        /// Every phone string takes exactly this many bytes in the block, in both reading and
        /// writing.
        /// </summary>
        public  const int PHONE_SIZE    = 16;
        private const int PHONE_COUNT   = 2;
        private const int PHONE_USER_COUNT = 2;
        
        private byte _flag;
        private byte _flagUsers;
        private byte[] _reserved;
        private string[] _phone;
        private string[] _phoneUser;

        // ---------------------------------------------------------------------
        public byte Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        // ---------------------------------------------------------------------
        public byte FlagUsers
        {
            get { return _flagUsers; }
            set { _flagUsers = value; }
        }

        // ---------------------------------------------------------------------
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        // ---------------------------------------------------------------------
        public string[] Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

        // ---------------------------------------------------------------------
        public string[] PhoneUser
        {
            get { return _phoneUser; }
            set { _phoneUser = value; }
        }

        // ---------------------------------------------------------------------
        public DeviceBlockSms()
            : base(DeviceBlockBaseTyp.Sms)
        {
            // The phone arrays start with null entries until OnFactory or OnWrite fills them.
            Reserved = new byte[RESERVED_SIZE];
            Phone = new string[PHONE_COUNT];
            PhoneUser = new string[PHONE_USER_COUNT];
            FlagUsers = 0x00;
        }

        // ---------------------------------------------------------------------
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            Flag = 0x00;
            FlagUsers = 0x00;
            for (int i = 0; i < PHONE_COUNT; i ++)
            {
                Phone[i] = "";
            }

            for (int i = 0; i < PHONE_USER_COUNT; i++)
            {
                PhoneUser[i] = "";
            }
        }

        // ---------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            ByteList data = new ByteList();

            data.AddByte8(Version);
            // For the DT_01 and DT_02 types, Flag is forced to 0 before it is serialized. This
            // also changes the stored property, not just the output.
            if ((TypDevice == MirevelDeviceTyp.Mirag_DT_01) || (TypDevice == MirevelDeviceTyp.Mirag_DT_02))
            {
                Flag = 0;
            }
            data.AddByte8(Flag);
            data.AddByte8(FlagUsers);
            
            // Reserved is written with RESERVED_SIZE as its limit, so the layout keeps the 13
            // bytes that OnWrite reads back.
            data.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < PHONE_COUNT; i++)
            {
                data.AddString(Phone[i], PHONE_SIZE);
            }

            for (int iPhoneUser = 0; iPhoneUser < PHONE_USER_COUNT; iPhoneUser++)
            {
                data.AddString(PhoneUser[iPhoneUser], PHONE_SIZE);
            }

            return data.Buffer;
        }

        // ---------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList data = new ByteList(buffer);

           
            Version = data.GetByte8();
            // Flag is taken as stored in the buffer. The DT_01 and DT_02 override happens only in
            // OnRead.
            Flag = data.GetByte8();
            FlagUsers = data.GetByte8();
            
            Reserved = data.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < PHONE_COUNT; i++)
            {
                // Each phone is read from a fixed 16-byte field in the same order OnRead writes
                // it.
                Phone[i] = data.GetString(PHONE_SIZE, null);
            }

            for (int iPhoneUser = 0; iPhoneUser < PHONE_USER_COUNT; iPhoneUser++)
            {
                PhoneUser[iPhoneUser] = data.GetString(PHONE_SIZE, null);
            }
            
            return true;
        }
    }
}
