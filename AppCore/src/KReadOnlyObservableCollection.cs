/*
 * A read-only view over an ObservableCollection that also implements
 * IReadOnlyObservableCollection.
 */
using System.Collections.ObjectModel;

namespace RennoLix.KINGSTAR.AppCore
{
    public class KReadOnlyObservableCollection<T> : ReadOnlyObservableCollection<T>, IReadOnlyObservableCollection<T>
    {
        public KReadOnlyObservableCollection(ObservableCollection<T> list) : base(list) { }        
    }
}
