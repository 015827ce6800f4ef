/*
 * Observable collection whose bulk add and remove fill or empty the inner list directly and then
 * raise a single Reset instead of one notification per item. Alongside the standard events it
 * raises ItemAddedRemoved with the added and removed items, including on Clear, where a Reset
 * notice alone lists none. Single-item changes reach that event through the OnCollectionChanged
 * override, while the bulk methods and ClearItems raise it themselves, because Reset is not
 * translated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace RennoLix.KINGSTAR.AppCore
{
    public class SmartCollection<T> : ObservableCollection<T>
    {
        public SmartCollection() : base()
        {
        }

        [DebuggerStepThrough]
        public SmartCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        [DebuggerStepThrough]
        public SmartCollection(List<T> list) : base(list)
        {
        }

        /// <summary>
        /// Fills the collection with default(T); for example, a count of 3 for int gives three
        /// zeros.
        /// </summary>
        public SmartCollection(int defaultElementCount) : base(Enumerable.Repeat(default(T), defaultElementCount))
        {
        }

        public void AddRange(IEnumerable<T> range)
        {
            // Materialized once so a lazy sequence is enumerated a single time and the event lists
            // exactly the items added.
            range = range.ToList();
            foreach (var item in range)
            {
                // Adding to Items directly skips the per-item notifications that Add would raise.
                this.Items.Add(item);
            }

            this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            RaiseItemAddedRemoved(new ItemAddedRemovedEventArgs<T>(range, null));
        }

        public void RemoveAll(Predicate<T> predicate)
        {
            CheckReentrancy();
            
            // The list is built before removing, so Items is not changed while it is being
            // enumerated.
            var toBeRemoved = this.Items.Where(x => predicate(x)).ToList();
            RemoveRange(toBeRemoved);
        }

        public void RemoveRange(IEnumerable<T> range)
        {
            foreach (var item in range)
            {
                // Remove drops only the first equal element; items not found are skipped but are
                // still listed in the event's OldItems.
                this.Items.Remove(item);
            }

            this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            RaiseItemAddedRemoved(new ItemAddedRemovedEventArgs<T>(null, range));
        }

        [DebuggerStepThrough]
        public void Reset(IEnumerable<T> range)
        {
            // Clear raises its own Reset and an ItemAddedRemoved with the old items before the new
            // items are added.
            this.Clear();
            this.AddRange(range);
        }

        public event EventHandler<ItemAddedRemovedEventArgs<T>> ItemAddedRemoved;

        [DebuggerStepThrough]
        protected override void ClearItems()
        {
            // The items are copied before clearing because afterwards they are gone and the Reset
            // notice carries none.
            var itemsToBeRemoved = new List<T>(this);
            base.ClearItems();
            RaiseItemAddedRemoved(new ItemAddedRemovedEventArgs<T>(null, itemsToBeRemoved));
        }

        [DebuggerStepThrough]
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            // Reset and Move are not translated here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    RaiseItemAddedRemoved(new ItemAddedRemovedEventArgs<T>(e.NewItems.OfType<T>(), null));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RaiseItemAddedRemoved(new ItemAddedRemovedEventArgs<T>(null, e.OldItems.OfType<T>()));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    RaiseItemAddedRemoved(new ItemAddedRemovedEventArgs<T>(e.NewItems.OfType<T>(), e.OldItems.OfType<T>()));
                    break;
            }
        }

        [DebuggerStepThrough]
        protected virtual void RaiseItemAddedRemoved(ItemAddedRemovedEventArgs<T> args)
        {
            if (this.ItemAddedRemoved != null)
            {
                // While blocked, CheckReentrancy refuses changes made from inside a handler when
                // CollectionChanged has more than one subscriber.
                using (BlockReentrancy())
                {
                    this.ItemAddedRemoved(this, args);
                }
            }
        }

        public static void CopyAllElements(IList<T> sourceCollection, IList<T> destinationCollection)
        {
            // Copies by index over the front of the destination; for example, 2 source items into
            // 5 slots overwrite slots 0 and 1 and leave the other three.
            if (sourceCollection.Count > destinationCollection.Count)
            {
                throw new ArgumentException("Destination collection is too small");
            }
            var count = sourceCollection.Count;
            for (int i = 0; i < count; i++)
                destinationCollection[i] = sourceCollection[i];
        }
    }

    public class ItemAddedRemovedEventArgs<T> : EventArgs
    {
        public ItemAddedRemovedEventArgs(IEnumerable<T> newItems, IEnumerable<T> oldItems)
        {
            // Null becomes an empty list so handlers can enumerate both sequences without null
            // checks.
            NewItems = newItems ?? new List<T>();
            OldItems = oldItems ?? new List<T>();
        }
        public IEnumerable<T> NewItems
        {
            get;
        }
        public IEnumerable<T> OldItems
        {
            get;
        }
    }
}
