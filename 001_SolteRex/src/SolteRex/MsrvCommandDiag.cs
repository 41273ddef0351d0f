using System;

namespace SolteRex
{
  /// <summary>
  /// Команда диагностики целиком.
  /// </summary>
  public class MsrvCommandDiag : MsrvCommand
  {
    // Блок параметров.
    private MirevelDiagBlockBase _diagBase;

    /// Блок параметров.
    public MirevelDiagBlockBase DiagBase
    {
      get { return _diagBase; } 
    }
      
    // Конструктор команды.
    public MsrvCommandDiag(int addr, MirevelDiagBlockBase diagBase)
      : base(addr, MsrvCommandCode.MSRV_CMD_DIAG)
    {
      this._diagBase = diagBase;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // In part-wise mode the diagnostic block itself comes first, then the 8-byte header with
      // offset and size.
      if (DiagBase.DiagPartialBlock >= 0)
      {
        ByteList buf = new ByteList();
        buf.AddBuffer(DiagBase.ToBuffer());
        buf.AddByte8(0xAB);
        buf.AddByte8(0xCD);
        buf.AddByte8(0xEF);
        buf.AddByte8(1); // Service 1.
        buf.AddByte16((UInt16)(DiagBase.DiagPartialBlock * DiagBase.DiagGetPartialSize()), Endianess.Little); // Offset block.
        buf.AddByte16((UInt16)(DiagBase.DiagGetPartialSize()), Endianess.Little); // Read size.
        return buf.Buffer;
      }
      else
        return DiagBase.ToBuffer();
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
      if (DiagBase.DiagPartialBlock >= 0)
      {
        // Part 0 resets the accumulator and keeps its first byte; later parts drop their leading
        // descriptor byte so it appears only once.
        if (DiagBase.DiagPartialBlock == 0)
        {
          // Подготовить чистый буфер для разборки всех частей.
          DataPartial = new byte[] { };
        }
        else
        { 
          // Убрать начальный байт (дескриптор диагностики).
          byte[] bufdata = Mem.Clone(data, 1, data.Length - 1);
          data = bufdata;
        }
        DataPartial = Mem.Concat(DataPartial, data);
        // Parsing happens only after the last part has been appended.
        if (DiagBase.DiagPartialBlock + 1 >= DiagBase.DiagGetPartialParts())
        {
          // Конечная часть.
          Data = DataPartial;
          DiagBase.FromBuffer(Data);
        }
      }
      else
      {
        Data = data;
        DiagBase.FromBuffer(data);
      }
    }
  }
}
