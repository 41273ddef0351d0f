/*
 * Holds the 32 relay entries of a device block and converts them to and from a flat byte image,
 * with relay numbering forced for some device types. OnWrite splits the incoming buffer into 32
 * three-byte slices, one per relay, and OnRead concatenates the relay buffers back in order.
 * RefreshConstantValues runs at factory reset and before every read, so the fixed Global/Adr/Local
 * values of the listed A-series types replace whatever a write stored for those relays.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockRelays : DeviceBlockBase
    {
        #region Constants

        private const int RESERVED_SIZE = 96;

        #endregion

        #region Private fields

        /// <summary>
        /// Always 32 entries, created by the constructor; OnWrite, OnRead and OnFactory index 0..31
        /// without bounds checks.
        /// </summary>
        DeviceBlockRelay[] _relays;

        #endregion

        #region Public properties

        public DeviceBlockRelay[] Relays { get { return _relays; } set { _relays = value; } }

        #endregion

        #region Constructor / Destructor

        public DeviceBlockRelays()
            : base(DeviceBlockBaseTyp.Relays)
        {
            Relays = new DeviceBlockRelay[32];
            for (int i = 0; i < 32; i++)
            {
                Relays[i] = new DeviceBlockRelay();
            }
        }

        #endregion

        #region Protected functions

        protected override void OnFactory()
        {
            for (int i = 0; i < 32; i++)
            {
                Relays[i].Factory();
            }

            if ((TypDevice == MirevelDeviceTyp.Mirag_T4_02) ||
                (TypDevice == MirevelDeviceTyp.Mirag_T4_03) ||
                (TypDevice == MirevelDeviceTyp.Mirag_iT_01))
            {
                // Maps the first 20 relays onto addresses 129 and up, five per address. For
                // example i = 7 gives Global 8, Adr 129 + 1 = 130 and Local 7 % 5 = 2; relays
                // 20..31 keep their factory values.
                for (int i = 0; i < 20; i++)
                {
                    int j1 = i / 5;
                    int j2 = i % 5;

                    Relays[i].Global = (byte)(i + 1);
                    Relays[i].Adr = (byte)(129 + j1);
                    Relays[i].Local = (byte)(j2);
                }
            }

            RefreshConstantValues();
        }

        protected override bool OnWrite(byte[] buffer)
        {
            // Consumes 32 × 3 = 96 bytes in relay order.
            ByteList list = new ByteList(buffer);

            for (int i = 0; i < 32; i++)
            {
                Relays[i].Buffer = list.GetBuffer(3);
            }

            return true;
        }

        protected override byte[] OnRead()
        {
            // Reapplied before serializing so the type-specific fixed numbering appears in the
            // output even after a write has changed it.
            RefreshConstantValues();

            ByteList list = new ByteList();

            for (int i = 0; i < 32; i++)
            {
                list.AddBuffer(Relays[i].Buffer);
            }

            return list.Buffer;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Sets the first 4, 3 or 2 relays, depending on device type, to Global i+1, Adr 0 and
        /// Local i; other device types and the remaining relays are left as they are.
        /// </summary>
        private void RefreshConstantValues()
        {
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
               TypDevice == MirevelDeviceTyp.Mirag_A8_01 ||
               TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                for (int i = 0; i < 4; i++)
                {
                    Relays[i].Global = (byte)(i + 1);
                    Relays[i].Adr = 0;
                    Relays[i].Local = (byte)(i);
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                for (int i = 0; i < 3; i++)
                {
                    Relays[i].Global = (byte)(i + 1);
                    Relays[i].Adr = 0;
                    Relays[i].Local = (byte)(i);
                }
             }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                for (int i = 0; i < 2; i++)
                {
                    Relays[i].Global = (byte)(i + 1);
                    Relays[i].Adr = 0;
                    Relays[i].Local = (byte)(i);
                }
            }
        }

        #endregion
    }
}
