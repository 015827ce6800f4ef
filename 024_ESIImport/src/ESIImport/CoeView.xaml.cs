using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// The device's CoE init commands and its object dictionary (CoeVM).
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
