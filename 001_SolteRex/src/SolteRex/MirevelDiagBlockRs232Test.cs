namespace SolteRex
{
  /// <summary>
  /// Блок диагностики - тест аналогово входа RS232.
  /// </summary>
  public class MirevelDiagBlockRs232Test : MirevelDiagBlockBase
  {
    public MirevelDiagBlockRs232Test()
      : base(MirevelDiagBlockTyp.TestRs232)
    { 
    }
 
    // Выборка.
    protected override byte[] Read()
    {
      // Nothing is read and Write always reports success, so this block has no data of its own.
      return null;
    }

    protected override bool Write(byte[] buffer)
    {
      return true;
    }
  }
}
