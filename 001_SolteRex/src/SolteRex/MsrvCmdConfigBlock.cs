using System;

namespace SolteRex
{
  /// <summary>
  /// Команда для чтения параметров приемника.
  /// </summary>
  public class MsrvCmdReadConfig : MsrvCommand
  {
    // Блок параметров.
    private DeviceBlockBase _blockBase;

    /// Блок параметров.
    public DeviceBlockBase BlockBase
    {
      get { return _blockBase; } 
    }
      
    // Конструктор команды.
    public MsrvCmdReadConfig(int addr, DeviceBlockBase blockBase)
      : base(addr, blockBase.CmdRead)
    {
      this._blockBase = blockBase;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      // A non-negative PartialBlock selects part-wise reading with an 8-byte header; a negative
      // one sends no payload and reads the whole block at once.
      if (BlockBase.PartialBlock >= 0)
      {
        ByteList buf = new ByteList();
        buf.AddByte8(0xAB);
        buf.AddByte8(0xCD);
        buf.AddByte8(0xEF);
        buf.AddByte8(1); // Service 1.
        // Offset is part index times part size, e.g. part 3 of 64 bytes gives 192; it is cast to
        // 16 bits, so offsets above 65535 wrap.
        buf.AddByte16((UInt16)(BlockBase.PartialBlock * BlockBase.GetPartialSize()), Endianess.Little); // Offset block.
        buf.AddByte16((UInt16)(BlockBase.GetPartialSize()), Endianess.Little); // Read size.
        return buf.Buffer;
      }
      else
        return null;
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
      if (BlockBase.PartialBlock >= 0)
      {
        // Part 0 starts a fresh accumulation, so parts must arrive in order starting from zero or
        // stale data is kept.
        if (BlockBase.PartialBlock == 0)
        {
          // Подготовить чистый буфер для разборки всех частей.
          DataPartial = new byte[] { };
        }
        DataPartial = Mem.Concat(DataPartial, data);
        // The block is parsed only after the last part, e.g. with 4 parts when PartialBlock is 3;
        // earlier parts just accumulate.
        if (BlockBase.PartialBlock + 1 >= BlockBase.GetPartialParts())
        {
          // Конечная часть.
          Data = DataPartial;
          BlockBase.FromBuffer(Data);
        }
      }
      else
      {
        Data = data;
        BlockBase.FromBuffer(data);
      }
    }
  }

  /// <summary>
  /// Команда для записи параметров приемника.
  /// </summary>
  public class MsrvCmdWriteConfig : MsrvCommand
  {
    // Блок параметров.
    private DeviceBlockBase _blockBase;

    /// Блок параметров.
    public DeviceBlockBase BlockBase
    {
      get { return _blockBase; }
    }

    // Конструктор команды.
    public MsrvCmdWriteConfig(int addr, DeviceBlockBase blockBase)
      : base(addr, blockBase.CmdWrite)
    {
      this._blockBase = blockBase;
    }

    // Сформировать данные для отправки.
    protected override byte[] OnFillSend()
    {
      if (BlockBase.PartialBlock >= 0)
      {
        // The block is serialised once at part 0 and reused, so every part writes from the same
        // snapshot even if settings change meanwhile.
        if (BlockBase.PartialBlock == 0)
        {
          // Получить параметры только перед первой отправкой.
          DataPartial = BlockBase.ToBuffer();
        }
        int offset = BlockBase.PartialBlock * BlockBase.GetPartialSize();
        int size = DataPartial.Length - offset;
        // Past the end of the serialised data there is nothing left to write, so null is returned.
        if (size <= 0) 
          return null;
        // The last part may be shorter: with 150 bytes and 64-byte parts, part 2 carries 22 bytes
        // at offset 128.
        if (size > BlockBase.GetPartialSize())
          size = BlockBase.GetPartialSize();
        ByteList buf = new ByteList();
        buf.AddByte8(0xAB);
        buf.AddByte8(0xCD);
        buf.AddByte8(0xEF);
        buf.AddByte8(1); // Service 1.
        buf.AddByte16((UInt16)offset, Endianess.Little); // Offset block.
        buf.AddByte16((UInt16)(size), Endianess.Little); // Write size.
        buf.AddBufferLimited(Mem.Clone(DataPartial, offset, size), size);
        return buf.Buffer;
      }
      else
      {
        // Составить весь буфер для отправки.
        byte[] buf = BlockBase.ToBuffer();
        return buf;
      }
    }

    // Получить настройки из ответа.
    protected override void OnFillAnswer(byte[] data)
    {
      // Ответ на команду.
      Data = data;
    }
  }
}
