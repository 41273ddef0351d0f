/*
 * Models one output channel: CommonBlockOutput keeps its settings, many of which never reach the
 * device, and DeviceBlockOutput wraps one instance and packs part of it into a fixed 24-byte
 * record. Reading Buffer packs Tactic, a delay encoded as four timing fields, Invert, Control and
 * eight tactic-specific bytes; assigning Buffer unpacks the same record back into the shared
 * settings. The Tactic setter can clear DelaySec, DelayBefore and WorkTime, so the order in which
 * properties are assigned matters. The wrapper's pass-through properties are excluded from XML
 * serialization, so the settings are serialized once, through CommonDataBlock.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Settings holder for one output. Apart from Tactic, every property simply stores its value.
    /// Each Visibility field records whether the matching option is shown in the WPF user
    /// interface.
    /// </summary>
    public class CommonBlockOutput
    {
        private int _index;
        private string _name;
        private OutputTactic _tactic;
        private List<string> _tacticItems;
        private uint _delaySec;
        private uint _delayBefore;
        private uint _workTime;
        private byte _workMode;
        private uint _workTimeOn1;
        private uint _workTimeOn2;
        private uint _workTimeOn3;
        private uint _workTimeOff1;
        private uint _workTimeOff2;
        private uint _workTimeOff3;
        private byte _invert;
        private System.Windows.Visibility _invertVisible;
        private byte _control;
        private System.Windows.Visibility _controlVisible;
        private byte _controlShort;
        private System.Windows.Visibility _controlShortVisible;
        private byte _controlWhenActive;
        private System.Windows.Visibility _controlWhenActiveVisible;
        private byte _restartOnNewEvent;
        private System.Windows.Visibility _restartOnNewEventVisible;
        private byte _playTillTheEnd;
        private byte _controlOn;
        private byte _controlOff;
        /// <summary>
        /// TermoIndex selects a row in the mode table that DeviceBlockOutput.Read uses. TermoMin
        /// and TermoMax travel in the record as 16-bit signed values.
        /// </summary>
        private uint _termoIndex;
        private uint _termoGid;
        private uint _termoIndexEx;
        private bool _isTelemExSupported;
        private Int16 _termoMin;
        private Int16 _termoMax;
        private bool _isOutSirenOnExit;
        private bool _isOutSirenOnEntrance;
        private bool _isSirenGuard;
        private bool _isSirenFire;
        private bool _isSirenSuppress;
        private bool _isSirenLink;
        private bool _isTechTech;
        private bool _isTechWater;
        private bool _isTechGas;
        /// <summary>
        /// These event code lists start empty in the constructor and are not part of the 24-byte
        /// record.
        /// </summary>
        private List<UInt16> _evActivation;
        private List<UInt16> _evDeactivation;
        private List<UInt16> _evDeactivationAlways;
        private byte _power;
        private Int16 _termoTarget;
        private UInt16 _termoGister;
        private bool _termoIsCool;

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Assigning the tactic it already has does nothing, so the resets below run only on an
        /// actual change.
        /// </summary>
        public OutputTactic Tactic
        {
            get { return _tactic; }
            set
            {
                if (_tactic != value)
                {
                    _tactic = value;

                    // The listed tactics keep their DelaySec; every other tactic, including Remote
                    // and Termostat, zeroes it.
                    switch (value)
                    {
                        case OutputTactic.Siren:
                        case OutputTactic.Fire:
                        case OutputTactic.ActivateModeOn:
                        case OutputTactic.ActivateModeOff:
                        case OutputTactic.MiragAlarm:
                        case OutputTactic.EmergencyChannel:
                        case OutputTactic.TechReaction:
                        case OutputTactic.MiragWarning:
                        case OutputTactic.UserReaction:
                        case OutputTactic.RelayFault:
                            break;
                        default:
                            DelaySec = 0;
                            break;
                    }

                    // These tactics get no start delay and WorkTime = UInt32.MaxValue. One case is
                    // matched by comparing the text from Attributes.ToText with a fixed label
                    // rather than by enum value, so changing that label's text changes which
                    // tactic takes this branch.
                    if (value == OutputTactic.Remote ||
                        value == OutputTactic.Lamp ||
                        Attributes.ToText(value) == "Режим охраны" ||
                        value == OutputTactic.Termostat ||
                        value == OutputTactic.Termostat2 ||
                        value == OutputTactic.LockGuard ||
                        value == OutputTactic.OnlineStateAlarm)
                    {
                        DelayBefore = 0;
                        WorkTime = UInt32.MaxValue;
                    }
                }
            }
        }

        public List<string> TacticItems
        {
            get { return _tacticItems; }
            set { _tacticItems = value; }
        }

        public uint DelaySec
        {
            get { return _delaySec; }
            set { _delaySec = value; }
        }

        public uint DelayBefore
        {
            get { return _delayBefore; }
            set { _delayBefore = value; }
        }

        public uint WorkTime
        {
            get { return _workTime; }
            set { _workTime = value; }
        }

        public byte WorkMode
        {
            get { return _workMode; }
            set { _workMode = value; }
        }

        public uint WorkTimeOn1
        {
            get { return _workTimeOn1; }
            set { _workTimeOn1 = value; }
        }

        public uint WorkTimeOn2
        {
            get { return _workTimeOn2; }
            set { _workTimeOn2 = value; }
        }

        public uint WorkTimeOn3
        {
            get { return _workTimeOn3; }
            set { _workTimeOn3 = value; }
        }

        public uint WorkTimeOff1
        {
            get { return _workTimeOff1; }
            set { _workTimeOff1 = value; }
        }

        public uint WorkTimeOff2
        {
            get { return _workTimeOff2; }
            set { _workTimeOff2 = value; }
        }

        public uint WorkTimeOff3
        {
            get { return _workTimeOff3; }
            set { _workTimeOff3 = value; }
        }

        public byte Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        public System.Windows.Visibility InvertVisible
        {
            get { return _invertVisible; }
            set { _invertVisible = value; }
        }

        public byte Control
        {
            get { return _control; }
            set { _control = value; }
        }

        public System.Windows.Visibility ControlVisible
        {
            get { return _controlVisible; }
            set { _controlVisible = value; }
        }

        public byte ControlShort
        {
            get { return _controlShort; }
            set { _controlShort = value; }
        }

        public System.Windows.Visibility ControlShortVisible
        {
            get { return _controlShortVisible; }
            set { _controlShortVisible = value; }
        }

        public byte ControlWhenActive
        {
            get { return _controlWhenActive; }
            set { _controlWhenActive = value; }
        }

        public System.Windows.Visibility ControlWhenActiveVisible
        {
            get { return _controlWhenActiveVisible; }
            set { _controlWhenActiveVisible = value; }
        }

        public byte RestartOnNewEvent
        {
            get { return _restartOnNewEvent; }
            set { _restartOnNewEvent = value; }
        }

        public System.Windows.Visibility RestartOnNewEventVisible
        {
            get { return _restartOnNewEventVisible; }
            set { _restartOnNewEventVisible = value; }
        }

        public byte PlayTillTheEnd
        {
            get { return _playTillTheEnd; }
            set { _playTillTheEnd = value; }
        }

        public byte ControlOn
        {
            get { return _controlOn; }
            set { _controlOn = value; }
        }

        public byte ControlOff
        {
            get { return _controlOff; }
            set { _controlOff = value; }
        }

        public uint TermoIndex
        {
            get { return _termoIndex; }
            set { _termoIndex = value; }
        }

        public uint TermoGid
        {
            get { return _termoGid; }
            set { _termoGid = value; }
        }

        public uint TermoIndexEx
        {
            get { return _termoIndexEx; }
            set { _termoIndexEx = value; }
        }

        public bool IsTelemExSupported
        {
            get { return _isTelemExSupported; }
            set { _isTelemExSupported = value; }
        }

        public Int16 TermoMin
        {
            get { return _termoMin; }
            set { _termoMin = value; }
        }

        public Int16 TermoMax
        {
            get { return _termoMax; }
            set { _termoMax = value; }
        }

        public bool IsOutSirenOnExit
        {
            get { return _isOutSirenOnExit; }
            set { _isOutSirenOnExit = value; }
        }

        public bool IsOutSirenOnEntrance
        {
            get { return _isOutSirenOnEntrance; }
            set { _isOutSirenOnEntrance = value; }
        }

        public bool IsSirenGuard
        {
            get { return _isSirenGuard; }
            set { _isSirenGuard = value; }
        }

        public bool IsSirenFire
        {
            get { return _isSirenFire; }
            set { _isSirenFire = value; }
        }

        public bool IsSirenSuppress
        {
            get { return _isSirenSuppress; }
            set { _isSirenSuppress = value; }
        }

        public bool IsSirenLink
        {
            get { return _isSirenLink; }
            set { _isSirenLink = value; }
        }

        public bool IsTechTech
        {
            get { return _isTechTech; }
            set { _isTechTech = value; }
        }

        public bool IsTechWater
        {
            get { return _isTechWater; }
            set { _isTechWater = value; }
        }

        public bool IsTechGas
        {
            get { return _isTechGas; }
            set { _isTechGas = value; }
        }

        public List<UInt16> EvActivation
        {
            get { return _evActivation; }
            set { _evActivation = value; }
        }

        public List<UInt16> EvDeactivation
        {
            get { return _evDeactivation; }
            set { _evDeactivation = value; }
        }

        public List<UInt16> EvDeactivationAlways
        {
            get { return _evDeactivationAlways; }
            set { _evDeactivationAlways = value; }
        }

        public byte Power
        {
            get { return _power; }
            set { _power = value; }
        }

        public Int16 TermoTarget
        {
            get { return _termoTarget; }
            set { _termoTarget = value; }
        }

        public UInt16 TermoGister
        {
            get { return _termoGister; }
            set { _termoGister = value; }
        }

        public bool TermoIsCool
        {
            get { return _termoIsCool; }
            set { _termoIsCool = value; }
        }

        /// <summary>
        /// Defaults: WorkTime starts at UInt32.MaxValue, and the first on/off pair is 500 each
        /// while the other pairs are 0. The guard, fire, suppress, link and tech flags are on,
        /// water and gas are off, and Power is 70. Every optional control starts at 0 and hidden.
        /// </summary>
        public CommonBlockOutput()
        {
            _tacticItems = new List<string>();

            WorkTime = UInt32.MaxValue;
            WorkMode = 0;
            WorkTimeOn1 = 500;
            WorkTimeOn2 = 0;
            WorkTimeOn3 = 0;
            WorkTimeOff1 = 500;
            WorkTimeOff2 = 0;
            WorkTimeOff3 = 0;

            _evActivation = new List<ushort>();
            _evDeactivation = new List<ushort>();
            _evDeactivationAlways = new List<ushort>();

            IsSirenGuard = true;
            IsSirenFire = true;
            IsSirenSuppress = true;
            IsSirenLink = true;
            IsTechTech = true;
            IsTechWater = false;
            IsTechGas = false;

            ControlOn = 0;
            ControlOff = 0;
            Power = 70;
            Control = 0;
            ControlVisible = System.Windows.Visibility.Collapsed;
            Invert = 0;
            InvertVisible = System.Windows.Visibility.Collapsed;
            ControlShort = 0;
            ControlShortVisible = System.Windows.Visibility.Collapsed;
            ControlWhenActive = 0;
            ControlWhenActiveVisible = System.Windows.Visibility.Collapsed;
            RestartOnNewEvent = 0;
            RestartOnNewEventVisible = System.Windows.Visibility.Collapsed;
        }
    }


    /// <summary>
    /// Fixed-size view of one CommonBlockOutput that the device reads and writes as a TOTAL_SIZE
    /// byte record.
    /// </summary>
    public class DeviceBlockOutput
    {
        /// <summary>
        /// One tactic byte, three 4-byte timing fields, the repeat, Invert and Control bytes and
        /// eight term bytes give 1 + 12 + 3 + 8 = 24.
        /// </summary>
        public const int TOTAL_SIZE = 24;

        private CommonBlockOutput _commonDataBlock;

        public CommonBlockOutput CommonDataBlock
        {
            get { return _commonDataBlock; }
            set { _commonDataBlock = value; }
        }

        /// <summary>
        /// Each pass-through property reads and writes the shared CommonDataBlock, so a change made
        /// through either object is the same data. XmlIgnore keeps these properties out of the
        /// serialized form, so the settings are not written twice.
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
        public System.Windows.Visibility InvertVisible
        {
            get { return _commonDataBlock.InvertVisible; }
            set { _commonDataBlock.InvertVisible = value; }
        }

        [XmlIgnore]
        public byte Control
        {
            get { return _commonDataBlock.Control; }
            set { _commonDataBlock.Control = value; }
        }

        [XmlIgnore]
        public System.Windows.Visibility ControlVisible
        {
            get { return _commonDataBlock.ControlVisible; }
            set { _commonDataBlock.ControlVisible = value; }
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
        public Int16 TermoMin
        {
            get { return _commonDataBlock.TermoMin; }
            set { _commonDataBlock.TermoMin = value; }
        }

        [XmlIgnore]
        public Int16 TermoMax
        {
            get { return _commonDataBlock.TermoMax; }
            set { _commonDataBlock.TermoMax = value; }
        }

        /// <summary>
        /// Reading builds a fresh 24-byte record from the current settings, and assigning parses
        /// one into them; the bytes themselves are not stored.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get
            {
                return Read();
            }
            set
            {
                Write(value);
            }
        }

        [XmlIgnore]
        public uint DelaySec
        {
            get { return _commonDataBlock.DelaySec; }
            set { _commonDataBlock.DelaySec = value; }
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

        /// <summary>
        /// Creates the settings object first, because the pass-through setters below dereference
        /// it.
        /// </summary>
        public DeviceBlockOutput()
        {
            CommonDataBlock = new CommonBlockOutput();
            IsOutSirenOnExit = false;
            IsOutSirenOnEntrance = false;
        }

        /// <summary>
        /// Restores defaults only for the settings the record carries, plus the thermostat and
        /// siren-exit/entrance values. Other CommonBlockOutput settings such as WorkTime or the
        /// siren reaction flags keep their values. TacticItems is cleared in place, so anything
        /// holding the same list sees it emptied.
        /// </summary>
        public void Factory()
        {
            Tactic = OutputTactic.Unknow;
            // The Tactic setter acts only on a change, so DelaySec is zeroed explicitly here even
            // when the tactic was already Unknow.
            DelaySec = 0;
            Invert = 0;
            InvertVisible = System.Windows.Visibility.Collapsed;
            Control = 0;
            ControlVisible = System.Windows.Visibility.Collapsed;
            TacticItems.Clear();
            TermoIndex = 0;
            TermoGid = 0;
            TermoIndexEx = 0;
            IsTelemExSupported = false;
            TermoMin = 0;
            TermoMax = 0;
            IsOutSirenOnExit = false;
            IsOutSirenOnEntrance = false;
        }

        /// <summary>
        /// Packs the fields in the order shown; the term bytes stay zero unless the tactic gives
        /// them a meaning.
        /// </summary>
        private byte[] Read()
        {
            // These starting values are always replaced, because TimeToFactors assigns all four on
            // every path.
            UInt32 mask = 1;
            UInt32 maskStart = 1;
            UInt32 factor = 10;
            byte repeat = 1;

            // DelaySec is the only timing setting carried in the record; DelayBefore, WorkTime and
            // the on/off times are not sent.
            TimeToFactors(DelaySec, ref mask, ref maskStart, ref factor, ref repeat);

            ByteList bl = new ByteList();

            // Tactic goes out as one byte, so its numeric value must fit in 0 to 255.
            bl.AddByte8((byte)Tactic);
            bl.AddByte32(mask, Endianess.Little);
            bl.AddByte32(maskStart, Endianess.Little);
            bl.AddByte32(factor, Endianess.Little);
            bl.AddByte8(repeat);
            bl.AddByte8(Invert);
            bl.AddByte8(Control);

            byte term1 = 0;
            byte term2 = 0;
            byte term3 = 0;
            byte term4 = 0;
            byte term5 = 0;
            byte term6 = 0;
            byte term7 = 0;
            byte term8 = 0;

            // For Termostat without the extended telemetry flag, term1 and term2 hold a mode and
            // function pair, and term3 to term6 hold the two limits low byte first. With the flag
            // set, all eight bytes stay zero.
            if(Tactic == OutputTactic.Termostat)
            {
                #region Termo

                if (IsTelemExSupported == false)
                {
                    byte modeTerm1;
                    byte functionTerm2;

                    // TermoIndex 0 maps to (5, 0), and 1 to 4 map to mode 30 with function 0 to 3.
                    // Any other index, such as 255 from an unrecognized pair, is written as (0,
                    // 0).
                    switch(TermoIndex)
                    {
                        case 0:
                            modeTerm1 = 5;
                            functionTerm2 = 0;
                            break;
                        case 1:
                            modeTerm1 = 30;
                            functionTerm2 = 0;
                            break;
                        case 2:
                            modeTerm1 = 30;
                            functionTerm2 = 1;
                            break;
                        case 3:
                            modeTerm1 = 30;
                            functionTerm2 = 2;
                            break;
                        case 4:
                            modeTerm1 = 30;
                            functionTerm2 = 3;
                            break;
                        default:
                            modeTerm1 = 0;
                            functionTerm2 = 0;
                            break;
                    }

                    term1 = modeTerm1;
                    term2 = functionTerm2;

                    // Splits the signed value low byte first: TermoMin = -5 is 0xFFFB, giving
                    // term3 = 0xFB and term4 = 0xFF.
                    term3 = (byte)TermoMin;
                    term4 = (byte)(TermoMin >> 8);

                    term5 = (byte)TermoMax;
                    term6 = (byte)(TermoMax >> 8);

                }

                #endregion
            }
            else if(Tactic == OutputTactic.Siren || Tactic == OutputTactic.MiragAlarm)
            {
                // Bit 0 carries IsOutSirenOnExit and bit 1 carries IsOutSirenOnEntrance, so both
                // set gives 1 + 2 = 3.
                term1 = (byte)((IsOutSirenOnExit ? 1 : 0) + (IsOutSirenOnEntrance ? 2 : 0));
            }

            // All eight term bytes are always written, which keeps the record at 24 bytes whatever
            // the tactic.
            bl.AddByte8(term1);
            bl.AddByte8(term2);
            bl.AddByte8(term3);
            bl.AddByte8(term4);
            bl.AddByte8(term5);
            bl.AddByte8(term6);
            bl.AddByte8(term7);
            bl.AddByte8(term8);

            return bl.Buffer;
        }

        /// <summary>
        /// Unpacks a record laid out as Read produces it, field by field in the same order.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            // Tactic must be assigned before DelaySec: its setter may zero DelaySec, and the
            // decoded delay assigned next replaces that zero.
            Tactic = (OutputTactic)bl.GetByte8();
            UInt32 mask = bl.GetByte32(Endianess.Little);
            UInt32 maskStart = bl.GetByte32(Endianess.Little);
            UInt32 factor = bl.GetByte32(Endianess.Little);
            byte repeat = bl.GetByte8();
            DelaySec = FactorsToTime(mask, maskStart, factor, repeat);
            Invert = bl.GetByte8();
            Control = bl.GetByte8();
            // All eight term bytes are consumed before any is interpreted, so the read position is
            // the same for every tactic.
            byte term1 = bl.GetByte8();
            byte term2 = bl.GetByte8();
            byte term3 = bl.GetByte8();
            byte term4 = bl.GetByte8();
            byte term5 = bl.GetByte8();
            byte term6 = bl.GetByte8();
            byte term7 = bl.GetByte8();
            byte term8 = bl.GetByte8();

            if (Tactic == OutputTactic.Termostat)
            {
                #region Termo

                // With the extended flag set, TermoIndex, TermoMin and TermoMax keep their current
                // values.
                if (IsTelemExSupported == false)
                {
                    byte modeTerm1 = term1;
                    byte functionTerm2 = term2;

                    // Reverses the table in Read. An unknown pair becomes TermoIndex 255, which
                    // Read would send back as (0, 0).
                    if (modeTerm1 == 5 && functionTerm2 == 0)
                    {
                        TermoIndex = 0;
                    }
                    else if (modeTerm1 == 30 && functionTerm2 == 0)
                    {
                        TermoIndex = 1;
                    }
                    else if (modeTerm1 == 30 && functionTerm2 == 1)
                    {
                        TermoIndex = 2;
                    }
                    else if (modeTerm1 == 30 && functionTerm2 == 2)
                    {
                        TermoIndex = 3;
                    }
                    else if (modeTerm1 == 30 && functionTerm2 == 3)
                    {
                        TermoIndex = 4;
                    }
                    else
                    {
                        TermoIndex = 255;
                    }

                    // Rebuilds the signed value from the little-endian bytes: 0xFB + (0xFF << 8) =
                    // 65531, which the Int16 cast turns back into -5.
                    TermoMin = (Int16)(term3 + (term4 << 8));

                    TermoMax = (Int16)(term5 + (term6 << 8));
                }

                #endregion
            }
            else if (Tactic == OutputTactic.Siren || Tactic == OutputTactic.MiragAlarm)
            {
                // Each flag comes from its own bit, so any other bits in term1 are ignored.
                IsOutSirenOnExit = (term1 & 1) != 0;
                IsOutSirenOnEntrance = (term1 & 2) != 0;
            }
        }

        /// <summary>
        /// Encodes a delay as (mask, maskStart, factor, repeat). Three values get fixed patterns
        /// with repeat = 1: 0 gives (1, 1, 10), 0xFFFFFFFE gives (1, 2, 5) and 0xFFFFFFFF gives (1,
        /// 1, 1). Any other delay gives (2, 2, tim * 10) with repeat = 0, so 7 becomes factor 70.
        /// </summary>
        private void TimeToFactors(UInt32 tim, ref UInt32 mask, ref UInt32 maskStart, ref UInt32 factor, ref byte repeat)
        {
            if (tim == 0)
            {
                mask = 0x0001;
                maskStart = 0x0001;
                factor = 10;
                repeat = 0x01;
            }
            else if (tim == 0xFFFFFFFE)
            {
                mask = 0x0001;
                maskStart = 0x0002;
                factor = 5;
                repeat = 0x01;
            }
            else if (tim == 0xFFFFFFFF)
            {
                mask = 0x0001;
                maskStart = 0x0001;
                factor = 1;
                repeat = 0x01;
            }
            else
            {
                mask = 0x0002;
                maskStart = 0x0002;
                factor = tim * 10;
                repeat = 0x00;
            }
        }

        /// <summary>
        /// Inverse of TimeToFactors: the three fixed patterns map back to 0, 0xFFFFFFFE and
        /// 0xFFFFFFFF. Mask, maskStart and repeat are compared only to spot those patterns. A delay
        /// of 1 encodes as factor 10 with mask 2, so it does not match the first pattern and still
        /// decodes to 1.
        /// </summary>
        private UInt32 FactorsToTime(UInt32 mask, UInt32 maskStart, UInt32 factor, byte repeat)
        {
            if ((mask == 0x0001) && (maskStart == 0x0001) && (factor == 10) && (repeat == 0x01))
            {
                return 0;
            }
            else if ((mask == 0x0001) && (maskStart == 0x0002) && (factor == 5) && (repeat == 0x01))
            {
                return 0xFFFFFFFE;
            }
            else if ((mask == 0x0001) && (maskStart == 0x0001) && (factor == 1) && (repeat == 0x01))
            {
                return 0xFFFFFFFF;
            }
            else
            {
                // Integer division drops any remainder, so a factor of 70 gives 7 and a factor of
                // 75 from the device also reads as 7.
                return factor / 10;
            }
        }
    }
}
