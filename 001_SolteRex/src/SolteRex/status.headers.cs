/*
 * Holds the state of a device operation: a numeric Progress, a Message, and a Result string. Of
 * the three, only Result reports its change by calling OnPropertyChanged, which comes from
 * ModuleNotifyBase.
 */
using System;
using System.Windows;

namespace SolteRex
{
    /// <summary>
    /// Бызовый класс статуса устройства
    /// </summary>
    public class DeviceBaseStatus : ModuleNotifyBase
    {
        private String _message;
        private String _result;
        /// <summary>
        /// Progress is a public field, not a property, so writes to it raise no change
        /// notification.
        /// </summary>
        public Double Progress;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="progress">Прогресс операции</param>
        /// <param name="message">Статусное сообщение</param>
        public DeviceBaseStatus(double progress, String message)
        {
            Progress = progress;
            Message = message;
        }

        public String Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        public String Result
        {
            get
            {
                return _result;
            }

            // Result passes its own name to OnPropertyChanged after storing the value, so anything
            // bound to Result sees the new text. Setting Message notifies nothing.
            set
            {
                _result = value;
                OnPropertyChanged("Result");
            }
        }
    }
}
