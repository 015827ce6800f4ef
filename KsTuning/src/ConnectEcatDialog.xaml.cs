using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Confirms connecting EtherCAT while position offsets are in use; cbxRestoreOffsets tells
    /// whether the saved offsets are loaded into the axes.
    /// </summary>
    public partial class ConnectEcatDialog : Window
    {
        public ConnectEcatDialog()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
