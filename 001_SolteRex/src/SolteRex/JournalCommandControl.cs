/*
 * Journal command kinds, plus a handler taking rs485Adr, the operation and untyped data.
 */
namespace SolteRex
{
	public enum JournalCommandControlOperation
	{
		Unknow,
		ReadJournal,
		DeleteJournal,
		ExportJournal
	}

	public delegate void JournalCommandControlHandler(int rs485Adr, JournalCommandControlOperation oper, object data);
}
