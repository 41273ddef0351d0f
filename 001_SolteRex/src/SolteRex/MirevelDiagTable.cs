using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolteRex
{
  /// <summary>
  /// Описание диагностического теста.
  /// </summary>
  public class MirevelDiagDesc
  {
    // Тип блока.
    private MirevelDiagBlockTyp _typ;
    // Свойства.
    private MirevelDiagBlockProp _prop;
    // Код теста.
    private MsrvCommandDiagCode _command;
    // Название теста.
    private string _desc;

    /// <summary>
    /// Тип блока.
    /// </summary>
    public MirevelDiagBlockTyp Typ
    {
      get { return _typ; }
      set { _typ = value; }
    }

    /// <summary>
    /// Свойства.
    /// </summary>
    public MirevelDiagBlockProp Prop
    {
      get { return _prop; }
      set { _prop = value; }
    }

    /// <summary>
    /// Код теста.
    /// </summary>
    public MsrvCommandDiagCode Command
    {
      get { return _command; }
      set { _command = value; }
    }

    /// <summary>
    /// Название теста.
    /// </summary>
    public string Desc
    {
      get { return _desc; }
      set { _desc = value; } 
    }
  }

  /// <summary>
  /// Таблица диагностических тестов СТС.
  /// </summary>
  public static class MirevelDiagTable
  {
    // Путь к XML с таблицей команд.
    private const string XML_PATH = "Diag.xml";
    private static List<MirevelDiagDesc> _items;

    /// <summary>
    /// Таблица диагностических тестов.
    /// </summary>
    public static List<MirevelDiagDesc> Items
    {
      get { return _items; }
    }

    /// Конструктор статических членов класса.
    static MirevelDiagTable()
    {
      // The table is loaded once, on first use of the class; a load failure surfaces as a type
      // initializer exception.
      _items = (List<MirevelDiagDesc>)Xmler.LoadResource(XML_PATH, typeof(List<MirevelDiagDesc>));
    }

    /// <summary>
    /// Получить код теста из таблицы.
    /// </summary>
    public static MsrvCommandDiagCode GetCode(MirevelDiagBlockTyp typ)
    {
      // The first entry with a matching type wins; with no match, Unknow is returned.
      foreach (MirevelDiagDesc item in Items)
      {
        if (item.Typ == typ)
          return item.Command;
      }
      return MsrvCommandDiagCode.Unknow;
    }

    /// <summary>
    /// Получить описание из таблицы.
    /// </summary>
    public static string GetDesc(MirevelDiagBlockTyp typ)
    {
      foreach (MirevelDiagDesc item in Items)
      {
        if (item.Typ == typ)
          return item.Desc;
      }
      // An unknown type gives an empty description.
      return "";
    }
  }
}
