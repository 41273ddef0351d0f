/*
 * Converts a radio sensor's settings to and from a fixed 16-byte little-endian record and exposes
 * them as properties. Type checks compare the Clver and Info codes. Getting Buffer calls Read,
 * which packs the fields in a set order. Setting Buffer calls Write, which unpacks them in the
 * same order and then uses those checks to set flags and the detailed type on the nested
 * DeviceBlockShl. The Shl instance is created by the constructor and shared by both directions.
 */
using System;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Параметры радиодатчика
    /// </summary>
    public class DeviceBlockTalraliaSensor : ModuleNotifyBase
    {
        #region Константы

        /// <summary>
        /// Byte length of the record that Read builds: six single bytes, then Secret and Sign at
        /// two bytes each, Shl.Cfg two, Shl.CfgEx one, TimeLinkSens two and the trailing parameter
        /// byte, 16 in all.
        /// </summary>
        public const int TOTAL_SIZE = 16;

        #endregion //Константы

        #region Поля

        private byte _adrPhy;
        private byte _adrLog;
        private byte _adrPhyRouter;
        private byte _clver;
        private byte _info;
        private byte _desc;
        private ushort _secret;
        private ushort _sign;
        /// <summary>
        /// Created by the constructor and reset in place by Factory. Read and Write dereference it
        /// without a null check, so it has to stay non-null.
        /// </summary>
        private DeviceBlockShl _shl;
        private ushort _timeLinkSens;
        /// <summary>
        /// Written as the trailing record byte only for a КТС-РК sensor (Clver 49, Info 48).
        /// _paramSiren plays the same role for a siren (Clver 33, Info 65). Their defaults are 128
        /// and 5.
        /// </summary>
        private byte _param;
        private byte _paramSiren;
        #endregion //Поля

        #region Свойства

        public byte AdrPhy
        {
            get { return _adrPhy; }
            set
            {
                _adrPhy = value;
            }
        }

        public byte AdrLog
        {
            get { return _adrLog; }
            set
            {
                _adrLog = value;
            }
        }

        public byte AdrPhyRouter
        {
            get { return _adrPhyRouter; }
            set
            {
                _adrPhyRouter = value;
            }
        }

        public byte Clver
        {
            get { return _clver; }
            set
            {
                _clver = value;
            }
        }

        public byte Info
        {
            get { return _info; }
            set
            {
                _info = value;
            }
        }

        public byte Desc
        {
            get { return _desc; }
            set
            {
                _desc = value;
            }
        }

        public ushort Secret
        {
            get { return _secret; }
            set
            {
                _secret = value;
            }
        }

        public ushort Sign
        {
            get { return _sign; }
            set
            {
                _sign = value;
            }
        }

        public DeviceBlockShl Shl
        {
            get
            {
                return _shl;
            }
            set
            {
                _shl = value;
            }
        }

        public ushort TimeLinkSens
        {
            get { return _timeLinkSens; }
            set
            {
                _timeLinkSens = value;
            }
        }

        public byte Param
        {
            get { return _param; }
            set
            {
                _param = value;
            }
        }

        public byte ParamSiren
        {
            get { return _paramSiren; }
            set
            {
                _paramSiren = value;
            }
        }

        /// <summary>
        /// Rebuilt on each get and parsed on each set, so it holds no state of its own. XmlIgnore
        /// leaves XML serialization to the individual properties. Getting it can also change flags
        /// on Shl, as Read shows.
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
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Compares only the high nibbles: the class comes from Clver and the subclass from Info.
        /// Example: Clver 4 and Info 34 (0x22) give class 0 and subclass 2, so this returns true.
        /// The low nibbles are ignored.
        /// </summary>
        [XmlIgnore]
        public bool IsRouter
        {
            get
            {
                byte clasx = (byte)(( Clver >> 4 ) & 0xf);
                byte subclasx = (byte)(( Info >> 4 ) & 0xf);

                return clasx == 0 && subclasx == 2;
            }
        }

        /// <summary>
        /// This and the following type checks each need one exact Clver and Info pair. The pairs
        /// match the КТС-РК, Трубач-РК, STEMAX RFID Ladoga, ПУВ-РК and СТЗ-РК entries of
        /// RadioSensorsTypes.ListTalralia.
        /// </summary>
        [XmlIgnore]
        public bool IsKts
        {
            get
            {
                return Clver == 49 && Info == 48;
            }
        }

        [XmlIgnore]
        public bool IsSiren
        {
            get
            {
                return Clver == 33 && Info == 65;
            }
        }

        [XmlIgnore]
        public bool IsRfid
        {
            get
            {
                return Clver == 153 && Info == 1;
            }
        }

        [XmlIgnore]
        public bool IsKlava
        {
            get
            {
                return Clver == 50 && Info == 53;
            }
        }

        [XmlIgnore]
        public bool IsWaterLeak
        {
            get
            {
                return Clver == 17 && Info == 133;
            }
        }
        #endregion //Свойства

        #region Конструктор, деструктор

        /// <summary>
        /// Shl must exist before Read, Write or Factory run, because all of them use it directly.
        /// </summary>
        public DeviceBlockTalraliaSensor()
        {
            Shl = new DeviceBlockShl();
            Param = 128;
            ParamSiren = 5;
        }
        #endregion //Конструктор, деструктор

        #region ISerialize Members

        /// <summary>
        /// Restores the constructor's defaults: 128 and 5 for the two parameter bytes and zero for
        /// everything else. It resets Shl through its own Factory, so the same instance is kept.
        /// </summary>
        public void Factory()
        {
            AdrPhyRouter = 0;
            AdrPhy = 0;
            AdrLog = 0;
            Clver = 0;
            Info = 0;
            Desc = 0;
            Secret = 0;
            Sign = 0;
            TimeLinkSens = 0;
            Param = 128;
            ParamSiren = 5;

            Shl.Factory();
        }


        /// <summary>
        /// Packs the record in fixed order, with multi-byte values little-endian. Example: Secret
        /// 0x1234 is written as 0x34 then 0x12 at offsets 6 and 7.
        /// </summary>
        private byte[] Read()
        {
            ByteList bytelist = new ByteList();
            bytelist.AddByte8(AdrPhy);
            bytelist.AddByte8(AdrLog);
            bytelist.AddByte8(AdrPhyRouter);
            bytelist.AddByte8(Clver);
            bytelist.AddByte8(Info);
            bytelist.AddByte8(Desc);
            bytelist.AddByte16(Secret, Endianess.Little);
            bytelist.AddByte16(Sign, Endianess.Little);

            // Before Cfg is packed, a КТС or water-leak sensor has Auto, Always and its marker
            // flag set on Shl. Reading Buffer therefore has a side effect on Shl.
            if ( IsKts ) { Shl.Auto = true; Shl.Always = true; Shl.IsMark_Kts = true; }
            if ( IsWaterLeak ) { Shl.Auto = true; Shl.Always = true; Shl.IsMark_Water = true; }

            bytelist.AddByte16(Shl.Cfg, Endianess.Little);
            bytelist.AddByte8(Shl.CfgEx);
            bytelist.AddByte16(TimeLinkSens, Endianess.Little);

            // The last byte carries Param only for a КТС sensor and ParamSiren only for a siren;
            // any other type writes 0. Both checks cannot hold at once, because they need
            // different Clver values.
            byte by3 = 0;
            if ( IsKts ) { by3 = Param; }
            if ( IsSiren ) { by3 = ParamSiren; }
            bytelist.AddByte8(by3);

            return bytelist.Buffer;
        }

        /// <summary>
        /// Unpacks fields in the same order and byte order as Read, so a buffer produced by Read
        /// round-trips. Clver and Info are assigned before any type check, because IsKts, IsSiren
        /// and the other checks read them.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList bytelist = new ByteList(buffer);
            AdrPhy = bytelist.GetByte8();
            AdrLog = bytelist.GetByte8();
            AdrPhyRouter = bytelist.GetByte8();
            Clver = bytelist.GetByte8();
            Info = bytelist.GetByte8();
            Desc = bytelist.GetByte8();
            Secret = bytelist.GetByte16(Endianess.Little);
            Sign = bytelist.GetByte16(Endianess.Little);
            Shl.Cfg = bytelist.GetByte16(Endianess.Little);
            Shl.CfgEx = bytelist.GetByte8();
            TimeLinkSens = bytelist.GetByte16(Endianess.Little);
            // The trailing byte is kept only for a КТС or siren sensor. For any other type it is
            // discarded, and Param and ParamSiren keep their previous values.
            byte by3 = bytelist.GetByte8();
            if ( IsKts ) { Param = by3; }
            if ( IsSiren ) { ParamSiren = by3; }
            if ( IsKts ) { Shl.IsMark_Kts = true; }
            if ( IsWaterLeak ) { Shl.IsMark_Water = true; }

            // The detailed type is decided from the freshly loaded Shl first. The overrides for
            // router, siren, RFID and keypad types are set after it.
            Shl.DecideShlTypDetailed();

            if ( IsRouter ) { Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioRouter; }
            if ( IsSiren ) { Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioSiren; }
            if ( IsRfid ) { Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioRfid; }
            if ( IsKlava ) { Shl.TypDetailedOverride = MirevelShlTypDetailed.RadioKlava; }

        }
        #endregion
    }
}
