using System;
using System.Collections.Generic;
using System.Threading;

namespace SolteRex
{
	/// <summary>
	/// Wraps a serial channel and drives a modem with AT commands: init, dial, pass data through,
	/// then hang up on close.
	/// </summary>
	public class ChannelModem : LinkBase
	{
		public const string GSM_INIT_STRING = "ATV1Q0E0&D2S0=0;+FCLASS=0;+CSNS=4;+IFC=0,0;+CBST=7,0,1;+CMEE=0;+CSMS=1;+CMGF=0;+CLIP=1;+CNMI=2,0,0,0,0;+CREG=1;+WAIP=1;+CRC=1;+WIND=0";

		private LinkBase	_channel;
		private string		_telephone, _initString;
		private byte[]		_evData;
		private object		_evDataLock;

		public LinkBase  Channel
		{
			get { return _channel;  }
			set { _channel = value; }
		}

		/// <summary>
		/// Номер телефона основной сети
		/// </summary>
		public string Telephone
		{
			get { return _telephone; }
			set { _telephone = value; }
		}

		public string InitString
		{
			get { return _initString; }
			set { _initString = value; }
		}

		public ChannelModem()
			:base(ModuleTyp.ChannelModem, "MODEM")
		{
			_channel	= null;
			Telephone	= "";
			InitString	= "";
			_evData		= null;
			_evDataLock	= new object();
		}
		
		// Установить соединение 
		protected override bool OnOpen()
		{

			// Открыть канал обмена
			if(!_channel.Open())
			{
				LastError = _channel.LastError;
				return false;
			}

			// RTS and DTR control need the serial port, so any other channel type is closed and
			// rejected.
			ChannelSerial serialChannel = _channel as ChannelSerial;
			if(serialChannel == null)
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка типа канала, не COM порт");
				trace_ERROR(LastError.Message);
				_channel.Close();
				return false;
			}

			// Suppressing the dump keeps AT traffic out of the serial channel's data dump.
			serialChannel.IsDumpSupressed = true;
			serialChannel.SerialPort.RtsEnable = true;
			
			
			// Команда 'at' (телефон смотрит на порт, ответит Ok)
			string reply = "";
			if(!ModemTalk("at", ref reply, 1, "ok"))
			{
				_channel.Close();
				return false;
			}

			// Ответ не содержит подстроку "ok"
			if(!reply.ToLower().Contains("ok"))
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка команды 'at', ответ: " + reply);
				trace_ERROR(LastError.Message);
				_channel.Close();
				return false;
			}


			// Команда инициализации модема
			string cmdInit;
			if(InitString == "")	cmdInit = GSM_INIT_STRING;
			else					cmdInit = InitString;

			reply = "";
			// Only an empty reply aborts here, so a default init string answered without "ok"
			// still goes on to dialling. A custom InitString is checked for "ok" just below.
			if(!ModemTalk(cmdInit, ref reply, 2, "ok") && reply == "")
			{
				// Модем не ответил на команду инициализации
				_channel.Close();
				return false;
			}

			// Ответ на заданную строку инициализации не содержит подстроку "ok"
			if(InitString != "" && !reply.ToLower().Contains("ok"))
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка команды '" + cmdInit + "', ответ: " + reply);
				trace_ERROR(LastError.Message);
				_channel.Close();
				return false;
			}



			// Проверим номер
			if(Telephone == "")
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Не указан номер телефона основной сети");
				trace_ERROR(LastError.Message);
				_channel.Close();
				return false;
			}


			// DTR is raised before dialling. OnClose drops it to leave data mode.
			serialChannel.SerialPort.DtrEnable = true;

			// Соединиться с номером телефона
			if(ModemTalk("atd" + Telephone, ref reply, 120, null) == false)
			{
				// OnClose runs ModemTalk, which overwrites LastError, so the dial error is saved
				// and restored afterwards.
				ModuleError save = LastError;
				OnClose();
				LastError = save;
				return false;
			}
			// Ответ не содержит подстроку "connect"
			if(!reply.ToLower().Contains("connect"))
			{
				// OnClose runs first, so the connect error set after it is the one that remains.
				OnClose();
				LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка подключения, номер '" + Telephone + "': " + reply);
				trace_ERROR(LastError.Message);
				return false;
			}
			
			
			// Далее только обмен данными, подключить обработчик сообщений
			_channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceivedInDataMode);

			// The data-mode handler is attached only after "connect", so command replies before
			// this are not passed on.
			return true;
		}


		// Закрыть соединение
		protected override bool OnClose()
		{
			// This stays null if ModemTalk fails before assigning it. The check below reads it
			// only after a true result.
			string reply = null;

			ChannelSerial serialChannel = _channel as ChannelSerial;
			
			// Отключить обработчик сообщений
			_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInDataMode);

			// Guard time before and after "+++" lets the modem treat it as an escape sequence
			// rather than data.
			System.Threading.Thread.Sleep(1500);	// Справка модема: Поддержка последовательности ЗНАК-ЗНАК-ЗНАК-пассивное ожидание 1 с
			_channel.SendString("+++");			// вход в командный режим, иначе модем будет упорно ждать следующих данных от основной программы, а нам нужен обмен текстом
			System.Threading.Thread.Sleep(1500);	// Справка модема: Пассивное ожидание минимум 1 с до следующих вводов данных

			// Сбросить DTR для модема, уходим в режим ввода команд
			if(serialChannel != null)
				serialChannel.SerialPort.DtrEnable = false;

			System.Threading.Thread.Sleep(200);		// Справка модема: При снижении напряжения на входе DTR модем переходит в режим команд с задержкой на 2-3 мсек без отключения вызова. 

			// Разорвать соединение
			if(ModemTalk("ath0", ref reply, 1, "ok") && !reply.ToLower().Contains("ok"))
			{
				// Hang-up is retried once, and its result is not checked.
				trace_ERROR("Ошибка разрыва соединения: " + reply);
				ModemTalk("ath0", ref reply, 1, "ok");				
			}


			// Снова переключиться к модему, переходим в режим связи
			if(serialChannel != null)
				serialChannel.SerialPort.DtrEnable = true;
			
			
			// The channel is closed only after DTR has been restored.
			_channel.Close();
			
			return true;
		}


		// Передать данные
		protected override bool OnSend(byte [] buffer)
		{
			bool rez = _channel.SendBytes(buffer);
			
			return rez;
		}
		

		/// <summary>
		/// Подать на модем команду и подождать подстроку в ответе
		/// </summary>
		/// <param name="modemReply">Ответ модема на команду</param>
		/// <param name="expectedSubStr">Ждать в ответе подстроку</param>
		private bool ModemTalk(string cmd, ref string modemReply, int secTimeout, string expectedSubStr)
		{
			// Bytes from an earlier command are dropped, so they cannot be taken as this command's
			// reply.
			_evData = null;
			// Every return path below detaches this handler again. Otherwise a second ModemTalk
			// would attach a duplicate and every byte would be appended twice.
			_channel.DataReceived += new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);

			// Если передана команда
			if(cmd != "")
			{
				trace_NOTIFY("Команда '" + cmd + "'");


				// Отправить команду
				if(_channel.SendString(cmd + "\r") == false)
				{
					LastError = _channel.LastError;
					_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);
					return false;
				}
			}


			trace_NOTIFY("Ожидание ответа модема " + secTimeout + " секунды...");
			string reply;
			// The loop polls every 100 ms, so secTimeout 2 gives 20 polls, about 2 s, plus any
			// extra sleeps.
			for(int i = 0; i < secTimeout * 10; i++)
			{
				System.Threading.Thread.Sleep(100);

				lock(_evDataLock)
				{
					reply = ModemReply();

					// Если был ответ, завершить цикл, если нужно
					if(reply.Length > 0)
					{
						if(expectedSubStr == null)
						{
							// Получили ответ и не ждем что-то конкретное, завершить цикл ожидания
							i = secTimeout * 10;	// Закончить цикл, но вернуть TRUE
							// The wait releases the lock, so received data can still be appended
							// while it lasts.
							Monitor.Wait(_evDataLock, 50);		// подождать время формирования ответа (если мал, не успеет пройти вся строка ответа)
						}
						else
						{
							// Если содержит подстроку, сразу закончить цикл, а результат проверить потом
							if(reply.ToLower().Contains(expectedSubStr.ToLower()))
							{
								i = secTimeout * 10;	// Закончить цикл, но вернуть TRUE
								Monitor.Wait(_evDataLock, 50);		// подождать время формирования ответа (если мал, не успеет пройти вся строка ответа)
							}
						}
					}
				}

				// Дать отмениться
				if(EventInterrupt != null && EventInterrupt.WaitOne(0) == true)
				{
					LastError = new ModuleError(ModuleErrorCode.Exception, "Операция отменена пользователем");
					trace_NOTIFY(LastError.Message);
					_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);
					return false;
				}
			}

			// The reply is read again here and may include bytes that arrived after the match.
			lock(_evDataLock)
			{
				modemReply = ModemReply();
			}

			_channel.DataReceived -= new ModuleDataReceivedEventHandler(EventDataReceivedInCommandMode);


			if(modemReply == "")
			{
				LastError = new ModuleError(ModuleErrorCode.Exception, "Нет ответа от модема");
				trace_ERROR(LastError.Message);
				return false;
			}
			else if(expectedSubStr != null)
			{
				if(!modemReply.ToLower().Contains(expectedSubStr.ToLower()))
				{
					trace_ERROR("Ответ '" + modemReply + "' не содержит: '" + expectedSubStr + "'");
					return false;
				}
			}
			trace_NOTIFY("Ответ '" + modemReply + "'");
			return true;
		}


		// Текущий ответ модема
		private string ModemReply()
		{
			if(_evData != null)
			{
                // Из данных извлечь строку-ответ, когда закончится, по признаку 13/10
                List<byte> arr = new List<byte>();
				bool endOfReply = false;
                for (int i = 0; i < _evData.Length; i++)
                {
					// CR becomes a space and LF is dropped, e.g. "OK\r\n" gives "OK ". Until a CR
					// or LF arrives, the reply counts as empty.
					if(_evData[i] == 13)
					{
						arr.Add(32);		// пробел вместо 13
						endOfReply = true;
					}
					else if(_evData[i] == 10)
					{
						endOfReply = true;
					}
					else
					{
						arr.Add(_evData[i]);
					}
                }
				
				// Если все нашли, вернуть ответ модема
				if(endOfReply)
                    return Conv.BufferToString(arr.ToArray(), null);
			}
			return "";
		}


		// Обработчик приема (если способы приема описать через if/else, то это блокирует обработчики в других местах
		private void EventDataReceivedInCommandMode(object sender, byte [] buffer)
		{
			lock(_evDataLock)
			{
				// Вычислить длину массива накопленных данных, добавить к ней полученные данные
				int saveLng = 0;
				if(_evData != null && _evData.Length > 0)
					saveLng = _evData.Length;

				// Создать массив новых данных (весь накоплено + вновь поступившие)
				byte [] newData = new byte [saveLng + buffer.Length];
				if(saveLng > 0)
					Mem.Copy(newData, 0, _evData, 0, _evData.Length);
				Mem.Copy(newData, saveLng, buffer, 0, buffer.Length);

				// Подключить новый массив данных
				_evData = newData;
			}
		}

		// Обработчик приема (если способы приема описать через if/else, то это блокирует обработчики в других местах
		private void EventDataReceivedInDataMode(object sender, byte [] buffer)
		{
			// In data mode, received bytes go straight to this module's subscribers.
			RaiseDataReceived(buffer);
		}
	}
}
