using System;

namespace SolteRex
{
    /// <summary>
    /// A date and time packed into 32 bits, with milliseconds kept separately. The bits, from low
    /// to high, are: year 0-5, month 6-9, day 10-14, hour 15-19, minute 20-25, second 26-31.
    /// </summary>
    public class TimePacked
    {
        public int _year;
        public int _month;
        public int _day;
        public int _hour;
        public int _min;
        public int _sec;
        public int _msec;

        public int Year { get { return _year; } }
        public int Month { get { return _month; } }
        public int Day { get { return _day; } }
        public int Hour { get { return _hour; } }
        public int Min { get { return _min; } }
        public int Sec { get { return _sec; } }
        public int MSec
        {
            get
            {
                return _msec;
            }
            set
            {
                // Out-of-range milliseconds become 0 rather than being clamped.
                if (value < 0 || value > 999)
                    _msec = 0;
                else
                    _msec = value;
            }
        }
        public UInt32 Data32
        {
            get
            {
                // Milliseconds are not part of the 32-bit value, so a round trip through Data32
                // loses them.
                return Pack(_year, _month, _day, _hour, _min, _sec);
            }
            set
            {
                // The setter unpacks and validates but does not reset anything beyond what Unpack
                // sets. In particular, milliseconds become 0.
                Unpack(value);
            }
        }

        // Bit packed format Data32
        // Seconds: 0-59
        // Minutes: 0-59
        // Hour:    0-23
        // Day:    1-31
        // Month:   1-12
        // Year:    0-63 (2000-2063)
        // -----------------
        // Validate: invalid values replaced by defaults. Pack: Year>2000 convert to 0-63

        public TimePacked(UInt32 value)
        {
            Unpack(value);
            Validate();
        }

        public TimePacked(UInt32 value, int msec)
        {
            Unpack(value);
            MSec = msec;
        }
        public TimePacked(int year, int month, int day, int hour, int min, int sec, int msec)
        {
            _year = year;
            _month = month;
            _day = day;
            _hour = hour;
            _min = min;
            _sec = sec;
            _msec = msec;
            Validate();
        }

        private void Validate()
        {
            // защита от неправильных значений
            if (_year < 0) _year = 0;  // обрезки нет
            // Month 0 and day 0 pass validation here. ToDateTime turns them into 1.
            if (_month < 0 || _month > 12) _month = 1;
            if (_day < 0 || _day > 31) _day = 1;
            if (_hour < 0 || _hour > 23) _hour = 0;
            if (_min < 0 || _min > 59) _min = 0;
            if (_sec < 0 || _sec > 59) _sec = 0;
            if (_msec < 0 || _msec > 999) _msec = 0;
        }

        /// <summary>
        /// Example: 2021-03-15 10:30:45 gives year 21, and the bytes are b0=213, b1=60, b2=229,
        /// b3=181. Fields that straddle bytes are split with shifts, for example month's low 2 bits
        /// go in b0 and its high 2 bits in b1.
        /// </summary>
        private UInt32 Pack(int year, int month, int day, int hour, int min, int sec)
        {
            //проверем откуда вызвали: из графического интерфейса или из коммуникации с устройством
            //получаем данные от устройства - год 6 бит находиться в диапазоне 0-63 
            //получаем данные из графического интерфейса - год 10 бит находиться в диапазоне диапазоне 0-1023
            //все равно оставляем 6 битов (не будем учитывать в 7 битах '64' - так как нет еще таких устройств)
            if (year > 2000)   // если в расчетах попадет год больше 2000 то обрезать до 0-63
                year = year - 2000;
            // Masks keep each field inside its bit width, so an out-of-range value cannot spill
            // into the next field. A year of 64 or more wraps.
            year = year & 63;  // обрезка
            month = month & 15;
            day = day & 31;
            hour = hour & 31;
            min = min & 63;
            sec = sec & 63;

            byte b0 = (byte)((year) | (month << 6));
            byte b1 = (byte)((month >> 2) | (day << 2) | (hour << 7));
            byte b2 = (byte)((hour >> 1) | (min << 4));
            byte b3 = (byte)((min >> 4) | (sec << 2));
            // Addition works here because the four shifted bytes never overlap.
            return (UInt32)(b0 + (b1 << 8) + (b2 << 16) + (b3 << 24));
        }

        private void Unpack(UInt32 value)
        {
            byte b0 = (byte)value;
            byte b1 = (byte)(value >> 8);
            byte b2 = (byte)(value >> 16);
            byte b3 = (byte)(value >> 24);

            _year = (b0 & 63);
            // Month can decode as 13-15 from 4 bits. Validate then resets it to 1.
            _month = (b0 >> 6) | ((b1 & 3) << 2);
            _day = (b1 >> 2) & 31;
            _hour = (b1 >> 7) | ((b2 & 15) << 1);
            _min = (b2 >> 4) | ((b3 & 3) << 4);
            _sec = (b3 >> 2);
            _msec = 0;

            // защита от неправильных значений
            Validate();
        }

        public DateTime ToDateTime()
        {
            if (_month == 0) _month = 1;
            if (_day == 0) _day = 1;
            // Adds 2000 when the year is the 0-63 offset decoded from packed data; a larger year is
            // taken as a full calendar year.
            // DateTime throws for day values the month does not have, for example day 31 in month
            // 2.
            return new DateTime(_year > 63 ? _year : _year + 2000, _month, _day, _hour, _min, _sec, _msec);
        }

        public static DateTime ToDateTime(UInt32 value)
        {
            TimePacked tp = new TimePacked(value);
            return tp.ToDateTime();
        }

        public static TimePacked FromDateTime(DateTime dt)
        {
            return new TimePacked(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        public static TimePacked Now()
        {
            return FromDateTime(DateTime.Now);
        }

        /// <summary>
        /// The four bytes are read little-endian. The result is null when the buffer holds fewer
        /// than 4 bytes from offset.
        /// </summary>
        public static TimePacked Extract(byte[] buffer, int offset)
        {
            if (offset + 4 <= buffer.Length)
            {
                return new TimePacked(Mem.GetByte32(buffer, offset, Endianess.Little));
            }
            return null;
        }

        /// <summary>
        /// The milliseconds follow the packed value as a big-endian 16-bit number. The result is
        /// null if those 2 bytes are missing, even when the time itself could be read. Values above
        /// 999 become 0.
        /// </summary>
        public static TimePacked ExtractWithMs(byte[] buffer, int offset)
        {
            TimePacked tp = Extract(buffer, offset);
            if (tp != null && offset + 6 <= buffer.Length)
            {
                UInt32 value = Mem.GetByte16(buffer, offset + 4, Endianess.Big);
                tp.MSec = (int)value;
                return tp;
            }
            return null;
        }
    }
}
