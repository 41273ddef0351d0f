/*
 * Five partite kinds, Razdel through Caption, numbered 0 to 4.
 */
namespace ValsaNex
{
	public enum PartiteTyp
	{
		Razdel,
		Shl,
		Output,
		User,
		Caption
	}
}
