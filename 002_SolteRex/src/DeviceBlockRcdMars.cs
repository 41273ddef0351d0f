using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace SolteRex
{
	/// <summary>
	/// One row of MirevelRcdTryTable: Index is the row position given by Add, Count the failure
	/// count stored in the device.
	/// </summary>
	public class MirevelRcdTryItem
	{
		public int Index;
		public byte Count;
		public string Text;

		public override string ToString()
		{
			return Text;
		}
	}
	//Таблица число протокольных сбоев
	public class MirevelRcdTryTable
	{
		List<MirevelRcdTryItem> _items;

		public List<MirevelRcdTryItem> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public MirevelRcdTryTable()
		{
			_items = new List<MirevelRcdTryItem>();
		}

		public void Clear()
		{
			_items.Clear();
		}

		/// <summary>
		/// Index comes from the current item count, so it matches list position only while items
		/// are only appended or the list is cleared.
		/// </summary>
		public void Add(byte count, string text)
		{
			MirevelRcdTryItem info = new MirevelRcdTryItem();

			info.Index = _items.Count;
			info.Count = count;
			info.Text = text;
			_items.Add(info);
		}

		/// <summary>
		/// An unknown index yields 0, which cannot be told apart from a real row whose Count is 0.
		/// </summary>
		public byte IndexToCount(int index)
		{
			foreach (MirevelRcdTryItem info in Items)
			{
				if(info.Index == index)
				{
					return info.Count;
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns -1 when no row has this count; on duplicate counts the first row wins.
		/// </summary>
		public int CountToIndex(byte count)
		{
			foreach (MirevelRcdTryItem info in Items)
			{
				if(info.Count == count)
				{
					return info.Index;
				}
			}

			return -1;
		}
	}


	//Основные параметры устройства считывателя через магистральный канал.
	public class DeviceBlockRcdMars : DeviceBlockBase
	{
		private const int SERVICE_CODE_SIZE				= 5;

		byte			_tryCount;								//Число протокольных сбоев при передаче информации до выдачи отказа(0-7)
		/// <summary>
		/// This block keeps TimeOn as one byte, unlike the two-byte field in DeviceBlockRcd.
		/// </summary>
		byte			_timeOn;								//Время включения питающего напряжения на охраняемый шлейф, с. (0-255)
		byte			_firstShl;								//Первый групповой шлейф (0 - нет групповых шлейфов)
		IdentTyp		_ident;									//Вид идентификации: Ключ, Кнопка, Клавиатура
		byte            _identInvert;							//0- не инверсное состояние ключей HKeyIdent. !=0 - инверсное
		byte			_flagRS485;								//Признак использования протокола RS485 вместо TM
		byte			_checkback;								//Состояние включения протокола обратной связи RS485
		byte			_siren;									//Состояние режима блокировки при тамере
		string			_serviceCode;							//Сервисный код


		/// <summary>
		/// Число протокольных сбоев при передаче информации до выдачи отказа
		/// </summary>
		public byte TryCount
		{
			get { return _tryCount; }
			set
			{
				if (_tryCount != value)
				{
					_tryCount = value;
					OnPropertyChanged("TryCount");
				}
			}
		}

		/// <summary>
		/// Время включения питающего напряжения на охраняемый шлейф, с.
		/// </summary>
		public byte TimeOn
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
		/// Сервисный код
		/// </summary>
		public string ServiceCode
		{
			get { return _serviceCode; }
			set
			{
				if (_serviceCode != value)
				{
					_serviceCode = value;
					OnPropertyChanged("ServiceCode");
				}
			}
		}

		/// <summary>
		/// These flags choose which optional tail fields OnRead and OnWrite handle; OnSetVerDevice
		/// sets them from model and firmware version, the constructor default being all present.
		/// </summary>
		public bool IsNewRcdItemsSupported1 { get; set; }

		public bool IsNewRcdItemsSupported2 { get; set; }

		public bool IsServiceCodeSupported { get; set; }

		public DeviceBlockRcdMars()
			: base(DeviceBlockBaseTyp.RcdMars)
		{
			IsNewRcdItemsSupported1 = true;
			IsNewRcdItemsSupported2 = true;
			IsServiceCodeSupported = true;
		}

		/// <summary>
		/// TimeOn is not reset here and keeps its previous value.
		/// </summary>
		protected override void OnFactory()
		{
			TryCount	= 3;
			FirstShl	= 0;
			Ident		= IdentTyp.Touch;
			IdentInvert = 0;
			FlagRS485	= 0;
			if	(TypDevice == MirevelDeviceTyp.SKP_08_02 || TypDevice == MirevelDeviceTyp.SKP_08_03 || TypDevice == MirevelDeviceTyp.SKP_12_01 || TypDevice == MirevelDeviceTyp.SKP_ZE)
			{
				FlagRS485 = 1;
			}

			Checkback	= 1;
			Siren		= 0;
			ServiceCode	= "1111";
		}

		protected override byte[] OnRead()
		{
			ByteList bl = new ByteList();

			bl.AddByte8(TryCount);
			bl.AddByte8(TimeOn);
			bl.AddByte8(FirstShl);
			// SKP_ZE stores the IdentTyp value directly; other models use the code 0 key, 1
			// button, 2 keyboard, and any other value reads back as Touch.
			if(TypDevice == MirevelDeviceTyp.SKP_ZE)
			{
				bl.AddByte8(	(byte)Ident	);
			}
			else
			{
				byte identSetVal = 0;				//0 - Ключ, 1- Кнопка, 2- Клавиатура
				if(Ident == IdentTyp.Switcher)		identSetVal = 1;
				else if(Ident == IdentTyp.Keyboard)	identSetVal = 2;
				bl.AddByte8(identSetVal);
			}
			bl.AddByte8(IdentInvert);

			if(IsNewRcdItemsSupported1)
			{
				bl.AddByte8(FlagRS485);
			}

			//MarsParams1_12
			if(IsNewRcdItemsSupported1 && IsNewRcdItemsSupported2)
			{
				bl.AddByte8(Checkback);
				// Siren is stored inverted in this layout: Siren 0 is written as 1 and the
				// reverse, matching the inversion in OnWrite.
				bl.AddByte8(Siren == 0 ? (byte)1 : (byte)0);
			}

			//MarsParams1_13
			if(IsNewRcdItemsSupported1 && IsNewRcdItemsSupported2 && IsServiceCodeSupported)
			{
				bl.AddString(ServiceCode, SERVICE_CODE_SIZE);
			}

			return bl.Buffer;
		}

		/// <summary>
		/// Allowed lengths are 5 (base fields), 6 (+FlagRS485), 8 (+Checkback and siren) and 13
		/// (+5-byte service code). The tail fields read still follow the flags rather than the
		/// actual length, so the flags must agree with the buffer.
		/// </summary>
		protected override bool OnWrite(byte[] buffer)
		{
			//Устанавливаем только, если известна длина буфера согласно параметрам IsNewRcdItems1 и IsNewRcdItems2
			if	(	buffer.Length != 5 &&
					buffer.Length != 6 &&
					buffer.Length != 8 &&
					buffer.Length != 13
				)
			{
				return false;
			}

			ByteList bl = new ByteList(buffer);

			TryCount	= bl.GetByte8();
			TimeOn		= bl.GetByte8();
			FirstShl	= bl.GetByte8();
			byte	identSetVal = bl.GetByte8();
			if(TypDevice == MirevelDeviceTyp.SKP_ZE)
			{
				Ident = (IdentTyp)identSetVal;
			}
			else
			{
				if	(identSetVal == 1)
				{
					Ident = IdentTyp.Switcher;
				}
				else if	(identSetVal == 2)
				{
					Ident = IdentTyp.Keyboard;
				}
				else
				{
					Ident = IdentTyp.Touch;
				}
			}
			IdentInvert = bl.GetByte8();

			if(IsNewRcdItemsSupported1)
			{
				FlagRS485	= bl.GetByte8();
			}

			//MarsParams1_12
			if(IsNewRcdItemsSupported1 && IsNewRcdItemsSupported2)
			{
				Checkback	= bl.GetByte8();

				Siren = (bl.GetByte8() == 0) ? (byte)1 : (byte)0;
			}

			//MarsParams1_13
			if(IsNewRcdItemsSupported1 && IsNewRcdItemsSupported2 && IsServiceCodeSupported)
			{
				ServiceCode	= bl.GetString(SERVICE_CODE_SIZE);
			}

			return true;
		}

	    /// <summary>
	    /// The flags depend on each other: the siren pair is only used with NewRcdItems1, and the
	    /// service code only with both earlier flags.
	    /// </summary>
	    protected override void OnSetVerDevice()
		{
			if(TypDevice == MirevelDeviceTyp.SKP_08_02)
			{

				if(IsVerKnown() && IsVerBelow(2, 2, 0))		IsNewRcdItemsSupported1 = false;	
				else										IsNewRcdItemsSupported1 = true;		
				if(IsVerKnown() && IsVerBelow(2, 3, 0))		IsNewRcdItemsSupported2 = false;	
				else										IsNewRcdItemsSupported2 = true;
				
				IsServiceCodeSupported = false;
			}
			else if(TypDevice == MirevelDeviceTyp.SKP_12_01)
			{
				IsNewRcdItemsSupported1 = true;
				IsNewRcdItemsSupported2 = true;
				if(IsVerKnown() && IsVerBelow(1, 1, 1))		IsServiceCodeSupported = false;
				else										IsServiceCodeSupported = true;
			}
			else if(TypDevice == MirevelDeviceTyp.SKP_ZE)
			{
				IsNewRcdItemsSupported1 = true;
				IsNewRcdItemsSupported2 = true;
				IsServiceCodeSupported = true;
			}
			else if(TypDevice == MirevelDeviceTyp.SKP_08_03)
			{
				IsNewRcdItemsSupported1 = true;
				IsNewRcdItemsSupported2 = true;
				if(IsVerKnown() && IsVerBelow(1, 0, 2))		IsServiceCodeSupported = false;
				else										IsServiceCodeSupported = true;
			}
			else
			{
				IsNewRcdItemsSupported1 = true;
				IsNewRcdItemsSupported2 = true;
				IsServiceCodeSupported = false;
			}
		}
	}
}
