namespace SolteRex
{
  /// <summary>
  /// Читает телеметрию СИБ.
  /// </summary>
  public class MsrvCmdReadSibAnalogIn2 : MsrvCommand
  {
    // Номер группы.
    private byte _idGroup;
    // Номер канала.
    private byte _idChannel;
    // Вход.
    private float _voltageIn;

    // Телеметрия (30 бит).
    public float VoltageIn
    {
      get { return _voltageIn; }
      set { _voltageIn = value; }
    }

    // Конструктор.
    public MsrvCmdReadSibAnalogIn2(int idGroup, int idChannel)
      : base(0, MsrvCommandCode.MSRV_GET_TELEMETRY_VALUE)
    {
      _idGroup = (byte)idGroup;
      _idChannel = (byte)idChannel;
      VoltageIn = 0;
    }

    // Собрать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // The request is two bytes, group then channel, each already truncated to 8 bits by the
      // constructor.
      byte[] buffer = new byte[2];
      Mem.PutByte8(buffer, 0, _idGroup);
      Mem.PutByte8(buffer, 1, _idChannel);
      return buffer;
    }

    // Получить ответ на запрос.
    protected override void OnFillAnswer(byte[] data)
    {
      // A reply that is not exactly one 4-byte float resets the value to zero instead of keeping
      // the previous one.
      if (data.Length == 4) // float
      {
        ByteList buffer = new ByteList(data);
        VoltageIn = buffer.GetFloat();
      }
      else
        VoltageIn = 0;
    }
  }
}
