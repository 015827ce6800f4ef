using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The configuration step of the add-slave wizard: each pair's project module with its axis unit or
    /// its IO variables, then Finish saves them.
    /// </summary>
    public partial class ConfigSlave : UserControl
    {
        public ConfigSlave()
        {
            InitializeComponent();
            DataContext = RennoToLocator.ConfigSlaveVM;

            // The pairs are taken again each time the wizard comes to this step.
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible && RennoToLocator.AddSlaveWizardVM.IsConfigSlaveVisible)
                {
                    ((ConfigSlaveVM)DataContext).OnEntering();
                }
            };
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridHelper.CellEditEnding(e);
        }
    }
}
