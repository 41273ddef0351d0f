namespace SolteRex
{
	//Для отправки команды на беспроводное устройство
	public enum RadioSensorOpCode
	{
		/// <summary>
		/// LiviSearch needs its explicit 1: after TalraliaSearch = -1 it would otherwise be 0, the
		/// same as SensorSearch.
		/// </summary>
		SensorSearch = 0, //Команда запуск поиска беспроводной сиренны, выбранного устройства
		SensorDelete = 5, //Удаление

		//Только для Риэлты
		TalraliaSearch = -1, //Устройство "Риэлта" 
		//Только для "Ливи"
		LiviSearch = 1, //Устройство "Ливи" - Запуск поиска извещателя 
		/// <summary>
		/// Numbered after LiviSearch, so LiviDelete is 2 and LiviBind 3; SensorDelete stays 5.
		/// </summary>
		LiviDelete, //- Удалить выбранное устройство
		LiviBind, //- Обновление настроек сенсоров без привязки охосы
		SensorBind = 6,
	}
}
