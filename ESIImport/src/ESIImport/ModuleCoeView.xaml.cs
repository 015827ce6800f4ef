/*
 * Code-behind for the CoE view's command grid. Its buttons add an init command at the grid's
 * bottom or move the selected commands up or down. After each move, the view model sorts its
 * commands by the edit rows.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// A module's CoE support and its init commands (ModuleCoeVM).
    /// </summary>
    public partial class ModuleCoeView : UserControl
    {
        public ModuleCoeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until a ModuleCoeVM is the DataContext, yet every handler below dereferences it.
        /// </summary>
        private ModuleCoeVM VM => DataContext as ModuleCoeVM;

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            DataGridHelper.AddItemToGridBottom(commandsGrid, _ =>
            {
                VM.AddInitCommand();
                return true;
            });
        }

        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<ModuleCmdEditVM>.MoveSelectedItems(MoveDir.Up, commandsGrid, VM.UserCmds);
            // The move reorders UserCmds, the edit rows, so the view model's own commands are then
            // sorted by them; Down does the same.
            VM.SortCmdsByEditVMs();
        }

        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<ModuleCmdEditVM>.MoveSelectedItems(MoveDir.Down, commandsGrid, VM.UserCmds);
            VM.SortCmdsByEditVMs();
        }
    }
}
