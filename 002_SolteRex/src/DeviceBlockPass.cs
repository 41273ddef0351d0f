/*
 * Keeps the device password as a space-padded string and serializes it after the version byte into
 * a nine-byte field. Pass trims the padding when read, while PassWithSpaces returns it as stored.
 */
using System;
using System.Text;

namespace SolteRex
{
	/// <summary>
	/// Device access password
	/// </summary>
	public class DeviceBlockPass : DeviceBlockBase
	{
		/// <summary>
		/// Password size
		/// </summary>
		private const int PASS_SIZE = 9;

		/// <summary>
		/// Default password
		/// </summary>
		public const string PASS_DEFAULT = "11111   ";

		/// <summary>
		/// Password
		/// </summary>
		private string _pass;

		/// <summary>
		/// Password
		/// </summary>
		public string Pass
		{
			get { return _pass.TrimEnd(); }
			set 
			{ 
				// Only values shorter than PASS_SIZE are accepted; a longer value is ignored and
				// the previous password stays. The loop pads to PASS_SIZE - 1 characters, so "123"
				// becomes "123" plus five spaces, 8 characters in all.
				if (value.Length < PASS_SIZE)
				{
					string pass = value;

					for (int i = value.Length; i + 1 < PASS_SIZE; i++)
					{
						pass += " ";
					}

					_pass = pass;
				}
			}
		}

        public string PassWithSpaces
        {
            get { return _pass; }
        }

		/// <summary>
		/// Базовый тип
		/// </summary>
		public DeviceBlockPass() : base(DeviceBlockBaseTyp.Pass)
		{
		}

		protected override void OnFactory()
		{
			Pass = PASS_DEFAULT;
		}

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(Version);
			bl.AddString(_pass, PASS_SIZE);

			return bl.Buffer;
		}

		protected override bool OnWrite(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);

			Version = bl.GetByte8();
			Pass = bl.GetString(PASS_SIZE, null);

			return true;
		}
	}
}
