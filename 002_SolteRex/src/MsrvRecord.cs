using System;

namespace SolteRex
{
	/// <summary>
	/// Subclasses define the byte layout; the Buffer property only forwards to GetBuffer and
	/// SetBuffer.
	/// </summary>
	abstract class MsrvRecord
	{
		/* Private --------------------------------------------------------- */
		MsrvRecordTyp _typ;

		/* Construct && Destruct ------------------------------------------ */
		/**
		 * @brief Конструктор
		 *
		 * @param typ Тип записи
		 */
		public MsrvRecord(MsrvRecordTyp typ)
		{
			_typ = typ;
		}
	
		/* Properties ----------------------------------------------------- */

		/**
		 * @brief Тип записи
		 */
		public MsrvRecordTyp Typ
		{
			get { return _typ; }
			set { _typ = value; }
		}
	
		/**
		 * @brief Буфер записи
		 */
		public byte[] Buffer
		{
			get { return GetBuffer(); }
			set { SetBuffer(value); }
		}

		/* Abstract Metods ------------------------------------------------ */
	
		/**
		 * @brief Чтение буфера из объекта
		 *
		 * @return Значение
		 */
		protected abstract byte[] GetBuffer();


		/**
		 * @brief Запись буфера в объект
		 *
		 * @param buffer Значение
		 */
		protected abstract void SetBuffer(byte[] buffer);
	}

	/**
	 * @brief запись информации Gps трека
	 */
	class MsrvRecordGpsTrackInfo
	{
		private byte _value;

		public byte Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Valid, Motion and Detect are bits 0, 1 and 2 of Value; each setter changes only its own
		/// bit.
		/// </summary>
		public bool Valid
		{
			get { return Conv.GetBit(Value, 0); }
			set { _value = Conv.SetBit(_value, 0, value); }
		}

		public bool Motion
		{
			get { return Conv.GetBit(Value, 1); }
			set { _value = Conv.SetBit(_value, 1, value); }
		}

		public bool Detect
		{
			get { return Conv.GetBit(Value, 2); }
			set { _value = Conv.SetBit(_value, 2, value); }
		}

	}
	
	/**
	 * @brief запись позиции Gps трека
	 */
	class MsrvRecordGpsTrackPos
	{
		private uint _x;
		private byte _info;

		/// <summary>
		/// 4 bytes of little-endian X plus 1 Info byte, which is the size GetBuffer produces.
		/// </summary>
		public const int TOTAL_SIZE = 5;

		public uint X
		{
			get { return _x; }
			set { _x = value; }
		}

		public byte Info
		{
			get { return _info; }
			set { _info = value; }
		}

		public byte[] Buffer
		{
			get { return GetBuffer(); }
			set { SetBuffer(value); }
		}
		
		private byte[] GetBuffer()
		{
			ByteList buffer = new ByteList();

			buffer.AddByte32(X, Endianess.Little);
			buffer.AddByte8(Info);
			 
			return buffer.Buffer;
		}

		private void SetBuffer(byte[] buffer)
		{
			// Fields are read in the same order GetBuffer writes them; the input must hold at
			// least TOTAL_SIZE bytes.
			ByteList dbuffer = new ByteList(buffer);

			X = dbuffer.GetByte32(Endianess.Little);
			Info = dbuffer.GetByte8();
		}


	}
}
