/*
 * Converts device configuration blocks between typed properties and fixed-layout byte images
 * through ByteList. Each class has a Buffer property: its getter calls Read to write the fields in
 * a set order, and its setter calls Write to parse them back in the same order. Read and Write
 * must therefore stay in step field for field. Container blocks hold child objects and cut the
 * incoming buffer into slices sized by each child's TOTAL_SIZE before assigning each slice to the
 * child's Buffer. Factory methods reset fields in place and reuse the child instances the
 * constructors created.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Level filter made of an enable flag, a ValueMin/ValueMax float pair and two parameter bytes,
    /// serialized in that order.
    /// </summary>
    public class MirevelTelemFilterLevel
    {
        /// <summary>
        /// Length of one serialized filter as its parent slices it: 8 for the two floats plus one
        /// byte each for Enable, Param0 and Param1, so 11 bytes. DeviceBlockTelem passes exactly
        /// this many bytes to Buffer, so a change to Read or Write must be matched here.
        /// </summary>
        public const Int32 TOTAL_SIZE = 8 + 1 + 1 + 1;

        private MirevelTelemFlag _enable;
        private Single _valueMin;
        private Single _valueMax;
        private Byte _param0;
        private Byte _param1;

        public MirevelTelemFlag Enable { get { return this._enable; } set { this._enable = value; } }
        public Single ValueMin { get { return this._valueMin; } set { this._valueMin = value; } }
        public Single ValueMax { get { return this._valueMax; } set { this._valueMax = value; } }
        public Byte Param0 { get { return this._param0; } set { this._param0 = value; } }
        public Byte Param1 { get { return this._param1; } set { this._param1 = value; } }

        /// <summary>
        /// Kept out of XML serialization. The getter builds a new array from the current properties
        /// on every access, and the setter overwrites every property from the bytes it is given.
        /// </summary>
        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public MirevelTelemFilterLevel()
        {
        }

        /// <summary>
        /// Resets every field to disabled and zero in place; DeviceBlockTelem calls it on instances
        /// it already holds.
        /// </summary>
        public void Factory()
        {
            this.Enable = MirevelTelemFlag.Disable;
            this.ValueMin = 0;
            this.ValueMax = 0;
            this.Param0 = 0;
            this.Param1 = 0;
        }

        /// <summary>
        /// Enable is cast to a single byte, and Write casts it back the same way, so flag values
        /// must fit in one byte.
        /// </summary>
        private Byte[] Read()
        {
            ByteList result = new ByteList();

            result.AddByte8((Byte)this.Enable);
            result.AddFloat(this.ValueMin);
            result.AddFloat(this.ValueMax);
            result.AddByte8(this.Param0);
            result.AddByte8(this.Param1);

            return result.Buffer;
        }

        /// <summary>
        /// Fields are consumed in exactly the order Read emits them, and a TOTAL_SIZE slice
        /// supplies all of them.
        /// </summary>
        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Enable = (MirevelTelemFlag)list.GetByte8();
            this.ValueMin = list.GetFloat();
            this.ValueMax = list.GetFloat();
            this.Param0 = list.GetByte8();
            this.Param1 = list.GetByte8();
        }
    }

    /// <summary>
    /// Time filter with the same shape as the level filter but a single float, ValueSec, between
    /// the flag and the two parameter bytes.
    /// </summary>
    public class MirevelTelemFilterTime
    {
        /// <summary>
        /// 4 for ValueSec plus one byte each for Enable, Param0 and Param1, so 7 bytes; this is the
        /// slice size DeviceBlockTelem hands to Buffer.
        /// </summary>
        public const Int32 TOTAL_SIZE = 4 + 1 + 1 + 1;

        private MirevelTelemFlag _enable;
        private Single _valueSec;
        private Byte _param0;
        private Byte _param1;

        public MirevelTelemFlag Enable { get { return this._enable; } set { this._enable = value; } }
        public Single ValueSec { get { return this._valueSec; } set { this._valueSec = value; } }
        public Byte Param0 { get { return this._param0; } set { this._param0 = value; } }
        public Byte Param1 { get { return this._param1; } set { this._param1 = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public MirevelTelemFilterTime()
        {
        }

        public void Factory()
        {
            this.Enable = MirevelTelemFlag.Disable;
            this.ValueSec = 0;
            this.Param0 = 0;
            this.Param1 = 0;
        }

        private Byte[] Read()
        {
            ByteList result = new ByteList();

            result.AddByte8((Byte)this.Enable);
            result.AddFloat(this.ValueSec);
            result.AddByte8(this.Param0);
            result.AddByte8(this.Param1);

            return result.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Enable = (MirevelTelemFlag)list.GetByte8();
            this.ValueSec = list.GetFloat();
            this.Param0 = list.GetByte8();
            this.Param1 = list.GetByte8();
        }
    }

    /// <summary>
    /// Delta filter with a Value float and a TimeMin float after the flag, laid out like the level
    /// filter.
    /// </summary>
    public class MirevelTelemFilterDelta
    {
        /// <summary>
        /// Same 11-byte count as the level filter: two floats plus three single bytes.
        /// </summary>
        public const Int32 TOTAL_SIZE = 8 + 1 + 1 + 1;

        private MirevelTelemFlag _enable;
        private Single _value;
        private Single _timeMin;
        private Byte _param0;
        private Byte _param1;

        public MirevelTelemFlag Enable { get { return this._enable; } set { this._enable = value; } }
        public Single Value { get { return this._value; } set { this._value = value; } }
        public Single TimeMin { get { return this._timeMin; } set { this._timeMin = value; } }
        public Byte Param0 { get { return this._param0; } set { this._param0 = value; } }
        public Byte Param1 { get { return this._param1; } set { this._param1 = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public MirevelTelemFilterDelta()
        {
        }

        public void Factory()
        {
            this.Enable = MirevelTelemFlag.Disable;
            this.Value = 0;
            this.TimeMin = 0;
            this.Param0 = 0;
            this.Param1 = 0;
        }

        private Byte[] Read()
        {
            ByteList result = new ByteList();

            result.AddByte8((Byte)this.Enable);
            result.AddFloat(this.Value);
            result.AddFloat(this.TimeMin);
            result.AddByte8(this.Param0);
            result.AddByte8(this.Param1);

            return result.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Enable = (MirevelTelemFlag)list.GetByte8();
            this.Value = list.GetFloat();
            this.TimeMin = list.GetFloat();
            this.Param0 = list.GetByte8();
            this.Param1 = list.GetByte8();
        }
    }

    /// <summary>
    /// Telemetry block: Version, 7 reserved bytes, then eight slots, each written as its level,
    /// time and delta filters in turn.
    /// </summary>
    public class DeviceBlockTelem : DeviceBlockBase
    {
        private const Int32 RESERVED_SIZE = 7;
        /// <summary>
        /// Number of filter slots. Read and Write both loop this many times, giving 8 × (11 + 7 +
        /// 11) = 232 filter bytes after the 8-byte header.
        /// </summary>
        private const Int32 TELEM_COUNT = 8;

        private Byte[] _reserved;
        private MirevelTelemFilterLevel[] _telemLevel;
        private MirevelTelemFilterTime[] _telemTime;
        private MirevelTelemFilterDelta[] _telemDelta;

        public Byte[] Reserved { get { return this._reserved; } set { this._reserved = value; } }
        public MirevelTelemFilterLevel[] TelemLevel { get { return this._telemLevel; } set { this._telemLevel = value; } }
        public MirevelTelemFilterTime[] TelemTime { get { return this._telemTime; } set { this._telemTime = value; } }
        public MirevelTelemFilterDelta[] TelemDelta { get { return this._telemDelta; } set { this._telemDelta = value; } }

        /// <summary>
        /// All three arrays are filled with live objects here so that OnFactory and OnWrite can
        /// call into each element without null checks.
        /// </summary>
        public DeviceBlockTelem()
            : base(DeviceBlockBaseTyp.Telem)
        {
            this.TelemLevel = new MirevelTelemFilterLevel[TELEM_COUNT];
            this.TelemTime = new MirevelTelemFilterTime[TELEM_COUNT];
            this.TelemDelta = new MirevelTelemFilterDelta[TELEM_COUNT];

            for (Int32 i = 0; i < TELEM_COUNT; i++)
            {
                this.TelemLevel[i] = new MirevelTelemFilterLevel();
                this.TelemTime[i] = new MirevelTelemFilterTime();
                this.TelemDelta[i] = new MirevelTelemFilterDelta();
            }

            this.Reserved = new Byte[RESERVED_SIZE];
        }

        /// <summary>
        /// Swaps in a zeroed Reserved array and resets each filter in place; Version is left
        /// untouched.
        /// </summary>
        protected override void OnFactory()
        {
            this.Reserved = new Byte[RESERVED_SIZE];

            for (Int32 i = 0; i < TELEM_COUNT; i++)
            {
                this.TelemLevel[i].Factory();
                this.TelemTime[i].Factory();
                this.TelemDelta[i].Factory();
            }
        }

        /// <summary>
        /// Emits fields in the order OnWrite consumes them, which takes 1 + 7 + 8 × 29 = 240 bytes
        /// in total.
        /// </summary>
        protected override Byte[] OnRead()
        {
            ByteList result = new ByteList();

            result.AddByte8(this.Version);
            result.AddBuffer(this.Reserved);

            for (Int32 i = 0; i < TELEM_COUNT; i++)
            {
                result.AddBuffer(this.TelemLevel[i].Buffer);
                result.AddBuffer(this.TelemTime[i].Buffer);
                result.AddBuffer(this.TelemDelta[i].Buffer);
            }

            return result.Buffer;
        }

        /// <summary>
        /// Each filter receives a slice sized by that filter's TOTAL_SIZE, in OnRead's order. The
        /// method returns true without checking the buffer length.
        /// </summary>
        protected override Boolean OnWrite(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Version = list.GetByte8();
            this.Reserved = list.GetBuffer(RESERVED_SIZE);

            for (Int32 i = 0; i < TELEM_COUNT; i++)
            {
                this.TelemLevel[i].Buffer = list.GetBuffer(MirevelTelemFilterLevel.TOTAL_SIZE);
                this.TelemTime[i].Buffer = list.GetBuffer(MirevelTelemFilterTime.TOTAL_SIZE);
                this.TelemDelta[i].Buffer = list.GetBuffer(MirevelTelemFilterDelta.TOTAL_SIZE);
            }

            return true;
        }
    }

    /// <summary>
    /// Serial port settings: Bits, Parity and Stopbits as one byte each, then Baudrate as a 4-byte
    /// little-endian integer.
    /// </summary>
    public class DeviceSerialConfig
    {
        /// <summary>
        /// 1 + 1 + 1 for Bits, Parity and Stopbits and 4 for Baudrate, so 7 bytes.
        /// </summary>
        public const Int32 TOTAL_SIZE = 1 + 1 + 1 + 4;

        private Byte _bits;
        private MirevelSerialParity _parity;
        private MirevelSerialStopbits _stopbits;
        private UInt32 _baudrate;

        public Byte Bits { get { return this._bits; } set { this._bits = value; } }
        public MirevelSerialParity Parity { get { return this._parity; } set { this._parity = value; } }
        public MirevelSerialStopbits Stopbits { get { return this._stopbits; } set { this._stopbits = value; } }
        public UInt32 Baudrate { get { return this._baudrate; } set { this._baudrate = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public DeviceSerialConfig()
        {
        }

        /// <summary>
        /// The casts narrow the arguments without range checks. In the default unchecked context,
        /// databits 264 (0x108) becomes 8 and a negative baudrate wraps to a large unsigned value.
        /// </summary>
        public DeviceSerialConfig(Int32 baudrate, Int32 databits, MirevelSerialParity parity, MirevelSerialStopbits stopbits)
        {
            this.Baudrate = (UInt32)baudrate;
            this.Bits = (Byte)databits;
            this.Parity = parity;
            this.Stopbits = stopbits;
        }

        /// <summary>
        /// Defaults are 8 data bits, no parity, SB_10 stop bits and 9600 baud.
        /// </summary>
        public void Factory()
        {
            this.Bits = 8;
            this.Parity = MirevelSerialParity.None;
            this.Stopbits = MirevelSerialStopbits.SB_10;
            this.Baudrate = 9600;
        }

        private Byte[] Read()
        {
            ByteList result = new ByteList();

            result.AddByte8(this.Bits);
            result.AddByte8((Byte)this.Parity);
            result.AddByte8((Byte)this.Stopbits);
            result.AddByte32(this.Baudrate, Endianess.Little);

            return result.Buffer;
        }

        /// <summary>
        /// Baudrate is read little-endian to match Read, so 9600 (0x2580) arrives as bytes 0x80
        /// 0x25 0x00 0x00.
        /// </summary>
        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Bits = list.GetByte8();
            this.Parity = (MirevelSerialParity)list.GetByte8();
            this.Stopbits = (MirevelSerialStopbits)list.GetByte8();
            this.Baudrate = list.GetByte32(Endianess.Little);
        }
    }

    /// <summary>
    /// One radio sensor slot: addresses, the type bytes Clver, Info and Desc, two 16-bit values, an
    /// Shl configuration and a shared parameter byte. The type bytes drive the IsKts, IsSiren,
    /// IsWaterLeak and IsRouter checks, which decide how Read and Write treat the Shl flags and the
    /// parameter byte.
    /// </summary>
    public class DeviceBlockTalraliaSensor : ModuleNotifyBase
    {
        /// <summary>
        /// Six single bytes, three 16-bit words (Secret, Sign, Shl.Cfg), CfgEx, TimeLinkSens and
        /// the parameter byte: 6 + 6 + 1 + 2 + 1 = 16 bytes, the per-sensor slice
        /// DeviceBlockTalralia uses.
        /// </summary>
        public const Int32 TOTAL_SIZE = 1 + 1 + 1 + 1 + 1 + 1 + 2 + 2 + 2 + 1 + 2 + 1;

        private Byte _adrPhy;
        private Byte _adrLog;
        private Byte _adrPhyRouter;

        private Byte _clver;
        private Byte _info;
        private Byte _desc;

        private UInt16 _secret;
        private UInt16 _sign;

        private DeviceBlockShl _shl;
        private UInt16 _timeLinkSens;

        private Byte _param;
        private Byte _paramSiren;

        public Byte AdrPhy { get { return this._adrPhy; } set { this._adrPhy = value; } }
        public Byte AdrLog { get { return this._adrLog; } set { this._adrLog = value; } }
        public Byte AdrPhyRouter { get { return this._adrPhyRouter; } set { this._adrPhyRouter = value; } }

        public Byte Clver { get { return this._clver; } set { this._clver = value; } }
        public Byte Info { get { return this._info; } set { this._info = value; } }
        public Byte Desc { get { return this._desc; } set { this._desc = value; } }

        public UInt16 Secret { get { return this._secret; } set { this._secret = value; } }
        public UInt16 Sign { get { return this._sign; } set { this._sign = value; } }

        public DeviceBlockShl Shl { get { return this._shl; } set { this._shl = value; } }
        public UInt16 TimeLinkSens { get { return this._timeLinkSens; } set { this._timeLinkSens = value; } }

        public Byte Param { get { return this._param; } set { this._param = value; } }
        public Byte ParamSiren { get { return this._paramSiren; } set { this._paramSiren = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        /// <summary>
        /// 1-based slot position assigned by DeviceBlockTalralia; it appears in neither the byte
        /// image nor the XML.
        /// </summary>
        [XmlIgnore()]
        public Int32 Index { get; set; }

        /// <summary>
        /// Router means ClVer high nibble 0 and Info high nibble 2, the same split used by the
        /// generic naming in TalraliaSensorsTypes2.
        /// </summary>
        [XmlIgnore()]
        public Boolean IsRouter  { get { return (((Byte)((this.Clver >> 4) & 0x0F)) == 0) && (((Byte)((this.Info >> 4) & 0x0F)) == 2); } }

        /// <summary>
        /// 49 and 48 are 0x31 and 0x30, the Clver/Info pair of the last entry in
        /// TalraliaSensorsTypes.List. Both bytes must match exactly here, not just the high nibble.
        /// </summary>
        [XmlIgnore()]
        public Boolean IsKts { get { return ((this.Clver == 49) && (this.Info == 48)); } }

        /// <summary>
        /// Exact match on Clver 33 (0x21) and Info 65 (0x41). Its Clver differs from the IsKts one,
        /// so at most one of the two checks holds for any sensor.
        /// </summary>
        [XmlIgnore()]
        public Boolean IsSiren { get { return ((this.Clver == 33) && (this.Info == 65)); } }

        /// <summary>
        /// Shl is created here because Read and Write use it unconditionally; Param and ParamSiren
        /// start at the same values Factory restores.
        /// </summary>
        public DeviceBlockTalraliaSensor()
        {
            this.Shl = new DeviceBlockShl();
            this.Param = 0x80;
            this.ParamSiren = 5;
        }

        /// <summary>
        /// Resets all fields in place, including the nested Shl; Index keeps the value the
        /// container assigned.
        /// </summary>
        public void Factory()
        {
            this.AdrPhyRouter = 0;

            this.AdrPhy = 0;
            this.AdrLog = 0;

            this.Clver = 0;
            this.Info = 0;
            this.Desc = 0;

            this.Secret = 0;
            this.Sign = 0;

            this.TimeLinkSens = 0;
            this.Param = 0x80;
            this.ParamSiren = 5;

            this.Shl.Factory();
        }

        /// <summary>
        /// Writes fields in TOTAL_SIZE order. Reading Buffer changes state: for KTS and water-leak
        /// sensors it first sets Auto, Always and the matching mark on Shl, and those flags stay
        /// set afterwards.
        /// </summary>
        private Byte[] Read()
        {
            ByteList buffer = new ByteList();

            buffer.AddByte8(this.AdrPhy);
            buffer.AddByte8(this.AdrLog);
            buffer.AddByte8(this.AdrPhyRouter);
            buffer.AddByte8(this.Clver);
            buffer.AddByte8(this.Info);
            buffer.AddByte8(this.Desc);
            buffer.AddByte16(this.Secret, Endianess.Little);
            buffer.AddByte16(this.Sign, Endianess.Little);

            // These flags are set on Shl before Cfg and CfgEx are taken from it below, so they are
            // already in place when the configuration is written out.
            if (this.IsKts == true)
            {
                this.Shl.Auto = true;
                this.Shl.Always = true;
                this.Shl.IsMark_Kts = true;
            }

            if(this.IsWaterLeak == true)
            {
                this.Shl.Auto = true;
                this.Shl.Always = true;
                this.Shl.IsMark_Water = true;
            }

            buffer.AddByte16(this.Shl.Cfg, Endianess.Little);
            buffer.AddByte8(Shl.CfgEx);

            buffer.AddByte16(this.TimeLinkSens, Endianess.Little);

            // Param and ParamSiren share one byte: a KTS sensor writes Param, a siren writes
            // ParamSiren and any other type writes 0. Example: Clver 0x21 with Info 0x41 writes
            // ParamSiren, which is 5 after Factory.
            Byte param = 0;
            if(this.IsKts == true)
            {
                param = this.Param;
            }
            if (this.IsSiren == true)
            {
                param = this.ParamSiren;
            }

            buffer.AddByte8(param);

            return buffer.Buffer;
        }

        /// <summary>
        /// Exact match on Clver 0x11 and Info 0x85; Read and Write use it to set the water mark on
        /// Shl.
        /// </summary>
        [XmlIgnore()]
        public Boolean IsWaterLeak => (Clver == 0x11 && Info == 0x85);

        /// <summary>
        /// Clver and Info are read before the parameter byte and before the Shl post-processing,
        /// because every Is* check below depends on them.
        /// </summary>
        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.AdrPhy = list.GetByte8();
            this.AdrLog = list.GetByte8();
            this.AdrPhyRouter = list.GetByte8();
            this.Clver = list.GetByte8();
            this.Info = list.GetByte8();
            this.Desc = list.GetByte8();

            this.Secret = list.GetByte16(Endianess.Little);
            this.Sign = list.GetByte16(Endianess.Little);

            this.Shl.Cfg = list.GetByte16(Endianess.Little);
            this.Shl.CfgEx = list.GetByte8();

            this.TimeLinkSens = list.GetByte16(Endianess.Little);

            // The shared byte is stored only in the property that matches the sensor type. For
            // other types it is dropped, and Param and ParamSiren keep their previous values.
            Byte param = list.GetByte8();
            if (this.IsKts == true)
            {
                this.Param = param;
            }
            if (this.IsSiren == true)
            {
                this.ParamSiren = param;
            }

            // Unlike Read, this path sets only the marks and leaves Auto and Always untouched.
            if(this.IsKts == true)
            {
                this.Shl.IsMark_Kts = true;
            }
            if(this.IsWaterLeak == true)
            {
                this.Shl.IsMark_Water = true;
            }

            // DecideShlTypDetailed runs after Cfg, CfgEx and the marks are loaded, and router and
            // siren sensors then get TypDetailedOverride assigned. No sensor is both, because
            // IsRouter needs a Clver high nibble of 0 while IsSiren needs Clver 0x21.
            this.Shl.DecideShlTypDetailed();

            if(this.IsRouter == true)
            {
                this.Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioRouter;
            }
            if (this.IsSiren == true)
            {
                this.Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioSiren;
            }
        }
    }

    /// <summary>
    /// Radio network block: a 32-byte header (Freq 4, Cid 1, TimeLink 2, FlagLinkAlarm 1, FlagCrypt
    /// 1, Reserved 23) followed by 32 sensor images of 16 bytes each, 544 bytes in total.
    /// </summary>
    public class DeviceBlockTalralia : ModuleNotifyBase
    {
        private const Int32 RESERVED_SIZE = 23;
        private const Int32 FACTORY_CID = 7;
        private const Int32 FACTORY_LINK_TIME = 60;

        private UInt32 _freq;
        private Byte _cid;
        private UInt16 _timeLink;
        private Byte _flagLinkAlarm;
        private Byte _flagCrypt;
        private Byte[] _reserved;

        private DeviceBlockTalraliaSensor[] _sensors;

        public UInt32 Freq { get { return this._freq; } set { this._freq = value; } }
        public Byte Cid { get { return this._cid; } set { this._cid = value; } }
        public UInt16 TimeLink { get { return this._timeLink; } set { this._timeLink = value; } }
        public Byte FlagLinkAlarm { get { return this._flagLinkAlarm; } set { this._flagLinkAlarm = value; } }
        public Byte FlagCrypt { get { return this._flagCrypt; } set { this._flagCrypt = value; } }
        public Byte[] Reserved { get { return this._reserved; } set { this._reserved = value; } }

        public DeviceBlockTalraliaSensor[] Sensors { get { return this._sensors; } set { this._sensors = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        /// <summary>
        /// Creates all 32 sensor slots with Index 1 to 32 so Write and Factory can address each
        /// element directly. FlagCrypt starts at 1, and the other header fields stay zero until
        /// Factory or Write.
        /// </summary>
        public DeviceBlockTalralia()
        {
            this.Reserved = new Byte[RESERVED_SIZE];

            this.Sensors = new DeviceBlockTalraliaSensor[32];

            for (Int32 i = 0; i < 32; i++)
            {
                DeviceBlockTalraliaSensor uO = new DeviceBlockTalraliaSensor();
                uO.Index = i + 1;
                this.Sensors[i] = uO;
            }

            this.FlagCrypt = 1;
        }

        /// <summary>
        /// Restores the header defaults (Freq 0, Cid 7, TimeLink 60, FlagLinkAlarm 2, FlagCrypt 1)
        /// and resets each sensor in place, keeping its Index.
        /// </summary>
        public void Factory()
        {
            this.Reserved = new Byte[RESERVED_SIZE];

            this.Freq = 0;
            this.Cid = FACTORY_CID;
            this.TimeLink = FACTORY_LINK_TIME;
            this.FlagLinkAlarm = 2;
            this.FlagCrypt = 1;

            for (Int32 i = 0; i < 32; i++)
            {
                this.Sensors[i].Factory();
            }
        }

        /// <summary>
        /// Reads the header in Read's order, then gives each sensor the next 16-byte slice, so
        /// sensor i takes bytes 32 + 16·i through 47 + 16·i.
        /// </summary>
        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Freq = list.GetByte32(Endianess.Little);
            this.Cid = list.GetByte8();
            this.TimeLink = list.GetByte16(Endianess.Little);
            this.FlagLinkAlarm = list.GetByte8();
            this.FlagCrypt = list.GetByte8();
            this.Reserved = list.GetBuffer(RESERVED_SIZE);

            for (Int32 i = 0; i < 32; i++)
            {
                this.Sensors[i].Buffer = list.GetBuffer(DeviceBlockTalraliaSensor.TOTAL_SIZE);
            }
        }

        /// <summary>
        /// Reserved goes through AddBufferLimited with RESERVED_SIZE rather than AddBuffer. Each
        /// sensor's Buffer getter can change its Shl flags, so reading this block's Buffer has that
        /// effect on every KTS and water-leak slot.
        /// </summary>
        private Byte[] Read()
        {
            ByteList list = new ByteList();

            list.AddByte32(this.Freq, Endianess.Little);
            list.AddByte8(this.Cid);
            list.AddByte16(this.TimeLink, Endianess.Little);
            list.AddByte8(this.FlagLinkAlarm);
            list.AddByte8(this.FlagCrypt);
            list.AddBufferLimited(this.Reserved, RESERVED_SIZE);

            for (Int32 i = 0; i < 32; i++)
            {
                list.AddBuffer(this.Sensors[i].Buffer);
            }

            return list.Buffer;
        }

        /// <summary>
        /// Scans all 32 slots in order and returns the slot objects themselves whose IsRouter check
        /// holds; the list is empty when none match.
        /// </summary>
        public List<DeviceBlockTalraliaSensor> GetRouterList()
        {
            List<DeviceBlockTalraliaSensor> result = new List<DeviceBlockTalraliaSensor>();

            for (Int32 i = 0; i < 32; i++)
            {
                DeviceBlockTalraliaSensor uO = this.Sensors[i];

                if (uO.IsRouter == true)
                {
                    result.Add(uO);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns AdrLog of the first slot, in slot order, whose AdrPhy equals phy. Any sensor is
        /// checked, not only routers, and 0 is returned when nothing matches. After Factory every
        /// AdrPhy is 0, so phy 0 returns slot 1's AdrLog, which is also 0.
        /// </summary>
        public Byte GetRouterAddrLog(Byte phy)
        {
            for (Int32 i = 0; i < 32; i++)
            {
                DeviceBlockTalraliaSensor uO = this.Sensors[i];

                if (uO.AdrPhy == phy)
                {
                    return uO.AdrLog;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Phone line block: DtmfTime as 2 little-endian bytes, Ring, 127 reserved bytes, then four
    /// phone numbers of 24 bytes each, 226 bytes in total.
    /// </summary>
    public class DeviceBlockPstn : ModuleNotifyBase
    {
        private const Int32 RESERVED_SIZE = 127;
        private const Int32 PHONE_COUNT = 4;
        private const Int32 PHONE_SIZE = 24;

        private UInt16 _dtmfTime;
        private Byte _ring;
        private Byte[] _reserved;
        private String[] _phones;

        public UInt16 DtmfTime { get { return this._dtmfTime; } set { this._dtmfTime = value; } }
        public Byte Ring { get { return this._ring; } set { this._ring = value; } }
        public Byte[] Reserved { get { return this._reserved; } set { this._reserved = value; } }
        public String[] Phones { get { return this._phones; } set { this._phones = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        /// <summary>
        /// Phones entries stay null until Factory or Write fills them.
        /// </summary>
        public DeviceBlockPstn()
        {
            this.Reserved = new Byte[RESERVED_SIZE];
            this.Phones = new String[PHONE_COUNT];
        }

        /// <summary>
        /// Defaults are DtmfTime 50, Ring 1, a zeroed reserved area and four empty phone strings.
        /// </summary>
        public void Factory()
        {
            this.Reserved = new Byte[RESERVED_SIZE];

            this.DtmfTime = 50;
            this.Ring = 1;

            for (Int32 i = 0; i < PHONE_COUNT; i++)
            {
                this.Phones[i] = "";
            }
        }

        private Byte[] Read()
        {
            ByteList list = new ByteList();

            list.AddByte16(this.DtmfTime, Endianess.Little);
            list.AddByte8(this.Ring);
            list.AddBuffer(this.Reserved);

            for (Int32 i = 0; i < PHONE_COUNT; i++)
            {
                // Each phone is written with PHONE_SIZE, the same width Write reads per number, so
                // the four entries line up between Read and Write.
                list.AddString(this.Phones[i], PHONE_SIZE);
            }

            return list.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.DtmfTime = list.GetByte16(Endianess.Little);
            this.Ring = list.GetByte8();
            this.Reserved = list.GetBuffer(RESERVED_SIZE);

            for (Int32 i = 0; i < PHONE_COUNT; i++)
            {
                // Reads four PHONE_SIZE fields in the order Read wrote them; the null argument is
                // passed to GetString unchanged.
                this.Phones[i] = list.GetString(PHONE_SIZE, null);
            }
        }
    }

    /// <summary>
    /// Holds one 32-bit address serialized as 4 little-endian bytes; Factory sets it to 1.
    /// </summary>
    public class DeviceBlockBolid : ModuleNotifyBase
    {
        private UInt32 _address;

        public UInt32 Address { get { return this._address; } set { this._address = value; } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public DeviceBlockBolid()
        {
        }

        public void Factory()
        {
            this.Address = 1;
        }

        private Byte[] Read()
        {
            ByteList result = new ByteList();

            result.AddByte32(this.Address, Endianess.Little);

            return result.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            this.Address = list.GetByte32(Endianess.Little);
        }
    }

    /// <summary>
    /// Two-byte sensor record: AdrLog and a packed byte whose two halves are exposed as Razdel and
    /// Rpu.
    /// </summary>
    public class DeviceBlockAstraSensor : ModuleNotifyBase
    {
        public const Int32 TOTAL_SIZE = 1 + 1;

        private Byte _adrLog;
        private Byte _razdelAndPru;

        public Byte AdrLog { get { return this._adrLog; } set { this._adrLog = value; } }
        public Byte RazdelAndPru { get { return this._razdelAndPru; } set { this._razdelAndPru = value; } }

        /// <summary>
        /// Razdel reads the low half of RazdelAndPru and Rpu the high half through Conv. Each
        /// setter rebuilds RazdelAndPru from its current value rather than assigning it outright.
        /// </summary>
        [XmlIgnore()]
        public Byte Razdel { get { return Conv.GetLowTetr(this.RazdelAndPru); } set { this.RazdelAndPru = Conv.SetLowTetr(this.RazdelAndPru, value); } }

        [XmlIgnore()]
        public Byte Rpu { get { return Conv.GetHighTetr(this.RazdelAndPru); } set { this.RazdelAndPru = Conv.SetHighTetr(this.RazdelAndPru, value); } }

        [XmlIgnore()]
        public Byte[] Buffer
        {
            get { return this.Read(); }
            set { this.Write(value); }
        }

        public DeviceBlockAstraSensor()
        {
        }

        public void Factory()
        {
            this.AdrLog = 0;
            this.RazdelAndPru = 0;
        }

        /// <summary>
        /// Writes AdrLog then RazdelAndPru, the 2 bytes counted in TOTAL_SIZE; Write reads them
        /// back in the same order.
        /// </summary>
        private Byte[] Read()
        {
            ByteList result = new ByteList();
            result.AddByte8(this.AdrLog);
            result.AddByte8(this.RazdelAndPru);
            return result.Buffer;
        }

        private void Write(Byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            this.AdrLog = list.GetByte8();
            this.RazdelAndPru = list.GetByte8();
        }
    }
}
