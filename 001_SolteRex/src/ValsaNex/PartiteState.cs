/*
 * Seven partite states; Unknow is 0 and On is 2.
 */
namespace ValsaNex
{
	public enum PartiteState
	{
		Unknow,
		Off,
		On,
		Fault,
		Alarm,
		Warning,
		Fire
	}
}
