/*
 * An ObservableCollection whose changes are made under one lock, with AddRange for many items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommonLibrary.Categories
{
    /// <summary>
    /// The lock covers only the three write overrides here and AddRange; each override wraps the
    /// base change together with the CollectionChanged event the base class raises for it.
    /// </summary>
    public class ConcurrentObservableCollection<T> : ObservableCollection<T>
    {
        private readonly object sync = new object();

        protected override void ClearItems()
        {
            lock (sync)
            {
                base.ClearItems();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            lock (sync)
            {
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (sync)
            {
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Add goes through InsertItem, which takes the same lock again; Monitor locks are
        /// reentrant on one thread, so this does not deadlock, and no other write gets between the
        /// items. Each item still raises its own CollectionChanged event.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }
            lock (sync)
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }
        }
    }
}
