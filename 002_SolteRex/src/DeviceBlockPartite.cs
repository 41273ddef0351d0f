/*
 * Models a device block of partition settings and converts it to and from a fixed binary layout.
 * DeviceBlockPartite owns fixed arrays of Shl, Key, Output and Razdel records, and each record
 * reads and writes itself through its Buffer property. OnRead and OnWrite join the header and
 * these record buffers in one fixed order. OnFactory and ApplyPartitionStartDigit point the
 * records at a start partition digit taken from the device type. OnSetVerDevice sets capability
 * flags from the device type and firmware version. The GetMaskParent helpers take parent masks
 * from the all-on/all-off fields or from the per-Razdel masks, depending on StructUpd.
 */
namespace SolteRex
{
    /// <summary>
    /// One partition record of four bytes: a type byte, a signed parent byte and a little-endian
    /// 16-bit parent mask. DeviceBlockPartite reads and writes each record through Buffer.
    /// </summary>
    public class DeviceBlockPartiteRazdel
    {
        private MirevelPartitionTyp _typ;
        private sbyte _parent;
        private ushort _maskParent;
        /// <summary>
        /// Byte count of one serialized record: 1 for Typ, 1 for Parent and 2 for MaskParent.
        /// DeviceBlockPartite.OnWrite slices exactly this many bytes per record, so this value must
        /// change together with Read and Write.
        /// </summary>
        public const int TOTAL_SIZE = 4;
        public MirevelPartitionTyp Typ
        {
            set
            {
                _typ = value;
            }
            get
            {
                return _typ;
            }
        }
        public sbyte Parent
        {
            set
            {
                _parent = value;
            }
            get
            {
                return _parent;
            }
        }
        public ushort MaskParent
        {
            set
            {
                _maskParent = value;
            }
            get
            {
                return _maskParent;
            }
        }
        /// <summary>
        /// XmlIgnore makes XML serialization store Typ, Parent and MaskParent one by one instead of
        /// this byte form. Every get builds a new array and every set parses the array it is given.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            set
            {
                Write(value);
            }
            get
            {
                return Read();
            }
        }
        public DeviceBlockPartiteRazdel()
        {

        }
        /// <summary>
        /// Resets the record to an unused partition: Unknow type, parent -1 as the no-parent value,
        /// and an empty mask.
        /// </summary>
        public void Factory()
        {
            Typ = MirevelPartitionTyp.Unknow;
            Parent = -1;
            MaskParent = 0;
        }
        /// <summary>
        /// Packs the fields in the order Typ, Parent, MaskParent. In the default unchecked context
        /// a Parent of -1 is stored as byte 0xFF, and Write turns 0xFF back into -1 through the
        /// sbyte cast.
        /// </summary>
        private byte[] Read()
        {
            ByteList list = new ByteList();
            list.AddByte8((byte)Typ);
            list.AddByte8((byte)Parent);
            list.AddByte16(MaskParent, Endianess.Little);
            return list.Buffer;
        }
        /// <summary>
        /// Parses the order that Read produces. The type byte is cast with no range check, so any
        /// byte becomes a MirevelPartitionTyp value, even one that names no member.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Typ = (MirevelPartitionTyp)list.GetByte8();
            Parent = (sbyte)list.GetByte8();
            MaskParent = list.GetByte16(Endianess.Little);
        }
        /// <summary>
        /// Turns the record into a Normal partition under the given parent and clears its parent
        /// mask.
        /// </summary>
        public void SetRazdel(sbyte parentRazdel)
        {
            Typ = MirevelPartitionTyp.Normal;
            Parent = parentRazdel;
            MaskParent = 0;
        }
    }
    /// <summary>
    /// Partition block laid out as a header (version, StructUpd, two 16-bit parent masks, two
    /// all-on/all-off bytes) followed by 64 Shl, 32 Key, 8 Output and 16 Razdel records.
    /// </summary>
    public class DeviceBlockPartite : DeviceBlockBase
    {
        private byte _structUpd;
        private ushort _maskParentModeOn;
        private ushort _maskParentModeOff;
        private byte _parentOnAll;
        private byte _parentOffAll;

        /// <summary>
        /// Every loop in this class assumes these lengths of 64, 32, 8 and 16, which the
        /// constructor fixes.
        /// </summary>
        private DeviceBlockPartiteShl[] _shls;
        private DeviceBlockPartiteKey[] _keys;
        private DeviceBlockPartiteOutput[] _outputs;

        private DeviceBlockPartiteRazdel[] _razdels;

        /// <summary>
        /// Bit per partition digit, marking the partitions that belong to the device itself.
        /// OnSetVerDevice treats zero as unset and fills in SelfRazdelMaskDefault.
        /// </summary>
        private uint _selfRazdelMask;

        /// <summary>
        /// Default self-partition mask, chosen by device type. When the model's default start digit
        /// is nonzero, every mask returned here has bit 0 clear, so the partitions begin at digit
        /// 1. For example, 0x1FE sets bits 1 to 8, 0x6 sets bits 1 and 2, and 2 sets only bit 1.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint SelfRazdelMaskDefault
        {
            get
            {
                if (MirevelDeviceModelConst.GetPartitionStartDefault(TypDevice) != 0)
                {
                    if ((TypDevice == MirevelDeviceTyp.STEMAX_SX810) ||
                        (TypDevice == MirevelDeviceTyp.STEMAX_SX812) ||
                        (TypDevice == MirevelDeviceTyp.STEMAX_SX820) ||
                        (TypDevice == MirevelDeviceTyp.STEMAX_MX810) ||
                        (TypDevice == MirevelDeviceTyp.STEMAX_ESP) ||
                        (TypDevice == MirevelDeviceTyp.Mirag_M8_04) ||
                        (TypDevice == MirevelDeviceTyp.STEMAX_MX820) ||
                        (TypDevice == MirevelDeviceTyp.STEMAX_FX810))
                    {
                        return 0x1FE; // 111111110         
                    }
                    if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
                    {
                        return 0xFFFE; // 1111111111111110     
                    }
                    if (TypDevice == MirevelDeviceTyp.STEMAX_FX410)
                    {
                        return 0x1E; // 11110         
                    }
                    if (TypDevice == MirevelDeviceTyp.STEMAX_FX210)
                    {
                        return 0x6; // 00110         
                    }
                    if (TypDevice == MirevelDeviceTyp.LiviSmartHub)
                    {
                        return 0x7FE; // 11111111110
                    }
                    if (TypDevice == MirevelDeviceTyp.LiviSmartHub4G)
                    {
                        return 0x7FE; // 11111111110
                    }
                    if (TypDevice == MirevelDeviceTyp.STEMAX_TX440)
                    {
                        return 2; // 00010         
                    }
                    if (TypDevice == MirevelDeviceTyp.STEMAX_SX510)
                    {
                        return 0x3E; // 111110         
                    }
                    // Any other type with a nonzero start digit gets 30, which is 0x1E, bits 1 to
                    // 4.
                    return 30; // 11110
                }
                // A start digit of 0 gives the first four partitions, bits 0 to 3.
                return 0x0F;// 00001111
            }
        }
        public uint SelfRazdelMask
        {
            get
            {
                return _selfRazdelMask;
            }
            set
            {
                _selfRazdelMask = value;
            }
        }
        /// <summary>
        /// Selects where parent masks come from. A value of 0 makes the GetMaskParent helpers
        /// derive them from ParentOnAll and ParentOffAll; 1 or more makes them use the stored
        /// masks.
        /// </summary>
        public byte StructUpd
        {
            get
            {
                return _structUpd;
            }
            set
            {
                _structUpd = value;
            }
        }
        public ushort MaskParentModeOn
        {
            get
            {
                return _maskParentModeOn;
            }
            set
            {
                _maskParentModeOn = value;
            }
        }
        public ushort MaskParentModeOff
        {
            get
            {
                return _maskParentModeOff;
            }
            set
            {
                _maskParentModeOff = value;
            }
        }
        public byte ParentOnAll
        {
            get
            {
                return _parentOnAll;
            }
            set
            {
                _parentOnAll = value;
            }
        }
        public byte ParentOffAll
        {
            get
            {
                return _parentOffAll;
            }
            set
            {
                _parentOffAll = value;
            }
        }
        public DeviceBlockPartiteShl[] Shls
        {
            get
            {
                return _shls;
            }
            set
            {
                _shls = value;
            }
        }
        public DeviceBlockPartiteKey[] Keys
        {
            get
            {
                return _keys;
            }
            set
            {
                _keys = value;
            }
        }
        public DeviceBlockPartiteOutput[] Outputs
        {
            get
            {
                return _outputs;
            }
            set
            {
                _outputs = value;
            }
        }
        public DeviceBlockPartiteRazdel[] Razdels
        {
            get
            {
                return _razdels;
            }
            set
            {
                _razdels = value;
            }
        }
        /// <summary>
        /// Capability flags that OnSetVerDevice sets per device type and firmware version. OnRead
        /// and OnWrite never touch them, so they are not part of the binary layout.
        /// </summary>
        public bool IsParentOnOffAllSupported { get; set; } 
        public bool IsJointOnOffSupported { get; set; } 
        /// <summary>
        /// Allocates each record array at its fixed size and puts a new instance in every slot.
        /// OnWrite, OnRead and OnFactory index all slots without null checks, so the counts here
        /// must match the loops there.
        /// </summary>
        public DeviceBlockPartite() : base(DeviceBlockBaseTyp.Partite)
        {
            this.IsParentOnOffAllSupported = true;
            this.IsJointOnOffSupported = true;

            // 0xFFFF sets all sixteen parent mask bits.
            this.MaskParentModeOn = 0xFFFF;
            this.MaskParentModeOff = 0xFFFF;
            this.ParentOnAll = 0;
            this.ParentOffAll = 0;
            this.StructUpd = 0;

            this.Shls = new DeviceBlockPartiteShl[64];
            this.Keys = new DeviceBlockPartiteKey[32];
            this.Outputs = new DeviceBlockPartiteOutput[8];
            this.Razdels = new DeviceBlockPartiteRazdel[16];

            for (int i = 0; i < 64; i++)
            {
                this.Shls[i] = new DeviceBlockPartiteShl();
            }
            for (int i = 0; i < 32; i++)
            {
                this.Keys[i] = new DeviceBlockPartiteKey();
            }
            for (int i = 0; i < 8; i++)
            {
                this.Outputs[i] = new DeviceBlockPartiteOutput();
            }
            for (int i = 0; i < 16; i++)
            {
                this.Razdels[i] = new DeviceBlockPartiteRazdel();
            }
        }
        /// <summary>
        /// Restores defaults for the current device type. TypDevice must already be set, because
        /// both the start digit and SelfRazdelMask come from it. StructUpd is left as it is.
        /// </summary>
        protected override void OnFactory()
        {
            this.IsParentOnOffAllSupported = true;
            this.IsJointOnOffSupported = true;

            this.MaskParentModeOn = 0xFFFF;
            this.MaskParentModeOff = 0xFFFF;
            this.ParentOnAll = 0;
            this.ParentOffAll = 0;

            // This digit indexes Razdels and is a shift count for the output masks, so it has to
            // lie between 0 and 15.
            int partitionHomeStartRazdelDigit = MirevelDeviceModelConst.GetPartitionStartDefault(TypDevice);

            this.SelfRazdelMask = this.SelfRazdelMaskDefault;

            for (int i = 0; i < 64; i++)
            {
                this.Shls[i].Factory();
                this.Shls[i].Razdel = (byte)partitionHomeStartRazdelDigit;
            }
            for (int i = 0; i < 32; i++)
            {
                this.Keys[i].Factory();
                this.Keys[i].Razdel = (byte)partitionHomeStartRazdelDigit;
            }
            for (int i = 0; i < 8; i++)
            {
                this.Outputs[i].Factory();
                // One bit for the start partition; digit 1 gives 0x2.
                this.Outputs[i].MaskRazdel = 1u << partitionHomeStartRazdelDigit;
            }
            // Every partition is reset to Unknow first, so only the start partition is Normal
            // afterwards.
            for (int i = 0; i < 16; i++)
            {
                this.Razdels[i].Factory();
            }
            // This must come after the reset loop, because Factory on each Razdel would set the
            // partition back to Unknow.
            this.Razdels[partitionHomeStartRazdelDigit].Typ = MirevelPartitionTyp.Normal;
        }
        /// <summary>
        /// Moves every Shl, Key and Output to the given start partition and makes it the only
        /// Normal partition. A field is written, and IsDirty set, only where the value differs.
        /// Calling it with the current digit leaves IsDirty untouched, and it never clears IsDirty.
        /// Parent and MaskParent of each Razdel stay as they are.
        /// </summary>
        public void ApplyPartitionStartDigit(int partitionStartDigit)
        {
            for (int i = 0; i < 64; i++)
            {
                if (this.Shls[i].Razdel != (byte)partitionStartDigit)
                {
                    this.Shls[i].Razdel = (byte)partitionStartDigit;
                    IsDirty = true;
                }
            }
            for (int i = 0; i < 32; i++)
            {
                if (this.Keys[i].Razdel != (byte)partitionStartDigit)
                {
                    this.Keys[i].Razdel = (byte)partitionStartDigit;
                    IsDirty = true;
                }
            }
            for (int i = 0; i < 8; i++)
            {
                // The mask is compared as int; for digit 1, 1 << 1 is 2, which matches a
                // MaskRazdel of 0x2.
                if ((int)this.Outputs[i].MaskRazdel != (1 << partitionStartDigit))
                {
                    this.Outputs[i].MaskRazdel = 1u << partitionStartDigit;
                    IsDirty = true;
                }
            }
            // Every partition other than the given digit becomes Unknow, so any partition that was
            // Normal elsewhere is dropped.
            for (int i = 0; i < 16; i++)
            {
                MirevelPartitionTyp typ = MirevelPartitionTyp.Unknow;
                if (i == partitionStartDigit)
                {
                    typ = MirevelPartitionTyp.Normal;
                }
                if (this.Razdels[i].Typ != typ)
                {
                    this.Razdels[i].Typ = typ;
                    IsDirty = true;
                }
            }
        }
        /// <summary>
        /// Parses the block in the order OnRead writes it. First comes an 8-byte header: version,
        /// StructUpd, two little-endian 16-bit masks and two single bytes. Then come 64 Shl, 32
        /// Key, 8 Output and 16 Razdel records of their TOTAL_SIZE each; the Razdels take 16 × 4 =
        /// 64 bytes. Records are updated in place through their Buffer setters. Every path returns
        /// true.
        /// </summary>
        protected override bool OnWrite(byte[] buffer)
        {
            ByteList list = new ByteList(buffer);

            Version = list.GetByte8();
            StructUpd = list.GetByte8();
            MaskParentModeOn = list.GetByte16(Endianess.Little);
            MaskParentModeOff = list.GetByte16(Endianess.Little);
            ParentOnAll = list.GetByte8();
            ParentOffAll = list.GetByte8();

            for (int i = 0; i < 64; i++)
            {
                // Each record is handed the next TOTAL_SIZE bytes in turn, so the order of these
                // loops is part of the format.
                Shls[i].Buffer = list.GetBuffer(DeviceBlockPartiteShl.TOTAL_SIZE);
            }
            for (int i = 0; i < 32; i++)
            {
                Keys[i].Buffer = list.GetBuffer(DeviceBlockPartiteKey.TOTAL_SIZE);
            }
            for (int i = 0; i < 8; i++)
            {
                Outputs[i].Buffer = list.GetBuffer(DeviceBlockPartiteOutput.TOTAL_SIZE);
            }
            for (int i = 0; i < 16; i++)
            {
                Razdels[i].Buffer = list.GetBuffer(DeviceBlockPartiteRazdel.TOTAL_SIZE);
            }

            return true;
        }
        /// <summary>
        /// Emits the layout that OnWrite expects. Changing the order or the counts here without
        /// matching OnWrite breaks round trips.
        /// </summary>
        protected override byte[] OnRead()
        {
            ByteList list = new ByteList();
            
            list.AddByte8(Version);
            list.AddByte8(StructUpd);
            list.AddByte16(MaskParentModeOn, Endianess.Little);
            list.AddByte16(MaskParentModeOff, Endianess.Little);
            list.AddByte8(ParentOnAll);
            list.AddByte8(ParentOffAll);

            for (int i = 0; i < 64; i++)
            {
                list.AddBuffer(Shls[i].Buffer);
            }
            for (int i = 0; i < 32; i++)
            {
                list.AddBuffer(Keys[i].Buffer);
            }
            for (int i = 0; i < 8; i++)
            {
                list.AddBuffer(Outputs[i].Buffer);
            }
            for (int i = 0; i < 16; i++)
            {
                list.AddBuffer(Razdels[i].Buffer);
            }

            return list.Buffer;
        }
        /// <summary>
        /// Collects the indices of Normal partitions in ascending order; Normal at 1 and 3 gives
        /// [1, 3]. When no partition is Normal it returns null rather than an empty list, so
        /// callers must check for null.
        /// </summary>
        public System.Collections.Generic.List<int> GetRazdelsList()
        {
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
     
            for (int i = 0; i < Razdels.Length; i++)
            {
                if (Razdels[i].Typ == MirevelPartitionTyp.Normal)
                {
                    list.Add(i);
                }
            }
            if (list.Count > 0)
            {
                return list;
            }
            return null;
        }
        /// <summary>
        /// With StructUpd 0 and either all-flag set, the stored mask is adjusted at the start
        /// partition bit: the bit is set when ParentOnAll is nonzero and cleared otherwise.
        /// Example: start 1, MaskParentModeOn 0xFFFF, ParentOnAll 0 and ParentOffAll 1 give 0xFFFF
        /// &amp; ~0x2 = 0xFFFD. In every other case the stored mask is returned unchanged.
        /// </summary>
        public ushort GetMaskParentModeOn()
        {
            if (this.StructUpd < 1)
            {
                if ((this.ParentOnAll != 0) || (this.ParentOffAll != 0))
                {
                    if (this.ParentOnAll != 0)
                    {
                        return (ushort)(this.MaskParentModeOn | (1 << this.GetPartitionStart()));
                    }
                    return (ushort)(this.MaskParentModeOn & (~(1 << this.GetPartitionStart())));
                }
            }
            return this.MaskParentModeOn;
        }
        /// <summary>
        /// Mirror of GetMaskParentModeOn, keyed on ParentOffAll. With StructUpd 0, ParentOnAll 1,
        /// ParentOffAll 0 and start 1, 0xFFFF becomes 0xFFFD.
        /// </summary>
        public ushort GetMaskParentModeOff()
        {
            if (this.StructUpd < 1)
            {
                if ((this.ParentOnAll != 0) || (this.ParentOffAll != 0))
                {
                    if (this.ParentOffAll != 0)
                    {
                        return (ushort)(this.MaskParentModeOff | (1 << this.GetPartitionStart()));
                    }
                    return (ushort)(this.MaskParentModeOff & (~(1 << this.GetPartitionStart())));
                }
            }
            return this.MaskParentModeOff;
        }
        /// <summary>
        /// For the two listed types the start digit follows bit 0 of SelfRazdelMask: a clear bit
        /// gives 1 and a set bit gives 0. A mask of 2 gives 1, and 0x0F gives 0. Every other type
        /// uses the model default.
        /// </summary>
        public int GetPartitionStart()
        {
            if ((this.TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01) || (this.TypDevice == MirevelDeviceTyp.STEMAX_TX440))
            {
                if ((this.SelfRazdelMask & 1) == 0)
                {
                    return 1;
                }
                return 0;
            }
            return MirevelDeviceModelConst.GetPartitionStartDefault(this.TypDevice);
        }
        /// <summary>
        /// Parent mask for partition raz. With StructUpd 0 the mask is built here: when either
        /// all-flag is set, a self partition other than the start one gets the start partition as
        /// its parent; otherwise the result is 0. With StructUpd 1 or more the stored Razdel mask
        /// is returned, so raz must lie between 0 and 15. Example with start 1 and SelfRazdelMask
        /// 0x1FE: raz 3 gives 0x2, raz 1 gives 0, and raz 9 gives 0 because bit 9 is clear.
        /// </summary>
        public ushort GetMaskParent(int raz)
        {
            if (this.StructUpd < 1)
            {
                if ((this.ParentOnAll != 0) || (this.ParentOffAll != 0))
                {
                    int partitionStartDigit = this.GetPartitionStart();
                    ushort partitionStartDigitMask = (ushort)(1 << partitionStartDigit);
                    if ((raz != partitionStartDigit) && (((uint)this.SelfRazdelMask & (1 << raz)) > 0))
                    {
                        return partitionStartDigitMask;
                    }
                }
                return 0;
            }
            return this.Razdels[raz].MaskParent;
        }
        /// <summary>
        /// Fills SelfRazdelMask from the type default while it is still zero, then sets the two
        /// capability flags and IsSupportedByFirmware per device type. Where a version threshold is
        /// used, a feature is turned off only when the version is known and below it, so an unknown
        /// version counts as new enough.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (this.SelfRazdelMask == 0)
            {
                this.SelfRazdelMask = this.SelfRazdelMaskDefault;
            }
            switch (this.TypDevice)
            {
                // Firmware below (1, 8, 97) supports neither the block nor its features. Newer
                // firmware gets the all-on/all-off feature but never the joint one.
                case MirevelDeviceTyp.Mirag_M4_03:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 8, 97) == true))
                        {
                            IsParentOnOffAllSupported = false;
                            IsJointOnOffSupported = false;
                            this.IsSupportedByFirmware = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                            IsJointOnOffSupported = false;
                            this.IsSupportedByFirmware = true;
                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_M8_03:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 8, 97) == true))
                        {
                            IsParentOnOffAllSupported = false;
                            IsJointOnOffSupported = false;
                            this.IsSupportedByFirmware = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                            IsJointOnOffSupported = false;
                            this.IsSupportedByFirmware = true;
                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_M8_11:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                // Here only the all-on/all-off flag depends on the version; the block itself stays
                // supported.
                case MirevelDeviceTyp.Mirag_GE_X8_01:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(0, 0, 1) == true))
                        {
                            IsParentOnOffAllSupported = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                        }
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_GE_RX4_01:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 1, 3) == true))
                        {
                            IsParentOnOffAllSupported = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                        }
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_GE_RX4_02:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_SX400:
                    {
                        IsParentOnOffAllSupported = true;
                        this.IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                // From this case on, the version check controls only the joint flag, while
                // all-on/all-off is always supported.
                case MirevelDeviceTyp.STEMAX_SX410:
                    {
                        IsParentOnOffAllSupported = true;
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 3, 2) == true))
                        {
                            IsJointOnOffSupported = false;
                        }
                        else
                        {
                            IsJointOnOffSupported = true;
                        }
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_SX510:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = true;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_SX810:
                    {
                        IsParentOnOffAllSupported = true;
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 1, 2) == true))
                        {
                            IsJointOnOffSupported = false;
                        }
                        else
                        {
                            IsJointOnOffSupported = true;
                        }
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_SX812:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = true;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_SX820:
                    {
                        IsParentOnOffAllSupported = true;
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 0, 2) == true))
                        {
                            IsJointOnOffSupported = false;
                        }
                        else
                        {
                            IsJointOnOffSupported = true;
                        }
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_MX810:
                    {
                        IsParentOnOffAllSupported = true;
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 0, 2) == true))
                        {
                            IsJointOnOffSupported = false;
                        }
                        else
                        {
                            IsJointOnOffSupported = true;
                        }
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.STEMAX_ESP:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = true;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_M8_10:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 5, 1) == true))
                        {
                            IsParentOnOffAllSupported = false;
                            IsJointOnOffSupported = false;
                            this.IsSupportedByFirmware = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                            this.IsJointOnOffSupported = false;
                            this.IsSupportedByFirmware = true;
                        }
                        break;
                    }
                case MirevelDeviceTyp.Mirag_A4_02:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 3, 2) == true))
                        {
                            IsParentOnOffAllSupported = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                        }
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_A4_03:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_A8_01:
                    {
                        if ((IsVerKnown() == true) && (IsVerBelow(1, 1, 1) == true))
                        {
                            IsParentOnOffAllSupported = false;
                        }
                        else
                        {
                            IsParentOnOffAllSupported = true;
                        }
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_A8_03:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                case MirevelDeviceTyp.Mirag_A4_04:
                case MirevelDeviceTyp.Mirag_A8_04:
                case MirevelDeviceTyp.Mirag_A8_05:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                // These models get full support whatever their version.
                case MirevelDeviceTyp.STEMAX_MX820:
                case MirevelDeviceTyp.Mirag_M8_04:
                case MirevelDeviceTyp.STEMAX_MX840:
                case MirevelDeviceTyp.STEMAX_FX810:
                case MirevelDeviceTyp.STEMAX_FX410:
                case MirevelDeviceTyp.STEMAX_FX210:
                case MirevelDeviceTyp.Mirag_S4:
                case MirevelDeviceTyp.LiviSmartHub:
                case MirevelDeviceTyp.LiviSmartHub4G:
                case MirevelDeviceTyp.STEMAX_RX410:
                case MirevelDeviceTyp.STEMAX_TX440:
                    {
                        IsParentOnOffAllSupported = true;
                        IsJointOnOffSupported = true;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
                // Unlisted types keep the block supported but have both features off.
                default:
                    {
                        IsParentOnOffAllSupported = false;
                        IsJointOnOffSupported = false;
                        this.IsSupportedByFirmware = true;
                        break;
                    }
            }
        }
    }
}
