/*
 * Defines three telemetry filter records, each with an enable flag, float values and two parameter
 * bytes, and each packed to a fixed-length byte record. Getting Buffer packs the fields through
 * Read, and setting it unpacks them through Write. The XmlIgnore attribute keeps the raw bytes out
 * of XmlSerializer output, so only the typed properties are serialized. Factory disables a filter
 * and zeros its values.
 */
using System;

namespace SolteRex
{
    public class MirevelTelemFilterLevel
    {
        /// <summary>
        /// One enable byte, two 4-byte floats and two parameter bytes: 1 + 4 + 4 + 1 + 1 = 11. It
        /// must stay equal to what Read produces.
        /// </summary>
        public const int TOTAL_SIZE = 11;

        private MirevelTelemFlag _enable;
        private float _valueMin;
        private float _valueMax;
        private byte _param0;
        private byte _param1;

        public MirevelTelemFlag Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                _enable = value;
            }
        }
        public float ValueMin
        {
            get
            {
                return _valueMin;
            }
            set
            {
                _valueMin = value;
            }
        }
        public float ValueMax
        {
            get
            {
                return _valueMax;
            }
            set
            {
                _valueMax = value;
            }
        }
        public byte Param0
        {
            get
            {
                return _param0;
            }
            set
            {
                _param0 = value;
            }
        }
        public byte Param1
        {
            get
            {
                return _param1;
            }
            set
            {
                _param1 = value;
            }
        }
        /// <summary>
        /// Each get builds the record from the current fields, and each set overwrites all five
        /// fields from the given bytes.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get
            {
                return Read();
            }
            set
            {
                Write(value);
            }
        }

        public MirevelTelemFilterLevel()
        {
        }

        /// <summary>
        /// The reset state is Disable with all values zeroed; the time and delta filters follow the
        /// same pattern.
        /// </summary>
        public void Factory()
        {
            Enable = MirevelTelemFlag.Disable;
            ValueMin = 0;
            ValueMax = 0;
            Param0 = 0;
            Param1 = 0;
        }

        /// <summary>
        /// The field order defines the record, and Write must read in exactly this order.
        /// </summary>
        private byte[] Read()
        {
            ByteList lst = new ByteList();

            lst.AddByte8((byte)Enable); // 1

            lst.AddFloat(ValueMin); // 1 + 4 = 5

            lst.AddFloat(ValueMax); // 5 + 4 = 9

            lst.AddByte8(Param0); // 9 + 1 = 10

            lst.AddByte8(Param1); // 10 + 1 = 11

            return lst.Buffer; // 11 bytes
        }

        private void Write(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            // The cast keeps any byte value, including one with no named MirevelTelemFlag member.
            Enable = (MirevelTelemFlag)lst.GetByte8(); // 1

            ValueMin = lst.GetFloat(); // 1 + 4 = 5

            ValueMax = lst.GetFloat(); // 5 + 4 = 9

            Param0 = lst.GetByte8(); // 9 + 1 = 10

            Param1 = lst.GetByte8(); // 10 + 1 = 11
        }
    }

    public class MirevelTelemFilterTime
    {
        /// <summary>
        /// One enable byte, one 4-byte float and two parameter bytes: 1 + 4 + 1 + 1 = 7.
        /// </summary>
        public const int TOTAL_SIZE = 7;

        private MirevelTelemFlag _enable;
        private float _valueSec;
        private byte _param0;
        private byte _param1;

        public MirevelTelemFlag Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                _enable = value;
            }
        }
        public float ValueSec
        {
            get
            {
                return _valueSec;
            }
            set
            {
                _valueSec = value;
            }
        }
        public byte Param0
        {
            get
            {
                return _param0;
            }
            set
            {
                _param0 = value;
            }
        }
        public byte Param1
        {
            get
            {
                return _param1;
            }
            set
            {
                _param1 = value;
            }
        }
        /// <summary>
        /// Packs on get and unpacks on set, like the level filter, over a 7-byte record.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get
            {
                return Read();
            }
            set
            {
                Write(value);
            }
        }

        public MirevelTelemFilterTime()
        {
        }

        public void Factory()
        {
            Enable = MirevelTelemFlag.Disable;
            ValueSec = 0;
            Param0 = 0;
            Param1 = 0;
        }

        private byte[] Read()
        {
            ByteList lst = new ByteList();

            lst.AddByte8((byte)Enable); // 1

            lst.AddFloat(ValueSec); // 1 + 4 = 5

            lst.AddByte8(Param0); // 5 + 1 = 6

            lst.AddByte8(Param1); // 6 + 1 = 7

            return lst.Buffer; // 7 bytes
        }

        /// <summary>
        /// Reads the enable byte, ValueSec, then the two parameters, in the order Read writes them.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            Enable = (MirevelTelemFlag)lst.GetByte8(); // 1

            ValueSec = lst.GetFloat(); // 1 + 4 = 5

            Param0 = lst.GetByte8(); // 5 + 1 = 6

            Param1 = lst.GetByte8(); // 6 + 1 = 7
        }
    }

    public class MirevelTelemFilterDelta
    {
        /// <summary>
        /// The same size as the level filter, 1 + 4 + 4 + 1 + 1 = 11, with Value and TimeMin in
        /// place of the min/max pair.
        /// </summary>
        public const int TOTAL_SIZE = 11;

        private MirevelTelemFlag _enable;
        private float _value;
        private float _timeMin;
        private byte _param0;
        private byte _param1;

        public MirevelTelemFlag Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                _enable = value;
            }
        }
        public float Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
        public float TimeMin
        {
            get
            {
                return _timeMin;
            }
            set
            {
                _timeMin = value;
            }
        }
        public byte Param0
        {
            get
            {
                return _param0;
            }
            set
            {
                _param0 = value;
            }
        }
        public byte Param1
        {
            get
            {
                return _param1;
            }
            set
            {
                _param1 = value;
            }
        }
        /// <summary>
        /// Packs on get and unpacks on set, like the other two filter classes.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public byte[] Buffer
        {
            get
            {
                return Read();
            }
            set
            {
                Write(value);
            }
        }

        public MirevelTelemFilterDelta()
        {
        }

        public void Factory()
        {
            Enable = MirevelTelemFlag.Disable;
            Value = 0;
            TimeMin = 0;
            Param0 = 0;
            Param1 = 0;
        }

        private byte[] Read()
        {
            ByteList lst = new ByteList();

            lst.AddByte8((byte)Enable); // 1

            lst.AddFloat(Value); // 1 + 4 = 5

            lst.AddFloat(TimeMin); // 5 + 4 = 9

            lst.AddByte8(Param0); // 9 + 1 = 10

            lst.AddByte8(Param1); // 10 + 1 = 11

            return lst.Buffer; // 11 bytes
        }

        /// <summary>
        /// Reads the enable byte, Value, TimeMin, then the two parameters, in the order Read writes
        /// them.
        /// </summary>
        private void Write(byte[] buffer)
        {
            ByteList lst = new ByteList(buffer);

            Enable = (MirevelTelemFlag)lst.GetByte8(); // 1

            Value = lst.GetFloat(); // 1 + 4 = 5

            TimeMin = lst.GetFloat(); // 5 + 4 = 9

            Param0 = lst.GetByte8(); // 9 + 1 = 10

            Param1 = lst.GetByte8(); // 10 + 1 = 11
        }
    }
}
