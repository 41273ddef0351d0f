/*
 * Turns diagnostic reply buffers into objects: radio detector records, wired loop records and a
 * transmission server status pair. A block's Write reads a header from a ByteList, cuts fixed-size
 * records from the rest and hands each slice to a record's Buffer setter, which parses the fields
 * in a fixed order. The record's Buffer getter rebuilds the same bytes. Each radio detector's raw
 * status byte is decoded by two different bit layouts, and the caller picks one by device type.
 * DiagGetPartialParts must size the reply from the same per-type record counts that Write
 * consumes.
 */
using System;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Wraps one status byte. Each bool property reads or writes one bit index, 0 to 7, of Value
    /// through Conv. A setter stores the byte that Conv.SetBit returns back into Value, so the
    /// flags have no storage of their own and always agree with Value.
    /// </summary>
    public class MirevelDiagTalraliaState
    {
        private byte _value;

        public byte Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Bit 0 in this layout. GetOpacityAlarm reads it for every device type except the one that
        /// uses the MirevelDiagPyronixState layout.
        /// </summary>
        public bool Alarm
        {
            get { return Conv.GetBit(Value, 0); }
            set { Value = Conv.SetBit(Value, 0, value); }
        }

        public bool Guard
        {
            get { return Conv.GetBit(Value, 1); }
            set { Value = Conv.SetBit(Value, 1, value); }
        }

        /// <summary>
        /// The other layout has no Defect_2 bit, so GetOpacityDefect_2 returns 0 for that device
        /// type instead of reading a bit.
        /// </summary>
        public bool Defect_2
        {
            get { return Conv.GetBit(Value, 2); }
            set { Value = Conv.SetBit(Value, 2, value); }
        }

        public bool Defect_1
        {
            get { return Conv.GetBit(Value, 3); }
            set { Value = Conv.SetBit(Value, 3, value); }
        }

        /// <summary>
        /// The other layout has no secondary discharge bit either, so GetOpacityDischargeSec hides
        /// it for that device type.
        /// </summary>
        public bool DischargeSec
        {
            get { return Conv.GetBit(Value, 4); }
            set { Value = Conv.SetBit(Value, 4, value); }
        }

        public bool DischargePrim
        {
            get { return Conv.GetBit(Value, 5); }
            set { Value = Conv.SetBit(Value, 5, value); }
        }

        public bool Sabotage
        {
            get { return Conv.GetBit(Value, 6); }
            set { Value = Conv.SetBit(Value, 6, value); }
        }

        public bool Change
        {
            get { return Conv.GetBit(Value, 7); }
            set { Value = Conv.SetBit(Value, 7, value); }
        }
    }

    /// <summary>
    /// The same status byte read with the Stemax_TR_Astra bit layout. The positions differ from
    /// MirevelDiagTalraliaState, for example Alarm is bit 4 here and bit 0 there.
    /// </summary>
    public class MirevelDiagPyronixState
    {
        private byte _value;

        public byte Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public bool DischargePrim
        {
            get { return Conv.GetBit(Value, 0); }
            set { Value = Conv.SetBit(Value, 0, value); }
        }

        public bool SuspendArmingTimeout
        {
            get { return Conv.GetBit(Value, 1); }
            set { Value = Conv.SetBit(Value, 1, value); }
        }

        /// <summary>
        /// Only this layout carries an offline flag, and GetOpacityOffline reads only this bit.
        /// </summary>
        public bool IsOffline
        {
            get { return Conv.GetBit(Value, 2); }
            set { Value = Conv.SetBit(Value, 2, value); }
        }

        public bool Sabotage
        {
            get { return Conv.GetBit(Value, 3); }
            set { Value = Conv.SetBit(Value, 3, value); }
        }

        public bool Alarm
        {
            get { return Conv.GetBit(Value, 4); }
            set { Value = Conv.SetBit(Value, 4, value); }
        }

        public bool Guard
        {
            get { return Conv.GetBit(Value, 5); }
            set { Value = Conv.SetBit(Value, 5, value); }
        }

        public bool Defect_1
        {
            get { return Conv.GetBit(Value, 6); }
            set { Value = Conv.SetBit(Value, 6, value); }
        }

        public bool NotLearnt
        {
            get { return Conv.GetBit(Value, 7); }
            set { Value = Conv.SetBit(Value, 7, value); }
        }
    }

    public class MirevelDiagTalraliaDevice
    {
        /// <summary>
        /// Wire size of one detector record as parsed by Write. MirevelDiagBlockTalraliaBase reads
        /// records in 16-byte slices, so both must change together.
        /// </summary>
        public const int TOTAL_SIZE = 16;

        /// <summary>
        /// Each field maps to one position of the 16-byte record in Read and Write:
        /// 1+1+1+1+2+1+1+1+1+2+2+2 = 16.
        /// </summary>
        private byte _adrPhy;
        private byte _adrLog;
        /// <summary>
        /// Signed, so the raw wire byte 0xB0 (176) reads as -80.
        /// </summary>
        private sbyte _rssi;
        private byte _lqi;
        /// <summary>
        /// Little-endian 16-bit value. In the 64- and 32-record branches, the block's Write
        /// replaces Rssi with -120 when this is 0 and Rssi is not 0.
        /// </summary>
        private ushort _time;
        private MirevelDiagTalraliaState _extState;
        /// <summary>
        /// Has no bytes of its own in the record. Write copies the ExtState byte into it.
        /// </summary>
        private MirevelDiagPyronixState _extStatePyronix;
        private DiagShlZone _fixedZone;
        private DiagShlState _state;
        private DiagShlMode _mode;
        private ushort _hAuto;
        private ushort _hRestore;
        private ushort _hPause;

        public byte AdrPhy
        {
            get { return _adrPhy; }
            set { _adrPhy = value; }
        }

        public byte AdrLog
        {
            get { return _adrLog; }
            set { _adrLog = value; }
        }

        public sbyte Rssi
        {
            get { return _rssi; }
            set { _rssi = value; }
        }

        public byte Lqi
        {
            get { return _lqi; }
            set { _lqi = value; }
        }

        public ushort Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public MirevelDiagTalraliaState ExtState
        {
            get { return _extState; }
            set { _extState = value; }
        }

        public MirevelDiagPyronixState ExtStatePyronix
        {
            get { return _extStatePyronix; }
            set { _extStatePyronix = value; }
        }

        public DiagShlZone FixedZone
        {
            get { return _fixedZone; }
            set { _fixedZone = value; }
        }

        /// <summary>
        /// Maps each zone value to a key looked up through Application.Current.FindResource, which
        /// throws in WPF when the key is not found. Values other than the nine listed, including
        /// bytes with no enum name, give the literal fallback text. ZoneLocalized on loop records
        /// uses the same keys.
        /// </summary>
        public string FixedZoneLocalized
        {
            get
            {
                if (FixedZone == DiagShlZone.Not_def) return Application.Current.FindResource("notDef").ToString();
                if (FixedZone == DiagShlZone.Norm) return Application.Current.FindResource("norm").ToString();
                if (FixedZone == DiagShlZone.Warning) return Application.Current.FindResource("att").ToString();
                if (FixedZone == DiagShlZone.Fire) return Application.Current.FindResource("fire").ToString();
                if (FixedZone == DiagShlZone.FaultShort) return Application.Current.FindResource("faultShort").ToString();
                if (FixedZone == DiagShlZone.FaultBreak) return Application.Current.FindResource("faultBreak").ToString();
                if (FixedZone == DiagShlZone.Short) return Application.Current.FindResource("alarmShort").ToString();
                if (FixedZone == DiagShlZone.Break) return Application.Current.FindResource("alarmBreak").ToString();
                if (FixedZone == DiagShlZone.ErrLink) return Application.Current.FindResource("noLink").ToString();
                return "Not localized, error";
            }
        }

        public DiagShlState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string StateLocalized
        {
            get
            {
                if (State == DiagShlState.Not_def) return Application.Current.FindResource("notDef").ToString();
                // Tech_0 shares the "norm" label with Norm, so the two look the same once
                // localized.
                if (State == DiagShlState.Norm || State == DiagShlState.Tech_0) return Application.Current.FindResource("norm").ToString();
                if (State == DiagShlState.Warning) return Application.Current.FindResource("att").ToString();
                if (State == DiagShlState.Fire) return Application.Current.FindResource("fire").ToString();
                if (State == DiagShlState.FaultShort) return Application.Current.FindResource("faultShort").ToString();
                if (State == DiagShlState.FaultBreak) return Application.Current.FindResource("faultBreak").ToString();
                if (State == DiagShlState.Short) return Application.Current.FindResource("alarmShort").ToString();
                // Tech_1 is shown with the break-alarm label, the same as Break.
                if (State == DiagShlState.Break || State == DiagShlState.Tech_1) return Application.Current.FindResource("alarmBreak").ToString();
                if (State == DiagShlState.DontTake) return Application.Current.FindResource("rejection").ToString();
                if (State == DiagShlState.ErrLink) return Application.Current.FindResource("noLink").ToString();
                if (State == DiagShlState.Fire_1) return Application.Current.FindResource("fire1").ToString();
                if (State == DiagShlState.InNorm) return Application.Current.FindResource("inNorm").ToString();
                if (State == DiagShlState.InAlarm) return Application.Current.FindResource("inAlarm").ToString();
                if (State == DiagShlState.InFault) return Application.Current.FindResource("inFault").ToString();
                return "Not localized, error";
            }
        }

        public DiagShlMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public string ModeLocalized
        {
            get
            {
                // Not_def is shown as disarmed here, while the zone and state lookups show Not_def
                // as "notDef".
                if (Mode == DiagShlMode.Not_def) return Application.Current.FindResource("disarmed").ToString();
                if (Mode == DiagShlMode.On) return Application.Current.FindResource("armed").ToString();
                if (Mode == DiagShlMode.Go) return Application.Current.FindResource("arming").ToString();
                return "Not localized, error";
            }
        }

        public ushort hAuto
        {
            get { return _hAuto; }
            set { _hAuto = value; }
        }

        public ushort hRestore
        {
            get { return _hRestore; }
            set { _hRestore = value; }
        }

        public ushort hPause
        {
            get { return _hPause; }
            set { _hPause = value; }
        }

        public int BadLevelCounter { get; set; }

        /// <summary>
        /// Stores no array. Each get builds a fresh 16-byte array from the current properties, and
        /// each set parses the given bytes into the properties.
        /// </summary>
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        /// <summary>
        /// Both state objects are created here because Write assigns their Value directly without
        /// creating them.
        /// </summary>
        public MirevelDiagTalraliaDevice()
        {
            _extState = new MirevelDiagTalraliaState();
            _extStatePyronix = new MirevelDiagPyronixState();
            BadLevelCounter = 0;
        }

        /// <summary>
        /// The field order must mirror Write exactly, or a round trip shifts every later field.
        /// ExtStatePyronix is not written, because after Write it holds the same byte as ExtState.
        /// </summary>
        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddByte8(AdrPhy);
            bl.AddByte8(AdrLog);
            // The cast keeps the bit pattern, so an Rssi of -120 goes out as 0x88 (136).
            bl.AddByte8((byte)Rssi);
            bl.AddByte8(Lqi);
            bl.AddByte16(Time, Endianess.Little);
            bl.AddByte8(ExtState.Value);
            bl.AddByte8((byte)this.FixedZone);
            bl.AddByte8((byte)this.State);
            bl.AddByte8((byte)this.Mode);
            bl.AddByte16(hAuto, Endianess.Little);
            bl.AddByte16(hRestore, Endianess.Little);
            bl.AddByte16(hPause, Endianess.Little);

            return bl.Buffer;
        }

        /// <summary>
        /// Each ByteList getter advances the read position, so the calls must stay in wire order.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            AdrPhy = bl.GetByte8();
            AdrLog = bl.GetByte8();
            Rssi = (sbyte)bl.GetByte8();
            Lqi = bl.GetByte8();
            Time = bl.GetByte16(Endianess.Little);
            ExtState.Value = bl.GetByte8();
            // Lets both bit layouts decode the same raw status byte. This line must follow the
            // read of ExtState.Value, or the previous record's byte would be copied.
            ExtStatePyronix.Value = ExtState.Value;
            // Enum casts do not check the value. A byte with no matching name becomes an unnamed
            // enum value, and the Localized properties show it as "Not localized, error".
            this.FixedZone = (DiagShlZone)bl.GetByte8();
            this.State = (DiagShlState)bl.GetByte8();
            this.Mode = (DiagShlMode)bl.GetByte8();
            hAuto = bl.GetByte16(Endianess.Little);
            hRestore = bl.GetByte16(Endianess.Little);
            hPause = bl.GetByte16(Endianess.Little);
        }
    }

    /// <summary>
    /// Holds the radio detector table. Read builds a request whose selector depends on the block
    /// type, Write fills Devs from the reply with a record count chosen by TypDevice, and the
    /// GetOpacity and GetAntennaNoise methods read the parsed data back for display.
    /// </summary>
    public class MirevelDiagBlockTalraliaBase : MirevelDiagBlockBase
    {
        /// <summary>
        /// Set from the first reply byte. The record loops in Write use fixed per-type counts and
        /// never use this value.
        /// </summary>
        private byte _count;
        private MirevelDiagTalraliaDevice[] _devs;
        /// <summary>
        /// Kept so that Read can choose the request selector for the subclass that created this
        /// block.
        /// </summary>
        private MirevelDiagBlockTyp _typ;

        public byte Count
        {
            get { return _count; }
            set { _count = value; }
        }

        /// <summary>
        /// 0xff means no reading. The constructor presets it so that a device type whose reply has
        /// no noise bytes reports 0 from GetAntennaNoiseInfo1.
        /// </summary>
        public byte NoiseAntenna1 { get; set; }

        public byte NoiseAntenna2 { get; set; }

        /// <summary>
        /// Sent only in the Talralia5_Ze request. The default is 1.
        /// </summary>
        public byte ZeAdr { get; set; }

        public MirevelDiagTalraliaDevice[] Devs
        {
            get { return _devs; }
            set { _devs = value; }
        }

        public MirevelDiagBlockTalraliaBase(MirevelDiagBlockTyp typ)
            : base(typ)
        {
            _typ = typ;

            // 66 is the largest record count any branch of Write reads, so the array fits every
            // device type. Entries past the current type's count keep their earlier contents.
            _devs = new MirevelDiagTalraliaDevice[66];
            for (int i = 0; i < 66; i++)
                _devs[i] = new MirevelDiagTalraliaDevice();
            NoiseAntenna1 = 0xff;
            NoiseAntenna2 = 0xff;
            ZeAdr = 1;
        }

        /// <summary>
        /// Builds the request for this block type. Talralia2 to Talralia4 send a single selector byte
        /// from 1 to 3. Talralia5_Ze also sends ZeAdr. The plain Talralia type returns null.
        /// </summary>
        protected override byte[] Read()
        {
            if (_typ == MirevelDiagBlockTyp.Talralia2)
            {
                ByteList bl = new ByteList();
                bl.AddByte8(1);
                return bl.Buffer;
            }

            if (_typ == MirevelDiagBlockTyp.Talralia3)
            {
                ByteList bl = new ByteList();
                bl.AddByte8(2);
                return bl.Buffer;
            }

            if (_typ == MirevelDiagBlockTyp.Talralia4)
            {
                ByteList bl = new ByteList();
                bl.AddByte8(3);
                return bl.Buffer;
            }

            if (_typ == MirevelDiagBlockTyp.Talralia5_Ze)
            {
                // Selector 4 is followed by ZeAdr, so the request is two bytes. With the default
                // ZeAdr it is 4, 1.
                ByteList bl = new ByteList();
                bl.AddByte8(4);
                bl.AddByte8(ZeAdr);
                return bl.Buffer;
            }

            return null;
        }

        /// <summary>
        /// The reply layout is a count byte, then a fixed number of 16-byte records chosen by
        /// TypDevice, then two antenna noise bytes in the first two branches only. The total
        /// consumed must match the size that DiagGetPartialParts computes. The method always
        /// returns true and does not check the buffer length.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Count = bl.GetByte8();
            // This branch reads 66 records and skips the RSSI replacement the other branches
            // apply: 1 + 66×16 + 2 = 1059 bytes.
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                for (int i = 0; i < 66; i++)
                    Devs[i].Buffer = bl.GetBuffer(MirevelDiagTalraliaDevice.TOTAL_SIZE);
                NoiseAntenna1 = bl.GetByte8();
                NoiseAntenna2 = bl.GetByte8();
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub4G ||
                TypDevice == MirevelDeviceTyp.STEMAX_RX410 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
                TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX840 ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                // This branch reads 64 records: 1 + 1024 + 2 = 1027 bytes.
                for (int i = 0; i < 64; i++)
                {
                    Devs[i].Buffer = bl.GetBuffer(MirevelDiagTalraliaDevice.TOTAL_SIZE);
                    //новые прошивки будут сами присылать отрицательный RSSI 
                    if (Devs[i].Time == 0 && Devs[i].Rssi != 0)
                        Devs[i].Rssi = -120;
                }
                NoiseAntenna1 = bl.GetByte8();
                NoiseAntenna2 = bl.GetByte8();
            }
            else
            {
                // Any other type reads 32 records and no noise bytes, 513 bytes in all, so
                // NoiseAntenna1 and NoiseAntenna2 keep their previous values (0xff after
                // construction).
                for (int i = 0; i < 32; i++)
                {
                    Devs[i].Buffer = bl.GetBuffer(MirevelDiagTalraliaDevice.TOTAL_SIZE);
                    //новые прошивки будут сами присылать отрицательный RSSI 
                    if (Devs[i].Time == 0 && Devs[i].Rssi != 0)
                        Devs[i].Rssi = -120;
                }
            }
            return true;
        }

        /// <summary>
        /// Computes how many partial chunks the reply spans, rounding up. 1059 bytes is 6 chunks of
        /// 176 with 3 left over, giving 7. 1027 is 5 with 147 left, giving 6. 513 is 2 with 161
        /// left, giving 3.
        /// </summary>
        public override int DiagGetPartialParts()
        {
            int size;

            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
                size = (16 * 66 + 1 + 1 + 1);
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub4G ||
                TypDevice == MirevelDeviceTyp.STEMAX_RX410 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
                TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX840 ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                size = (16 * 64 + 1 + 1 + 1);
            else
                size = (16 * 32 + 1);

            // i1 counts the full chunks, and i2 adds one more when any bytes remain.
            int i1 = size / this.DiagGetPartialSize();
            int i2 = (size % this.DiagGetPartialSize()) > 0 ? 1 : 0;
            int parts = i1 + i2;

            return parts;
        }

        /// <summary>
        /// 176 bytes, the length of 11 detector records.
        /// </summary>
        public override int DiagGetPartialSize()
        {
            return 16 * 11;
        }

        /// <summary>
        /// Returns 1 when the flag is set, 0.2 when it is clear and 0 to hide the indicator. idx
        /// indexes Devs, 0 to 65. For the Stemax_TR_Astra type, the Kts and RadioSiren detail types
        /// are hidden by comparing strTypDetailed to the Attributes.ToText text of those enum
        /// values, so the caller must pass that same text form.
        /// </summary>
        public double GetOpacityAlarm(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                if (strTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Kts) ||
                    strTypDetailed == Attributes.ToText(MirevelShlTypDetailed.RadioSiren))
                    return 0;
                else
                {
                    // For this device type, Alarm comes from bit 4 of the Pyronix layout. Other
                    // types read bit 0 of ExtState.
                    if (Devs[idx].ExtStatePyronix.Alarm)
                        return 1;
                }
            }
            else
            {
                if (Devs[idx].ExtState.Alarm)
                    return 1;
            }
            // The float literal 0.2f is widened to double on return.
            return 0.2f;
        }

        /// <summary>
        /// Returns 0 for every index and type, so the guard indicator is always hidden.
        /// </summary>
        public double GetOpacityGuard(int idx, string strTypDetailed)
        {
            return 0;
        }

        /// <summary>
        /// Hidden for the Stemax_TR_Astra type because its layout has no secondary discharge bit.
        /// </summary>
        public double GetOpacityDischargeSec(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
                return 0;
            else
            {
                if (Devs[idx].ExtState.DischargeSec)
                    return 1;
            }
            return 0.2f;
        }

        /// <summary>
        /// Both layouts have this flag (bit 0 and bit 5 respectively), and no detail type is
        /// hidden.
        /// </summary>
        public double GetOpacityDischargePrim(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                if (Devs[idx].ExtStatePyronix.DischargePrim)
                    return 1;
            }
            else
            {
                if (Devs[idx].ExtState.DischargePrim)
                    return 1;
            }
            return 0.2f;
        }

        /// <summary>
        /// Reads bit 6 of the Pyronix layout or bit 3 of ExtState, hiding Kts and RadioSiren on the
        /// Stemax_TR_Astra type in the same way as GetOpacityAlarm.
        /// </summary>
        public double GetOpacityDefect_1(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                if (strTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Kts) ||
                    strTypDetailed == Attributes.ToText(MirevelShlTypDetailed.RadioSiren))
                    return 0;
                else
                {
                    if (Devs[idx].ExtStatePyronix.Defect_1)
                        return 1;
                }
            }
            else
            {
                if (Devs[idx].ExtState.Defect_1)
                    return 1;
            }
            return 0.2f;
        }

        public double GetOpacityDefect_2(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
                return 0;
            else
            {
                if (Devs[idx].ExtState.Defect_2)
                    return 1;
            }
            return 0.2f;
        }

        /// <summary>
        /// Only Kts is hidden here, so a RadioSiren still shows its sabotage flag, unlike in the
        /// alarm and defect methods.
        /// </summary>
        public double GetOpacitySabotage(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                if (strTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Kts))
                    return 0;
                if (Devs[idx].ExtStatePyronix.Sabotage)
                    return 1;
            }
            else
            {
                if (Devs[idx].ExtState.Sabotage)
                    return 1;
            }
            return 0.2f;
        }

        /// <summary>
        /// The structure is reversed compared with the other methods: types other than
        /// Stemax_TR_Astra return 0 at once, and only that type reads IsOffline.
        /// </summary>
        public double GetOpacityOffline(int idx, string strTypDetailed)
        {
            if (TypDevice == MirevelDeviceTyp.Stemax_TR_Astra)
            {
                if (strTypDetailed == Attributes.ToText(MirevelShlTypDetailed.Kts))
                    return 0;
                if (Devs[idx].ExtStatePyronix.IsOffline)
                    return 1;
            }
            else
                return 0;
            return 0.2f;
        }

        /// <summary>
        /// Returns the noise byte as a signed value, so 0xA6 (166) becomes -90. The value 255 means
        /// no reading and gives 0. The type list is the same set as Write's 64-record branch, so
        /// the Stemax_TR_Astra type returns 0 even though Write reads its noise bytes.
        /// </summary>
        public sbyte GetAntennaNoiseInfo1()
        {
            if ((TypDevice == MirevelDeviceTyp.STEMAX_SX410 || TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 || TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub4G || TypDevice == MirevelDeviceTyp.STEMAX_RX410 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX810 || TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820 || TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_ESP || TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX820 || TypDevice == MirevelDeviceTyp.STEMAX_MX840 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_04 || TypDevice == MirevelDeviceTyp.Mirag_A8_05) &&
                NoiseAntenna1 != 255)
            {
                return (sbyte)NoiseAntenna1;
            }
            else
                return 0;
        }

        /// <summary>
        /// Same rules as GetAntennaNoiseInfo1, applied to the second noise byte.
        /// </summary>
        public sbyte GetAntennaNoiseInfo2()
        {
            if ((TypDevice == MirevelDeviceTyp.STEMAX_SX410 || TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 || TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub4G || TypDevice == MirevelDeviceTyp.STEMAX_RX410 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX810 || TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820 || TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_ESP || TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX820 || TypDevice == MirevelDeviceTyp.STEMAX_MX840 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_04 || TypDevice == MirevelDeviceTyp.Mirag_A8_05) &&
                NoiseAntenna2 != 255)
            {
                return (sbyte)NoiseAntenna2;
            }
            else
                return 0;
        }
    }

    /// <summary>
    /// Each subclass only fixes the block type passed to the base. The plain Talralia type gets
    /// null from Read.
    /// </summary>
    public class MirevelDiagBlockTalralia : MirevelDiagBlockTalraliaBase
    {
        public MirevelDiagBlockTalralia()
            : base(MirevelDiagBlockTyp.Talralia)
        {
        }
    }

    public class MirevelDiagBlockTalralia2 : MirevelDiagBlockTalraliaBase
    {
        public MirevelDiagBlockTalralia2()
            : base(MirevelDiagBlockTyp.Talralia2)
        {
        }
    }

    public class MirevelDiagBlockTalralia3 : MirevelDiagBlockTalraliaBase
    {
        public MirevelDiagBlockTalralia3()
            : base(MirevelDiagBlockTyp.Talralia3)
        {
        }
    }

    public class MirevelDiagBlockTalralia4 : MirevelDiagBlockTalraliaBase
    {
        public MirevelDiagBlockTalralia4()
            : base(MirevelDiagBlockTyp.Talralia4)
        {
        }
    }

    public class MirevelDiagBlockTalralia5_Ze : MirevelDiagBlockTalraliaBase
    {
        public MirevelDiagBlockTalralia5_Ze()
            : base(MirevelDiagBlockTyp.Talralia5_Ze)
        {
        }
    }

    /// <summary>
    /// Sends no request payload. Write accepts any buffer without reading it and reports success.
    /// </summary>
    public class MirevelDiagBlockRs232Test : MirevelDiagBlockBase
    {
        public MirevelDiagBlockRs232Test()
            : base(MirevelDiagBlockTyp.TestRs232)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        protected override bool Write(byte[] buffer)
        {
            return true;
        }
    }

    /// <summary>
    /// Информация по шлейфу приемника
    /// </summary>
    public class MirevelDiagBlockShl
    {
        /// <summary>
        /// Wire size of one loop record as parsed by Write: 2 + 4 (float) + 1+1+1 + 2+2+2 = 15.
        /// MirevelDiagBlockShls slices records by this length.
        /// </summary>
        public const int TOTAL_SIZE = 15;
        /// <summary>
        /// Raw 16-bit reading, little-endian on the wire.
        /// </summary>
        private ushort _adc;
        /// <summary>
        /// Read and written with GetFloat and AddFloat without an endianness argument, unlike the
        /// 16-bit fields. The pair stays symmetric as long as both keep the ByteList default.
        /// </summary>
        private float _u;
        private DiagShlZone _zone;
        private DiagShlState _state;
        private DiagShlMode _mode;
        private ushort _hAuto;
        private ushort _hRestore;
        private ushort _hPause;

        public ushort Adc
        {
            get { return _adc; }
            set { _adc = value; }
        }

        public float U
        {
            get { return _u; }
            set { _u = value; }
        }

        public DiagShlZone Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        /// <summary>
        /// Uses the same resource keys and fallback text as FixedZoneLocalized on detector records.
        /// </summary>
        public string ZoneLocalized
        {
            get
            {
                if (Zone == DiagShlZone.Not_def) return Application.Current.FindResource("notDef").ToString();
                if (Zone == DiagShlZone.Norm) return Application.Current.FindResource("norm").ToString();
                if (Zone == DiagShlZone.Warning) return Application.Current.FindResource("att").ToString();
                if (Zone == DiagShlZone.Fire) return Application.Current.FindResource("fire").ToString();
                if (Zone == DiagShlZone.FaultShort) return Application.Current.FindResource("faultShort").ToString();
                if (Zone == DiagShlZone.FaultBreak) return Application.Current.FindResource("faultBreak").ToString();
                if (Zone == DiagShlZone.Short) return Application.Current.FindResource("alarmShort").ToString();
                if (Zone == DiagShlZone.Break) return Application.Current.FindResource("alarmBreak").ToString();
                if (Zone == DiagShlZone.ErrLink) return Application.Current.FindResource("noLink").ToString();
                return "Not localized, error";
            }
        }

        public DiagShlState State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string StateLocalized
        {
            get
            {
                if (State == DiagShlState.Not_def) return Application.Current.FindResource("notDef").ToString();
                if (State == DiagShlState.Norm || State == DiagShlState.Tech_0) return Application.Current.FindResource("norm").ToString();
                if (State == DiagShlState.Warning) return Application.Current.FindResource("att").ToString();
                if (State == DiagShlState.Fire) return Application.Current.FindResource("fire").ToString();
                if (State == DiagShlState.FaultShort) return Application.Current.FindResource("faultShort").ToString();
                if (State == DiagShlState.FaultBreak) return Application.Current.FindResource("faultBreak").ToString();
                if (State == DiagShlState.Short) return Application.Current.FindResource("alarmShort").ToString();
                if (State == DiagShlState.Break || State == DiagShlState.Tech_1) return Application.Current.FindResource("alarmBreak").ToString();
                if (State == DiagShlState.DontTake) return Application.Current.FindResource("rejection").ToString();
                if (State == DiagShlState.ErrLink) return Application.Current.FindResource("noLink").ToString();
                if (State == DiagShlState.Fire_1) return Application.Current.FindResource("fire1").ToString();
                if (State == DiagShlState.InNorm) return Application.Current.FindResource("inNorm").ToString();
                if (State == DiagShlState.InAlarm) return Application.Current.FindResource("inAlarm").ToString();
                if (State == DiagShlState.InFault) return Application.Current.FindResource("inFault").ToString();
                return "Not localized, error";
            }
        }

        public DiagShlMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public string ModeLocalized
        {
            get
            {
                if (Mode == DiagShlMode.Not_def) return Application.Current.FindResource("disarmed").ToString();
                if (Mode == DiagShlMode.On) return Application.Current.FindResource("armed").ToString();
                if (Mode == DiagShlMode.Go) return Application.Current.FindResource("arming").ToString();
                return "Not localized, error";
            }
        }

        public ushort hAuto
        {
            get { return _hAuto; }
            set { _hAuto = value; }
        }

        public ushort hRestore
        {
            get { return _hRestore; }
            set { _hRestore = value; }
        }

        public ushort hPause
        {
            get { return _hPause; }
            set { _hPause = value; }
        }

        /// <summary>
        /// Stores no array. Each get builds the 15-byte record from the properties, and each set
        /// parses one.
        /// </summary>
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public MirevelDiagBlockShl()
        {
        }

        /// <summary>
        /// The order must mirror Write: ADC, voltage, three enum bytes, then three little-endian
        /// 16-bit values, 15 bytes in all.
        /// </summary>
        private byte[] Read()
        {
            ByteList bl = new ByteList();
            bl.AddByte16(Adc, Endianess.Little);
            bl.AddFloat(U);
            bl.AddByte8((byte)this.Zone);
            bl.AddByte8((byte)this.State);
            bl.AddByte8((byte)this.Mode);
            bl.AddByte16(hAuto, Endianess.Little);
            bl.AddByte16(hRestore, Endianess.Little);
            bl.AddByte16(hPause, Endianess.Little);

            return bl.Buffer;
        }

        /// <summary>
        /// Any bytes past the 15 fields are ignored.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);
            Adc = bl.GetByte16(Endianess.Little);
            U = bl.GetFloat();
            this.Zone = (DiagShlZone)bl.GetByte8();
            this.State = (DiagShlState)bl.GetByte8();
            this.Mode = (DiagShlMode)bl.GetByte8();
            hAuto = bl.GetByte16(Endianess.Little);
            hRestore = bl.GetByte16(Endianess.Little);
            hPause = bl.GetByte16(Endianess.Little);
        }
    }

    /// <summary>
    /// Информация по шлейфам приемника
    /// </summary>
    public class MirevelDiagBlockShls : MirevelDiagBlockBase
    {
        /// <summary>
        /// Loop count from the reply header. It bounds how many Shls entries Write fills.
        /// </summary>
        private byte _count;
        private float _u;
        private DiagShlPowerMode _powerMode;
        private DiagShlPowerTask _powerTask;
        private ushort _powerTime;
        private byte _pause;
        /// <summary>
        /// Preallocated by the constructor. Write assigns into existing entries rather than
        /// creating new ones.
        /// </summary>
        private MirevelDiagBlockShl[] _shls;

        public byte Count
        {
            get { return _count; }
            set { _count = value; }
        }

        public float U
        {
            get { return _u; }
            set { _u = value; }
        }

        public DiagShlPowerMode PowerMode
        {
            get { return _powerMode; }
            set { _powerMode = value; }
        }

        public DiagShlPowerTask PowerTask
        {
            get { return _powerTask; }
            set { _powerTask = value; }
        }

        public ushort PowerTime
        {
            get { return _powerTime; }
            set { _powerTime = value; }
        }

        public byte Pause
        {
            get { return _pause; }
            set { _pause = value; }
        }

        public MirevelDiagBlockShl[] Shls
        {
            get { return _shls; }
            set { _shls = value; }
        }

        public MirevelDiagBlockShls()
            : base(MirevelDiagBlockTyp.Shls)
        {
            // 16 entries are created up front so that Write can set each entry's Buffer without a
            // null check.
            Shls = new MirevelDiagBlockShl[16];
            for (int i = 0; i < 16; i++)
                Shls[i] = new MirevelDiagBlockShl();
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// The header is 10 bytes: count 1, U 4, PowerMode 1, PowerTask 1, PowerTime 2, Pause 1.
        /// Count records of 15 bytes follow, so Count 4 consumes 10 + 60 = 70 bytes. Entries at
        /// index Count or above keep their earlier contents.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            Count = bl.GetByte8();
            U = bl.GetFloat();
            PowerMode = (DiagShlPowerMode)bl.GetByte8();
            PowerTask = (DiagShlPowerTask)bl.GetByte8();
            PowerTime = bl.GetByte16(Endianess.Little);
            Pause = bl.GetByte8();
            // The loop bound comes from the buffer's first byte, not from the Shls array length.
            for (int i = 0; i < Count; i++)
            {
                Shls[i].Buffer = bl.GetBuffer(MirevelDiagBlockShl.TOTAL_SIZE);
            }

            return true;
        }

        /// <summary>
        /// Public entry to the protected Write, so code outside the block hierarchy can parse a
        /// loop reply with the same rules.
        /// </summary>
        public bool WriteExt(byte[] buffer)
        {
            return Write(buffer);
        }

    }

    /// <summary>
    /// Информация по состоянию сервера передачи в блоке диагностики
    /// </summary>
    public class MirevelDiagBlockStiSrv : MirevelDiagBlockBase
    {
        /// <summary>
        /// Public byte codes for comparison with StiSrvProto. Their values are used as they stand.
        /// </summary>
        public const byte SRV_PROTO_MSRV = 0x34;
        public const byte SRV_PROTO_EGTS = 0x45;
        public const byte SRV_PROTO_IPS = 0x46;
        private byte _stiSrvProto;
        private byte _stiSrvState;

        public byte StiSrvProto
        {
            get { return _stiSrvProto; }
            set { _stiSrvProto = value; }
        }

        public byte StiSrvState
        {
            get { return _stiSrvState; }
            set { _stiSrvState = value; }
        }

        public MirevelDiagBlockStiSrv()
            : base(MirevelDiagBlockTyp.StiSrv)
        {
        }

        protected override byte[] Read()
        {
            return null;
        }

        /// <summary>
        /// Reads the protocol byte, then the state byte. Any further bytes are ignored, and the
        /// result is always true.
        /// </summary>
        protected override bool Write(byte[] buffer)
        {
            ByteList bl = new ByteList(buffer);

            StiSrvProto = bl.GetByte8();
            StiSrvState = bl.GetByte8();

            return true;
        }
    }
}
