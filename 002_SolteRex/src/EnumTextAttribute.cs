/*
 * Attaches one read-only text string to an enum field; the text is set only through the
 * constructor and read back through Text.
 */
using System;


namespace SolteRex
{
  //---------------------------------------
  // Текст для Enum
  //---------------------------------------
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
  public sealed class EnumTextAttribute : Attribute
  {
    private string _text;
    public string Text
    {
      get { return _text; }
    }

    public EnumTextAttribute(string text)
    {
      _text = text;
    }
  }

}
