using System;

using System.Threading;


namespace SolteRex
{
  //----------------------------------------------------------------------------
  // Модуль обработки протокола Xmodem
  //----------------------------------------------------------------------------
  public class ProtoXmodem : LinkBase 
  {
    /// <summary>
    /// Input buffer holds 1024 bytes and Receive resets parsing when it fills. A data block is 128
    /// bytes, which PreparePacket frames as 133.
    /// </summary>
    public const int XMODEM_BUF_SIZE = 128 * 8;
    public const int XMODEM_DATA_SIZE = 128;
    
    public const byte XMODEM_SOH    = 0x01;
    public const byte XMODEM_EOT    = 0x04;
    public const byte XMODEM_ACK    = 0x06;
    public const byte XMODEM_NAK    = 0x15;
    /// <summary>
    /// 0x17 opens a two-byte reply.
    /// </summary>
    public const byte XMODEM_NAK2   = 0x17;
    public const byte XMODEM_SYMBOL_C = 0x43;


    private LinkBase _channel;
    private int _timeOut;
    private int _parserStage;
    private byte[] _bufIn;
    private int _countIn;
    private AutoResetEvent _eventRead;

    /// <summary>
    /// Holds the first reply parsed since it was last cleared. Later replies are dropped until it
    /// is set to null again.
    /// </summary>
    private byte[] _readPacket;

    /// <summary>
    /// Count of acknowledged blocks. The block number sent is this plus one, so after sync the
    /// first block goes out as 1.
    /// </summary>
    private int _packetNum; // номер пакета

    /// <summary>
    /// Канал коммуникации
    /// </summary>
    public LinkBase Channel
    {
      get { return _channel; }
      set { _channel = value; }
    }
    /// <summary>
    /// Таймаут операции в миллисекундах
    /// </summary>
    public int TimeOut
    {
      get { return _timeOut; }
      set { _timeOut = value; }
    }

    //----------------------------------------------------------------------------
    // конструктор
    //----------------------------------------------------------------------------
    public ProtoXmodem()
      : base(ModuleTyp.ProtoXmodem, "XModem")
    {
      _channel = null;

      _bufIn = new byte[XMODEM_BUF_SIZE];
      ResetProto();

      _eventRead = new AutoResetEvent(false);

      // Default reply wait for SendPacketGetAnswer, in milliseconds.
      TimeOut = 3000;

      _readPacket = null;
      _packetNum = 0;
    }

    //----------------------------------------------------------------------------
    // Открыть
    //----------------------------------------------------------------------------
    protected override bool OnOpen()
    {
      ResetProto();

      // подписываемся на событие возникновения входящих данных
      _channel.DataReceived += EventDataReceived;

      // The handler must be attached before waiting, since the 'C' arrives only through
      // DataReceived. WaitBigC waits with no time limit.
      if (WaitBigC()) return true;

      // On failed sync the handler is detached so the channel stops feeding this parser.
      _channel.DataReceived -= EventDataReceived;

      return false;
    }

    //----------------------------------------------------------------------------
    // Закрыть
    //----------------------------------------------------------------------------
    protected override bool OnClose()
    {
      // Detached first, so any reply to the EOT below is not parsed.
      _channel.DataReceived -= EventDataReceived;

      // отправить EOT в порт
      OnSend(new byte[1] { XMODEM_EOT });
      return true;
    }

    //----------------------------------------------------------------------------
    // Послать в порт
    //----------------------------------------------------------------------------
    protected override bool OnSend(byte[] buffer)
    {
      return Channel.SendBytes(buffer);
    }

    //----------------------------------------------------------------------------
    // Событие от порта, прилетели данные
    //----------------------------------------------------------------------------
    void EventDataReceived(object sender, byte[] buffer)
    {
      Receive(buffer);
    }

    //----------------------------------------------------------------------------
    // Разбор входящего потока
    //----------------------------------------------------------------------------
    public void Receive(byte[] buffer)
    {
      // пробегаемся по всем полученным байтам из порта
      for (int i = 0; i < buffer.Length; i++)
      {
        // очередной принятый байт из порта
        byte dat = buffer[i];

        // добавляем входящии байт в буфер
        _bufIn[_countIn++] = dat;

        // в зависимости от стадии обработки (в которой находимся)
        switch (_parserStage)
        {
          // 0-я стадия, ищем начало пакета
          case 0:
            if (dat == XMODEM_NAK2)
            { // принят символ 0x17, за ним следует еще один байт ответа
              _parserStage = 1;
            }
            
            else if ((dat == XMODEM_ACK) || 
                     (dat == XMODEM_NAK) ||
                     (dat == XMODEM_SYMBOL_C))
            { 
              // однобайтовый ответ: ACK / NAK или символ "C"

              // сформируем данные пакета
              byte[] packet1 = Mem.Clone(_bufIn, 0, 1);

              // обрабатываем принятую посылку
              OnPacket(packet1);

              // готовимся к приему новой посылки
              ResetProto();
            }
            else ResetProto();

            break;

          // 1-я стадия, прием второго байта двубайтового ответа
          case 1:
            // Every byte is stored before the switch, so the two bytes sit at indexes 0 and 1.
            // Stage 1 always ends the reply after one more byte, whatever it is.
            if (_bufIn[0] == XMODEM_NAK2)
            {
              // сформируем данные пакета
              byte[] packet1 = Mem.Clone(_bufIn, 0, 2);

              // обрабатываем принятую посылку
              OnPacket(packet1);
            }
          
            // готовимся к приему новой посылки
            ResetProto();
            break;
        }

        // переполнение входного буфера
        if (_countIn >= XMODEM_BUF_SIZE)
        {
          // готовимся к приему новой посылки
          ResetProto();
          // Reached once 1024 bytes pile up without a complete reply; resetting keeps _countIn
          // inside _bufIn.
          continue;
        }
      }
    }

    //----------------------------------------------------------------------------
    // Сброс разбора
    //----------------------------------------------------------------------------
    private void ResetProto()
    {
      // Stage 0 expects the next byte at index 0, so both fields reset together.
      _parserStage = 0;
      _countIn = 0;
    }

    //----------------------------------------------------------------------------
    // Обработка входящего пакета
    //----------------------------------------------------------------------------
    private void OnPacket(byte[] buffer)
    {
      // The first reply wins. A second one arriving before the waiter clears _readPacket is traced
      // and discarded.
      if (_readPacket == null)
      {
        _readPacket = buffer;
        _eventRead.Set();
      }
      else trace_ERROR("Произошла коллизия входящих XMODEM пакетов, пакет пропущен");
    }

    //----------------------------------------------------------------------------
    // Ждать ответный пакет, отмена, таймаут
    //----------------------------------------------------------------------------
    public byte[] WaitPacket(int timeout)
    {
      byte[] answer = null;

      int index=0;
      if (EventInterrupt != null)
      {
        // WaitAny returns 0 for a reply, 1 for EventInterrupt and WaitHandle.WaitTimeout
        // otherwise. A timeout of -1 waits indefinitely.
        index = WaitHandle.WaitAny(new WaitHandle[] { _eventRead, EventInterrupt }, timeout);
      }
      else
      {        
        index = WaitHandle.WaitAny(new WaitHandle[] { _eventRead }, timeout);
      }     

      // Only the reply index returns data. Interrupt and timeout return null, with the reason in
      // LastError.
      if (index == 0)
      {
        LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Ok.ToText());
        answer = _readPacket;
      }
      else if (index == 1)
      {
        LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Interrupted.ToText());
      }
      else // по таймауту
      {
        LastError = new ModuleError(ModuleErrorCode.Exception, ProtoError.Timeout.ToText());
      }

      return answer;
    }

    //-------------------------------------------------------------
    // Ждем в эфире символ 'C'
    //-------------------------------------------------------------
    public bool WaitBigC()
    {
      trace_NOTIFY("Синхронизация с устройством (XMODEM)");

      // Cleared so only a reply arriving from here on can satisfy the wait.
      _readPacket = null;
      _eventRead.Reset();
      byte[] inPacket = WaitPacket(-1);
      if (inPacket == null) return false;

      // Only a lone 'C' counts as sync. It restarts block numbering so the first block is numbered
      // 1.
      if ((inPacket.Length == 1) && (inPacket[0] == XMODEM_SYMBOL_C))
      {
        _packetNum = 0;
        return true;
      }

      return false;
    }

    //-------------------------------------------------------------
    // Отправка пакета и получение ответа
    //-------------------------------------------------------------
    public override byte[] SendPacketGetAnswer(MsrvSubpacket subPacket, byte cmdAdr, int cmdNumber, byte[] cmdData, int timeoutMsOverride=0)
    {
      // должен быть только пакет MFTP
      if (subPacket != MsrvSubpacket.Mftp)
      {
        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка типа передачи, поддерживаются лишь MFTP пакеты");
        return null;
      }
      
      // нет данных
      if ((cmdData == null) || cmdData.Length == 0)
      {
        LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка передачи, нет данных");
        return null;
      }      
      cmdData = PreparePacket(cmdData);
      // Cleared before sending, because the reply may arrive on the channel's thread before
      // WaitPacket starts.
      _readPacket = null;
      _eventRead.Reset();
      if (OnSend(cmdData) == false)
      {
        LastError = _channel.LastError;
        return null;
      }

      byte[] inPacket = WaitPacket(TimeOut); // ждем ответный пакет
      if (inPacket != null)
      {
        if (inPacket.Length == 1)
        {
          if (inPacket[0] == XMODEM_ACK)
          {
            // подтверждение
            _packetNum++; // на следующий раз номер пакета больше на 1

            // вернем заголовок
            byte[] result = new byte[(3 + 1 + 1)]; // 0 - признак, 1,2 - номер пакета, 3,4 - размер блока

            // Five-byte header holding flag 0, then the block count and the block size, both
            // little-endian. After the first ACK it reads 00 01 00 80 00.
            Mem.PutByte8(result, 0, 0);
            Mem.PutByte16(result, 0 + 1, (ushort)_packetNum, Endianess.Little);
            Mem.PutByte16(result, 2 + 1, (ushort)XMODEM_DATA_SIZE, Endianess.Little);

            return result;
          }
          else if (inPacket[0] == XMODEM_NAK)
          {
            // ошибка
            LastError = new ModuleError(ModuleErrorCode.Exception, "Пакет не подтвержден устройством");
            // A NAK leaves _packetNum unchanged, so resending the same data reuses the block
            // number.
            return null;
          }
          else
          {
            LastError = new ModuleError(ModuleErrorCode.Exception, "Не известный код ответа устройства: " + inPacket[0]);
            return null;
          }
        }
        else if (inPacket.Length == 2)
        {
          // двубайтовый ответ устройства
          if (inPacket[0] == XMODEM_NAK2)
          {
            // A 0x17 reply returns only its second byte and leaves the block number unchanged.
            byte[] result = new byte[1];
            Mem.PutByte8(result, 0, inPacket[1]); // только последний байт ответа               
            // отправим его "выше"
            return result;
          }
          else
          {
            LastError = new ModuleError(ModuleErrorCode.Exception, "Не известный двубайтовый код ответа устройства: " + inPacket[0] + ", " + inPacket[1]);
            return null;
          }
        }
        else
        {
          LastError = new ModuleError(ModuleErrorCode.Exception, "Ошибка длины ответа устройства: " + inPacket.Length);
          return null;
        }
      }
      else
      {
        // другие ошибки приема данных
        return null;
      }
    }

    //-------------------------------------------------------------
    // подготовим пакет
    //-------------------------------------------------------------
    public byte[] PreparePacket(byte[] buffer)
    {
      // если пакет нулевой, то не работаем
      if (buffer == null) return null;

      // длинна пакета слишком большая
      if (buffer.Length > XMODEM_DATA_SIZE) return null;

      // подготовим пакет данных
      byte[] cmdPacket = new byte[3 + XMODEM_DATA_SIZE + 2]; // заголовок + данные + CRC      

      // заполним весь буфер значением 0xFF
      for (int i = 0; i < cmdPacket.Length; i++) cmdPacket[i] = 0xFF;

      // The frame is 133 bytes: SOH, number, complement, 128 data bytes, then CRC. Unused data
      // bytes stay 0xFF. Null input or more than 128 bytes returns null.
      Mem.PutByte8(cmdPacket, 0, XMODEM_SOH);
      // Block number wraps as a byte, so _packetNum 255 gives 0x00. The third byte is its
      // complement, e.g. 0x01 then 0xFE.
      Mem.PutByte8(cmdPacket, 1, (byte)(_packetNum + 1));
      Mem.PutByte8(cmdPacket, 2, (byte)(0xFF - (byte)(_packetNum + 1)));
      Mem.Copy(cmdPacket, 3, buffer); // полезная нагрузка

      // The CRC covers only the 128 data bytes and is written high byte first.
      Mem.PutByte16(cmdPacket, 3 + XMODEM_DATA_SIZE, CRCXmodem.Get(cmdPacket, 3, XMODEM_DATA_SIZE), Endianess.Big);

      return cmdPacket;
    }
  }
}
