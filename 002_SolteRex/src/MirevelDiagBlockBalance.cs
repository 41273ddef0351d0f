/*
 * Parses a two-channel balance diagnostic reply and turns the two stored 8-byte digit fields into
 * phone-number strings when read.
 */
using SolteRex;

namespace SolteRex {
    public class MirevelDiagBlockBalance : MirevelDiagBlockBase {
        /// <summary>
        /// Eight bytes hold up to sixteen decimal digits, two per byte.
        /// </summary>
        private const int NUMBER_SIZE_IN_BYTES = 8;

        private byte _detect_1;
        private float _value_1;
        private float _minValue_1;
        private byte _detect_2;
        private float _value_2;
        private float _minValue_2;
        private byte[] _selfNumber_1;
        private byte[] _selfNumber_2;
        
        public byte Detect_1 {
            get { return _detect_1; }
            set { _detect_1 = value; }
        }

        public float Value_1 {
            get { return _value_1; }
            set { _value_1 = value; }
        }

        public float MinValue_1 {
            get { return _minValue_1; }
            set { _minValue_1 = value; }
        }

        public byte Detect_2 {
            get { return _detect_2; }
            set { _detect_2 = value; }
        }

        public float Value_2 {
            get { return _value_2; }
            set { _value_2 = value; }
        }

        public float MinValue_2 {
            get { return _minValue_2; }
            set { _minValue_2 = value; }
        }
        public string SelfNumber_1 {
            get { return ConvertTetradesToTelephoneNumber(_selfNumber_1); }
        }
        public string SelfNumber_2 {
            get { return ConvertTetradesToTelephoneNumber(_selfNumber_2); }
        }
        

        public MirevelDiagBlockBalance()
            : base(MirevelDiagBlockTyp.Balance) {
            // Zero-filled arrays decode as sixteen '0' digits until a reply arrives.
            _selfNumber_1 = new byte[NUMBER_SIZE_IN_BYTES];
            _selfNumber_2 = new byte[NUMBER_SIZE_IN_BYTES];
        }
        private string ConvertTetradesToTelephoneNumber(byte[] phoneInTetr) {
            // Returns empty text unless the array is exactly eight bytes long. Digits are taken
            // high nibble first, and decoding stops at the first nibble of 10 or more, such as a
            // 0xF filler. An 11-digit result gets '+' in front and a 10-digit result gets '+7';
            // any other length is returned unchanged. For example, 0x01,0x23,0x45,0x67,0x89,0xFF
            // gives '0123456789', ten digits, so the result is '+70123456789'.
            string phoneString = "";
            if (phoneInTetr.Length == NUMBER_SIZE_IN_BYTES) {
                for (int i = 0; i < NUMBER_SIZE_IN_BYTES; i++) {
                    int highTetrade = phoneInTetr[i] >> 4;
                    int lowTetrade = phoneInTetr[i] & 0xF;
                    if ((highTetrade < 0) || (highTetrade >= 10)) break;
                    phoneString += highTetrade.ToString();
                    if ((lowTetrade < 0) || (lowTetrade >= 10)) break;
                    phoneString += lowTetrade.ToString();
                }
                if (phoneString.Length >= 6) {
                    if (phoneString.Length == 11) {
                       phoneString = phoneString.Insert(0, "+");
                    }
                    else if (phoneString.Length == 10) {
                        phoneString = phoneString.Insert(0, "+7");
                    }
                }
            }
            return phoneString;
        }

        protected override byte[] Read() {
            return null;
        }

        protected override bool Write(byte[] buffer) {
            // Reply layout: a detect byte and two floats, a second detect byte and two floats,
            // then two 8-byte digit fields, 34 bytes in all.
            ByteList bl = new ByteList(buffer);
            Detect_1 = bl.GetByte8();
            Value_1 = bl.GetFloat();
            MinValue_1 = bl.GetFloat();
            Detect_2 = bl.GetByte8();
            Value_2 = bl.GetFloat();
            MinValue_2 = bl.GetFloat();
            _selfNumber_1 = bl.GetBuffer(NUMBER_SIZE_IN_BYTES);
            _selfNumber_2 = bl.GetBuffer(NUMBER_SIZE_IN_BYTES);
            return true;
        }
    }
}
