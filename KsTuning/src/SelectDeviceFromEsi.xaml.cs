/*
 * Code-behind for a dialog window. OK just closes it and keeps the view model's selection, while
 * Cancel clears the selection first.
 */
namespace KsTuning
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for SelectDeviceFromEsi.xaml
    /// </summary>
    public partial class SelectDeviceFromEsi : Window
    {
        public SelectDeviceFromEsi()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancel requires DataContext to be a SelectDeviceFromDbVM; otherwise this is null and the
        /// RemoveSelection call throws.
        /// </summary>
        private SelectDeviceFromDbVM VM => this.DataContext as SelectDeviceFromDbVM;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.VM.RemoveSelection();
            this.Close();
        }
    }
}
