using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// The device's CoE init commands and its object dictionary (CoeVM). The list's buttons run
    /// the shell's CoE commands (add, remove, move up, move down), which this view handles.
    /// </summary>
    public partial class CoeView : UserControl
    {
        public CoeView()
        {
            InitializeComponent();
        }

        private CoeVM VM => DataContext as CoeVM;

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            DataGridHelper.AddItemToGridBottom(commandsGrid, _ =>
            {
                VM.AddInitCommand();
                return true;
            });
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            VM.RemoveCommand.Execute(commandsGrid.SelectedItem);
        }

        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<KSCmdEditVM>.MoveSelectedItems(MoveDir.Up, commandsGrid, VM.Commands);
            VM.SortCmdsByEditVMs();
        }

        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<KSCmdEditVM>.MoveSelectedItems(MoveDir.Down, commandsGrid, VM.Commands);
            VM.SortCmdsByEditVMs();
        }
    }
}
