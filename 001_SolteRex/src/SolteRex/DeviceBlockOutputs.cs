/*
 * Holds a device's output configuration: one control byte, a 14-byte reserved area and eight
 * output records, which it converts to and from a flat byte buffer in a fixed order. The
 * constructor builds the eight outputs once. The inherited hooks then reset them to per-model
 * defaults (OnFactory), decode a received buffer (OnWrite), encode the current state (OnRead) and
 * recompute four feature flags from the device model and firmware version (OnSetVerDevice).
 * UpdateTacticItems reads those flags as shared state to rebuild each output's list of selectable
 * tactic labels. OnFactory and OnSetVerDevice therefore both call it as their last step, after the
 * tactics and flags are settled.
 */
using System;

namespace SolteRex
{
    /// <summary>
    /// The constructor identifies this block to the base with DeviceBlockBaseTyp.Outputs.
    /// TypDevice, Version, IsVerKnown and IsVerBelow, used throughout, are inherited members.
    /// </summary>
    public class DeviceBlockOutputs : DeviceBlockBase
    {
        /// <summary>
        /// Length of the reserved area in the serialized block. OnWrite reads exactly this many
        /// bytes after the control byte, OnFactory allocates an array of this size, and OnRead
        /// writes the area bounded by the same number, so all three must agree.
        /// </summary>
        private const int RESERVED_SIZE = 14;

        /// <summary>
        /// Single byte stored right after the version byte in the buffer, and cleared to zero by
        /// OnFactory. IsControlKzSupported is computed in this class, but neither OnRead nor
        /// OnWrite consults it, so the byte is always read and written.
        /// </summary>
        private byte _controlKz;
        /// <summary>
        /// Carried through unchanged from OnWrite to OnRead, so a decoded block re-encodes with the
        /// same reserved content. A factory reset replaces it with zeros.
        /// </summary>
        private byte[] _reserved;

        /// <summary>
        /// Eight output records, created once in the constructor and then changed in place by
        /// OnFactory, OnWrite and UpdateTacticItems. Every loop here runs over indexes 0 to 7, so
        /// an array assigned through Outputs needs at least eight non-null entries.
        /// </summary>
        private DeviceBlockOutput[] _outputs;

        #region Properties

        public byte ControlKz
        {
            get { return _controlKz; }
            set { _controlKz = value; }
        }

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public DeviceBlockOutput[] Outputs
        {
            get { return _outputs; }
            set { _outputs = value; }
        }

        /// <summary>
        /// OnSetVerDevice derives these four flags from model and firmware version, and
        /// OnSetTypDevice also clears one for M8_10. UpdateTacticItems reads only
        /// IsNewTacticItemsSupported and IsTechReactionSupported. The other two are computed here
        /// and exposed for callers.
        /// </summary>
        public Boolean IsNewTacticItemsSupported { get; set; }
        public Boolean IsControlKzSupported { get; set; }
        public Boolean IsOutSirenSupported { get; set; }
        public Boolean IsTechReactionSupported { get; set; }

        #endregion Properties

        /// <summary>
        /// Builds the eight outputs with 1-based Index values, so Outputs[0].Index is 1 and
        /// Outputs[7].Index is 8, and turns every feature flag on. It neither applies model
        /// defaults nor calls UpdateTacticItems, so each output keeps what DeviceBlockOutput's own
        /// constructor gives it until OnFactory, OnWrite or OnSetVerDevice runs.
        /// </summary>
        public DeviceBlockOutputs()
            : base(DeviceBlockBaseTyp.Outputs)
        {
            // Zero-filled from the start, so OnRead has 14 reserved bytes to emit even before any
            // buffer has been decoded.
            Reserved = new byte[RESERVED_SIZE];
            Outputs = new DeviceBlockOutput[8];

            for (int i = 0; i < 8; i++)
            {
                DeviceBlockOutput dbo = new DeviceBlockOutput();

                dbo.Index = i + 1;
                Outputs[i] = dbo;
            }
                       
            // Full support is the starting assumption. OnSetVerDevice later resets these flags and
            // narrows them per model and version.
            IsNewTacticItemsSupported = true;
            IsControlKzSupported = true;
            IsOutSirenSupported = true;
            IsTechReactionSupported = true;
        }

        /// <summary>
        /// Restores defaults in three steps: it clears the control byte and reserved area, lets
        /// each output reset itself, then sets name, tactic, delay and the visibility of the
        /// control and invert settings for the outputs a model uses. Outputs that the chosen branch
        /// doesn't touch keep the values from DeviceBlockOutput.Factory. The branch is picked by
        /// TypDevice alone, so the model must be set before this runs. A model not listed gets the
        /// final else layout.
        /// </summary>
        protected override void OnFactory()
        {
            // The control byte becomes 0x00 and a new zero-filled array replaces any decoded
            // reserved content, so a factory block encodes these 15 bytes as zeros.
            ControlKz = 0x00;
            Reserved = new byte[RESERVED_SIZE];
            // Each output is reset first, so the per-model assignments below start from the
            // output's own defaults instead of values left by a previous buffer.
            for (int i = 0; i < 8; i++)
            {
                Outputs[i].Factory();
            }

            // A4_02, A8_01 and A8_03 get four outputs: Fire, Siren, Fault and Lamp, in that order.
            // The control setting is hidden on all four while invert stays visible. Only the first
            // two get a DelaySec of 300; the other two keep their Factory delay.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                Outputs[0].Name = "F";
                Outputs[0].Tactic = OutputTactic.Fire;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[0].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[1].Name = "R";
                Outputs[1].Tactic = OutputTactic.Siren;
                Outputs[1].DelaySec = 300;
                Outputs[1].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[1].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[2].Name = "D";
                Outputs[2].Tactic = OutputTactic.Fault;
                Outputs[2].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[2].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[3].Name = "L";
                Outputs[3].Tactic = OutputTactic.Lamp;
                Outputs[3].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[3].InvertVisible = System.Windows.Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                // M8_10 configures three outputs in the order Siren, Lamp, Fault, which differs
                // from the Siren, Fault, Lamp order of the fallback layout. The first two show the
                // control setting; the third, with the name string shown, hides it. No DelaySec is
                // set here, so all three keep their Factory value.
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[0].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[1].Name = "L";
                Outputs[1].Tactic = OutputTactic.Lamp;
                Outputs[1].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[1].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[2].Name = "Реле";
                Outputs[2].Tactic = OutputTactic.Fault;
                Outputs[2].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[2].InvertVisible = System.Windows.Visibility.Visible;                
            }
            else if (TypDevice == MirevelDeviceTyp.Stemax_SX)
            {
                // Stemax_SX configures six outputs. A Remote output comes first, then Siren
                // (DelaySec 300), Fault and Lamp, all with control and invert visible, then two
                // more Remote outputs with control hidden. UpdateTacticItems builds choice lists
                // only for the first four of these.
                Outputs[0].Name = "C";
                Outputs[0].Tactic = OutputTactic.Remote;
                Outputs[0].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[0].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[1].Name = "R";
                Outputs[1].Tactic = OutputTactic.Siren;
                Outputs[1].DelaySec = 300;
                Outputs[1].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[1].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[2].Name = "D";
                Outputs[2].Tactic = OutputTactic.Fault;
                Outputs[2].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[2].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[3].Name = "L";
                Outputs[3].Tactic = OutputTactic.Lamp;
                Outputs[3].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[3].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[4].Name = "Реле 1";
                Outputs[4].Tactic = OutputTactic.Remote;
                Outputs[4].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[4].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[5].Name = "Реле 2";
                Outputs[5].Tactic = OutputTactic.Remote;
                Outputs[5].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[5].InvertVisible = System.Windows.Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 || TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 || TypDevice == MirevelDeviceTyp.Mirag_A4_03)
            {
                // GE_RX4_01, GE_RX4_02, GE_X8_01 and A4_03 share a three-output layout: Siren with
                // DelaySec 300, then Fault and Lamp, all with control hidden. A4_03 shares these
                // defaults but has its own branch in UpdateTacticItems.
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[0].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[1].Name = "D";
                Outputs[1].Tactic = OutputTactic.Fault;
                Outputs[1].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[1].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[2].Name = "L";
                Outputs[2].Tactic = OutputTactic.Lamp;                
                Outputs[2].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[2].InvertVisible = System.Windows.Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01)
            {
                // GE_iX_01 has a single Remote output with DelaySec explicitly 0 and both control
                // and invert hidden. This matches its two-entry choice list in UpdateTacticItems.
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Remote;
                Outputs[0].DelaySec = 0;
                Outputs[0].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[0].InvertVisible = System.Windows.Visibility.Collapsed;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                // AX4_01 has two outputs, Siren with DelaySec 300 and Lamp, with control hidden
                // and invert visible on both.
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[0].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[1].Name = "L";
                Outputs[1].Tactic = OutputTactic.Lamp;
                Outputs[1].ControlVisible = System.Windows.Visibility.Collapsed;
                Outputs[1].InvertVisible = System.Windows.Visibility.Visible;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_DT_01 || TypDevice == MirevelDeviceTyp.Mirag_DT_02)
            {
                // DT_01 and DT_02 change only the tactics of the first two outputs; names, delays
                // and visibility stay at their Factory values. UpdateTacticItems has no branch of
                // its own for these models, so their choice lists come from its final else.
                Outputs[0].Tactic = OutputTactic.SibirMode;
                Outputs[1].Tactic = OutputTactic.SibirDoors;
            }
            else
            {
                // Fallback for every model not named above, M4_03 and M8_03 among them: Siren
                // (DelaySec 300), Fault and Lamp, with both control and invert visible.
                Outputs[0].Name = "R";
                Outputs[0].Tactic = OutputTactic.Siren;
                Outputs[0].DelaySec = 300;
                Outputs[0].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[0].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[1].Name = "D";
                Outputs[1].Tactic = OutputTactic.Fault;
                Outputs[1].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[1].InvertVisible = System.Windows.Visibility.Visible;

                Outputs[2].Name = "L";
                Outputs[2].Tactic = OutputTactic.Lamp;
                Outputs[2].ControlVisible = System.Windows.Visibility.Visible;
                Outputs[2].InvertVisible = System.Windows.Visibility.Visible;
            }

            // The choice lists are rebuilt after the tactics are set so they match the model. The
            // feature flags are not recomputed here, so they keep the values from the last
            // OnSetVerDevice or the constructor.
            UpdateTacticItems();
        }

        /// <summary>
        /// Decodes a block received from the device in a fixed order: version byte, control byte,
        /// 14 reserved bytes, then eight 24-byte output records. That is 1 + 1 + 14 + 8 × 24 = 208
        /// bytes in all. Each output receives its own 24-byte slice through its Buffer setter. The
        /// method returns true without checking the length of buffer itself.
        /// </summary>
        protected override Boolean OnWrite(byte[] buffer)
        {
            // The ByteList wraps the incoming bytes, and the Get calls below read consecutive
            // fields in the order they are made.
            ByteList bl = new ByteList(buffer);

            // The first byte goes to the inherited Version property, and OnRead writes it back in
            // the same leading position.
            Version = bl.GetByte8();

            ControlKz = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            // Outputs are filled in array order. Zero-based buffer bytes 16 to 39 go to Outputs[0]
            // (Index 1), and bytes 184 to 207 go to Outputs[7] (Index 8).
            for (int i = 0; i < 8; i++)
            {
                Outputs[i].Buffer = bl.GetBuffer(24);
            }

            return true;
        }

        /// <summary>
        /// Encodes the block in exactly the order OnWrite decodes it, so a buffer taken in by
        /// OnWrite comes back out with the same layout. The 208-byte total holds only if each
        /// output's Buffer is 24 bytes, because the output buffers are appended with plain
        /// AddBuffer and no length bound.
        /// </summary>
        protected override byte[] OnRead()
        {
            // A fresh ByteList collects the fields in append order, and its Buffer is the encoded
            // block returned at the end.
            ByteList bl = new ByteList();

            bl.AddByte8(Version);

            bl.AddByte8(ControlKz);
            // The reserved area is written through AddBufferLimited with RESERVED_SIZE, the same
            // count OnWrite consumes at this position.
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < 8; i++)
            {
                bl.AddBuffer(Outputs[i].Buffer);
            }

            return bl.Buffer;
        }

        /// <summary>
        /// Only M8_10 changes anything here: its tech reaction flag is cleared as soon as the model
        /// is set. The other flags, and the flags of every other model, stay as they are until
        /// OnSetVerDevice. Choice lists built earlier are not rebuilt by this method.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                IsTechReactionSupported = false;
            }
        }

        /// <summary>
        /// Recomputes all four flags from scratch, then rebuilds the choice lists. It first assumes
        /// full support, except tech reaction on M8_10, and that is also the result while the
        /// version is unknown. Once the version is known, each model either clears flags below its
        /// firmware thresholds or clears them outright, and a model not listed loses all four.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            // The reset to true matters because the flags persist between calls. Without it, a
            // flag cleared for an older firmware or another model would stay cleared after a newer
            // version is reported.
            IsNewTacticItemsSupported = true;
            IsControlKzSupported = true;
            IsOutSirenSupported = true;
            if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                IsTechReactionSupported = false;
            }
            else
            {
                IsTechReactionSupported = true;
            }

            // With no known version the defaults above stand. For example, a Stemax_SX or an
            // unlisted model keeps all four features until its version becomes known.
            if (IsVerKnown())
            {
                // M4_03 and M8_03 use identical rules. Each feature is cleared when IsVerBelow
                // returns true for its threshold: 1.8.97 for new tactic items, 1.9.99 for the
                // control byte and 1.9.101 for the siren output. Tech reaction is off for any
                // known version. For instance, if the 1.8.97 check is false but the other two are
                // true, only IsNewTacticItemsSupported stays on.
                if (TypDevice == MirevelDeviceTyp.Mirag_M4_03)
                {
                    if (IsVerBelow(1, 8, 97))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    if (IsVerBelow(1, 9, 99))
                    {
                        IsControlKzSupported = false;
                    }
                    if (IsVerBelow(1, 9, 101))
                    {
                        IsOutSirenSupported = false;
                    }
                    IsTechReactionSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_M8_03)
                {
                    if (IsVerBelow(1, 8, 97))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    if (IsVerBelow(1, 9, 99))
                    {
                        IsControlKzSupported = false;
                    }
                    if (IsVerBelow(1, 9, 101))
                    {
                        IsOutSirenSupported = false;
                    }
                    IsTechReactionSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_M8_10)
                {
                    // M8_10 uses thresholds of 1.3.1, 1.3.4 and 1.5.1 for the same three features.
                    // Tech reaction is cleared for any known version, which repeats the reset made
                    // above.
                    if (IsVerBelow(1, 3, 1))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    if (IsVerBelow(1, 3, 4))
                    {
                        IsControlKzSupported = false;
                    }
                    if (IsVerBelow(1, 5, 1))
                    {
                        IsOutSirenSupported = false;
                    }
                    IsTechReactionSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Stemax_SX)
                {
                    // Stemax_SX keeps the other three features at any known version and loses only
                    // tech reaction.
                    IsTechReactionSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
                {
                    // From GE_X8_01 through the final else, every branch clears the control byte
                    // outright once the version is known. In several of these branches a single
                    // threshold gates siren output and tech reaction together; here, a GE_X8_01
                    // below 1.1.3 loses both, while 1.0.1 gates new tactic items.
                    if (IsVerBelow(1, 0, 1))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    IsControlKzSupported = false;
                    if (IsVerBelow(1, 1, 3))
                    {
                        IsOutSirenSupported = false;
                        IsTechReactionSupported = false;
                    }
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
                {
                    // GE_RX4_01 is the only model whose tech reaction has a threshold of its own.
                    // The thresholds are 1.2.5 for new tactic items, 1.3.14 for the siren output
                    // and 1.4.1 for tech reaction.
                    if (IsVerBelow(1, 2, 5))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    IsControlKzSupported = false;
                    if (IsVerBelow(1, 3, 14))
                    {
                        IsOutSirenSupported = false;
                    }
                    if (IsVerBelow(1, 4, 1))
                    {
                        IsTechReactionSupported = false;
                    }
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
                {
                    // GE_RX4_02 keeps new tactic items at any known version and gates siren output
                    // and tech reaction together at 1.1.1.
                    IsNewTacticItemsSupported = true;
                    IsControlKzSupported = false;
                    if (IsVerBelow(1, 1, 1))
                    {
                        IsOutSirenSupported = false;
                        IsTechReactionSupported = false;
                    }
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_A4_02)
                {
                    // For A4_02, new tactic items are gated at 1.3.4, and siren output and tech
                    // reaction together at 1.4.3.
                    if (IsVerBelow(1, 3, 4))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    IsControlKzSupported = false;
                    if (IsVerBelow(1, 4, 3))
                    {
                        IsOutSirenSupported = false;
                        IsTechReactionSupported = false;
                    }
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_A4_03)
                {
                    // A4_03 loses only the control byte. The other three flags keep the true
                    // values set at the top of the method.
                    IsControlKzSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_A8_01)
                {
                    // For A8_01, new tactic items are gated at 1.1.1, and siren output and tech
                    // reaction together at 1.2.3.
                    if (IsVerBelow(1, 1, 1))
                    {
                        IsNewTacticItemsSupported = false;
                    }
                    IsControlKzSupported = false;
                    if (IsVerBelow(1, 2, 3))
                    {
                        IsOutSirenSupported = false;
                        IsTechReactionSupported = false;
                    }
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
                {
                    // A8_03 keeps new tactic items at any known version and gates siren output and
                    // tech reaction together at 0.0.2.
                    IsNewTacticItemsSupported = true;
                    IsControlKzSupported = false;
                    if (IsVerBelow(0, 0, 2))
                    {
                        IsOutSirenSupported = false;
                        IsTechReactionSupported = false;
                    }
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
                {
                    // For AX4_01, 1.0.5 gates only the siren output. Tech reaction is off at any
                    // known version, and the AX4_01 lists in UpdateTacticItems never offer it in
                    // any case.
                    IsNewTacticItemsSupported = true;
                    IsControlKzSupported = false;
                    if (IsVerBelow(1, 0, 5))
                    {
                        IsOutSirenSupported = false;
                    }
                    IsTechReactionSupported = false;
                }
                else
                {
                    // Any model not listed above, DT_01, DT_02 and GE_iX_01 among them, loses all
                    // four features once its version is known. Those that reach the final else of
                    // UpdateTacticItems then get only the base items; output 0, for example,
                    // offers just Siren, Fire, Remote and Unknow.
                    IsNewTacticItemsSupported = false;
                    IsControlKzSupported = false;
                    IsOutSirenSupported = false;
                    IsTechReactionSupported = false;
                }
            }

            // The choice lists depend on the flags just computed, so they are rebuilt here. Until
            // this runs, TacticItems reflect the previous flag values.
            UpdateTacticItems();
        }
        
        /// <summary>
        /// Rebuilds each output's list of tactic labels offered for selection, chosen by model. In
        /// most branches MiragAlarm, ActivateModeOn and ActivateModeOff appear only when
        /// IsNewTacticItemsSupported is set, and TechReaction only when IsTechReactionSupported is
        /// set. Each list is cleared before it is refilled, so repeated calls don't pile up
        /// duplicates. Entries are Attributes.ToText strings, not OutputTactic values. Outputs
        /// beyond those a branch names keep whatever TacticItems they already had.
        /// </summary>
        public void UpdateTacticItems()
        {
            // For A4_02, A8_01 and A8_03, each of the four lists is headed by the tactic OnFactory
            // gives that output (Fire, Siren, Fault, Lamp), and all of them offer Termostat and
            // EmergencyChannel. With both flags on, output 0 offers 12 labels: Fire, Siren,
            // MiragAlarm, Fault, Lamp, Termostat, ActivateModeOn, ActivateModeOff,
            // EmergencyChannel, TechReaction, Remote, Unknow. With both flags off, it offers 8.
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02 || TypDevice == MirevelDeviceTyp.Mirag_A8_01 || TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                Outputs[0].TacticItems.Clear();
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
                if (IsNewTacticItemsSupported)
                {
                    Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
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
                // Unknow closes every list built in this method, and Remote comes just before it
                // in every list except the first Stemax_SX one, which starts with Remote.
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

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
                // A4_03 uses three lists headed Siren, Fault and Lamp, matching its OnFactory
                // layout. Like the A4_02 group, it still offers Termostat and EmergencyChannel,
                // and Fire is offered but heads no list.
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
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 || TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 || TypDevice == MirevelDeviceTyp.Mirag_M4_03 || TypDevice == MirevelDeviceTyp.Mirag_M8_03 || TypDevice == MirevelDeviceTyp.Mirag_M8_10)
            {
                // GE_RX4_01, GE_RX4_02, GE_X8_01, M4_03, M8_03 and M8_10 share three lists headed
                // Siren, Fault and Lamp, without Termostat or EmergencyChannel. With both flags
                // off, output 0 offers Siren, Fault, Lamp, Fire, Remote and Unknow.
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
            else if (TypDevice == MirevelDeviceTyp.Stemax_SX)
            {
                // For Stemax_SX, the lists for outputs 0 and 1 ignore both flags: they always
                // include MiragAlarm and the two ActivateMode items and never TechReaction.
                // Outputs 2 and 3 follow the flags like the other models. Outputs 4 and 5,
                // configured in OnFactory, get no list here.
                Outputs[0].TacticItems.Clear();
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[1].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));

                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
                if (IsNewTacticItemsSupported)
                {
                    Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }
                Outputs[2].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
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

                Outputs[3].TacticItems.Clear();
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Lamp));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
                if (IsNewTacticItemsSupported)
                {
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.MiragAlarm));
                }
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Fault));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
                if (IsNewTacticItemsSupported)
                {
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOn));
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.ActivateModeOff));
                }
                if (IsTechReactionSupported)
                {
                    Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.TechReaction));
                }
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[3].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01)
            {
                // GE_iX_01 offers only Remote and Unknow on its single output, whatever the flags
                // say.
                Outputs[0].TacticItems.Clear();
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                Outputs[0].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
            {
                // For AX4_01, the two lists are headed Siren and Lamp, matching OnFactory. Neither
                // offers Fire, Termostat, EmergencyChannel or TechReaction.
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
                // Every model without a branch above, DT_01 and DT_02 included, gets three short
                // lists headed Siren, Fault and Lamp. Each list offers only its own head tactic,
                // MiragAlarm, Fire, the two ActivateMode items, Remote and Unknow. So output 0
                // here never offers Fault or Lamp, and TechReaction is never offered whatever its
                // flag says.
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
