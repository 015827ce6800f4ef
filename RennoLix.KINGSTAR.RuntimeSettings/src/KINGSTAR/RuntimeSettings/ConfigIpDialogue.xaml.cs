using KsLanguage;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Asks for an IPv4 address; OK is taken only for a valid one.
    /// </summary>
    public partial class ConfigIpDialogue : Window
    {
        public ConfigIpDialogue(string ip)
        {
            InitializeComponent();
            tbIp.Text = ip;
        }

        public string Ip => tbIp.Text.Trim();

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (!VirtualNetworkVM.ValidateIPv4(Ip))
            {
                tbError.Text = LAN.IP_INVALID;
                return;
            }
            DialogResult = true;
        }
    }
}
