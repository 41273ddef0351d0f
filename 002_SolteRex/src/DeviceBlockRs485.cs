/*
 * Keeps a fixed table of 32 RS-485 device slots and converts it to and from a packed run of
 * four-byte slot records, each built or parsed by DeviceBlockRs485Device. Reading and writing only
 * change slot contents, never the table length.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockRs485 : DeviceBlockBase
    {
        private DeviceBlockRs485Device[] _devices;

        public DeviceBlockRs485Device[] Devices
        {
            get { return _devices; }
            set
            {
                _devices = value;
            }
        }

        public DeviceBlockRs485()
            : base(DeviceBlockBaseTyp.Rs485)
        {
            Devices = new DeviceBlockRs485Device[32];

            for (int i = 0; i < 32; i++)
            {
                Devices[i] = new DeviceBlockRs485Device();
            }
        }

        protected override void OnFactory()
        {
            // Every slot is reset first, and then slot 0 alone gets Razdel 1 and Master 1. After a
            // factory reset the first slot is therefore not all-zero and gets serialized.
            for (int i = 0; i < 32; i++)
            {
                Devices[i].Factory();
                if (i == 0)
                {
                    Devices[i].Razdel = 1;
                    Devices[i].Master = 1;
                }
            }
        }

        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            for (int i = 0; i < 32; i++)
            {
                // Serialization stops at the first slot whose four fields are all zero, so any
                // later slots are dropped even if filled. The output is 4 bytes times the number
                // of slots before that one.
                if (Devices[i].Adr == 0 && Devices[i].Razdel == 0 && Devices[i].Master == 0 && Devices[i].Code == 0)
                    break;

                buffer.AddBuffer(Devices[i].Buffer);
            }

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bufferList = new ByteList(buffer);

            for (int i = 0; i < 32; i++)
            {
                // Example: a 10-byte buffer fills slots 0 and 1, the 2 leftover bytes are ignored,
                // and slots 2 to 31 are loaded from an all-zero record.
                if ((bufferList.Count - bufferList.Offset) >= DeviceBlockRs485Device.TOTAL_SIZE)
                {
                    Devices[i].Buffer = bufferList.GetBuffer(DeviceBlockRs485Device.TOTAL_SIZE);

                    // Code STEMAX_ZE10 is replaced by SKP_ZE unless this block belongs to an
                    // STEMAX_MX840 device.
                    if ((Devices[i].Code == MirevelDeviceTyp.STEMAX_ZE10) && (TypDevice != MirevelDeviceTyp.STEMAX_MX840))
                    {
                        Devices[i].Code = MirevelDeviceTyp.SKP_ZE;
                    }
                }
                else
                {
                    Devices[i].Buffer = new byte[DeviceBlockRs485Device.TOTAL_SIZE];
                }
            }

            return true;
        }
    }
}
