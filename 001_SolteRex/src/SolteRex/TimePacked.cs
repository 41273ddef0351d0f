/*
 * Represents a date and time that packs into 32 bits, from the low bit up: 6 bits of year offset,
 * 4 of month, 5 of day, 5 of hour, and 6 each of minute and second. Milliseconds sit beside the
 * packed value and never enter it. Decoding and construction run Validate, which replaces
 * out-of-range fields with fixed defaults. The Extract helpers read packed values from byte
 * buffers.
 */
using System;

namespace SolteRex
{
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

        public int MSec {
            get {
                return _msec;
            }
            set {
                // Out-of-range values become 0 rather than being clamped, so 1500 is stored as 0.
                if (value < 0 || value > 999) _msec = 0;
                else _msec = value;
            }
        }

        public uint Data32 {
            get {
                // Packs the current fields; milliseconds are dropped.
                return Pack(_year, _month, _day, _hour, _min, _sec);
            }
            set {
                Unpack(value);
            }
        }

        public TimePacked(uint value)
        {
            Unpack(value);
            Validate();
        }

        public TimePacked(uint value, int msec)
        {
            Unpack(value);
            this.MSec = msec;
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
            // The year has only a lower bound, so a full year such as 2024 is kept as is.
            if (_year < 0) _year = 0;
            if ((_month < 0) || (_month > 12)) _month = 1;
            if ((_day < 0) || (_day > 31)) _day = 1;
            if ((_hour < 0) || (_hour > 23)) _hour = 0;
            if ((_min < 0) || (_min > 59)) _min = 0;
            if ((_sec < 0) || (_sec > 59)) _sec = 0;
            if ((_msec < 0) || (_msec > 999)) _msec = 0;
        }

        private uint Pack(int year, int month, int day, int hour, int min, int sec)
        {
            // Years after 2000 are reduced by 2000, then each field is masked to its bit width, so
            // 2024 becomes 24.
            if (year > 2000) year -= 2000;
            year &= 0x3F;
            month &= 0x0F;
            day &= 0x1F;
            hour &= 0x1F;
            min &= 0x3F;
            sec &= 0x3F;

            // Fields straddle bytes: y holds the year and month's low 2 bits; m holds month's high
            // 2 bits, the day and hour's low bit; n holds the rest of the hour and minute's low 4
            // bits; s holds minute's high 2 bits and the seconds.
            byte y = (byte)((year) | (month << 6));
            byte m = (byte)((month >> 2) | (day << 2) | (hour << 7));
            byte n = (byte)((hour >> 1) | (min << 4));

            byte s = (byte)((min >> 4) | (sec << 2));

            // Example: 2024-03-15 10:30:45 gives y 0xD8, m 0x3C, n 0xE5 and s 0xB5, so d =
            // 0xB5E53CD8.
            uint d = (uint)y + ((uint)m << 8) + ((uint)n << 16) + ((uint)s << 24);
            return d;
        }

        private void Unpack(uint value)
        {
            byte y = (byte)(value);
            byte m = (byte)(value >> 8);
            byte n = (byte)(value >> 16);
            byte s = (byte)(value >> 24);
            _year = y & 0x3F;
            // Reassembles the split fields from the same bit positions Pack uses; 0xB5E53CD8
            // yields year 24, month 3, day 15, 10:30:45.
            _month = ((y >> 6) & 0x03) | ((m & 0x03) << 2);
            _day = (m >> 2) & 0x1F;
            _hour = ((m >> 7) & 0x01) | ((n & 0x0F) << 1);
            _min = ((n >> 4) & 0x0F) | ((s & 0x03) << 4);
            _sec = (s >> 2) & 0x3F;
            _msec = 0;
            // Decoded months 13-15, hours 24-31 and minutes or seconds 60-63 fit their bit widths
            // but are reset here.
            Validate();
        }

        public DateTime ToDateTime()
        {
            // Adds 2000 when the year is the 0-63 offset decoded from packed data; a larger year is
            // taken as a full calendar year.
            DateTime dt = new DateTime(_year > 63 ? _year : _year + 2000, _month, _day, _hour, _min, _sec, _msec);
            return dt;
        }

        public static DateTime ToDateTime(uint value)
        {
            TimePacked tp = new TimePacked(value);
            return tp.ToDateTime();
        }

        public static TimePacked FromDateTime(DateTime dt)
        {
            TimePacked tp = new TimePacked(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            return tp;
        }

        public static TimePacked Now()
        {
            return FromDateTime(DateTime.Now);
        }

        // Date&Time extration
        public static TimePacked Extract(byte[] buffer, int offset)
        {
            if (offset + 4 <= buffer.Length) {
                uint d = Mem.GetByte32(buffer, offset, Endianess.Little);
                TimePacked tp = new TimePacked(d);
                return tp;
            }

            return null;
        }

        // Date&Time&Ms extration
        public static TimePacked ExtractWithMs(byte[] buffer, int offset)
        {
            TimePacked tp = TimePacked.Extract(buffer, offset);
            // Requires 6 bytes from offset: the 4-byte little-endian date, then a big-endian
            // 16-bit millisecond count. With fewer than 6 it returns null.
            if (tp != null && offset + 4 + 2 <= buffer.Length) {
                uint ms = Mem.GetByte16(buffer, offset + 4, Endianess.Big);
                // The MSec setter turns a count above 999 into 0.
                tp.MSec = (int)ms;
                return tp;
            }

            return null;
        }
    }
}
