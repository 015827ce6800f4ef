/*
 * Moves the selected found or saved slaves one row up or down among the pairs shown in a DataGrid,
 * then keeps the cell selection on the moved slaves. MoveInfo carries the grid, its two slave
 * columns, the range of pair Index values and the pair lists. MoveSlaveBetweenPairs checks the
 * selection against that range, passes the reordering to DeviceInPairsMover, and then reselects
 * one row away.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace KsTuning
{
    public static class DeviceInPairsGridMover<T> where T : PairSlave
    {
        /// <summary>
        /// startIndex and endIndex are the Index values of the first and last rows. slavePairsInUse
        /// is addressed from position 0 at startIndex.
        /// </summary>
        public class MoveInfo
        {
            public DataGridBoundTemplateColumn foundSlaveColumn;
            public DataGridBoundTemplateColumn savedSlaveColumn;
            public System.Windows.Controls.DataGrid pairGrid;
            public int startIndex, endIndex;
            public List<PairBase<T>> selectedPairsForFound;
            public List<PairBase<T>> selectedPairsForSaved;
            public List<PairBase<T>> slavePairsInUse;
        }

        public static void MoveSlaveBetweenPairs(MoveDir dir, MoveSlaveType type, MoveInfo info)
        {
            var column = type == MoveSlaveType.Found ? info.foundSlaveColumn : info.savedSlaveColumn;

            // The bounds checks use these grid cells, but the indexes passed to Move come from
            // selectedPairsForFound or selectedPairsForSaved, so both must describe the same
            // selection.
            var selectedInfo = info.pairGrid.SelectedCells.Where(a => a.Column == column).ToList();

            if (selectedInfo.Count == 0) return;
            // No move is made when the selection already touches an end. For example, with
            // startIndex 3, an Up move whose lowest selected Index is 3 returns here.
            if (dir == MoveDir.Up && selectedInfo.Min(a => ((PairBase<T>)a.Item).Index) == info.startIndex) return;
            if (dir == MoveDir.Down && selectedInfo.Max(a => ((PairBase<T>)a.Item).Index) == info.endIndex) return;

            var selectedIndexes = new System.Collections.Generic.HashSet<int>(
                (type == MoveSlaveType.Found ? info.selectedPairsForFound : info.selectedPairsForSaved).Select(a => a.Index));
            DeviceInPairsMover<T>.Move(dir, type, selectedIndexes, info.slavePairsInUse);

            // select cells of owner to trigger it's binding update
            foreach (var item in selectedInfo) info.pairGrid.SelectedCells.Remove(item);
            foreach (var item in selectedInfo)
            {
                // Converts the pair Index to a list position. For example, Index 5 with startIndex
                // 3 gives position 2, so Up selects slavePairsInUse[1] and Down selects
                // slavePairsInUse[3].
                int startIndex = ((PairBase<T>)item.Item).Index - info.startIndex;
                var selectItem = info.slavePairsInUse[dir == MoveDir.Up ? startIndex - 1 : startIndex + 1];
                info.pairGrid.SelectedCells.Add(new System.Windows.Controls.DataGridCellInfo(selectItem, column));
            }
        }
    }
}
