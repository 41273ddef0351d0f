namespace SolteRex
{
	//TYPЫ ОПЕРАЦИЙ ДЛЯ НЕЗАВИСИМОЙ НИТИ ВВОДА ВВОДА ВЫВОДА
	public enum DeviceBaseOperation : int
	{
		/// <summary>
		/// Values follow declaration order on an int base: Unknow is 0, SyncTime 41, RefreshZe 43.
		/// A member added anywhere but the end renumbers every member after it.
		/// </summary>
		Unknow,
		Read,
		Write,
		Restart,
		WriteLinkPass,
		RelayActivate,
		RelayDeactivate,
		RelayPulse,
		Factory,
		KeysSecretWriteStart, // Выполняется при старте режима редактировании секретных ключей
		KeysSecretWriteFinalize, // Выполняется при завершении редактирования секретных ключей
		RefreshSensors, // Обновить данные аналогово входа, датчика температуры, аккумулятора, аккумулятора резервного питания
		WriteRs485,
		Command,
		WriteRele,
		KtsVibroTest,
		WriteLogConfig,
        ReadSibAnalogIn,
        GuardOn,
        GuardOff,
        WriteSn,
        RefreshNets,
        /// <summary>
        /// A separate value, 22, not a variant of ReadSibAnalogIn, which is 17.
        /// </summary>
        ReadSibAnalogIn2,
        RefreshBalance, //Отобразить заряд баланса абонента
        RefreshStiSrv, //Refresh for "Сервисная информация"
        RefreshNavi, //Refresh navigation item
        RefreshRcd,
        RefreshPower,
        RefreshExDs18,
        RefreshIns, //Обновление номера входов
        RefreshOuts, //Обновление номера выходов
        RefreshLls, //Обновление номера LLS
        RefreshBluetooth,
        RefreshCan,
        RefreshCanlog,
        RefreshTamper,
        RefreshShl,
        RefreshTemp, //Температурные сенсоры
        AkbHoursGet, //Чтение наработки аккумулятора
        AkbHoursSet, //Запись наработки аккумулятора
        ReadTelemExDiag,
        SyncTime,
        RefreshVersion,
        RefreshZe //Реконфигурация зон Рацио
	}
}
