using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace GalneRio.Helpers
{
    /// <summary>
    /// An observable collection that sorts itself in place, so bindings on it follow the new order.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection()
        {
        }

        public SortableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Stable sort by the key. Only items whose place changes are moved, so a collection already
        /// in order is left untouched and raises no change: Heat.HeatResults sorts on every read.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            List<T> sorted = direction == ListSortDirection.Ascending
                ? this.OrderBy(keySelector).ToList()
                : this.OrderByDescending(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = IndexOf(sorted[i], i);
                if (oldIndex != i)
                {
                    Move(oldIndex, i);
                }
            }
        }

        /// <summary>
        /// Index of the item at or after start, so equal items keep their order.
        /// </summary>
        private int IndexOf(T item, int start)
        {
            for (int i = start; i < Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(this[i], item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
