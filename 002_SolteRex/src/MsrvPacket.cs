namespace SolteRex
{
	/**
	 * @brief Пакет данных MSRV
	 */
	public class MsrvPacket
	{
		/* Public --------------------------------------------------------- */
		public MsrvVersion Ver;					// Версия MSRV
		public MsrvTyp Typ;						// Тип MSRV
		public uint DestId;						// Адрес получателя
		public uint SourceId;					// Адрес отправителя
		public MsrvSubpacket Sp;				// Тип субпакета 
		/// <summary>
		/// Body without the random word, the subpacket byte and the trailing CRC, as cut out by
		/// CheckPacket.
		/// </summary>
		public byte[] Data;						// Тело субпакета
		public object sender;
	}
}
