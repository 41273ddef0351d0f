using System;

namespace SolteRex
{
  /// <summary>
  /// Класс для передачи аргументов в событии
  /// </summary>
  public class ModuleEventArgs : EventArgs
  {
    /// <summary>
    /// Тип события
    /// </summary>
    public ModuleEvent Event { get; set; }
    /// <summary>
    /// Сообщение
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// The default event is None and the message is empty.
    /// </summary>
    public ModuleEventArgs() : this("") { }
    public ModuleEventArgs(string message) : this(ModuleEvent.None, message) { }
    public ModuleEventArgs(ModuleEvent e, string message)
    {
      Event = e;
      Message = message;
    }
  }
}
