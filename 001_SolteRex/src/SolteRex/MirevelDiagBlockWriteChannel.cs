namespace SolteRex
{
	#region Using directives.
	using System;
	#endregion

	#region Запись значения в канал.
	///<summary>
	///Запись значения в канал.
	///</summary>
	public class MirevelDiagBlockWriteChannel : MirevelDiagBlockBase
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
		///Данные.
		///</summary>
		private byte[] _data;

		///<summary>
		///Данные.
		///</summary>
		public byte[] Data { get { return _data; } set { _data = value; } }
		#endregion

		#region
		///<summary>
		///Конструктор.
		///</summary>
		public MirevelDiagBlockWriteChannel (int idChannel, byte[] data)
			: base(MirevelDiagBlockTyp.ChannelWrite)
		{
			_idChannel = idChannel;
			_data = data;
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
			bufByteList.AddByte8((Byte)IdChannel);
			// The length prefix is 16-bit little-endian. Data must not be null, and anything
			// longer than 65535 bytes would truncate the prefix.
			bufByteList.AddByte16((UInt16)Data.Length, Endianess.Little);
			bufByteList.AddBuffer(Data);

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
