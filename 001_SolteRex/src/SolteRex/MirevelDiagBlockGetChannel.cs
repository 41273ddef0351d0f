namespace SolteRex
{
	#region Using directives.
	using System;
	#endregion

	#region Чтение значения канала.
	///<summary>
	///Чтение значения канала.
	///</summary>
	public class MirevelDiagBlockGetChannel : MirevelDiagBlockBase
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
		public MirevelDiagBlockGetChannel (int idChannel)
			: base(MirevelDiagBlockTyp.ChannelGet)
		{
			_idChannel = idChannel;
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
			// The channel ID is sent as a single byte, so IDs above 255 are truncated.
			bufByteList.AddByte8((Byte)IdChannel);

			return bufByteList.Buffer;
		}
		
		///<summary>
		///Ответ.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		protected override bool Write (byte[] buffer)
		{
			var bufByteList = new ByteList(buffer);
			// The reply overwrites IdChannel with the channel the device echoes back, followed by
			// a float value. The buffer must hold both.
			IdChannel = bufByteList.GetByte8();
			Value = bufByteList.GetFloat();
			
			return true;
		}
		#endregion
	}
	#endregion
}
