/*
 * Code-behind for a panel with two data grids. As each grid row loads, a double-click handler is
 * attached that selects the row's device through the DataContext, which must be an IUIManager or
 * the cast throws.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows.Controls;
using System.Windows.Input;

namespace DiagnosticTool
{
    public partial class LowerPanel : UserControl
    {
        public LowerPanel()
        {
            InitializeComponent();
        }

        private void ErrorDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.MouseDoubleClick += new MouseButtonEventHandler((s, _) =>
            {
                // Rows whose item is not an IErrorRow are ignored.
                if (!((s as DataGridRow)?.Item is IErrorRow row))
                    return;
                ((IUIManager)DataContext).SelectDevice(row.DeviceAddress);
            });
        }

        private void AllDevicesDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.MouseDoubleClick += new MouseButtonEventHandler((s, _) =>
            {
                if (!((s as DataGridRow)?.Item is DeviceDetails row))
                    return;
                ((IUIManager)DataContext).SelectDevice(row.Address);
            });
        }
    }
}
