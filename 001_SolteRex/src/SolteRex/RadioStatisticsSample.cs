/*
 * A sample pairs 66 log addresses with 66 signed RSSI readings, a valid-sensor count, and a local
 * timestamp set on creation. An hour record collects samples in an observable collection, between
 * bounds that callers must set.
 */
using System;
using System.Collections.ObjectModel;

namespace SolteRex
{
	public class RadioStatisticSample
	{
		#region Properties
		#region Prublic Fields
		public byte[] StatisticAdrLog;
		public sbyte[] StatisticRssi;
		public int SensorValid;
		public DateTime Dt;
		#endregion
		#endregion

		#region CTOR
		public RadioStatisticSample()
		{
			StatisticAdrLog = new byte[66];
			StatisticRssi = new sbyte[66];
			Dt = DateTime.Now;
		}
		#endregion
	}

	public class RadioStatisticHour
	{
		#region Prublic Fields
		public DateTime DtBeg;
		public DateTime DtEnd;
		public ObservableCollection<RadioStatisticSample> RadioStatColl;
		#endregion

		#region CTOR
		public RadioStatisticHour()
		{
			RadioStatColl = new ObservableCollection<RadioStatisticSample>();
		}
		#endregion
	}
}
