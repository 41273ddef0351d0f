/*
 * Task kinds, each tagged with a Russian text through EnumTextAttribute.
 */
namespace SolteRex
{
	public enum TaskType
	{		
		[EnumTextAttribute("Обновление ПО")]
		FirmwareUpd, 
		[EnumTextAttribute("Очистка рабочих записей")]
		ClearJWork,
		[EnumTextAttribute("Очистка сервисных записей")]
		ClearJService, 
		[EnumTextAttribute("Запись конфигурации")]
		BaseAllWrite, 
		[EnumTextAttribute("Чтение конфигурации")]
		BaseAllRead,
		[EnumTextAttribute("Чтение версии ПО")]
		BaseVerRead, 
		[EnumTextAttribute("Очистка телеметрии")]
		ClearJTelem, 
		[EnumTextAttribute("Очистка координат")]
		ClearJCoord, 
		[EnumTextAttribute("Перезагрузить устройство")]
		DevReboot, 
		/// <summary>
		/// Unknown is last, so it takes value 9, not 0; a default TaskType is FirmwareUpd.
		/// </summary>
		[EnumTextAttribute("Не известный")]
		Unknown
	}
}
