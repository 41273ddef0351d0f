using System.ComponentModel;

namespace SolteRex
{
    /// <summary>
    /// Базовый класс, который оповещает об изменений своих полей
    /// </summary>
    public class ModuleNotifyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Событие, которые передает название поля класса измененного
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises one event with an empty property name for every change, so bound views re-read
        /// all properties of the object.
        /// </summary>
        protected void OnPropertyChanged(string property = "")
        {
            // A null check keeps the call from throwing when nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
