using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for ModbusSlaveView.xaml
    /// </summary>
    public partial class ModbusSlaveView : UserControl
    {
        /// <summary>
        /// Registers for type and array-size messages so a pending grid cell edit is committed
        /// before the view model acts on the new value.
        /// </summary>
        public ModbusSlaveView()
        {
            this.InitializeComponent();

            // Setting messaging event subscription
            Messenger.Default.Register<ModbusVarTypeSelected>(
                this, 
                (msg) => theGrid.CommitEdit());
            Messenger.Default.Register<ModbusArraySizeConfigured>(
                this,
                (msg) => theGrid.CommitEdit());

            // Setting binding context to ViewModel
            DataContext = RennoToLocator.ModbusSlaveVM;
        }

        private ModbusSlaveVM VM => (ModbusSlaveVM)DataContext;

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Handle DataGrid cell edit to bind data immediately
            DataGridHelper.CellEditEnding(e);
        }

        /// <summary>
        /// The repository is sorted with the grid's current header sort before the new item is
        /// added, so the item lands where the grid shows it.
        /// </summary>
        private void addVarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Add item to grid bottom
            DataGridHelper.AddItemToGridBottom(theGrid, (sortDesc) =>
            {
                // Sort from the grid header
                VM.VariableRepository.SortVariables(sortDesc);
                return VM.VariableRepository.Add();
            });
        }
    }
}
