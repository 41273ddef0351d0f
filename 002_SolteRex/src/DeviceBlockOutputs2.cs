/*
 * Holds the outputs configuration block of a device: a version byte, a 16-bit control period, 29
 * reserved bytes and one fixed-size sub-buffer per output, and converts it to and from raw bytes.
 * OnSetTypDevice sizes the output list from the device type, and the same type selects OnFactory's
 * per-output defaults and the choice lists that UpdateTacticItems builds. OnSetVerDevice turns the
 * device type and version into six feature flags, which UpdateTacticItems then uses to show or
 * hide per-output controls and to add optional tactic entries. OnFactory and UpdateTacticItems
 * address outputs by fixed index, and OnWrite reads one sub-buffer per existing output, so the
 * list has to be sized for the current type before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Passes DeviceBlockBaseTyp.Outputs2 to the base constructor and overrides the base hooks
    /// OnFactory, OnWrite, OnRead, OnSetTypDevice and OnSetVerDevice. The six Is...Supported flags
    /// are plain auto-properties with no change notification in this class, so anything derived
    /// from them stays stale until UpdateTacticItems is called again.
    /// </summary>
    public class DeviceBlockOutputs2 : DeviceBlockBase
    {
        #region Consts

        /// <summary>
        /// Number of reserved bytes between the control period and the first output sub-buffer in
        /// the raw block. OnWrite takes exactly this many, and OnRead passes the same value as the
        /// limit to AddBufferLimited, so changing it shifts the offset of every output sub-buffer
        /// in the byte layout.
        /// </summary>
        private const int RESERVED_SIZE = 29;

        #endregion

        #region Private fields
        
        //buffer
        private byte[] _reserved;
        /// <summary>
        /// Per-output settings objects in position order, where position 0 is the first sub-buffer
        /// in the raw block. OnSetTypDevice grows and shrinks this list, and its Count sets how
        /// many sub-buffers OnWrite reads and OnRead writes.
        /// </summary>
        private List<DeviceBlockOutput2> _outputs;
        /// <summary>
        /// Serialized as a little-endian 16-bit value right after the version byte; the constructor
        /// and OnFactory both set it to 6.
        /// </summary>
        private UInt16 _ctrlPeriod;

        #endregion

        #region Public properties

        /// <summary>
        /// Raw reserved bytes, held so that a block taken from the device can be written back with
        /// the same content. The setter keeps whatever array it is given; OnFactory replaces it
        /// with a new zero-filled 29-byte array and OnWrite with the slice taken from the parsed
        /// buffer.
        /// </summary>
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        /// <summary>
        /// The setter swaps the whole list without resizing it or refreshing tactic lists, so a
        /// replacement must already hold the count that the current device type expects, or the
        /// fixed-index code in OnFactory and UpdateTacticItems reads past its end.
        /// </summary>
        public List<DeviceBlockOutput2> Outputs
        {
            get { return _outputs; }
            set { _outputs = value; }
        }

        /// <summary>
        /// Control period exchanged with the device; no range check is made here beyond the 0 to
        /// 65535 limits of UInt16.
        /// </summary>
        public UInt16 CtrlPeriod
        {
            get { return _ctrlPeriod; }
            set { _ctrlPeriod = value; }
        }

        /// <summary>
        /// Set by OnSetVerDevice from type and version; when true, the UpdateTacticItems branches
        /// that test it add the LockGuard entry to each output's choice list.
        /// </summary>
        public bool IsLockGuardSupported
        {
            get;
            set;
        }

        /// <summary>
        /// When true, UpdateTacticItems shows ControlWhenActiveVisible on every output, after which
        /// a few branches collapse it again on specific outputs regardless of this flag.
        /// </summary>
        public bool IsControlWhenActiveSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Drives RestartOnNewEventVisible on every output in UpdateTacticItems; no branch
        /// overrides that value afterwards.
        /// </summary>
        public bool IsRestartOnNewEventSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Gates the OnlineStateAlarm entry in the branches of UpdateTacticItems that test it;
        /// OnSetVerDevice is the only member of this class that sets it true.
        /// </summary>
        public bool IsOnlineStateAlarmSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Gates the RelayFault entry in the branches of UpdateTacticItems that check it.
        /// </summary>
        public bool IsRelayFaultSupported
        {
            get;
            set;
        }

        /// <summary>
        /// Gates the Termostat2 entry; it is separate from the Termostat entry, which one branch
        /// pair adds with no flag test at all.
        /// </summary>
        public bool IsTermostat2Supported
        {
            get;
            set;
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Starts with zero outputs, so no output can be addressed until OnSetTypDevice adds
        /// entries. All feature flags start false, so until OnSetVerDevice runs every optional
        /// tactic entry is left out and both conditional controls are collapsed.
        /// </summary>
        public DeviceBlockOutputs2()
            :base(DeviceBlockBaseTyp.Outputs2)
        {
            // Zero-filled reserved area, the same state OnFactory resets to.
            Reserved = new byte[RESERVED_SIZE];
            Outputs = new List<DeviceBlockOutput2>();
            // Same default period that OnFactory restores.
            CtrlPeriod = 6;

            IsLockGuardSupported = false;
            IsControlWhenActiveSupported = false;
            IsRestartOnNewEventSupported = false;
            IsOnlineStateAlarmSupported = false;
            IsRelayFaultSupported = false;
            IsTermostat2Supported = false;
        }        

        #endregion

        #region Protected functions

        /// <summary>
        /// Resets the block to per-type defaults in four steps: restore the shared fields, call
        /// Factory on every existing output with two per-type adjustments, overwrite names, tactics
        /// and visibility by fixed index for the current type, then rebuild the choice lists. The
        /// fixed indexes assume OnSetTypDevice already sized Outputs for the same type; for example
        /// the seven-output branch writes Outputs[6], and with fewer entries the List indexer
        /// throws ArgumentOutOfRangeException. A type matched by no branch keeps only the Factory
        /// results.
        /// </summary>
        protected override void OnFactory()
        {
            //default fill
            Reserved = new byte[RESERVED_SIZE];
            CtrlPeriod = 6;

            // Covers whatever outputs exist, so for a type with zero outputs this loop and the
            // rest of the method touch no output.
            for (int i = 0; i < Outputs.Count; ++i)
            {
                // Factory runs before the type-specific assignments that follow, so those are
                // applied on top of the output's own defaults instead of being wiped by it.
                Outputs[i].Factory();

                // Every output of the six types tested here gets TermoIndex 1 right after Factory;
                // the per-type branches further down do not assign TermoIndex directly.
                if (TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                    TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
                    TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                    TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                    TypDevice == MirevelDeviceTyp.STEMAX_MX840 ||
                    TypDevice == MirevelDeviceTyp.STEMAX_TX440)
                {
                    Outputs[i].TermoIndex = 1;
                }

                // IsTelemExSupported is set on every output of these three types; for any other
                // type it keeps whatever Factory left.
                if (TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                    TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                    TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                {
                    // Set per output rather than once on the block, since each DeviceBlockOutput2
                    // carries its own copy of this flag.
                    Outputs[i].IsTelemExSupported = true;
                }
            }

            //STEMAX_SX400
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX400)
            {
                //out 1
                Outputs[0].Name = "L";
                // Two-output layout with Lamp on position 0 and Siren on position 1;
                // ControlShortVisible is not assigned in this branch, so it keeps the value from
                // Factory or ApplyTactic.
                Outputs[0].ApplyTactic(OutputTactic.Lamp);
                // Visibility values are the WPF enum, so Collapsed hides the control and removes
                // it from layout rather than just making it invisible.
                Outputs[0].ControlBreakVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "R";
                Outputs[1].ApplyTactic(OutputTactic.Siren);
                // Set after ApplyTactic, so 300 * 1000 = 300000 replaces any WorkTime the Siren
                // tactic assigned; every output named "R" in this method gets this same value.
                Outputs[1].WorkTime = 300 * 1000;
                Outputs[1].ControlBreakVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible; 
            }
            //STEMAX_SX410, STEMAX_SX510, Mirag_S4, LiviSmartHub, LiviSmartHub4G, Mirag_A4_04, Mirag_M8_04
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_SX510 ||
                     TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                     TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                     TypDevice == MirevelDeviceTyp.LiviSmartHub4G ||
                     TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                     TypDevice == MirevelDeviceTyp.Mirag_M8_04)
            {
                #region STEMAX_SX410, STEMAX_SX510

                //out 1
                Outputs[0].Name = "R";
                // Shared three-output layout for the seven types in this condition: Siren on
                // position 0, Fault on 1, Lamp on 2. One of these types is also in the TermoIndex
                // check and another in the IsTelemExSupported check above, so those per-output
                // values still differ between them.
                Outputs[0].ApplyTactic(OutputTactic.Siren);
                Outputs[0].WorkTime = 300 * 1000;
                Outputs[0].ControlBreakVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "D";
                // Only the Siren outputs get an explicit WorkTime; Fault and Lamp outputs keep the
                // WorkTime that Factory and ApplyTactic left.
                Outputs[1].ApplyTactic(OutputTactic.Fault);
                Outputs[1].ControlBreakVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;

                //out 3
                Outputs[2].Name = "L";
                Outputs[2].ApplyTactic(OutputTactic.Lamp);
                Outputs[2].ControlBreakVisible = Visibility.Collapsed;
                Outputs[2].InvertVisible = Visibility.Visible;

                #endregion
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                     TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                #region Mirag_A8_04, Mirag_A8_05

                //out 1
                Outputs[0].Name = "F";
                // Four-output layout with two Siren outputs, told apart only by the siren flags
                // assigned here. Those flags are written after ApplyTactic, so they override
                // whatever values the tactic set.
                Outputs[0].ApplyTactic(OutputTactic.Siren);
                Outputs[0].ControlBreakVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;
                // Position 0 ends with only IsSirenFire true, while position 1 ends with only
                // IsSirenGuard true; suppress and link are false on both.
                Outputs[0].IsSirenGuard = false;
                Outputs[0].IsSirenFire = true;
                Outputs[0].IsSirenSuppress = false;
                Outputs[0].IsSirenLink = false;

                //out 2
                Outputs[1].Name = "R";
                Outputs[1].ApplyTactic(OutputTactic.Siren);
                Outputs[1].WorkTime = 300 * 1000;
                Outputs[1].ControlBreakVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;
                // Of the two Siren outputs only this one gets the 300000 WorkTime; position 0
                // keeps the WorkTime set by ApplyTactic.
                Outputs[1].IsSirenGuard = true;
                Outputs[1].IsSirenFire = false;
                Outputs[1].IsSirenSuppress = false;
                Outputs[1].IsSirenLink = false;

                //out 3
                Outputs[2].Name = "D";
                Outputs[2].ApplyTactic(OutputTactic.Fault);
                Outputs[2].ControlBreakVisible = Visibility.Collapsed;
                Outputs[2].InvertVisible = Visibility.Visible;

                //out 4
                Outputs[3].Name = "L";
                Outputs[3].ApplyTactic(OutputTactic.Lamp);
                Outputs[3].ControlBreakVisible = Visibility.Collapsed;
                Outputs[3].InvertVisible = Visibility.Visible;

                #endregion
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                #region STEMAX_SX810, STEMAX_SX812, STEMAX_SX820

                //out 1
                Outputs[0].Name = "C";
                // Four-output layout that starts with TechReaction on position 0; positions 1 to 3
                // repeat the Siren, Fault and Lamp assignments used on the same positions in the
                // four-output branch above.
                Outputs[0].ApplyTactic(OutputTactic.TechReaction);
                Outputs[0].ControlBreakVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "R";
                Outputs[1].ApplyTactic(OutputTactic.Siren);
                Outputs[1].WorkTime = 300 * 1000;
                Outputs[1].ControlBreakVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;

                //out 3
                Outputs[2].Name = "D";
                Outputs[2].ApplyTactic(OutputTactic.Fault);
                Outputs[2].ControlBreakVisible = Visibility.Collapsed;
                Outputs[2].InvertVisible = Visibility.Visible;

                //out 4
                Outputs[3].Name = "L";
                Outputs[3].ApplyTactic(OutputTactic.Lamp);
                Outputs[3].ControlBreakVisible = Visibility.Collapsed;
                Outputs[3].InvertVisible = Visibility.Visible;

                #endregion
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                #region STEMAX_MX810, STEMAX_MX820, STEMAX_MX840

                //out 1
                Outputs[0].Name = "F";
                // Six-output layout: four wired outputs with break and short control switched on
                // and visible, followed by two UserReaction outputs driven by event codes. Unlike
                // the earlier branches, ControlBreak and ControlShort are set to 1 here, not just
                // made visible.
                Outputs[0].ApplyTactic(OutputTactic.Fire);
                // Assigned after ApplyTactic, so these values win over any ControlBreak or
                // ControlShort the Fire tactic set.
                Outputs[0].ControlBreak = 1;
                Outputs[0].ControlShort = 1;
                Outputs[0].ControlBreakVisible = Visibility.Visible;
                Outputs[0].ControlShortVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "R";
                Outputs[1].ApplyTactic(OutputTactic.Siren);
                Outputs[1].WorkTime = 300 * 1000;
                Outputs[1].ControlBreak = 1;
                Outputs[1].ControlShort = 1;
                Outputs[1].ControlBreakVisible = Visibility.Visible;
                Outputs[1].ControlShortVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                //out 3
                Outputs[2].Name = "D";
                Outputs[2].ApplyTactic(OutputTactic.Fault);
                Outputs[2].ControlBreak = 1;
                Outputs[2].ControlShort = 1;
                Outputs[2].ControlBreakVisible = Visibility.Visible;
                Outputs[2].ControlShortVisible = Visibility.Visible;
                Outputs[2].InvertVisible = Visibility.Visible;

                //out 4
                Outputs[3].Name = "L";
                Outputs[3].ApplyTactic(OutputTactic.Lamp);
                Outputs[3].ControlBreak = 1;
                Outputs[3].ControlShort = 1;
                Outputs[3].ControlBreakVisible = Visibility.Visible;
                Outputs[3].ControlShortVisible = Visibility.Visible;
                Outputs[3].InvertVisible = Visibility.Visible;

                //out 5
                Outputs[4].Name = "P1";
                // UserReaction output whose switching comes from event code tables. Only the
                // listed slots are written and the rest keep what Factory and ApplyTactic left;
                // every output named "P1" in this method gets exactly these codes.
                Outputs[4].ApplyTactic(OutputTactic.UserReaction);
                // Writing slot 0 of EvActivation, EvDeactivation and slots 0 to 2 of
                // EvDeactivationAlways requires those collections on DeviceBlockOutput2 to already
                // hold at least that many slots.
                Outputs[4].EvActivation[0] = 949;
                Outputs[4].EvDeactivation[0] = 951;
                Outputs[4].EvDeactivationAlways[0] = 778;
                Outputs[4].EvDeactivationAlways[1] = 896;
                Outputs[4].EvDeactivationAlways[2] = 897;
                Outputs[4].InvertVisible = Visibility.Visible;

                //out 6
                Outputs[5].Name = "P2";
                // The "P2" pattern uses five activation codes, two deactivation codes and one
                // always-deactivation code; the same set recurs on every output named "P2" in this
                // method, so a change to one copy has to be matched in the others to keep the
                // types consistent.
                Outputs[5].ApplyTactic(OutputTactic.UserReaction);
                Outputs[5].EvActivation[0] = 914;
                Outputs[5].EvActivation[1] = 915;
                Outputs[5].EvActivation[2] = 908;
                Outputs[5].EvActivation[3] = 909;
                Outputs[5].EvActivation[4] = 918;
                Outputs[5].EvDeactivation[0] = 920;
                Outputs[5].EvDeactivation[1] = 910;
                Outputs[5].EvDeactivationAlways[0] = 896;
                Outputs[5].InvertVisible = Visibility.Visible;

                #endregion
            }
            //STEMAX_TX440
            else if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
            {
                #region STEMAX_TX440

                //out 1
                Outputs[0].Name = "R";
                // Three-output layout where positions 0 and 1 get break and short control switched
                // on and visible, and position 2 carries the OnlineStateAlarm tactic with only the
                // invert control made visible.
                Outputs[0].ApplyTactic(OutputTactic.Siren);
                Outputs[0].WorkTime = 300 * 1000;
                Outputs[0].ControlBreak = 1;
                Outputs[0].ControlShort = 1;
                Outputs[0].ControlBreakVisible = Visibility.Visible;
                Outputs[0].ControlShortVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "L";
                Outputs[1].ApplyTactic(OutputTactic.Lamp);
                Outputs[1].ControlBreak = 1;
                Outputs[1].ControlShort = 1;
                Outputs[1].ControlBreakVisible = Visibility.Visible;
                Outputs[1].ControlShortVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                //out 3
                Outputs[2].Name = "Авария ЛС";
                // OnlineStateAlarm is applied as the default even though its choice entry in
                // UpdateTacticItems depends on IsOnlineStateAlarmSupported; for this type
                // OnSetVerDevice sets that flag true in every case.
                Outputs[2].ApplyTactic(OutputTactic.OnlineStateAlarm);
                Outputs[2].InvertVisible = Visibility.Visible;

                #endregion
            }
            //STEMAX_ESP
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
            {
                #region STEMAX_ESP

                //out 1
                Outputs[0].Name = "F";
                // Five-output layout: the first three outputs of the six-output layout (Fire,
                // Siren, Fault) followed by the "P1" and "P2" UserReaction outputs, with no Lamp
                // output.
                Outputs[0].ApplyTactic(OutputTactic.Fire);
                Outputs[0].ControlBreak = 1;
                Outputs[0].ControlShort = 1;
                Outputs[0].ControlBreakVisible = Visibility.Visible;
                Outputs[0].ControlShortVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "R";
                Outputs[1].ApplyTactic(OutputTactic.Siren);
                Outputs[1].WorkTime = 300 * 1000;
                Outputs[1].ControlBreak = 1;
                Outputs[1].ControlShort = 1;
                Outputs[1].ControlBreakVisible = Visibility.Visible;
                Outputs[1].ControlShortVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                //out 3
                Outputs[2].Name = "D";
                Outputs[2].ApplyTactic(OutputTactic.Fault);
                Outputs[2].ControlBreak = 1;
                Outputs[2].ControlShort = 1;
                Outputs[2].ControlBreakVisible = Visibility.Visible;
                Outputs[2].ControlShortVisible = Visibility.Visible;
                Outputs[2].InvertVisible = Visibility.Visible;

                //out 4
                Outputs[3].Name = "P1";
                // The "P1" output sits on position 3 here instead of 4, because this layout has no
                // Lamp output before it.
                Outputs[3].ApplyTactic(OutputTactic.UserReaction);
                Outputs[3].EvActivation[0] = 949;
                Outputs[3].EvDeactivation[0] = 951;
                Outputs[3].EvDeactivationAlways[0] = 778;
                Outputs[3].EvDeactivationAlways[1] = 896;
                Outputs[3].EvDeactivationAlways[2] = 897;
                Outputs[3].InvertVisible = Visibility.Visible;

                //out 5
                Outputs[4].Name = "P2";
                Outputs[4].ApplyTactic(OutputTactic.UserReaction);
                Outputs[4].EvActivation[0] = 914;
                Outputs[4].EvActivation[1] = 915;
                Outputs[4].EvActivation[2] = 908;
                Outputs[4].EvActivation[3] = 909;
                Outputs[4].EvActivation[4] = 918;
                Outputs[4].EvDeactivation[0] = 920;
                Outputs[4].EvDeactivation[1] = 910;
                Outputs[4].EvDeactivationAlways[0] = 896;
                Outputs[4].InvertVisible = Visibility.Visible;

                #endregion
            }
            //STEMAX_FX810, STEMAX_FX410, STEMAX_FX210
            else if (TypDevice == MirevelDeviceTyp.STEMAX_FX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX410 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX210)
            {
                #region STEMAX_FX810

                //out 1
                Outputs[0].Name = "F";
                // Seven-output layout. Positions 0, 1 and 3 make the break and short controls
                // visible without setting ControlBreak or ControlShort, so those keep the values
                // Factory and ApplyTactic left; position 2 sets them explicitly.
                Outputs[0].ApplyTactic(OutputTactic.Fire);
                Outputs[0].ControlBreakVisible = Visibility.Visible;
                Outputs[0].ControlShortVisible = Visibility.Visible;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "R";
                Outputs[1].ApplyTactic(OutputTactic.Siren);
                Outputs[1].WorkTime = 300 * 1000;
                Outputs[1].ControlBreakVisible = Visibility.Visible;
                Outputs[1].ControlShortVisible = Visibility.Visible;
                Outputs[1].InvertVisible = Visibility.Visible;

                //out 3
                Outputs[2].Name = "D";
                // Position 2 is named "D" and configured as a UserReaction output with the same
                // event codes as "P1", then given WorkMode, ControlBreak, ControlShort, Invert and
                // ControlWhenActive of 1. These assignments follow ApplyTactic, so they take
                // precedence over it.
                Outputs[2].ApplyTactic(OutputTactic.UserReaction);

                Outputs[2].EvActivation[0] = 949;
                Outputs[2].EvDeactivation[0] = 951;
                Outputs[2].EvDeactivationAlways[0] = 778;
                Outputs[2].EvDeactivationAlways[1] = 896;
                Outputs[2].EvDeactivationAlways[2] = 897;

                Outputs[2].WorkMode = 1;
                Outputs[2].ControlBreak = 1;
                Outputs[2].ControlShort = 1;
                Outputs[2].Invert = 1;
                // The stored ControlWhenActive value is independent of UI state; UpdateTacticItems
                // only decides whether its control is visible, from IsControlWhenActiveSupported.
                Outputs[2].ControlWhenActive = 1;
                Outputs[2].ControlBreakVisible = Visibility.Visible;
                Outputs[2].ControlShortVisible = Visibility.Visible;
                Outputs[2].InvertVisible = Visibility.Visible;

                //out 4
                Outputs[3].Name = "L";
                Outputs[3].ApplyTactic(OutputTactic.Lamp);
                Outputs[3].ControlBreakVisible = Visibility.Visible;
                Outputs[3].ControlShortVisible = Visibility.Visible;
                Outputs[3].InvertVisible = Visibility.Visible;

                //out 5
                Outputs[4].Name = "P1";
                Outputs[4].ApplyTactic(OutputTactic.UserReaction);
                Outputs[4].EvActivation[0] = 949;
                Outputs[4].EvDeactivation[0] = 951;
                Outputs[4].EvDeactivationAlways[0] = 778;
                Outputs[4].EvDeactivationAlways[1] = 896;
                Outputs[4].EvDeactivationAlways[2] = 897;
                Outputs[4].InvertVisible = Visibility.Visible;

                //out 6
                Outputs[5].Name = "P2";
                Outputs[5].ApplyTactic(OutputTactic.UserReaction);
                Outputs[5].EvActivation[0] = 914;
                Outputs[5].EvActivation[1] = 915;
                Outputs[5].EvActivation[2] = 908;
                Outputs[5].EvActivation[3] = 909;
                Outputs[5].EvActivation[4] = 918;
                Outputs[5].EvDeactivation[0] = 920;
                Outputs[5].EvDeactivation[1] = 910;
                Outputs[5].EvDeactivationAlways[0] = 896;
                Outputs[5].InvertVisible = Visibility.Visible;

                //out 7
                Outputs[6].Name = "P3";
                Outputs[6].ApplyTactic(OutputTactic.UserReaction);
                // The "P3" tables fill activation slots 0 to 7, deactivation slots 0 to 5 and
                // always-deactivation slots 0 to 2, so DeviceBlockOutput2 must provide at least 8,
                // 6 and 3 writable slots or these assignments throw.
                Outputs[6].EvActivation[0] = 884;
                Outputs[6].EvActivation[1] = 885;
                Outputs[6].EvActivation[2] = 886;
                Outputs[6].EvActivation[3] = 966;
                Outputs[6].EvActivation[4] = 931;
                Outputs[6].EvActivation[5] = 976;
                Outputs[6].EvActivation[6] = 978;
                Outputs[6].EvActivation[7] = 980;
                Outputs[6].EvDeactivation[0] = 919;
                Outputs[6].EvDeactivation[1] = 967;
                Outputs[6].EvDeactivation[2] = 932;
                Outputs[6].EvDeactivation[3] = 977;
                Outputs[6].EvDeactivation[4] = 979;
                Outputs[6].EvDeactivation[5] = 981;
                Outputs[6].EvDeactivationAlways[0] = 778;
                Outputs[6].EvDeactivationAlways[1] = 897;
                Outputs[6].EvDeactivationAlways[2] = 896;
                Outputs[6].InvertVisible = Visibility.Visible;

                #endregion
            }
            //STEMAX_RX410
            else if (TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                #region STEMAX_RX410

                //out 1
                Outputs[0].Name = "R";
                // Two-output layout with Siren first and Lamp second, the reverse order of the
                // other two-output branch at the top of this chain.
                Outputs[0].ApplyTactic(OutputTactic.Siren);
                Outputs[0].WorkTime = 300 * 1000;
                Outputs[0].ControlBreakVisible = Visibility.Collapsed;
                Outputs[0].InvertVisible = Visibility.Visible;

                //out 2
                Outputs[1].Name = "L";
                Outputs[1].ApplyTactic(OutputTactic.Lamp);
                Outputs[1].ControlBreakVisible = Visibility.Collapsed;
                Outputs[1].InvertVisible = Visibility.Visible;

                #endregion
            }

            // Rebuilds the choice lists and visibility after the defaults change, because the
            // template-name entry is derived from each output's current settings.
            UpdateTacticItems();
        }

        /// <summary>
        /// Parses a raw block in fixed order: one version byte, a little-endian 16-bit control
        /// period, RESERVED_SIZE reserved bytes, then DeviceBlockOutput2.TOTAL_SIZE bytes per
        /// output. The number of outputs read is the current Outputs.Count, so the expected length
        /// is 1 + 2 + 29 + Count * TOTAL_SIZE, for example 32 + 4 * TOTAL_SIZE for a four-output
        /// type. Returns true whenever the reads finish without an exception.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            // ByteList wraps the incoming buffer and successive Get calls take consecutive pieces
            // of it, so the order of the calls below is the byte order of the block.
            ByteList bl = new ByteList(buffer);

            // Version lives on the base class; OnRead writes it back first.
            Version = bl.GetByte8();
            // Little-endian, so the bytes 0x06 0x00 decode to a period of 6.
            CtrlPeriod = bl.GetByte16(Endianess.Little);
            // Taken as one opaque slice so OnRead can emit it back unchanged.
            Reserved = bl.GetBuffer(RESERVED_SIZE);
            for (int i = 0; i < Outputs.Count; ++i)
            {
                // Each output gets its own TOTAL_SIZE slice in list order through its Buffer
                // property: output 1 starts at byte offset 32, output 2 at 32 + TOTAL_SIZE, and so
                // on.
                Outputs[i].Buffer = bl.GetBuffer(DeviceBlockOutput2.TOTAL_SIZE);
            }

            // No other outcome is reported; any problem reading the buffer can only surface as an
            // exception from ByteList.
            return true;
        }

        /// <summary>
        /// Serializes in exactly the order OnWrite parses: version, little-endian period, reserved
        /// area, then each output's Buffer in list order. The output part comes from each
        /// DeviceBlockOutput2 rather than from fields here, so the total length depends on what
        /// those Buffer getters return.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList bl = new ByteList();

            bl.AddByte8(Version);
            // A period of 6 is written as 0x06 followed by 0x00.
            bl.AddByte16(CtrlPeriod, Endianess.Little);
            // AddBufferLimited is given RESERVED_SIZE as its limit, tying this section to the 29
            // bytes OnWrite expects at this point.
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int i = 0; i < Outputs.Count; ++i)
            {
                // Outputs are appended in list order, the same order OnWrite hands out slices, so
                // a block read back with the same output count lines up with its positions.
                bl.AddBuffer(Outputs[i].Buffer);
            }
            
            return bl.Buffer;
        }

        /// <summary>
        /// Resizes Outputs to the count for the current device type while keeping existing entries,
        /// so outputs that remain keep their settings across a type change. Counts are 2, 3, 4, 5,
        /// 6 or 7 per group, and any type not listed gets 0, which empties the list. New entries
        /// are fresh DeviceBlockOutput2 objects that are not passed through Factory or
        /// UpdateTacticItems here.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            // Stays 0 for a type in none of the groups below, so the add loop adds nothing and
            // every existing output is removed.
            int sizeOutputs = 0;

            if (TypDevice == MirevelDeviceTyp.STEMAX_SX400 ||
                TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                // Each count here must equal the number of positions that the matching branches of
                // OnFactory and UpdateTacticItems write; for this group those branches use
                // positions 0 and 1.
                sizeOutputs = 2;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX510 ||
                TypDevice == MirevelDeviceTyp.STEMAX_TX440 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub4G ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_M8_04)
            {
                // Three positions, matching the three-output branches in OnFactory and
                // UpdateTacticItems; changing this count without changing those branches breaks
                // their fixed indexes.
                sizeOutputs = 3;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_SX820 ||
                     TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                     TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                // Four positions, matching the branches that write Outputs[0] to Outputs[3] for
                // these five types.
                sizeOutputs = 4;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                // Six positions, matching the six-output branches that write Outputs[0] to
                // Outputs[5].
                sizeOutputs = 6;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
            {
                // Five positions, one fewer than the six-output group, matching the layout without
                // a Lamp output.
                sizeOutputs = 5;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_FX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX410 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX210)
            {
                // Seven positions, the largest count here; the "P3" output on position 6 exists
                // only for this group.
                sizeOutputs = 7;
            }

            // Declared outside the add loop because its final value, equal to sizeOutputs, is
            // where the delete scan starts.
            int i = 0;
            
            //Add
            for (; i < sizeOutputs; ++i)
            {
                // Adds only positions past the end of the list and leaves existing positions
                // untouched; growing from 3 to 6 adds outputs with Index 4, 5 and 6.
                if (i + 1 > Outputs.Count)
                {
                    DeviceBlockOutput2 output = new DeviceBlockOutput2();
                    // Index is 1-based, so the output at list position i carries i + 1.
                    output.Index = i + 1;
                    Outputs.Add(output);
                }
            }
            
            //Del
            List<DeviceBlockOutput2> delList = new List<DeviceBlockOutput2>();
            // Collects outputs from position sizeOutputs to the end before removing any, so
            // removals do not shift positions that are still being scanned; shrinking from 7 to 2
            // collects positions 2 through 6.
            while (i < Outputs.Count)
            {
                delList.Add(Outputs[i]);
                ++i;
            }

            for (i = 0; i < delList.Count; ++i)
            {
                // List.Remove deletes the first element equal to the given object, so removal goes
                // by element rather than by position.
                Outputs.Remove(delList[i]);
            }
        }

        /// <summary>
        /// Derives the six feature flags from the device type and version, then refreshes the UI
        /// lists. In the version-dependent cases a flag is false only when IsVerKnown() is true and
        /// IsVerBelow returns true for the given triple, so with an unknown version the flag is set
        /// true. Some types set flags to constants without a version test, and a type without a
        /// branch gets all six false. Every branch assigns all six flags, so no flag keeps a value
        /// from an earlier type.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            //STEMAX_MX810
            if (TypDevice == MirevelDeviceTyp.STEMAX_MX810)
            {
                // Worked case: if IsVerKnown() is true, IsVerBelow(1, 5, 9) is false and
                // IsVerBelow(1, 5, 12) is true, LockGuard ends up on and ControlWhenActive off.
                if (IsVerKnown() && IsVerBelow(1, 5, 9))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 5, 12))
                {
                    IsControlWhenActiveSupported = false;
                }
                else
                {
                    IsControlWhenActiveSupported = true;
                }

                // The thresholds in this branch rise from (1, 5, 9) for LockGuard to (1, 8, 4) for
                // RelayFault, one separate test per flag.
                if (IsVerKnown() && IsVerBelow(1, 6, 5))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 8, 2))
                {
                    IsOnlineStateAlarmSupported = false;
                }
                else
                {
                    IsOnlineStateAlarmSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 8, 4))
                {
                    IsRelayFaultSupported = false;
                }
                else
                {
                    IsRelayFaultSupported = true;
                }

                // Termostat2 is fixed off for this type, whatever its version.
                IsTermostat2Supported = false;
            }
            //STEMAX_MX820
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 2, 3))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                // LockGuard and ControlWhenActive share the same threshold (1, 2, 3) in this
                // branch, so they switch on together.
                if (IsVerKnown() && IsVerBelow(1, 2, 3))
                {
                    IsControlWhenActiveSupported = false;
                }
                else
                {
                    IsControlWhenActiveSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 3, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 5, 1))
                {
                    IsOnlineStateAlarmSupported = false;
                }
                else
                {
                    IsOnlineStateAlarmSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 5, 3))
                {
                    IsRelayFaultSupported = false;
                }
                else
                {
                    IsRelayFaultSupported = true;
                }

                IsTermostat2Supported = false;
            }
            //STEMAX_FX810, STEMAX_FX410, STEMAX_FX210
            else if (TypDevice == MirevelDeviceTyp.STEMAX_FX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX410 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX210)
            {
                // One branch covers all three types in this condition, so they share every
                // threshold.
                if (IsVerKnown() && IsVerBelow(1, 0, 7))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 0, 7))
                {
                    IsControlWhenActiveSupported = false;
                }
                else
                {
                    IsControlWhenActiveSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 0, 10))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 4, 2))
                {
                    IsOnlineStateAlarmSupported = false;
                }
                else
                {
                    IsOnlineStateAlarmSupported = true;
                }

                if (IsVerKnown() && IsVerBelow(1, 4, 3))
                {
                    IsRelayFaultSupported = false;
                }
                else
                {
                    IsRelayFaultSupported = true;
                }

                IsTermostat2Supported = false;
            }
            //Mirag_M8_04
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_04)
            {
                // Only LockGuard and RestartOnNewEvent depend on the version here; the other four
                // flags are fixed false, so for this type the ControlWhenActive control stays
                // collapsed and no other optional tactic entry appears.
                if (IsVerKnown() && IsVerBelow(0, 0, 5))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                IsControlWhenActiveSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }
            //STEMAX_SX410
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410)
            {
                // Same shape as the previous branch, with LockGuard and RestartOnNewEvent
                // version-dependent and the other four fixed false, but with thresholds (1, 8, 4)
                // and (1, 9, 3).
                if (IsVerKnown() && IsVerBelow(1, 8, 4))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                IsControlWhenActiveSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 9, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }
            //STEMAX_SX510
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX510)
            {
                // No version test: this type gets LockGuard and RestartOnNewEvent on and the rest
                // off, whatever its version.
                IsLockGuardSupported = true;
                IsControlWhenActiveSupported = false;
                IsRestartOnNewEventSupported = true;
                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }
            //STEMAX_SX810
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 5, 3))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                IsControlWhenActiveSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 6, 2))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                
                // One of three types where Termostat2 can become true; the other two are the
                // branches further down with thresholds (1, 7, 1) and (2, 0, 2).
                if (IsVerKnown() && IsVerBelow(1, 9, 2))
                {
                    IsTermostat2Supported = false;
                }
                else
                {
                    IsTermostat2Supported = true;
                }
            }
            //STEMAX_SX812
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
            {
                IsLockGuardSupported = true;
                IsControlWhenActiveSupported = false;
                IsRestartOnNewEventSupported = true;
                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }
            //STEMAX_SX820
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                // LockGuard and RestartOnNewEvent use neighbouring thresholds (1, 4, 2) and (1, 4,
                // 3), so a version between them gets the first flag but not the second.
                if (IsVerKnown() && IsVerBelow(1, 4, 2))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                IsControlWhenActiveSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 4, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                
                if (IsVerKnown() && IsVerBelow(1, 7, 1))
                {
                    IsTermostat2Supported = false;
                }
                else
                {
                    IsTermostat2Supported = true;
                }
            }
            //Mirag_S4
            else if (TypDevice == MirevelDeviceTyp.Mirag_S4)
            {
                // Both version-dependent flags here use the same threshold (1, 0, 2).
                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsLockGuardSupported = false;
                }
                else
                {
                    IsLockGuardSupported = true;
                }

                IsControlWhenActiveSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }
            //STEMAX_RX410
            else if (TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                // LockGuard is fixed on, while RestartOnNewEvent and Termostat2 depend on the
                // version.
                IsLockGuardSupported = true;
                IsControlWhenActiveSupported = false;

                if (IsVerKnown() && IsVerBelow(0, 0, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }

                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;

                if (IsVerKnown() && IsVerBelow(2, 0, 2))
                {
                    IsTermostat2Supported = false;
                }
                else
                {
                    IsTermostat2Supported = true;
                }
            }
            //STEMAX_MX840
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                // Four flags are fixed on; only RelayFault depends on the version, with threshold
                // (0, 0, 8).
                IsLockGuardSupported = true;
                IsControlWhenActiveSupported = true;
                IsRestartOnNewEventSupported = true;
                IsOnlineStateAlarmSupported = true;

                if (IsVerKnown() && IsVerBelow(0, 0, 8))
                {
                    IsRelayFaultSupported = false;
                }
                else
                {
                    IsRelayFaultSupported = true;
                }

                IsTermostat2Supported = false;
            }
            //STEMAX_ESP
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
            {
                // OnlineStateAlarm is fixed off here, and the matching branch of UpdateTacticItems
                // does not test it at all.
                IsLockGuardSupported = true;
                IsControlWhenActiveSupported = true;
                IsRestartOnNewEventSupported = true;
                IsOnlineStateAlarmSupported = false;

                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                {
                    IsRelayFaultSupported = false;
                }
                else
                {
                    IsRelayFaultSupported = true;
                }

                IsTermostat2Supported = false;
            }
            //STEMAX_TX440
            else if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
            {
                // All six flags are constant for this type; OnlineStateAlarm is on, which puts
                // that tactic's entry at the head of the third output's choice list.
                IsLockGuardSupported = true;
                IsControlWhenActiveSupported = true;
                IsRestartOnNewEventSupported = true;
                IsOnlineStateAlarmSupported = true;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }
            else
            {
                // Reached by every type without its own branch, including types that do have
                // outputs and choice lists, such as the two-output type handled first in
                // OnFactory; their lists then leave out every optional entry and both conditional
                // controls are collapsed.
                IsLockGuardSupported = false;
                IsControlWhenActiveSupported = false;
                IsRestartOnNewEventSupported = false;
                IsOnlineStateAlarmSupported = false;
                IsRelayFaultSupported = false;
                IsTermostat2Supported = false;
            }

            // Called last so that visibility and choice lists reflect the flags just assigned.
            UpdateTacticItems();
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Public refresh of per-output UI state. It first sets ControlWhenActiveVisible and
        /// RestartOnNewEventVisible on every output from the flags, then rebuilds TacticItems for
        /// the current type by fixed index. Each list is cleared and refilled in an output-specific
        /// order, with optional entries gated by the feature flags, one entry built from the user
        /// template name, and Remote and Unknow at the end of each list. A type with no branch here
        /// only gets the visibility updates.
        /// </summary>
        public void UpdateTacticItems()
        {
            //Update visibility
            for (int i = 0; i < Outputs.Count; ++i)
            {
                // The flag is read for every output inside the loop; later branches collapse this
                // control again on specific outputs, and those assignments win because they run
                // after the loop.
                if (IsControlWhenActiveSupported)
                {
                    Outputs[i].ControlWhenActiveVisible = Visibility.Visible;
                }
                else
                {
                    Outputs[i].ControlWhenActiveVisible = Visibility.Collapsed;
                }

                // RestartOnNewEventVisible is set only here, so it matches the flag on every
                // output.
                if (IsRestartOnNewEventSupported)
                {
                    Outputs[i].RestartOnNewEventVisible = Visibility.Visible;
                }
                else
                {
                    Outputs[i].RestartOnNewEventVisible = Visibility.Collapsed;
                }
            }

            //STEMAX_SX400
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX400)
            {                
                //OUT 1: L, Lamp
                #region OUT 1

                Outputs[0].TacticItems.Clear();
                // Lists mix OutputTactic.ToText() results with fixed Russian labels added as
                // literal strings, so those labels stay the same if ToText output changes. This
                // type has no branch in OnSetVerDevice, and this branch tests no flag, so the list
                // is the same for every version.
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Технологическая");
                // The template entry is prefixed with "*" and built from the current type and this
                // output's settings, so its text is only as current as the last call to this
                // method.
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                // Unknow is the last entry of every list built in this method.
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 2: R, Siren
                #region OUT 2

                Outputs[1].TacticItems.Clear();
                // Same entries as the first output but with the Siren text leading, so each
                // output's list has a different first entry.
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add("Технологическая");
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion
            }
            //STEMAX_SX410, STEMAX_SX510, Mirag_S4
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_SX510 ||
                     TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                     TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                     TypDevice == MirevelDeviceTyp.LiviSmartHub4G)
            {
                #region STEMAX_SX410, STEMAX_SX510, Mirag_S4

                //OUT 1: R, Siren
                #region OUT 1

                Outputs[0].TacticItems.Clear();
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                // LockGuard is inserted before the template entry only when supported, so every
                // later entry moves by one: Remote is the sixth entry without it and the seventh
                // with it.
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 2: D, Fault
                #region OUT 2

                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 3: L, Lamp
                #region OUT 3

                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                #endregion
            }
            // Starts a new if chain rather than continuing the else-if chain above; no type is
            // tested in both chains, so each type still gets at most one list rebuild.
            if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
            {
                #region STEMAX_TX440

                //OUT 1: R, Siren
                #region OUT 1

                Outputs[0].TacticItems.Clear();
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                // OnlineStateAlarm follows LockGuard when both are supported; OnSetVerDevice fixes
                // both to true for this type, so the full list has nine entries.
                if (IsOnlineStateAlarmSupported) Outputs[0].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 2: L, Lamp
                #region OUT 2

                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[1].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 3: "Авария ЛС", OnlineStateAlarm
                #region OUT 3

                Outputs[2].TacticItems.Clear();
                // For the third output the OnlineStateAlarm entry leads the list, matching the
                // tactic OnFactory applies to that position.
                if (IsOnlineStateAlarmSupported) Outputs[2].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());
                // Collapsed after the loop set it, so this output's ControlWhenActive control
                // stays hidden even though the flag is true for this type.
                Outputs[2].ControlWhenActiveVisible = Visibility.Collapsed;

                #endregion

                #endregion
            }
            //Mirag_A4_04
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
            {
                #region Mirag_A4_04

                //OUT 1: R, Siren
                #region OUT 1

                Outputs[0].TacticItems.Clear();
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                // Termostat is added with no flag test in this branch and the next, unlike
                // Termostat2 elsewhere, which depends on IsTermostat2Supported.
                Outputs[0].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 2: D, Fault
                #region OUT 2

                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add("Технологическая");
                Outputs[1].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 3: L, Lamp
                #region OUT 3

                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add("Технологическая");
                Outputs[2].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                #endregion
            }
            //Mirag_A8_04, Mirag_A8_05
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                     TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                #region Mirag_A8_04, Mirag_A8_05

                //OUT 1: F, Siren
                #region OUT 1

                Outputs[0].TacticItems.Clear();
                // Both Siren outputs of this type get identical lists; the siren flags set in
                // OnFactory are what set them apart, not their choice entries.
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                Outputs[0].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 2: R, Siren
                #region OUT 2

                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add("Технологическая");
                Outputs[1].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 3: D, Fault
                #region OUT 3

                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add("Технологическая");
                Outputs[2].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                //OUT 4: L, Lamp
                #region OUT 4

                Outputs[3].TacticItems.Clear();
                Outputs[3].TacticItems.Add("Режим охраны");
                Outputs[3].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[3].TacticItems.Add("Неисправность");
                Outputs[3].TacticItems.Add("Технологическая");
                Outputs[3].TacticItems.Add(OutputTactic.Termostat.ToText());
                Outputs[3].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[3]));
                Outputs[3].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[3].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion

                #endregion
            }
            //STEMAX_SX810, STEMAX_SX812, STEMAX_SX820
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                #region STEMAX_SX810

                //OUT 1
                Outputs[0].TacticItems.Clear();
                // All four outputs here get the same optional entries, LockGuard then Termostat2,
                // placed just before the template entry; only the order of the leading entries
                // differs per output.
                Outputs[0].TacticItems.Add("Технологическая");
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");                
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());                
                // Termostat2 can be true for two of the three types in this branch, so the same
                // code yields lists one entry longer for them.
                if (IsTermostat2Supported) Outputs[0].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 2
                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsTermostat2Supported) Outputs[1].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 3
                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsTermostat2Supported) Outputs[2].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 4
                Outputs[3].TacticItems.Clear();
                Outputs[3].TacticItems.Add("Режим охраны");
                Outputs[3].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[3].TacticItems.Add("Неисправность");
                Outputs[3].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[3].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsTermostat2Supported) Outputs[3].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[3].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[3]));
                Outputs[3].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[3].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion
            }
            //STEMAX_MX810, STEMAX_MX820, STEMAX_MX840
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                #region STEMAX_MX810, STEMAX_MX820, STEMAX_MX840

                //OUT 1
                Outputs[0].TacticItems.Clear();
                // Position 0 lists Fire first, the tactic OnFactory applies to it; up to four
                // optional entries follow in the fixed order LockGuard, OnlineStateAlarm,
                // RelayFault, Termostat2.
                Outputs[0].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());                
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[0].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[0].TacticItems.Add(OutputTactic.RelayFault.ToText());
                if (IsTermostat2Supported) Outputs[0].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 2
                Outputs[1].TacticItems.Clear();
                // Positions 1 to 3 list Fire after the first three entries, so the label order
                // differs from position 0 even though the entry set is the same.
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[1].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[1].TacticItems.Add(OutputTactic.RelayFault.ToText());
                if (IsTermostat2Supported) Outputs[1].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 3
                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[2].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[2].TacticItems.Add(OutputTactic.RelayFault.ToText());
                if (IsTermostat2Supported) Outputs[2].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 4
                Outputs[3].TacticItems.Clear();
                Outputs[3].TacticItems.Add("Режим охраны");
                Outputs[3].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[3].TacticItems.Add("Неисправность");
                Outputs[3].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[3].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[3].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[3].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[3].TacticItems.Add(OutputTactic.RelayFault.ToText());
                if (IsTermostat2Supported) Outputs[3].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[3].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[3]));
                Outputs[3].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[3].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 5
                Outputs[4].TacticItems.Clear();
                // For the UserReaction outputs the template entry comes first. With all four
                // optional flags true this list would hold 12 entries, but OnSetVerDevice always
                // sets Termostat2 false for these types, so it holds at most 11.
                Outputs[4].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[4]));
                Outputs[4].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[4].TacticItems.Add("Неисправность");
                Outputs[4].TacticItems.Add("Режим охраны");
                Outputs[4].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[4].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[4].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[4].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[4].TacticItems.Add(OutputTactic.RelayFault.ToText());
                if (IsTermostat2Supported) Outputs[4].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[4].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[4].TacticItems.Add(OutputTactic.Unknow.ToText());
                // These outputs keep the ControlWhenActive control hidden even when
                // IsControlWhenActiveSupported is true, overriding the loop at the top.
                Outputs[4].ControlWhenActiveVisible = Visibility.Collapsed;

                //OUT 6
                Outputs[5].TacticItems.Clear();
                Outputs[5].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[5]));
                Outputs[5].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[5].TacticItems.Add("Неисправность");
                Outputs[5].TacticItems.Add("Режим охраны");
                Outputs[5].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[5].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[5].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[5].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[5].TacticItems.Add(OutputTactic.RelayFault.ToText());
                if (IsTermostat2Supported) Outputs[5].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[5].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[5].TacticItems.Add(OutputTactic.Unknow.ToText());
                Outputs[5].ControlWhenActiveVisible = Visibility.Collapsed;

                #endregion
            }
            //STEMAX_ESP
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
            {
                #region STEMAX_ESP

                //OUT 1
                Outputs[0].TacticItems.Clear();
                // This branch checks only LockGuard and RelayFault, so OnlineStateAlarm and
                // Termostat2 are never offered for this type.
                Outputs[0].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());                
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsRelayFaultSupported) Outputs[0].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 2
                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsRelayFaultSupported) Outputs[1].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 3
                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsRelayFaultSupported) Outputs[2].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 4
                Outputs[3].TacticItems.Clear();
                // Positions 3 and 4 hold the UserReaction outputs in this five-output layout, so
                // they get the template entry first and the ControlWhenActive control hidden.
                Outputs[3].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[3]));
                Outputs[3].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[3].TacticItems.Add("Неисправность");
                Outputs[3].TacticItems.Add("Режим охраны");
                Outputs[3].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[3].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[3].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsRelayFaultSupported) Outputs[3].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[3].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[3].TacticItems.Add(OutputTactic.Unknow.ToText());
                Outputs[3].ControlWhenActiveVisible = Visibility.Collapsed;

                //OUT 5
                Outputs[4].TacticItems.Clear();
                Outputs[4].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[4]));
                Outputs[4].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[4].TacticItems.Add("Неисправность");
                Outputs[4].TacticItems.Add("Режим охраны");
                Outputs[4].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[4].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[4].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsRelayFaultSupported) Outputs[4].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[4].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[4].TacticItems.Add(OutputTactic.Unknow.ToText());
                Outputs[4].ControlWhenActiveVisible = Visibility.Collapsed;

                #endregion
            }
            //STEMAX_FX810, STEMAX_FX410, STEMAX_FX210
            else if (TypDevice == MirevelDeviceTyp.STEMAX_FX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX410 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_FX210)
            {
                #region STEMAX_FX810

                //OUT 1
                Outputs[0].TacticItems.Clear();
                // Same list shapes as the six-output branch except that Termostat2 is never added;
                // OnSetVerDevice fixes it false for these types in any case.
                Outputs[0].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());                
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[0].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[0].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 2
                Outputs[1].TacticItems.Clear();
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[1].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[1].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 3
                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[2].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[2].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 4
                Outputs[3].TacticItems.Clear();
                Outputs[3].TacticItems.Add("Режим охраны");
                Outputs[3].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[3].TacticItems.Add("Неисправность");
                Outputs[3].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[3].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[3].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[3].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[3].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[3].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[3]));
                Outputs[3].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[3].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 5
                Outputs[4].TacticItems.Clear();
                // Positions 4, 5 and 6 use the template-first lists with ControlWhenActive hidden,
                // one more such output than the six-output layout has.
                Outputs[4].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[4]));
                Outputs[4].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[4].TacticItems.Add("Неисправность");
                Outputs[4].TacticItems.Add("Режим охраны");
                Outputs[4].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[4].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[4].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[4].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[4].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[4].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[4].TacticItems.Add(OutputTactic.Unknow.ToText());
                Outputs[4].ControlWhenActiveVisible = Visibility.Collapsed;                

                //OUT 6
                Outputs[5].TacticItems.Clear();
                Outputs[5].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[5]));
                Outputs[5].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[5].TacticItems.Add("Неисправность");
                Outputs[5].TacticItems.Add("Режим охраны");
                Outputs[5].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[5].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[5].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[5].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[5].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[5].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[5].TacticItems.Add(OutputTactic.Unknow.ToText());
                Outputs[5].ControlWhenActiveVisible = Visibility.Collapsed;

                //OUT 7
                Outputs[6].TacticItems.Clear();
                Outputs[6].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[6]));
                Outputs[6].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[6].TacticItems.Add("Неисправность");
                Outputs[6].TacticItems.Add("Режим охраны");
                Outputs[6].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[6].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[6].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsOnlineStateAlarmSupported) Outputs[6].TacticItems.Add(OutputTactic.OnlineStateAlarm.ToText());
                if (IsRelayFaultSupported) Outputs[6].TacticItems.Add(OutputTactic.RelayFault.ToText());
                Outputs[6].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[6].TacticItems.Add(OutputTactic.Unknow.ToText());
                Outputs[6].ControlWhenActiveVisible = Visibility.Collapsed;

                #endregion
            }
            //Mirag_M8_04
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_04)
            {
                #region Mirag_M8_04

                //OUT 1
                Outputs[0].TacticItems.Clear();
                // This type shares the three-output defaults in OnFactory with several others but
                // gets its own lists here, which include Fire; only LockGuard is optional.
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[0].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 2
                Outputs[1].TacticItems.Clear();
                // The second and third positions only reorder the same entries, starting with the
                // labels that match their Fault and Lamp defaults from OnFactory.
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                //OUT 3
                Outputs[2].TacticItems.Clear();
                Outputs[2].TacticItems.Add("Режим охраны");
                Outputs[2].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[2].TacticItems.Add("Неисправность");
                Outputs[2].TacticItems.Add(OutputTactic.Fire.ToText());
                Outputs[2].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[2].TacticItems.Add(OutputTactic.LockGuard.ToText());
                Outputs[2].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[2]));
                Outputs[2].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[2].TacticItems.Add(OutputTactic.Unknow.ToText());
                
                #endregion
            }
            //STEMAX_RX410
            else if (TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                #region STEMAX_RX410

                //OUT 1:
                Outputs[0].TacticItems.Clear();
                // LockGuard is fixed on for this type by OnSetVerDevice, so its entry is present
                // once that method has run; Termostat2 depends on the (2, 0, 2) threshold.
                Outputs[0].TacticItems.Add(OutputTactic.Siren.ToText());
                Outputs[0].TacticItems.Add("Неисправность");                
                Outputs[0].TacticItems.Add("Режим охраны");
                Outputs[0].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[0].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsTermostat2Supported) Outputs[0].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[0].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[0]));
                Outputs[0].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[0].TacticItems.Add(OutputTactic.Unknow.ToText());  

                //OUT 2:
                Outputs[1].TacticItems.Clear();
                // The second output lists the same entries in the order used for Lamp outputs
                // elsewhere in this method, matching the Lamp tactic OnFactory gives this
                // position.
                Outputs[1].TacticItems.Add("Режим охраны");
                Outputs[1].TacticItems.Add(OutputTactic.Siren.ToText());                
                Outputs[1].TacticItems.Add("Неисправность");
                Outputs[1].TacticItems.Add("Технологическая");
                if (IsLockGuardSupported) Outputs[1].TacticItems.Add(OutputTactic.LockGuard.ToText());
                if (IsTermostat2Supported) Outputs[1].TacticItems.Add(OutputTactic.Termostat2.ToText());
                Outputs[1].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[1]));
                Outputs[1].TacticItems.Add(OutputTactic.Remote.ToText());
                Outputs[1].TacticItems.Add(OutputTactic.Unknow.ToText());

                #endregion
            }
        }

        #endregion
    }
}
