/*
 * Represents a device's playlist block: 64 fixed-size file entries, a reserved area and a
 * reference table, serialized after a version byte. The constructor allocates every entry so that
 * OnFactory and OnWrite can address them by index. OnFactory fills a default set, while OnWrite
 * and OnRead walk the same layout in the same order. OnSetVerDevice decides from the device type
 * and firmware version whether the block is supported.
 */
namespace SolteRex
{
    public class DeviceBlockPlaylist : DeviceBlockBase
    {
        private const int RESERVED_SIZE = 63;

        public const int PLAYLIST_FILES = 64;
        public const int PLAYLIST_REFERENCES = 256;

        private DeviceBlockPlaylistFile[] _playFiles;

        public DeviceBlockPlaylistFile[] PlayFiles
        {
            get { return _playFiles; }
            set { _playFiles = value; }
        }

        private byte[] _reserved;

        public byte[] Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        private byte[] _playReferences;

        public byte[] PlayReferences
        {
            get { return _playReferences; }
            set { _playReferences = value; }
        }

        public DeviceBlockPlaylist()
            : base(DeviceBlockBaseTyp.Playlist)
        {
            // Entries are created once here, and OnWrite and OnFactory only change their contents,
            // so the array must hold PLAYLIST_FILES non-null entries.
            PlayFiles = new DeviceBlockPlaylistFile[PLAYLIST_FILES];
            for (int N = 0; N < PLAYLIST_FILES; N++)
            {
                PlayFiles[N] = new DeviceBlockPlaylistFile();
            }

            Reserved = new byte[RESERVED_SIZE];

            PlayReferences = new byte[PLAYLIST_REFERENCES];
        }

        protected override void OnFactory()
        {
            for (int N = 0; N < PLAYLIST_FILES; N++)
            {
                // Blanks every entry first, so the 47 entries after the defaults carry an empty
                // mask, directory and file name.
                PlayFiles[N].Factory();
            }

            // The defaults fill entries 0 to 16: fifteen file names under directory "t" with masks
            // 1 to 3, then two under "e" with mask 1.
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

            // These are replaced with fresh zero-filled arrays, which discards any earlier
            // contents.
            Reserved = new byte[RESERVED_SIZE];

            PlayReferences = new byte[PLAYLIST_REFERENCES];
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList buf = new ByteList(buffer);

            // The layout is read in this order: version 1 byte, 64 entries of 11 bytes, 63
            // reserved bytes and 256 reference bytes, giving 1 + 704 + 63 + 256 = 1024 bytes in
            // all.
            Version = buf.GetByte8();

            for (int N = 0; N < PLAYLIST_FILES; N++)
            {
                // Each entry parses its own 11-byte slice, taken in sequence from the buffer.
                PlayFiles[N].Buffer = buf.GetBuffer(DeviceBlockPlaylistFile.TOTAL_SIZE);
            }

            Reserved = buf.GetBuffer(RESERVED_SIZE);

            PlayReferences = buf.GetBuffer(PLAYLIST_REFERENCES);

            return true;
        }

        protected override byte[] OnRead()
        {
            ByteList buf = new ByteList();

            buf.AddByte8(Version);

            for (int N = 0; N < PLAYLIST_FILES; N++)
            {
                buf.AddBuffer(PlayFiles[N].Buffer);
            }

            // Reserved and PlayReferences have public setters, so the class does not guarantee
            // their length. The limited add is therefore given the fixed field size, while the
            // entries are added exactly as each one produces them.
            buf.AddBufferLimited(Reserved, RESERVED_SIZE);

            buf.AddBufferLimited(PlayReferences, PLAYLIST_REFERENCES);

            return buf.Buffer;
        }

        protected override void OnSetVerDevice()
        {
            // Starts as supported and then narrows. Any device type other than Mirag_A8_03 is
            // unsupported. A Mirag_A8_03 is unsupported only when its version is known and below
            // 0.0.4, so an unknown version counts as supported.
            IsSupportedByFirmware = true;

            if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                if ((IsVerKnown()) && (IsVerBelow(0, 0, 4)))
                {
                    IsSupportedByFirmware = false;

                    return;
                }
            }
            else
            {
                IsSupportedByFirmware = false;
            }
        }
    }
}
