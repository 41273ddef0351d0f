using System;


namespace SolteRex
{
	public static class Time
	{
		/// <summary>
		/// The current local time as text; the default is the time stamp of the log lines.
		/// </summary>
		public static string NowToStr(TimeStampFormat format = TimeStampFormat.DateTimeMsec)
		{
			return DateTime.Now.ToStringEx(format);
		}


		/// <summary>
		/// Formats: DateTimeMsec "dd.MM.yyyy HH:mm:ss.fff", DateTime "dd.MM.yyyy HH:mm:ss", Time
		/// "HH:mm:ss", Date "dd.MM.yyyy", TimeMSec "HH:mm:ss.fff", YYYYMMDD "yyyyMMdd", AsText
		/// "d MMMM yyyy HH:mm", Backup "yyyy-MM-dd_HH-mm-ss" (usable in file names),
		/// DdMmYyyyHhMmSs "dd/MM/yyyy HH:mm:ss" (slashes whatever the culture).
		/// </summary>
		public static string ToStringEx(this DateTime time, TimeStampFormat format)
		{
			switch (format)
			{
				case TimeStampFormat.DateTime:	{ return time.ToString("dd.MM.yyyy HH:mm:ss"); }
				case TimeStampFormat.Time:		{ return time.ToString("HH:mm:ss"); }
				case TimeStampFormat.Date:		{ return time.ToString("dd.MM.yyyy"); }
				case TimeStampFormat.TimeMSec:	{ return time.ToString("HH:mm:ss.fff"); }
				case TimeStampFormat.YYYYMMDD:	{ return time.ToString("yyyyMMdd"); }
				case TimeStampFormat.AsText:	{ return time.ToString("d MMMM yyyy HH:mm"); }
				case TimeStampFormat.Backup:	{ return time.ToString("yyyy-MM-dd_HH-mm-ss"); }
				case TimeStampFormat.DdMmYyyyHhMmSs:	{ return time.ToString(@"dd\/MM\/yyyy HH:mm:ss"); }
			}

			return time.ToString("dd.MM.yyyy HH:mm:ss.fff");
		}
	}
}
