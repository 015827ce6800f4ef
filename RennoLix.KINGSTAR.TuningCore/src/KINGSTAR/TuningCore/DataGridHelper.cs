using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class DataGridHelper
    {
        /// <summary>
        /// Add item to grid bottom. We can ensure that no mater what sort method applied afterword,
        /// The adding item will ALWAYS at buttom.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="sortThenAdd">A function which contains added logic, such as add item, and must keep previous sort as return value</param>
        public static void AddItemToGridBottom(DataGrid grid, System.Func<SortDescription, bool> sortThenAdd)
        {
            // With no sort applied, this yields a default SortDescription.
            var prevSort = grid.Items.SortDescriptions.FirstOrDefault();

            // Clearing sorting and the column arrows makes the appended item stay the last row.
            grid.Items.SortDescriptions.Clear();
            foreach (var c in grid.Columns)
                c.SortDirection = null;

            // Returning false skips focusing and editing the new row.
            if (!sortThenAdd(prevSort)) return;

            grid.Focus();
            // Needs at least one item and one column after the add, or the indexing throws.
            var lastRow = grid.Items.Count - 1;
            grid.SelectedIndex = lastRow;
            grid.CurrentCell = new DataGridCellInfo(grid.Items[lastRow], grid.Columns[0]);
            grid.BeginEdit();
        }

        public static void CellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            var editor = e.EditingElement as ContentControl;
            if (editor == null) return;

            var editableObj = editor.Content as System.ComponentModel.IEditableObject;
            if (editableObj == null) return;

            // Cancels the bound object's pending edit whenever a cell edit ends.
            editableObj.CancelEdit();
        }
    }
}
