/*
 * Holds the CAN log settings block, a state byte and a protocol byte, with OnRead and OnWrite
 * using matching layouts. It also decides from the device type and firmware version whether the
 * firmware supports the block.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockCanlog : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 29;

        private byte _canlogState;
        public byte CanlogState
        {
            get { return _canlogState; }
            set { _canlogState = value; }
        }

        private byte _canlogProto;
        public byte CanlogProto
        {
            get { return _canlogProto; }
            set { _canlogProto = value; }
        }

        private byte[] _reserved;

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public DeviceBlockCanlog()
            : base(DeviceBlockBaseTyp.Canlog)
        {
            this.OnFactory();
        }

        protected override void OnFactory()
        {
            this.Reserved = new byte[RESERVED_SIZE];

            this.CanlogState = 0;
            this.CanlogProto = 0;
        }

        /// <summary>
        /// Layout: version, CanlogState, CanlogProto, then 29 reserved bytes, giving 1 + 1 + 1 + 29
        /// = 32 bytes; OnWrite reads them back in this same order.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(this.Version);
            buffer.AddByte8(this.CanlogState);
            buffer.AddByte8(this.CanlogProto);
            buffer.AddBufferLimited(this.Reserved, RESERVED_SIZE);

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Version = list.GetByte8();
            this.CanlogState = list.GetByte8();
            this.CanlogProto = list.GetByte8();
            this.Reserved = list.GetBuffer(RESERVED_SIZE);

            return true;
        }

        protected override void OnSetVerDevice()
        {
            if (this.TypDevice == MirevelDeviceTyp.Mirag_DT_01)
            {
                // An unknown version does not disable the block; support is turned off only when
                // the version is known and IsVerBelow(1, 4, 2) reports it as lower.
                if (this.IsVerKnown() == true && this.IsVerBelow(1, 4, 2) == true)
                {
                    this.IsSupportedByFirmware = false;
                    // Returning here stops the final assignment from turning support back on.
                    return;
                }
            }
            // Reached by every other device type, and by Mirag_DT_01 when its version is unknown
            // or not lower.
            this.IsSupportedByFirmware = true;
        }
    }
}
