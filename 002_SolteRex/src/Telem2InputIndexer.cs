/*
 * Translates telemetry input identifiers, each a group byte plus a channel byte, into display
 * names and back. GetNameByIndexes walks a fixed chain of checks for power, digital, universal,
 * LLS and thermo inputs. It looks up CAN and CAN log names in the MirevelCanData and
 * MirevelCanlogData enums through Attributes.ToText. GetIndexesByName reverses that mapping by
 * exact string comparison. An instance stores one pair plus an Input number, and GetName resolves
 * only the pair.
 */
using System;

namespace SolteRex
{
    public class Telem2InputIndexer
    {
        private byte _groupId;

        public byte GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }

        private byte _channelId;

        public byte ChannelId
        {
            get { return _channelId; }
            set { _channelId = value; }
        }

        private int _input;

        public int Input
        {
            get { return _input; }
            set { _input = value; }
        }

        static Telem2InputIndexer()
        {
        }

        public Telem2InputIndexer()
        {
            this.GroupId = 0;
            this.ChannelId = 0;
            this.Input = 0;
        }

        /// <summary>
        /// The index argument is stored as ChannelId.
        /// </summary>
        public Telem2InputIndexer(byte group, byte index, int input)
        {
            this.GroupId = group;
            this.ChannelId = index;
            this.Input = input;
        }

        public string GetName()
        {
			return GetNameByIndexes(this.GroupId, this.ChannelId);
        }

		static public string GetNameByIndexes(byte group, byte index)
		{
            // The pair 0/0 gets a label of its own, and GetIndexesByName falls back to this same
            // pair when it does not recognise a name.
            if (group == 0 && index == (int)0)
            {
                return "Не используется";
            }

            //POWER 1
            if (group == 1 && index == 0)
            {
                return "Основной источник питания";
            }

            // The second power entry uses channel 2, not 0, and GetIndexesByName returns the same
            // 2/2 pair for it.
            if (group == 2 && index == 2)
            {
                return "Резервный источник питания";
            }
             

			//INPUT 102
			if (group == 102 && index == (int)0) {
				return "Цифровой вход 1";
			}
 
			if (group == 102 && index == (int)1) {
				return "Цифровой вход 2";
			}

			if (group == 102 && index == (int)2) {
				return "Цифровой вход 3";
			}

			if (group == 102 && index == (int)3) {
				return "Цифровой вход 4";
			}

			if (group == 102 && index == (int)4) {
				return "Цифровой вход 5";
			}

			//ADC 101
			if (group == 101 && index == 5) {
				// Universal inputs continue the channel numbering after the digital ones: channels
				// 5–9 in group 101 map to inputs 1–5, so channel 7 gives input 3.
				return "Универсальный вход 1";
			}
 
			if (group == 101 && index == 6) {
				return "Универсальный вход 2";
			}

			if (group == 101 && index == 7) {
				return "Универсальный вход 3";
			}

			if (group == 101 && index == 8) {
				return "Универсальный вход 4";
			}

			if (group == 101 && index == 9) {
				return "Универсальный вход 5";
			}

            //CANLOG 103
            if (group == 103)
            {
                // Matches the channel against each enum member's numeric value, skipping the
                // end-of-list marker. Because index is a byte, only members valued 0–255 can ever
                // match. A group 103 pair with no matching member falls through to the later
                // checks and ends with an empty string.
                foreach (MirevelCanlogData item in Enum.GetValues(typeof(MirevelCanlogData)))
                {
                    if (item != MirevelCanlogData.CANLOG_END_OF_LIST && index == (int)item)
                    {
                        return Attributes.ToText(item);
                    }
                }
            }

            //CAN 105
            if (group == 105)
            {
                foreach (MirevelCanData item in Enum.GetValues(typeof(MirevelCanData)))
                {
                    if (item != MirevelCanData.CAN_END_OF_LIST && index == (int)item)
                    {
                        return Attributes.ToText(item);
                    }
                }
            }

            //LLS 106

            if (group == 106 && index == 0)
            {
                // LLS channels 0–5 alternate between fuel level and temperature. The sensor number
                // is channel / 2 + 1, even channels give the level and odd channels the
                // temperature, so channel 3 is the temperature of sensor 2.
                return "LLS датчик 1 - уровень топлива";
            }

            if (group == 106 && index == 1)
            {
                return "LLS датчик 1 - температура";
            }

            if (group == 106 && index == 2)
            {
                return "LLS датчик 2 - уровень топлива";
            }

            if (group == 106 && index == 3)
            {
                return "LLS датчик 2 - температура";
            }

            if (group == 106 && index == 4)
            {
                return "LLS датчик 3 - уровень топлива";
            }

            if (group == 106 && index == 5)
            {
                return "LLS датчик 3 - температура";
            }

            //TERM 30
            if (group == 30 && index == 0)
            {
                return "Термодатчик 1";
            }

            if (group == 30 && index == 1)
            {
                return "Термодатчик 2";
            }

            if (group == 30 && index == 2)
            {
                return "Термодатчик 3";
            }

            if (group == 30 && index == 3)
            {
                return "Термодатчик 4";
            }

			// Returns an empty string for any pair not matched above, for example group 102
			// channel 5 or group 30 channel 4.
			return "";
		}

        /// <summary>
        /// Compares name with ==, so matching is exact and case-sensitive. The fixed names are
        /// tried first, and only then are both enums scanned. Every path returns true; an unknown
        /// name leaves group and index at 0, the same pair that GetNameByIndexes treats as not
        /// used.
        /// </summary>
        static public bool GetIndexesByName(string name, ref byte group, ref byte index)
        {
			if (name == "Основной источник питания") {
					group = 1;
					index = 0;
                    return true;
			}

			if (name == "Резервный источник питания") {
					group = 2;
					index = 2;
                    return true;
			}

			//INPUT 102
			if (name == "Цифровой вход 1") {
					group = 102;
					index = (int)0;
                    return true;
			}

			if (name == "Цифровой вход 2") {
					group = 102;
					index = (int)1;
                    return true;
			}

			if (name == "Цифровой вход 3") {
					group = 102;
					index = (int)2;
                    return true;
			}

			if (name == "Цифровой вход 4") {
					group = 102;
					index = (int)3;
                    return true;
			}

			if (name == "Цифровой вход 5") {
					group = 102;
					index = (int)4;
                    return true;
			}

			//ADC 101
			if (name == "Универсальный вход 1") {
					group = 101;
					index = 5;	
                    return true;
			}

			if (name == "Универсальный вход 2") {
					group = 101;
					index = 6;
                    return true;
			}

			if (name == "Универсальный вход 3") {
					group = 101;
					index = 7;
                    return true;
			}

			if (name == "Универсальный вход 4") {
					group = 101;
					index = 8;
                    return true;
			}

			if (name == "Универсальный вход 5") {
					group = 101;
					index = 9;
                    return true;
			}

			//LLS 106
			if (name == "LLS датчик 1 - уровень топлива") {
					group = 106;
					index = 0;
                    return true;
			}

			if (name == "LLS датчик 1 - температура") {
					group = 106;
					index = 1;
                    return true;
			}

			if (name == "LLS датчик 2 - уровень топлива") {
					group = 106;
					index = 2;
                    return true;
			}

			if (name == "LLS датчик 2 - температура") {
					group = 106;
					index = 3;
                    return true;
			}

			if (name == "LLS датчик 3 - уровень топлива") {
					group = 106;
					index = 4;
                    return true;
			}

			if (name == "LLS датчик 3 - температура") {
					group = 106;
					index = 5;
                    return true;
			}

			//TERM 30
			if (name == "Термодатчик 1") {
					group = 30;
					index = 0;
					return true;
			}

			if (name == "Термодатчик 2") {
					group = 30;
					index = 1;
					return true;
			}

			if (name == "Термодатчик 3") {
					group = 30;
					index = 2;
                    return true;
			}

			if (name == "Термодатчик 4") {
					group = 30;
					index = 3;
                    return true;
			}

			// Resets both outputs, so a name found in neither enum leaves 0/0 rather than the
			// caller's previous values.
			group = 0;
			index = 0;

			//CAN 105
			foreach (MirevelCanData item in Enum.GetValues(typeof(MirevelCanData))) {
					// The (byte) cast keeps only the low eight bits of the enum value, so a member
					// valued 256 would be stored as 0.
					if (item != MirevelCanData.CAN_END_OF_LIST && name == Attributes.ToText(item))
                    {
						group = 105;
						index = (byte)(int)item;
						break;
					}
			}

			//CANLOG 103
			foreach (MirevelCanlogData item in Enum.GetValues(typeof(MirevelCanlogData))) {
					// This scan runs even after a CAN match, so a text found in both enums ends
					// with group 103 and the CAN log member's value.
					if (item != MirevelCanlogData.CANLOG_END_OF_LIST && name == Attributes.ToText(item)) {
						group = 103;
						index = (byte)(int)item;
						break;
					}
			}

            return true;
        }
    }
}
