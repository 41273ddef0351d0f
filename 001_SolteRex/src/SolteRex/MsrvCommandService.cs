namespace SolteRex
{
  /// <summary>
  /// Команда настройки сервиса.
  /// </summary>
  public class MsrvCommandService : MsrvCommand
  {
    // Блок параметров.
    private MirevelServiceBlockBase _serviceBase;

    /// Блок параметров.
    public MirevelServiceBlockBase ServiceBase
    {
      get { return _serviceBase; } 
    }
      
    // Конструктор команды.
    public MsrvCommandService(int addr, MirevelServiceBlockBase serviceBase)
      : base(addr, MsrvCommandCode.MSRV_SERVICE)
    {
      this._serviceBase = serviceBase;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // The whole service block is sent in one command, with no part-wise splitting.
      byte[] buf = ServiceBase.ToBuffer();
      return buf;
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
      // The raw reply is kept in Data and parsed into the service block.
      Data = data;
      ServiceBase.FromBuffer(data);
    }
  }
}
