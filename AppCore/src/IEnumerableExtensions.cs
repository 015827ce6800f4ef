/*
 * Extension helpers for sequences: index lookups by predicate, min and max by a projected key,
 * sequential synchronous and awaited iteration, a null-or-empty test, a delegate-based sequence
 * comparison and conversion to SmartCollection. The index and min/max helpers walk the source in a
 * single forward pass through its enumerator. Because of that they work on any IEnumerable,
 * including lazily produced ones that cannot be indexed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Returns the zero-based position of the first item the predicate accepts and stops there,
        /// or -1 when none does. For [5, 7, 9] with x &gt; 6 it returns 1.
        /// </summary>
        public static int FirstIndexMatch<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> matchCondition)
        {
            int iterator = 0;
            foreach (var item in items)
            {
                if (matchCondition(item))
                {
                    return iterator;
                }
                iterator++;
            }
            return -1;
        }

        /// <summary>
        /// Unlike FirstIndexMatch, it always walks the whole sequence and remembers the latest
        /// match. For [5, 7, 9] with x &gt; 6 it returns 2, and it returns -1 if nothing matches.
        /// </summary>
        public static int LastIndexMatch<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> matchCondition)
        {
            int last = -1;
            int iterator = 0;
            foreach (var item in items)
            {
                if (matchCondition(item))
                {
                    last = iterator;
                }
                iterator++;
            }
            return last;
        }

        // min and max alternatives to th eLINQ Max/Min
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            // Passes a null comparer, which the full overload replaces with
            // Comparer<TKey>.Default.
            return source.MinBy(selector, null);
        }

        /// <summary>
        /// The first element becomes the running minimum and is replaced only by a strictly smaller
        /// key, so among equal keys the earliest element wins. An empty source throws
        /// InvalidOperationException, and the selector runs once per element. For keys [3, 1, 1]
        /// the second element is returned.
        /// </summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            if (comparer == null) comparer = Comparer<TKey>.Default;

            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
            {
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource min = sourceIterator.Current;
                TKey minKey = selector(min);

                while (sourceIterator.MoveNext())
                {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateProjected = selector(candidate);
                    if (comparer.Compare(candidateProjected, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }

        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.MaxBy(selector, null);
        }

        /// <summary>
        /// Mirrors MinBy with a strictly greater test, so ties also keep the earliest element. For
        /// keys [2, 5, 5] the second element is returned; an empty source throws.
        /// </summary>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            if (comparer == null) comparer = Comparer<TKey>.Default;

            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
            {
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource max = sourceIterator.Current;
                TKey maxKey = selector(max);

                while (sourceIterator.MoveNext())
                {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateProjected = selector(candidate);
                    if (comparer.Compare(candidateProjected, maxKey) > 0)
                    {
                        max = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Runs the action on each item in enumeration order. DebuggerStepThrough keeps the
        /// debugger from stopping inside this loop itself.
        /// </summary>
        [DebuggerStepThrough]
        public static void ForEach<T>(this IEnumerable<T> ts, Action<T> action)
        {
            foreach (var t in ts)
            {
                action(t);
            }
        }

        /// <summary>
        /// Awaits each action before starting the next, so items are processed one at a time in
        /// order, never concurrently. An exception from an action ends the loop and surfaces from
        /// the returned task.
        /// </summary>
        [DebuggerStepThrough]
        public static async Task ForEachAsync<T>(this IEnumerable<T> ts, Func<T, Task> action)
        {
            foreach (var t in ts)
            {
                await action(t);
            }
        }

        [DebuggerStepThrough]
        public static SmartCollection<T> ToSmartCollection<T>(this IEnumerable<T> ts)
        {
            return new SmartCollection<T>(ts);
        }

        /// <summary>
        /// Checks whether the given IEnumerable is null OR contains no elements.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> ts)
        {
            // Any() stops after the first element, so a non-empty sequence is not walked in full.
            return ts == null || !ts.Any();
        }

        /// <summary>
        /// Same as SequenceEqual() but allows custom comparison logic to be specified via a delegate.
        /// Just what Microsoft forgot to provide out of the box.
        /// </summary>
        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equalityComparer)
        {
            if (first == null) throw new ArgumentNullException("first");
            if (second == null) throw new ArgumentNullException("second");
            if (equalityComparer == null) throw new ArgumentNullException("equalityComparer");

            using (IEnumerator<T> firstIter = first.GetEnumerator())
            using (IEnumerator<T> secondIter = second.GetEnumerator())
            {
                // Both enumerators advance in lockstep, and the delegate is only called for pairs
                // where both produced an element. For example, [1, 2] against [1, 2, 3] fails on
                // the third round, where only the second sequence still has an item.
                while (true)
                {
                    var firstNext = firstIter.MoveNext();
                    var secondNext = secondIter.MoveNext();

                    // result is invalid if iterators returned different amount of elements
                    if (firstNext != secondNext) return false;

                    // or both iterators are finished
                    if (!firstNext) return true;

                    // or a comparison between elements fails
                    if (!equalityComparer(firstIter.Current, secondIter.Current)) return false;
                }
            }
        }
    }
}
