/*
 * Sensor operations with Unknow as 0, and a handler taking the operation plus untyped data.
 */
namespace SolteRex
{
	public enum TempSensorOperation
	{
		Unknow,
		Add,
		Delete
	}

	public delegate void TempSensorHandler(TempSensorOperation oper, object data);
}
