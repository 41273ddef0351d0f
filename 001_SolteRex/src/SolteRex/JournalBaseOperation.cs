/*
 * Three journal base operations; Unknow holds the default value 0.
 */
namespace SolteRex
{
	public enum JournalBaseOperation
	{
		Unknow,
		Read,
		Delete
	}
}
