/*
 * Base for classes that report property changes: derived classes call OnPropertyChanged with a
 * property name, and it raises PropertyChanged with this object as sender when a handler is
 * attached.
 */
using System.ComponentModel;

namespace SolteRex
{
  // --------------------------------------------------------------
  // ModuleNotifyBase
  // --------------------------------------------------------------
  public class ModuleNotifyBase : INotifyPropertyChanged
  {
    // имплементируем интерфейс и событие INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    // Функция обработчик изменения свойств на INotifyPropertyChanged
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
