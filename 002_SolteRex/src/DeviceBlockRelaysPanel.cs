/*
 * Holds a relay panel block as two relay channels, each a tactic plus an invert flag, and converts
 * them to and from the block's device image. OnRead always writes tactic, invert, tactic2, invert2
 * in that order. OnWrite reads the first pair always and the second pair only for SKP_12_01.
 * OnSetVerDevice sets two capability flags from the device type and firmware version, and treats
 * an unknown version as new firmware.
 */
using System;

namespace SolteRex
{
    public class DeviceBlockRelaysPanel : DeviceBlockBase
    {
        private PanelRelayTactic _tactic;
        private bool _invert;

        private PanelRelayTactic _tactic2;
        private bool _invert2;

        public PanelRelayTactic Tactic
        {
            get { return _tactic; }
            set
            {
                _tactic = value;
            }
        }

        public bool Invert
        {
            get { return _invert; }
            set
            {
                _invert = value;
            }
        }

        public PanelRelayTactic Tactic2
        {
            get { return _tactic2; }
            set
            {
                _tactic2 = value;
            }
        }

        public bool Invert2
        {
            get { return _invert2; }
            set
            {
                _invert2 = value;
            }
        }

        /// <summary>
        /// Set true by the constructor and then recomputed in OnSetVerDevice; device types outside
        /// the three checked there end up false.
        /// </summary>
        public bool IsNewTacticItemsSupported { get; set; }

        public DeviceBlockRelaysPanel()
            : base(DeviceBlockBaseTyp.RelaysPanel)
        {
            IsNewTacticItemsSupported = true;
        }

        /// <summary>
        /// Factory defaults: both channels get the OnGuard tactic and no inversion.
        /// </summary>
        protected override void OnFactory()
        {
            Tactic = PanelRelayTactic.OnGuard;
            Invert = false;
            Tactic2 = PanelRelayTactic.OnGuard;
            Invert2 = false;
        }

        protected override byte[] OnRead()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8((byte)Tactic);

            // The invert flag is stored inverted on the wire: byte 0 means Invert is true, byte 1
            // means it is false.
            if (Invert)
                buffer.AddByte8(0);
            else
                buffer.AddByte8(1);

            buffer.AddByte8((byte)Tactic2);

            if (Invert2)
                buffer.AddByte8(0);
            else
                buffer.AddByte8(1);

            return buffer.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList bufferList = new ByteList(buffer);

            Tactic = (PanelRelayTactic)bufferList.GetByte8();
            // Any byte other than 0 reads back as Invert false, so both 1 and, for example, 5
            // decode to not inverted.
            Invert = bufferList.GetByte8() == 0 ? true : false;

            // For other device types the second pair is not read, and Tactic2 and Invert2 keep the
            // values they had before this call.
            if (TypDevice == MirevelDeviceTyp.SKP_12_01)
            {
                Tactic2 = (PanelRelayTactic)bufferList.GetByte8();
                Invert2 = bufferList.GetByte8() == 0 ? true : false;
            }

            return true;
        }

        protected override void OnSetVerDevice()
        {
            // Version limits apply only when the version is known; with an unknown version both
            // flags end up true. Example: SKP_08_02 reported as 2.3.5 is below 2.4.1 but not below
            // 2.3.0, so new tactic items are off while the block itself stays supported.
            if (TypDevice == MirevelDeviceTyp.SKP_08_02)
            {
                //2.4.1
                if (IsVerKnown() && IsVerBelow(2, 4, 1))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }
                //2.3.0
                if (IsVerKnown() && IsVerBelow(2, 3, 0))
                {
                    IsSupportedByFirmware = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                }
            }
            else
                if (TypDevice == MirevelDeviceTyp.SKP_12_01)
                {
                    //1.0.1
                    if (IsVerKnown() && IsVerBelow(1, 0, 1))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    else
                    {
                        IsNewTacticItemsSupported = true;
                    }

                    IsSupportedByFirmware = true;
                }
                else
                    if (TypDevice == MirevelDeviceTyp.SKP_08_03)
                    {
                        //0.0.1
                        if (IsVerKnown() && IsVerBelow(0, 0, 1))
                        {
                            IsNewTacticItemsSupported = false;
                        }
                        else
                        {
                            IsNewTacticItemsSupported = true;
                        }

                        IsSupportedByFirmware = true;
                    }
                    else
                    {
                        // Any other device type gets no new tactic items but still counts as
                        // supported, whatever its version.
                        IsNewTacticItemsSupported = false;
                        IsSupportedByFirmware = true;
                    }

        }

    }
}
