/*
 * Pairs a ModuleErrorCode with a message; both are fixed at construction. The one-argument
 * constructor fills in a default Russian text for the code, while the two-argument one takes the
 * caller's text as given.
 */
using System;


namespace SolteRex
{
  /// <summary>
  /// Класс для работы с ошибками модулей
  /// </summary>
  public class ModuleError
  {
    private ModuleErrorCode _code;
    private string _message;

    /// <summary>
    /// Код ошибки
    /// </summary>
    public ModuleErrorCode Code
    {
      get { return _code; }
    }
    /// <summary>
    /// Сообщение ошибки
    /// </summary>
    public string Message
    {
      get { return _message; }
    }

    public ModuleError(ModuleErrorCode code, string message)
    {
      _code = code;
      _message = message;
    }

    /// <summary>
    /// Example: new ModuleError(ModuleErrorCode.Timeout) gets its message from the Timeout case of
    /// the switch below.
    /// </summary>
    public ModuleError(ModuleErrorCode code)
    {
      _code = code;

      // умолчательные тексты
      switch (code)
      {
        // None maps to an empty string, not null.
        case ModuleErrorCode.None: _message = ""; break;
        case ModuleErrorCode.Exception: _message = "Исключение"; break;
        case ModuleErrorCode.AccessDenied: _message = "Доступ запрещен, возможно канал занят"; break;
        case ModuleErrorCode.WrongParam: _message = "Неверные параметры"; break;
        case ModuleErrorCode.WrongPortName: _message = "Неверное имя порта"; break;
        case ModuleErrorCode.NotOpened: _message = "Не открыт"; break;
        case ModuleErrorCode.AlreadyOpen: _message = "Уже открыт"; break;
        case ModuleErrorCode.PortNotPresent: _message = "Порт не существует"; break;
        case ModuleErrorCode.SendToClosed: _message = "Передача данных в закрытый порт"; break;
        case ModuleErrorCode.SendError: _message = "Ошибка передачи данных"; break;
        case ModuleErrorCode.BufferIsNull: _message = "Буфер равен null"; break;
        case ModuleErrorCode.Timeout: _message = "Время выполнения операции истекло"; break;
        case ModuleErrorCode.Interrupted: _message = "Операция отменена"; break;
        // A code with no case here makes the constructor throw instead of leaving the message
        // null, so every code passed to this constructor needs a matching text above.
        default: throw new Exception("Не определен текст ошибки");
      }
    }

  }
}
