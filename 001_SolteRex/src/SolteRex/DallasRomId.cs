using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolteRex
{
  /// <summary>
  /// Ключ передатчика.
  /// </summary>
  public class DallasRomId
  {
    /// <summary>
    /// Буфер обмена с ключом: familycode (1), serial (6), crc (1).
    /// </summary>
    private byte[] _buffer;

    /// <summary>
    /// Код семейства.
    /// </summary>
    public byte Family 
    { 
      get { return _buffer[0]; }
    }

    /// <summary>
    /// Серийный номер.
    /// </summary>
    public byte[] Data
    {
      // Bytes 1 to 6 are the serial number; the getter returns a copy each time.
      get { return Mem.Clone(_buffer, 1, 6); } 
    }

    /// <summary>
    /// Контрольная сумма.
    /// </summary>
    public byte Crc
    {
      get { return _buffer[7]; }
    }

    /// <summary>
    /// Значение, сборка, разборка (маленький порядок байт).
    /// </summary>
    [XmlIgnore]
    public UInt64 Value64
    {
      get { return Mem.GetByte64(_buffer, 0, Endianess.Little); }
      set { Mem.PutByte64(_buffer, 0, value, Endianess.Little); }
    }

    /// <summary>
    /// Буфер для обмена через форматированный текст.
    /// </summary>
    [XmlIgnore]
    public byte[] Buffer
    {
      get { return _buffer; }
      // The array is stored as given, with no length check, so the getters expect 8 bytes.
      set { _buffer = value; } 
    }

    /// <summary>
    /// Ключ в форматированный тексте с кодовой таблицей по-умолчанию.
    /// </summary>
    public string Text
    {
      get { return ToString(); }
      // Text is parsed with format 3, the byte order shown by ToString, so the round trip keeps
      // the key.
      set { _buffer = TextToKey(value, 3); }
    }

    /// <summary>
    /// Конструктор по-умолчанию - нулевой ключ.
    /// </summary>
    public DallasRomId()
      : this(new byte[8])
    { }

    /// <summary>
    /// Конструктор с ключом 8 байт.
    /// </summary>
    /// <param name="buffer">Ключ 8 байт.</param>
    public DallasRomId(byte[] buffer)
    {
      // Any length other than 8 gives an all-zero key instead of an error.
      if (buffer.Length == 8)
        Buffer = buffer;
      else
        Buffer = new byte[8];
    }

    /// <summary>
    /// Конструктор с ключом - 64 битным значением.
    /// </summary>
    public DallasRomId(UInt64 value)
      : this()
    {
      Value64 = value;
    }

    /// <summary>
    /// Конструктор с ключом - форматированным текстом.
    /// </summary>
    public DallasRomId(string value)
    {
      // Text is parsed with format 2, reversed byte order, unlike the Text property, which uses
      // format 3.
      Buffer = TextToKey(value, 2);
    }

    /// <summary>
    /// Представить ключ в форматированном тексте.
    /// </summary>
    /// <returns>Форматированный текст.</returns>
    public override string ToString()
    {
      string Res = ToString(3);
      return Res;
    }

    /// <summary>
    /// Представить ключ в форматированном тексте.
    /// </summary>
    /// <param name="format">Формат: 0 - Авто, 1 - Атмел, 2 - Эм-Микро.</param>
    /// <returns>Форматированный текст.</returns>
    public string ToString(int format)
    {
      string Res = KeyToStr(Buffer, 0, format);
      return Res;
    }

    #region Конвертация форматированного текстового представления в ключ

    /// <summary>
    /// Конвертация текста в ключ.
    /// </summary>
    /// <param name="text">Значение.</param>
    /// <param name="format">Кодовая таблица: 0 - авто, 1 - техноточка, 2 - эм-микро, 3 - как отображается.</param>
    /// <returns>Ключ.</returns>
    public static byte[] TextToKey(string text, int format)
    {
      byte[] buffer = new byte[8];
      if (format == 1)
      { // Через кодовую таблицу Техно-точки
        byte b1, b0;
        int slen = text.Length;
        if (slen > 0)
        {
          int j = 0;
          // Twelve digits fill bytes 1 to 6, two per byte; a shorter text is zero-padded from the
          // front, so "123" ends as 000000000123.
          for (int i = 1, wk = 12; wk > 0; )
          {
            if (wk-- > slen) b1 = 0;
            else b1 = (byte)(Conv.CharToByte(text[j++]) & 15);
            if (wk-- > slen) b0 = 0;
            else b0 = (byte)(Conv.CharToByte(text[j++]) & 15);
            buffer[i++] = (byte)((b1 << 4) | b0);
          }
          // After reversing, byte 0 is set to family 1 and byte 7 to the CRC of bytes 0 to 6.
          buffer = Mem.Reverse(buffer);
          buffer[0] = 1;
          buffer[7] = CRC8.Get(buffer, 0, 7);
        }
      }
      else // format = 0, 2 or 3
      {
        text = text.Replace(" ", "");
        // Text is padded with '0' or cut to 16 hex characters, i.e. 8 bytes.
        if (text.Length < 16)
          text = text.PadRight(16, '0');
        else
          if (text.Length > 16)
            text = text.Substring(0, 16);
        buffer = Conv.AsciiToBuffer(text);
        if ((format == 0) || (format == 2))
          buffer = Mem.Reverse(buffer);
      }
      return buffer;
    }

    #endregion

    #region Конвертация ключа в форматированное текстовое представление

    /// <summary>
    /// Ключ в форматированном тексте: 0 - Авто, 1 - Атмел, 2 - Эм-Микро, 3 - как вводится.
    /// </summary>
    /// <param name="buffer">Буфер с данными ключа.</param>
    /// <param name="offset">Позиция в буфере.</param>
    /// <param name="format">Формат: 0 - Авто, 1 - Атмел, 2 - Эм-Микро.</param>
    /// <returns>Форматированный текст.</returns>
    public static string KeyToStr(byte[] buffer, int offset, int format)
    {
      buffer = Mem.Clone(buffer, offset, 8);
      byte[] newBuffer;
      // Every format except 3 prints the bytes reversed, last byte first.
      if (format != 3)
        newBuffer = Mem.Reverse(buffer);
      else
        newBuffer = buffer;
      string value = Conv.BufferToAscii(newBuffer);
      if (format == 1)
      {
        // Format 1 drops the first hex pair and the pair after the 12 serial digits, then trims
        // leading zeros.
        value = value.Remove(0, 2);
        value = value.Remove(12, 2);
        for (int wk = Math.Min(value.Length, 12); wk > 0 && value[0] == '0'; value = value.Remove(0, 1), wk--) { }
      }
      else if ((format == 2) || (format == 3))
      {
        // Formats 2 and 3 show 8 space-separated hex pairs.
        string S = "";
        for (int i = 0; i < 8; i++)
          S = S + value.Substring(i * 2, 2) + " ";
        value = S.TrimEnd(' ');
      }
      return value;
    }

    #endregion

    #region Конвертация бинарного представления ключа

    /// <summary>
    /// Буфер в ключ.
    /// </summary>
    /// <param name="buffer">Буфер на входе функции.</param>
    /// <param name="offset">Позиция в буфере начала ключа.</param>
    /// <returns>Ключ радиопередатчика.</returns>
    public static DallasRomId BufferToKey(byte[] buffer, int offset)
    {
      DallasRomId Key = new DallasRomId();
      // The source must hold 8 bytes starting at offset.
      Mem.Copy(Key.Buffer, 0, buffer, offset, 8);
      return Key;
    }

    #endregion

    /// <summary>
    /// Проверка контрольной суммы ключа DS1990.
    /// </summary>
    /// <returns>true если CRC корректна.</returns>
    public bool IsCrcCorrect()
    {
      return ((Buffer.Length == 8) && (Buffer[7] == CRC8.Get(Buffer, 0, 7)));
    }

    /// <summary>
    /// Проверить ключ на валидность, засовывает в него ключ клавиатуры на тачскрине.
    /// </summary>
    /// <param name="valChecked">ключ или строка пароля в текстовом списке.</param>
    /// <param name="devTyp">Тип устройства для которого проверяется ключ.</param>
    /// <returns>true если ключ верный.</returns>
    public static bool CheckKey(ref string valChecked, MirevelDeviceTyp devTyp)
    {
      // An empty string counts as a valid key.
      if (valChecked == "")
        return true;
      valChecked = valChecked.ToUpperInvariant();
      DallasRomId key = new DallasRomId(TextToKey(valChecked, 0));
      string what = KeyToStr(key.Buffer, 0, 0);
      // A key is accepted only if the 16-character text survives the round trip unchanged and its
      // CRC matches; otherwise the touch-keyboard check is tried.
      if ((valChecked.Length == 16) && (valChecked == what))
        return key.IsCrcCorrect();
      else 
        if (IsKeyTouchKeyboardString(valChecked, devTyp))
          return true;
      return false;
    }

    /// <summary>
    /// Проверка, буфер соответствует ключу клавиатуры.
    /// </summary>
    /// <param name="valChecked">Четырехбайтовая строка на проверку.</param>
    /// <param name="devTyp">Тип устройства для которого проверяется ключ.</param>
    /// <returns>true - да, false - нет.</returns>
    public static bool IsKeyTouchKeyboardString(string valChecked, MirevelDeviceTyp devTyp)
    {
      bool IsOnly_1234 = false;
      // Only a 4-character code made of the digits 1 to 4 qualifies, and only for the two listed
      // device types.
      if (valChecked.Length == 4)
      {
        IsOnly_1234 = true;

        for (int i = 0; i < valChecked.Length; i++)
        {
          if (valChecked[i] != '1' &&
              valChecked[i] != '2' &&
              valChecked[i] != '3' &&
              valChecked[i] != '4')
            IsOnly_1234 = false;
        }
      }

      if ((devTyp == MirevelDeviceTyp.Mirag_AXR_01) || (devTyp == MirevelDeviceTyp.Mirag_AX4_01))
      {
        if (IsOnly_1234)
          return true;
      }

      return false;
    }

    public static bool IsKeyTouchKeyboardCode(byte[] buf, MirevelDeviceTyp devTyp)
    {
      if ((devTyp == MirevelDeviceTyp.Mirag_AXR_01) || (devTyp == MirevelDeviceTyp.Mirag_AX4_01))
      {
        // Bytes 1 and 2 must hold four nibbles from 1 to 4, and bytes 3 to 6 must be zero; bytes 0
        // and 7 are not checked.
        if ((buf.Length == 8) && (buf[3] == 0) && (buf[4] == 0) && (buf[5] == 0) && (buf[6] == 0))
        {
          bool codeCorrect = true;
          for(int i = 0; i < 2; i++)
          {
            byte h = (byte)(buf[i+1] >> 4);
            byte l = (byte)(buf[i+1] & 0x0F);
            if (h != 1 && h != 2 && h != 3 && h != 4)
              codeCorrect = false;
            if (l != 1 && l != 2 && l != 3 && l != 4)
              codeCorrect = false;
          }

          if (codeCorrect)
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Проверить ключ на валидность.
    /// </summary>
    /// <param name="valChecked">ключ или строка пароля в текстовом списке.</param>
    /// <returns>true если ключ верный.</returns>
    public static bool CheckPassword(ref string valChecked)
    {
      if (valChecked == "")
        return true;
      // A password is valid only if converting it to a key and back gives the same text, so
      // leading zeros or non-digits fail.
      string resultString = KeyToStr(TextToKey(valChecked, 1), 0, 1);
      if (valChecked == resultString)
        return true;
      return false;
    }
  }
}
