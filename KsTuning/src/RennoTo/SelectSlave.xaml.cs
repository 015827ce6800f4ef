/*
 * Code-behind for the wizard page where slaves are picked. It binds to the shared SelectSlaveVM
 * and refreshes it each time the page appears while the wizard is on this step. Pressing Space
 * toggles the checkboxes of the selected grid rows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace KsTuning.RennoTo
{
    public partial class SelectSlave : UserControl
    {

        public SelectSlave()
        {
            InitializeComponent();
            DataContext = RennoToLocator.SelectSlaveVM;

            IsVisibleChanged += (s, e) =>
                {
                    // OnEntering runs only when the control becomes visible, not when it is
                    // hidden, and only while the wizard reports the select-slave step as shown.
                    if (IsVisible && RennoToLocator.AddSlaveWizardVM.IsSelectSlaveVisible)
                    {
                        VM.OnEntering();
                    }
                };
        }

        public SelectSlaveVM VM
        {
            get
            {
                return (SelectSlaveVM)DataContext;
            }
        }

        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Space)
                return;

            // 注：只改变选中行的 checkbox
            foreach (var item in grid.SelectedItems)
            {
                if (item is BusSlave slave)
                    slave.IsSelected = !slave.IsSelected;
            }
        }
    }
}
