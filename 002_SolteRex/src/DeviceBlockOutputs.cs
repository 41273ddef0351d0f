/*
 * Holds a device's outputs settings block: a version byte, a ControlKz byte, fourteen reserved
 * bytes and eight per-output records, all moved to and from a byte buffer in one fixed order.
 * OnWrite parses a buffer into these fields, and OnRead emits them again in the same sequence.
 * OnFactory resets the block and gives the first few outputs device-specific names, tactics,
 * delays and visibility. OnSetVerDevice derives four capability flags from the device type and
 * version. Both OnFactory and OnSetVerDevice finish with UpdateTacticItems, which rebuilds each
 * affected output's list of selectable tactic texts from those flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex
{
    /// <summary>
    /// Outputs block specialisation of CommonBlockOutputs, tagged with DeviceBlockBaseTyp.Outputs
    /// in the constructor. The protected overrides below are the hooks through which the base type
    /// reads, writes, resets and re-evaluates this block for a device type and version.
    /// </summary>
    public class DeviceBlockOutputs : CommonBlockOutputs
    {
        /// <summary>
        /// Width of the reserved region that sits between the ControlKz byte and the first output
        /// record. OnWrite, OnRead, the constructor and OnFactory all use it, so changing it moves
        /// every output record in the buffer layout.
        /// </summary>
        const int RESERVED_SIZE = 14;

        /// <summary>
        /// Single byte carried as the second field of the block, right after Version. OnFactory
        /// resets it to 0, and OnWrite and OnRead move it unchanged, with no interpretation in this
        /// class.
        /// </summary>
        byte _controlKz;
        public byte ControlKz
        {
            get => _controlKz;
            set => _controlKz = value;
        }

        /// <summary>
        /// Bytes this class never interprets. OnWrite stores whatever the buffer holds here and
        /// OnRead writes it back, so a read-then-write round trip keeps the device's reserved
        /// content. The constructor and OnFactory replace it with a zero-filled array of
        /// RESERVED_SIZE.
        /// </summary>
        byte[] _reserved;
        public byte[] Reserved
        {
            get => _reserved;
            set => _reserved = value;
        }

        /// <summary>
        /// The eight output records. Every loop here runs over indexes 0 to 7, and the tactic code
        /// reaches up to index 3. Any array assigned through the setter must therefore hold at
        /// least eight non-null DeviceBlockOutput objects.
        /// </summary>
        DeviceBlockOutput[] _outputs;
        public DeviceBlockOutput[] Outputs
        {
            get => _outputs;
            set => _outputs = value;
        }

        /// <summary>
        /// Capability flag starting as false here. The constructor then sets it to true, and
        /// OnSetVerDevice overwrites it for every device type.
        /// </summary>
        public bool IsControlKzSupported { get; set; } = false;
        /// <summary>
        /// Capability flag, also set to true by the constructor and recalculated in every branch of
        /// OnSetVerDevice.
        /// </summary>
        public bool IsOutSirenSupported { get; set; } = false;
        /// <summary>
        /// Gates whether TechReaction appears in the tactic lists built by UpdateTacticItems.
        /// OnSetTypDevice and OnSetVerDevice can both change it.
        /// </summary>
        public bool IsTechReactionSupported { get; set; } = false;

        /// <summary>
        /// Builds a block with zeroed reserved bytes and eight default outputs, and turns on all
        /// four capability flags. Every branch of OnSetVerDevice assigns all four flags, so these
        /// defaults last only until that method runs.
        /// </summary>
        public DeviceBlockOutputs() : base(DeviceBlockBaseTyp.Outputs)
        {
            // Allocated up front so OnRead has a RESERVED_SIZE array to emit even before any
            // buffer has been parsed.
            Reserved = new byte[RESERVED_SIZE];

            // Eight slots are fixed here, and every later loop assumes this count.
            Outputs = new DeviceBlockOutput[8];
            for (int i = 0; i < 8; i++)
            {
                var outp = new DeviceBlockOutput();
                // Output indexes are 1-based, so the element at array position 0 gets Index 1 and
                // the last gets Index 8.
                outp.Index = i + 1;
                Outputs[i] = outp;
            }

            // IsNewTacticItemsSupported is declared on the base type. Setting it to true here
            // means a fresh block offers the fullest tactic lists until the version is evaluated.
            IsNewTacticItemsSupported = true;
            IsControlKzSupported = true;
            IsOutSirenSupported = true;
            IsTechReactionSupported = true;
        }

        /// <summary>
        /// Restores factory defaults. It clears the header fields, resets every output through its
        /// own Factory method, and then overrides names, tactics, delays and visibility for the
        /// outputs a given device type exposes. Outputs that no branch touches keep whatever
        /// DeviceBlockOutput.Factory gave them.
        /// </summary>
        protected override void OnFactory()
        {
            ControlKz = 0;
            // A new zeroed array replaces the old reserved bytes, so content read from a device is
            // discarded on reset.
            Reserved = new byte[RESERVED_SIZE];

            for (int i = 0; i < 8; i++)
            {
                // Runs before the device branches, so the branches only need to set what differs
                // from each output's own defaults.
                Outputs[i].Factory();
            }

            // The A4_02, A8_01 and A8_03 group is the only one that configures four outputs, named
            // F, R, D and L. UpdateTacticItems uses the same grouping, so the two methods must
            // change together.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                Outputs[0].Name = "F";
                Outputs[0].Tactic = OutputTactic.Fire;
                // Only the first two outputs in this group get a 300 second delay. D and L keep
                // the delay their Factory call produced.
                Outputs[0].DelaySec = 300;
                // Collapsed is the WPF value that hides the element and removes it from layout, so
                // the control option is hidden for every output here while the invert option stays
                // shown.
                Outputs[0].ControlVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                Outputs[1].Name = "R";
                Outputs[1].Tactic = OutputTactic.Siren;
                Outputs[1].DelaySec = 300;
                Outputs[1].ControlVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;

                Outputs[2].Name = "D";
                Outputs[2].Tactic = OutputTactic.Fault;
                Outputs[2].ControlVisible = Visibility.Collapsed;
                Outputs[2].InvertVisible = Visibility.Visible;

                Outputs[3].Name = "L";
                Outputs[3].Tactic = OutputTactic.Lamp;
                Outputs[3].ControlVisible = Visibility.Collapsed;
                Outputs[3].InvertVisible = Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].ControlVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                Outputs[1].Name = "L";
                Outputs[1].Tactic = OutputTactic.Lamp;
                Outputs[1].ControlVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                // The third output's name is the string shown, and its tactic is Fault with the
                // control option hidden.
                Outputs[2].Name = "Реле";
                Outputs[2].Tactic = OutputTactic.Fault;
                Outputs[2].ControlVisible = Visibility.Collapsed;
                Outputs[2].InvertVisible = Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 || TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 || TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                Outputs[1].Name = "D";
                Outputs[1].Tactic = OutputTactic.Fault;
                Outputs[1].ControlVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;

                Outputs[2].Name = "L";
                Outputs[2].Tactic = OutputTactic.Lamp;
                Outputs[2].ControlVisible = Visibility.Collapsed;
                Outputs[2].InvertVisible = Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01)
            {
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Remote;
                Outputs[0].DelaySec = 0;
                Outputs[0].ControlVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Collapsed;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                Outputs[1].Name = "L";
                Outputs[1].Tactic = OutputTactic.Lamp;
                Outputs[1].ControlVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_DT_01 || TypDevice == MirevelDeviceTyp.Mirag_DT_02 || TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {
                Outputs[0].Tactic = OutputTactic.SibirMode;
                Outputs[1].Tactic = OutputTactic.SibirDoors;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_11)
            {
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Unknow;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                Outputs[1].Name = "D";
                Outputs[1].Tactic = OutputTactic.Fault;
                Outputs[1].ControlVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                Outputs[2].Name = "L";
                Outputs[2].Tactic = OutputTactic.Lamp;
                Outputs[2].ControlVisible = Visibility.Visible;
                Outputs[2].InvertVisible = Visibility.Visible;
            }
            else
            {
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                Outputs[1].Name = "D";
                Outputs[1].Tactic = OutputTactic.Fault;
                Outputs[1].ControlVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                Outputs[2].Name = "L";
                Outputs[2].Tactic = OutputTactic.Lamp;
                Outputs[2].ControlVisible = Visibility.Visible;
                Outputs[2].InvertVisible = Visibility.Visible;
            }

            // Rebuilds the selectable tactic lists after the reset, using whatever capability
            // flags are current at this point.
            UpdateTacticItems();
        }

        /// <summary>
        /// Parses a raw block buffer into this object in the fixed order version, ControlKz,
        /// reserved bytes, then eight output records. The field order must stay the exact mirror of
        /// OnRead. It returns true after all eight records have been taken, and nothing in this
        /// method checks the buffer's length.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            var bl = new ByteList(buffer);

            // Version is a base-type property, filled from the block's first byte.
            Version = bl.GetByte8();
            ControlKz = bl.GetByte8();
            // Takes exactly RESERVED_SIZE bytes, so the first output record starts right after
            // them.
            Reserved = bl.GetBuffer(RESERVED_SIZE);

            for (int i = 0; i < 8; i++)
            {
                // Each output receives its own slice of DeviceBlockOutput.TOTAL_SIZE bytes through
                // its Buffer setter, in array order. The record at position 0 is the output with
                // Index 1.
                Outputs[i].Buffer = bl.GetBuffer(DeviceBlockOutput.TOTAL_SIZE);
            }

            return true;
        }

        /// <summary>
        /// Serialises the block in the same order OnWrite reads it. Bytes produced here and fed
        /// back to OnWrite reproduce the same field values.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            bl.AddByte8(ControlKz);
            // The call is given RESERVED_SIZE, the same width OnWrite consumes, so the output
            // records that follow stay aligned with the parser.
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int i = 0; i < 8; i++)
            {
                // Each output's Buffer supplies its own record bytes, appended in index order
                // after the header.
                bl.AddBuffer(Outputs[i].Buffer);
            }

            return bl.Buffer;
        }

        /// <summary>
        /// Reacts to a device type change. The only effect is to turn off TechReaction support when
        /// TypDevice is M8_10. OnSetVerDevice assigns that flag in every branch, so the change
        /// lasts only until that method runs.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            if ((TypDevice == MirevelDeviceTyp.Mirag_M8_10))
            {
                IsTechReactionSupported = false;
            }
        }

        /// <summary>
        /// Derives the four capability flags from TypDevice and the device version, then rebuilds
        /// the tactic lists. Every branch assigns all four flags, so the result depends only on
        /// type and version, not on earlier values. The pattern IsVerKnown() &amp;&amp;
        /// IsVerBelow(a, b, c) turns a feature off only when a version is known and below that
        /// threshold, so an unknown version leaves the feature on.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            // Тактрика: "Пуск после нового события"
            for (int i = 0; i < 8; i++)
            {
                // Both options are hidden on all eight outputs before any per-device logic runs.
                // Nothing later in this method shows them again.
                Outputs[i].CommonDataBlock.ControlWhenActiveVisible = Visibility.Collapsed;
                Outputs[i].CommonDataBlock.RestartOnNewEventVisible = Visibility.Collapsed;
            }

            // M4_03 has three separate thresholds. Take a known version where IsVerBelow(1, 9, 99)
            // is false but IsVerBelow(1, 9, 101) is true: new tactics and ControlKz come out on,
            // OutSiren off, and TechReaction is always off.
            if (TypDevice == MirevelDeviceTyp.Mirag_M4_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 8, 97))
                {
                    // Disabling this removes MiragAlarm and the ActivateModeOn/ActivateModeOff
                    // pair from every list UpdateTacticItems builds.
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 9, 99))
                {
                    IsControlKzSupported = false;
                }
                else
                {
                    IsControlKzSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 9, 101))
                {
                    IsOutSirenSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                }

                // TechReaction is turned off for M4_03 regardless of version.
                IsTechReactionSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_03)
            {
                if (IsVerKnown() && IsVerBelow(1, 8, 97))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 9, 99))
                {
                    IsControlKzSupported = false;
                }
                else
                {
                    IsControlKzSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 9, 101))
                {
                    IsOutSirenSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                }

                IsTechReactionSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_11)
            {
                IsNewTacticItemsSupported = true;
                IsControlKzSupported = true;
                IsOutSirenSupported = true;
                IsTechReactionSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                if (IsVerKnown() && IsVerBelow(1, 3, 1))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 3, 4))
                {
                    IsControlKzSupported = false;
                }
                else
                {
                    IsControlKzSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 5, 1))
                {
                    IsOutSirenSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                }

                IsTechReactionSupported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 1, 3))
                {
                    IsOutSirenSupported = false;
                    IsTechReactionSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                    IsTechReactionSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 2, 5))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 3, 14))
                {
                    IsOutSirenSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 4, 1))
                {
                    IsTechReactionSupported = false;
                }
                else
                {
                    IsTechReactionSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
            {
                IsNewTacticItemsSupported = true;
                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 1, 1))
                {
                    IsOutSirenSupported = false;
                    IsTechReactionSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                    IsTechReactionSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_02)
            {
                if (IsVerKnown() && IsVerBelow(1, 3, 4))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 4, 3))
                {
                    IsOutSirenSupported = false;
                    IsTechReactionSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                    IsTechReactionSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                IsNewTacticItemsSupported = true;
                IsControlKzSupported = false;
                IsOutSirenSupported = true;
                IsTechReactionSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 1))
                {
                    IsNewTacticItemsSupported = false;
                }
                else
                {
                    IsNewTacticItemsSupported = true;
                }

                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 2, 3))
                {
                    IsOutSirenSupported = false;
                    IsTechReactionSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                    IsTechReactionSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                IsNewTacticItemsSupported = true;
                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(0, 0, 2))
                {
                    IsOutSirenSupported = false;
                    IsTechReactionSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                    IsTechReactionSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                IsNewTacticItemsSupported = true;
                IsControlKzSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 0, 5))
                {
                    IsOutSirenSupported = false;
                }
                else
                {
                    IsOutSirenSupported = true;
                }

                IsTechReactionSupported = false;
            }
            else
            {
                IsNewTacticItemsSupported = false;
                IsControlKzSupported = false;
                IsOutSirenSupported = false;
                IsTechReactionSupported = false;
            }

            // Runs last so the lists reflect the flags just computed.
            UpdateTacticItems();
        }

        /// <summary>
        /// Clears and refills the TacticItems text lists of the outputs a device type exposes,
        /// using Attributes.ToText on each tactic. Outputs outside the chosen branch keep their
        /// existing lists. In every list, IsNewTacticItemsSupported inserts MiragAlarm right after
        /// the first entry and the ActivateModeOn/ActivateModeOff pair later on.
        /// IsTechReactionSupported inserts TechReaction just before the closing Remote and Unknow
        /// entries.
        /// </summary>
        public void UpdateTacticItems()
        {
            // This group builds lists for four outputs, and each list opens with the tactic
            // OnFactory gives that output: Fire, Siren, Fault, then Lamp. Here the lists also
            // include Termostat and EmergencyChannel. With both flags on, the first output's list
            // has 12 entries; with both off it drops MiragAlarm, the two Activate entries and
            // TechReaction, leaving 8.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_01 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                // Clearing first makes repeated calls rebuild the list instead of appending
                // duplicates.
                Outputs[0].TacticItems.Clear();

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                // Placed directly after the leading Fire and Siren entries, so the list order
                // depends on this flag.
                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                // The on/off pair is only ever added together, and only under the new-tactics
                // flag.
                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                // Gated separately from the new tactics, so a device can have TechReaction without
                // MiragAlarm, or the reverse.
                if (IsTechReactionSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                // Remote and Unknow close every list this method builds, whatever the flags.
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // The second output's list starts with Siren, its factory tactic, and moves Fire
                // further down.
                Outputs[1].TacticItems.Clear();

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                if (IsTechReactionSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // The third output's list leads with Fault, and the remaining entries follow the
                // same gated order.
                Outputs[2].TacticItems.Clear();

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                if (IsTechReactionSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // The fourth output, with factory tactic Lamp, exists only in this group's lists.
                Outputs[3].TacticItems.Clear();

                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                if (IsTechReactionSupported)
                {
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                Outputs[0].TacticItems.Clear();

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                if (IsTechReactionSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // Same contents as the first list, reordered so Fault comes first.
                Outputs[1].TacticItems.Clear();

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                if (IsTechReactionSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // Same contents again, reordered so Lamp comes first.
                Outputs[2].TacticItems.Clear();

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.EmergencyChannel));

                if (IsTechReactionSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 || TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 || TypDevice == MirevelDeviceTyp.Mirag_M4_03 || TypDevice == MirevelDeviceTyp.Mirag_M8_03 || TypDevice == MirevelDeviceTyp.Mirag_M8_10 || TypDevice == MirevelDeviceTyp.Mirag_M8_11)
            {
                Outputs[0].TacticItems.Clear();

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                if (IsTechReactionSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // Reordered so Fault leads, and otherwise the same gated entries as the first
                // list.
                Outputs[1].TacticItems.Clear();

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                if (IsTechReactionSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // Reordered so Lamp leads, with the same gating as the two lists before it.
                Outputs[2].TacticItems.Clear();

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                if (IsTechReactionSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01)
            {
                Outputs[0].TacticItems.Clear();

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                Outputs[0].TacticItems.Clear();

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // The second output's list leads with Lamp, the tactic OnFactory gives it, then
                // Siren.
                Outputs[1].TacticItems.Clear();

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else
            {
                Outputs[0].TacticItems.Clear();

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // Starts with Fault, the second output's factory tactic in the default OnFactory
                // branch.
                Outputs[1].TacticItems.Clear();

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                // Starts with Lamp, the third output's factory tactic in the default OnFactory
                // branch.
                Outputs[2].TacticItems.Clear();

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));

                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }

                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
        }
    }
}
