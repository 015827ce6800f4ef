using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Read-only collection that raises change events (KReadOnlyObservableCollection).
    /// </summary>
    public interface IReadOnlyObservableCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        bool Contains(T item);
        int IndexOf(T item);
    }
}
