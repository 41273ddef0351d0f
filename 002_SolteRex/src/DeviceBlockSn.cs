/*
 * Holds a serial-number block and decides, from the device type and firmware version, whether the
 * firmware supports it. OnRead writes a version byte, two little-endian 32-bit serials and
 * reserved bytes, and OnWrite parses the same layout. OnSetVerDevice sets IsSupportedByFirmware by
 * matching TypDevice against a list of types. Some of these types also require a minimum firmware
 * version.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.ExceptionServices;
namespace SolteRex
{
	public class DeviceBlockSn : DeviceBlockBase
	{
		/// <summary>
		/// This padding brings the image to 1 + 4 + 4 + 7 = 16 bytes.
		/// </summary>
		private const int RESERVED_SIZE = 7;

		private uint _deviceSerial;
		private uint _nativeDeviceSerial;
		private byte[] _reserved;

		public uint DeviceSerial
		{
			get { return _deviceSerial; }
			set { _deviceSerial = value; }
		}

		public uint NativeDeviceSerial
		{
			get { return _nativeDeviceSerial; }
			set { _nativeDeviceSerial = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		public DeviceBlockSn()
			: base(DeviceBlockBaseTyp.Sn)
		{
			Reserved = new byte[RESERVED_SIZE];
		}

		protected override void OnFactory()
		{
			Reserved = new byte[RESERVED_SIZE];

			DeviceSerial = 0;
			NativeDeviceSerial = 0;
		}

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(Version);
			// Serials above 9999 are clamped before serialization, and the property itself is
			// overwritten. A DeviceSerial of 12345 is both sent and kept as 9999. OnWrite does not
			// clamp, so a parsed value can exceed 9999 until the next read.
			if (DeviceSerial > 9999)
			{
				DeviceSerial = 9999;
			}
			// Both serials are written little-endian, so 9999 (0x0000270F) goes out as the bytes
			// 0F 27 00 00.
			bl.AddByte32(DeviceSerial, Endianess.Little);
			bl.AddByte32(NativeDeviceSerial, Endianess.Little);
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			return bl.Buffer;
		}

		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();
			DeviceSerial = bl.GetByte32(Endianess.Little);
			NativeDeviceSerial = bl.GetByte32(Endianess.Little);
			Reserved = bl.GetBuffer(RESERVED_SIZE);

			return true;
		}

		/// <summary>
		/// Each branch returns as soon as the device type matches, so only the first matching test
		/// counts. Types with a version threshold are marked unsupported only when the version is
		/// known and IsVerBelow reports it below the threshold. An unknown version is treated as
		/// supported, and any type not listed falls through to false at the end.
		/// </summary>
		protected override void OnSetVerDevice()
		{
			if(TypDevice == MirevelDeviceTyp.Mirag_M8_03)
			{
				if (IsVerKnown())
				{
					// When the version is known and IsVerBelow(1, 6, 98) reports the firmware as
					// older, the block is unsupported. Otherwise the branch ends in true.
					if (IsVerBelow(1, 6, 98))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			// Types like this one have no version check and are supported on any firmware.
			if(TypDevice == MirevelDeviceTyp.Mirag_M8_11)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_M4_03)
			{
				if (IsVerKnown())
				{
					if (IsVerBelow(1, 6, 98))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_M8_10)
			{
				if (IsVerKnown())
				{
					// This type uses its own lower threshold of 1.2.1, not the 1.6.98 used by
					// Mirag_M8_03 and Mirag_M4_03.
					if (IsVerBelow(1, 2, 1))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_T4_02)
			{
				if (IsVerKnown())
				{
					if (IsVerBelow(1, 7, 4))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
			{
				if (IsVerKnown())
				{
					if(IsVerBelow(1, 1, 1))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_SX400)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_SX410)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_SX510)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_S4)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.LiviSmartHub)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.LiviSmartHub4G)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_RX410)
			{
				if (IsVerKnown())
				{
					if (IsVerBelow(1, 0, 1))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_SX810)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_SX812)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_SX820)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_MX810)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_TX440)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_ESP)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_M8_04)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_MX820)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_MX840)
			{
				IsSupportedByFirmware = true;
				return;
			}
			// These three types share one branch with no version check.
			if (TypDevice == MirevelDeviceTyp.STEMAX_FX810 || TypDevice == MirevelDeviceTyp.STEMAX_FX410 || TypDevice == MirevelDeviceTyp.STEMAX_FX210)
			{
				IsSupportedByFirmware = true;
				return;
			}
			// The 0.0.1 threshold here, also used by Mirag_GE_X8_01, rejects only firmware that
			// IsVerBelow reports as older than 0.0.1.
			if(TypDevice == MirevelDeviceTyp.Mirag_AXR_01)
			{
				if (IsVerKnown())
				{
					if(IsVerBelow(0, 0, 1))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_AX4_01)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
			{
				if (IsVerKnown())
				{
					if(IsVerBelow(0, 0, 1))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
            if (TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01)
            {
                IsSupportedByFirmware = true;
                return;
            }
			// Mirag_KTS_01 needs at least 2.1.1 when its version is known, while Mirag_KTS_02
			// below has no version check.
			if (TypDevice == MirevelDeviceTyp.Mirag_KTS_01)
			{
				if (IsVerKnown())
				{
					if (IsVerBelow(2, 1, 1))
					{
						IsSupportedByFirmware = false;
						return;
					}
				}
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.Mirag_KTS_02)
			{
				IsSupportedByFirmware = true;
				return;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_BX110)
			{
				IsSupportedByFirmware = true;
				return;
			}
            if(TypDevice == MirevelDeviceTyp.Mirag_T4_03)
            {
                if (IsVerKnown())
                {
                    if (IsVerBelow(0, 0, 3))
                    {
                        IsSupportedByFirmware = false;
                        return;
                    }
                }
                IsSupportedByFirmware = true;
                return;
            }
            if(TypDevice == MirevelDeviceTyp.Mirag_T4_04)
            {
                IsSupportedByFirmware = true;
                return;
            }
						if(TypDevice == MirevelDeviceTyp.Mirag_iT_01)
						{
							IsSupportedByFirmware = true;
							return;
						}
            // Only device types not listed above reach this line, and they are reported as
            // unsupported.
            IsSupportedByFirmware = false;
		}
    }
}
