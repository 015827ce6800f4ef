/*
 * Records which assignment-type column the mouse is over, passing it to the table's view model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for PdoTable.xaml
    /// </summary>
    public partial class PdoTable : UserControl
    {
        public PdoTable()
        {
            InitializeComponent();
        }

        private void DataGridCell_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!(DataContext is PdoTableVM vm))
            {
                return;
            }

            if (!(sender is DataGridCell cell))
            {
                return;
            }

            // Only headers whose text parses as a PdoAssignmentType member change the value; other
            // columns leave the previous hover value unchanged.
            if (Enum.TryParse(cell.Column.Header.ToString(), out PdoAssignmentType assignType))
            {
                vm.MouseOverAccessModeAssignType = assignType;
            }
        }
    }
}
