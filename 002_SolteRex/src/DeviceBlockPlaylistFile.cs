/*
 * Converts one playlist entry to and from an 11-byte record: the mask byte, one byte for the
 * directory and nine bytes for the file name. Buffer builds or parses the record on each access.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace SolteRex
{
	public class DeviceBlockPlaylistFile
	{
		/// <summary>
		/// Общий размер структуры
		/// </summary>
		public const int TOTAL_SIZE = 1 + PLAYDIR_SIZE + PLAYFILE_SIZE;

		/// <summary>
		/// Размер поля PlayDir
		/// </summary>
		public const int PLAYDIR_SIZE = 1;

		/// <summary>
		/// Размер поля PlayFile
		/// </summary>
		public const int PLAYFILE_SIZE = 9;

		#region Переменные

		private byte _playMask;
		private string _playDir;
		private string _playFile;

		#endregion

		#region Свойства

		public byte PlayMask
		{
			get { return _playMask; }
			set { _playMask = value; }
		}

		public string PlayDir
		{
			get { return _playDir; }
			set { _playDir = value; }
		}

		public string PlayFile
		{
			get { return _playFile; }
			set { _playFile = value; }
		}

		[XmlIgnore]
		public byte[] Buffer
		{
			get { return Read(); }
			set { Write(value); }
		}

		#endregion

		#region Конструктор

		/// <summary>
		/// Does not call Factory, so PlayDir and PlayFile stay null until Factory or Write runs.
		/// </summary>
		public DeviceBlockPlaylistFile()
		{
		}

		public void Factory()
		{
			this.PlayMask = 0;
			this.PlayDir = "";
			this.PlayFile = "";
		}

		private byte[] Read()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(PlayMask);
			byte[] tmpPlayDir = PlayDir.ToBufferEx();

			// An empty directory is written as a zero byte, so the record keeps its fixed size.
			if (tmpPlayDir.Length > 0)
			{
				bl.AddByte8(tmpPlayDir[0]);
			}
			else
			{
				bl.AddByte8(0);
			}

			bl.AddString(PlayFile, PLAYFILE_SIZE);

			return bl.Buffer;
		}

		private void Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			PlayMask = bl.GetByte8();

			// The byte read from the buffer goes into a two-byte array whose second byte stays
			// zero before it is converted to a string.
			byte[] tmpPlayDir = new byte[] { 0, 0 };
			tmpPlayDir[0] = bl.GetByte8();
			PlayDir = Conv.BufferToString(tmpPlayDir, null);

			PlayFile = bl.GetString(PLAYFILE_SIZE, null);
		}

		#endregion
	}
}
