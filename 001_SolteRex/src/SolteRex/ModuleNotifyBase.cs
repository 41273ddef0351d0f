using System.ComponentModel;

namespace SolteRex
{
    /// <summary>
    /// Класс, управляющий взаимодействием элементов WPF и данных.
    /// </summary>
    public class ModuleNotifyBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Событие, которое возникает при изменении какого-либо свойства (property) в классе.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        //- FUNCTIONS ---------------------------------------------------------
        #region protected void OnPropertyChanged(string propertyName) //
        /// <summary>
        /// Функция вызова события, которое возникает при изменении какого-либо свойства (property) в классе.
        /// </summary>
        /// <param name="propertyName">Имя свойства в классе, которое поменялось.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // A null event means nobody is subscribed, and raising is skipped. propertyName must
            // match the property name for WPF bindings to refresh.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        //===========================================================================
        #endregion
    }
}
