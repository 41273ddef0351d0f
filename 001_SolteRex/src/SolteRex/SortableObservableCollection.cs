using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SolteRex
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {

        }

        public SortableObservableCollection(List<T> list) : base(list)
        {

        }

        public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
        {

        }

        /// <summary>
        /// ToList fixes the sorted order before Move starts changing Items. Each position of the
        /// sorted list is filled in turn from the items not yet placed, raising one Move
        /// notification per item instead of a single Reset.
        /// </summary>
        private void ApplySort(IEnumerable<T> sortedItems)
        {
            var sortedItemsList = sortedItems.ToList();

            for (int i = 0; i < sortedItemsList.Count; i++)
            {
                int j = i;
                while (!EqualityComparer<T>.Default.Equals(Items[j], sortedItemsList[i])) j++;
                Move(j, i);
            }
        }

        /// <summary>
        /// Any direction value other than Ascending or Descending leaves the order unchanged.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            switch (direction)
            {
                case ListSortDirection.Ascending:
                    ApplySort(Items.OrderBy(keySelector));
                    break;
                case ListSortDirection.Descending:
                    ApplySort(Items.OrderByDescending(keySelector));
                    break;
            }
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            ApplySort(Items.OrderBy(keySelector, comparer));
        }
    }
}
