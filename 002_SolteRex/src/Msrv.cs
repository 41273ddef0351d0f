/*
 * Lists the record banks and the operations on them, and gives each member a display text through
 * the EnumText attribute.
 */
namespace SolteRex
{
	public enum MsrvBankTyp
	{
		[EnumText ("События")] Event = 0,
		[EnumText ("Сервисные записи")] Log,
		[EnumText ("Координаты")] Gps,
		[EnumText ("Телеметрия")] Telemetry
	};

	public enum MsrvBankOper
	{
		/// <summary>
		/// The numbering starts at 1, so the operations take values 1 to 7, with GetRecordFrom at
		/// 7.
		/// </summary>
		[EnumText ("Чтение идентификатора последней записанной записи")] GetFirst = 1,
		[EnumText ("Чтение идентификатора первой записанной записи")] GetLast,
		[EnumText ("Чтение идентификатора доставленной записи")] GetDeliv,
		[EnumText ("Чтение записи")] GetRecord,
		[EnumText ("Установка идентификатор доставленной записи")] SetDeliv,
		[EnumText ("Чтение всех идентификаторов")] GetAll,
		[EnumText ("Чтение всех идентификаторов")] GetRecordFrom
	};
}
