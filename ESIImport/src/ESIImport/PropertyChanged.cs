using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace ESIImport
{
   /// <summary>
   /// Base for types raising PropertyChanged by member name.
   /// </summary>
   public class PropertyChangedNotifier : INotifyPropertyChanged
   {
      #region PropertyChanged
      ///<summary>
      /// Implemented implicitly
      ///</summary>
      [field: NonSerialized]
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
      {
         // The handler is copied to a local so an unsubscribe between the null check and the call
         // cannot leave it null.
         PropertyChangedEventHandler handler = PropertyChanged;
         if (handler != null)
         {
            handler(this, new PropertyChangedEventArgs(propertyName));
         }
      }
      #endregion
   }

   /// <summary>
   /// This version of the ObservableCollection fires a CollectionChanged event on property changes
   /// to items in the Collection. The default ObservableCollection does not propagate events originating
   /// from bindings to items in the Collection
   /// <see cref="http://stackoverflow.com/questions/13111982/inotifypropertychanged-not-applying-changes-in-collection-item/13112013#13112013"/>
   /// </summary>
   /// <typeparam name="T"></typeparam>
   public sealed class TrulyObservableCollection<T> : ObservableCollection<T>
      where T : INotifyPropertyChanged
   {
      public TrulyObservableCollection()
      {
         // Subscribing to its own event hooks each added item's PropertyChanged and unhooks
         // removed ones.
         CollectionChanged += FullObservableCollectionCollectionChanged;
      }

      /// <summary>
      /// this() runs first so the hook exists before items are added. Each Add then subscribes to
      /// its item.
      /// </summary>
      public TrulyObservableCollection(IEnumerable<T> pItems)
         : this()
      {
         foreach (var item in pItems)
         {
            this.Add(item);
         }
      }

      private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if (e.NewItems != null)
            foreach (var item in e.NewItems)
            {
               ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
            }
         if (e.OldItems != null)
            foreach (var item in e.OldItems)
            {
               ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
            }
      }

      protected override void ClearItems()
      {
         // Reset carries no old items, so unhook each item before the base clears them.
         foreach (var item in this)
         {
            item.PropertyChanged -= ItemPropertyChanged;
         }
         base.ClearItems();
      }

      private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // A Replace of the item with itself at its index makes bound views refresh that item.
         // IndexOf finds the first occurrence, and sender must be a T or the cast throws.
         var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));
         OnCollectionChanged(args);
      }
   }
}
