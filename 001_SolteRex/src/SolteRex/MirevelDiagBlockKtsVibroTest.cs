namespace SolteRex
{
	#region Using directives.
	using System;
	#endregion

	#region Тестирование Вибратора в КТС.
	///<summary>
	///Тестирование Вибратора в КТС.
	///</summary>
	public class MirevelDiagBlockKtsVibroTest : MirevelDiagBlockBase
	{
		#region
		///<summary>
		///Мощность.
		///</summary>
		private UInt32 _vibroPower;
		#endregion

		#region
		///<summary>
		///Конструктор.
		///</summary>
		public MirevelDiagBlockKtsVibroTest (UInt32 vibroPower)
			: base(MirevelDiagBlockTyp.TestVibro)
		{
			_vibroPower = vibroPower;
		}
		#endregion

		#region Методы.
		///<summary>
		///Отправка пакета.
		///</summary>
		///<returns>Буфер.</returns>
		protected override byte[] Read ()
		{
			var bufByteList = new ByteList();
			// Power is sent as 16-bit little-endian, so values above 65535 are truncated.
			bufByteList.AddByte16((UInt16)_vibroPower, Endianess.Little);

			return bufByteList.Buffer;
		}
		
		///<summary>
		///Ответ.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		protected override bool Write (byte[] buffer)
		{
			// The reply is not checked. Any response counts as success.
			return true;
		}
		#endregion
	}
	#endregion
}
