/*
 * Holds an IPv4 address as a 32-bit value with the first octet in the high byte; Text converts to
 * and from dotted form, and only Text takes part in XML serialization.
 */
using System;
using System.Xml.Serialization;


namespace SolteRex
{
  //----------------------------------------------------------------------------
  // IpAddr
  //----------------------------------------------------------------------------
  public class IpAddr
  {
    private uint _value;

    /// <summary>
    /// Адрес в виде 32х битного значения
    /// </summary>
    [XmlIgnore]
    public uint Value
    {
      get { return _value; }
      set { _value = value; }
    }
    /// <summary>
    /// Адрес в виде текста
    /// </summary>
    public string Text
    {
      get { return ToString(); }
      set { _value= ToIp(value); }
    }

    public IpAddr()
    {
    }

    public IpAddr(string text)
    {
      Text = text;
    }

    public override string ToString()
    {
      return ToText(Value);
    }

    // преобразует текст в 32х разрядное число
    public static uint ToIp(string text)
    {
      // Text is lowercased and commas become dots before matching, so any case of localhost maps
      // to 127.0.0.1.
      text = text.ToLower();
      text = text.Replace(',', '.');

      if (text == "localhost") text = "127.0.0.1";

      string[] words = text.Split(new char[] {'.'});      

      if (words.Length == 4)
      {
        int iA = words[0].ToIntEx();
        int iB = words[1].ToIntEx();
        int iC = words[2].ToIntEx();
        int iD = words[3].ToIntEx();
        return Pack(iA, iB, iC, iD);
      }
      else
      {
        // Any text that does not split into exactly four parts yields 0.
        return 0;
      }
    }

    // преобразует 32х разрядное число в текст
    public static string ToText(uint value)
    {
      // Casting to byte keeps only the low eight bits left after each shift.
      byte iA = (byte)(value >> 24);
      byte iB = (byte)(value >> 16);
      byte iC = (byte)(value >> 8);
      byte iD = (byte)(value);
      // преобразуем
      return String.Format("{0}.{1}.{2}.{3}", iA, iB, iC, iD);
    }

    /// <summary>
    /// Example: Pack(192, 168, 1, 10) gives 0xC0A8010A, and ToText shifts it back to 192.168.1.10.
    /// </summary>
    public static uint Pack(int a, int b, int c, int d)
    {
      // формируем 4х байтовый адрес в целых
      return (uint)(((a << 24) + (b << 16) + (c << 8) + d));
    }
  }
}
