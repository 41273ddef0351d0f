namespace SolteRex
{
	#region Using directives.
	#endregion

	#region Подъем трубки.
	///<summary>
	///Подъем трубки.
	///</summary>
	public class MirevelDiagBlockTelecomHungUp : MirevelDiagBlockBase
	{
		#region
		///<summary>
		///Конструктор.
		///</summary>
		public MirevelDiagBlockTelecomHungUp ()
			: base(MirevelDiagBlockTyp.TelecomHungUp)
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
