using System.Windows;

namespace KsTuning
{
    /// <summary>
    /// Confirms disconnecting EtherCAT while position offsets are in use; cbxSaveOffsets tells
    /// whether the axes' offsets are saved first.
    /// </summary>
    public partial class DisconnectEcatDialog : Window
    {
        public DisconnectEcatDialog()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
