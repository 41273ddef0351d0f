/*
 * Models a configuration block made of a version byte, a reserved area and a device-dependent
 * number of DeviceBlockOutput2 records, and converts it to and from bytes through the OnWrite and
 * OnRead overrides. GetOutCountLimitByVersion sets how many records are exchanged by combining a
 * per-type slot maximum with firmware-version cutoffs. When Outputs is too short, it also grows
 * the list through OnSetTypDevice, so the paths that index Outputs call it first. OnSetVerDevice
 * turns the type and firmware version into feature flags, and UpdateTacticItems turns those flags
 * into per-output visibility and ordered tactic choice lists. GetPartialParts and GetPartialSize
 * split the byte form into 1024-byte pieces once it grows past that size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockOutputs2Remote : DeviceBlockBase
	{
		/// <summary>
		/// Length of the reserved area between the version byte and the first output record, so the
		/// header is RESERVED_SIZE + 1 = 32 bytes, the figure GetBlockSizeInBytes starts from.
		/// </summary>
		private const int RESERVED_SIZE = 31;

		private byte[] _reserved;
		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		/// <summary>
		/// One entry per output slot. OnSetTypDevice keeps its length equal to
		/// GetOutCountMaxInBlockBase, while OnWrite and OnRead touch only the first
		/// GetOutCountLimitByVersion entries.
		/// </summary>
		private List<DeviceBlockOutput2> _outputs;
		public List<DeviceBlockOutput2> Outputs
		{
			get { return _outputs; }
			set { _outputs = value; }
		}

        /// <summary>
        /// Feature flags written by OnSetVerDevice and read by UpdateTacticItems and
        /// FillRemoteTacticItems; all start false in the constructor.
        /// </summary>
        public bool IsRestartOnNewEventSupported { get; set; }
        public bool IsTacticModeSupported { get; set; }
        public bool IsTermo2Supported { get; set; }

        /// <summary>
        /// Starts with an empty Outputs list; in this class records are created only by
        /// OnSetTypDevice.
        /// </summary>
        public DeviceBlockOutputs2Remote()
            : base(DeviceBlockBaseTyp.Outputs2Remote)
		{
			Reserved = new byte[DeviceBlockOutputs2Remote.RESERVED_SIZE];
			Outputs = new List<DeviceBlockOutput2>();
            IsRestartOnNewEventSupported = false;
            IsTacticModeSupported = false;
            IsTermo2Supported = false;
		}

		/// <summary>
		/// Restores defaults without changing how many outputs exist. The reserved area is zeroed,
		/// and each output is reset and renamed by position, so the first becomes E1 and the
		/// sixteenth E16.
		/// </summary>
		protected override void OnFactory()
		{
			Reserved = new byte[DeviceBlockOutputs2Remote.RESERVED_SIZE];
			for (int i = 0, iEnd = Outputs.Count; i < iEnd; i++)
			{
				Outputs[i].Factory();
				Outputs[i].Name = "E" + (i + 1).ToString();
                Outputs[i].InvertVisible = Visibility.Visible;
                // Only the three types that get a fixed limit of 16 in GetOutCountLimitByVersion
                // also get the telemetry option switched on here.
                if (TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                    TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                    TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                {
                    Outputs[i].IsTelemExSupported = true;
                }
			}
			// Runs after the loop so visibility and choice lists are rebuilt for every output that
			// was just reset.
			UpdateTacticItems();
		}

		/// <summary>
		/// Parses in the same order OnRead emits: version byte, RESERVED_SIZE reserved bytes, then
		/// one DeviceBlockOutput2.TOTAL_SIZE record per output up to the limit. Records past the
		/// limit are left untouched, and the method returns true in every case.
		/// </summary>
		protected override bool OnWrite(byte[] buffer)
		{
            ByteList bl = new ByteList(buffer);
            Version = bl.GetByte8();
            Reserved = bl.GetBuffer(RESERVED_SIZE);
			// Computing the limit can grow Outputs through OnSetTypDevice, which keeps Outputs[i]
			// in range for the loop below.
			int outCountLimit = GetOutCountLimitByVersion();
			for (int i = 0; i < outCountLimit; i++)
			{
                Outputs[i].Buffer = bl.GetBuffer(DeviceBlockOutput2.TOTAL_SIZE);
			}
			return true;
		}

		/// <summary>
		/// Serialises the header and then the first limit records in list order, mirroring OnWrite
		/// so a block read back parses into the same slots.
		/// </summary>
		protected override byte[] OnRead()
		{
            ByteList bl = new ByteList();
            bl.AddByte8(Version);
            // Passes RESERVED_SIZE as the limit so the reserved area has the width OnWrite reads
            // back, even if Reserved was assigned an array of another length.
            bl.AddBufferLimited(Reserved, RESERVED_SIZE);
			int outCountLimit = GetOutCountLimitByVersion();
			for (int i = 0; i < outCountLimit; i++)
			{
                bl.AddBuffer(Outputs[i].Buffer);
			}
            return bl.Buffer;
		}

        /// <summary>
        /// Returns the number of output records exchanged with the device. It starts from the
        /// type's slot maximum, lowers it for some types when the firmware version is known and
        /// below a cutoff, and replaces it with a fixed value for others. An unknown version keeps
        /// the full count. Example: a type with 16 slots and cutoff 1.8.1 gives 5 for a known
        /// version 1.7.0, and 16 for 1.8.1 or an unknown version. Types that no branch lists get 0.
        /// </summary>
        public int GetOutCountLimitByVersion()
        {
            int outCountLimit = GetOutCountMaxInBlockBase();
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX410)
            {
                if (IsVerKnown() && IsVerBelow(1, 8, 1))
                {
                    outCountLimit = 5;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_S4)
            {
                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                {
                    outCountLimit = 5;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                     TypDevice == MirevelDeviceTyp.LiviSmartHub4G)
            {
                // The fixed values stay at or below the slot maximum: 63 and 58 of 64 slots, and
                // 16 of 60 or 61. The list entries beyond them are kept but never transferred.
                outCountLimit = 63;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                outCountLimit = 58;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 5, 1))
                {
                    outCountLimit = 4;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 4, 1))
                {
                    outCountLimit = 4;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04 || 
                     TypDevice == MirevelDeviceTyp.Mirag_A8_04 || 
                     TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                outCountLimit = 16;
            }

            // When the list is shorter than the limit, it is rebuilt to the type's slot count.
            // Every cutoff value and fixed value above is at most that slot count, so afterwards
            // the list is long enough for callers that index up to the limit.
            if (Outputs.Count < outCountLimit)
            {
                OnSetTypDevice(TypDevice);
            }
            return outCountLimit;
        }

        /// <summary>
        /// Slot maximum per device type, used both as the list length by OnSetTypDevice and as the
        /// starting limit; a type not listed yields 0 slots.
        /// </summary>
        private int GetOutCountMaxInBlockBase()
        {
            int outCountMaxInBlockBase = 0;
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                TypDevice == MirevelDeviceTyp.STEMAX_RX410 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                outCountMaxInBlockBase = 16;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
                     TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX820)
            {
                outCountMaxInBlockBase = 16;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
            {
                outCountMaxInBlockBase = 61;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
            {
                outCountMaxInBlockBase = 60;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                outCountMaxInBlockBase = 60;
            }
            else if (TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                     TypDevice == MirevelDeviceTyp.LiviSmartHub4G ||
                     TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                outCountMaxInBlockBase = 64;
            }
            return outCountMaxInBlockBase;
        }

        /// <summary>
        /// Resizes Outputs to exactly GetOutCountMaxInBlockBase entries. It appends new records at
        /// the end and drops surplus ones from the end, while existing records keep their settings.
        /// </summary>
        protected override void OnSetTypDevice(MirevelDeviceTyp typDevice)
        {
            int outCountMaxInBlockBase = GetOutCountMaxInBlockBase();
            int outCountBase = MirevelDeviceModelConst.GetOutputsCount(TypDevice);
            // For these types new records are numbered from 1; for the others numbering continues
            // after the device's own outputs from MirevelDeviceModelConst. Example: if that count
            // were 4, the first appended record would get Index 5.
            if (TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
                TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                outCountBase = 0;
            }

            int i = 0;
            for (i = 0; i < outCountMaxInBlockBase; i++)
            {
                // Only missing positions get a new record, so an entry that already exists keeps
                // its Index even after the type changes.
                if (i + 1 > Outputs.Count)
                {
                    DeviceBlockOutput2 block = new DeviceBlockOutput2();
                    block.Index = i + outCountBase + 1;
                    Outputs.Add(block);
                }
            }
            // After the loop i equals the slot maximum, so every entry from that position on is
            // surplus. The entries are collected first and removed in a separate pass, so the walk
            // by index is not disturbed by the list shrinking.
            List<DeviceBlockOutput2> toRemove = new List<DeviceBlockOutput2>();
            while (i < Outputs.Count)
            {
                toRemove.Add(Outputs[i]);
                i++;
            }
            for (i = 0; i < toRemove.Count; i++)
            {
                Outputs.Remove(toRemove[i]);
            }
        }

        /// <summary>
        /// Derives IsSupportedByFirmware and the three feature flags from the device type and
        /// firmware version. Every check reads "version known and below cutoff", so an unknown
        /// version enables all version-gated features. Example: in the branch with cutoffs 1.1.3,
        /// 1.6.2 and 1.9.2, a known version 1.6.1 keeps the block supported but switches off
        /// restart-on-new-event, tactic mode and the second thermostat.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            if (TypDevice == MirevelDeviceTyp.STEMAX_SX410)
            {
                if (IsVerKnown() && IsVerBelow(1, 3, 2))
                {
                    IsSupportedByFirmware = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 9, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 9, 3))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 3))
                {
                    IsSupportedByFirmware = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 6, 2))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 6, 2))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 9, 2))
                {
                    IsTermo2Supported = false;
                }
                else
                {
                    IsTermo2Supported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
            {
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = true;
                IsTacticModeSupported = true;
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsSupportedByFirmware = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 4, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 4, 3))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 7, 1))
                {
                    IsTermo2Supported = false;
                }
                else
                {
                    IsTermo2Supported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX810)
            {
                if (IsVerKnown() && IsVerBelow(1, 1, 1))
                {
                    IsSupportedByFirmware = false;
                }
                else
                {
                    IsSupportedByFirmware = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 6, 5))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 6, 5))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
            {
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = true;
                IsTacticModeSupported = true;
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
            {
                IsSupportedByFirmware = true;
                if (IsVerKnown() && IsVerBelow(1, 3, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 3, 3))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_04)
            {
                IsSupportedByFirmware = true;
                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_S4)
            {
                IsSupportedByFirmware = true;
                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 0, 2))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_RX410)
            {
                IsSupportedByFirmware = true;
                if (IsVerKnown() && IsVerBelow(0, 0, 3))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(0, 0, 3))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(2, 0, 2))
                {
                    IsTermo2Supported = false;
                }
                else
                {
                    IsTermo2Supported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.LiviSmartHub)
            {
                IsSupportedByFirmware = true;
                if (IsVerKnown() && IsVerBelow(1, 9, 9))
                {
                    IsRestartOnNewEventSupported = false;
                }
                else
                {
                    IsRestartOnNewEventSupported = true;
                }
                if (IsVerKnown() && IsVerBelow(1, 9, 9))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.LiviSmartHub4G)
            {
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = true;
                IsTacticModeSupported = true;
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
            {
                IsSupportedByFirmware = true;
                // These three types never offer restart-on-new-event, whatever their version.
                IsRestartOnNewEventSupported = false;
                if (IsVerKnown() && IsVerBelow(1, 1, 2))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
            {
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = false;
                if (IsVerKnown() && IsVerBelow(1, 0, 1))
                {
                    IsTacticModeSupported = false;
                }
                else
                {
                    IsTacticModeSupported = true;
                }
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_05)
            {
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = false;
                IsTacticModeSupported = true;
                IsTermo2Supported = false;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = true;
                IsTacticModeSupported = true;
                IsTermo2Supported = false;
            }
            else
            {
                // Types without their own branch count as supported, with tactic mode on and the
                // other two features off.
                IsSupportedByFirmware = true;
                IsRestartOnNewEventSupported = false;
                IsTacticModeSupported = true;
                IsTermo2Supported = false;
            }
            // The visibility and choice lists depend on these flags, so they are rebuilt whenever
            // the version is applied.
            UpdateTacticItems();
        }

		/// <summary>
		/// Byte length of the serialised block: 32 header bytes plus 152 per transferred output.
		/// For 5 outputs that is 32 + 760 = 792.
		/// </summary>
		private int GetBlockSizeInBytes()
		{
            int size = RESERVED_SIZE + 1;
			int outCountLimit = GetOutCountLimitByVersion();
			for (int i = 0; i < outCountLimit; i++)
			{
                size += 152;
			}
			return size;
		}

		/// <summary>
		/// Number of pieces the block is sent in. It is 1 when the block fits into 1024 bytes,
		/// otherwise the size divided by GetPartialSize rounded up. Example: 16 outputs give 32 +
		/// 2432 = 2464 bytes, and 2464 / 1024 = 2 with 416 left over, so 3 pieces.
		/// </summary>
		public override int GetPartialParts()
		{
			int totalSize = GetBlockSizeInBytes();
			if (totalSize <= 1024)
			{
				return 1;
			}
            int partialSize = GetPartialSize();
            int partialParts = totalSize / partialSize;
            if (totalSize % partialSize > 0)
            {
                partialParts++;
            }
            return partialParts;
		}

		/// <summary>
		/// Returns 0 when the block is not split and 1024 otherwise, using the same threshold as
		/// GetPartialParts so the two always agree.
		/// </summary>
		public override int GetPartialSize()
		{
			if (GetBlockSizeInBytes() <= 1024)
			{
				return 0;
			}
			return 1024;
		}

        /// <summary>
        /// Rebuilds the UI state that depends on the flags. The restart-on-new-event control is
        /// shown on every output only when that feature is supported, and for the listed types each
        /// output's TacticItems list is cleared and refilled.
        /// </summary>
        public void UpdateTacticItems()
        {
            for (int i = 0; i < Outputs.Count; i++)
            {
                if (IsRestartOnNewEventSupported)
                {
                    Outputs[i].RestartOnNewEventVisible = Visibility.Visible;
                }
                else
                {
                    Outputs[i].RestartOnNewEventVisible = Visibility.Collapsed;
                }
            }

            if (TypDevice == MirevelDeviceTyp.STEMAX_SX410 ||
                TypDevice == MirevelDeviceTyp.Mirag_S4 ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub ||
                TypDevice == MirevelDeviceTyp.LiviSmartHub4G ||
                TypDevice == MirevelDeviceTyp.STEMAX_RX410 ||
                TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                TypDevice == MirevelDeviceTyp.Mirag_A8_05 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX812 ||
                TypDevice == MirevelDeviceTyp.STEMAX_SX820 ||

                TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
                TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
                TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
                TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
                
                TypDevice == MirevelDeviceTyp.STEMAX_MX840)
            {
                // One type gets the standard list only for its first 11 outputs; some of its later
                // outputs receive the remote lists in the pass further down.
                int outCount = Outputs.Count;
                if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
                {
                    outCount = 11;
                }
                for (int i = 0; i < outCount; i++)
                {
                    // The list is positional. The optional mode entry and the optional thermostat
                    // entry each shift every later entry by one, so the same index can hold
                    // different entries depending on type and version.
                    Outputs[i].TacticItems.Clear();
                    Outputs[i].TacticItems.Add(Attributes.ToText(OutputTactic.Siren));
                    Outputs[i].TacticItems.Add("Неисправность");
                    if (IsTacticModeSupported)
                    {
                        Outputs[i].TacticItems.Add("Режим охраны");
                    }
                    Outputs[i].TacticItems.Add("Технологическая");
                    // The three types limited to 16 always get the first thermostat entry; other
                    // types get the second thermostat entry only when IsTermo2Supported.
                    if (TypDevice == MirevelDeviceTyp.Mirag_A4_04 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
                        TypDevice == MirevelDeviceTyp.Mirag_A8_05)
                    {
                        Outputs[i].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat));
                    }
                    else if (IsTermo2Supported)
                    {
                        Outputs[i].TacticItems.Add(Attributes.ToText(OutputTactic.Termostat2));
                    }
                    // The entry marked with * shows the name of a saved template whose settings
                    // match this output, or the UserReaction text when none matches.
                    Outputs[i].TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(TypDevice, Outputs[i]));
                    Outputs[i].TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
                    Outputs[i].TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
                }
                if (TypDevice == MirevelDeviceTyp.STEMAX_MX840)
                {
                    int outCountRemote = MirevelDeviceModelConst.GetOutputsCountRemote(TypDevice);
                    // If the device reports more remote outputs than the list holds,
                    // GetOutCountLimitByVersion is called only for its side effect of growing
                    // Outputs, and its result is discarded.
                    if (outCountRemote > Outputs.Count)
                    {
                        GetOutCountLimitByVersion();
                    }
                    int posInGroup = 0;
                    int groupCount = 0;
                    // Walks from the last remote output down to index 1 in groups of three, each
                    // position in a group getting a different order of the first three entries. It
                    // stops after 15 groups, which is 45 outputs. Example: with 64 remote outputs,
                    // indices 63 down to 19 are filled, and the other outputs keep their earlier
                    // lists.
                    for (byte i = (byte)(outCountRemote - 1); i > 0; i--)
                    {
                        if (groupCount >= 15)
                        {
                            break;
                        }
                        if (posInGroup == 0)
                        {
                            FillRemoteTacticItems(Outputs[i], "Режим охраны", Attributes.ToText(OutputTactic.Siren), "Неисправность");
                            posInGroup++;
                        }
                        else if (posInGroup == 1)
                        {
                            FillRemoteTacticItems(Outputs[i], "Неисправность", Attributes.ToText(OutputTactic.Siren), "Режим охраны");
                            posInGroup++;
                        }
                        else if (posInGroup == 2)
                        {
                            FillRemoteTacticItems(Outputs[i], Attributes.ToText(OutputTactic.Siren), "Неисправность", "Режим охраны");
                            posInGroup = 0;
                            groupCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a remote output's list with the three given entries in the order passed, then a
        /// fixed tail. The second-thermostat entry is added only when IsTermo2Supported. The
        /// template lookup passes a fixed MirevelDeviceTyp value instead of TypDevice, so saved
        /// templates are compared as for that type.
        /// </summary>
        private void FillRemoteTacticItems(DeviceBlockOutput2 output, string firstItem, string secondItem, string thirdItem)
        {
            output.TacticItems.Clear();
            output.TacticItems.Add(firstItem);
            output.TacticItems.Add(secondItem);
            output.TacticItems.Add(thirdItem);
            output.TacticItems.Add(Attributes.ToText(OutputTactic.Fire));
            output.TacticItems.Add("Технологическая");
            output.TacticItems.Add(Attributes.ToText(OutputTactic.LockGuard));
            output.TacticItems.Add(Attributes.ToText(OutputTactic.OnlineStateAlarm));
            output.TacticItems.Add(Attributes.ToText(OutputTactic.RelayFault));
            if (IsTermo2Supported)
            {
                output.TacticItems.Add(Attributes.ToText(OutputTactic.Termostat2));
            }
            output.TacticItems.Add("*" + ThisAppOutUserTactics.GetTemplateNameBySettings(MirevelDeviceTyp.STEMAX_ZE10, output));
            output.TacticItems.Add(Attributes.ToText(OutputTactic.Remote));
            output.TacticItems.Add(Attributes.ToText(OutputTactic.Unknow));
        }
    }
}
