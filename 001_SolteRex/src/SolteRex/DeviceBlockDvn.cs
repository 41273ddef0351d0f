using System;
using System.Xml.Serialization;

namespace SolteRex
{
	/// <summary>Блок данных типа Dvn - Device Block Main.
	/// <para></para>  Остальные блоки данных вкладываются в блок данных Dvn.
	/// </summary>
	public class DeviceBlockDvn : DeviceBlockBase
	{
		#region Поля...

		private MirevelProto _proto;
		private DeviceSerialConfig _serialConfig;
		private ushort _timeOut;
		private byte[] _reserved;
		private DeviceBlockTalralia _talralia;
		private DeviceBlockPstn _pstn;
        private DeviceBlockBolid _bolid;
        /// <summary>Astra.</summary>
        private DeviceBlockAstra _astra;
        /// <summary>Strelec.</summary>
        private DeviceBlockStrelec _strelec;
		#endregion

		#region Свойства...
		
		/// <summary>Заголовок.
		/// <para></para>  Версия протокола.
		/// </summary>
		public MirevelProto Proto
		{
			get { return _proto; }
			set 
			{
				if(_proto != value)
				{
					_proto = value;
					OnPropertyChanged("Proto");
				}
			}
		}
		/// <summary>Заголовок.
		/// <para></para>  Параметры COM порта устройства: baudrate, bits, parity, stopbits.
		/// </summary>
		public DeviceSerialConfig SerialConfig
		{
			get { return _serialConfig; }
			set { _serialConfig = value; }
		}
		/// <summary>Заголовок.
		/// <para></para>  Время в сек. в течении которого происходит обработка команд по GSM каналу связи.
		/// </summary>
		public ushort TimeOut
		{
			get { return _timeOut; }
			set { _timeOut = value; }
		}
		/// <summary>Заголовок.
		/// <para></para>  Зарезирвированные байты.
		/// </summary>
		public byte[] Reserved
		{
			get { return _reserved; }
			set { _reserved = value; }
		}
		/// <summary>Блок данных типа Talralia - Device Block Talralia.
		/// <para></para>  Все настройки розетки собраны в одном блоке и занимают 17 байт.
		/// </summary>
		public DeviceBlockTalralia Talralia
		{
			get { return _talralia; }
			set { _talralia = value; }
		}
		/// <summary>Блок данных типа Astra - Device Block Astra.
		/// <para></para>  Настройки всех датчиков собраны в одном блоке и занимают 512 байт.
		/// </summary>
		public DeviceBlockAstra Astra
		{
			get { return _astra; }
			set { _astra = value; }
		}
		/// <summary>Блок данных типа Strelec - Device Block Strelec.
		/// <para></para>  Настройки всех разделов собраны в одном блоке и занимают 544 байта.
		/// </summary>
		public DeviceBlockStrelec Strelec
		{
			get { return _strelec; }
			set { _strelec = value; }
		}
		/// <summary>Блок данных типа Pstn - Device Block Pstn.
		/// <para></para>  Все настройки телефонного и SMS каналов собраны в одном блоке и занимают 205 байт.
		/// </summary>
		public DeviceBlockPstn Pstn
		{
			get { return _pstn; }
			set { _pstn = value; }
		}
		/// <summary>Блок данных типа Bolid - Device Block Bolid.
		/// <para></para>  Все настройки времени активнсти контактов собраны в одном блоке и занимают 47 байт.
		/// </summary>
		public DeviceBlockBolid Bolid
		{
			get { return _bolid; }
			set { _bolid = value; }
		}

        public bool IsTalralia2 { get; set; }
        public bool IsTalralia3 { get; set; }
        public bool IsTalralia4 { get; set; }
		#endregion

        /// <summary>
        /// Fixed total block size in bytes, which GetPartialParts divides into parts.
        /// </summary>
        public const int TOTAL_SIZE = 1024;
        /// <summary>Всего зарезервировано.</summary>
        private const int RESERVED_SIZE = 13;
        /// <summary>Таймаут обработки команд по умолчанию.</summary>
        private const int TIMEOUT_DEFAULT   = 300;

		#region Ctor...
        /// <summary>
        /// Конструктор для создания инстанции класса.
        /// </summary>
        public DeviceBlockDvn()
            : base(DeviceBlockBaseTyp.Dvn)
        {
            Reserved = new byte[RESERVED_SIZE];
            // The constructor and OnFactory both use the same 9600 8N1 serial settings. Keep the
            // two in step when changing either.
            SerialConfig = new DeviceSerialConfig(9600, 8, MirevelSerialParity.None, MirevelSerialStopbits.SB_10);

            Talralia = new DeviceBlockTalralia();
            Pstn = new DeviceBlockPstn();
            Bolid = new DeviceBlockBolid();
            Astra = new DeviceBlockAstra();
            Strelec = new DeviceBlockStrelec();

            IsTalralia2 = true;
            IsTalralia3 = true;
            IsTalralia4 = true;
        }
        #endregion

		#region Переопределенные методы базового класса...

        /// <summary>
        /// Установка параметров по умолчанию.
        /// </summary>
        protected override void OnFactory()
        {
            // Clearing Reserved sets all 13 reserved header bytes to zero.
            Reserved = new byte[RESERVED_SIZE];
            // The default protocol depends on the device type. Set TypDevice before calling
            // Factory.
            if(TypDevice == MirevelDeviceTyp.Mirag_SD_02){Proto = MirevelProto.Bin;}
            else if(TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01){Proto = MirevelProto.ContactID;}
            else{Proto = MirevelProto.None;}
			SerialConfig.Baudrate	= 9600;
			SerialConfig.Bits		= 8;
			SerialConfig.Parity		= MirevelSerialParity.None;
			SerialConfig.Stopbits	= MirevelSerialStopbits.SB_10;
			TimeOut					= TIMEOUT_DEFAULT;
			
			Talralia.Factory();
			// Astra
            Astra.Factory();
			// Strelec: первые 4 раздела по умолчанию используются
            Strelec.Factory();
            // The first four partitions are marked used and given delays of 1 to 4 minutes. All
            // other partitions keep their zeroed values.
            for (int i = 0; i < 4; i++)
                Strelec.RazS[i].Used  = true;
            for (int i = 0; i < 4; i++)
                Strelec.RazS[i].RazM = (byte)(i + 1);
			// Bolid
			Bolid.Factory();
			// Pstn
			Pstn.Factory();
        }
        /// <summary>
        /// Чтение всех данных из внутренних переменных.
        /// </summary>
        protected override byte[] OnRead()
        {
			// Пакетировать байты во временный буфер
			ByteList buffer = new ByteList();
			// Заголовок
			//----------
			buffer.AddByte8(Version);
			// Header layout: version (1 byte), protocol (1), serial config (7), timeout (2,
			// little-endian), reserved (13), which is 24 bytes in total. OnWrite parses these
			// fields in the same order.
			buffer.AddByte8((byte)Proto);
			buffer.AddBuffer(SerialConfig.Buffer);
			// Little-endian, so the default of 300 is written as the bytes 0x2C 0x01.
			buffer.AddByte16(TimeOut, Endianess.Little);
			buffer.AddBuffer(Reserved);
            // Розетка
            if ((TypDevice == MirevelDeviceTyp.Mirag_A4_02)||(TypDevice == MirevelDeviceTyp.Mirag_A8_03)||(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)||(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)||(TypDevice == MirevelDeviceTyp.Mirag_AXR_01)||(TypDevice == MirevelDeviceTyp.Mirag_TR_433L))
			{
				// Socket-type devices always carry the Talralia block, whatever Proto holds. This
				// list must match the one in OnWrite; Mirag_A8_03 is in both lists.
				buffer.AddBuffer(Talralia.Buffer);
			}
            // РЕД
            else switch (Proto)
            {
                // Slan adds no payload after the header.
                case MirevelProto.Slan:
                    break;
                case MirevelProto.Talralia:
                    buffer.AddBuffer(Talralia.Buffer);
                    break;
				// Astra
				case MirevelProto.Astra:
					buffer.AddBuffer(Astra.Buffer);
					break;
				// Strelec
                case MirevelProto.Strelec:
					buffer.AddBuffer(Strelec.Buffer);
					break;
                case MirevelProto.Bolid:
					buffer.AddBuffer(Bolid.Buffer);
					break;
                case MirevelProto.ContactID:
                    // ContactID, без разницы какой именно формат
                    buffer.AddBuffer(Pstn.Buffer);
                    break;
            }
			// Вернуть полный буфер данных
            return buffer.Buffer;
        }
        /// <summary>
        /// Запись всех данных во внутренние переменные.
        /// </summary>
        /// <param name="buffer">Буфер данных.</param>
        protected override bool OnWrite(byte[] buffer)
        {
			ByteList array = new ByteList(buffer);
			// Заголовок 
			//-----------
			Version		= array.GetByte8();
            // The protocol byte is always consumed to keep the read position aligned. It is used
            // only for device types that do not force a fixed protocol.
            MirevelProto protoArray = (MirevelProto)array.GetByte8();
            // Mirag_SD_02 is always Bin, and the socket types are always Talralia. Other device
            // types take the protocol byte from the buffer.
            if(TypDevice == MirevelDeviceTyp.Mirag_SD_02){Proto = MirevelProto.Bin;}
            else if((TypDevice == MirevelDeviceTyp.Mirag_A4_02)||(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)||(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)||(TypDevice == MirevelDeviceTyp.Mirag_AXR_01)||(TypDevice == MirevelDeviceTyp.Mirag_TR_433L)||(TypDevice == MirevelDeviceTyp.Mirag_A8_03)){Proto = MirevelProto.Talralia;}
            else {Proto = protoArray;}
			// Seven bytes, which is the size of the serial configuration in the header.
			SerialConfig.Buffer = array.GetBuffer(7);
			TimeOut		= array.GetByte16(Endianess.Little);
			Reserved	= array.GetBuffer(RESERVED_SIZE);
            // Розетка
            if ((TypDevice == MirevelDeviceTyp.Mirag_A4_02)||(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)||(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)||(TypDevice == MirevelDeviceTyp.Mirag_AXR_01)||(TypDevice == MirevelDeviceTyp.Mirag_TR_433L)||(TypDevice == MirevelDeviceTyp.Mirag_A8_03))
			{
				// GetBuffer(0) is used for every payload block, each of which reads a fixed size
				// from its own Buffer setter.
				Talralia.Buffer = array.GetBuffer(0);
			}
            // РЕД
            else switch (Proto)
            {
                case MirevelProto.Slan:
                    break;
                case MirevelProto.Talralia:
					Talralia.Buffer = array.GetBuffer(0);
                    break;
					// Astra
				case MirevelProto.Astra:
					Astra.Buffer = array.GetBuffer(0);
					break;
					// Strelec
				case MirevelProto.Strelec:
					Strelec.Buffer = array.GetBuffer(0);
					break;
				case MirevelProto.Bolid:
					Bolid.Buffer = array.GetBuffer(0);
					break;
				case MirevelProto.ContactID:
					// ContactID, без разницы какой именно формат
					Pstn.Buffer = array.GetBuffer(0);
					break;
            }
            return true;
        }
        /// <summary>
        /// Переопределённый метод, использует ситуацию,
        /// когда "виртуально" меняется версия устройства.
        /// </summary>
        protected override void OnSetVerDevice()
        {
            // IsTalralia2 is set to true first, and the Mirag_A4_02 and Mirag_GE_RX4_01 branches
            // only clear it for older firmware. IsTalralia3 and IsTalralia4 are set in every branch.
            IsTalralia2 = true;
            if (TypDevice == MirevelDeviceTyp.Mirag_A4_02)
            {
                // Mirag_A4_02 thresholds: Talralia2 needs version 1.3.1, Talralia3 needs 1.4.1 and
                // Talralia4 needs 1.4.3.
                if (IsVerBelow(1, 3, 1))
                    IsTalralia2 = false;

                if (IsVerBelow(1, 4, 1))
                    IsTalralia3 = false;
                else
                    IsTalralia3 = true;

                if (IsVerBelow(1, 4, 3))
                    IsTalralia4 = false;
                else
                    IsTalralia4 = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_A8_03)
            {
                IsTalralia2 = true;

                IsTalralia3 = true;

                if (IsVerBelow(0, 0, 2))
                    IsTalralia4 = false;
                else
                    IsTalralia4 = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
            {
                // Mirag_GE_RX4_01 thresholds: Talralia2 needs version 1.1.1, Talralia3 needs 1.3.12
                // and Talralia4 needs 1.3.14.
                if (IsVerBelow(1, 1, 1))
                    IsTalralia2 = false;

                if (IsVerBelow(1, 3, 12))
                    IsTalralia3 = false;
                else
                    IsTalralia3 = true;

                if (IsVerBelow(1, 3, 14))
                    IsTalralia4 = false;
                else
                    IsTalralia4 = true;
            }
            else if(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
            {
                IsTalralia2 = true;

                if (IsVerBelow(1, 0, 1))
                    IsTalralia3 = false;
                else
                    IsTalralia3 = true;

                if (IsVerBelow(1, 1, 1))
                    IsTalralia4 = false;
                else
                    IsTalralia4 = true;
            }
            else if(TypDevice == MirevelDeviceTyp.Mirag_AXR_01)
            {
                IsTalralia2 = true;

                if (IsVerBelow(1, 0, 1))
                    IsTalralia3 = false;
                else
                    IsTalralia3 = true;

                if (IsVerBelow(1, 1, 4))
                    IsTalralia4 = false;
                else
                    IsTalralia4 = true;
            }
            else if (TypDevice == MirevelDeviceTyp.Mirag_TR_433L)
            {
                IsTalralia2 = true;
                IsTalralia3 = true;
                if (IsVerBelow(0, 0, 4))
                    IsTalralia4 = false;
                else
                    IsTalralia4 = true;
            }
            else
            {
                // Devices that are not socket types support none of the Talralia variants.
                IsTalralia2 = false;
                IsTalralia3 = false;
                IsTalralia4 = false;
            }
        }

        /// <summary>
        /// Получить количество частей для данного блока.
        /// </summary>
        /// <returns>Целое количество частей.</returns>
        public override int GetPartialParts()
        {
            // Размер всегда фиксированный.
            int parts = Size / GetPartialSize();
            // Rounds up, so a partial last part counts as a whole one. For example, a Size of 1024
            // gives 4 full parts of 205 bytes plus 1 tail, which is 5 parts.
            int tail = Size % GetPartialSize() > 0 ? 1 : 0;

            return parts + tail;
        }

        /// <summary>
        /// Получить размер одной части.
        /// </summary>
        /// <returns>Размер одной части.</returns>
        public override int GetPartialSize()
        {
            // Fixed size of each transfer part, used by GetPartialParts.
            return 205;
        }
        #endregion
    }
}
