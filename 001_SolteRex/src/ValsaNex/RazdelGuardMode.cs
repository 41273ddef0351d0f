/*
 * Guard modes run from Off as 0 to OffGo as 3; Unknow is pinned at 10, outside that run.
 */
namespace ValsaNex
{
	public enum RazdelGuardMode
	{
		Off,
		On,
		OnGo,
		OffGo,
		Unknow = 10
	}
}
