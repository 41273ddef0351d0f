/*
 * Holds the CAN interface settings block. OnRead serializes it and OnWrite deserializes it, both
 * using the same field order. The constructor applies the OnFactory defaults first.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockCan : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 26;

        private byte _canState;
        public byte CanState
        {
            get { return _canState; }
            set { _canState = value; }
        }

        private UInt32 _canBaudrate;
        public UInt32 CanBaudrate
        {
            get { return _canBaudrate; }
            set { _canBaudrate = value; }
        }

        private byte[] _reserved;
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public DeviceBlockCan() : base(DeviceBlockBaseTyp.Can)
        {
            this.OnFactory();
        }

        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];

            this.CanState = 0;
            this.CanBaudrate = 0;
        }

        /// <summary>
        /// Layout: version, CanState, CanBaudrate as four little-endian bytes, then 26 reserved
        /// bytes, giving 1 + 1 + 4 + 26 = 32 bytes. A baud rate of 500000 (0x0007A120) is written
        /// as 20 A1 07 00.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(this.Version);
            buffer.AddByte8(this.CanState);
            buffer.AddByte32(this.CanBaudrate, Endianess.Little);
            buffer.AddBufferLimited(this.Reserved, RESERVED_SIZE);

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Version = list.GetByte8();
            this.CanState = list.GetByte8();
            this.CanBaudrate = list.GetByte32(Endianess.Little);
            this.Reserved = list.GetBuffer(RESERVED_SIZE);

            return true;
        }

        protected override void OnSetVerDevice()
        {
            // Marks the block as supported for every device type and every firmware version.
            this.IsSupportedByFirmware = true; 
        }
    }
}
