/*
 * Moves a set of selected list items one place up or down, shifting the unselected items they jump
 * over into the freed slots. Move first plans every step without touching the list: where each
 * unselected index goes, and which object each selected index holds. It then writes the unselected
 * items, and the selected ones last, so no selected object is lost to an overwrite. Selected
 * indices must not sit at the edge they move toward, since index 0 moving Up gets destination -1.
 */
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public enum MoveDir
    {
        Up,
        Down
    }

    public static class ItemsMover<T>
    {
        private class IndexToIndex
        {
            public IndexToIndex(int current, int dest)
            {
                this.CurrentIndex = current;
                this.DestinationIndex = dest;
            }

            public int CurrentIndex { get; set; }
            public int DestinationIndex { get; set; }
        }

        private class ItemToIndex
        {
            public ItemToIndex(T item, int dest)
            {
                this.Item = item;
                this.DestinationIndex = dest;
            }

            public T Item { get; set; }
            public int DestinationIndex { get; set; }
        }

        public static void Move(MoveDir dir, HashSet<int> selectedIndex, IList<T> items)
        {
            IList<IndexToIndex> unSelectedMov = unselectedItemsMovement(selectedIndex, dir, items);
            IList<ItemToIndex> selectedMov = selectedItemsMovement(selectedIndex, dir, items);

            // Unselected writes run from the edge being moved toward, so each source is read
            // before any write reaches it; e.g. [A,B,C,D] with {2} Up writes B to 2 and then C to
            // 1, giving [A,C,B,D].
            foreach (var a in unSelectedMov)
                items[a.DestinationIndex] = items[a.CurrentIndex];
            foreach (var a in selectedMov)
                items[a.DestinationIndex] = a.Item;
        }

        private static IList<ItemToIndex> selectedItemsMovement(HashSet<int> selIndexSet, MoveDir dir, IList<T> items)
        {
            List<ItemToIndex> ret = new List<ItemToIndex>();
            foreach (int selected in selIndexSet)
            {
                var item = items[selected];
                int destinationIndex = (dir == MoveDir.Up) ? selected - 1 : selected + 1;
                ret.Add(new ItemToIndex(item, destinationIndex));
            }
            return ret;
        }

        private static IList<IndexToIndex> unselectedItemsMovement(HashSet<int> selIndexSet, MoveDir dir, IList<T> pairs)
        {
            List<IndexToIndex> ret = new List<IndexToIndex>();
            int current = (dir == MoveDir.Up) ? 0 : pairs.Count - 1;
            var orderedPairs = (dir == MoveDir.Up) ? pairs : pairs.AsEnumerable().Reverse();
            foreach (var p in orderedPairs)
            {
                if (!selIndexSet.Contains(current))
                {
                    ret.Add(new IndexToIndex(current, current));
                }
                else
                {
                    // Each selected index pushes the most recent unselected entry one step
                    // further; with {1,2} Up, A moves from 0 to 2, giving [B,C,A,D]. Selected
                    // items at the leading edge have no such entry to push.
                    var last = ret.LastOrDefault();
                    if (last != null)
                    {
                        if (dir == MoveDir.Up)
                            last.DestinationIndex++;
                        else
                            last.DestinationIndex--;
                    }
                }
                if (dir == MoveDir.Up) current++;
                else current--;
            }
            return ret;
        }
    }
}
