namespace ValsaNex
{
	//Типы контекстного меню
	public enum PartiteContextMenuOperation
	{
		/// <summary>
		/// GuardOn is 0; values follow declaration order.
		/// </summary>
		GuardOn, //Постановка на охрану
		GuardOff, //Снятие с охраны
		OutputOn, //Включить выход
		OutputOff, //Выключить выход
		Delete, //Удалить запись
		TacticSiren, //Тактика для сирен
		TacticFault,  //Тактика для неисправностей
		TacticRemote, //Тактика дистанционного управления
		TacticLamp, //Тактика для ламп
		TacticFire, // Тактика для пожарки
		TacticTermostat, //Обогреватели
		TacticEmergencyChannel //По аварийному каналу связи
	}

	//Тип события с партитом
	public enum PartiteEventTyp
	{
		/// <summary>
		/// One value covers both directions; the delegate's only other data are the two ints.
		/// </summary>
		GuardOnOff,
		OutputOnOff,
		SetTactic,
		Save
	}

	public delegate void PartiteCallback(PartiteEventTyp typ, int number, int state);
}
