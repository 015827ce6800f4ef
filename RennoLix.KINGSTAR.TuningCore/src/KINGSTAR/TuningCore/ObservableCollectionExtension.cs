/*
 * Reorders a list in place by a key, keeping the same list instance so existing references still
 * see the sorted items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ObservableCollectionExtension
    {
        public static void SortInnerItems<TSource, TKey>(this IList<TSource> observableCollection, Func<TSource, TKey> keySelector)
        {
            // The sorted copy is built before Clear because OrderBy is lazy and would otherwise
            // read the emptied list.
            var newItemList = observableCollection.OrderBy(keySelector).ToList();
            observableCollection.Clear();
            foreach (var item in newItemList)
            {
                observableCollection.Add(item);
            }
        }
    }
}
