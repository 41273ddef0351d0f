using System;

namespace SolteRex
{
  /// <summary>
  /// Открыть интерфейс.
  /// </summary>
  public class MsrvCmdInterfaceOpen : MsrvCommand
  {
    // Интерфейс.
    private MirevelInterfaceType _iFace;
    // ID.
    private byte _interfaceId;
    // Биты данных.
    private byte _dataBits;
    // Четность.
    private MirevelSerialParity _parity;
    // Стоп-биты.
    private MirevelSerialStopbits _stopBits;
    // Скорость.
    private UInt32 _speed;
    // Таймаут.
    private UInt16 _ifaceTimeout;

    // Конструктор команды.
    public MsrvCmdInterfaceOpen(MirevelInterfaceType iFace, byte interfaceId, byte dataBits,
      MirevelSerialParity parity, MirevelSerialStopbits stopBits, UInt32 speed, UInt16 ifaceTimeout)
      : base(0, MsrvCommandCode.MSRV_INTERFACE_OPEN)
    {
      _iFace = iFace;
      _interfaceId = interfaceId;
      _dataBits = dataBits;
      _parity = parity;
      _stopBits = stopBits;
      _speed = speed;
      _ifaceTimeout = ifaceTimeout;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // Layout is 11 bytes: type, id, data bits, parity, stop bits, then little-endian 32-bit
      // speed at 5 and 16-bit timeout at 9.
      byte[] buf = new byte[11];
      Mem.PutByte8(buf, 0, (byte)_iFace);
      Mem.PutByte8(buf, 1, _interfaceId);
      Mem.PutByte8(buf, 2, _dataBits);
      Mem.PutByte8(buf, 3, (byte)_parity);
      Mem.PutByte8(buf, 4, (byte)_stopBits);
      Mem.PutByte32(buf, 5, _speed, Endianess.Little);
      Mem.PutByte16(buf, 9, _ifaceTimeout, Endianess.Little);
      return buf;
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
    }
  }

  /// <summary>
  /// Закрыть интерфейс.
  /// </summary>
  public class MsrvCmdInterfaceClose : MsrvCommand
  {
    // Интерфейс.
    private MirevelInterfaceType _iFace;
    // ID.
    private byte _interfaceId;

    // Конструктор команды.
    public MsrvCmdInterfaceClose(MirevelInterfaceType iFace, byte interfaceId)
      : base(0, MsrvCommandCode.MSRV_INTERFACE_CLOSE)
    {
      _iFace = iFace;
      _interfaceId = interfaceId;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // Fixed 8-byte packet: type and id, with the other six bytes zeroed.
      byte[] buf = new byte[8];
      Mem.PutByte8(buf, 0, (byte)_iFace);
      Mem.PutByte8(buf, 1, _interfaceId);
      Array.Clear(buf, 2, 8 - 2); // Зачистка остальных байт пакета.
      return buf;
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
    }
  }

  /// <summary>
  /// Послать данные в интерфейс.
  /// </summary>
  public class MsrvCmdInterfaceSend : MsrvCommand
  {
    // Интерфейс.
    private MirevelInterfaceType _iFace;
    // ID.
    private byte _interfaceId;
    // Буфер.
    private byte[] _buffer;

    // Конструктор команды.
    public MsrvCmdInterfaceSend(MirevelInterfaceType iFace, byte interfaceId, byte[] buffer)
      : base(0, MsrvCommandCode.MSRV_INTERFACE_SEND)
    {
      _iFace = iFace;
      _interfaceId = interfaceId;
      _buffer = buffer;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // Length is cast to 16 bits; a buffer over 65535 bytes would make the copy run past the
      // smaller array.
      UInt16 size = (UInt16)_buffer.Length;
      // Layout: type, id, 16-bit little-endian length, then the data.
      byte[] buf = new byte[2 + 2 + size];
      Mem.PutByte8(buf, 0, (byte)_iFace);
      Mem.PutByte8(buf, 1, _interfaceId);
      Mem.PutByte16(buf, 2, size, Endianess.Little);
      Mem.Copy(buf, 4, _buffer, 0, size);
      return buf;
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
    }
  }

  /// <summary>
  /// Подать АТ-команду на Модем.
  /// </summary>
  public class MsrvCmdExecAt : MsrvCommand
  {
    // Команда AT для выполнения.
    private string _atCommand;
    // Ответ СТС-радио.
    private string _atReply;

    /// <summary>
    /// Команда AT для выполнения.
    /// </summary>
    public string AtCommand
    {
      get { return _atCommand; }
      set { _atCommand = value; }
    }

    /// <summary>
    /// Ответ СТС-радио.
    /// </summary>
    public string AtReply
    {
      get { return _atReply; }
      set { _atReply = value; }
    }

    // Конструктор команды.
    public MsrvCmdExecAt(string atCommand)
      : base(0, MsrvCommandCode.MSRV_EXEC_AT)
    {
      AtCommand = atCommand;
      AtReply = "";
    }

    // Собрать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // Length is counted in characters but the bytes come from the system ANSI encoding, and it
      // is stored in one byte, so commands must fit 255 single-byte characters.
      Int32 cmdlen = AtCommand.Length;
      byte[] buffer = new Byte[2 + cmdlen];
      // First byte is the interface number, always 0 here.
      Mem.PutByte8(buffer, 0, 0); 
      Mem.PutByte8(buffer, 1, (Byte)cmdlen);
      Mem.Copy(buffer, 2, System.Text.Encoding.Default.GetBytes(AtCommand), 0, cmdlen);
      return buffer;
    }

    // Получить ответ на запрос.
    protected override void OnFillAnswer(byte[] data)
    {  
      AtReply = "";
      // A reply of two bytes or fewer is treated as the modem giving no answer, and a fixed
      // message is reported instead.
      if (data.Length > 2)
      {
        ByteList blist = new ByteList(data);
        blist.GetByte8(); // Interface.
        int cmdlen = blist.GetByte8(); // Command length.
        // The reply text length comes from the second byte of the reply.
        AtReply = blist.GetString(cmdlen, " ");
      }
      else
        AtReply = "Нет ответа от модема";
    }
  }
}
