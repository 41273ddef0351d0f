/*
 * Defines a sensor slot record and a search entry built from a shorter record.
 * DeviceBlockLiviSensor packs each slot into a fixed 15-byte record. The middle part of that
 * record changes layout with the channel number and the sensor type, and the slot keeps a
 * DeviceBlockShl loop in step with its flag byte and type. LiviSearchInfo decodes a 7-byte record
 * (serial, type, signal strength) and copies serial and type into a channel-0
 * DeviceBlockLiviSensor, which its title, icon and signal properties then use. Records on a
 * nonzero channel are only fully decoded once ParseSecondaryChannelData supplies the type of the
 * matching channel-0 record.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// One found sensor. Buffer decodes its record, and the selection, enable and number properties
    /// raise change notifications only when their value really changes.
    /// </summary>
    public class LiviSearchInfo : ModuleNotifyBase
    {
        /// <summary>
        /// Serial (4, little-endian) + type (2, little-endian) + Rssi (1) = 7 bytes.
        /// </summary>
        public const int TOTAL_SIZE = 7;
        
        private byte _liviNumChannel;
         private uint _liviSerial;
        private ushort _liviTyp;
        private sbyte _rssi;
        private bool _selectedToAdd;
        private bool _enabledToAdd;
        private int _indexInFound;
        private string _numberAfterAdd;
        private int _indexAfterAdd;
        private int _numberFlexAfterAdd;

        /// <summary>
        /// BlDvn supplies the type title and the signal conversions. While it is null,
        /// TypeStrAfterAdd shows only the serial part, and RssiSticks and RssiText return 0 and an
        /// empty string.
        /// </summary>
        public DeviceBlockDvn BlDvn { get; set; }
        public DeviceBlockLiviSensor DblSensor { get; set; }

        public byte LNumCh
        {
            get
            {
                return _liviNumChannel;
            }
            set
            {
                _liviNumChannel = value;
            }
        }

        public uint LSrl
        {
            get
            {
                return _liviSerial;
            }
            set { _liviSerial = value; }
        }
        public ushort LTyp
        {
            get
            {
                return _liviTyp;
            }
            set { _liviTyp = value; }
        }
        public sbyte Rssi
        {
            get
            {
                return _rssi;
            }
            set { _rssi = value; }
        }

        /// <summary>
        /// Assigning the value it already holds raises no notification, so repeated assignments
        /// notify only once.
        /// </summary>
        public bool SelectedToAdd
        {
            get
            {
                return _selectedToAdd;
            }
            set
            {
                if (_selectedToAdd != value)
                {
                    _selectedToAdd = value;
                    this.OnPropertyChanged("SelectedToAdd");
                }
            }
        }

        public bool EnabledToAdd
        {
            get
            {
                return _enabledToAdd;
            }
            set
            {
                if (_enabledToAdd != value)
                {
                    _enabledToAdd = value;
                    this.OnPropertyChanged("EnabledToAdd");
                }
            }
        }

        [XmlIgnore]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public int IndexInFound { get { return _indexInFound; } set { _indexInFound = value; } }

        [XmlIgnore]
        public ImageSource TypImageAfterAdd
        {
            get
            {
                return GuiImages.GetLiviIconBySensor(LTyp);
            }
        }

        [XmlIgnore]
        public string NumberAfterAdd
        {
            get
            {
                return _numberAfterAdd;
            }
            // A null assignment is ignored, so once a number is set it cannot be cleared back to
            // null through this setter.
            set
            {
                if (value != null && _numberAfterAdd != value)
                {
                    _numberAfterAdd = value;
                    this.OnPropertyChanged("NumberAfterAdd");
                }
            }
        }

        [XmlIgnore]
        public int IndexAfterAdd { get { return _indexAfterAdd; } set { _indexAfterAdd = value; } }

        [XmlIgnore]
        public int NumberFlexAfterAdd { get { return _numberFlexAfterAdd; } set { _numberFlexAfterAdd = value; } }

        [XmlIgnore]
        public string TypeStrAfterAdd
        {
            // Builds title + channel suffix + " №" + serial, for example title + " №1234" for
            // serial 1234. Without BlDvn the result is just " №1234", leading space included. With
            // serial 0 the number part is left out, so with no BlDvn as well the result is empty.
            get
            {
                String sTitle = "";
                if (BlDvn != null)
                {
                    sTitle = RadioSensorsTypes.GetRadioSensorsByType(0, LTyp, this.BlDvn).Title;
                    if (DblSensor != null)
                    {
                        sTitle += DblSensor.LiviSensorNameSuffixByChannel;
                    }
                }

                if (LSrl != 0)
                {
                    sTitle += " №" + LSrl.ToString();
                }
                return sTitle;
            }
        }

        [XmlIgnore]
        public sbyte RssiSticks { get { if (this.BlDvn == null) return 0; else return this.BlDvn.ConvRssiToSticks(this.Rssi); } }
        [XmlIgnore]
        public String RssiText { get { if (BlDvn == null) return ""; else return this.BlDvn.ConvRssiToText(this.Rssi); } }

        /// <summary>
        /// DblSensor starts as a fresh channel-0 sensor, so TypeStrAfterAdd can append its suffix
        /// before any Buffer is assigned.
        /// </summary>
        public LiviSearchInfo(int idx)
        {
            _indexInFound = idx;
            BlDvn = null;

            SelectedToAdd = false;
            EnabledToAdd = true;
            DblSensor = new DeviceBlockLiviSensor();
            this.IndexAfterAdd = -1;
            this.NumberFlexAfterAdd = -1;
            this.LNumCh = 0;
        }

        private Byte[] Read()
        {
            var bl = new ByteList();

            bl.AddByte32(LSrl, Endianess.Little);
            bl.AddByte16(LTyp, Endianess.Little);
            // The signed value is stored as its raw byte, so -70 becomes 0xBA; Write casts it back
            // to -70.
            bl.AddByte8((Byte)Rssi); // sbyte

            return bl.Buffer;
        }

        /// <summary>
        /// Consumes 7 bytes in the order Read writes them. DblSensor gets the serial and type but
        /// keeps channel 0.
        /// </summary>
        private void Write(byte[] buffer)
        {
            var bl = new ByteList(buffer);

            LSrl = bl.GetByte32(Endianess.Little);
            LTyp = bl.GetByte16(Endianess.Little);

            // создаём одноканальное устройство, т.к. мы его не узнаём, пока шлейфы ему не назначим
            this.DblSensor.LSrl = LSrl;
            this.DblSensor.LTyp = LTyp;

            Rssi = (sbyte)bl.GetByte8(); // sbyte
        }
    }
    /// <summary>
    /// One sensor slot. LNumCh lives in the last byte of the record and decides how bytes 4..13 are
    /// laid out, so Write reads buffer[14] before decoding anything else.
    /// </summary>
    public class DeviceBlockLiviSensor : ModuleNotifyBase
    {
        /// <summary>
        /// Every branch of Read yields exactly this size: 4 bytes of serial, 10 type-dependent
        /// bytes and 1 channel byte.
        /// </summary>
        public const int TOTAL_SIZE = 15;
        private uint _liviSerial;
        private ushort _liviTyp;
        private uint _liviSignature;
        private byte _liviTime;
        private byte _liviFlags;

        private ushort _liviParam;
        private byte _liviNumChannel;

        /// <summary>
        /// Raw record that Write keeps for a nonzero channel until ParseSecondaryChannelData knows
        /// the type. It stays null for a slot only ever written as channel 0.
        /// </summary>
        private byte[] _buffer;

        /// <summary>
        /// Loop settings tied to the flag byte. Read derives LFlgs from this loop for most
        /// branches, and Write and ParseSecondaryChannelData push LFlgs into it.
        /// </summary>
        private DeviceBlockShl _shl;

        // Параметры пультов и брелоков
        private ushort _btn1;
        private ushort _btn2;
        private ushort _btn3;
        private ushort _btn4;

        public byte LNumCh
        {
            get
            {
                return _liviNumChannel;
            }
            set
            {
                _liviNumChannel = value;
            }
        }

        public uint LSrl
        {
            get
            {
                return _liviSerial;
            }
            set { _liviSerial = value; }
        }
        public ushort LTyp
        {
            get
            {
                return _liviTyp;
            }
            set { _liviTyp = value; }
        }
        public uint LSign
        {
            get
            {
                return _liviSignature;
            }
            set { _liviSignature = value; }
        }

        // Свободные интервалы. Более точная итерация подбирается так : Итерация=Программируемая_Итерация * (0,25 с.)
        public byte LTime
        {
            get
            {
                return _liviTime;
            }
            set { _liviTime = value; }
        }
        public byte LFlgs
        {
            get
            {
                return _liviFlags;
            }
            set { _liviFlags = value; }
        }

        public DeviceBlockShl Shl
        {
            get
            {
                return _shl;
            }
            set { _shl = value; }
        }

        // param
        public UInt16 LPrm { get { return _liviParam; } set { _liviParam = value; } }
        public UInt16 Btn1 { get { return _btn1; } set { _btn1 = value; } }
        public UInt16 Btn2 { get { return _btn2; } set { _btn2 = value; } }
        public UInt16 Btn3 { get { return _btn3; } set { _btn3 = value; } }
        public UInt16 Btn4 { get { return _btn4; } set { _btn4 = value; } }

        /// <summary>
        /// Each Btn word is split into fields: bits 0-4 action, bits 5-7 state, bits 8-13 output
        /// parameter. Each setter replaces only its own bits and masks the input to the field
        /// width, so an action value of 33 is stored as 33 &amp; 0x1F = 1.
        /// </summary>
        [XmlIgnore]
        public EAction KFAction1 { get { return (EAction)(Btn1 & ((UInt16)0x1F)); } set { UInt16 newVal = (UInt16)((UInt16)Btn1 & (UInt16)0xFFE0); newVal |= (UInt16)(((UInt16)value) & 0x1F); Btn1 = newVal; } }
        [XmlIgnore]
        public EAction KFAction2 { get { return (EAction)(Btn2 & ((UInt16)0x1F)); } set { UInt16 newVal = (UInt16)((UInt16)Btn2 & (UInt16)0xFFE0); newVal |= (UInt16)(((UInt16)value) & 0x1F); Btn2 = newVal; } }
        [XmlIgnore]
        public EAction KFAction3 { get { return (EAction)(Btn3 & ((UInt16)0x1F)); } set { UInt16 newVal = (UInt16)((UInt16)Btn3 & (UInt16)0xFFE0); newVal |= (UInt16)(((UInt16)value) & 0x1F); Btn3 = newVal; } }
        [XmlIgnore]
        public EAction KFAction4 { get { return (EAction)(Btn4 & ((UInt16)0x1F)); } set { UInt16 newVal = (UInt16)((UInt16)Btn4 & (UInt16)0xFFE0); newVal |= (UInt16)(((UInt16)value) & 0x1F); Btn4 = newVal; } }

        /// <summary>
        /// State occupies bits 5-7, and 0xFF1F clears exactly those bits. For example, Btn1 0x0001
        /// with state value 2 becomes 0x0001 | (2 &lt;&lt; 5) = 0x0041.
        /// </summary>
        [XmlIgnore]
        public ELiviState KFState1 { get { return (ELiviState)((Btn1 >> 5) & 0x7); } set { UInt16 newVal = (UInt16)((UInt16)Btn1 & 0xFF1F); newVal |= (UInt16)((((UInt16)value) & 0x7) << 5); Btn1 = newVal; } }
        [XmlIgnore]
        public ELiviState KFState2 { get { return (ELiviState)((Btn2 >> 5) & 0x7); } set { UInt16 newVal = (UInt16)((UInt16)Btn2 & 0xFF1F); newVal |= (UInt16)((((UInt16)value) & 0x7) << 5); Btn2 = newVal; } }
        [XmlIgnore]
        public ELiviState KFState3 { get { return (ELiviState)((Btn3 >> 5) & 0x7); } set { UInt16 newVal = (UInt16)((UInt16)Btn3 & 0xFF1F); newVal |= (UInt16)((((UInt16)value) & 0x7) << 5); Btn3 = newVal; } }
        [XmlIgnore]
        public ELiviState KFState4 { get { return (ELiviState)((Btn4 >> 5) & 0x7); } set { UInt16 newVal = (UInt16)((UInt16)Btn4 & 0xFF1F); newVal |= (UInt16)((((UInt16)value) & 0x7) << 5); Btn4 = newVal; } }

        /// <summary>
        /// Six bits at positions 8-13. Setting 5 on 0x0021 gives (0x0021 &amp; 0xC0FF) | (5
        /// &lt;&lt; 8) = 0x0521, and a value of 70 is stored as 70 &amp; 0x3F = 6.
        /// </summary>
        [XmlIgnore]
        public int KFParamOut1 { get { return (Btn1 >> 8) & 0x3F; } set { UInt16 newVal = (UInt16)((UInt16)Btn1 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0x3F) << 8); Btn1 = newVal; } }
        [XmlIgnore]
        public int KFParamOut2 { get { return (Btn2 >> 8) & 0x3F; } set { UInt16 newVal = (UInt16)((UInt16)Btn2 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0x3F) << 8); Btn2 = newVal; } }
        [XmlIgnore]
        public int KFParamOut3 { get { return (Btn3 >> 8) & 0x3F; } set { UInt16 newVal = (UInt16)((UInt16)Btn3 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0x3F) << 8); Btn3 = newVal; } }
        [XmlIgnore]
        public int KFParamOut4 { get { return (Btn4 >> 8) & 0x3F; } set { UInt16 newVal = (UInt16)((UInt16)Btn4 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0x3F) << 8); Btn4 = newVal; } }

        /// <summary>
        /// Reads only the low four bits (8-11) of the range KFParamOut uses, so the two share
        /// storage. Its setter clears all six bits, so setting it also zeroes bits 12-13 of the
        /// output parameter.
        /// </summary>
        [XmlIgnore]
        public int KFParamRaz1 { get { return (Btn1 >> 8) & 0xF; } set { UInt16 newVal = (UInt16)((UInt16)Btn1 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0xF) << 8); Btn1 = newVal; } }
        [XmlIgnore]
        public int KFParamRaz2 { get { return (Btn2 >> 8) & 0xF; } set { UInt16 newVal = (UInt16)((UInt16)Btn2 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0xF) << 8); Btn2 = newVal; } }
        [XmlIgnore]
        public int KFParamRaz3 { get { return (Btn3 >> 8) & 0xF; } set { UInt16 newVal = (UInt16)((UInt16)Btn3 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0xF) << 8); Btn3 = newVal; } }
        [XmlIgnore]
        public int KFParamRaz4 { get { return (Btn4 >> 8) & 0xF; } set { UInt16 newVal = (UInt16)((UInt16)Btn4 & 0xC0FF); newVal |= (UInt16)((((UInt16)value) & 0xF) << 8); Btn4 = newVal; } }

        [XmlIgnore]
        public Byte[] Buffer { get { return this.Read(); } set { this.Write(value); } }

        /// <summary>
        /// 1-based slot number set by DeviceBlockLivi; it is not part of the byte record.
        /// </summary>
        [XmlIgnore]
        public int Index { get; set; }

        [XmlIgnore]
        public bool LiviIsShock { get { return (this.LTyp == 0x100E) || (this.LTyp == 0x110E); } }
        [XmlIgnore]
        public bool LiviIsGlass { get { return (this.LTyp == 0x1008); } }
        [XmlIgnore]
        public bool LiviIsFire { get { return (this.LTyp == 0x1002) || (this.LTyp == 0x1102); } }
        [XmlIgnore]
        public bool LiviIsWaterLeak { get { return (this.LTyp == 0x1003); } }
        /// <summary>
        /// Type codes whose records can span more than one channel. They are the same set that
        /// receives a channel suffix in LiviSensorNameSuffixByChannel.
        /// </summary>
        [XmlIgnore]
        public bool LiviIsMultichannel { get { if (this.LiviIsWaterLeak || this.LTyp == 0x1008 || this.LTyp == 0x1016 || this.LTyp == 0x100F || this.LTyp == 0x110E || this.LTyp == 0x1201) return true; else return false; } }

        [XmlIgnore]
        public String LiviSensorNameSuffixByChannel
        {
            // The suffix depends only on whether the channel is 0. For example, type 0x1003 on
            // channel 1 gives " (" + the localized "ch" resource + " B)". Type 0x1201 gets a
            // suffix only on a nonzero channel, and types not listed get an empty string.
            get
            {
                if (this.LiviIsWaterLeak || this.LTyp == 0x100F)
                    return " (" + Application.Current.FindResource("ch").ToString() + " " + (this.LNumCh == 0 ? "A" : "B") + ")";
                else if (this.LTyp == 0x1008)
                    return " (" + (this.LNumCh == 0 ? Application.Current.FindResource("breaking").ToString() : Application.Current.FindResource("reedSwitch").ToString()) + ")";
                else if (this.LTyp == 0x1016)
                    return " (" + Application.Current.FindResource("liviRel").ToString() + " " + (this.LNumCh == 0 ? "R" : "L") + ")";
                else if (this.LTyp == 0x110E)
                    return " (" + (this.LNumCh == 0 ? Application.Current.FindResource("hit").ToString() : Application.Current.FindResource("reedSwitch").ToString()) + ")";
                else if (this.LTyp == 0x1201)
                    return LNumCh != 0 ? " (" + Application.Current.FindResource("reedSwitch").ToString() + ")" : "";
                else
                    return "";
            }
        }
        [XmlIgnore]
        public bool LiviIsOutlet { get { return (this.LTyp == 0x1005); } }
        [XmlIgnore]
        public bool LiviIsRelay { get { return (this.LTyp == 0x1105) || (this.LTyp == 0x1205); } }
        [XmlIgnore]
        public bool LiviIsRtr { get { return (this.LTyp == 0xF005) || (this.LTyp == 0xF105); } }
        [XmlIgnore]
        public bool LiviIsRC { get { return (this.LTyp == 0x1004); } }
        [XmlIgnore]
        public bool LiviIsSiren { get { return (this.LTyp == 0x1009); } }
        [XmlIgnore]
        public bool LiviIsRfid { get { return (this.LTyp == 0x1006) || (this.LTyp == 0x1106); } }

        /// <summary>
        /// True when LTyp matches no Info entry in RadioSensorsTypes.ListLivi; the scan stops at
        /// the first match.
        /// </summary>
        [XmlIgnore]
        public bool LiviIsUnknown { get { var b = true; foreach (var d in RadioSensorsTypes.ListLivi) { if (d.Info == this.LTyp) { b = false; break; } } return b; } }
        [XmlIgnore]
        public bool LiviIsKeyFob { get { return (this.LTyp == 0x1007); } }
        [XmlIgnore]
        public bool LiviIsTS { get { return (this.LTyp == 0x100D); } }
        [XmlIgnore]
        public bool LiviIsHTS { get { return (this.LTyp == 0x1010); } }

        /// <summary>
        /// Bit 0 of LPrm; the setter keeps all other bits.
        /// </summary>
        [XmlIgnore]
        public bool RfidModeOnWithoutKey { get { return (this.LPrm & (UInt16)0x0001) != 0; } set { this.LPrm = (UInt16)(this.LPrm & (UInt16)0xfffe | ((value ? 1 : 0) & (UInt16)0x0001)); } }
        /// <summary>
        /// Bits 1-4 of LPrm. 0xffe1 clears them and the value is masked to four bits, so 3 sets
        /// those bits to 0x0006 and 17 is stored as 1.
        /// </summary>
        [XmlIgnore]
        public Byte RfidRazdelPerimeter { get { return (Byte)((this.LPrm >> 1) & 0xF); } set { this.LPrm = (UInt16)(this.LPrm & (UInt16)0xffe1 | ((value & (UInt16)0xF) << 1)); } }

        /// <summary>
        /// Default button words are set for every type, but Read emits them only for a key fob on a
        /// nonzero channel.
        /// </summary>
        public DeviceBlockLiviSensor()
        {
            Shl = new DeviceBlockShl();
            KeyFobButtonsSetDefault();
        }

        /// <summary>
        /// The words are zeroed first because each field setter keeps the bits it does not own.
        /// Buttons 3 and 4 get no parameter, so bits 8-13 stay 0 for them.
        /// </summary>
        public void KeyFobButtonsSetDefault()
        {
            Btn1 = 0;
            Btn2 = 0;
            Btn3 = 0;
            Btn4 = 0;

            KFAction1 = EAction.ACTION_GUARD;
            KFState1 = ELiviState.LIVI_STATE_ON;
            KFParamRaz1 = 1;

            KFAction2 = EAction.ACTION_GUARD;
            KFState2 = ELiviState.LIVI_STATE_OFF;
            KFParamRaz2 = 1;

            KFAction3 = EAction.ACTION_ALARM;
            KFState3 = ELiviState.LIVI_STATE_ON;

            KFAction4 = EAction.ACTION_OUTPUT;
            KFState4 = ELiviState.LIVI_STATE_INV;
        }

        /// <summary>
        /// Clears the record values and restores the default buttons. The same Shl object is kept
        /// and reset through its own Factory, and Index is left as it was.
        /// </summary>
        public void Factory()
        {
            LSrl = 0;
            LTyp = 0;
            LSign = 0;
            LTime = 0;
            LFlgs = 0;
            LPrm = 0;

            LNumCh = 0;

            Shl.Factory();

            KeyFobButtonsSetDefault();
        }

        /// <summary>
        /// Serializes from the current properties but also changes state along the way. Water-leak
        /// sensors get their loop forced to auto, always and water. In most loop branches LFlgs is
        /// rewritten from Shl before it is emitted, so reading Buffer can change LFlgs.
        /// </summary>
        private Byte[] Read()
        {
            var bl = new ByteList();
            if (this.LiviIsWaterLeak)
            {
                this.Shl.Auto = true;
                this.Shl.Always = true;
                this.Shl.IsMark_Water = true;
            }

            bl.AddByte32(LSrl, Endianess.Little);

            #region LNumCh == 0
            if (LNumCh == 0x0)
            {
                // шлейфовой канал
                bl.AddByte16(LTyp, Endianess.Little);
                bl.AddByte32(LSign, Endianess.Little);
                bl.AddByte8(LTime);

                this.LFlgs = this.Shl.LFlgsGet(this.LFlgs);
                bl.AddByte8(LFlgs);

                bl.AddByte16(LPrm, Endianess.Little); // param | period
            }
            #endregion
            #region LNumCh > 0
            else
            {
                #region один шлейфовый выход, LNumCh > 0
                // Flag byte followed by 9 zero bytes: 4 + 1 + 9 + 1 = 15.
                if (this.LiviIsWaterLeak || this.LTyp == 0x1008 || this.LTyp == 0x110E || this.LTyp == 0x1201)
                {
                    this.LFlgs = this.Shl.LFlgsGet(this.LFlgs);
                    bl.AddByte8(LFlgs);
                    bl.AddBuffer(new Byte[9]);
                }
                else if (this.LiviIsKeyFob)
                {
                    // Four little-endian button words take 8 bytes, then 2 zero bytes follow: 4 +
                    // 8 + 2 + 1 = 15.
                    bl.AddByte16(Btn1, Endianess.Little);
                    bl.AddByte16(Btn2, Endianess.Little);
                    bl.AddByte16(Btn3, Endianess.Little);
                    bl.AddByte16(Btn4, Endianess.Little);
                    bl.AddBuffer(new Byte[2]); // RSSI
                }
                else if (this.LTyp == 0x1016)
                {
                    // Here LFlgs is emitted as stored, not recomputed from Shl as in the
                    // neighbouring branches; 1 + 2 + 7 fills the 10 middle bytes.
                    bl.AddByte8(LFlgs);
                    bl.AddByte16(LPrm, Endianess.Little); // param | period
                    bl.AddBuffer(new Byte[7]);
                }
                else if (this.LTyp == 0x100F)
                {
                    this.LFlgs = this.Shl.LFlgsGet(this.LFlgs);
                    bl.AddByte8(LFlgs);
                    bl.AddByte16(LPrm, Endianess.Little); // param | period
                    bl.AddBuffer(new Byte[7]);
                }
                #endregion
                #region два и более шлейфовых выходов, LNumCh > 0
                else
                {
                    // Any other type on a nonzero channel carries no data, only 10 zero bytes.
                    bl.AddBuffer(new Byte[10]);
                }
                #endregion
            }
            #endregion
            // The channel number is always the last byte, which is where Write looks for it.
            bl.AddByte8(LNumCh);
            return bl.Buffer;
        }

        private void Write(byte[] buffer)
        {
            var bl = new ByteList(buffer);
            Byte lNumCh = 0;
            // A buffer shorter than 15 bytes is treated as channel 0 and parsed as a main record.
            if (buffer.Length >= TOTAL_SIZE)
            {
                lNumCh = buffer[TOTAL_SIZE - 1];
            }
            LSrl = bl.GetByte32(Endianess.Little);
            #region LNumCh == 0, шлейфовый канал
            if (lNumCh == 0)
            {
                LTyp = bl.GetByte16(Endianess.Little);
                LSign = bl.GetByte32(Endianess.Little);
                LTime = bl.GetByte8();
                LFlgs = bl.GetByte8();
                LPrm = bl.GetByte16(Endianess.Little);

                // The loop type defaults to Guard and is changed to Fire for fire types. Key fob
                // and water-leak marks are set before the detailed type is decided, and LFlgsSet
                // runs last, on the fully configured loop.
                Shl.Typ = MirevelShlTyp.Guard;

                if (LiviIsFire)
                {
                    Shl.Typ = MirevelShlTyp.Fire;
                }
                else if (LiviIsKeyFob)
                {
                    Shl.IsMark_Kts = true;
                }
                else if (LiviIsWaterLeak)
                {
                    Shl.IsMark_Water = true;
                }
                Shl.DecideShlTypDetailed();
                LiviDecideShlTypDetailed();

                Shl.LFlgsSet(LFlgs);
            }
            #endregion
            else
            {
                // Type, signature, time and parameters stay untouched on a nonzero channel,
                // because their layout depends on the main channel's type, which is only known to
                // the caller.
                _buffer = buffer;
            }

            LNumCh = lNumCh;
        }

        /// <summary>
        /// Called from DeviceBlockLivi.Write with the LTyp of the channel-0 record that shares this
        /// serial. Only key fob and water-leak marks are applied here; the loop type stays Guard
        /// for every type. Offsets into _buffer follow Read's layout for a nonzero channel, where
        /// byte 4 is the first byte after the serial.
        /// </summary>
        internal void ParseSecondaryChannelData(UInt16 type)
        {
            LTyp = type;
            Shl.Typ = MirevelShlTyp.Guard;
            if (LiviIsKeyFob)
            {
                Shl.IsMark_Kts = true;
            }
            else if (LiviIsWaterLeak)
            {
                Shl.IsMark_Water = true;
            }
            Shl.DecideShlTypDetailed();
            LiviDecideShlTypDetailed();

            // Without a stored full record, only the type-based loop setup above takes effect and
            // the flags and parameters keep their previous values.
            if (this._buffer != null && this._buffer.Length >= TOTAL_SIZE)
            {
                #region один шлейфовый выход, LNumCh > 0
                if (this.LiviIsWaterLeak || this.LTyp == 0x1008 || this.LTyp == 0x110E || this.LTyp == 0x1201)
                {
                    this.LFlgs = _buffer[4];
                    Shl.LFlgsSet(LFlgs);
                }
                else if (this.LiviIsKeyFob) 
                {
                    // Bytes 4..11 hold the four little-endian button words, in the order Read
                    // writes them for a key fob.
                    ByteList bl4Btn = new ByteList(Mem.Clone(_buffer, 4, 8));
                    Btn1 = bl4Btn.GetByte16(Endianess.Little);
                    Btn2 = bl4Btn.GetByte16(Endianess.Little);
                    Btn3 = bl4Btn.GetByte16(Endianess.Little);
                    Btn4 = bl4Btn.GetByte16(Endianess.Little);
                }
                else if (this.LTyp == 0x1016)
                {
                    // Flag byte at offset 4 and LPrm at 5..6. For this type the flags are stored
                    // but not pushed into Shl.
                    ByteList bl4E = new ByteList(Mem.Clone(_buffer, 4, 3));
                    LFlgs = bl4E.GetByte8();
                    LPrm = bl4E.GetByte16(Endianess.Little); // param | period
                }
                else if (this.LTyp == 0x100F)
                {
                    ByteList bl4F = new ByteList(Mem.Clone(_buffer, 4, 3));
                    LFlgs = bl4F.GetByte8();
                    Shl.LFlgsSet(LFlgs);
                    LPrm = bl4F.GetByte16(Endianess.Little); // param | period
                }
                #endregion
                // Repeated because the bytes just read can change LPrm, and for 0x100F the
                // detailed type is derived from LPrm.
                LiviDecideShlTypDetailed();
            }
        }

        /// <summary>
        /// Sets Shl.TypDetailedOverride from LTyp. Checks run in order and the first match wins, so
        /// a type missing from ListLivi maps to None before any other test. A type that matches no
        /// branch, and 0x100F with an unlisted function code, leave the override as it was.
        /// </summary>
        public void LiviDecideShlTypDetailed()
        {
            if (this.LiviIsUnknown)
                Shl.TypDetailedOverride = MirevelShlTypDetailed.None;
            else if (this.LiviIsRfid)
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioRfid;
            else if (this.LiviIsOutlet)
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioOutlet;
            else if (this.LiviIsSiren)
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioSiren;
            else if (this.LiviIsRelay || this.LTyp == 0x1016)
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioRelay;
            else if (this.LiviIsRtr || this.LiviIsRC)
            {
                // Only 0xF105 maps to RtrWithAkb; 0xF005 and 0x1004 map to NoParameters.
                if (this.LTyp == 0xF105)
                    Shl.TypDetailedOverride = MirevelShlTypDetailed.RtrWithAkb;
                else
                    Shl.TypDetailedOverride = MirevelShlTypDetailed.NoParameters;
            }
            else if (this.LiviIsTS || this.LiviIsHTS)
                Shl.TypDetailedOverride = MirevelShlTypDetailed.TempSensor;
            else if (this.LTyp == 0x1015)
            {
                Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioKlava;
            }
            else
            {
                switch (this.LTyp)
                {
                    case 0x100F:
                        {
                            // Low 5 bits of LPrm. For example, LPrm 0x0021 gives 0x21 & 0x1F = 1,
                            // which selects Fire; codes 2, 4 and 6..31 change nothing.
                            var liviFunc = this.LPrm & 0x00001F;
                            if (liviFunc == 0)
                                Shl.TypDetailedOverride = MirevelShlTypDetailed.Guard;
                            else if (liviFunc == 1)
                                Shl.TypDetailedOverride = MirevelShlTypDetailed.Fire;
                            else if (liviFunc == 3)
                                Shl.TypDetailedOverride = MirevelShlTypDetailed.Tech;
                            else if (liviFunc == 5)
                                Shl.TypDetailedOverride = MirevelShlTypDetailed.Emerg;
                            break;
                        }
                }
            }
        }
    }
}
