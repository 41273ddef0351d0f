/*
 * Holds a six-byte MAC address stored in reverse order: _mac[0] is the last byte of the text form
 * and _mac[5] the first. MacString parses and prints the colon-separated hex form, Buffer copies
 * raw bytes in and out through ByteList, and only MacString takes part in XML serialization.
 */
using System;
using System.Xml.Serialization;


namespace SolteRex
{
  // --------------------------------------------------------------
  // Mac address
  // --------------------------------------------------------------
  public class MacAddr
  {
    public const int TOTAL_SIZE = 6;

    private byte[] _mac;

    /// <summary>
    /// Адрес в виде текста
    /// </summary>
    public string MacString
    {
      get { return ToString(); }
      // The setter discards ToMac's result, so text that fails parsing leaves the previous bytes
      // unchanged.
      set { ToMac(value); }
    }

    [XmlIgnore]
    public byte[] Mac
    {
      get { return _mac; }
      set { _mac = value; }
    }

    [XmlIgnore]
    public byte[] Buffer
    {
      get { return Read(); }
      set { Write(value); }
    }

    public MacAddr()
    {
      // A new instance holds six zero bytes, so it prints 00:00:00:00:00:00 and IsValid returns
      // false.
      Mac = new byte[TOTAL_SIZE];
    }

    private byte[] Read()
    {
      ByteList buf = new ByteList();
      buf.AddBufferLimited(Mac, TOTAL_SIZE);

      return buf.Buffer;
    }

    private void Write(byte[] buffer)
    {
      ByteList buf = new ByteList(buffer);

      Mac = buf.GetBuffer(TOTAL_SIZE);
    }

    // --------------------------------------
    // Вывод в текст
    // --------------------------------------
    public override string ToString()
    {
      // Prints the highest index first: bytes {0x0a, 0, 0, 0, 0, 0x01} give 01:00:00:00:00:0a.
      return String.Format("{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", _mac[5], _mac[4], _mac[3], _mac[2], _mac[1], _mac[0]);
    }

    // --------------------------------------
    // пустой адрес?
    // --------------------------------------
    public bool IsValid()
    {
      // Only the all-zero address counts as not valid.
      if ((_mac[5] == 0) && (_mac[4] == 0) && (_mac[3] == 0) && (_mac[2] == 0) && (_mac[1] == 0) && (_mac[0] == 0))
      {
        return false;
      }
      return true;
    }

    // --------------------------------------
    // Парсер текста
    // --------------------------------------
    public bool ToMac(string strMac)
    {
      if (strMac == null) return false;

      string[] words= strMac.SplitEx(":");
      // правильная запись
      if (words.Length != TOTAL_SIZE) return false; // каждый байт - 2 символа в шестнадцатеричном формате
      
      byte number1 = words[0].ToByteEx(16);      
      // Formatting the parsed byte back to two hex digits and comparing case-insensitively rejects
      // any part that is not exactly two hex digits, such as "a" or "0A0".
      if (number1.ToString("x2").Equals(words[0], StringComparison.OrdinalIgnoreCase) == false) return false;      
      byte number2 = words[1].ToByteEx(16);
      if (number2.ToString("x2").Equals(words[1], StringComparison.OrdinalIgnoreCase) == false) return false;
      byte number3 = words[2].ToByteEx(16);
      if (number3.ToString("x2").Equals(words[2], StringComparison.OrdinalIgnoreCase) == false) return false;
      byte number4 = words[3].ToByteEx(16);
      if (number4.ToString("x2").Equals(words[3], StringComparison.OrdinalIgnoreCase) == false) return false;
      byte number5 = words[4].ToByteEx(16);
      if (number5.ToString("x2").Equals(words[4], StringComparison.OrdinalIgnoreCase) == false) return false;
      byte number6 = words[5].ToByteEx(16);
      if (number6.ToString("x2").Equals(words[5], StringComparison.OrdinalIgnoreCase) == false) return false;

      // Bytes are stored only after all six parts pass, with the first text part landing in
      // _mac[5] to match the reversed order ToString prints.
      _mac[0] = number6;
      _mac[1] = number5;
      _mac[2] = number4;
      _mac[3] = number3;
      _mac[4] = number2;
      _mac[5] = number1;

      return true;
    }

  }
}
