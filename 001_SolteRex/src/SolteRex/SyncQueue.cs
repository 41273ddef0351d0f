/*
 * Wraps a Queue<T> so that every operation, including reading Count, runs under the same lock,
 * letting threads share one instance.
 */
using System.Collections.Generic;

namespace SolteRex
{
    public class SyncQueue<T>
    {
        private readonly object _locker;
        private readonly Queue<T> _queue;

        /// <summary>
        /// The count can change as soon as the lock is released, so checking it before Pop does not
        /// by itself guarantee there is an item.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_locker)
                {
                    return _queue.Count;
                }
            }
        }

        public SyncQueue()
        {
            _locker = new object();
            _queue = new Queue<T>();
        }

        public void Push(T item)
        {
            lock (_locker)
            {
                _queue.Enqueue(item);
            }
        }

        /// <summary>
        /// Dequeue throws if the queue is empty.
        /// </summary>
        public T Pop()
        {
            lock (_locker)
            {
                return _queue.Dequeue();
            }
        }

        public T Peek()
        {
            lock(_locker)
            {
                return _queue.Peek();
            }
        }

        public void Clear()
        {
            lock (_locker)
            {
                _queue.Clear();
            }
        }

    }
}
