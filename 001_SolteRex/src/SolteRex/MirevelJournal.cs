namespace SolteRex
{
	#region Using directives.
	using System;
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using System.Windows;
	#endregion

	#region Вспомогательные классы журнала.
	#region Структура записи журнала.
	///<summary>
	///Структура записи журнала событий.
	///</summary>
	public class JournalLogEvent
	{
		#region
		///<summary>
		///Время.
		///</summary>
		public string Time { get; set; }
		
		///<summary>
		///Тип.
		///</summary>
		public string Type { get; set; }
		
		///<summary>
		///Текст.
		///</summary>
		public string Text { get; set; }
		
		///<summary>
		///Gps.
		///</summary>
		public string Gps { get; set; }
		
		///<summary>
		///Счетчик.
		///</summary>
		public string Counter { get; set; }

		///<summary>
		///Если true, то добавляем счетчик перед началом события счетчика.
		///</summary>
		public bool PrependCounter { get; set; }
		#endregion
	}
	#endregion

	#region Передача информации о состоянии загрузки событий.
	///<summary>
	///Передача информации о состоянии загрузки событий.
	///</summary>
	public class JournalStatus
	{
		///<summary>
		///Полоса загрузки (0-100)
		///</summary>
		public double Progress;
		
		///<summary>
		///Статусное сообщение.
		///</summary>
		public string Message;

		///<summary>
		///Конструктор.
		///</summary>
		public JournalStatus (double progress, string message)
		{
			Progress = progress;
			Message = message;
		}
	}
	#endregion
	#endregion
	
	#region Структура событий журнала.
	///<summary>
	///Структура событий журнала.
	///</summary>
	public class Journal
	{
		#region
		///<summary>
		///Список событий журнала.
		///</summary>
		private List<JournalLogEvent> _jrEventsList = new List<JournalLogEvent>();

		///<summary>
		///Список событий журнала.
		///</summary>
		public List<JournalLogEvent> List { get { return _jrEventsList; } }

		///<summary>
		///Поток.
		///</summary>
		private ModuleThreadBase _thread;

		///<summary>
		///Устройство.
		///</summary>
		private MirevelDeviceConnect _device;
		
		///<summary>
		///Файл журнала.
		///</summary>
		private string _jrFile;

		///<summary>
		///Полеошибки.
		///</summary>
		private string _jrError;

		///<summary>
		///Запись.
		///</summary>
		private StreamWriter _jrWriter;
		
		///<summary>
		///Индекс, с которого продолжается загрузка.
		///</summary>
		private int _jrEventProceedFrom;

		///<summary>
		///Максимальное количество событий.
		///</summary>
		private int _jrEventMax;

		///<summary>
		///Фактическое количество событий.
		///</summary>
		private int _jrEventFact;

		///<summary>
		///Банк журнала.
		///</summary>
		private int _jrBank;

		///<summary>
		///Адрес текущего события.
		///</summary>
		private UInt32 _jrEventAddress;
		
		///<summary>
		///Время начала загрузки.
		///</summary>
		private DateTime _timeBegin;
		
		///<summary>
		///Тип устройства.
		///</summary>
		private MirevelDeviceTyp _devTyp;

		///<summary>
		///Параметр 485 для работы связки по RS232 <-> RS485 (выбирается из данной библиотеки).
		///</summary>
		private int _rs485Adr;

		///<summary>
		///Файл журнала.
		///</summary>
		public string JournalFile { get { return _jrFile; } set { _jrFile = value; } }

		///<summary>
		///Максимальное количество событий для загрузки.
		///</summary>
		public int JournalMaxEvents { get { return _jrEventMax; } set { _jrEventMax = value; } }

		///<summary>
		///Банк для работы с журналом.
		///</summary>
		public int JournalBank { get { return _jrBank; } set { _jrBank = value; } }

		///<summary>
		///Соединение с устройством.
		///</summary>
		public MirevelDeviceConnect Device { get { return _device; } set { _device = value; } }

		///<summary>
		///Ошибка.
		///</summary>
		public string JournalError { get { return _jrError; } }
		#endregion
		
		#region
		///<summary>
		///Конструктор.
		///</summary>
		public Journal (int rs485Adr, ModuleThreadBase thread, MirevelDeviceTyp devTyp)
		{
			// The thread object is used both to report progress through RaiseCallbackAsync and to
			// detect cancellation through IsRun, so it must not be null.
			_thread = thread;
			
			//соединение
			_device = null;
			
			//файл журнала.
			_jrFile = "";
			
			//ошибка
			_jrError = "";
			
			//запись.
			_jrWriter = null;
			
			// Zero marks a fresh load. JournalLoad only queries the device for the first address
			// and the event count when this index is zero.
			_jrEventProceedFrom = 0;
			
			// 65535 is the default cap on events per load. JournalLoad clamps the count reported
			// by the device to this value.
			_jrEventMax = 65535;
			
			_jrEventFact = 0;
			
			//банк
			_jrBank = 1;
			
			// This address is only meaningful after ThrGetJrEventAddress has run. On later calls
			// JournalLoad resumes reading from it.
			_jrEventAddress = 0;
			
			// The device type selects the Siberia branch in JournalLoad and the Sibir_100 speed
			// and azimuth scaling in ThrGpsDataParse.
			_devTyp = devTyp;
			
			//параметр 485 для работы связки по RS232 <-> RS485 (выбирается из данной библиотеки).
			_rs485Adr = rs485Adr;
		}
		#endregion

		#region Класс журнала событий.
		#region Открытие журнала событий.
		///<summary>
		///Открытие журнала событий.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		public bool JournalWriterOpen ()
		{
			// Opening twice is a no-op while a writer exists, so the load state is not reset a
			// second time.
			if (_jrWriter == null)
			{
				// With an empty file name no writer is created. Loading still works, but events
				// only go to List and not to disk.
				if (_jrFile.Length != 0)
				{
					try			//если файл существует - его нужно первоначально удалить
					{
						// Deleting first means that a file which cannot be deleted, for example
						// one that is locked, fails here with its own message rather than in the
						// constructor.
						File.Delete(_jrFile);
					}
					catch (Exception e)
					{
						Program.TraceMod(DebugLevel.Notify, "Journal", "Ошибка удаления файла событий: " + e.Message);
						_thread.RaiseCallbackAsync(new JournalStatus(-1d, "Ошибка удаления файла событий: " + e.Message));
						return false;
					}

					try			//создание файла и обнуление старого файла
					{
						// append is false, so the file is overwritten. Encoding.Default is the
						// system ANSI code page.
						_jrWriter = new StreamWriter(_jrFile, false, Encoding.Default);
					}
					catch (Exception e)
					{
						Program.TraceMod(DebugLevel.Notify, "Journal", "Ошибка создания файла событий: " + e.Message);
						_thread.RaiseCallbackAsync(new JournalStatus(-1d, "Ошибка создания файла событий: " + e.Message));
						return false;
					}

					//сразу сбрасывать вывод в файл
					_jrWriter.AutoFlush = true;
				}

				//сброс переменных, отвечающих за закачку и разбор событий
				ThrResetJournalLoad();
			}

			// This also returns true when no file name is set, even though no writer was opened.
			return true;
		}
		#endregion

		#region Закрытие объекта.
		///<summary>
		///Закрытие объекта.
		///</summary>
		public void JournalWriterClose ()
		{
			if (_jrWriter != null)
			{
				_jrWriter.Close();
				_jrWriter = null;
			}
		}
		#endregion
		
		#region Закрытие алгоритма в любом порядке.
		///<summary>
		///Закрытие алгоритма в любом порядке.
		///</summary>
		///<param name="strParam">Текст.</param>
		///<param name="bSuccess">true - если успешно, false нет.</param>
		private void JrCloseProgress (string strParam = "", bool bSuccess = false)
		{
			// Progress of -1 is the convention used throughout for "no bar position". The UI shows
			// only the message, or clears the status when the message is empty.
			Program.TraceMod(DebugLevel.Notify, "Journal", "Завершение загрузки событий с результатом: " + strParam);

			if (bSuccess)
			{
				// On success two statuses are sent, 100% with the message and then (-1, ""). Their
				// order matters: the final one resets the status strip.
				_thread.RaiseCallbackAsync(new JournalStatus(100d, strParam));

				//для сброса плашки состояния в исходный вариант
				_thread.RaiseCallbackAsync(new JournalStatus(-1d, ""));
			}
			else
			{
				//для вывода сообщения об ошибке
				_thread.RaiseCallbackAsync(new JournalStatus(-1d, strParam));
			}
		}
		#endregion

		#region Загрузка журнала событий.
		///<summary>
		///Загрузка журнала событий.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		public bool JournalLoad ()
		{
			// The start time feeds the remaining-time estimate below. It is reset on every call,
			// even when the load resumes.
			_timeBegin = DateTime.Now;

			// A resume index at or beyond the cap restarts the load from zero and clears the
			// events collected so far.
			if (_jrEventProceedFrom >= _jrEventMax)	//неправильное значение стартового индекса!!
			{
				Program.TraceMod(DebugLevel.Error, "Journal", "JournalLoad - неправильное значение стартового индекса! " + _jrEventProceedFrom + " >= " + _jrEventMax);

				//сброс переменных, отвечающих за закачку и разбор событий
				ThrResetJournalLoad();
			}

			var nEventCurrent = _jrEventProceedFrom;		//Текущее события.
			var nEventStart = _jrEventProceedFrom;
			
			List<JournalLogEvent> logEventsList = null;

			//если первый проход - узнать адрес первого события и количество событий
			//иначе используем стартовый индекс и адрес
			if (_jrEventProceedFrom == 0)
			{
				_jrEventAddress = ThrGetJrEventAddress(_jrEventMax, ref _jrEventFact);

				if (_jrError != "")					//если есть ошибка - выход
				{
					JrCloseProgress(_jrError, false);
					return false;
				}

				// The device may report more events than the cap allows, so the count is clamped
				// to the cap.
				if (_jrEventFact > _jrEventMax)
				{
					_jrEventFact = _jrEventMax;
				}
				
				if (!MirevelDevices.IsSiberia(_devTyp))
				{
					// For bank 0, when the device reports fewer events than the cap, one event is
					// dropped from the count. Siberia devices skip both this step and the empty
					// check below.
					if ((_jrEventFact > 0) && (_jrEventMax > _jrEventFact) && (_jrBank == 0))
					{
						_jrEventFact--;
					}
					
					if (_jrEventFact == 0)				//если событий нет - выводим пустой список
					{
						JrCloseProgress("Нет событий - список пуст!", true);
						return true;
					}
				}
			}

			var eventAddress = _jrEventAddress;
			
			//для отработки анимации загрузки списка
			double fAnimationIndex = 0;

			//цикл, пока не: достигнут конец, конец отсчета, или отмена цикла
			while (true)
			{
				//если отмена - закроем прогресс
				if (!_thread.IsRun)
				{
					JrCloseProgress("Отмена операции пользователем.");
					return false;
				}

				try
				{
					// Any exception thrown while decoding, such as an index outside the buffer, is
					// treated as a corrupted journal.
					logEventsList = ThrGetJrEvent(_jrEventAddress, ref eventAddress);
				}
				catch
				{
					_jrError = "Ошибка формата данных, требуется очистить журнал событий";
					Program.TraceMod(DebugLevel.Error, "Journal", _jrError);
					logEventsList = null;
				}
				
				//если прервано из-за ошибки
				if (logEventsList == null)
				{
					JrCloseProgress(_jrError);
					return false;
				}
				
				//чтобы небыло ступенчатой загрузки
				_thread.RaiseCallbackAsync(new JournalStatus(-1d, "ОК"));

				// An empty packet ends the load. For Siberia the number of events read so far
				// becomes the total, because no count was known in advance.
				if (logEventsList.Count == 0)
				{
					//событие загрузки события закончены
					if (!MirevelDevices.IsSiberia(_devTyp))
					{
						break;
					}

					//для Сибиря считаем количество событий так, после достижения без ошибки
					_jrEventFact = nEventCurrent;
					break;
				}

				int nCounter = 1;
				
				//вывод событий в логфайл с добавлением счетчика
				foreach (var logEvent in logEventsList)
				{
					// Counters are 1-based and continue across packets. For example, with
					// nEventCurrent = 40 the first record of the packet is written as "[0041] ".
					logEvent.Counter = "[" + string.Format("{0:D4}", nEventCurrent + nCounter) + "] ";
					try
					{
						if (logEvent.PrependCounter)
						{
							if (_jrWriter != null)
							{
								_jrWriter.WriteLine(logEvent.Counter + logEvent.Time + " - " + logEvent.Text);
							}
						}
						else
						{
							if (_jrWriter != null)
							{
								_jrWriter.WriteLine(logEvent.Time + " - " + logEvent.Text);
							}
						}
					}
					catch
					{
						JrCloseProgress("Ошибка записи в файл журнала событий");
						return false;
					}

					nCounter++;
				}

				// The address, index and list are advanced only after the whole packet has been
				// written, so a write error leaves the resume point at the start of that packet.
				_jrEventAddress = eventAddress;
				nEventCurrent = nEventCurrent + logEventsList.Count;
				_jrEventProceedFrom = _jrEventProceedFrom + logEventsList.Count;
				_jrEventsList.AddRange(logEventsList);

				if (!MirevelDevices.IsSiberia(_devTyp))
				{
					//вычисление остатка времени
					var timeDelta = DateTime.Now - _timeBegin;
					int nSecLast = 0;
					
					try
					{
						// Average seconds per event times the events left. For example, 30 s for
						// 59 events gives about 0.5 s per event, and with 240 events left that is
						// 120 s.
						nSecLast = (int)((timeDelta.TotalSeconds / (nEventCurrent - nEventStart + 1)) * (_jrEventFact - nEventCurrent));
					}
					catch
					{
					}
					
					if (nSecLast < 0)
					{
						nSecLast = 0;
					}

					// A DateTime built from zero ticks is used only to split seconds into minutes
					// and seconds. More than 59 minutes wraps, because the hours are ignored.
					var ft = new DateTime(0);
					ft = ft.AddSeconds(nSecLast);

					//вывод полосы загрузки
					var fPersentage = ((double)nEventCurrent / _jrEventFact) * 100d;//текущая позиция в процентах

					var strParam = "Событие " + nEventCurrent + "/" + _jrEventFact + "  осталось " + ft.Minute + "  мин " + (ft.Second + 1) + "  сек ";

					_thread.RaiseCallbackAsync(new JournalStatus(fPersentage, strParam));

					if (nEventCurrent >= _jrEventFact)
					{
						//выходим из цикла в конце
						break;
					}
				}
				else
				{
					//для Сибиря
					_jrEventFact = nEventCurrent;
					
					//ставим строку со счетчиком в виде: "Событие №", при каждом проходе увеличиваем индикатор 
					var strParam = "Событие " + nEventCurrent + "...";
					
					// Siberia gives no total, so the bar cycles from 0 to 100 as a busy animation
					// instead of showing a real percentage.
					fAnimationIndex++;
					
					if (fAnimationIndex > 100)
					{
						fAnimationIndex = 0;
					}

					_thread.RaiseCallbackAsync(new JournalStatus(fAnimationIndex, strParam));
				}
			}
			
			//вывод сообщения уже после завершения закачки журнала
			JrCloseProgress("Загрузка " + _jrEventFact + " событий успешно завершена!", true);

			return true;
		}
		#endregion

		#region Очистка журнала событий.
		///<summary>
		///Очистка журнала событий.
		///</summary>
		///<returns>true - если успешно, иначе false.</returns>
		public bool JournalClear ()
		{
			// Bank 0 is events and bank 1 is logs. Any other value still gets erased, with a
			// generic message.
			if (_jrBank == 0)		//если очищаем банк событий
			{
				_thread.RaiseCallbackAsync(new JournalStatus(0, "Очистка событий..."));
			}
			else if (_jrBank == 1)	//если очищаем банк логов
			{
				_thread.RaiseCallbackAsync(new JournalStatus(0, "Очистка логов..."));
			}
			else
			{
				_thread.RaiseCallbackAsync(new JournalStatus(0, "Очистка..."));
			}

			//команда на очистку любого банка
			if (!_device.BankErase(_rs485Adr, (MsrvBankTyp)_jrBank))
			{
				_jrError = _device.LastError.Message;
				JrCloseProgress(_jrError);
				return false;
			}

			JrCloseProgress("Очистка успешно завершена!", true);
			return true;
		}
		#endregion
		#endregion

		#region Закрытый класс методов.
		#region Сброс переменных загрузки журнала событий.
		///<summary>
		///Сброс переменных загрузки журнала событий.
		///</summary>
		private void ThrResetJournalLoad ()
		{
			_jrEventProceedFrom = 0;
			_jrEventAddress = 0;
			_jrEventFact = 0;
			_jrEventsList.Clear();
		}
		#endregion

		#region Узнать адрес первого события и количество событий.
		///<summary>
		///Узнать адрес первого события и количество событий.
		///</summary>
		///<param name="num">Максимальное количество событий.</param>
		///<param name="count">Фактическое количество событий.</param>
		///<returns>Адрес первого события.</returns>
		private UInt32 ThrGetJrEventAddress (int num, ref int count)
		{
			UInt32 addr = 0;
			_jrError = "";

			// BankReadAddr fills both addr and count. On failure the error text is kept in
			// _jrError, which JournalLoad checks instead of the return value.
			if (!_device.BankReadAddr(_rs485Adr, (MsrvBankTyp)_jrBank, num, ref addr, ref count))
			{
				_jrError = _device.LastError.Message;
				Program.TraceMod(DebugLevel.Error, "Journal", "ThrGetJrEventAddress - " + _jrError);
				return 0;
			}

			return addr;
		}
		#endregion

		#region Заполнение записи ошибкой разбора.
		///<summary>
		///Заполнение записи журнала ошибкой разбора.
		///</summary>
		///<param name="le">Запись журнала.</param>
		///<param name="err">Текст ошибки.</param>
		private void JournalLogParseError (ref JournalLogEvent le, string err)
		{
			Program.TraceMod(DebugLevel.Error, "Journal", err);

			le.Type = Attributes.ToText(JournalRecordType.Unk);
			// A placeholder timestamp of 01.01.2000 00:00:00 marks records that could not be
			// decoded.
			le.Time = string.Format("{0:D2}.{1:D2}.{2:D4} {3:D2}:{4:D2}:{5:D2}", 1, 1, 2000, 0, 0, 0);
			le.Text = err;
		}
		#endregion

		#region Загрузка списка событий.
		///<summary>
		///Загрузка списка событий.
		///</summary>
		///<param name="Address">Адрес чтения.</param>
		///<param name="nextAddress">Следующий адрес.</param>
		///<returns>Список событий, null при ошибке.</returns>
		private List<JournalLogEvent> ThrGetJrEvent (UInt32 Address, ref uint nextAddress)
		{
			List<JournalLogEvent> jrLogEvents = new List<JournalLogEvent>();

			uint next = 0;
			ushort readLen = 0;
			// The read packet is 512 bytes, or 220 when an RS485 address is used.
			var packetBank = 512;		//размер пакета чтения банка

			if (_rs485Adr > 0)
			{
				packetBank = 220;
			}

			var data = _device.BankReadData(_rs485Adr, (MsrvBankTyp)_jrBank, Address, packetBank, ref next, ref readLen);

			if (data == null)
			{
				_jrError = _device.LastError.Message;
				Program.TraceMod(DebugLevel.Error, "Journal", "Ошибка 1 ThrGetJrEvent - " + _jrError);
				return null;
			}

			int nLenByte = readLen;
			int cntr = 0;

			while (cntr < nLenByte)
			{
				var le = new JournalLogEvent();
				le.Gps = "";
				le.PrependCounter = true;

				#region Парсинг и проверка данных.
				int recType = data[cntr];						//тип записи

				// A type byte of 12 or above stops parsing. The events decoded so far plus one
				// error record are returned, and the next address still moves forward.
				if ((recType < 0) || (recType >= 12))
				{
					JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: декодирование типа записи, данные повреждены");
					nextAddress = next;
					jrLogEvents.Add(le);
					return jrLogEvents;
				}

				// At least five bytes are needed for the type plus the timestamp. The
				// field-specific parsers below do no further bounds checks.
				if ((cntr + 5) > nLenByte)
				{
					JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: длина недостаточна, данные повреждены");
					nextAddress = next;
					jrLogEvents.Add(le);
					return jrLogEvents;
				}

				le.Type = Attributes.ToText((JournalRecordType)recType);
				cntr++;

				// The timestamp is packed into bits: year in 6 bits (offset from 2000), month in
				// 4, day in 5, hour in 5, minute in 6, second in 6, with fields spanning byte
				// boundaries.
				var nTmYear = ((data[cntr] & 0x3F) + 2000);
				// The month is bits 6–7 of byte 1 for the low part plus bits 0–1 of byte 2 for the
				// high part. For example, 0xC0 followed by 0x01 gives 3 | 4 = 7.
				var isTmMonth = ((data[cntr] & 0xC0) >> 6) | ((data[cntr + 1] & 0x03) << 2);

				cntr++;
				var isTmDate = (data[cntr] & 0x7C) >> 2;
				var isTmHour = ((data[cntr] & 0x80) >> 7) | ((data[cntr + 1] & 0x0F) << 1);

				cntr++;
				var isTmMinute = ((data[cntr] & 0xF0) >> 4) | ((data[cntr + 1] & 0x03) << 4);

				cntr++;
				var isTmSecond = (data[cntr] & 0xFC) >> 2;

				cntr++;

				le.Time = string.Format("{0:D2}.{1:D2}.{2:D4} {3:D2}:{4:D2}:{5:D2}",
				                        isTmDate, isTmMonth, nTmYear, isTmHour, isTmMinute, isTmSecond);
				#endregion

				if (recType == 1)//IdGPSData
				{
					le.PrependCounter = false;
					le.Text = "Координаты GPS,  (" + ThrGpsDataParse(data, ref cntr, true) + ")";
				}
				else if ((recType == 2) || (recType == 9))//IdEventData, IdEventGpsData
				{
					var nEventStructID = BitConverter.ToUInt32(data, cntr);
					cntr += 4;

					var nEventStructBank = data[cntr];
					cntr++;

					var nEventMessageID = BitConverter.ToUInt16(data, cntr);
					cntr += 2;

					var nEventDeviceID = BitConverter.ToUInt32(data, cntr);
					cntr += 4;

					var nEventDeviceAddress = data[cntr];
					cntr++;

					var nEventDeviceType = data[cntr];
					cntr++;

					if (recType == 9)
					{
						//1-й байт GPS переменная длина
						var nGpsLen = data[cntr];

						// Only a GPS time block of length 6 is accepted. Any other length is
						// treated as corruption.
						if (nGpsLen != 6)
						{
							JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: декодирование типа записи Событие с GPS, данные повреждены");
							nextAddress = next;
							jrLogEvents.Add(le);
							return jrLogEvents;
						}
						cntr++;

						var nTmYear2 = ((data[cntr] & 0x3F) + 2000);
						var isTmMonth2 = ((data[cntr] & 0xC0) >> 6) | ((data[cntr + 1] & 0x03) << 2);
						cntr++;

						var isTmDate2 = (data[cntr] & 0x7C) >> 2;
						var isTmHour2 = ((data[cntr] & 0x80) >> 7) | ((data[cntr + 1] & 0x0F) << 1);
						cntr++;

						var isTmMinute2 = ((data[cntr] & 0xF0) >> 4) | ((data[cntr + 1] & 0x03) << 4);
						cntr++;

						var isTmSecond2 = (data[cntr] & 0xFC) >> 2;
						cntr++;
						
						string TmGps = string.Format("{0:D2}.{1:D2}.{2:D4} {3:D2}:{4:D2}:{5:D2}", 
						                             isTmDate2, isTmMonth2, nTmYear2, isTmHour2, isTmMinute2, isTmSecond2);

						le.Gps = ThrGpsDataParse(data, ref cntr, false);
					}
					
					var nEventID = BitConverter.ToUInt16(data, cntr);
					cntr += 2;

					var nEventDataType = data[cntr];
					cntr++;

					var nEventDataLen = data[cntr];
					cntr++;

					// The data length is a byte, so it can never be below 0. The real check is
					// that the payload fits inside the bytes that were read.
					if ((nEventDataLen < 0) ||
					    ((cntr + nEventDataLen) > nLenByte))
					{
						JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: длина данных события " + nEventDataLen + ", данные повреждены");
						nextAddress = next;
						jrLogEvents.Add(le);
						return jrLogEvents;
					}

					var strEventMsg = "";
					var strEventDataMessage = "";
					var strContentMessage = "";

					foreach (var ctrEventRow in JournalIDMessage.Ev)
					{
						if (nEventID == ctrEventRow._nEventID)
						{
							strEventMsg = ctrEventRow._szMessage;
							strEventDataMessage = ctrEventRow._szDataMessage;
							break;
						}
					}
					
					if (strEventMsg == "")
					{
						strEventMsg = "Событие: " + nEventID;
					}
					
					if (strEventDataMessage == "")
					{
						strEventDataMessage = "Данные";
					}

					//в зависимости от типа события - получение данных
					switch ((JournalIDDataType)nEventDataType)
					{
						case JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT:
							if (nEventDataLen != 0)
							{
								if (nEventDataLen == 1)
								{
									strContentMessage = data[cntr].ToString();
								}
								else if (nEventDataLen == 2)
								{
									// For events 896 and 897, two data bytes are a value plus a
									// reason code rather than a UInt16.
									if ((nEventID == 897) || (nEventID == 896))
									{
										strContentMessage = data[cntr].ToString();
										
										switch (data[cntr + 1])
										{
											case 0:
												strContentMessage += ", Причина: пользователь";
												break;

											case 1:
												strContentMessage += ", Причина: рестарт";
												break;

											case 2:
												strContentMessage += ", Причина: обновить";
												break;

											default:
												strContentMessage += ", Причина: неизвестна";
												break;
										}
									}
									else
									{
										var nValueInt16 = BitConverter.ToUInt16(data, cntr);
										strContentMessage = nValueInt16.ToString();
									}
								}
								else if (nEventDataLen == 4)
								{
									var nValueInt32 = BitConverter.ToUInt32(data, cntr);
									strContentMessage = nValueInt32.ToString();
								}
								else if (nEventDataLen == 8)
								{
									var nValueInt64 = BitConverter.ToUInt64(data, cntr);
									strContentMessage = nValueInt64.ToString();
								}
								else
								{
									strContentMessage = "'неправильная длина'";
									Program.TraceMod(DebugLevel.Error, "Journal", "Ошибка 5 ThrGetJrEvent - неправильная длина данных события MIRAJ_ID_DATA_TYPE_INT! " + nEventDataLen);
								}
							}
							break;

						case JournalIDDataType.MIRAJ_ID_DATA_TYPE_FLOAT:
							if (nEventDataLen != 0)
							{
								if (nEventDataLen == 4)
								{
									var nValueFloat = BitConverter.ToSingle(data, cntr);
									strContentMessage = nValueFloat.ToString("F2");
								}
								else
								{
									strContentMessage = "'неправильная длина'";
									Program.TraceMod(DebugLevel.Error, "Journal", "Ошибка 6 ThrGetJrEvent - неправильная длина данных события MIRAJ_ID_DATA_TYPE_FLOAT! " + nEventDataLen);
								}
							}
							break;

						#region Событие с данными.
						case JournalIDDataType.MIRAJ_ID_DATA_TYPE_STRING:
							strContentMessage = ThrBytesToStr(data, cntr, nEventDataLen);
							break;

						case JournalIDDataType.MIRAJ_ID_DATA_TYPE_FIXEDPOINT:
							if (nEventDataLen != 0)
							{
								Int64 nResult = 0;
								Int64 nDegree = 1;

								UInt16 cTmp1 = 0;
								byte cTmp2 = 0;
								
								// Little-endian, with bit 7 of the last byte as the sign. Bytes
								// 0x39 0x30 give 12345, which prints as "12.345"; with 0xB0 as the
								// last byte it prints as "-12.345".
								for (int i = 0; i < nEventDataLen; i++)
								{
									cTmp2 = data[cntr + cTmp1];

									if ((i + 1) >= nEventDataLen)	//Если 's' бит в последнем байте, отбрасываем его
									{
										cTmp2 &= 0x7F;
									}

									nResult += cTmp2 * nDegree;
									nDegree *= 256;
									cTmp1++;
								}
								
								var iResult = nResult;
								
								if ((data[cntr + nEventDataLen - 1] & 0x80) != 0)
								{
									iResult *= -1;
								}
								
								// The sign is written apart from the unsigned nResult, so magnitudes
								// under 1000 keep it too.
								strContentMessage = string.Format("{0}{1}.{2,-3:D3}", iResult < 0 ? "-" : "", nResult / 1000, nResult % 1000);
							}
							break;

						case JournalIDDataType.MIRAJ_ID_DATA_TYPE_INT_HEXFORMAT:
							if (nEventDataLen != 0)
							{
								Int64 nResult = 0;
								Int64 nDegree = 1;

								UInt16 cTmp1 = 0;
								
								for (int i = 0; i < nEventDataLen; i++)
								{
									nResult += data[cntr + cTmp1] * nDegree;
									nDegree *= 256;
									cTmp1++;
								}
								
								strContentMessage = nResult.ToString("X");
								
								// The hex output is padded to an even number of digits, so 0xABC
								// is shown as "0ABC".
								if ((strContentMessage.Length % 2) != 0)
								{
									strContentMessage = strContentMessage.Insert(0, "0");
								}
							}
							break;

						case JournalIDDataType.MIRAJ_ID_DATA_TYPE_STRELEC:
							if (nEventDataLen != 0)
							{
								Int64 nResult = 0;
								Int64 nDegree = 1;

								UInt16 cTmp1 = 0;
								
								for (int i = 0; i < nEventDataLen; i++)
								{
									nResult += data[cntr + cTmp1] * nDegree;
									nDegree *= 256;
									cTmp1++;
								}
								
								strContentMessage = nResult.ToString("X");

								if ((strContentMessage.Length % 2) != 0)
								{
									strContentMessage = strContentMessage.Insert(0, "0");
								}
							}
							break;
						#endregion
					}

					// The parsers above read from cntr without advancing it, so the whole payload
					// is skipped here.
					cntr += nEventDataLen;

					if (strContentMessage != "")
					{
						strEventMsg += ", " + strEventDataMessage + ": " + strContentMessage;
					}
					else
					{
						strEventMsg += ", ";
					}

					le.Text = 
						strEventMsg + 
						" (Код соб.=" + 
						nEventID + 
						",Раздел=" + 
						nEventStructBank + 
						",Адрес=" + 
						nEventDeviceAddress + 
						",ID устр.=" + 
						nEventDeviceID + 
						",Тип устр.=" + 
						nEventDeviceType + 
						",ID сообщ.=" + 
						nEventMessageID + 
						",ID спи=" + 
						nEventStructID + 
						")";
				}
				else if (recType == 4)
				{
					var nTmType = data[cntr];
					cntr++;

					var fTmData = BitConverter.ToSingle(data, cntr);
					cntr += 4;

					le.PrependCounter = false;
					le.Text = string.Format("Телеметрия, (Канал={0}, Данные={1})", nTmType, fTmData.ToString("F6").Replace(',', '.'));
				}
				else if ((recType == 10) || (recType == 11))
				{
					var nTmGroupID = data[cntr];
					cntr++;

					var nTmType = data[cntr];
					cntr++;

					var fTmData = BitConverter.ToSingle(data, cntr);
					cntr += 4;

					le.PrependCounter = false;
					le.Text = string.Format("Телеметрия, (Группа={0}, Канал={1}, Данные={2})", nTmGroupID, nTmType, fTmData.ToString("F6").Replace(',', '.'));

					if (recType == 11)
					{
						//1-й байт GPS переменная длина
						int nGpsLen = data[cntr];

						if (nGpsLen != 6)
						{
							JournalLogParseError(ref le, "ОШИБКА ЖУРНАЛА: декодирование типа записи Событие с GPS, данные повреждены");
							nextAddress = next;
							jrLogEvents.Add(le);
							return jrLogEvents;
						}
						cntr++;

						var nTmYear2 = ((data[cntr] & 0x3F) + 2000);
						var isTmMonth2 = ((data[cntr] & 0xC0) >> 6) | ((data[cntr + 1] & 0x03) << 2); ;
						cntr++;

						var isTmDate2 = (data[cntr] & 0x7C) >> 2;
						var isTmHour2 = ((data[cntr] & 0x80) >> 7) | ((data[cntr + 1] & 0x0F) << 1);
						cntr++;

						var isTmMinute2 = ((data[cntr] & 0xF0) >> 4) | ((data[cntr + 1] & 0x03) << 4);
						cntr++;

						var isTmSecond2 = (data[cntr] & 0xFC) >> 2;
						cntr++;

						string TmGps = string.Format("{0:D2}.{1:D2}.{2:D4} {3:D2}:{4:D2}:{5:D2}", 
						                             isTmDate2, isTmMonth2, nTmYear2, isTmHour2, isTmMinute2, isTmSecond2);

						le.Gps = ThrGpsDataParse(data, ref cntr, false);
					}
				}
				else if (recType == 8)
				{
					var strTextSize = data[cntr];
					cntr++;
					// Text records are decoded as Windows-1251 with a one-byte length prefix, so
					// there are at most 255 bytes.
					le.Text = Encoding.GetEncoding(1251).GetString(data, cntr, strTextSize);
					cntr += strTextSize;
				}
				else
				{
					// An unsupported type advances only one byte past the timestamp, so the
					// records that follow may be misaligned.
					cntr++;
					le.Text = "Неподдерживаемое событие!";
					Program.TraceMod(DebugLevel.Error, "Journal", "Ошибка 4 ThrGetJrEvent - неподдерживаемое событие!");
				}

				jrLogEvents.Add(le);
			}

			nextAddress = next;
			return jrLogEvents;
		}
		#endregion

		#region Для парсинга GPS.
		///<summary>
		///Для парсинга GPS.
		///</summary>
		///<param name="protoIn">Буфер данных.</param>
		///<param name="offs">Смещение в буфере.</param>
		///<param name="isConvertSpeed">true - пересчитать скорость из узлов в км/ч.</param>
		///<returns>Текстовое описание данных GPS.</returns>
		private string ThrGpsDataParse (Byte[] protoIn, ref int offs, bool isConvertSpeed)
		{
			byte uTmp;
			
			uTmp = protoIn[offs];
			offs += sizeof(byte);
			var uFlags = uTmp;
			
			var uLatitude = BitConverter.ToUInt32(protoIn, offs);
			offs += sizeof(UInt32);
			
			uTmp = protoIn[offs];
			offs += sizeof(byte);
			
			var uLongitude = BitConverter.ToUInt32(protoIn, offs);
			offs += sizeof(UInt32);
			
			uTmp = protoIn[offs];
			offs += sizeof(byte);
			
			var nSpeed = BitConverter.ToUInt16(protoIn, offs);
			offs += sizeof(UInt16);
			var nAzimut = BitConverter.ToUInt16(protoIn, offs);
			offs += sizeof(UInt16);
			
			var nSat = protoIn[offs];
			offs += sizeof(byte);
			
			//вычисление координат
			double dCoords;
			int nDegree;
			
			// The raw value is degrees and minutes (DDMM.MMMM × 10000). For example, 55453000
			// gives 5545.3, which is 55 + 45.3/60 = 55.755.
			dCoords = (uLatitude / 10000.0);
			nDegree = (int)(dCoords / 100);
			double dPos1 = nDegree + ((dCoords - (nDegree * 100)) / 60.0);
			
			dCoords = (uLongitude / 10000.0);
			nDegree = (int)(dCoords / 100);
			double dPos2 = nDegree + ((dCoords - (nDegree * 100)) / 60.0);
	
			double fSpeed = nSpeed;
			fSpeed /= 100.0;
			double fAzimut = nAzimut;

			if (_devTyp == MirevelDeviceTyp.Sibir_100)
			{
				// Sibir_100 always converts knots to km/h and stores the azimuth in tenths. Other
				// devices convert only when asked and store the azimuth in hundredths.
				fSpeed *= 1.852d;
				fAzimut /= 10.0;
			}
			else
			{
				if (isConvertSpeed)
				{
					fSpeed *= 1.852d;
				}
				
				fAzimut /= 100.0;
			}

			//запись в результирующий список
			return string.Format("[F: {0}, {1}] Широта={2}, Долгота={3}, Спутников={4}, Скорость={5}, Курс={6}", 
			                     ((uFlags & 1) != 0) ? "Валидн." : "Невалидн.", ((uFlags & 2) != 0) ? "Движение" : "Стоянка", 
			                     dPos1.ToString("F6").Replace(',', '.'), dPos2.ToString("F6").Replace(',', '.'), 
			                     (int)nSat, fSpeed.ToString("F6").Replace(',', '.'), fAzimut.ToString("F6").Replace(',', '.'));
		}
		#endregion

		#region Конвертация массива байт в строку.
		///<summary>
		///Конвертация массива байт в строку.
		///</summary>
		///<param name="arr">Массив байт.</param>
		///<param name="fromArr">Начальный индекс.</param>
		///<param name="lengthArr">Длина.</param>
		///<returns>Строка.</returns>
		private string ThrBytesToStr (byte[] arr, int fromArr, int lengthArr)
		{
			for (var i = fromArr; i < (lengthArr + fromArr); i++)
			{
				// The text stops at the first NUL. A NUL in the first byte gives an empty string.
				if (arr[i] == '\0')
				{
					if (i == fromArr)
					{
						return "";
					}
					
					return Encoding.Default.GetString(arr, fromArr, (i - fromArr));
				}
				
				//замена управляющих кодов ASCII на точку
				if (arr[i] <= 31)
				{
					// Control bytes are overwritten in the caller's buffer, not in a copy.
					arr[i] = (byte)'.';
				}
			}
			
			return Encoding.Default.GetString(arr, fromArr, lengthArr);
		}
		#endregion
		#endregion
	}
	#endregion
}
