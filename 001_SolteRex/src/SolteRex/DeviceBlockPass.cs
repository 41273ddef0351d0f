/*
 * Stores a device password as a space-padded string and serializes it after a version byte;
 * parsing feeds the read text back through the same padding setter.
 */
namespace SolteRex
{
    public class DeviceBlockPass : DeviceBlockBase
    {
        private const int PASS_SIZE = 9;

        public const string PASS_DEFAULT = "11111   ";

        private string _pass;

        public string Pass
        {
            get { return _pass.TrimEnd(); }
            set
            {
                // A value of 9 or more characters is ignored, and the previous password is kept.
                if (value.Length >= PASS_SIZE)
                {
                    return;
                }

                string s1 = value;
                // Pads with spaces to PASS_SIZE - 1 characters. For example, "123" gets five
                // spaces and becomes 8 characters long. The getter trims the spaces off again.
                for (int N = value.Length; N + 1 < PASS_SIZE; N++)
                {
                    s1 += " ";
                }

                _pass = s1;
            }
        }

        public string PassWithSpaces
        {
            get { return _pass; }
        }

        public DeviceBlockPass()
            : base(DeviceBlockBaseTyp.Pass)
        {
        }

        protected override void OnFactory()
        {
            Pass = PASS_DEFAULT;
        }

        protected override byte[] OnRead()
        {
            ByteList buf = new ByteList();

            buf.AddByte8(Version);

            buf.AddString(this._pass, PASS_SIZE);

            return buf.Buffer;
        }

        protected override bool OnWrite(byte[] buffer)
        {
            ByteList buf = new ByteList(buffer);

            Version = buf.GetByte8();

            // Because this goes through the setter, the read text is padded to 8 characters, or
            // dropped if it has 9 or more.
            Pass = buf.GetString(PASS_SIZE, null);

            return true;
        }
    }
}
