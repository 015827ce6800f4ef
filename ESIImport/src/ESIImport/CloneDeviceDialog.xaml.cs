using System.Windows;

namespace ESIImport
{
    /// <summary>
    /// Takes the vendor, product, revision and serial of a device's clone; closes once the view
    /// model accepts them.
    /// </summary>
    public partial class CloneDeviceDialog : Window
    {
        public CloneDeviceDialog()
        {
            InitializeComponent();
        }

        private CloneDeviceDialogVM VM => DataContext as CloneDeviceDialogVM;

        private void Clone_Click(object sender, RoutedEventArgs e)
        {
            if (VM.HasErrors)
                return;
            if (VM.ConfirmCloning())
                DialogResult = true;
        }
    }
}
