using System.Collections.Generic;

namespace SolteRex
{
	/**
	* @brief Класс потокобезопасной очереди без ограничения размера
	*/
	public class Queue
	{
		/* Constants -------------------------------------------------------- */
		private object _locker = new object();					// Объект блокировки

		/* Fields ----------------------------------------------------------- */
		List<object> _queue = new List<object>();				// очередь элементов FIFO, требует поддержки блокировок в потоках
	
		/* Methods ---------------------------------------------------------- */
		/**
		 * @brief Добавить элемент в конец очереди
		 *
		 * @param Item добавляемый элемент
		 */
		public void Add(object Item)
		{
			// All members take the same lock, so Add, Get and Clean may run on different threads.
			lock (_locker)
			{
				_queue.Add(Item);
			}
		}		

		/**
		 * @brief Выборка элемента из начала очереди
		 *
		 * @return выбранный элемент
		 */
		public object Get()
		{
			object TheItem = null;

			lock (_locker)
			{
				// An empty queue returns null, which cannot be told apart from a queued null item.
				if (_queue.Count > 0)
				{
					TheItem = _queue[0];
					// RemoveAt(0) shifts every remaining item, so each Get costs time proportional
					// to the queue length.
					_queue.RemoveAt(0);
				}
			}

			return (TheItem);
		}

		/**
		 * @brief Очистить очередь
		 */
		public void Clean()
		{
			lock (_locker)
			{
				_queue.Clear();
			}
		}

	}
}
