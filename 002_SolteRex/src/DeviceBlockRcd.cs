/*
 * Holds the panel's main parameter block and converts it to and from a flat byte buffer. OnFactory
 * fills defaults chosen by TypDevice, OnRead packs every field in one fixed order, and OnWrite
 * unpacks the same order, so the two must change together. Most setters raise OnPropertyChanged
 * only when the value differs, while SlaveMode, TokenSecret and RcdFlags assign silently. The four
 * Is...Supported methods report, by device type and known firmware version, whether a device
 * handles TokenSecret and RcdFlags, IdentTime, the beeper bit and the TM display bit, and return
 * false for any type they do not list.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace SolteRex
{
	//Основные параметры ППКОП
	public class DeviceBlockRcd : DeviceBlockBase
	{
		/// <summary>
		/// Width given to both AddString and GetString for the service code; both directions must
		/// use the same value, or every field after the code is read from the wrong offset.
		/// </summary>
		private const int SERVICE_CODE_SIZE		= 5;

		/// <summary>
		/// Bit masks combined into RcdFlags; OnFactory sets only RCD_FLAGS_ENABLE_BEEPER, and only
		/// for the devices it lists.
		/// </summary>
		public const byte RCD_FLAGS_ENABLE_BTN_RESET = 0x01;
		public const byte RCD_FLAGS_ENABLE_BEEPER = 0x02;
		public const byte RCD_FLAGS_TM_SHOW_RAZDELS_INSTEAD_SHL = 0x04;

		byte			_tryCount;								//Число протокольных сбоев при передаче информации до выдачи отказа(0-7)
		/// <summary>
		/// Held and serialized as two bytes, passed to AddByte16 and GetByte16 with
		/// Endianess.Little.
		/// </summary>
		ushort			_timeOn;								//Время включения питающего напряжения на охраняемый шлейф, с. (0-255)
		byte			_firstShl;								//Первый групповой шлейф (0 - нет групповых шлейфов)
		IdentTyp		_ident;									//Вид идентификации: Ключ, Кнопка, Клавиатура
		byte			_flagRS485;								//Признак использования протокола RS485 вместо TM
		byte			_checkback;								//Состояние включения протокола обратной связи RS485
		byte			_siren;									//Состояние режима блокировки при тамере
		byte			_slaveMode;								//1-Slave режим
		byte			_disable;								//аварийное отключение в режиме Slave
		string			_serviceCode;							//Сервисный код
		byte            _identInvert;							//0- не инверсное состояние ключей HKeyIdent. !=0 - инверсное
		ushort          _identTime;								//вр. разрешения обработки состояния ключа, в мс
		MirevelSlot		_slot;									//рад. канала связи слота 0
		byte			_supp;									//1- разрешить блокировку при из меню
		ushort			_onMicrophone;							//Пришедший от ППКОП трехсекундный импульс для включения функции «оповещение» на 15 с
		/// <summary>
		/// Created once in the constructor; OnFactory and OnWrite change its contents through
		/// Value64 and Buffer rather than replacing it.
		/// </summary>
		DallasRomId		_tokenSecret;							//Секретный код панели		
		/// <summary>
		/// Bit set built from the RCD_FLAGS_* masks above.
		/// </summary>
		byte			_rcdFlags;								//Флаг на проверку типа подключаемых меток/ключей

		/// <summary>
		/// Число протокольных сбоев при передаче информации до выдачи отказа
		/// </summary>
		public byte TryCount
		{
			get { return _tryCount; }
			set
			{
				// Notifies only on a real change, so reloading identical values through OnWrite
				// raises no events; the other notifying setters follow the same rule.
				if(_tryCount != value)
				{ 
					_tryCount = value;
					OnPropertyChanged("TryCount");
				}
			}
		}

		/// <summary>
		/// Время включения питающего напряжения на охраняемый шлейф, с.
		/// </summary>
		public ushort TimeOn
		{
			get { return _timeOn; }
			set
			{
				if (_timeOn != value)
				{
					_timeOn = value;
					OnPropertyChanged("TimeOn");
				}
			}
		}

		/// <summary>
		/// Первый групповой шлейф (0 - нет групповых шлейфов)
		/// </summary>
		public byte FirstShl
		{
			get { return _firstShl; }
			set
			{
				if (_firstShl != value)
				{
					_firstShl = value;
					OnPropertyChanged("FirstShl");
				}
			}
		}

		/// <summary>
		/// Вид идентификации: Ключ, Кнопка, Клавиатура
		/// </summary>
		public IdentTyp Ident
		{
			get { return _ident; }
			set
			{
				if (_ident != value)
				{
					_ident = value;
					OnPropertyChanged("Ident");
				}
			}
		}

		/// <summary>
		/// Признак использования протокола RS485 вместо TM
		/// </summary>
		public byte FlagRS485
		{
			get { return _flagRS485; }
			set
			{
				if (_flagRS485 != value)
				{
					_flagRS485 = value;
					OnPropertyChanged("FlagRS485");
				}
			}
		}

		/// <summary>
		/// Состояние включения протокола обратной связи RS485
		/// </summary>
		public byte Checkback
		{
			get { return _checkback; }
			set
			{
				if (_checkback != value)
				{
					_checkback = value;
					OnPropertyChanged("Checkback");
				}
			}
		}

		/// <summary>
		/// Состояние режима блокировки при тамере
		/// </summary>
		public byte Siren
		{
			get { return _siren; }
			set
			{
				if (_siren != value)
				{
					_siren = value;
					OnPropertyChanged("Siren");
				}
			}
		}

		/// <summary>
		/// 1-Slave режим
		/// </summary>
		public byte SlaveMode
		{
			get { return _slaveMode; }
			set
			{
				// Assigns without OnPropertyChanged, unlike most setters here, so listeners are
				// not told when SlaveMode changes.
				_slaveMode = value;
			}
		}

		/// <summary>
		/// Аварийное отключение в режиме Slave
		/// </summary>
		public byte Disable
		{
			get { return _disable; }
			set
			{
				if (_disable != value)
				{
					_disable = value;
					OnPropertyChanged("Disable");
				}
			}
		}

		/// <summary>
		/// Сервисный код
		/// </summary>
		public string ServiceCode
		{
			get { return _serviceCode; }
			set
			{
				// String != compares contents, so assigning equal text held in a different string
				// instance raises no event.
				if (_serviceCode != value)
				{
					_serviceCode = value;
					OnPropertyChanged("ServiceCode");
				}
			}
		}

		/// <summary>
		/// 0: не инверсное состояние ключей HKeyIdent. !=0 - инверсное
		/// </summary>
		public byte IdentInvert
		{
			get { return _identInvert; }
			set
			{
				if (_identInvert != value)
				{
					_identInvert = value;
					OnPropertyChanged("IdentInvert");
				}
			}
		}

		/// <summary>
		/// вр. разрешения обработки состояния ключа, в мс
		/// </summary>
		public ushort IdentTime
		{
			get { return _identTime; }
			set
			{
				if (_identTime != value)
				{
					_identTime = value;
					OnPropertyChanged("IdentTime");
				}
			}
		}

		/// <summary>
		/// рад. канала связи слота 0
		/// </summary>
		public MirevelSlot Slot
		{
			get { return _slot; }
			set
			{
				if (_slot != value)
				{
					_slot = value;
					OnPropertyChanged("Slot");
				}
			}
		}

		/// <summary>
		/// 1- разрешить блокировку при из меню
		/// </summary>
		public byte Supp
		{
			get { return _supp; }
			set
			{
				if (_supp != value)
				{
					_supp = value;
					OnPropertyChanged("Supp");
				}
			}
		}

		/// <summary>
		/// Пришедший от ППКОП трехсекундный импульс для включения функции «оповещение» на 15 с
		/// </summary>
		public ushort OnMicrophone
		{
			get { return _onMicrophone; }
			set
			{
				if (_onMicrophone != value)
				{
					_onMicrophone = value;
					OnPropertyChanged("OnMicrophone");
				}
			}
		}

		/// <summary>
		/// Секретный код панели	
		/// </summary>
		public DallasRomId TokenSecret
		{
			get { return _tokenSecret; }
			set
			{
				// Replaces the object without notification; OnFactory and OnWrite need an existing
				// instance because they write into its Value64 and Buffer.
				_tokenSecret = value;
			}
		}

		/// <summary>
		/// Флаг на проверку типа подключаемых меток/ключей
		/// </summary>
		public byte RcdFlags
		{
			get { return _rcdFlags; }
			set
			{
				// Assigned silently; OnFactory first clears it to 0 and then builds it with |=.
				_rcdFlags = value;
			}
		}

		public DeviceBlockRcd()
			: base(DeviceBlockBaseTyp.Rcd)
		{
			// Must exist before OnFactory or OnWrite runs, since both write into this instance.
			TokenSecret = new DallasRomId();
			SlaveMode = 0;
			RcdFlags = 0;
		}

		protected override void OnFactory()
		{
			// Defaults are set in stages, a general value first and then per-device overrides, so
			// later assignments win. For example, STEMAX_RX410 gets Siren 0 and Supp 0 from the
			// else branch, then Siren 1 at its own check, and its Ident of Touch is replaced by
			// Keyboard.
			TryCount	= 3;
			TimeOn		= 0;
			FirstShl	= 0;
			Ident		= IdentTyp.Touch;
			FlagRS485	= 0;
			// Devices in this list get FlagRS485 = 1; all others keep 0.
			if	(	TypDevice == MirevelDeviceTyp.Mirag_M8_03 ||
					TypDevice == MirevelDeviceTyp.Mirag_M8_11 ||
					TypDevice == MirevelDeviceTyp.Mirag_M8_10 ||
					TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 ||
					TypDevice == MirevelDeviceTyp.Mirag_A8_03 ||
					TypDevice == MirevelDeviceTyp.Mirag_A8_04 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
					TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
					TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX840
				)
			{
				FlagRS485 = 1;
			}
			Checkback	= 0;
			// Siren and Supp move together here: both are 1 for the listed devices and both are 0
			// otherwise.
			if	(	TypDevice == MirevelDeviceTyp.Mirag_AXR_01 ||
					TypDevice == MirevelDeviceTyp.Mirag_AX4_01 ||
					TypDevice == MirevelDeviceTyp.STEMAX_SX400 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
					TypDevice == MirevelDeviceTyp.STEMAX_TX440 ||
					TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
					TypDevice == MirevelDeviceTyp.Mirag_M8_04 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX840
				)
			{
				Siren	= 1;
				Supp	= 1;
			}
			else
			{
				Siren	= 0;
				Supp	= 0;
			}
			if(TypDevice == MirevelDeviceTyp.STEMAX_RX410) Siren = 1;
			SlaveMode	= 0;
			Disable		= 0;
			// Four characters, written by OnRead through the five-byte SERVICE_CODE_SIZE field.
			ServiceCode	= "1111";
			IdentInvert = 0;
			IdentTime	= 1000;
            Slot = MirevelSlot.None;
			OnMicrophone= 0;
			// Clears the key in place on the instance made by the constructor.
			TokenSecret.Value64 = 0;
			// Ident ends as Switcher for these types, Keyboard for STEMAX_RX410, and Touch for
			// every other type.
			if	( 	TypDevice == MirevelDeviceTyp.Mirag_T4_02 ||
					TypDevice == MirevelDeviceTyp.Mirag_T4_03 ||
					TypDevice == MirevelDeviceTyp.Mirag_T4_04 ||
					TypDevice == MirevelDeviceTyp.Mirag_iT_01 ||
					TypDevice == MirevelDeviceTyp.Mirag_TR_433L ||
					TypDevice == MirevelDeviceTyp.Stemax_TR_Astra
				)
			{
				Ident = IdentTyp.Switcher;
			}
            else if(TypDevice==MirevelDeviceTyp.STEMAX_RX410)
            {
                Ident = IdentTyp.Keyboard;
            }
            // These types get slot ET_01; all others keep the None assigned above.
            if (   TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 
                || TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01 
                || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 
                || TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02
                || TypDevice == MirevelDeviceTyp.STEMAX_SX810 
                || TypDevice == MirevelDeviceTyp.STEMAX_SX812
                || TypDevice == MirevelDeviceTyp.STEMAX_SX820
                || TypDevice == MirevelDeviceTyp.Mirag_M8_10
                || TypDevice == MirevelDeviceTyp.STEMAX_ESP
                || TypDevice == MirevelDeviceTyp.STEMAX_TX440
                )
            {
                Slot = MirevelSlot.ET_01;
            }
			// Cleared before the beeper bit is ORed in, so a repeated OnFactory drops any earlier
			// bits. For STEMAX_MX810 the result is 0x02.
			RcdFlags = 0;
			if	(	TypDevice == MirevelDeviceTyp.STEMAX_FX210 ||
					TypDevice == MirevelDeviceTyp.STEMAX_FX410 ||
					TypDevice == MirevelDeviceTyp.STEMAX_FX810 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX810 ||
					TypDevice == MirevelDeviceTyp.STEMAX_TX440 ||
					TypDevice == MirevelDeviceTyp.STEMAX_ESP ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX820 ||
					TypDevice == MirevelDeviceTyp.STEMAX_MX840 ||
					TypDevice == MirevelDeviceTyp.STEMAX_RX410

				)
			{
				RcdFlags |= RCD_FLAGS_ENABLE_BEEPER;
			}
		}

		protected override byte[] OnRead()
		{
			// Layout in bytes: Version 1, TryCount 1, TimeOn 2, FirstShl 1, Ident 1, FlagRS485 1,
			// Checkback 1, Siren 1, SlaveMode 1, Disable 1, ServiceCode 5, IdentInvert 1,
			// IdentTime 2, Slot 1, Supp 1, OnMicrophone 2, TokenSecret buffer, RcdFlags 1. With
			// five service-code bytes and an eight-byte key, as OnWrite reads them, that totals 32
			// bytes.
			ByteList bl = new ByteList();
		
				bl.AddByte8		(Version);
				bl.AddByte8		(TryCount);
				bl.AddByte16	(TimeOn, Endianess.Little);
				bl.AddByte8		(FirstShl);
				// The enum is stored as its numeric value in one byte; OnWrite casts it back
				// without a range check.
				bl.AddByte8		((byte)Ident);
				bl.AddByte8		(FlagRS485);
				bl.AddByte8		(Checkback);
				bl.AddByte8		(Siren);
				bl.AddByte8		(SlaveMode);
				bl.AddByte8		(Disable);
				bl.AddString	(ServiceCode, SERVICE_CODE_SIZE);
				bl.AddByte8		(IdentInvert);
				bl.AddByte16	(IdentTime, Endianess.Little);
				// Serializing has a side effect: for these types Slot is forced to ET_01 on the
				// object itself, raising OnPropertyChanged if it differed. STEMAX_TX440, which
				// OnFactory sets to ET_01, is not in this list.
				if	( 	TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01 ||
					    TypDevice == MirevelDeviceTyp.Mirag_GE_iX_01 ||
					    TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01 ||
					    TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02 ||
                        TypDevice == MirevelDeviceTyp.STEMAX_SX810 ||
                        TypDevice == MirevelDeviceTyp.STEMAX_SX812||
                        TypDevice == MirevelDeviceTyp.STEMAX_SX820||
                        TypDevice == MirevelDeviceTyp.Mirag_M8_10 ||
                        TypDevice == MirevelDeviceTyp.STEMAX_ESP

					)
				{
					Slot = MirevelSlot.ET_01;
				}
				bl.AddByte8		((byte)Slot);
				bl.AddByte8		(Supp);
				bl.AddByte16	(OnMicrophone, Endianess.Little);
				// Written as raw bytes; OnWrite reads back exactly 8, so the key buffer is
				// expected to have that length.
				bl.AddBuffer	(TokenSecret.Buffer);
				bl.AddByte8		(RcdFlags);
			

			return bl.Buffer;
		}

		protected override bool OnWrite(byte[] buffer)
		{
			// Reads fields in exactly the order OnRead writes them, so inserting or reordering a
			// field on one side shifts everything after it. Returns true without checking the
			// buffer length.
			ByteList bl = new ByteList(buffer);

			Version			= bl.GetByte8();
			TryCount		= bl.GetByte8();
			TimeOn			= bl.GetByte16(Endianess.Little);
			FirstShl			= bl.GetByte8();
			// Any byte is accepted; a value with no defined IdentTyp member still casts.
			Ident			= (IdentTyp)bl.GetByte8();
			FlagRS485		= bl.GetByte8();
			Checkback		= bl.GetByte8();
			Siren			= bl.GetByte8();
			SlaveMode		= bl.GetByte8();
			Disable			= bl.GetByte8();
			// Uses the same five-byte width that OnRead writes, keeping IdentInvert and the fields
			// after it aligned.
			ServiceCode		= bl.GetString(SERVICE_CODE_SIZE);
			IdentInvert		= bl.GetByte8();
            IdentTime		= bl.GetByte16(Endianess.Little);
            Slot			= (MirevelSlot)bl.GetByte8();
            Supp			= bl.GetByte8();
            OnMicrophone	= bl.GetByte16(Endianess.Little);
            // Takes the next 8 bytes as the panel key, matching the buffer written by OnRead.
            TokenSecret.Buffer	= bl.GetBuffer(8);
			RcdFlags		= bl.GetByte8();

			return true;
		}
		#region Поддержка параметров по версии прошивки

		//Поддержка параметров TokenSecret, RcdFlags в зависимости от версии прошивки
		public bool IsKeysSecretSupported()
		{
			// The support methods share one pattern: a gated type is unsupported only when its
			// version is known and IsVerBelow the threshold, so an unknown version counts as
			// supported. Here, Mirag_M8_03 or M4_03 at a known version below 1.5.97 returns false.
			// STEMAX_SX400 and STEMAX_RX410 always return false.
			if	(	TypDevice == MirevelDeviceTyp.Mirag_M8_03 ||
					TypDevice == MirevelDeviceTyp.Mirag_M4_03
				)
			{
				if(IsVerKnown() && IsVerBelow(1, 5, 97))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if	(	TypDevice == MirevelDeviceTyp.Mirag_M8_11
				)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_M8_10)
			{
				if(IsVerKnown() && IsVerBelow(1,1,1))
				{
					return false;
				}
				else
				{
					return true;
				}

			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_GE_X8_01)
			{
				if(IsVerKnown() && IsVerBelow(1,0,1))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_01)
			{
				if(IsVerKnown() && IsVerBelow(1,2,5))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_GE_RX4_02)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX400)
			{
				return false;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX410)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX510)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_S4)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.LiviSmartHub)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.LiviSmartHub4G)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_RX410)
			{
				return false;
			}
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX810)
            {
                return true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX812)
            {
                return true;
            }
            else if (TypDevice == MirevelDeviceTyp.STEMAX_SX820)
            {
                return true;
            }
			else if(TypDevice == MirevelDeviceTyp.STEMAX_MX810)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_TX440)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_ESP)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_M8_04)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_MX820)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_MX840)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_FX810 || TypDevice == MirevelDeviceTyp.STEMAX_FX410 || TypDevice == MirevelDeviceTyp.STEMAX_FX210)
			{
				return true;
			}
			// Types not listed above report no support for TokenSecret and RcdFlags.
			return false;
		}

		//Поддержка параметра IdentTime в зависимости от версии прошивки
		public bool IsIdentTimeSupported()
		{
			// Only Mirag_A8_03 is version-gated, with threshold 1.3.1. A4_04, A8_04 and A8_05
			// always support IdentTime, and every other type never does.
			if	(	TypDevice == MirevelDeviceTyp.Mirag_A8_03
				)
			{
				if(IsVerKnown() && IsVerBelow(1, 3, 1))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if	(	TypDevice == MirevelDeviceTyp.Mirag_A4_04
					)
			{
				return true;
			}
			else if	(	TypDevice == MirevelDeviceTyp.Mirag_A8_04
					)
			{
				return true;
			}
			else if	(	TypDevice == MirevelDeviceTyp.Mirag_A8_05
					)
			{
				return true;
			}
			return false;
		}

		//Поддержка параметра Beeper в зависимости от версии прошивки
		public bool IsBeeperSupported()
		{
			// Thresholds are STEMAX_MX810 1.4.5, MX820 1.1.4, and FX810, FX410 and FX210 1.0.3.
			// ESP, TX440, SX400, RX410 and MX840 always return true. OnFactory sets the beeper bit
			// for its own list without consulting this method.
			if	(	TypDevice == MirevelDeviceTyp.STEMAX_MX810
				)
			{
				if(IsVerKnown() && IsVerBelow(1, 4, 5))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_ESP		|| 
				TypDevice == MirevelDeviceTyp.STEMAX_TX440
				)
			{
					return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_MX820)
			{
				if(IsVerKnown() && IsVerBelow(1,1,4))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice==MirevelDeviceTyp.STEMAX_FX810)
			{
				if(IsVerKnown() && IsVerBelow(1,0,3))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice==MirevelDeviceTyp.STEMAX_FX410)
			{
				if(IsVerKnown() && IsVerBelow(1,0,3))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice==MirevelDeviceTyp.STEMAX_FX210)
			{
				if(IsVerKnown() && IsVerBelow(1,0,3))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX400		|| 
				TypDevice == MirevelDeviceTyp.STEMAX_RX410		||
				TypDevice == MirevelDeviceTyp.STEMAX_MX840
				)
			{
					return true;
			}
			return false;
		}

		//Поддержка параметра TM в зависимости от версии прошивки
		public bool IsTMShowRazdelsInsteadOfShlSupported()
		{
			// Each gated type has its own threshold, for example STEMAX_MX840 below 0.0.4 or SX410
			// below 1.11.2. SX510, SX812, TX440 and Mirag_A8_05 always return true.
			if(TypDevice == MirevelDeviceTyp.STEMAX_MX810  )
			{
				if(IsVerKnown() && IsVerBelow(1,8,1))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_MX820)
			{
				if(IsVerKnown() && IsVerBelow(1,5,1))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_MX840)
			{
				if(IsVerKnown() && IsVerBelow(0,0,4))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX410)
			{
				if(IsVerKnown() && IsVerBelow(1,11,2))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX510)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX810)
			{
				if(IsVerKnown() && IsVerBelow(1,8,1))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX812)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_SX820)
			{
				if(IsVerKnown() && IsVerBelow(1,6,1))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice==MirevelDeviceTyp.STEMAX_FX210 || TypDevice == MirevelDeviceTyp.STEMAX_FX410 || TypDevice == MirevelDeviceTyp.STEMAX_FX810)
			{
				if(IsVerKnown() && IsVerBelow(1,3,2))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_S4)
			{
				if(IsVerKnown() && IsVerBelow(1,0,4))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else if(TypDevice == MirevelDeviceTyp.STEMAX_TX440)
			{
				return true;
			}
			else if(TypDevice == MirevelDeviceTyp.Mirag_A8_05)
			{
				return true;
			}
			// Any type not listed returns false.
			return false;
		}
		#endregion
	}
}
