/*
 * Two link states: None is 0 and Present is 1.
 */
namespace ValsaNex
{
	public enum PartiteStateLink
	{
		None,
		Present	
	}
}
