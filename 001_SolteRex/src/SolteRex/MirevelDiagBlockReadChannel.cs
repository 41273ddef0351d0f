namespace SolteRex
{
	#region Using directives.
	using System;
	#endregion

	#region Чтение значения из канала.
	///<summary>
	///Чтение значения из канала.
	///</summary>
	public class MirevelDiagBlockReadChannel : MirevelDiagBlockBase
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
		///Размер.
		///</summary>
		private int _size;

		///<summary>
		///Размер.
		///</summary>
		public int Size { get { return _size; } set { _size = value; } }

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
		public MirevelDiagBlockReadChannel (int idChannel, int size)
			: base(MirevelDiagBlockTyp.ChannelRead)
		{
			_idChannel = idChannel;
			_size = size;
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
			// Request layout: one byte for the channel, then the wanted size as 16-bit
			// little-endian.
			bufByteList.AddByte16((UInt16)Size, Endianess.Little);

			return bufByteList.Buffer;
		}
		
		///<summary>
		///Ответ.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		protected override bool Write (byte[] buffer)
		{
			var bufByteList = new ByteList(buffer);
			IdChannel = bufByteList.GetByte8();
			// Size is replaced by the length the device reports, and exactly that many bytes are
			// taken as Data.
			Size = bufByteList.GetByte16(Endianess.Little);
			Data = bufByteList.GetBuffer(Size);
			
			return true;
		}
		#endregion
	}
	#endregion
}
