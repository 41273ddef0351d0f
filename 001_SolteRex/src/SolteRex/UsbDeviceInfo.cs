namespace SolteRex
{
    public class UsbDeviceInfo
    {
        /// <summary>
        /// Имя устройства
        /// </summary>
        public string Name;
        /// <summary>
        /// Подключен?
        /// </summary>
        public bool IsConnected;
        /// <summary>
        /// Счетчик прореживания
        /// </summary>
        public int DecimationCounter;
        /// <summary>
        /// Максимальное значение счетчика прореживания
        /// </summary>
        public int DecimationCounterMax;
        /// <summary>
        /// Обнаруживался ранее
        /// </summary>
        public bool HaveSeenBefore;
        public string RepeatingError;
        #region Инит
        public UsbDeviceInfo(string name)
        {
            Name = name;
            IsConnected = false;
            DecimationCounter = 0;
            // Default limit of 5 for the decimation counter. The counting logic lives outside this
            // class.
            DecimationCounterMax = 5;
            HaveSeenBefore = false ;
            // An empty string rather than null, so it can be compared or displayed without a null
            // check.
            RepeatingError = "";
        }
        public override string ToString()
        {
            return Name;
        }
        #endregion Инит
    }
}
