using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class SmartCollectionExtensions
    {
        /// <summary>
        /// Either ChangedItem is set for a property change, or NewItems and OldItems for an add or
        /// remove; null lists become empty.
        /// </summary>
        public class ChangedItems<T>
        {
            public ChangedItems(T changedItem, IEnumerable<T> newItems, IEnumerable<T> oldItems) {
                ChangedItem = changedItem;
                NewItems = newItems ?? new List<T>();
                OldItems = oldItems ?? new List<T>();
            }
            public T ChangedItem { get; }
            public IEnumerable<T> NewItems { get;  }
            public IEnumerable<T> OldItems { get;  }
        }
        // Performance hint: when using dataGrid as items visualizer, it's preferable to set IsItemsHost="False"
        // Register action for changes of members' properties of collection items that are listed in
        // monitoredItemProperties. If monitoredItemProperties is empty, action will be executed for all
        // items' properties changed.
        public static void DoWhenItemsChanged<T>(this SmartCollection<T> items, Action<ChangedItems<T>> action, bool doWhenAddedOrRemoved, params string[] monitoredItemProperties)
            where T : class , INotifyPropertyChanged {
            // Act when items' specified properties changed
            PropertyChangedEventHandler itemChangedNotifier = (s, e) => {
                if (monitoredItemProperties.Length == 0 || monitoredItemProperties.Contains(e.PropertyName)) {
                    // The sender is cast to T, so only items of type T raise these notifications.
                    action(new ChangedItems<T>((T) s, null, null));
                }
            };

            // this action to handle changed items
            Action<IEnumerable<INotifyPropertyChanged>> addItemsChangedNotifiers = 
                (targetItems) => {
                    foreach (var newItem in targetItems) {
                        newItem.PropertyChanged += itemChangedNotifier;
                    }
                };
            Action<IEnumerable<INotifyPropertyChanged>> removeItemsChangedNotifiers =
                (targetItems) => {
                    foreach (var newItem in targetItems) {
                        newItem.PropertyChanged -= itemChangedNotifier;
                    }
                };

            // The action runs before handlers move, so a callback sees the new items not yet
            // subscribed.
            EventHandler<ItemAddedRemovedEventArgs<T>> itemChangedHandler = (s, e) => {
                if (doWhenAddedOrRemoved) {
                    action(new ChangedItems<T>(null, e.NewItems, e.OldItems));
                }
                // for each item in the collection register the change of the property
                removeItemsChangedNotifiers(e.OldItems.OfType<INotifyPropertyChanged>());
                addItemsChangedNotifiers(e.NewItems.OfType<INotifyPropertyChanged>());
            };

            // initialize:
            addItemsChangedNotifiers(items.OfType<INotifyPropertyChanged>());
            items.ItemAddedRemoved += itemChangedHandler;
        }


        // Register action for changes of member items of the collection.
        // Performance hint: when using dataGrid as items visualizer, it's preferable to set IsItemsHost="False"
        // and use CollectionViewSource: myDataGrid.ItemsSource=CollectionViewSource.GetDefaultView(items)   
        [DebuggerStepThrough]
        public static void DoWhenItemsChanged<T>   (this SmartCollection<T> items,
                                                    Action action, 
                                                    bool doWhenAddedOrRemoved, 
                                                    Func<T, INotifyPropertyChanged> getItemChangedNotifier, 
                                                    params string[] monitoredItemProperties) where T : class {

            // Act when items' specified properties changed
            PropertyChangedEventHandler itemChangedNotifier = (s, e) => {
                if (monitoredItemProperties.Length == 0 || monitoredItemProperties.Contains(e.PropertyName)) {
                    action();
                }
            };

            // this action to handle changed items
            Action<IEnumerable<INotifyPropertyChanged>> addItemsChangedNotifiers =
                (targetItems) =>
                {
                    foreach (var newItem in targetItems) {
                        newItem.PropertyChanged += itemChangedNotifier;
                    }
                };
            Action<IEnumerable<INotifyPropertyChanged>> removeItemsChangedNotifiers =
                (targetItems) =>
                {
                    foreach (var oldItem in targetItems) {
                        oldItem.PropertyChanged -= itemChangedNotifier;
                    }
                };

            EventHandler<ItemAddedRemovedEventArgs<T>> itemChangedHandler = (s, e) => {
                if (doWhenAddedOrRemoved) {
                    action();
                }
                // for each item in the collection register the change of the property
                removeItemsChangedNotifiers(e.OldItems.Select(getItemChangedNotifier));
                addItemsChangedNotifiers(e.NewItems.Select(getItemChangedNotifier));
            };

            // initialize:
            addItemsChangedNotifiers(items.Select(item => getItemChangedNotifier(item)));
            items.ItemAddedRemoved += itemChangedHandler;
        }

        // Register action for changes in collections that are inner properties of items in the collection
        // (i.e. items themselves are NOT INotifyCollectionChanged)
        [DebuggerStepThrough]
        public static void DoWhenInnerItemsAddedOrRemoved<T>
            (   this SmartCollection<T> items, 
                Action action,
                Func<T, INotifyCollectionChanged> getInnerCollection,
                bool ignoreParentCollectionChanged) {
            // Any change to any inner collection runs the action, whatever the change kind.
            NotifyCollectionChangedEventHandler innerCollectionChangedNotifier = (s, e) => action();

            // this action to handle inner collection changes
            Action<IEnumerable<INotifyCollectionChanged>> addInnerItemsChangedNotifiers = 
                (innerCollections) => {
                    foreach (var innerCollection in innerCollections) {
                        innerCollection.CollectionChanged += innerCollectionChangedNotifier;
                    }
                };
            Action<IEnumerable<INotifyCollectionChanged>> removeInnerItemsChangedNotifiers =
                (innerCollections) => {
                    foreach (var innerCollection in innerCollections) {
                        innerCollection.CollectionChanged -= innerCollectionChangedNotifier;
                    }
                };

            EventHandler<ItemAddedRemovedEventArgs<T>> itemChangedHandler = (s, e) => {
                // When true, only inner collection changes trigger the action, not adds or removes
                // in the outer collection.
                if (!ignoreParentCollectionChanged) {
                    action();
                }
                // for each item in the OldItems collection we unregister the change notifier 
                removeInnerItemsChangedNotifiers(e.OldItems.Select(getInnerCollection));
                // for each item in the NewItems collection we register the change notifier 
                addInnerItemsChangedNotifiers(e.NewItems.Select(getInnerCollection));
            };

            // initialize:
            addInnerItemsChangedNotifiers(items.Select(item => getInnerCollection(item)));
            items.ItemAddedRemoved += itemChangedHandler;
        }
    }
}
