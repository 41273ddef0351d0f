namespace SolteRex
{
  /// <summary>
  /// Читает аналоговый вход СИБ.
  /// </summary>
  public class MsrvCmdReadSibAnalogIn : MsrvCommand
  {
    // Номер канала.
    private byte _idChannel;
    // Вход.
    private float _voltageIn;
    // В вольтах.
    private float _voltageReal;

    // Входное напряжение (30 бит).
    public float VoltageIn
    {
      get { return _voltageIn; }
      set { _voltageIn = value; }
    }

    // Напряжение в вольтах.
    public float VoltageReal
    {
      get { return _voltageReal; }
      set { _voltageReal = value; }
    }

    // Конструктор.
    public MsrvCmdReadSibAnalogIn(int idChannel)
      : base(0, MsrvCommandCode.MSRV_GET_ANALOG_INPUT_VALUE)
    {
      _idChannel = (byte)idChannel;
      VoltageIn = 0;
      VoltageReal = 0;
    }

    // Собрать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // The request is a single byte: the channel number, already truncated to 8 bits by the
      // constructor.
      byte[] buffer = new byte[1];
      Mem.PutByte8(buffer, 0, _idChannel);
      return buffer;
    }

    // Получить ответ на запрос.
    protected override void OnFillAnswer(byte[] data)
    {
      // Only a 9-byte reply is parsed: one channel-type byte, then two floats; any other length
      // leaves both voltages unchanged.
      if (data.Length == 4 + 4 + 1) // char + float + float
      {
        ByteList buffer = new ByteList(data);
        // The channel-type byte is read only to advance past it; its value is discarded.
        buffer.GetByte8(); // Тип канала.
        VoltageIn = buffer.GetFloat();
        VoltageReal = buffer.GetFloat();
      }
    }
  }
}
