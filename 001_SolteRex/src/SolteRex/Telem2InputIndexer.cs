/*
 * Names telemetry inputs identified by a group byte and a channel byte, and maps names back to
 * those pairs. GetNameByIndexes checks fixed pairs for power sources, digital and universal
 * inputs, LLS sensors and temperature sensors. For groups 103 and 105 it takes the text of the
 * MirevelCanlogData or MirevelCanData value equal to the channel; unmatched pairs yield an empty
 * string. GetIndexesByName is the reverse lookup, so both lists must hold the same pairs for a
 * name to round-trip. An instance holds a group, a channel and an input number, and names itself
 * through the static lookup.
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

        /// <summary>
        /// 0/0 is the pair GetNameByIndexes reports as unused.
        /// </summary>
        public Telem2InputIndexer()
        {
            GroupId = 0;
            ChannelId = 0;
            Input = 0;
        }

        /// <summary>
        /// The parameter named index is stored as ChannelId.
        /// </summary>
        public Telem2InputIndexer(byte group, byte index, int input)
        {
            GroupId = group;
            ChannelId = index;
            Input = input;
        }

        /// <summary>
        /// Only GroupId and ChannelId take part in naming; Input is ignored.
        /// </summary>
        public string GetName()
        {
            return GetNameByIndexes(GroupId, ChannelId);
        }

        /// <summary>
        /// Checks run in sequence, and the first matching pair returns its label. Power uses 1/0
        /// for the main source and 2/2 for the reserve.
        /// </summary>
        public static string GetNameByIndexes(byte group, byte index)
        {
            if (group == 0 && index == 0)
            {
                return "Не используется";
            }
            if( group == 1 && index == 0)
            {
                return "Основной источник питания";
            }
            if (group == 2 && index == 2)
            {
                return "Резервный источник питания";
            }
            // Digital inputs are group 102, channels 0–4, with channel 0 as input 1.
            if( group == 102 && index == 0)
            {
                return "Цифровой вход 1";
            }
            if (group == 102 && index == 1)
            {
                return "Цифровой вход 2";
            }
            if (group == 102 && index == 2)
            {
                return "Цифровой вход 3";
            }
            if (group == 102 && index == 3)
            {
                return "Цифровой вход 4";
            }
            if (group == 102 && index == 4)
            {
                return "Цифровой вход 5";
            }
            // Universal inputs are group 101 but start at channel 5, so channel 5 is input 1 and
            // channel 9 is input 5.
            if (group == 101 && index == 5)
            {
                return "Универсальный вход 1";
            }
            if (group == 101 && index == 6)
            {
                return "Универсальный вход 2";
            }
            if (group == 101 && index == 7)
            {
                return "Универсальный вход 3";
            }
            if (group == 101 && index == 8)
            {
                return "Универсальный вход 4";
            }
            if (group == 101 && index == 9)
            {
                return "Универсальный вход 5";
            }
            // The list-end marker is skipped so it never becomes a name. The channel is compared
            // with the enum's integer value.
            if (group == 103)
            {
                foreach (MirevelCanlogData value in Enum.GetValues(typeof(MirevelCanlogData)))
                {
                    if (value == MirevelCanlogData.CANLOG_END_OF_LIST)
                    {
                        continue;
                    }

                    if (index != (int)value)
                    {
                        continue;
                    }

                    // If no enum value matches, the loop ends and the later checks still run,
                    // which return an empty string for group 103.
                    return Attributes.ToText(value);
                }
            }
            // Same scheme for group 105 using MirevelCanData.
            if (group == 105)
            {
                foreach (MirevelCanData value in Enum.GetValues(typeof(MirevelCanData)))
                {
                    if (value == MirevelCanData.CAN_END_OF_LIST)
                        continue;

                    if (index != (int)value)
                        continue;

                    return Attributes.ToText(value);
                }
            }
            // Group 106 holds three LLS sensors with two channels each: even channels are fuel
            // level and odd channels are temperature. Channel 3 is therefore sensor 2 temperature.
            if (group == 106 && index == 0)
            {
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
            // Temperature sensors are group 30, channels 0–3.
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
            // An empty string means the pair has no known name.
            return "";
        }


        /// <summary>
        /// Assigns both ref arguments on every path and returns true whatever the name, so the
        /// result cannot show whether the name was known.
        /// </summary>
        public static bool GetIndexesByName( string name, ref byte group, ref byte index)
        {
            if( name == "Основной источник питания")
            {
                group = 1;
                index = 0;
            }
            else if (name == "Резервный источник питания")
            {
                group = 2;
                index = 2;
            }
            else if( name == "Цифровой вход 1")
            {
                group = 102;
                index = 0;
            }
            else if (name == "Цифровой вход 2")
            {
                group = 102;
                index = 1;
            }
            else if (name == "Цифровой вход 3")
            {
                group = 102;
                index = 2;
            }
            else if (name == "Цифровой вход 4")
            {
                group = 102;
                index = 3;
            }
            else if (name == "Цифровой вход 5")
            {
                group = 102;
                index = 4;
            }
            else if (name == "Универсальный вход 1")
            {
                group = 101;
                index = 5;
            }
            else if (name == "Универсальный вход 2")
            {
                group = 101;
                index = 6;
            }
            else if (name == "Универсальный вход 3")
            {
                group = 101;
                index = 7;
            }
            else if (name == "Универсальный вход 4")
            {
                group = 101;
                index = 8;
            }
            else if (name == "Универсальный вход 5")
            {
                group = 101;
                index = 9;
            }
            else if (name == "LLS датчик 1 - уровень топлива")
            {
                group = 106;
                index = 0;
            }
            else if (name == "LLS датчик 1 - температура")
            {
                group = 106;
                index = 1;
            }
            else if (name == "LLS датчик 2 - уровень топлива")
            {
                group = 106;
                index = 2;
            }
            else if (name == "LLS датчик 2 - температура")
            {
                group = 106;
                index = 3;
            }
            else if (name == "LLS датчик 3 - уровень топлива")
            {
                group = 106;
                index = 4;
            }
            else if (name == "LLS датчик 3 - температура")
            {
                group = 106;
                index = 5;
            }
            else if (name == "Термодатчик 1")
            {
                group = 30;
                index = 0;
            }
            else if (name == "Термодатчик 2")
            {
                group = 30;
                index = 1;
            }
            else if (name == "Термодатчик 3")
            {
                group = 30;
                index = 2;
            }
            else if (name == "Термодатчик 4")
            {
                group = 30;
                index = 3;
            }
            else
            {
                // Unknown names start from 0/0. This also covers the unused label, which has no
                // branch of its own.
                group = 0;
                index = 0;

                // Searches MirevelCanData texts first; a match sets group 105 and the enum value
                // as the channel.
                foreach (MirevelCanData can in Enum.GetValues(typeof(MirevelCanData)))
                {
                    if (can == MirevelCanData.CAN_END_OF_LIST)
                        continue;

                    if (name != Attributes.ToText(can))
                        continue;

                    group = 105;
                    index = (byte)can;
                    break;
                }

                // The MirevelCanlogData search runs afterwards. If a text appears in both enums,
                // this match overwrites the 105 pair with group 103.
                foreach (MirevelCanlogData canlog in Enum.GetValues(typeof(MirevelCanlogData)))
                {
                    if (canlog == MirevelCanlogData.CANLOG_END_OF_LIST)
                        continue;

                    if (name != Attributes.ToText(canlog))
                        continue;

                    group = 103;
                    index = (byte)canlog;
                    break;
                }
            }
            // Always true, even when the name matched nothing and 0/0 remains.
            return true;
        }
    }
}
