/*
 * Parses the Touch-key diagnostic record received from the device: two measurement times, a
 * polling mode, a new-key flag and a 64-bit key identifier. Read returns null, so this block is
 * only filled from incoming data.
 */
namespace SolteRex
{
	/// <summary> 
	/// Диагностика состояния Touch - ключа
	/// </summary>
	public class MirevelDiagBlockTouch : MirevelDiagBlockBase
	{
		#region Свойства
		/// <summary>
		/// Время измерения blockTime
		/// </summary>
		public ushort TimeBlock
		{
			get { return _timeBlock; }
			set { _timeBlock = value; }
		}
		/// <summary>
		/// Время измерения периода
		/// </summary>
		public ushort TimePeriod
		{
			get { return _timePeriod; }
			set { _timePeriod = value; }
		}
		/// <summary>
		/// Режим опроса начать/закончить
		/// </summary>
		public DiagModeTouch Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}
		/// <summary>
		/// Новый ключ добавлен 0=Нет,1=Да
		/// </summary>
		public byte IsNewKey
		{
			get { return _isNewKey; }
			set { _isNewKey = value; }
		}
		/// <summary>
		/// Ключ
		/// </summary>
		public DallasRomId Key
		{
			get { return _key; }
			set { _key = value; }
		}
		#endregion Свойства
		//////////////////////////////////////////////////////////////////////////////////		
		#region Методы
		public MirevelDiagBlockTouch() : base( MirevelDiagBlockTyp.Touch )
		{
			// The key object is created once and reused; Write overwrites its 64-bit value instead
			// of allocating a new one.
			_key = new DallasRomId();
		}
		protected override byte[] Read()
		{
			return null;
		}
		protected override bool Write(byte[] buffer)
		{
			ByteList bl = new ByteList(buffer);
			// Record layout is 2 + 2 + 1 + 1 + 8 = 16 bytes, with both times and the key read
			// little-endian.
			TimeBlock = bl.GetByte16(Endianess.Little);
			TimePeriod = bl.GetByte16(Endianess.Little);
			// The byte is cast straight to DiagModeTouch, so a value with no named member is
			// stored as-is.
			Mode = (DiagModeTouch)bl.GetByte8();
			IsNewKey = bl.GetByte8();
			Key.Value64 = bl.GetByte64(Endianess.Little);
			return true;
		}
		#endregion Методы

		private ushort _timeBlock;
		private ushort _timePeriod;
		private DiagModeTouch _mode;
		private byte _isNewKey;
		private DallasRomId _key;
	}
}
