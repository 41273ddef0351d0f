namespace SolteRex
{
	#region Using directives.
	#endregion

	#region Опускание трубки.
	///<summary>
	///Опускание трубки.
	///</summary>
	public class MirevelDiagBlockTelecomHungDown : MirevelDiagBlockBase
	{
		#region
		///<summary>
		///Конструктор.
		///</summary>
		public MirevelDiagBlockTelecomHungDown ()
			: base(MirevelDiagBlockTyp.TelecomHungDown)
		{
		}
		#endregion

		#region Методы.
		///<summary>
		///Отправка пакета.
		///</summary>
		///<returns>Буфер.</returns>
		protected override byte[] Read ()
		{
			// A null buffer means the command has no payload; only the block type is sent.
			return null;
		}
		
		///<summary>
		///Ответ.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		protected override bool Write (byte[] buffer)
		{
			// The reply is ignored. The command only triggers the line action.
			return true;
		}
		#endregion
	}
	#endregion
}
