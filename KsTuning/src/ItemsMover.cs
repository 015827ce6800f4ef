/*
 * Moves a set of selected list items one slot up or down in place, while the unselected items they
 * pass shift the other way. Move computes both movement plans from the unchanged list, then
 * applies the unselected shifts, and finally writes the captured selected items into their new
 * slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class ItemsMover<T>
    {
        private class IndexToIndex
        {
            public IndexToIndex(int current, int dest)
            {
                CurrentIndex = current;
                DestinationIndex = dest;
            }
            public int CurrentIndex { get; set; }
            public int DestinationIndex { get; set; }
        }

        private class ItemToIndex
        {
            public ItemToIndex(T item, int dest)
            {
                Item = item;
                DestinationIndex = dest;
            }
            public T Item { get; set; }
            public int DestinationIndex { get; set; }
        }

        /// <summary>
        /// 주목하는 인덱스들의 항목(item)을 상하(dir)로 이동합니다.
        /// 순서대로, 주목하지 않는 인덱스들은 선위치 후항목으로
        /// 주목하고 있는 인덱스들은 선항목 후위치로 이동합니다.
        /// 뒤의 이동들은 앞의 이동들이 완료되었다고 가정하고 실행됩니다.
        /// </summary>
        public static void Move(MoveDir dir, HashSet<int> selectedIndex, IList<T> items)
        {
            // Both plans are built before any write because the selected items are captured by
            // value here, and the shifts below overwrite the slots they occupy.
            var unselectedItemMovementList = unselectedItemsMovement(selectedIndex, dir, items);
            var selectedItemMovementList = selectedItemsMovement(selectedIndex, dir, items);

            foreach (var mv in unselectedItemMovementList)
            {
                items[mv.DestinationIndex] = items[mv.CurrentIndex];
            }

            foreach (var mv in selectedItemMovementList)
            {
                items[mv.DestinationIndex] = mv.Item;
            }
        }

        private static IList<ItemToIndex> selectedItemsMovement(
            HashSet<int> selIndexSet, MoveDir dir, IList<T> items)
        {
            var mvInfo = new List<ItemToIndex>();
            foreach (var currentIndex in selIndexSet)
            {
                var item = items[currentIndex];
                // Every selected index moves by exactly one. The caller must keep selected indices
                // off the edge in the move direction, or the destination falls outside the list;
                // for example, index 0 moving up gives -1.
                var destIndex = (dir == MoveDir.Up) ? currentIndex - 1 : currentIndex + 1;
                mvInfo.Add(new ItemToIndex(item, destIndex));
            }
            return mvInfo;
        }

        private static IList<IndexToIndex> unselectedItemsMovement(
            HashSet<int> selIndexSet, MoveDir dir, IList<T> pairs)
        {
            var mvInfo = new List<IndexToIndex>();
            var currentIndex = 0;
            // The list is only walked for its count, so the order is what matters: a downward move
            // scans from the last index toward 0.
            var targetList = dir == MoveDir.Up ? pairs.AsEnumerable() : pairs.Reverse().AsEnumerable();
            currentIndex = dir == MoveDir.Up ? 0 : pairs.Count - 1;
            foreach (var item in targetList)
            {
                if (false == selIndexSet.Contains(currentIndex))
                {
                    mvInfo.Add(new IndexToIndex(currentIndex, currentIndex));
                }
                else
                {
                    // A selected index pushes the nearest earlier unselected entry in scan order
                    // one slot further, into the slot the selection vacates. For example, moving
                    // {2,3} up in [a,b,c,d] gives b the destination 3, and c and d go to 1 and 2,
                    // so the result is [a,c,d,b]. With no earlier unselected entry, nothing is
                    // adjusted.
                    var prev = mvInfo.LastOrDefault();
                    if (prev != null)
                    {
                        if (dir == MoveDir.Up)
                            prev.DestinationIndex += 1;
                        else
                            prev.DestinationIndex -= 1;
                    }
                }

                currentIndex = dir == MoveDir.Up ? currentIndex + 1 : currentIndex - 1;
            }

            return mvInfo;
        }
    }
}
