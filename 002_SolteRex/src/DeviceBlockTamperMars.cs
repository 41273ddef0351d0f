/*
 * Holds a single flag serialized as a one-byte block with no version byte. OnRead writes only the
 * flag, and OnWrite takes it from the first byte. Factory defaults set the flag to 1.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockTamperMars : DeviceBlockBase
    {
        private byte _flag;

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

        public DeviceBlockTamperMars()
            : base(DeviceBlockBaseTyp.TamperMars)
        {
        }

        protected override void OnFactory()
        {
            Flag = 1;
        }

        protected override byte[] OnRead()
        {
            ByteList lst = new ByteList();

            lst.AddByte8(Flag);

            return lst.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            Flag = lst.GetByte8();

            return true;
        }
    }
}
