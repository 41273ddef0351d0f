/*
 * Holds a fixed-layout block of partition settings and converts it to and from the device byte
 * image: 191 one-byte sensor records, 56 four-byte output records, 16 arming-schedule entries, 100
 * key masks and a reserved tail. OnWrite parses a buffer into the child objects in a fixed order,
 * and OnRead emits them in that same order, so the two must change together. OnFactory resets
 * every child and binds sensors and outputs to the model's default start partition.
 * ApplyPartitionStartDigit rebinds them later and marks the block dirty. OnSetVerDevice decides
 * from device type and firmware version whether the block and its schedule part are supported.
 */
using System;

namespace SolteRex
{
	/// <summary>
	/// Partition for a stems device
	/// </summary>
	public class DeviceBlockPartite3 : DeviceBlockBase
	{
		/// <summary>
		/// Reserved memory size
		/// </summary>
		private const int RESERVED_SIZE = 136;

		/// <summary>
		/// Number of partite sensors
		/// </summary>
		private const int SHLS_COUNT = 191;

		/// <summary>
		/// Size of one partite sensor
		/// </summary>
		private const int SHL_SIZE = 1;

		/// <summary>
		/// Number of partite outputs
		/// </summary>
		private const int OUTPUTS_COUNT = 56;

		/// <summary>
		/// Size of one partite output
		/// </summary>
		private const int OUTPUT_SIZE = 4;

		/// <summary>
		/// Number of arming calendar entries
		/// </summary>
		private const int SHED_COUNT = 16;

		/// <summary>
		/// Number of razdel key masks
		/// </summary>
		private const int MASK_RAZ_KEYS_COUNT = 100;

		/// <summary>
		/// Reserved memory
		/// </summary>
		private byte[] _reserved;

		/// <summary>
		/// Partite sensors
		/// </summary>
		private DeviceBlockPartiteShl[] _shls;

		/// <summary>
		/// Partite outputs
		/// </summary>
		private DeviceBlockPartiteOutput[] _outputs;

		/// <summary>
		/// Partite calendar of arming
		/// </summary>
		private DeviceBlockPartiteShed[] _shedPartite;

		/// <summary>
		/// Not part of the byte image: OnRead and OnWrite never touch it. It is set by the
		/// constructor, OnFactory and OnSetVerDevice.
		/// </summary>
		private bool _isShedPartiteSupported;

        /// <summary>
        /// Razdel key masks
        /// </summary>
        private ushort[] _maskRazKeys;

		/// <summary>
		/// Reserved memory
		/// </summary>
		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		/// <summary>
		/// Partite sensors
		/// </summary>
		public DeviceBlockPartiteShl[] Shls
		{
			get { return _shls; }
			set { _shls = value; }
		}

		/// <summary>
		/// Partite outputs
		/// </summary>
		public DeviceBlockPartiteOutput[] Outputs
		{
			get { return _outputs; }
			set { _outputs = value; }
		}

		/// <summary>
		/// Partite calendar of arming
		/// </summary>
		public DeviceBlockPartiteShed[] ShedPartite
		{
			get { return _shedPartite; }
			set { _shedPartite = value; }
		}

		public bool IsShedPartiteSupported
		{
			get { return _isShedPartiteSupported; }
			set { _isShedPartiteSupported = value; }
		}

        /// <summary>
        /// Razdel key masks
        /// </summary>
        public ushort[] MaskRazKeys
        {
            get { return _maskRazKeys; }
            set { _maskRazKeys = value; }
        }

		/// <summary>
		/// Базовый тип
		/// </summary>
		public DeviceBlockPartite3() : base(DeviceBlockBaseTyp.Partite3)
		{
			// Array elements are allocated here because OnFactory and OnWrite index into the
			// existing elements and never create them.
			Reserved = new byte[RESERVED_SIZE];

			Shls = new DeviceBlockPartiteShl[SHLS_COUNT];
			for (int i = 0; i < SHLS_COUNT; i++)
			{
				Shls[i] = new DeviceBlockPartiteShl();
			}

			Outputs = new DeviceBlockPartiteOutput[OUTPUTS_COUNT];
			for (int i = 0; i < OUTPUTS_COUNT; i++)
			{
				Outputs[i] = new DeviceBlockPartiteOutput();
			}

            ShedPartite = new DeviceBlockPartiteShed[SHED_COUNT];
			for (int i = 0; i < SHED_COUNT; i++)
			{
				ShedPartite[i] = new DeviceBlockPartiteShed();
			}

            // A new ushort array starts all zero, which matches the value OnFactory writes.
            MaskRazKeys = new ushort[MASK_RAZ_KEYS_COUNT];

			IsShedPartiteSupported = true;
		}

		/// <summary>
		/// Resets the block in place. The start digit is looked up from TypDevice, so the device
		/// type must already be set before the factory reset runs.
		/// </summary>
		protected override void OnFactory()
		{
			Reserved = new byte[RESERVED_SIZE];

            // Example: a start digit of 1 gives each sensor Razdel 1 and each output MaskRazdel 1u
            // << 1 = 2, so only bit 1 is set.
            int startDigit = MirevelDeviceModelConst.GetPartitionStartDefault(TypDevice);
            
            for (int i = 0; i < SHLS_COUNT; i++)
			{
				Shls[i].Factory();

				Shls[i].Razdel = (byte) startDigit;
			}

			for (int i = 0; i < OUTPUTS_COUNT; i++)
			{
				Outputs[i].Factory();

				// The mask has one bit per partition. C# takes a uint shift count modulo 32, so
				// only digits 0 to 31 give distinct bits, and 32 yields 1 again.
				Outputs[i].MaskRazdel = 1u << startDigit;
			}

			for (int i = 0; i < SHED_COUNT; i++)
			{
				ShedPartite[i].Factory();
			}

            for (int t = 0; t < MASK_RAZ_KEYS_COUNT; t++)
            {
                MaskRazKeys[t] = 0;
            }

			IsShedPartiteSupported = true;
		}

        /// <summary>
        /// Applies the same binding OnFactory derives, but for a digit the caller supplies. IsDirty
        /// is raised only when at least one sensor or output actually changes. Passing the current
        /// digit leaves IsDirty as it was rather than clearing it.
        /// </summary>
        public void ApplyPartitionStartDigit(int partitionStartDigit) 
        {
            for (int i = 0; i < SHLS_COUNT; i++)
            {
                // The (byte) cast keeps the low 8 bits, so the comparison and the assignment use
                // the same truncated value; for example, 257 becomes 1.
                if (Shls[i].Razdel != (byte)partitionStartDigit)
                {
                    Shls[i].Razdel = (byte)partitionStartDigit;
                    IsDirty = true;
                }
            }

            for (int i = 0; i < OUTPUTS_COUNT; i++)
            {
                if (Outputs[i].MaskRazdel != (1u << partitionStartDigit))
                {
                    Outputs[i].MaskRazdel = 1u << partitionStartDigit;
                    IsDirty = true;
                }
            }           
        }

		/// <summary>
		/// Reads the buffer sequentially through ByteList, with each call consuming the next bytes,
		/// so the loop order defines the offsets noted below. The parts add up to 1 + 191 + 224 +
		/// 16×17 + 200 + 136 = 1024 bytes.
		/// </summary>
		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			// Offset - 0x01
			Version = bl.GetByte8();

			// Offset - 0x02, 191 bytes - Shls[191]
			for (int i = 0; i < SHLS_COUNT; i++)
			{
				Shls[i].Buffer = bl.GetBuffer(SHL_SIZE);
			}

			// Offset - 0xC1, 224 bytes - Outputs[56]
			for (int i = 0; i < OUTPUTS_COUNT; i++)
			{
				Outputs[i].Buffer = bl.GetBuffer(OUTPUT_SIZE);
			}

			// Offset - 0x1A1, 272 bytes - ShedPartite[16]
			for (int i = 0; i < SHED_COUNT; i++)
			{
				// Each entry consumes DeviceBlockPartiteShed.TOTAL_SIZE bytes (17), so changing
				// that constant shifts every later offset.
				ShedPartite[i].Buffer = bl.GetBuffer(DeviceBlockPartiteShed.TOTAL_SIZE);
			}

            // Offset - 0x2B1, 200 bytes - MaskRazKeys[100]
            for (int i = 0; i < MASK_RAZ_KEYS_COUNT; i++)
            {
                // Little-endian: the bytes 0x34 0x12 give 0x1234.
                MaskRazKeys[i] = bl.GetByte16(Endianess.Little);
            }

            // Offset - 0x379, 136 bytes - Reserved[RESERVED_SIZE]
            Reserved = bl.GetBuffer(RESERVED_SIZE);

			return true;
		}

		/// <summary>
		/// Writes the fields in exactly the order OnWrite reads them; reordering only one side
		/// would misplace every later field. Reserved goes through AddBufferLimited with
		/// RESERVED_SIZE as its limit.
		/// </summary>
		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			// Offset - 0x01
			bl.AddByte8(Version);

			// Offset - 0x02, 191 bytes - Shls[191]
			for (int i = 0; i < SHLS_COUNT; i++)
			{
				bl.AddBuffer(Shls[i].Buffer);
			}

			// Offset - 0xC1, 224 bytes - Outputs[56]
			for (int i = 0; i < OUTPUTS_COUNT; i++)
			{
				bl.AddBuffer(Outputs[i].Buffer);
			}

			// Offset - 0x1A1, 272 bytes - ShedPartite[16]
			for (int i = 0; i < SHED_COUNT; i++)
			{
				bl.AddBuffer(ShedPartite[i].Buffer);
			}

            // Offset - 0x2B1, 200 bytes - MaskRazKeys[100]
            for (int i = 0; i < MASK_RAZ_KEYS_COUNT; i++)
            {
                bl.AddByte16(MaskRazKeys[i], Endianess.Little);
            }

			// Offset - 0x379, 136 bytes - Reserved[RESERVED_SIZE]
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
        }

		/// <summary>
		/// Sets two flags per device model. Each version check requires IsVerKnown() first, so an
		/// unknown firmware version counts as supporting both the block and its schedule. Example:
		/// an SX410 reporting 1.3.5 passes the 1.3.2 check, so the block is supported, but it is
		/// below 1.9.3, so the schedule is not.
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
                    IsShedPartiteSupported = false;
                }
                else
                {
                    IsShedPartiteSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX510)
			{
                IsSupportedByFirmware = true;
                IsShedPartiteSupported = true;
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
					IsShedPartiteSupported = false;
				}
                else
                {
                    IsShedPartiteSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
			{
                IsSupportedByFirmware = true;
                IsShedPartiteSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
			{
				if (IsVerKnown() && IsVerBelow(1, 4, 3))
				{
					IsSupportedByFirmware = false;
				}
                else
                {
                    IsSupportedByFirmware = true;
                }

                // This model never gets the schedule, whatever its version.
                IsShedPartiteSupported = false;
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

                if (IsVerKnown() && IsVerBelow(1, 5, 18))
				{
					IsShedPartiteSupported = false;
				}
                else
                {
                    IsShedPartiteSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_ESP)
			{
                IsSupportedByFirmware = true;
                IsShedPartiteSupported = true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX820)
			{
                IsSupportedByFirmware = true;

                if (IsVerKnown() && IsVerBelow(1, 2, 9))
				{
					IsShedPartiteSupported = false;
				}
                else
                {
                    IsShedPartiteSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_M8_04)
			{
                IsSupportedByFirmware = true;

                if (IsVerKnown() && IsVerBelow(0, 0, 7))
				{
					IsShedPartiteSupported = false;
				}
                else
                {
                    IsShedPartiteSupported = true;
                }
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_MX840 || TypDevice == MirevelDeviceTyp.STEMAX_TX440)
			{
                IsSupportedByFirmware = true;
                IsShedPartiteSupported = true;
            }
			else
			{
                // Models not listed above get the block but never the schedule.
                IsSupportedByFirmware = true;
                IsShedPartiteSupported = false;
            }
		}
	}
}
