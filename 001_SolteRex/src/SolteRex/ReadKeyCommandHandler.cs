using System;

namespace SolteRex
{
	//Делегат вызывается при обработке кнопки записи ключей
	public delegate byte[] ReadKeyCommandHandler(object data, ref String strErr);
}
