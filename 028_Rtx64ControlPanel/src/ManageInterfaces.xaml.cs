using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using RennoLix.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Manage Interfaces page: the real-time network interfaces and the settings of the one
    /// selected, refreshed after each interface command.
    /// </summary>
    public partial class ManageInterfaces : Page, INotifyPropertyChanged
    {
        string _interfaceFriendlyName, _interfaceEnabled, _nalDeviceInstanceId, _basicGateway, _basicIpV6Prefix, _defaultReceiveQueue;
        string _isStackLicensed;

        public ManageInterfaces()
        {
            InitializeComponent();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string IsStackLicensed { get => _isStackLicensed; set => Set(ref _isStackLicensed, value); }
        public string InterfaceFriendlyName { get => _interfaceFriendlyName; set => Set(ref _interfaceFriendlyName, value); }
        public string InterfaceEnabled { get => _interfaceEnabled; set => Set(ref _interfaceEnabled, value); }
        public string NalDeviceInstanceId { get => _nalDeviceInstanceId; set => Set(ref _nalDeviceInstanceId, value); }
        public string BasicGateway { get => _basicGateway; set => Set(ref _basicGateway, value); }
        public string BasicIpV6Prefix { get => _basicIpV6Prefix; set => Set(ref _basicIpV6Prefix, value); }
        public string DefaultReceiveQueue { get => _defaultReceiveQueue; set => Set(ref _defaultReceiveQueue, value); }

        IConfigNetworkInterface Selected => InterfaceList.SelectedItem as IConfigNetworkInterface;

        /// <summary>The driver service Windows binds to the device, or null when it has none.</summary>
        public static string GetDriverForDevice(string deviceInstanceId)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + deviceInstanceId))
            {
                return key?.GetValue("Service") as string;
            }
        }

        public void LoadInterfaces()
        {
            InterfaceList.ItemsSource = RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces();
            InterfaceList.SelectedIndex = InterfaceList.Items.Count > 0 ? 0 : -1;
        }

        public void AddIpV4Configurations()
        {
            Ipv4List.Items.Clear();
            if (Selected == null)
            {
                return;
            }
            foreach (var configuration in Selected.IPv4Configurations)
            {
                Ipv4List.Items.Add(configuration.IPv4Address + " / " + configuration.Netmask);
            }
        }

        void InterfaceListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var nic = Selected;
            InterfaceFriendlyName = nic?.FriendlyName ?? "";
            InterfaceEnabled = nic == null ? "" : nic.Enabled.ToString();
            NalDeviceInstanceId = nic?.DeviceInstanceID ?? "";
            BasicGateway = nic?.Gateway ?? "";
            BasicIpV6Prefix = nic?.Ipv6Prefix.ToString() ?? "";
            DefaultReceiveQueue = nic?.DefaultReceiveQueue.ToString() ?? "";
            AddIpV4Configurations();
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(4001013.ToString());
            IsStackLicensed = MainWindow.IsTcpipLicensed ? "true" : "false";
            LoadInterfaces();
        }
    }
}
