/*
 * Holds tick values of type T, a double array of tick sizes and an untyped extra object.
 */
namespace SolteRex.Charting
{
	public interface ITicksInfo<T>
	{
		T[] Ticks { get; }
		double[] TickSizes { get; }
		object Info { get; }
	}
}
