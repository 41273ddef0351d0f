namespace SolteRex
{
	#region Using directives.
	using System;
	#endregion

	#region Записать значение в канал.
	///<summary>
	///Записать значение в канал.
	///</summary>
	public class MirevelDiagBlockSetChannel : MirevelDiagBlockBase
	{
		#region
		///<summary>
		///Канал.
		///</summary>
		private int _idChannel;

		///<summary>
		///Канал.
		///</summary>
		public int IdChannel { get { return _idChannel; } set { _idChannel = value; } }

		///<summary>
		///Значение.
		///</summary>
		private float _value;

		///<summary>
		///Значение.
		///</summary>
		public float Value { get { return _value; } set { _value = value; } }
		#endregion

		#region
		///<summary>
		///Конструктор.
		///</summary>
		public MirevelDiagBlockSetChannel (int idChannel, float value)
			: base(MirevelDiagBlockTyp.ChannelSet)
		{
			_idChannel = idChannel;
			_value = value;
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
			// Request layout: one byte for the channel, then the float value in ByteList's float
			// format.
			bufByteList.AddByte8((Byte)IdChannel);
			bufByteList.AddFloat(Value);

			return bufByteList.Buffer;
		}
		
		///<summary>
		///Ответ.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		protected override bool Write (byte[] buffer)
		{
			// The reply is ignored. Success only means an answer arrived.
			return true;
		}
		#endregion
	}
	#endregion
}
