namespace SolteRex {
	public class UsbDeviceInfo {
		public string Name;
		public bool IsConnected;
		public int DecimationCounter;
		public int DecimationCounterMax;
		public bool HaveSeenBefore;
		public string RepeatingError;
        public UsbDeviceInfo(string name) {
			Name = name;  //Устанавливаем название прибора
			IsConnected = false;  //Устанавливаем статус как "Отключен"
			// Counts up toward DecimationCounterMax; a device is polled only once per that many
			// cycles. With 5, polling happens on every fifth cycle.
			DecimationCounter = 0;  //Обнуляем счётчик ожидаемых циклов до следующего опроса
			DecimationCounterMax = 5;  //Устанавливаем, сколько циклов нужно выждать до следующего опроса.
			HaveSeenBefore = false;  /*Устанавливаем признак того, что мы ранее еще не видели этот прибор. 
			                               Это побудит программу опросить этот прибор в ближайшем цикле.
			                               Как только он заполнит ветку Группы по своему типу, оправшивать его мы перестанем
			                          */
			RepeatingError = "";  
        }
		public override string ToString() {
			return Name;
		}
	}
}
