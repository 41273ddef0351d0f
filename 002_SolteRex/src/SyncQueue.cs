/*
 * Wraps a Queue so each operation holds one private lock, letting several threads share it; Pop
 * and Peek on an empty queue throw from Queue. Count followed by Pop takes two separate locks, so
 * the count can change between them.
 */
using System.Collections.Generic;

namespace SolteRex
{
  public class SyncQueue<T>
  {
    private readonly object _locker;
    private readonly Queue<T> _queue;

    public int Count
    {
      get { lock (_locker)  return _queue.Count; }
    }

    public SyncQueue()
    {
      _locker = new object();
      _queue = new Queue<T>();
    }

    // добавить в очередь
    public void Push(T item)
    {
      lock (_locker)  _queue.Enqueue(item);      
    }

    // получить из очереди
    public T Pop()
    {
      lock (_locker)  return _queue.Dequeue();      
    }

    // получить следующий объект из очереди
    public T Peek()
    {
      lock (_locker)  return _queue.Peek();      
    }

    // Очистить очередь
    public void Clear()
    {
      lock (_locker)  _queue.Clear();      
    }

  }
}
