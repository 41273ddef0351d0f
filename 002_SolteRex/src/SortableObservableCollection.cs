/*
 * Sorts an observable collection in place by moving items one at a time, so observers get Move
 * notifications rather than a reset. Both Sort overloads build an ordered sequence over the
 * current items and pass it to ApplySort.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolteRex
{
  // --------------------------------------------------------------
  // Класс с поддержкой сортировки
  // --------------------------------------------------------------
  public class SortableObservableCollection<T> : ObservableCollection<T>
  {
    public SortableObservableCollection() : base()
    { 
    }

    public SortableObservableCollection(List<T> list) : base(list)
    {
    }

    public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    // --------------------------------------------------------------
    // Непосредственно сортировка
    // --------------------------------------------------------------
    private void ApplySort(IEnumerable<T> sortedItems)
    {
      // ToList fixes the target order before any Move changes Items, and each item's position in
      // list is its target slot.
      List<T> list = sortedItems.ToList();
      for (int i = 0; i < list.Count; i++)
      {
        // Slots before i already hold their targets, so the search starts at i; with equal items
        // the first match found is moved.
        int j = i;
        while (!EqualityComparer<T>.Default.Equals(Items[j], list[i])) j++;
        // Example: [c, a, b] sorted to [a, b, c]: i=0 finds a at 1 and moves it to 0, giving [a,
        // c, b]; i=1 finds b at 2, giving [a, b, c]; i=2 finds c already in place.
        Move(j, i);
      }
    }

    // --------------------------------------------------------------
    // Сортировка по направлению
    // --------------------------------------------------------------
    public void Sort<TKey>(Func<T, TKey> keySelector, System.ComponentModel.ListSortDirection direction)
    {
      // A direction value other than the two named leaves the order unchanged.
      switch (direction)
      {
        case System.ComponentModel.ListSortDirection.Ascending:
          {
            ApplySort(Items.OrderBy(keySelector));
            break;
          }
        case System.ComponentModel.ListSortDirection.Descending:
          {
            ApplySort(Items.OrderByDescending(keySelector));
            break;
          }
      }
    }

    // --------------------------------------------------------------
    // Сортировка с компаратором
    // --------------------------------------------------------------
    public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
    {
      ApplySort(Items.OrderBy(keySelector, comparer));
    }
  }
}
