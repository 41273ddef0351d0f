/*
 * Packs one playlist entry into the 11-byte record that the playlist block stores: a mask byte, a
 * one-byte directory and a 9-byte file name. Read and Write handle the fields in the same order.
 */
using System.Xml.Serialization;

namespace SolteRex
{
    public class DeviceBlockPlaylistFile
    {
        public const int TOTAL_SIZE = 11;

        public const int PLAYDIR_SIZE = 1;
        public const int PLAYFILE_SIZE = 9;

        private byte _playMask;
        public byte PlayMask
        {
            get { return _playMask; }
            set { _playMask = value; }
        }

        private string _playDir;
        public string PlayDir
        {
            get { return _playDir; }
            set { _playDir = value; }
        }

        private string _playFile;
        public string PlayFile
        {
            get { return _playFile; }
            set { _playFile = value; }
        }

        /// <summary>
        /// This property is excluded from XML serialization, so only the three properties are
        /// written there. Each get builds a new array from them.
        /// </summary>
        [XmlIgnore]
        public byte[] Buffer
        {
            get { return Read(); }
            set { Write(value); }
        }

        public DeviceBlockPlaylistFile()
        {
        }

        public void Factory()
        {
            PlayMask = 0;

            PlayDir = "";

            PlayFile = "";
        }

        private byte[] Read()
        {
            ByteList buf = new ByteList();

            buf.AddByte8(PlayMask);

            // Only the first byte of the converted directory is stored, and an empty directory is
            // written as 0.
            byte[] s1 = PlayDir.ToBufferEx();

            if (s1.Length > 0)
            {
                buf.AddByte8(s1[0]);
            }
            else
            {
                buf.AddByte8(0);
            }

            buf.AddString(PlayFile, PLAYFILE_SIZE);

            return buf.Buffer;
        }

        private void Write(byte[] buffer)
        {
            ByteList buf = new ByteList(buffer);

            PlayMask = buf.GetByte8();

            // The array has two bytes so that the directory byte is followed by a zero byte before
            // it is converted to a string.
            byte[] s1 = new byte[PLAYDIR_SIZE + 1];

            s1[0] = buf.GetByte8();

            PlayDir = Conv.BufferToString(s1, null);

            PlayFile = buf.GetString(PLAYFILE_SIZE, null);
        }
    }
}
