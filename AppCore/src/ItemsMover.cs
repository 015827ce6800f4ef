/*
 * Moves the grid's selected items one step up or down within a list, then re-selects them.
 * MoveSelectedItems validates the move and collects the selected positions, treating each item's
 * GetIndex value as its position in allItems. Move works out new positions for unselected and
 * selected items separately, then writes both into the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Move selected rows of DataGrid up and down.
    /// 
    /// - items must have Index/Sequence associated
    /// - MVVM friendly.
    /// - items/rows mustn't belongs to the view
    /// </summary>

    public static class ItemsMover<T> where T : IMovableItems
    {
        public static void MoveSelectedItems(MoveDir dir, MultiSelector grid, IList<T> allItems)
        {
            var selItems = grid.SelectedItems.Cast<T>().ToList();

            // Nothing moves when the selection is empty, when it includes position 0 (Up), or when
            // it includes an item reporting IsLastItem (Down), so no destination falls outside the
            // list.
            if (selItems.Count() == 0) return; //let's stop here

            if (dir == MoveDir.Up)
                if (selItems.Min(b => b.GetIndex()) == 0) return; // none to move
            if (dir == MoveDir.Down)
                if (selItems.Any(b => b.IsLastItem)) return;  // none to move

            var selIndexSet = new HashSet<int>(selItems.Select(b => b.GetIndex()));

            Move(dir, selIndexSet, allItems);

            //restore slection
            grid.SelectedItems.Clear();
            // Re-selects the same item objects, which now sit at their new positions.
            foreach (var sitem in selItems)
            {
                grid.SelectedItems.Add(sitem);
            }
        }

        static void Move(MoveDir dir, HashSet<int> selectedIndex, IList<T> items)
        {
            // Both plans are built before any write, so selected items are held by reference and
            // survive being overwritten by unselected items moving into their slots.
            IList<IndexToIndex> unselMovements = unselectedItemsMovement(selectedIndex, dir, items);
            IList<ItemToIndex> selMovements = selectedItemsMovement(selectedIndex, dir, items);

            foreach (var mv in unselMovements)
                items[mv.DestinationIndex] = items[mv.CurrentIndex];
            foreach (var mv in selMovements)
                items[mv.DestinationIndex] = mv.Item;
        }

        static IList<ItemToIndex> selectedItemsMovement(HashSet<int> selIndexSet, MoveDir dir, IList<T> items)
        {
            var movements = new List<ItemToIndex>();

            foreach (var index in selIndexSet)
            {
                var item = items[index];
                var destIndex = dir == MoveDir.Up ? index - 1 : index + 1;
                movements.Add(new ItemToIndex(item, destIndex));
            }

            return movements;
        }

        class IndexToIndex
        {
            public IndexToIndex(int current, int dest)
            {
                CurrentIndex = current;
                DestinationIndex = dest;
            }
            public int CurrentIndex { get; set; }
            public int DestinationIndex { get; set; }
        }

        /// <summary>
        /// Each unselected item first maps to itself, and every selected item met afterwards pushes
        /// the most recent unselected item one step further. Example, Up over [A,B,C,D] with {1,2}
        /// selected: A goes 0→2, D stays at 3, and B and C go to 0 and 1, giving [B,C,A,D].
        /// </summary>
        static IList<IndexToIndex> unselectedItemsMovement(HashSet<int> selIndexSet, MoveDir dir, IList<T> pairs)
        {
            var movements = new List<IndexToIndex>();
            int counter;
            // For Down the walk runs from the end, so counter starts at the last index and counts
            // down.
            var grabberIndexer = dir == MoveDir.Up ? pairs : pairs.Reverse();
            counter = dir == MoveDir.Up ? 0 : pairs.Count() - 1;

            foreach (var pair in grabberIndexer)
            {
                if (!selIndexSet.Contains(counter))  // unselected item
                {
                    movements.Add(new IndexToIndex(counter, counter));  // column is not pushed
                }
                else // selected
                {
                    // With no earlier unselected item, there is nothing to displace.
                    var lastItem = movements.LastOrDefault();
                    if (lastItem != null)
                    {
                        if (dir == MoveDir.Up) lastItem.DestinationIndex++;
                        else lastItem.DestinationIndex--;
                    }
                }

                counter = dir == MoveDir.Up ? counter + 1 : counter - 1;
            }
            return movements;
        }

        class ItemToIndex
        {
            public ItemToIndex(T item, int dest)
            {
                Item = item;
                DestinationIndex = dest;
            }
            public T Item { get; set; }
            public int DestinationIndex { get; set; }
        }
    }
}
