using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public partial class InstanceSelectionDialog : Window
    {
        public InstanceSelectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IsOkClicked is set before closing; closing any other way leaves it unset.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ((InstanceSelectionDialogVM)DataContext).IsOkClicked = true;
            Close();
        }
    }
}
