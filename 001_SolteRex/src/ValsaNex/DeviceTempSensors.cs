/*
 * Declares an operation-kind enum and a delegate for sensor add/delete notifications.
 */
namespace ValsaNex
{
    public delegate void TempSensorHandler(TempSensorOperation oper, object data);
    public enum TempSensorOperation { Unknow, Add, Delete };
}
