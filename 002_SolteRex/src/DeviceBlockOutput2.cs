/*
 * Converts one output channel's settings to and from a fixed-size little-endian byte block, and
 * keeps the same values in a shared CommonBlockOutput for XML and the UI. Almost every property
 * forwards to that object, so the wrapper and any other holder of the same instance see one set of
 * values. Getting Buffer runs Read, which packs the fields and also rewrites the event tables for
 * the Siren and TechReaction tactics. Setting Buffer runs Write, which unpacks the bytes in the
 * same order. The constructor has to run first so that the three event tables hold at least
 * MAX_TABLE_EVENTS entries, because every loop indexes slots 0 to 14 directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// The state lives in _commonDataBlock, apart from TacticName and _reserved. The members marked
    /// [XmlIgnore] forward to that object, so XmlSerializer writes CommonDataBlock, TacticName and
    /// Reserved and none of the wrapper properties. If CommonDataBlock is set to null, every
    /// forwarding property throws on access.
    /// </summary>
    public class DeviceBlockOutput2
    {
        /// <summary>
        /// The block length in bytes. The fixed fields Read emits add up to 138 bytes (1 tactic, 11
        /// tactic-specific, 8 delay and work time, 1 mode, 24 on/off times, 2 flags, 90 for three
        /// tables of 15 UInt16, 1 power), and the 14 reserved bytes bring the total to 152.
        /// </summary>
        public const int TOTAL_SIZE = 152;
        /// <summary>
        /// The number of slots serialized for each event table. Loops in Read, Write,
        /// IsSameOutputs2, CopyConfig, EvClearAll, EvIsEnabled and EvClear index up to this count
        /// without checking the list length.
        /// </summary>
        public const int MAX_TABLE_EVENTS = 15;
        /// <summary>
        /// The number of reserved bytes at the tail of the block, after Power.
        /// </summary>
        private const int RESERVED_SIZE = 14;

        /// <summary>
        /// The shared settings object. It is replaced wholesale through CommonDataBlock, and every
        /// forwarding property reads the current instance.
        /// </summary>
        private CommonBlockOutput _commonDataBlock;
        public CommonBlockOutput CommonDataBlock
        {
            get { return _commonDataBlock; }
            set { _commonDataBlock = value; }
        }

        /// <summary>
        /// This is serialized to XML alongside CommonDataBlock and is not part of the binary block.
        /// The constructor fills it from Attributes.ToText, and Factory leaves it unchanged.
        /// </summary>
        public string TacticName { get; set; }

        /// <summary>
        /// This property and those below it forward to the same-named members of _commonDataBlock,
        /// with ControlBreak mapped to Control and ControlBreakVisible to ControlVisible.
        /// </summary>
        [XmlIgnore]
        public int Index
        {
            get { return _commonDataBlock.Index; }
            set { _commonDataBlock.Index = value; }
        }

        [XmlIgnore]
        public string Name
        {
            get { return _commonDataBlock.Name; }
            set { _commonDataBlock.Name = value; }
        }

        [XmlIgnore]
        public OutputTactic Tactic
        {
            get { return _commonDataBlock.Tactic; }
            set { _commonDataBlock.Tactic = value; }
        }

        [XmlIgnore]
        public List<string> TacticItems
        {
            get { return _commonDataBlock.TacticItems; }
            set { _commonDataBlock.TacticItems = value; }
        }

        [XmlIgnore]
        public byte Invert
        {
            get { return _commonDataBlock.Invert; }
            set { _commonDataBlock.Invert = value; }
        }

        [XmlIgnore]
        public Visibility InvertVisible
        {
            get { return _commonDataBlock.InvertVisible; }
            set { _commonDataBlock.InvertVisible = value; }
        }

        [XmlIgnore]
        public byte ControlBreak
        {
            get { return _commonDataBlock.Control; }
            set { _commonDataBlock.Control = value; }
        }

        [XmlIgnore]
        public Visibility ControlBreakVisible
        {
            get { return _commonDataBlock.ControlVisible; }
            set { _commonDataBlock.ControlVisible = value; }
        }

        [XmlIgnore]
        public byte ControlShort
        {
            get { return _commonDataBlock.ControlShort; }
            set { _commonDataBlock.ControlShort = value; }
        }

        [XmlIgnore]
        public Visibility ControlShortVisible
        {
            get { return _commonDataBlock.ControlShortVisible; }
            set { _commonDataBlock.ControlShortVisible = value; }
        }

        [XmlIgnore]
        public byte ControlWhenActive
        {
            get { return _commonDataBlock.ControlWhenActive; }
            set { _commonDataBlock.ControlWhenActive = value; }
        }

        [XmlIgnore]
        public Visibility ControlWhenActiveVisible
        {
            get { return _commonDataBlock.ControlWhenActiveVisible; }
            set { _commonDataBlock.ControlWhenActiveVisible = value; }
        }

        [XmlIgnore]
        public byte RestartOnNewEvent
        {
            get { return _commonDataBlock.RestartOnNewEvent; }
            set { _commonDataBlock.RestartOnNewEvent = value; }
        }

        [XmlIgnore]
        public Visibility RestartOnNewEventVisible
        {
            get { return _commonDataBlock.RestartOnNewEventVisible; }
            set { _commonDataBlock.RestartOnNewEventVisible = value; }
        }

        [XmlIgnore]
        public byte PlayTillTheEnd
        {
            get { return _commonDataBlock.PlayTillTheEnd; }
            set { _commonDataBlock.PlayTillTheEnd = value; }
        }

        [XmlIgnore]
        public byte ControlOn
        {
            get { return _commonDataBlock.ControlOn; }
            set { _commonDataBlock.ControlOn = value; }
        }

        [XmlIgnore]
        public byte ControlOff
        {
            get { return _commonDataBlock.ControlOff; }
            set { _commonDataBlock.ControlOff = value; }
        }

        [XmlIgnore]
        public uint TermoIndex
        {
            get { return _commonDataBlock.TermoIndex; }
            set { _commonDataBlock.TermoIndex = value; }
        }

        [XmlIgnore]
        public uint TermoGid
        {
            get { return _commonDataBlock.TermoGid; }
            set { _commonDataBlock.TermoGid = value; }
        }

        [XmlIgnore]
        public uint TermoIndexEx
        {
            get { return _commonDataBlock.TermoIndexEx; }
            set { _commonDataBlock.TermoIndexEx = value; }
        }

        [XmlIgnore]
        public bool IsTelemExSupported
        {
            get { return _commonDataBlock.IsTelemExSupported; }
            set { _commonDataBlock.IsTelemExSupported = value; }
        }

        [XmlIgnore]
        public short TermoMin
        {
            get { return _commonDataBlock.TermoMin; }
            set { _commonDataBlock.TermoMin = value; }
        }

        [XmlIgnore]
        public short TermoMax
        {
            get { return _commonDataBlock.TermoMax; }
            set { _commonDataBlock.TermoMax = value; }
        }

        /// <summary>
        /// This is not a stored array. Each get builds a new block through Read, which has side
        /// effects on ControlOn, ControlOff and the event tables. Each set decodes through Write,
        /// which overwrites most fields.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        [XmlIgnore]
        public uint DelayBefore
        {
            get { return _commonDataBlock.DelayBefore; }
            set { _commonDataBlock.DelayBefore = value; }
        }

        [XmlIgnore]
        public uint WorkTime
        {
            get { return _commonDataBlock.WorkTime; }
            set { _commonDataBlock.WorkTime = value; }
        }

        [XmlIgnore]
        public byte WorkMode
        {
            get { return _commonDataBlock.WorkMode; }
            set { _commonDataBlock.WorkMode = value; }
        }

        [XmlIgnore]
        public uint WorkTimeOn1
        {
            get { return _commonDataBlock.WorkTimeOn1; }
            set { _commonDataBlock.WorkTimeOn1 = value; }
        }

        [XmlIgnore]
        public uint WorkTimeOn2
        {
            get { return _commonDataBlock.WorkTimeOn2; }
            set { _commonDataBlock.WorkTimeOn2 = value; }
        }

        [XmlIgnore]
        public uint WorkTimeOn3
        {
            get { return _commonDataBlock.WorkTimeOn3; }
            set { _commonDataBlock.WorkTimeOn3 = value; }
        }

        [XmlIgnore]
        public uint WorkTimeOff1
        {
            get { return _commonDataBlock.WorkTimeOff1; }
            set { _commonDataBlock.WorkTimeOff1 = value; }
        }

        [XmlIgnore]
        public uint WorkTimeOff2
        {
            get { return _commonDataBlock.WorkTimeOff2; }
            set { _commonDataBlock.WorkTimeOff2 = value; }
        }

        [XmlIgnore]
        public uint WorkTimeOff3
        {
            get { return _commonDataBlock.WorkTimeOff3; }
            set { _commonDataBlock.WorkTimeOff3 = value; }
        }

        [XmlIgnore]
        public bool IsOutSirenOnExit
        {
            get { return _commonDataBlock.IsOutSirenOnExit; }
            set { _commonDataBlock.IsOutSirenOnExit = value; }
        }

        [XmlIgnore]
        public bool IsOutSirenOnEntrance
        {
            get { return _commonDataBlock.IsOutSirenOnEntrance; }
            set { _commonDataBlock.IsOutSirenOnEntrance = value; }
        }

        [XmlIgnore]
        public bool IsSirenGuard
        {
            get { return _commonDataBlock.IsSirenGuard; }
            set { _commonDataBlock.IsSirenGuard = value; }
        }

        [XmlIgnore]
        public bool IsSirenFire
        {
            get { return _commonDataBlock.IsSirenFire; }
            set { _commonDataBlock.IsSirenFire = value; }
        }

        [XmlIgnore]
        public bool IsSirenSuppress
        {
            get { return _commonDataBlock.IsSirenSuppress; }
            set { _commonDataBlock.IsSirenSuppress = value; }
        }

        [XmlIgnore]
        public bool IsSirenLink
        {
            get { return _commonDataBlock.IsSirenLink; }
            set { _commonDataBlock.IsSirenLink = value; }
        }

        [XmlIgnore]
        public bool IsTechTech
        {
            get { return _commonDataBlock.IsTechTech; }
            set { _commonDataBlock.IsTechTech = value; }
        }

        [XmlIgnore]
        public bool IsTechWater
        {
            get { return _commonDataBlock.IsTechWater; }
            set { _commonDataBlock.IsTechWater = value; }
        }

        [XmlIgnore]
        public bool IsTechGas
        {
            get { return _commonDataBlock.IsTechGas; }
            set { _commonDataBlock.IsTechGas = value; }
        }

        [XmlIgnore]
        public List<UInt16> EvActivation
        {
            get { return _commonDataBlock.EvActivation; }
            set { _commonDataBlock.EvActivation = value; }
        }
        [XmlIgnore]
        public List<UInt16> EvDeactivation
        {
            get { return _commonDataBlock.EvDeactivation; }
            set { _commonDataBlock.EvDeactivation = value; }
        }

        [XmlIgnore]
        public List<UInt16> EvDeactivationAlways
        {
            get { return _commonDataBlock.EvDeactivationAlways; }
            set { _commonDataBlock.EvDeactivationAlways = value; }
        }

        [XmlIgnore]
        public byte Power
        {
            get { return _commonDataBlock.Power; }
            set { _commonDataBlock.Power = value; }
        }

        /// <summary>
        /// Unlike the forwarding members, this is serialized to XML. Read emits it through
        /// AddBufferLimited with RESERVED_SIZE, and Write replaces it with the last RESERVED_SIZE
        /// bytes it reads.
        /// </summary>
        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        [XmlIgnore]
        public short TermoTarget
        {
            get { return _commonDataBlock.TermoTarget; }
            set { _commonDataBlock.TermoTarget = value; }
        }

        [XmlIgnore]
        public UInt16 TermoGister
        {
            get { return _commonDataBlock.TermoGister; }
            set { _commonDataBlock.TermoGister = value; }
        }

        [XmlIgnore]
        public bool TermoIsCool
        {
            get { return _commonDataBlock.TermoIsCool; }
            set { _commonDataBlock.TermoIsCool = value; }
        }

        /// <summary>
        /// Backing field for Reserved. The constructor, Factory and Write each replace it with a
        /// fresh array.
        /// </summary>
        private byte[] _reserved;


        /// <summary>
        /// Creates a new CommonBlockOutput before any forwarding property is touched, because each
        /// of them dereferences it. The siren and tech flags are then set so that Read would pack
        /// temp1 as 0x3C (4+8+16+32) for Siren and 0x01 for TechReaction.
        /// </summary>
        public DeviceBlockOutput2()
        {
            CommonDataBlock = new CommonBlockOutput();

            IsOutSirenOnExit = false;             // 1
            IsOutSirenOnEntrance = false;         // 2
            IsSirenGuard = true;        // 4
            IsSirenFire = true;         // 8
            IsSirenSuppress = true;     // 16
            IsSirenLink = true;         // 32
            IsTechTech = true;          // 1
            IsTechWater = false;        // 2
            IsTechGas = false;          // 4

            // Pads each table with zeros up to 15 entries. Longer lists are kept as they are, but
            // only their first 15 entries are ever read or written here.
            while (EvActivation.Count < MAX_TABLE_EVENTS)
            {
                EvActivation.Add(0);
            }

            while (EvDeactivation.Count < MAX_TABLE_EVENTS)
            {
                EvDeactivation.Add(0);
            }

            while (EvDeactivationAlways.Count < MAX_TABLE_EVENTS)
            {
                EvDeactivationAlways.Add(0);
            }

            // The array starts all zero and has exactly the length Read emits and Write reads
            // back.
            Reserved = new byte[RESERVED_SIZE];
            TacticName = Attributes.ToText(OutputTactic.UserReaction);

            // Power is serialized as one byte just before the reserved area. Factory restores this
            // same starting value.
            Power = 70;
        }

        /// <summary>
        /// Resets the channel to defaults: tactic Unknow, timing 500/500 in the first on/off pair,
        /// all control options off and hidden, the thermostat source cleared, siren and tech flags
        /// back to the constructor values, and all event slots zeroed. TacticName, TermoTarget,
        /// TermoGister and TermoIsCool are not touched.
        /// </summary>
        public void Factory()
        {
            Tactic = OutputTactic.Unknow;

            // Clears the list in place, so every other holder of the same list instance also sees
            // it empty.
            TacticItems.Clear();

            DelayBefore = 0;
            // UInt32.MaxValue is the value that ApplyTacticTimeWork assigns for every tactic
            // except Siren. It is also the value Read's Remote branch compares against before it
            // sets ControlOff.
            WorkTime = UInt32.MaxValue;
            WorkMode = 0;
            WorkTimeOn1 = 500;
            WorkTimeOn2 = 0;
            WorkTimeOn3 = 0;
            WorkTimeOff1 = 500;
            WorkTimeOff2 = 0;
            WorkTimeOff3 = 0;

            Invert = 0;
            InvertVisible = Visibility.Collapsed;

            ControlBreak = 0;
            ControlBreakVisible = Visibility.Collapsed;

            ControlShort = 0;
            ControlShortVisible = Visibility.Collapsed;

            ControlWhenActive = 0;
            ControlWhenActiveVisible = Visibility.Collapsed;

            RestartOnNewEvent = 0;
            RestartOnNewEventVisible = Visibility.Collapsed;

            PlayTillTheEnd = 0;
            ControlOn = 0;
            ControlOff = 0;
            TermoIndex = 0;
            TermoGid = 0;
            TermoIndexEx = 0;
            IsTelemExSupported = false;
            TermoMin = 0;
            TermoMax = 0;
            IsOutSirenOnExit = false;             // 1
            IsOutSirenOnEntrance = false;         // 2
            IsSirenGuard = true;        // 4
            IsSirenFire = true;         // 8
            IsSirenSuppress = true;     // 16
            IsSirenLink = true;         // 32
            IsTechTech = true;          // 1
            IsTechWater = false;        // 2
            IsTechGas = false;          // 4

            // This zeroes the first 15 slots of each table but keeps the list lengths, so later
            // index-based writes stay in range.
            EvClearAll();

            Reserved = new byte[RESERVED_SIZE];

            Power = 70;
        }

        /// <summary>
        /// Packs the fields into the 152-byte layout. The tactic byte comes first, then eleven
        /// bytes whose meaning depends on the tactic, then little-endian timing values, a 16-bit
        /// flag word, the three event tables, Power and Reserved. It also changes state: ControlOn
        /// is always reset to 0 here, ControlOff is recomputed, and for Siren and TechReaction the
        /// event tables are rebuilt from the flags before they are written.
        /// </summary>
        private byte[] Read()
        {
            // ControlOn and ControlOff are recomputed on every Read. Nothing below sets ControlOn
            // again, so flag bit 8 is always emitted as 0, and ControlOff ends as 1 only through
            // the Remote branch.
            ControlOn = 0;
            ControlOff = 0;

            ByteList buffer = new ByteList();

            // The tactic goes out as a single byte, so Write recovers it with a byte-to-enum cast.
            // This only round-trips for enum values from 0 to 255.
            buffer.AddByte8((byte)Tactic);

            byte temp1 = 0;
            byte temp2 = 0;
            byte temp3 = 0;
            byte temp4 = 0;
            byte temp5 = 0;
            byte temp6 = 0;
            byte temp7 = 0;
            byte temp8 = 0;
            byte temp9 = 0;
            byte temp10 = 0;
            byte temp11 = 0;

            // Only the four branches below fill temp1 to temp11. For any other tactic all eleven
            // bytes go out as zero, and Write ignores them.
            if (Tactic == OutputTactic.Termostat)
            {
                if (IsTelemExSupported == false)
                {
                    // Maps the legacy TermoIndex to a fixed pair of bytes that Write maps back.
                    // For example, TermoIndex 3 is written as temp1 30, temp2 2.
                    switch (TermoIndex)
                    {
                        case 0:
                            temp1 = 5;
                            temp2 = 0;
                            break;

                        case 1:
                            temp1 = 30;
                            temp2 = 0;
                            break;

                        case 2:
                            temp1 = 30;
                            temp2 = 1;
                            break;

                        case 3:
                            temp1 = 30;
                            temp2 = 2;
                            break;

                        case 4:
                            temp1 = 30;
                            temp2 = 3;
                            break;

                        // An index outside 0 to 4 is written as (0,0). Write does not recognise
                        // that pair and reads it back as TermoIndex 255, so a value such as 7 does
                        // not survive a round trip.
                        default:
                            temp1 = 0;
                            temp2 = 0;
                            break;
                    }

                    temp1 = (byte)temp1;
                    temp2 = (byte)temp2;
                    // Signed limits are split into low and high bytes by going through UInt16. For
                    // example, TermoMin -5 becomes 0xFFFB, so temp3 is 0xFB and temp4 is 0xFF, and
                    // Write rebuilds the short as -5.
                    temp3 = (byte)((UInt16)TermoMin);
                    temp4 = (byte)(((UInt16)TermoMin) >> 8);
                    temp5 = (byte)((UInt16)TermoMax);
                    temp6 = (byte)(((UInt16)TermoMax) >> 8);
                }
                else
                {
                    // Only the low byte of TermoGid is kept. The 32-bit TermoIndexEx is split: its
                    // low byte goes in temp2 and its upper three bytes go in temp7 to temp9,
                    // around the min/max bytes. For example, 0x00012345 gives temp2 0x45, temp7
                    // 0x23, temp8 0x01 and temp9 0x00.
                    temp1 = (byte)TermoGid;
                    temp2 = (byte)TermoIndexEx;
                    temp3 = (byte)((UInt16)TermoMin);
                    temp4 = (byte)(((UInt16)TermoMin) >> 8);
                    temp5 = (byte)((UInt16)TermoMax);
                    temp6 = (byte)(((UInt16)TermoMax) >> 8);
                    temp7 = (byte)(TermoIndexEx >> 8);
                    temp8 = (byte)(TermoIndexEx >> 16);
                    temp9 = (byte)(TermoIndexEx >> 24);
                }
            }
            else if (Tactic == OutputTactic.Termostat2)
            {
                // Termostat2 uses its own layout. temp1 holds the TermoGid low byte, temp2 to
                // temp5 hold TermoIndexEx little-endian, temp6 and temp7 hold TermoTarget, temp8
                // and temp9 hold TermoGister, and temp10 holds 1 or 0 for cooling.
                temp1 = (byte)TermoGid;
                temp2 = (byte)TermoIndexEx; ;
                temp3 = (byte)(TermoIndexEx >> 8);
                temp4 = (byte)(TermoIndexEx >> 16);
                temp5 = (byte)(TermoIndexEx >> 24);
                temp6 = (byte)TermoTarget;
                temp7 = (byte)(TermoTarget >> 8);
                temp8 = (byte)(TermoGister);
                temp9 = (byte)(TermoGister >> 8);
                temp10 = (byte)(TermoIsCool == true ? 1 : 0);
            }
            else if (Tactic == OutputTactic.Siren) // режим сирены
            {
                // Bit masks are 0x01 exit, 0x02 entrance, 0x04 guard, 0x08 fire, 0x10 suppress and
                // 0x20 link. The same masks are decoded in Write. After this, ApplyTactic replaces
                // all three tables with the full siren set, so any manual edits to the tables are
                // lost on every Read.
                temp1 = (byte)((IsOutSirenOnExit ? 0x01 : 0x00) | (IsOutSirenOnEntrance ? 0x02 : 0x00) | (IsSirenGuard ? 0x04 : 0x00) | (IsSirenFire ? 0x08 : 0x00) | (IsSirenSuppress ? 0x10 : 0x00) | (IsSirenLink ? 0x20 : 0x00));

                // reaction control (settings by tactic)
                ApplyTactic(OutputTactic.Siren);

                // Each group below removes from that full set the events of a category whose flag
                // is off. EvClear shifts later entries left, so the tables stay packed from slot
                // 0. For example, with IsSirenFire false, ZoneFire, StepFireAlarm and
                // ZoneFireContinued are removed, and ZoneAlarm moves to slot 0.
                if (IsSirenGuard == false)    // OUTPUT_MLA2_OUT_SIREN_GUARD
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneAlarm);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneGuard);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneHA);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.StepAlarmByDuress);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneLeakWater);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneLeakGas);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.LossOfPowerAC);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.AseptikaOn);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.StepAlarmEndByDuress);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.ZoneLeakWater_Return);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.ZoneLeakGas_Return);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.RecoveryAC);
                }

                if (IsSirenFire == false)     // OUTPUT_MLA2_OUT_SIREN_FIRE
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneFire);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.StepFireAlarm);
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneFireContinued);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.ZoneFire_Return);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.StepFireAlarmEnd);
                }

                if (IsSirenSuppress == false) // OUTPUT_MLA2_OUT_SIREN_SUPPRESS
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.StepSuppress);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.StepSuppress_Return);
                }

                if (IsSirenLink == false)     // OUTPUT_MLA2_OUT_SIREN_LINK
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.TFAAlarm);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.TFAAlarmEnd);
                }
            }
            else if (Tactic == OutputTactic.TechReaction) // техн. тревоги
            {
                // Bit masks are 0x01 tech, 0x02 water and 0x04 gas, matching Write. The tables are
                // then cleared and refilled directly with four activation and four deactivation
                // pairs, not through ApplyTactic. The disabled categories are removed afterwards,
                // so with only IsTechTech true, a single pair is left in slot 0.
                temp1 = (byte)((IsTechTech ? 0x01 : 0x00) | (IsTechWater ? 0x02 : 0x00) | (IsTechGas ? 0x04 : 0x00));

                // reaction control (settings by tactic)
                EvClearAll();
                EvActivation[0] = (UInt16)JournalIDEventCode.TechnicalZoneAlarm;
                EvActivation[1] = (UInt16)JournalIDEventCode.ZoneLeakWater;
                EvActivation[2] = (UInt16)JournalIDEventCode.ZoneLeakGas;
                EvActivation[3] = (UInt16)JournalIDEventCode.LossOfPowerAC;
                EvDeactivation[0] = (UInt16)JournalIDEventCode.TechnicalZoneAlarmEnd;
                EvDeactivation[1] = (UInt16)JournalIDEventCode.ZoneLeakWater_Return;
                EvDeactivation[2] = (UInt16)JournalIDEventCode.ZoneLeakGas_Return;
                EvDeactivation[3] = (UInt16)JournalIDEventCode.RecoveryAC;

                if (IsTechTech == false)       // OUTPUT_MLA2_OUT_TECH_TECH
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.TechnicalZoneAlarm);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.TechnicalZoneAlarmEnd);
                }

                if (IsTechWater == false)      // OUTPUT_MLA2_OUT_TECH_WATER
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneLeakWater);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.ZoneLeakWater_Return);
                }

                if (IsTechGas == false)        // OUTPUT_MLA2_OUT_TECH_GAS
                {
                    EvClear(EvActivation, (UInt16)JournalIDEventCode.ZoneLeakGas);
                    EvClear(EvDeactivation, (UInt16)JournalIDEventCode.ZoneLeakGas_Return);
                }
            }
            else if (Tactic == OutputTactic.Remote) // пульт
            {
                // ControlOff is set only when a nonzero WorkMode is combined with a finite
                // WorkTime. With WorkTime equal to UInt32.MaxValue, as set by Factory, the bit
                // stays clear.
                if (WorkMode != 0 & WorkTime != UInt32.MaxValue)
                {
                    ControlOff = 1;
                }
            }

            // All eleven tactic bytes are always emitted, whatever the tactic, so the offsets
            // after them are fixed. Write depends on that when it reads eleven bytes
            // unconditionally.
            buffer.AddByte8(temp1);
            buffer.AddByte8(temp2);
            buffer.AddByte8(temp3);
            buffer.AddByte8(temp4);
            buffer.AddByte8(temp5);
            buffer.AddByte8(temp6);
            buffer.AddByte8(temp7);
            buffer.AddByte8(temp8);
            buffer.AddByte8(temp9);
            buffer.AddByte8(temp10);
            buffer.AddByte8(temp11);

            // The timing block is DelayBefore, WorkTime, the one-byte WorkMode, then On1 to On3
            // and Off1 to Off3, all 32-bit little-endian. Write reads them in exactly this order.
            buffer.AddByte32(DelayBefore, Endianess.Little);
            buffer.AddByte32(WorkTime, Endianess.Little);
            buffer.AddByte8(WorkMode);
            buffer.AddByte32(WorkTimeOn1, Endianess.Little);
            buffer.AddByte32(WorkTimeOn2, Endianess.Little);
            buffer.AddByte32(WorkTimeOn3, Endianess.Little);
            buffer.AddByte32(WorkTimeOff1, Endianess.Little);
            buffer.AddByte32(WorkTimeOff2, Endianess.Little);
            buffer.AddByte32(WorkTimeOff3, Endianess.Little);

            // Any nonzero byte sets its bit, so a stored value such as Invert = 5 comes back from
            // Write as 1. The bits run from Invert (1) to PlayTillTheEnd (128). For example,
            // Invert and RestartOnNewEvent give 0x21, which is sent as bytes 0x21 0x00.
            UInt16 temp13 = 0;
            temp13 = (UInt16)(temp13 | (Invert == 0 ? 0 : 1));
            temp13 = (UInt16)(temp13 | (ControlBreak == 0 ? 0 : 2));
            temp13 = (UInt16)(temp13 | (ControlShort == 0 ? 0 : 4));
            temp13 = (UInt16)(temp13 | (ControlOn == 0 ? 0 : 8));
            temp13 = (UInt16)(temp13 | (ControlOff == 0 ? 0 : 16));
            temp13 = (UInt16)(temp13 | (RestartOnNewEvent == 0 ? 0 : 32));
            temp13 = (UInt16)(temp13 | (ControlWhenActive == 0 ? 0 : 64));
            temp13 = (UInt16)(temp13 | (PlayTillTheEnd == 0 ? 0 : 128));

            buffer.AddByte16(temp13, Endianess.Little);

            int i;

            // events table
            for (i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                // Only slots 0 to 14 are written, in order, including zero entries. This keeps
                // each table at exactly 30 bytes.
                buffer.AddByte16((UInt16)(EvActivation[i]), Endianess.Little);
            }

            for (i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                buffer.AddByte16((UInt16)(EvDeactivation[i]), Endianess.Little);
            }

            for (i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                buffer.AddByte16((UInt16)(EvDeactivationAlways[i]), Endianess.Little);
            }

            buffer.AddByte8(Power);

            // The block ends here, after 138 fixed bytes plus the reserved area.
            buffer.AddBufferLimited(Reserved, RESERVED_SIZE);

            return buffer.Buffer;
        }

        /// <summary>
        /// Unpacks a block in the same field order as Read. The tactic byte read first selects how
        /// the eleven bytes that follow are decoded. For the Termostat tactic, the branch is chosen
        /// by the current IsTelemExSupported value, which is not stored in the block, so that value
        /// must be set before Buffer is assigned.
        /// </summary>
        private void Write(byte[] buffer)
        {
            // This wraps the incoming array. Every Get call below moves one cursor forward.
            ByteList memoryStream = new ByteList(buffer);

            Tactic = (OutputTactic)memoryStream.GetByte8();

            // All eleven bytes are read in every case, so the timing fields start at the same
            // offset for every tactic.
            byte temp1 = memoryStream.GetByte8();
            byte temp2 = memoryStream.GetByte8();
            byte temp3 = memoryStream.GetByte8();
            byte temp4 = memoryStream.GetByte8();
            byte temp5 = memoryStream.GetByte8();
            byte temp6 = memoryStream.GetByte8();
            byte temp7 = memoryStream.GetByte8();
            byte temp8 = memoryStream.GetByte8();
            byte temp9 = memoryStream.GetByte8();
            byte temp10 = memoryStream.GetByte8();
            byte temp11 = memoryStream.GetByte8();

            // Tactics other than these four leave all thermostat, siren and tech properties
            // unchanged.
            if (Tactic == OutputTactic.Termostat)
            {
                if (IsTelemExSupported == false)
                {
                    byte index1 = (byte)temp1;
                    byte index2 = (byte)temp2;

                    // Reverses Read's index table. Any pair not in it, including the (0,0) that
                    // Read emits for an unknown index, yields 255.
                    if (index1 == 5 && index2 == 0)
                        TermoIndex = 0;
                    else if (index1 == 30 && index2 == 0)
                        TermoIndex = 1;
                    else if (index1 == 30 && index2 == 1)
                        TermoIndex = 2;
                    else if (index1 == 30 && index2 == 2)
                        TermoIndex = 3;
                    else if (index1 == 30 && index2 == 3)
                        TermoIndex = 4;
                    else
                        TermoIndex = 255;

                    // Unchecked narrowing to short restores negative values. For example, 0xFB |
                    // 0xFF << 8 is 65531, which becomes -5.
                    TermoMin = (short)(temp3 | (temp4 << 8));
                    TermoMax = (short)(temp5 | (temp6 << 8));
                }
                else
                {
                    TermoGid = (uint)temp1;
                    TermoMin = (short)(temp3 | (temp4 << 8));
                    TermoMax = (short)(temp5 | (temp6 << 8));
                    // TermoIndex is left as it was in this branch. The 32-bit index is rebuilt
                    // from temp2 as the low byte and temp7 to temp9 as the high bytes.
                    TermoIndexEx = (((uint)temp2) | ((uint)temp7 << 8) | ((uint)temp8 << 16) | ((uint)temp9 << 24));
                }
            }
            else if (Tactic == OutputTactic.Termostat2)
            {
                TermoGid = (uint)temp1;
                // Here the index bytes are contiguous in temp2 to temp5, unlike in the Termostat
                // layout.
                TermoIndexEx = (((uint)temp2) | ((uint)temp3 << 8) | ((uint)temp4 << 16) | ((uint)temp5 << 24));
                TermoTarget = (short)(temp6 | (temp7 << 8));
                TermoGister = (UInt16)(temp8 | (temp9 << 8));
                // Only bit 0 of temp10 is examined, so any odd value reads back as cooling.
                TermoIsCool = ((temp10 & 0x01) == 0x00) ? false : true;
            }
            else if (Tactic == OutputTactic.Siren)
            {
                // Each flag is taken from its own bit of temp1, so a block with temp1 0x3C
                // restores the constructor defaults: guard, fire, suppress and link on, exit and
                // entrance off.
                IsOutSirenOnExit = ((temp1 & 0x01) != 0) ? true : false;
                IsOutSirenOnEntrance = ((temp1 & 0x02) != 0) ? true : false;
                IsSirenGuard = ((temp1 & 0x04) != 0) ? true : false;
                IsSirenFire = ((temp1 & 0x08) != 0) ? true : false;
                IsSirenSuppress = ((temp1 & 0x10) != 0) ? true : false;
                IsSirenLink = ((temp1 & 0x20) != 0) ? true : false;
            }
            else if (Tactic == OutputTactic.TechReaction)
            {
                IsTechTech = ((temp1 & 0x01) != 0) ? true : false;
                IsTechWater = ((temp1 & 0x02) != 0) ? true : false;
                IsTechGas = ((temp1 & 0x04) != 0) ? true : false;
            }

            // The casts to uint assume that GetByte32 returns the four bytes that AddByte32 wrote,
            // in the same little-endian order.
            DelayBefore = (uint)memoryStream.GetByte32(Endianess.Little);

            WorkTime = (uint)memoryStream.GetByte32(Endianess.Little);
            WorkMode = memoryStream.GetByte8();
            WorkTimeOn1 = (uint)memoryStream.GetByte32(Endianess.Little);
            WorkTimeOn2 = (uint)memoryStream.GetByte32(Endianess.Little);
            WorkTimeOn3 = (uint)memoryStream.GetByte32(Endianess.Little);
            WorkTimeOff1 = (uint)memoryStream.GetByte32(Endianess.Little);
            WorkTimeOff2 = (uint)memoryStream.GetByte32(Endianess.Little);
            WorkTimeOff3 = (uint)memoryStream.GetByte32(Endianess.Little);

            // Each control option becomes exactly 0 or 1 from its bit. The ControlOn and
            // ControlOff values restored here are replaced again the next time Buffer is read.
            UInt16 temp13 = (UInt16)memoryStream.GetByte16(Endianess.Little);

            Invert = ((temp13 & 0x0001) != 0) ? (byte)1 : (byte)0;
            ControlBreak = ((temp13 & 0x0002) != 0) ? (byte)1 : (byte)0;
            ControlShort = ((temp13 & 0x0004) != 0) ? (byte)1 : (byte)0;
            ControlOn = ((temp13 & 0x0008) != 0) ? (byte)1 : (byte)0;
            ControlOff = ((temp13 & 0x0010) != 0) ? (byte)1 : (byte)0;
            RestartOnNewEvent = ((temp13 & 0x0020) != 0) ? (byte)1 : (byte)0;
            ControlWhenActive = ((temp13 & 0x0040) != 0) ? (byte)1 : (byte)0;
            PlayTillTheEnd = ((temp13 & 0x0080) != 0) ? (byte)1 : (byte)0;

            int i;

            // This writes into the existing lists by index, so they must already hold at least 15
            // entries. The constructor guarantees that.
            for (i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                EvActivation[i] = (UInt16)memoryStream.GetByte16(Endianess.Little);
            }

            for (i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                EvDeactivation[i] = (UInt16)memoryStream.GetByte16(Endianess.Little);
            }

            for (i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                EvDeactivationAlways[i] = (UInt16)memoryStream.GetByte16(Endianess.Little);
            }

            Power = memoryStream.GetByte8();

            // This replaces the array rather than copying into it, so any earlier reference to
            // Reserved no longer tracks this object.
            Reserved = memoryStream.GetBuffer(RESERVED_SIZE);
        }

        /// <summary>
        /// Returns true when both blocks have the same tactic and every nonzero event in each of
        /// this block's tables that devTyp supports also appears somewhere in the same table of bl.
        /// Order does not matter, so activation tables [5,7,0,...] and [7,5,0,...] match. The test
        /// is one-way: bl may contain extra events, and timing and flag fields are not compared.
        /// </summary>
        public bool IsSameOutputs2(MirevelDeviceTyp devTyp, DeviceBlockOutput2 bl)
        {
            // A tactic mismatch returns false before any table is scanned.
            if (Tactic != bl.Tactic)
            {
                return false;
            }

            for (int i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                // Zero slots and events that IsEventSupportedByDevice rejects are skipped. An
                // unsupported code that exists only here therefore does not make the blocks
                // differ.
                if (EvActivation[i] != 0 && JournalIDMessage.IsEventSupportedByDevice(devTyp, (JournalIDEventCode)EvActivation[i]))
                {
                    bool isFound = false;
                    for (int k = 0; k < MAX_TABLE_EVENTS; k++)
                    {
                        if (EvActivation[i] == bl.EvActivation[k])
                        {
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                    {
                        return false;
                    }
                }

                if (EvDeactivation[i] != 0 && JournalIDMessage.IsEventSupportedByDevice(devTyp, (JournalIDEventCode)EvDeactivation[i]))
                {
                    bool isFound = false;
                    for (int k = 0; k < MAX_TABLE_EVENTS; k++)
                    {
                        if (EvDeactivation[i] == bl.EvDeactivation[k])
                        {
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                    {
                        return false;
                    }
                }

                if (EvDeactivationAlways[i] != 0 && JournalIDMessage.IsEventSupportedByDevice(devTyp, (JournalIDEventCode)EvDeactivationAlways[i]))
                {
                    bool isFound = false;
                    for (int k = 0; k < MAX_TABLE_EVENTS; k++)
                    {
                        if (EvDeactivationAlways[i] == bl.EvDeactivationAlways[k])
                        {
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies only the tactic and the first 15 slots of the three tables from bl, value by
        /// value into this block's existing lists. Timing, flags, thermostat fields and Power are
        /// left unchanged.
        /// </summary>
        public void CopyConfig(DeviceBlockOutput2 bl)
        {
            Tactic = bl.Tactic;

            for (int i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                EvActivation[i] = bl.EvActivation[i];
                EvDeactivation[i] = bl.EvDeactivation[i];
                EvDeactivationAlways[i] = bl.EvDeactivationAlways[i];
            }
        }

        /// <summary>
        /// Zeroes slots 0 to 14 of all three tables in place. List lengths stay the same, so later
        /// index writes remain valid.
        /// </summary>
        public void EvClearAll()
        {
            for (int i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                EvActivation[i] = 0;
                EvDeactivation[i] = 0;
                EvDeactivationAlways[i] = 0;
            }
        }

        /// <summary>
        /// Sets only WorkTime. For any tactic other than Siren it restores UInt32.MaxValue, the
        /// same value Factory uses.
        /// </summary>
        public void ApplyTacticTimeWork(OutputTactic tactic)
        {
            if (tactic == OutputTactic.Siren)
            {
                // 5 * 60 * 1000 evaluates to 300000.
                WorkTime = 5 * 60 * 1000;
            }
            else
            {
                WorkTime = UInt32.MaxValue;
            }
        }

        /// <summary>
        /// Replaces the three event tables with the preset list for the tactic and then stores the
        /// tactic. Read calls this for Siren before it removes the disabled siren categories.
        /// </summary>
        public void ApplyTactic(OutputTactic tactic)
        {
            // Clearing first means a tactic with no preset, or a preset shorter than before,
            // leaves no leftover codes. Every preset below fits within the 15 slots.
            EvClearAll();
            int index = 0;

            if (tactic == OutputTactic.Siren)
            {
                // The Siren preset fills 12 activation slots, 9 deactivation slots and 3
                // always-deactivation slots, all packed from slot 0. The later EvClear calls in
                // Read remove entries from these lists.
                index = 0;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneFire;
                EvActivation[index++] = (UInt16)JournalIDEventCode.StepFireAlarm;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneFireContinued;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneAlarm;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneGuard;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneHA;
                EvActivation[index++] = (UInt16)JournalIDEventCode.StepSuppress;
                EvActivation[index++] = (UInt16)JournalIDEventCode.TFAAlarm;
                EvActivation[index++] = (UInt16)JournalIDEventCode.StepAlarmByDuress;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneLeakWater;
                EvActivation[index++] = (UInt16)JournalIDEventCode.ZoneLeakGas;
                EvActivation[index++] = (UInt16)JournalIDEventCode.LossOfPowerAC;

                index = 0;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.AseptikaOn;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.ZoneFire_Return;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.StepFireAlarmEnd;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.StepSuppress_Return;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.TFAAlarmEnd;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.StepAlarmEndByDuress;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.ZoneLeakWater_Return;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.ZoneLeakGas_Return;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.RecoveryAC;

                index = 0;
                // These slots are filled with numeric codes written directly rather than through
                // JournalIDEventCode.
                EvDeactivationAlways[index++] = (UInt16)778;
                EvDeactivationAlways[index++] = (UInt16)896;
                EvDeactivationAlways[index++] = (UInt16)897;
            }
            else if (tactic == OutputTactic.Fault)
            {
                index = 0;
                // The Fault preset uses 3 activation entries, 1 deactivation entry and 1
                // always-deactivation entry. Some are numeric codes written directly and others
                // come from JournalIDEventCode.
                EvActivation[index++] = (UInt16)914;
                EvActivation[index++] = (UInt16)JournalIDEventCode.LowBattery;
                EvActivation[index++] = (UInt16)JournalIDEventCode.BatteryOutOfOrder;

                index = 0;
                EvDeactivation[index++] = (UInt16)920;

                index = 0;
                EvDeactivationAlways[index++] = (UInt16)896;
            }
            else if (tactic == OutputTactic.TechReaction)
            {
                index = 0;
                EvActivation[index++] = (UInt16)JournalIDEventCode.TechnicalZoneAlarm;

                index = 0;
                EvDeactivation[index++] = (UInt16)JournalIDEventCode.TechnicalZoneAlarmEnd;
            }

            // The tactic is assigned after the tables are built, and it is also assigned for
            // tactics without a preset, whose tables stay all zero.
            Tactic = tactic;
        }

        /// <summary>
        /// Linear search over slots 0 to 14 only. Since empty slots hold 0, a query for code 0
        /// returns true whenever the table has a free slot.
        /// </summary>
        public bool EvIsEnabled(List<UInt16> ev, UInt16 evCode)
        {
            for (int i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                if (ev[i] == evCode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the first occurrence of evCode and shifts every later slot one place left,
        /// writing 0 into slot 14. Only the first match is removed: [A,B,A,C] becomes [B,A,C,0]. If
        /// the code is absent, the table is unchanged.
        /// </summary>
        private void EvClear(List<UInt16> ev, UInt16 evCode)
        {
            bool clear = false;
            for (int i = 0; i < MAX_TABLE_EVENTS; i++)
            {
                // The test reads slot i before it is overwritten. Each earlier step wrote only
                // slot i-1, so this compares against the original value.
                if (ev[i] == evCode)
                {
                    clear = true;
                }
                // Once a match is found, every following slot takes its right neighbour's value.
                // The last slot has no neighbour and gets 0, which keeps the table at 15 entries.
                if (clear)
                {
                    UInt16 nextEvent = 0;
                    if ((i + 1) < MAX_TABLE_EVENTS)
                    {
                        nextEvent = ev[i + 1];
                    }
                    ev[i] = nextEvent;
                }
            }
        }
    }
}
