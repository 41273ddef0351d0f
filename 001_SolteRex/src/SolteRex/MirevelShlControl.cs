using System.Windows.Controls;
using System.Windows;

namespace SolteRex
{
	//Аттрибуты шлейфа
	public enum MirevelShlAttribL
	{
		/// <summary>
		/// Quick is 0 and Sched 7; in the policy enum, TwoSmoke is 0 and One 3.
		/// </summary>
		Quick, //Быстрый
		Pause, //С задержкой
		Auto, //Автовзятие
		Always, //Круглосуточный
		Invert, //Инверсный
		Quiet, //Бесшумный
		Night, //Режим ночь
		Sched		
	}

	//Политики шлейфов
	public enum MirevelShlPolicyL
	{
		TwoSmoke,
		OneSmoke,
		TwoHot,
		One
	}

}
