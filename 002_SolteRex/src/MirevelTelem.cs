/*
 * Converts telemetry filter, telemetry channel, event filter and track settings to and from
 * fixed-layout byte buffers. Four item classes (MirevelTelem, MirevelTelem2, MirevelTelemChannel
 * and TelemFilterEvent) each expose a Buffer property. Its getter writes the fields in a fixed
 * order through ByteList, and its setter reads them back in the same order. Each DeviceBlock class
 * overrides the base block's hooks. In OnRead it joins its items' buffers, and in OnWrite it cuts
 * the incoming buffer into TOTAL_SIZE pieces. Some blocks put a Version byte and reserved bytes
 * first. OnSetVerDevice overrides switch feature flags by device type and firmware version. The
 * format has no tags, so the field order in each Read and Write pair must match exactly.
 */
using System;
using System.Xml.Serialization;


namespace SolteRex
{
    //============================================================================
    public class MirevelTelem
    {
        /// <summary>
        /// Read emits three flag bytes and five floats. At four bytes per float that is 3 + 20 =
        /// 23, the width DeviceBlockSibTelem takes per filter. Adding or removing a field here
        /// means changing this constant and the block layout together.
        /// </summary>
        public const int TOTAL_SIZE = 23;

        /// <summary>
        /// Each of the three groups (time, deviation, threshold) is an enable flag followed by its
        /// limits, and each flag travels as a single byte.
        /// </summary>
        private bool _timeEna;
        private float _timeMax;

        private bool _deviationEna;
        private float _deviationDelta;
        private float _deviationTimeMin;

        private bool _thresholdEna;
        private float _thresholdMax;
        private float _thresholdMin;

        public bool TimeEna { get => _timeEna; set => _timeEna = value; }
        public float TimeMax { get => _timeMax; set => _timeMax = value; }

        public bool DeviationEna { get => _deviationEna; set => _deviationEna = value; }
        public float DeviationDelta { get => _deviationDelta; set => _deviationDelta = value; }
        public float DeviationTimeMin { get => _deviationTimeMin; set => _deviationTimeMin = value; }

        public bool ThresholdEna { get => _thresholdEna; set => _thresholdEna = value; }
        public float ThresholdMax { get => _thresholdMax; set => _thresholdMax = value; }
        public float ThresholdMin { get => _thresholdMin; set => _thresholdMin = value; }

        /// <summary>
        /// The getter builds a new buffer on every access and the setter overwrites all eight
        /// properties from the bytes given. XmlIgnore keeps this raw form out of XML, so XML
        /// serialization goes through the typed properties only.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        { get { return Read(); } set { Write(value); } }
        //----------------------------------------------------------------------------
        public MirevelTelem()
        {
        }

        //----------------------------------------------------------------------------
        public void Factory()
        {
            // Factory disables all three checks and zeroes their limits. The constructor does not
            // call it, but the C# defaults of the bool and float fields already equal these
            // values.
            TimeEna = false;
            TimeMax = 0.0f;

            DeviationEna = false;
            DeviationDelta = 0.0f;
            DeviationTimeMin = 0.0f;

            ThresholdEna = false;
            ThresholdMax = 0.0f;
            ThresholdMin = 0.0f;
        }
        //----------------------------------------------------------------------------
        byte[] Read()
        {
            // A new ByteList per call means each Buffer read starts from an empty list.
            ByteList list = new ByteList();

            // Flags are written as 1 or 0. The order of the Add calls below is the wire order, and
            // Write must consume fields in the same sequence.
            list.AddByte8(TimeEna ? (byte)1 : (byte)0);
            list.AddFloat(TimeMax);

            list.AddByte8(DeviationEna ? (byte)1 : (byte)0);
            list.AddFloat(DeviationDelta);
            list.AddFloat(DeviationTimeMin);

            list.AddByte8(ThresholdEna ? (byte)1 : (byte)0);
            // Within the threshold group, Max goes on the wire before Min.
            list.AddFloat(ThresholdMax);
            list.AddFloat(ThresholdMin);

            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // Any nonzero flag byte decodes as true, so a stored 2 reads back as true and is
            // written out again as 1.
            TimeEna = list.GetByte8() == 0 ? false : true;
            TimeMax = list.GetFloat();

            DeviationEna = list.GetByte8() == 0 ? false : true;
            DeviationDelta = list.GetFloat();
            DeviationTimeMin = list.GetFloat();

            ThresholdEna = list.GetByte8() == 0 ? false : true;
            ThresholdMax = list.GetFloat();
            ThresholdMin = list.GetFloat();
        }
    }

    //============================================================================
    public class DeviceBlockSibTelem : DeviceBlockBase
    {
        /// <summary>
        /// Filter must hold at least six non-null entries, because the constructor, OnFactory,
        /// OnRead and OnWrite all index slots 0 to 5 directly.
        /// </summary>
        MirevelTelem[] _filter;

        public MirevelTelem[] Filter { get => _filter; set => _filter = value; }

        //----------------------------------------------------------------------------
        public DeviceBlockSibTelem() : base(DeviceBlockBaseTyp.SibTelem)
        {
            // Every slot is filled at construction, so later Buffer and Factory calls on Filter[s]
            // have an instance to work on.
            Filter = new MirevelTelem[6];
            for (int s=0; s<6; ++s)
                Filter[s] = new MirevelTelem();
        }
        //----------------------------------------------------------------------------
        protected override void OnFactory()
        {
            // Factory resets the existing instances in place rather than replacing the array.
            for (int s = 0; s < 6; ++s)
                Filter[s].Factory();
        }
        //----------------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            // The layout is six 23-byte slots back to back, with no version or header: 6 × 23 =
            // 138 bytes.
            ByteList list = new ByteList();
            for (int s = 0; s < 6; ++s)
                list.AddBufferLimited(Filter[s].Buffer, MirevelTelem.TOTAL_SIZE);
            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            for (int s = 0; s < 6; ++s)
            {
                // Slot s starts at offset s × 23, so filter 2 begins at byte 46 and filter 5 at
                // byte 115.
                Filter[s].Buffer = list.GetBuffer(MirevelTelem.TOTAL_SIZE);
            }
            // The result is always true, whatever the buffer held.
            return true;
        }
    }

    //============================================================================
    public class MirevelTelem2
    {
        /// <summary>
        /// On the wire, the level group is 1 + 4 + 4 + 1 + 1 = 11 bytes, the time group 1 + 4 + 1 +
        /// 1 = 7 and the delta group 11. With four-byte floats that totals 29.
        /// </summary>
        public const int TOTAL_SIZE = 29;
        /// <summary>
        /// Each of the three groups is an enable flag, its limits and two parameter bytes. The
        /// parameter bytes are stored and sent exactly as given.
        /// </summary>
        bool _levelEna;
        float _levelMin;
        float _levelMax;
        byte _levelParam0;
        byte _levelParam1;

        bool _timeEna;
        float _timeMax;
        byte _timeParam0;
        byte _timeParam1;

        bool _deltaEna;
        float _deltaValue;
        float _deltaTimeMin;
        byte _deltaParam0;
        byte _deltaParam1;

        public bool LevelEna { get => _levelEna; set => _levelEna = value; }
        public float LevelMax { get => _levelMax; set => _levelMax = value; }
        public float LevelMin { get => _levelMin; set => _levelMin = value; }
        public byte LevelParam0 { get => _levelParam0; set => _levelParam0 = value; }
        public byte LevelParam1 { get => _levelParam1; set => _levelParam1 = value; }

        public bool TimeEna { get => _timeEna; set => _timeEna = value; }
        public float TimeMax { get => _timeMax; set => _timeMax = value; }
        public byte TimeParam0 { get => _timeParam0; set => _timeParam0 = value; }
        public byte TimeParam1 { get => _timeParam1; set => _timeParam1 = value; }

        public bool DeltaEna { get => _deltaEna; set => _deltaEna = value; }
        public float DeltaValue { get => _deltaValue; set => _deltaValue = value; }
        public float DeltaTimeMin { get => _deltaTimeMin; set => _deltaTimeMin = value; }
        public byte DeltaParam0 { get => _deltaParam0; set => _deltaParam0 = value; }
        public byte DeltaParam1 { get => _deltaParam1; set => _deltaParam1 = value; }

        /// <summary>
        /// As in MirevelTelem, the buffer is rebuilt on each get and every field is overwritten on
        /// each set.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        { get { return Read(); } set { Write(value); } }
        //----------------------------------------------------------------------------
        public MirevelTelem2()
        {
            
        }
        //----------------------------------------------------------------------------
        public void Factory()
        {
            // TimeMax = 600 is the only nonzero factory value. The constructor does not call
            // Factory, so a new instance has TimeMax 0 until Factory runs or a buffer is written.
            LevelEna = false;
            LevelMax = 0.0f;
            LevelMin = 0.0f;
            LevelParam0 = 0;
            LevelParam1 = 0;

            TimeEna = false;
            TimeMax = 600.0f;
            TimeParam0 = 0;
            TimeParam1 = 0;

            DeltaEna = false;
            DeltaValue = 0.0f;
            DeltaTimeMin = 0.0f;
            DeltaParam0 = 0;
            DeltaParam1 = 0;
        }
        //----------------------------------------------------------------------------
        byte[] Read()
        {
            ByteList list = new ByteList();

            // The level group goes on the wire as Min before Max, the reverse of the property
            // declaration order. Write reads them in this same wire order.
            list.AddByte8(LevelEna ? (byte)1 : (byte)0);
            list.AddFloat(LevelMin);
            list.AddFloat(LevelMax);
            list.AddByte8(LevelParam0);
            list.AddByte8(LevelParam1);

            list.AddByte8(TimeEna ? (byte)1 : (byte)0);
            list.AddFloat(TimeMax);
            list.AddByte8(TimeParam0);
            list.AddByte8(TimeParam1);

            list.AddByte8(DeltaEna ? (byte)1 : (byte)0);
            list.AddFloat(DeltaValue);
            list.AddFloat(DeltaTimeMin);
            list.AddByte8(DeltaParam0);
            list.AddByte8(DeltaParam1);

            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // Write mirrors Read field for field. Any nonzero flag byte becomes true.
            LevelEna = list.GetByte8() == 0 ? false : true;
            LevelMin = list.GetFloat();
            LevelMax = list.GetFloat();
            LevelParam0 = list.GetByte8();
            LevelParam1 = list.GetByte8();

            TimeEna = list.GetByte8() == 0 ? false : true;
            TimeMax = list.GetFloat();
            TimeParam0 = list.GetByte8();
            TimeParam1 = list.GetByte8();

            DeltaEna = list.GetByte8() == 0 ? false : true;
            DeltaValue = list.GetFloat();
            DeltaTimeMin = list.GetFloat();
            DeltaParam0 = list.GetByte8();
            DeltaParam1 = list.GetByte8();
        }
    }

    //============================================================================
    // Новый телеметрический блок
    //    сделан независимый конфиг для каждого датчика
    //    добавилось тревожное сообщение
    //
    public class DeviceBlockSibTelem2 : DeviceBlockBase
    {
        /// <summary>
        /// The seven reserved bytes follow the Version byte, so the header takes eight bytes before
        /// the first filter.
        /// </summary>
        const int RESERVED_SIZE = 7;

        MirevelTelem2[] _filter;
        byte[] _reserved;
        public MirevelTelem2[] Filter { get => _filter; set => _filter = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }

        //----------------------------------------------------------------------------
        public DeviceBlockSibTelem2() : base(DeviceBlockBaseTyp.SibTelem2)
        {
            // This block holds 26 filters, each with its own configuration. The count 26 is
            // repeated in every loop below and must stay in step with the array size.
            Filter = new MirevelTelem2[26];
            for (int i = 0; i < 26; ++i)
                Filter[i] = new MirevelTelem2();
            Reserved = new byte[RESERVED_SIZE];
        }
        //----------------------------------------------------------------------------
        protected override void OnFactory()
        {
            // OnFactory replaces Reserved with a new zero-filled array, discarding any reserved
            // bytes taken from a device buffer.
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 26; ++i)
                Filter[i].Factory();
        }
        //----------------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            // Version comes first, and OnWrite reads it back first. Moving it would shift every
            // later offset.
            list.AddByte8(Version);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            // The total length is 1 + 7 + 26 × 29 = 762 bytes.
            for (int s = 0; s < 26; ++s)
                list.AddBufferLimited(Filter[s].Buffer, MirevelTelem2.TOTAL_SIZE);
            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            // The Version byte from the buffer replaces whatever value the block held before.
            Version = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);

            for (int s = 0; s < 26; ++s)
                Filter[s].Buffer = list.GetBuffer(MirevelTelem2.TOTAL_SIZE);
            return true;
        }

        //----------------------------------------------------------------------------
        public override int GetPartialParts()
        {
            // This is a ceiling division of Size by the part size: the number of full parts plus
            // one for any remainder. For example, Size 762 gives 762 / 381 = 2 with remainder 0,
            // so 2 parts; Size 763 gives 2 + 1 = 3; Size 0 gives 0.
            int full = (int)Size / GetPartialSize();
            int rest = (int)Size % GetPartialSize() > 0 ? 1 : 0;
            return full + rest;
        }
        //----------------------------------------------------------------------------
        public override int GetPartialSize()
        {
            // 381 is exactly half of the 762-byte layout that OnRead produces, so that layout
            // splits into two equal parts.
            return 381;
        }
    }

    //============================================================================
    public class MirevelTelemChannel
    {
        /// <summary>
        /// The layout is four index bytes followed by eight reserved bytes: 4 + 8 = 12.
        /// </summary>
        public const int TOTAL_SIZE = 12;
        const int RESERVED_SIZE = 8;
        
        byte _indexGroup;
        byte _indexChannel;
        byte _indexTransformTable;
        byte _avg;
        /// <summary>
        /// Reserved stays null after construction until Factory or Write assigns it.
        /// </summary>
        byte[] _reserved;

        public byte IndexGroup { get => _indexGroup; set => _indexGroup = value; }
        public byte IndexChannel { get => _indexChannel; set => _indexChannel = value; }
        public byte IndexTransformTable { get => _indexTransformTable; set => _indexTransformTable = value; }
        public byte Avg { get => _avg; set => _avg = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }


        [XmlIgnore]
        public byte[] Buffer
        { get { return Read(); } set { Write(value); } }
        //----------------------------------------------------------------------------
        public MirevelTelemChannel()
        {
        }
        //----------------------------------------------------------------------------
        public void Factory()
        {
            IndexGroup = 0;
            IndexChannel = 0;
            // IndexTransformTable defaults to 0xFF, while group and channel default to 0.
            // TelemetryChannelIndexSet treats the pair (0, 0) as an unused slot.
            IndexTransformTable = 0xFF;
            Avg = 0;
            Reserved = new byte[RESERVED_SIZE];
        }
        //----------------------------------------------------------------------------
        byte[] Read()
        {
            // The four index bytes are written in declaration order and then the reserved bytes.
            // Write reads them back in the same order.
            ByteList list = new ByteList();
            list.AddByte8(IndexGroup);
            list.AddByte8(IndexChannel);
            list.AddByte8(IndexTransformTable);
            list.AddByte8(Avg);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            IndexGroup = list.GetByte8();
            IndexChannel = list.GetByte8();
            IndexTransformTable = list.GetByte8();
            Avg = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
        }
    }

    //============================================================================
    public class DeviceBlockSibTelem2Channels : DeviceBlockBase
    {
        const int RESERVED_SIZE = 7;

        /// <summary>
        /// The block holds 26 channel entries, but the index lookup helpers below only look at the
        /// first 15.
        /// </summary>
        MirevelTelemChannel[] _telemChannels;
        byte[] _reserved;
        public MirevelTelemChannel[] TelemChannels { get => _telemChannels; set => _telemChannels = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }

        /// <summary>
        /// IsAvgSupported is not part of the wire layout. It starts true and is only changed by
        /// OnSetVerDevice.
        /// </summary>
        public bool IsAvgSupported { get; set; }

        //----------------------------------------------------------------------------
        public DeviceBlockSibTelem2Channels() : base(DeviceBlockBaseTyp.SibTelem2Channels)
        {
            TelemChannels = new MirevelTelemChannel[26];
            for (int i = 0; i < 26; ++i)
                TelemChannels[i] = new MirevelTelemChannel();
            Reserved = new byte[RESERVED_SIZE];

            IsAvgSupported = true; // ByDefault
        }
        //----------------------------------------------------------------------------
        protected override void OnFactory()
        {
            // As in the telemetry block, reserved bytes from a device are dropped and every
            // channel is reset in place.
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 26; ++i)
                TelemChannels[i].Factory();
        }
        //----------------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            // The total length is 1 + 7 + 26 × 12 = 320 bytes.
            ByteList list = new ByteList();
            list.AddByte8(Version);

            list.AddBufferLimited(Reserved, RESERVED_SIZE);

            for (int s = 0; s < 26; ++s)
                list.AddBufferLimited(TelemChannels[s].Buffer, MirevelTelemChannel.TOTAL_SIZE);

            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Version = list.GetByte8();

            Reserved = list.GetBuffer(RESERVED_SIZE);

            for (int s = 0; s < 26; ++s)
                TelemChannels[s].Buffer = list.GetBuffer(MirevelTelemChannel.TOTAL_SIZE);

            return true;
        }
        //----------------------------------------------------------------------------
        protected override void OnSetVerDevice()
        {
            // The flag starts from true, so an unknown firmware version leaves averaging on for
            // every device type. Only a known version can switch it off.
            IsAvgSupported = true;

            if (IsVerKnown())
            {
                // With a known version, DT_01 loses averaging below 1.4.4 and DT_02 below 0.0.1.
                // DT_03 always keeps it.
                if (TypDevice == MirevelDeviceTyp.Mirag_DT_01)
                {
                    if (IsVerBelow(1, 4, 4))
                        IsAvgSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_DT_02)
                {
                    if (IsVerBelow(0, 0, 1))
                        IsAvgSupported = false;
                }
                else if (TypDevice == MirevelDeviceTyp.Mirag_DT_03)
                {
                }
                else
                {
                    // Any device type other than the three listed loses averaging once its version
                    // is known.
                    IsAvgSupported = false;
                }
            }
        }
        //----------------------------------------------------------------------------
        public int TelemetryChannelIndexGet(byte gId, byte id)
        {
            // The search covers slots 0 to 14 only and returns the first slot whose group and
            // channel both match. It returns -1 if none does.
            for (int i = 0; i < 15; ++i)
                if (TelemChannels[i].IndexGroup == gId &&
                    TelemChannels[i].IndexChannel == id)
                    return i;
            return -1;
        }
        //----------------------------------------------------------------------------
        public int TelemetryChannelIndexSet(byte gId, byte id)
        {
            int index;
            
            // An existing mapping wins, so calling Set twice with the same pair returns the same
            // index and does not claim a second slot.
            index = TelemetryChannelIndexGet(gId, id);

            if (index >= 0)
                return index;

            // Otherwise the first slot among 0 to 14 holding (0, 0) is claimed. For example, with
            // slots 0 and 1 holding (1, 3) and (2, 5) and slot 2 holding (0, 0), Set(4, 7) writes
            // (4, 7) into slot 2 and returns 2. Set(0, 0) instead matches the first free slot in
            // the lookup above and returns it unchanged.
            for (int i = 0; i < 15; ++i)
                if (TelemChannels[i].IndexGroup == 0 &&
                    TelemChannels[i].IndexChannel == 0)
                {
                    TelemChannels[i].IndexGroup = gId;
                    TelemChannels[i].IndexChannel = id;
                    return i;
                }

            // The method returns -1 when all fifteen searched slots hold a nonzero pair. Slots 15
            // to 25 are never assigned here.
            return -1;
        }
    }
    //============================================================================
    public class TelemFilterEvent
    {
        /// <summary>
        /// The layout is 4 (map) + 1 (enable) + 3 (reserved) + 2 (distance) + 2 (stop time) + 8
        /// (reserved) = 20 bytes.
        /// </summary>
        public const int TOTAL_SIZE = 20;
        const int RESERVED_SIZE = 3;
        const int RESERVED2_SIZE = 8;

        uint _eventMap;
        byte _isEna;
        byte[] _reserved;
        ushort _distance;
        ushort _stopTime;
        byte[] _reserved2;

        public uint EventMap { get => _eventMap; set => _eventMap = value; }
        public byte IsEna { get => _isEna; set => _isEna = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }
        public ushort Distance { get => _distance; set => _distance = value; }
        public ushort StopTime { get => _stopTime; set => _stopTime = value; }
        public byte[] Reserved2 { get => _reserved2; set => _reserved2 = value; }

        [XmlIgnore]
        public byte[] Buffer
        { get { return Read(); } set { Write(value); } }
        //----------------------------------------------------------------------------
        public TelemFilterEvent()
        {
            // Unlike the other item classes, the constructor runs Factory. A new instance
            // therefore already has its defaults and non-null reserved arrays before any buffer is
            // written.
            Factory();
        }
        //----------------------------------------------------------------------------
        public void Factory()
        {
            // 0xFFFFFFFF sets all 32 bits of the map.
            EventMap = 0xFFFFFFFF;
            IsEna = 0x01;
            Reserved = new byte[RESERVED_SIZE];
            Distance = 1000; // meters
            StopTime = 10; // seconds
            Reserved2 = new byte[RESERVED2_SIZE];
        }
        //----------------------------------------------------------------------------
        byte[] Read()
        {
            ByteList list = new ByteList();
            // Multi-byte fields are explicitly little-endian. EventMap 0x00000001 is written as 01
            // 00 00 00, and Distance 1000 (0x03E8) as E8 03.
            list.AddByte32(EventMap, Endianess.Little);
            list.AddByte8(IsEna);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            list.AddByte16(Distance, Endianess.Little);
            list.AddByte16(StopTime, Endianess.Little);
            list.AddBufferLimited(Reserved2, RESERVED2_SIZE);

            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            EventMap = list.GetByte32(Endianess.Little);
            // IsEna is kept as the raw byte, not reduced to 0 or 1, so any value read in is
            // written back unchanged.
            IsEna = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
            Distance = list.GetByte16(Endianess.Little);
            StopTime = list.GetByte16(Endianess.Little);
            Reserved2 = list.GetBuffer(RESERVED2_SIZE);
        }
    }

    //============================================================================
    public class DeviceBlockSibTelemEvents : DeviceBlockBase
    {
        const int RESERVED_SIZE = 3;

        TelemFilterEvent[] _filterEvents;
        byte[] _reserved;
        public TelemFilterEvent[] FilterEvents { get => _filterEvents; set => _filterEvents = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }

        //----------------------------------------------------------------------------
        public DeviceBlockSibTelemEvents() : base(DeviceBlockBaseTyp.SibTelemEvents)
        {
            // Because the TelemFilterEvent constructor runs Factory, every filter already holds
            // factory values before OnFactory is called.
            FilterEvents = new TelemFilterEvent[26];
            for (int i = 0; i < 26; ++i)
                FilterEvents[i] = new TelemFilterEvent();
            Reserved = new byte[RESERVED_SIZE];
        }
        //----------------------------------------------------------------------------
        protected override void OnFactory()
        {
            Reserved = new byte[RESERVED_SIZE];
            for (int i = 0; i < 26; ++i)
                FilterEvents[i].Factory();
        }
        //----------------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            // The total length is 1 + 3 + 26 × 20 = 524 bytes. The header here is four bytes, not
            // the eight used by the other two 26-item blocks.
            list.AddByte8(Version);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            for (int s = 0; s < 26; ++s)
                list.AddBufferLimited(FilterEvents[s].Buffer, TelemFilterEvent.TOTAL_SIZE);
            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Version = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);

            for (int s = 0; s < 26; ++s)
                FilterEvents[s].Buffer = list.GetBuffer(TelemFilterEvent.TOTAL_SIZE);
            return true;
        }
        //----------------------------------------------------------------------------
        protected override void OnSetVerDevice()
        {
            // The flag starts at true. Unlike the channel block, any device type other than DT_01,
            // DT_02 and DT_03 is marked unsupported whether or not its version is known.
            IsSupportedByFirmware = true;

            if (TypDevice == MirevelDeviceTyp.Mirag_DT_01)
            {
                // For DT_01 and DT_02, the flag only goes false when the version is known and
                // below the threshold. An unknown version keeps the block supported.
                if (IsVerBelow(1, 4, 8) && IsVerKnown())
                    IsSupportedByFirmware = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_DT_02)
            {
                if (IsVerBelow(0, 0, 1) && IsVerKnown())
                    IsSupportedByFirmware = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {

            }
            else
            {
                IsSupportedByFirmware = false;
            }
        }
    }

    //============================================================================
    public class DeviceBlockSibTrack : DeviceBlockBase // - 26 байт размер блока
    {
        const int RESERVED_SIZE = 6;
        /// <summary>
        /// The settings take 1 + 1 + 2 + 1 + 1 + 2 + 2 + 1 + 4 + 4 + 1 = 20 bytes, plus 6 reserved,
        /// for 26. There is no version byte, so Mode sits at offset 0.
        /// </summary>
        public const int TOTAL_SIZE = 26;

        SibTrackMode _mode;
        byte _angle;
        ushort _fixedTime;
        byte _factorA;
        byte _factorB;
        ushort _timeStop;
        ushort _timeStart;
        byte _speedStart;
        float _pdopStart;
        float _hdopStart;
        Boolean _isAdaptiveMode;
        byte[] _reserved;

        public SibTrackMode Mode { get => _mode; set => _mode = value; }
        public byte Angle { get => _angle; set => _angle = value; }
        public ushort FixedTime { get => _fixedTime; set => _fixedTime = value; }
        public byte FactorA { get => _factorA; set => _factorA = value; }
        public byte FactorB { get => _factorB; set => _factorB = value; }
        public ushort TimeStop { get => _timeStop; set => _timeStop = value; }
        public ushort TimeStart { get => _timeStart; set => _timeStart = value; }
        public byte SpeedStart { get => _speedStart; set => _speedStart = value; }
        public float PDOPStart { get => _pdopStart; set => _pdopStart = value; }
        public float HDOPStart { get => _hdopStart; set => _hdopStart = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }
        public bool IsAdaptiveMode { get => _isAdaptiveMode; set => _isAdaptiveMode = value; }

        /// <summary>
        /// IsAdaptiveModeSupported is not serialized. It is set by the constructor, OnFactory and
        /// OnSetVerDevice.
        /// </summary>
        public bool IsAdaptiveModeSupported { get; set;  }
        //----------------------------------------------------------------------------
        public DeviceBlockSibTrack() : base(DeviceBlockBaseTyp.SibTrack)
        {
            // The constructor sets only Reserved and the two adaptive flags. The other settings
            // keep their C# defaults until OnFactory or OnWrite assigns them.
            Reserved = new byte[RESERVED_SIZE];
            IsAdaptiveMode = true;
            IsAdaptiveModeSupported = true; // SUPPORTED BY DEFAULT
        }
        //----------------------------------------------------------------------------
        protected override void OnFactory()
        {
            Mode =  SibTrackMode.Speed;
            Angle = 30;
            FixedTime = 40;
            FactorA = 2;
            FactorB = 108;
            TimeStop = 120;
            TimeStart = 15;
            SpeedStart = 7;
            PDOPStart = 50F;
            HDOPStart = 3F;
            Reserved = new byte[RESERVED_SIZE];
            IsAdaptiveMode = true;
            IsAdaptiveModeSupported = true; // SUPPORTED BY DEFAULT
    }

        //----------------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            // Mode is cast to one byte for the wire. Multi-byte fields below are explicitly
            // little-endian.
            list.AddByte8((byte)Mode);
            list.AddByte8(Angle);
            list.AddByte16(FixedTime,Endianess.Little);
            list.AddByte8(FactorA);
            list.AddByte8(FactorB);
            list.AddByte16(TimeStop,Endianess.Little);
            list.AddByte16(TimeStart,Endianess.Little);
            list.AddByte8(SpeedStart);
            list.AddFloat(PDOPStart);
            list.AddFloat(HDOPStart);
            // The adaptive flag is written as 1 or 0, ahead of the reserved tail.
            list.AddByte8((byte)(IsAdaptiveMode ? 0x01 : 0x00));
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            Mode = (SibTrackMode)list.GetByte8();
            // A stored Mode equal to SibTrackMode.Empty is replaced by Fixed, so after a write
            // Mode is not Empty.
            if (Mode == SibTrackMode.Empty)
                Mode = SibTrackMode.Fixed;

            Angle = list.GetByte8();
            FixedTime = list.GetByte16(Endianess.Little);
            FactorA = list.GetByte8();
            FactorB = list.GetByte8();
            TimeStop = list.GetByte16(Endianess.Little);
            TimeStart = list.GetByte16(Endianess.Little);
            SpeedStart = list.GetByte8();
            PDOPStart = list.GetFloat();
            HDOPStart = list.GetFloat();
            // Only the byte 0x01 decodes as true. A stored 0x02 reads as false, which is stricter
            // than the flag bytes of the telemetry items, where any nonzero value counts.
            IsAdaptiveMode = list.GetByte8() == 0x01 ? true : false;
            Reserved = list.GetBuffer(RESERVED_SIZE);
            return true;
        }
        //----------------------------------------------------------------------------
        protected override void OnSetVerDevice()
        {
            // Only Sibir_100 is gated: a known version below 1.7.99 disables adaptive mode. An
            // unknown version, or any other device type, enables it. Every branch assigns the
            // flag, so the result does not depend on its earlier value.
            if (TypDevice == MirevelDeviceTyp.Sibir_100)
            {
                if (IsVerKnown() && IsVerBelow(1, 7, 99))
                {
                    IsAdaptiveModeSupported = false;
                }
                else
                {
                    IsAdaptiveModeSupported = true;
                }
            }
            else
            {
                IsAdaptiveModeSupported = true;
            }
        }
    }

    
    //============================================================================
    public class DeviceBlockSibTrack2 : DeviceBlockBase
    {
        const int RESERVED_SIZE = 7;
        /// <summary>
        /// The layout is 1 version + 7 reserved + the same 20 settings bytes as DeviceBlockSibTrack
        /// + 3 (sleep, wakeup, tow) + 33 reserved = 64 bytes.
        /// </summary>
        public const int TOTAL_SIZE = 64;
        const int RESERVED_SIZE2 = 33;

        SibTrackMode _mode;
        byte _angle;
        ushort _fixedTime;
        byte _factorA;
        byte _factorB;
        ushort _timeStop;
        ushort _timeStart;
        byte _speedStart;
        float _pdopStart;
        float _hdopStart;
        bool _isAdaptiveMode;
        byte _timeSleep;
        byte _timeWakeup;
        byte _tow;
        byte[] _reserved;
        byte[] _reserved2;

        public SibTrackMode Mode { get => _mode; set => _mode = value; }
        public byte Angle { get => _angle; set => _angle = value; }
        public ushort FixedTime { get => _fixedTime; set => _fixedTime = value; }
        public byte FactorA { get => _factorA; set => _factorA = value; }
        public byte FactorB { get => _factorB; set => _factorB = value; }
        public ushort TimeStop { get => _timeStop; set => _timeStop = value; }
        public ushort TimeStart { get => _timeStart; set => _timeStart = value; }
        public byte SpeedStart { get => _speedStart; set => _speedStart = value; }
        public float PDOPStart { get => _pdopStart; set => _pdopStart = value; }
        public float HDOPStart { get => _hdopStart; set => _hdopStart = value; }
        public byte[] Reserved { get => _reserved; set => _reserved = value; }
        public byte[] Reserved2 { get => _reserved2; set => _reserved2 = value; }
        public bool IsAdaptiveMode { get => _isAdaptiveMode; set => _isAdaptiveMode = value; }

        public byte TimeSleep { get => _timeSleep; set => _timeSleep = value; }
        public byte TimeWakeup { get => _timeWakeup; set => _timeWakeup = value; }
        public byte Tow { get => _tow; set => _tow = value; } 

        /// <summary>
        /// IsAdaptiveModeSupported is set true by the constructor and OnFactory. OnSetVerDevice
        /// here does not change it.
        /// </summary>
        public bool IsAdaptiveModeSupported { get; set; }

        /// <summary>
        /// IsTowSupported is not serialized. It is decided by OnSetVerDevice from the device type
        /// and version.
        /// </summary>
        public bool IsTowSupported { get; set; }

        //----------------------------------------------------------------------------
        public DeviceBlockSibTrack2() : base(DeviceBlockBaseTyp.SibTrack2)
        {
            Reserved = new byte[RESERVED_SIZE];
            Reserved2 = new byte[RESERVED_SIZE2];
            IsAdaptiveMode = false;

            IsAdaptiveModeSupported = true; // SUPPORTED BY DEFAULT

            // TimeSleep, TimeWakeup and Tow get their values in the constructor as well as in
            // OnFactory. Most other settings are only filled by OnFactory or OnWrite.
            TimeSleep = 4;
            TimeWakeup = 2;
            Tow = 0;
            IsTowSupported = true; // SUPPORTED BY DEFAULT
        }
        //----------------------------------------------------------------------------
        protected override void OnFactory()
        {
            // The factory values differ from DeviceBlockSibTrack: angle 15, factors 3 and 56, stop
            // and start times 30 and 5, DOP limits 3.5 and 2.5, and adaptive mode off.
            Mode = SibTrackMode.Speed;
            Angle = 15;
            FixedTime = 40;
            FactorA = 3;
            FactorB = 56;
            TimeStop = 30;
            TimeStart = 5;
            SpeedStart = 5;
            PDOPStart = 3.5F;
            HDOPStart = 2.5F;
            Reserved = new byte[RESERVED_SIZE];
            Reserved2 = new byte[RESERVED_SIZE2];
            IsAdaptiveMode = false;
            IsAdaptiveModeSupported = true; // SUPPORTED BY DEFAULT

            TimeSleep = 4;
            TimeWakeup = 2;
            Tow = 0;
            IsTowSupported = true; // SUPPORTED BY DEFAULT
        }

        //----------------------------------------------------------------------------
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            // The header puts Version and seven reserved bytes first, so Mode sits at offset 8
            // rather than 0 as in DeviceBlockSibTrack.
            list.AddByte8(Version);
            list.AddBufferLimited(Reserved, RESERVED_SIZE);
            list.AddByte8((byte)Mode);
            list.AddByte8(Angle);
            list.AddByte16(FixedTime, Endianess.Little);
            list.AddByte8(FactorA);
            list.AddByte8(FactorB);
            list.AddByte16(TimeStop, Endianess.Little);
            list.AddByte16(TimeStart, Endianess.Little);
            list.AddByte8(SpeedStart);
            list.AddFloat(PDOPStart);
            list.AddFloat(HDOPStart);
            list.AddByte8((byte)(IsAdaptiveMode ? 0x01 : 0x00));
            // Sleep, wakeup and tow occupy offsets 28 to 30, right after the adaptive flag at 27.
            // They are followed by 33 reserved bytes that end at byte 63.
            list.AddByte8(TimeSleep);
            list.AddByte8(TimeWakeup);
            list.AddByte8(Tow);

            list.AddBufferLimited(Reserved2, RESERVED_SIZE2);
            return list.Buffer;
        }
        //----------------------------------------------------------------------------
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);
            Version = list.GetByte8();
            Reserved = list.GetBuffer(RESERVED_SIZE);
            Mode = (SibTrackMode)list.GetByte8();
            // As in DeviceBlockSibTrack, an Empty mode from the buffer is turned into Fixed.
            if (Mode == SibTrackMode.Empty)
                Mode = SibTrackMode.Fixed;

            Angle = list.GetByte8();
            FixedTime = list.GetByte16(Endianess.Little);
            FactorA = list.GetByte8();
            FactorB = list.GetByte8();
            TimeStop = list.GetByte16(Endianess.Little);
            TimeStart = list.GetByte16(Endianess.Little);
            SpeedStart = list.GetByte8();
            PDOPStart = list.GetFloat();
            HDOPStart = list.GetFloat();
            // Only 0x01 decodes as true. Any other value, including 0x02, clears adaptive mode.
            IsAdaptiveMode = list.GetByte8() == 0x01 ? true : false;
            TimeSleep = list.GetByte8();
            TimeWakeup = list.GetByte8();
            Tow = list.GetByte8();
            Reserved2 = list.GetBuffer(RESERVED_SIZE2);
            return true;
        }
        //----------------------------------------------------------------------------
        protected override void OnSetVerDevice()
        {
            // DT_01 loses tow support when its version is known and below 1.4.6. DT_02 and DT_03
            // always have it, and any other type never does. Each branch assigns the flag, so
            // earlier values do not carry over.
            if (TypDevice == MirevelDeviceTyp.Mirag_DT_01)
            {
                if (IsVerKnown() && IsVerBelow(1, 4, 6))
                {
                    IsTowSupported = false;
                }
                else
                {
                    IsTowSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_DT_02)
            {
                IsTowSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_DT_03)
            {
                IsTowSupported = true;
            }
            else
            {
                IsTowSupported = false;
            }
        }
    }
}
