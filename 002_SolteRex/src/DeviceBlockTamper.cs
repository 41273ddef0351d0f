/*
 * Holds a single tamper flag and serializes it as a two-byte block: the version byte, then the
 * flag. OnWrite reads them back in the same order, and factory defaults set the flag to 1.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockTamper : DeviceBlockBase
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

        public DeviceBlockTamper()
            : base(DeviceBlockBaseTyp.Tamper)
        {
        }

        protected override void OnFactory()
        {
            Flag = 1;
        }

        protected override byte[] OnRead()
        {
            ByteList lst = new ByteList();

            lst.AddByte8(Version); // 1

            lst.AddByte8(Flag); // 1 + 1 = 2

            return lst.Buffer;
        }

        /// <summary>
        /// Reads version then flag, matching OnRead, and always returns true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            Version = lst.GetByte8(); // 1

            Flag = lst.GetByte8(); // 1 + 1 = 2

            return true;
        }
    }
}
