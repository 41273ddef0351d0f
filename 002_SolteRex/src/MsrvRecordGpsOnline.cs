/*
 * Uses the GPS record layout unchanged and only replaces the record type given by the base
 * constructor with GpsOnline.
 */
namespace SolteRex
{
    class MsrvRecordGpsOnline : MsrvRecordGps
    {
        public MsrvRecordGpsOnline()
        {
            Typ = MsrvRecordTyp.GpsOnline;
        }
    }
}
