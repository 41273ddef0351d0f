/*
 * Holds the playlist block: after the version byte come 64 file entries of 11 bytes each, 63
 * reserved bytes and a 256-byte reference table, 1 + 704 + 63 + 256 = 1024 bytes in all. OnWrite
 * and OnRead walk these parts in the same order. OnFactory presets the first 17 entries with
 * built-in directory, name and mask values and leaves the rest empty. OnSetVerDevice limits
 * support to four models.
 */
using System;

namespace SolteRex
{
	public class DeviceBlockPlaylist : DeviceBlockBase
	{
		/// <summary>
		/// Резервы
		/// </summary>
		private const int RESERVED_SIZE = 63;

		public const int PLAYLIST_FILES = 64;
		public const int PLAYLIST_REFERENCES = 256;

		private DeviceBlockPlaylistFile[] _playFiles;
		private byte[] _reserved;
		private byte[] _playReferences;

		public DeviceBlockPlaylistFile[] PlayFiles
		{
			get { return _playFiles; }
			set { _playFiles = value; }
		}

		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}

		public byte[] PlayReferences
		{
			get { return _playReferences; }
			set { _playReferences = value; }
		}

		/// <summary>
		/// Entries are created here but only get values from Factory or OnWrite, so their strings
		/// stay null until one of those runs.
		/// </summary>
		public DeviceBlockPlaylist()
			: base(DeviceBlockBaseTyp.Playlist)
		{
			PlayFiles = new DeviceBlockPlaylistFile[PLAYLIST_FILES];
			for (int i = 0; i < PLAYLIST_FILES; i++)
			{
				PlayFiles[i] = new DeviceBlockPlaylistFile();
			}

			Reserved = new byte[RESERVED_SIZE];
			PlayReferences = new byte[PLAYLIST_REFERENCES];
		}

		/// <summary>
		/// Every entry is first reset by its own Factory, so entries 17 to 63 end with mask 0 and
		/// empty strings.
		/// </summary>
		protected override void OnFactory()
		{
			for (int i = 0; i < PLAYLIST_FILES; i++)
			{
				PlayFiles[i].Factory();
			}

			// PlayDir is serialized as a single byte, so only the first character of each
			// directory value reaches the image.
			PlayFiles[0].PlayMask = 2;
			PlayFiles[0].PlayDir = "t";
			PlayFiles[0].PlayFile = "bedroom";

			PlayFiles[1].PlayMask = 1;
			PlayFiles[1].PlayDir = "t";
			PlayFiles[1].PlayFile = "capacity";

			PlayFiles[2].PlayMask = 2;
			PlayFiles[2].PlayDir = "t";
			PlayFiles[2].PlayFile = "corridor";

			PlayFiles[3].PlayMask = 1;
			PlayFiles[3].PlayDir = "t";
			PlayFiles[3].PlayFile = "door";

			PlayFiles[4].PlayMask = 2;
			PlayFiles[4].PlayDir = "t";
			PlayFiles[4].PlayFile = "floor_1";

			PlayFiles[5].PlayMask = 2;
			PlayFiles[5].PlayDir = "t";
			PlayFiles[5].PlayFile = "floor_2";

			PlayFiles[6].PlayMask = 2;
			PlayFiles[6].PlayDir = "t";
			PlayFiles[6].PlayFile = "floor_3";

			PlayFiles[7].PlayMask = 2;
			PlayFiles[7].PlayDir = "t";
			PlayFiles[7].PlayFile = "front";

			PlayFiles[8].PlayMask = 2;
			PlayFiles[8].PlayDir = "t";
			PlayFiles[8].PlayFile = "garage";

			PlayFiles[9].PlayMask = 1;
			PlayFiles[9].PlayDir = "t";
			PlayFiles[9].PlayFile = "gate";

			PlayFiles[10].PlayMask = 2;
			PlayFiles[10].PlayDir = "t";
			PlayFiles[10].PlayFile = "kitchen";

			PlayFiles[11].PlayMask = 3;
			PlayFiles[11].PlayDir = "t";
			PlayFiles[11].PlayFile = "perimetr";

			PlayFiles[12].PlayMask = 3;
			PlayFiles[12].PlayDir = "t";
			PlayFiles[12].PlayFile = "roof";

			PlayFiles[13].PlayMask = 3;
			PlayFiles[13].PlayDir = "t";
			PlayFiles[13].PlayFile = "vault";

			PlayFiles[14].PlayMask = 1;
			PlayFiles[14].PlayDir = "t";
			PlayFiles[14].PlayFile = "window";

			PlayFiles[15].PlayMask = 1;
			PlayFiles[15].PlayDir = "e";
			PlayFiles[15].PlayFile = "gas";

			PlayFiles[16].PlayMask = 1;
			PlayFiles[16].PlayDir = "e";
			PlayFiles[16].PlayFile = "water";

			Reserved = new byte[RESERVED_SIZE];
			PlayReferences = new byte[PLAYLIST_REFERENCES];
		}

		/// <summary>
		/// Each GetBuffer call consumes the next bytes in order, and the entry size comes from
		/// DeviceBlockPlaylistFile.TOTAL_SIZE (1 + 1 + 9 = 11).
		/// </summary>
		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();

			for (int i = 0; i < PLAYLIST_FILES; i++)
			{
				PlayFiles[i].Buffer = bl.GetBuffer(DeviceBlockPlaylistFile.TOTAL_SIZE);
			}

			Reserved = bl.GetBuffer(RESERVED_SIZE);

			PlayReferences = bl.GetBuffer(PLAYLIST_REFERENCES);

			return true;
		}

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(Version);

			for (int i = 0; i < PLAYLIST_FILES; i++)
			{
				bl.AddBuffer(PlayFiles[i].Buffer);
			}

			// Both arrays go through AddBufferLimited with their fixed sizes as limits, in the
			// same order OnWrite reads them.
			bl.AddBufferLimited(Reserved, RESERVED_SIZE);

			bl.AddBufferLimited(PlayReferences, PLAYLIST_REFERENCES);

			return bl.Buffer;
		}

		/// <summary>
		/// Starts from supported and then overrides per model. Mirag_A8_03 loses support only when
		/// its version is known and below 0.0.4, three other models are always supported, and every
		/// other model is not. The initial true therefore survives only for the four listed models.
		/// </summary>
		protected override void OnSetVerDevice()
		{
			this.IsSupportedByFirmware = true;

			if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
			{
				if (this.IsVerKnown() && this.IsVerBelow(0, 0, 4))
				{
					this.IsSupportedByFirmware = false;
				}
			}
			else if (TypDevice == MirevelDeviceTyp.Mirag_A4_04)
			{
				this.IsSupportedByFirmware = true;
			}
			else if (TypDevice == MirevelDeviceTyp.Mirag_A8_04)
			{
				this.IsSupportedByFirmware = true;
			}
			else if (TypDevice == MirevelDeviceTyp.Mirag_A8_05)
			{
                this.IsSupportedByFirmware = true;
			}
			else
			{
				this.IsSupportedByFirmware = false;
			}
		}
	}
}
