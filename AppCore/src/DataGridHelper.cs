/*
 * Adds a row to a WPF DataGrid with sorting cleared so the new item stays last, then opens its
 * first cell for editing; a separate handler cancels the edit on cell content that supports it.
 */
using System.Linq;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class DataGridHelper
    {
        public static void AddItemToGridBottom(DataGrid grid, System.Func<System.ComponentModel.SortDescription, bool> sortThenAdd)
        {
            // Only the first sort is handed to the callback, which gets a default description when
            // none is set.
            var sortDescription = grid.Items.SortDescriptions.FirstOrDefault();
            grid.Items.SortDescriptions.Clear();

            foreach (var column in grid.Columns)
                column.SortDirection = null;

            // False from the callback means nothing was added, so selection and editing are
            // skipped.
            if (!sortThenAdd(sortDescription))
                return;

            if (grid.Items.Count == 0)
                return;

            grid.Focus();

            var offenderIndex = grid.Items.Count - 1;

            grid.SelectedIndex = offenderIndex;
            grid.CurrentCell = new DataGridCellInfo(grid.Items[offenderIndex], grid.Columns[0]);
            grid.BeginEdit();
        }

        public static void CellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            var contentControl = e.EditingElement as ContentControl;

            if (contentControl == null)
                return;

            var cellEditor = contentControl.Content as global::System.ComponentModel.IEditableObject;

            if (cellEditor == null)
                return;

            cellEditor.CancelEdit();
        }
    }
}
