/*
 * Handlers used by the DataGrid styles in this resource dictionary. They commit a pending row edit
 * when a grid unloads, and they focus a cell's editing text box and select its text.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class CommonSkin : ResourceDictionary
    {
        /// <summary>
        /// Committing here keeps a row that is still being edited from losing its changes when the
        /// grid leaves the tree.
        /// </summary>
        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            ((DataGrid)sender).CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void DataGridCellTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Giving focus raises GotFocus, which then selects all the text, so a new editor is ready
        /// for typing.
        /// </summary>
        private void DataGridCellTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.Focus();
            }
        }
    }
}
