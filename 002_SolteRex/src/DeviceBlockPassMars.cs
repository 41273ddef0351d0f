/*
 * Keeps the password padded with spaces to exactly eight characters and emits it as an eight-byte
 * field with no version byte in front.
 */
using System;

namespace SolteRex
{
	/// <summary>
	/// Device access password
	/// </summary>
	public class DeviceBlockPassMars : DeviceBlockBase
	{
		/// <summary>
		/// Password size
		/// </summary>
		private const int PASS_SIZE = 8;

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
				// Unlike DeviceBlockPass, a value of exactly PASS_SIZE characters is accepted, and
				// only longer values are ignored. For example, "12" becomes "12" plus six spaces.
				if (value.Length <= PASS_SIZE)
				{
					string pass = value;

					for (int i = value.Length; i < PASS_SIZE; i++)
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
		public DeviceBlockPassMars() : base(DeviceBlockBaseTyp.PassMars)
		{
		}

		protected override void OnFactory()
		{
			Pass = PASS_DEFAULT;
		}

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			byte[] bufferPass = _pass.ToBufferEx();
			// Emits the first PASS_SIZE bytes of the converted string, so the conversion must
			// yield at least that many bytes.
			for (int i = 0; i < PASS_SIZE; i++)
			{
				bl.AddByte8(bufferPass[i]);
			}

			return bl.Buffer;
		}

		protected override bool OnWrite(byte[] buffer)
		{
			return true;
		}
	}
}
