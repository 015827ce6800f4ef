using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// ObservableCollection의 원소 순서는 바꿔도 이벤트가 발생하지 않으므로,
        /// 이 함수를 사용해 외부에 변화를 알려줘야 한다.
        /// </summary>
        public static void SortInnerItems<TSource, TKey>(this IList<TSource> observableCollection, Func<TSource, TKey> keySelector)
        {
            // The sorted copy is materialized before Clear, because OrderBy is lazy and would
            // otherwise enumerate the emptied collection.
            List<TSource> list = observableCollection.OrderBy(keySelector).ToList();
            observableCollection.Clear();
            foreach (var item in list)
                observableCollection.Add(item);
        }
    }
}
