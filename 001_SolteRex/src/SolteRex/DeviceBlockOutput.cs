/*
 * Converts one output's settings to and from a 24-byte device block, and keeps every value in a
 * shared CommonBlockOutput. The public properties all pass through to that object and are marked
 * XmlIgnore, so XML serialization sees only CommonDataBlock. The Buffer getter packs the fields
 * with Read, and its setter unpacks them with Write in the same order. TimeToFactors turns
 * DelaySec into four timing fields and FactorsToTime reverses it, with three reserved values. The
 * last eight bytes hold either the thermostat port and limits or the siren flags, depending on the
 * tactic.
 */
namespace SolteRex
{
  using System;
  using System.Collections.Generic;
  using System.Xml.Serialization;
  using System.Windows;

  public class DeviceBlockOutput
  {
    /// <summary>
    /// Byte count that Read produces: the tactic byte, three 32-bit words, then repeat, invert and
    /// control bytes, then eight tactic-specific bytes, giving 1+12+3+8 = 24.
    /// </summary>
    public const int TOTAL_SIZE = 24;
    private CommonBlockOutput _commonDataBlock;
    /// <summary>
    /// Holds all state behind the wrappers below. None of them checks for null, so assigning null
    /// here makes every wrapper access throw.
    /// </summary>
    public CommonBlockOutput CommonDataBlock
    {
      get
      {
        return _commonDataBlock;
      }
      set
      {
        _commonDataBlock = value;
      }
    }

    #region Свойства

    [XmlIgnore]
    public int Index
    {
      get
      {
        return _commonDataBlock.Index;
      }
      set
      {
        _commonDataBlock.Index = value;
      }
    }

    [XmlIgnore]
    public string Name
    {
      get
      {
        return _commonDataBlock.Name;
      }
      set
      {
        _commonDataBlock.Name = value;
      }
    }

    [XmlIgnore]
    public OutputTactic Tactic
    {
      get
      {
        return _commonDataBlock.Tactic;
      }
      set
      {
        // Re-assigning the same tactic is a no-op, so DelaySec is kept. Switching to any tactic
        // outside the listed ones forces DelaySec to 0, because those tactics carry no delay.
        if (_commonDataBlock.Tactic != value)
        {
          _commonDataBlock.Tactic = value;
          switch (value)
          {
            case OutputTactic.Siren:
            case OutputTactic.Fire:
            case OutputTactic.ActivateModeOn:
            case OutputTactic.ActivateModeOff:
            case OutputTactic.MiragAlarm:
            case OutputTactic.EmergencyChannel:
            case OutputTactic.TechReaction:
              break;
            default:
              {
                _commonDataBlock.DelaySec = 0;
              }
              break;
          }
        }
      }
    }

    [XmlIgnore]
    public List<string> TacticItems
    {
      get
      {
        return _commonDataBlock.TacticItems;
      }
      set
      {
        _commonDataBlock.TacticItems = value;
      }
    }

    /// <summary>
    /// Инверсия выхода
    /// </summary>
    [XmlIgnore]
    public byte Invert
    {
      get
      {
        return _commonDataBlock.Invert;
      }
      set
      {
        _commonDataBlock.Invert = value;
      }
    }

    [XmlIgnore]
    public Visibility InvertVisible
    {
      get
      {
        return _commonDataBlock.InvertVisible;
      }
      set
      {
        _commonDataBlock.InvertVisible = value;
      }
    }

    /// <summary>
    /// Способность управлять выходом
    /// </summary>
    [XmlIgnore]
    public byte Control
    {
      get
      {
        return _commonDataBlock.Control;
      }
      set
      {
        _commonDataBlock.Control = value;
      }
    }

    [XmlIgnore]
    public Visibility ControlVisible
    {
      get
      {
        return _commonDataBlock.ControlVisible;
      }
      set
      {
        _commonDataBlock.ControlVisible = value;
      }
    }

    /// <summary>
    /// Индекс термо-порта
    /// </summary>
    [XmlIgnore]
    public uint TermoIndex
    {
      get
      {
        return _commonDataBlock.TermoIndex;
      }
      set
      {
        _commonDataBlock.TermoIndex = value;
      }
    }

    /// <summary>
    /// Минимальная температура для порта
    /// </summary>
    [XmlIgnore]
    public short TermoMin
    {
      get
      {
        return _commonDataBlock.TermoMin;
      }
      set
      {
        _commonDataBlock.TermoMin = value;
      }
    }

    /// <summary>
    /// Максимальная температура для порта
    /// </summary>
    [XmlIgnore]
    public short TermoMax
    {
      get
      {
        return _commonDataBlock.TermoMax;
      }
      set
      {
        _commonDataBlock.TermoMax = value;
      }
    }

    /// <summary>
    /// Each get builds a new array from the current values, so edits to a returned array do not
    /// change this object. Assigning a buffer decodes it into the properties straight away.
    /// </summary>
    [XmlIgnore]
    public Byte[] Buffer
    {
      get
      {
        return Read();
      }
      set
      {
        Write(value);
      }
    }

    /// <summary>
    /// Сколько времени будет задержан переход 
    /// </summary>
    [XmlIgnore]
    public UInt32 DelaySec
    {
      get
      {
        return _commonDataBlock.DelaySec;
      }
      set
      {
        _commonDataBlock.DelaySec = value;
      }
    }

    /// <summary>
    /// Включить сирену на выходе
    /// </summary>
    [XmlIgnore]
    public bool IsOutSirenOnExit
    {
      get
      {
        return _commonDataBlock.IsOutSirenOnExit;
      }
      set
      {
        _commonDataBlock.IsOutSirenOnExit = value;
      }
    }

    /// <summary>
    /// Включить сирену на входе
    /// </summary>
    [XmlIgnore]
    public bool IsOutSirenOnEntrance
    {
      get
      {
        return _commonDataBlock.IsOutSirenOnEntrance;
      }
      set
      {
        _commonDataBlock.IsOutSirenOnEntrance = value;
      }
    }

    #endregion Свойства

    public DeviceBlockOutput()
    {
      // Must run before the setters below, since they write through _commonDataBlock.
      CommonDataBlock = new CommonBlockOutput();

      IsOutSirenOnExit = false;
      IsOutSirenOnEntrance = false;
    }

    #region Методы

    /// <summary>
    /// Returns every setting to its default. DelaySec is zeroed explicitly because the Tactic
    /// setter skips the reset when the tactic is already Unknow.
    /// </summary>
    public void Factory()
    {
      Tactic = OutputTactic.Unknow;
      DelaySec = 0;

      Invert = 0;
      InvertVisible = Visibility.Collapsed;

      Control = 0;
      ControlVisible = Visibility.Collapsed;

      TacticItems.Clear();

      TermoIndex = 0;
      TermoMin = 0;
      TermoMax = 0;

      IsOutSirenOnExit = false;
      IsOutSirenOnEntrance = false;
    }

    private byte[] Read()
    {
      byte[] result;
      UInt32 mask = 0x00000001, maskStart = 0x00000001, factor = 10;
      Byte repeat = 1;
      // The initial values of the ref arguments are overwritten in every branch of TimeToFactors.
      TimeToFactors(DelaySec, ref mask, ref maskStart, ref factor, ref repeat);

      ByteList blockBuffer = new ByteList();

      blockBuffer.AddByte8((byte)Tactic);
      // The three timing words are written little-endian.
      blockBuffer.AddByte32(mask, Endianess.Little);
      blockBuffer.AddByte32(maskStart, Endianess.Little);
      blockBuffer.AddByte32(factor, Endianess.Little);
      blockBuffer.AddByte8(repeat);
      blockBuffer.AddByte8(Invert);
      blockBuffer.AddByte8(Control);

      Byte b9 = 0, b10 = 0, b11 = 0, b12 = 0, b13 = 0, b14 = 0, b15 = 0, b16 = 0;
      // For any tactic other than Termostat, Unknow or MiragAlarm, all eight trailing bytes stay
      // 0. b15 and b16 are always 0.
      if (Tactic == OutputTactic.Termostat)
      {
        Byte temporaryPortNumber, temporaryPortIndex;
        // Maps the index to a port number and sub-index pair: 0 becomes (5,0), 1 to 4 become
        // (30,0) to (30,3), and anything else becomes (0,0). Write maps (0,0) back to 0xFF, so an
        // out-of-range index such as 7 reads back as 255.
        switch (TermoIndex)
        {
          case 0:
            temporaryPortNumber = 5;
            temporaryPortIndex = 0;
            break;
          case 1:
            temporaryPortNumber = 30;
            temporaryPortIndex = 0;
            break;
          case 2:
            temporaryPortNumber = 30;
            temporaryPortIndex = 1;
            break;
          case 3:
            temporaryPortNumber = 30;
            temporaryPortIndex = 2;
            break;
          case 4:
            temporaryPortNumber = 30;
            temporaryPortIndex = 3;
            break;
          default:
            temporaryPortNumber = 0;
            temporaryPortIndex = 0;
            break;
        }
        b9 = temporaryPortNumber;
        b10 = temporaryPortIndex;
        // Low byte first, then high, as two's complement. For example, TermoMin -5 becomes ushort
        // 0xFFFB, so b11 = 0xFB and b12 = 0xFF.
        b11 = (byte)(ushort)TermoMin;
        b12 = (byte)((ushort)TermoMin >> 8);
        b13 = (byte)(ushort)TermoMax;
        b14 = (byte)((ushort)TermoMax >> 8);
      }
      else if (Tactic == OutputTactic.Unknow || Tactic == OutputTactic.MiragAlarm)
      {
        // Bit 0 marks the exit siren and bit 1 the entrance siren, so setting both gives 0x03.
        b9 = (Byte)((IsOutSirenOnExit == true ? 0x01 : 0x00)
                  | (IsOutSirenOnEntrance == true ? 0x02 : 0x00));
      }
      blockBuffer.AddByte8(b9);
      blockBuffer.AddByte8(b10);
      blockBuffer.AddByte8(b11);
      blockBuffer.AddByte8(b12);
      blockBuffer.AddByte8(b13);
      blockBuffer.AddByte8(b14);
      blockBuffer.AddByte8(b15);
      blockBuffer.AddByte8(b16);

      result = blockBuffer.Buffer;
      return result;
    }

    private void Write(byte[] buffer)
    {
      // Fields are consumed in the same order Read emits them, so both methods must be changed
      // together.
      ByteList blockBuffer = new ByteList(buffer);

      // Tactic must be set before DelaySec. Its setter may zero the delay, and the next step then
      // overwrites it with the decoded value.
      Tactic = (OutputTactic)blockBuffer.GetByte8();
      UInt32 mask = blockBuffer.GetByte32(Endianess.Little);
      UInt32 maskStart = blockBuffer.GetByte32(Endianess.Little);
      UInt32 factor = blockBuffer.GetByte32(Endianess.Little);
      Byte repeat = blockBuffer.GetByte8();
      DelaySec = FactorsToTime(mask, maskStart, factor, repeat);
      Invert = blockBuffer.GetByte8();
      Control = blockBuffer.GetByte8();
      Byte b9 = blockBuffer.GetByte8();
      Byte b10 = blockBuffer.GetByte8();
      Byte b11 = blockBuffer.GetByte8();
      Byte b12 = blockBuffer.GetByte8();
      Byte b13 = blockBuffer.GetByte8();
      Byte b14 = blockBuffer.GetByte8();
      Byte b15 = blockBuffer.GetByte8();
      Byte b16 = blockBuffer.GetByte8();
      if (Tactic == OutputTactic.Termostat)
      {
        Byte temporaryPortNumber = b9;
        Byte temporaryPortIndex = b10;
        if (temporaryPortNumber == 5 && temporaryPortIndex == 0)
        {
          TermoIndex = 0;
        }
        else if (temporaryPortNumber == 30 && temporaryPortIndex == 0)
        {
          TermoIndex = 1;
        }
        else if (temporaryPortNumber == 30 && temporaryPortIndex == 1)
        {
          TermoIndex = 2;
        }
        else if (temporaryPortNumber == 30 && temporaryPortIndex == 2)
        {
          TermoIndex = 3;
        }
        else if (temporaryPortNumber == 30 && temporaryPortIndex == 3)
        {
          TermoIndex = 4;
        }
        else
        {
          TermoIndex = 0xFF;
        }
        // Rebuilds the signed value from the two bytes. For example, 0xFB + (0xFF << 8) = 65531,
        // and the unchecked cast to short gives -5.
        TermoMin = (short)(b11 + (b12 << 8));
        TermoMax = (short)(b13 + (b14 << 8));
      }
      else if (Tactic == OutputTactic.Unknow ||
               Tactic == OutputTactic.MiragAlarm)
      {
        // Other bits of b9 are ignored.
        IsOutSirenOnExit = (b9 & 0x01) == 0x00 ? false : true;
        IsOutSirenOnEntrance = (b9 & 0x02) == 0x00 ? false : true;
      }
    }

    /// <summary>
    /// Value 0 means off, 0xFFFFFFFE means lock and 0xFFFFFFFF means continuous, and each is
    /// encoded as a fixed pattern with mask 1. Every other time uses mask 2 and repeat 0, so it can
    /// never match a reserved pattern.
    /// </summary>
    private void TimeToFactors(UInt32 tim, ref UInt32 mask, ref UInt32 maskStart, ref UInt32 factor, ref byte repeat)
    {
      const UInt32 timeOff = 0;
      const UInt32 timeLock = 0xFFFFFFFE;
      const UInt32 timeContinuous = 0xFFFFFFFF;

      if (tim == timeOff)
      {
        mask = 0x01;
        maskStart = 0x01;
        factor = 10;
        repeat = 1;
      }
      else if (tim == timeLock)
      {
        mask = 0x01;
        maskStart = 0x02;
        factor = 5;
        repeat = 1;
      }
      else if (tim == timeContinuous)
      {
        mask = 0x01;
        maskStart = 0x01;
        factor = 1;
        repeat = 1;
      }
      else
      {
        mask = 0x02;
        maskStart = 0x02;
        // Stores the time in tenths. For example, 30 s becomes factor 300. Under the default
        // unchecked arithmetic, times above 429496729 wrap modulo 2^32.
        factor = tim * 10;
        repeat = 0;
      }
    }

    /// <summary>
    /// Only exact matches of the three reserved patterns give the special values. Any other
    /// combination returns factor / 10, whatever mask, maskStart and repeat hold. For example, mask
    /// 2 with factor 300 gives 30, and factor 15 truncates to 1.
    /// </summary>
    private UInt32 FactorsToTime(UInt32 mask, UInt32 maskStart, UInt32 factor, Byte repeat)
    {
      UInt32 result;
      if (mask == 0x01 && maskStart == 0x01 && factor == 10 && repeat == 0x01)
      {
        result = 0;
      }
      else if (mask == 0x01 && maskStart == 0x02 && factor == 5 && repeat == 0x01)
      {
        result = 0xFFFFFFFE;
      }
      else if (mask == 0x01 && maskStart == 0x01 && factor == 1 && repeat == 0x01)
      {
        result = 0xFFFFFFFF;
      }
      else
      {
        result = factor / 10;
      }
      return result;
    }

    #endregion Методы
  }
}
