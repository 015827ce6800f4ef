using System.Windows;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// Asks before the OPC UA server's clients are disconnected so that the real-time subsystem
    /// can stop: ShowDialog gives true only for Disconnect.
    /// </summary>
    public partial class DisconnectFromRTXDialog : Window
    {
        public DisconnectFromRTXDialog()
        {
            InitializeComponent();
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
