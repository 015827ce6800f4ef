using System;
using System.Collections;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AppCore 
{
    public static class ListExtension
    {
        /// <summary>
        /// The comparer compares the searched value with an item, and a negative result means the
        /// value belongs before that item. The list must be sorted in that order. The midpoint is
        /// computed as lower plus half the gap, so lower + upper is never formed and cannot
        /// overflow.
        /// </summary>
        public static int BinarySearch<TItem, TSearch>(this IList<TItem> list, TSearch value, Func<TSearch, TItem, int> comparer)
        {
            if (list == null) throw new ArgumentNullException("list");   
            if (comparer == null) throw new ArgumentNullException("comparer");
            var lower = 0;
            var upper = list.Count - 1;

            while (lower <= upper)
            {
                var middle = lower + (upper - lower) / 2;
                var comparisonResult = comparer(value, list[middle]);
                if (comparisonResult < 0)
                    upper = middle - 1;
                else if (comparisonResult > 0)
                    lower = middle + 1;
                else
                    return middle;
            }

            // When the value is not found, this returns the bitwise complement of the insertion
            // point, which is always negative. Searching 5 in [1,3,7]: middle 1 gives 3, so lower
            // becomes 2; middle 2 gives 7, so upper becomes 1; the loop ends and ~2 = -3. Applying
            // ~ to the result recovers 2.
            return ~lower;
        }

        
        public static int BinarySearch<TItem>(this IList<TItem> list, TItem value)
        {
            return list.BinarySearch(value, Comparer<TItem>.Default);
        }
        
        public static int BinarySearch<TItem>(this IList<TItem> list, TItem value, IComparer<TItem> comparer)
        {
            // Adapts an IComparer to the delegate overload, so all three overloads share one
            // search loop.
            return list.BinarySearch(value, comparer.Compare);
        }

        // Extend the last int for IReadOnlyList<T>
        public static int LastIndex<T>(this IReadOnlyList<T> list)
        {
            // Returns -1 for an empty list.
            return list.Count - 1;
        }

        // Extend the last item for IReadOnlyList<T>
        public static T LastItem<T>(this IReadOnlyList<T> list)
        {
            if (list.Count == 0)
            {
                throw new NotSupportedException("There's no element in the list");
            }
            return list[list.LastIndex()];
        }

        public static object LastObject(this IList list)
        {
            if (list.Count == 0)
            {
                throw new NotSupportedException("There's no element in the list");
            }
            return list[list.Count - 1];
        }

        public static T Last<T>(this IList<T> list)
        {
            if (list.Count == 0)
            {
                throw new NotSupportedException("There's no element in the list");
            }
            return list[list.Count - 1];
        }

        /// <summary>
        /// Finds the first item greater than the target in an ascending list. The delegate compares
        /// the target with an item and is positive when the item is smaller. Returns null when no
        /// item is greater.
        /// </summary>
        public static int? FirstIndexGreater<TItem>(this IReadOnlyList<TItem> uniqueAccList, Func<TItem, int> targetComapreToArg)
        {
            var lo = 0;
            var hi = uniqueAccList.Count - 1;
            // Checking the last item first establishes that list[hi] is greater than the target.
            // Every later step keeps that true, so the scan below ends on a hit.
            if (targetComapreToArg.Invoke(uniqueAccList[hi]) >= 0)
            {
                return null;
            }

            // Bisects while more than four items remain. An exact hit returns the next index,
            // which is the first greater item only if values are distinct.
            while (hi - lo > 3)
            {
                int m = (lo + hi) / 2;
                int x = targetComapreToArg.Invoke(uniqueAccList[m]);
                if (x == 0)
                {
                    return m + 1;
                }
                else if (x > 0)
                {
                    lo = m;
                }
                else
                {
                    hi = m;
                }
            }

            // A linear scan over the remaining few items returns the first greater one. For
            // example, target 2.5 in [1,2,3,4,5,6,7]: m=3 gives 4, which is greater, so hi=3; the
            // scan of 0..3 returns index 2.
            for (int i = lo; i < hi + 1; i++)
            {
                if (targetComapreToArg.Invoke(uniqueAccList[i]) < 0)
                {
                    return i;
                }
            }

            return null;
        }
        public static int? FirstIndexGreater(this IReadOnlyList<double> uniqueAccList, double targetValue)
        {
            // target.CompareTo(item) is positive when the item is smaller, which matches the
            // delegate rule above. For example, target 2.0 against item 3.0 gives a negative
            // result, so 3.0 is greater.
            return ListExtension.FirstIndexGreater(uniqueAccList, delegate (double b)
            {
                return targetValue.CompareTo(b);
            });
        }

        public static void AddIfNotNull<T>(this IList<T> list, T item) where T : class
        {
            // Null items are skipped without any signal to the caller.
            if (item != null) list.Add(item);
        }
    }
}
