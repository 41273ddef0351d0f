using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace SolteRex
{
  // --------------------------------------------------------------
  // Класс с поддержкой передачи в ui
  // --------------------------------------------------------------
  public class AsyncObservableCollection<T> : ObservableCollection<T>
  {
    /// <summary>
    /// Captures the context of the constructing thread, which is null on a thread without one.
    /// </summary>
    private SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

    public AsyncObservableCollection() : base()
    {
    }

    public AsyncObservableCollection(IEnumerable<T> list) : base(list)
    {
    }

    // --------------------------------------------------------------
    // Update
    // --------------------------------------------------------------
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      // Contexts are compared by reference. A change on another thread is posted, so handlers run
      // later on the creator thread and may see the collection already changed further.
      if (SynchronizationContext.Current == _synchronizationContext)
      {
        // Execute the CollectionChanged event on the current thread
        RaiseCollectionChanged(e);
      }
      else
      {
        // Raises the CollectionChanged event on the creator thread
        _synchronizationContext.Post(RaiseCollectionChanged, e);
      }
    }

    // --------------------------------------------------------------
    // Update
    // --------------------------------------------------------------
    private void RaiseCollectionChanged(object param)
    {
      // We are in the creator thread, call the base implementation directly
      base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
    }

    // --------------------------------------------------------------
    // Update
    // --------------------------------------------------------------
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      // Same routing as CollectionChanged, so the Count and Item[] notifications also arrive on
      // the creator thread.
      if (SynchronizationContext.Current == _synchronizationContext)
      {
        // Execute the PropertyChanged event on the current thread
        RaisePropertyChanged(e);
      }
      else
      {
        // Raises the PropertyChanged event on the creator thread
        _synchronizationContext.Post(RaisePropertyChanged, e);
      }
    }

    // --------------------------------------------------------------
    // Update
    // --------------------------------------------------------------
    private void RaisePropertyChanged(object param)
    {
      // We are in the creator thread, call the base implementation directly
      base.OnPropertyChanged((PropertyChangedEventArgs)param);
    }

  }
}
