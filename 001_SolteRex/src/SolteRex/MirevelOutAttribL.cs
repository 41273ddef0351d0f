namespace SolteRex
{
	//Тактики работы выходов
	
	public enum MirevelOutAttribL
	{
		/// <summary>
		/// SirenOnExit is 0 and TechGas 8; values follow position, so reordering renumbers them.
		/// </summary>
		SirenOnExit, //Извещение сирены выхода на взят для режимного выхода
		SirenOnEntrance, //Извещение сирены вошел на взят для режимного входа
		SirenGuard, //Извещение сирена по предупреждению взятия
		SirenFire, //Извещение сирены ПОЖАР!
		SirenSuppress, //Оглушение (подавление) извещения
		SirenLink, //Сгружено на ПЦН, объект по каналу прямого доступа (через связь)
		TechTech,	//Оглушение (подавление) технологического извещения
		TechWater, //Затопление технологического извещения
		TechGas //Загазованность технологического извещения
	}
}
