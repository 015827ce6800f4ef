using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using RennoLix.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Manage Interfaces page: the real-time network interfaces and the settings of the one
    /// selected. Each control runs the interface command that sets its value, with the selected
    /// interface's name as the command's first argument; the page is refreshed after each command.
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

        IConfigIPv4Configuration SelectedIpv4 => (Ipv4List.SelectedItem as ListBoxItem)?.Tag as IConfigIPv4Configuration;

        static IConfigNetworkFilter Filter(IConfigNetworkInterface nic) => nic?.GetAllNetworkFilters()?.FirstOrDefault();

        /// <summary>The enum value's Description, the form the interface commands parse.</summary>
        static string Describe(Enum value) =>
            value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();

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
                Ipv4List.Items.Add(new ListBoxItem { Content = configuration.IPv4Address + " / " + configuration.Netmask, Tag = configuration });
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
            DriverTextBox.Text = nic?.Driver ?? "";
            PciBusLocationTextBox.Text = nic?.PciBusLocation ?? "";
            Ipv4AddressTextBox.Text = nic?.Ipv4Address ?? "";
            NetmaskTextBox.Text = nic?.Netmask ?? "";
            Ipv6AddressTextBox.Text = nic?.Ipv6Address ?? "";
            SpeedDuplexTextBox.Text = nic == null ? "" : Describe(nic.SpeedDuplex);
            InterruptTypeTextBox.Text = nic == null ? "" : Describe(nic.Interrupt);
            InterruptPriorityTextBox.Text = nic?.InterruptPriority.ToString() ?? "";
            InterruptIdealProcessorTextBox.Text = nic?.InterruptIdealProcessor.ToString() ?? "";
            ReceivePriorityTextBox.Text = nic?.ReceivePriority.ToString() ?? "";
            ReceiveIdealProcessorTextBox.Text = nic?.ReceiveIdealProcessor.ToString() ?? "";
            TransmitCompletePriorityTextBox.Text = nic?.TransmitCompletePriority.ToString() ?? "";
            TransmitCompleteIdealProcessorTextBox.Text = nic?.TransmitCompleteIdealProcessor.ToString() ?? "";
            MtuTextBox.Text = nic?.Mtu.ToString() ?? "";
            MaxPacketSizeTextBox.Text = nic?.MaxPacketSize.ToString() ?? "";
            NumReceiveBuffersTextBox.Text = nic?.NumReceiveBuffers.ToString() ?? "";
            NumTransmitBuffersTextBox.Text = nic?.NumTransmitBuffers.ToString() ?? "";
            NumReceiveQueuesTextBox.Text = nic?.NumberReceiveQueues.ToString() ?? "";
            NumTransmitQueuesTextBox.Text = nic?.NumberTransmitQueues.ToString() ?? "";
            FilterDriverTextBox.Text = Filter(nic)?.FilterDriver ?? "";
            EnabledCheckBox.IsChecked = nic != null && nic.Enabled;
            LinkStatusCheckBox.IsChecked = nic != null && nic.LinkStatus;
            SupportTcpIpCheckBox.IsChecked = nic != null && nic.SupportTCPIP;
            FilterEnabledCheckBox.IsChecked = Filter(nic)?.FilterEnabled == true;
            AddIpV4Configurations();
        }

        /// <summary>Runs an interface command as "name,value" for the selected interface.</summary>
        void SetOnInterface(RoutedCommand command, object value)
        {
            if (Selected != null)
            {
                command.Execute(InterfaceFriendlyName + "," + value, RoutedCommands.BoundWindow);
            }
        }

        void SetFriendlyNameClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceFriendlyNameCmd, FriendlyNameTextBox.Text);
        void SetDeviceInstanceIdClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceDeviceinstanceIdCmd, DeviceInstanceIdTextBox.Text);
        void SetDriverClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceDriverCmd, DriverTextBox.Text);
        void SetPciBusLocationClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfacePciBusLocationCmd, PciBusLocationTextBox.Text);
        void SetIpv4AddressClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceIpV4AddressCmd, Ipv4AddressTextBox.Text);
        void SetNetmaskClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceNetMaskCmd, NetmaskTextBox.Text);
        void SetGatewayClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceGatewayCmd, GatewayTextBox.Text);
        void SetIpv6AddressClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceIpV6AddressCmd, Ipv6AddressTextBox.Text);
        void SetIpv6PrefixClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceIpv6PrefixCmd, Ipv6PrefixTextBox.Text);
        void SetSpeedDuplexClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceSpeedDuplexCmd, SpeedDuplexTextBox.Text);
        void SetInterruptTypeClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceInterruptTypeCmd, InterruptTypeTextBox.Text);
        void SetInterruptPriorityClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceInterruptPriorityCmd, InterruptPriorityTextBox.Text);
        void SetInterruptIdealProcessorClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceInterruptIdealProcessorCmd, InterruptIdealProcessorTextBox.Text);
        void SetReceivePriorityClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceReceivePriorityCmd, ReceivePriorityTextBox.Text);
        void SetReceiveIdealProcessorClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceReceiveIdealProcessorCmd, ReceiveIdealProcessorTextBox.Text);
        void SetTransmitCompletePriorityClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.NalSetTransmitCompleteThreadPriorityCmd, TransmitCompletePriorityTextBox.Text);
        void SetTransmitCompleteIdealProcessorClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.NalSetTransmitCompleteIdealProcCmd, TransmitCompleteIdealProcessorTextBox.Text);
        void SetLinkStatusPriorityClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceLinkStatusPriorityCmd, LinkStatusPriorityTextBox.Text);
        void SetLinkStatusIdealProcessorClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.NetworkInterfaceLinkStatusIdealProcessorCmd, LinkStatusIdealProcessorTextBox.Text);
        void SetMtuClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceMtuCmd, MtuTextBox.Text);
        void SetMaxPacketSizeClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNalMaximumPacketSizeCmd, MaxPacketSizeTextBox.Text);
        void SetNumReceiveBuffersClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceNumReceiveBuffersCmd, NumReceiveBuffersTextBox.Text);
        void SetNumTransmitBuffersClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceNumTransmitBuffersCmd, NumTransmitBuffersTextBox.Text);
        void SetNumReceiveQueuesClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceNumReceiveQueuesCmd, NumReceiveQueuesTextBox.Text);
        void SetNumTransmitQueuesClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceNumTransmitQueuesCmd, NumTransmitQueuesTextBox.Text);
        void SetDefaultReceiveQueueClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkDefaultReceiveQueueCmd, DefaultReceiveQueueTextBox.Text);
        void SetFilterDriverClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNalFilterDriverCmd, FilterDriverTextBox.Text);
        void SetEnabledClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNalInterfaceEnableCmd, EnabledCheckBox.IsChecked == true);
        void SetLinkStatusClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNetworkInterfaceLinkStatusCmd, LinkStatusCheckBox.IsChecked == true);
        void SetSupportTcpIpClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.SetNalInterfaceSupportTcpIpCmd, SupportTcpIpCheckBox.IsChecked == true);
        void SetFilterEnabledClick(object sender, RoutedEventArgs e) => SetOnInterface(RoutedCommands.NalFilterDriverEnableCmd, FilterEnabledCheckBox.IsChecked == true);

        void AddInterfaceClick(object sender, RoutedEventArgs e)
        {
            new AddInterface { Owner = RoutedCommands.BoundWindow }.ShowDialog();
        }

        /// <summary>Adds a filter driver, browsed for in the dialogue, to the selected interface, then shows it.</summary>
        void AddFilterClick(object sender, RoutedEventArgs e)
        {
            if (Selected != null && new AddFilter { Owner = RoutedCommands.BoundWindow, NetworkInterface = Selected }.ShowDialog() == true)
            {
                InterfaceListSelectionChanged(this, null);
            }
        }

        void DeleteInterfaceClick(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
            {
                RoutedCommands.DeleteNetworkInterfaceCmd.Execute(InterfaceFriendlyName, RoutedCommands.BoundWindow);
            }
        }

        void Ipv4ListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Ipv4ConfigurationAddressTextBox.Text = SelectedIpv4?.IPv4Address ?? "";
            Ipv4ConfigurationNetmaskTextBox.Text = SelectedIpv4?.Netmask ?? "";
        }

        /// <summary>The selected configuration's address, then the new address and netmask.</summary>
        string Ipv4Change => string.Join(",", SelectedIpv4.IPv4Address, Ipv4ConfigurationAddressTextBox.Text, Ipv4ConfigurationNetmaskTextBox.Text);

        void ModifyIpv4ConfigurationClick(object sender, RoutedEventArgs e)
        {
            if (SelectedIpv4 != null)
            {
                SetOnInterface(RoutedCommands.NalModifyIpv4ConfigurationCmd, Ipv4Change);
            }
        }

        /// <summary>Enter in the address or netmask box applies the change to the selected configuration.</summary>
        void Ipv4ConfigurationKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && SelectedIpv4 != null)
            {
                SetOnInterface(RoutedCommands.ModifyIpv4ConfigurationCmd, Ipv4Change);
                AddIpV4Configurations();
            }
        }

        void RemoveIpv4ConfigurationClick(object sender, RoutedEventArgs e)
        {
            if (SelectedIpv4 != null)
            {
                SetOnInterface(RoutedCommands.RemoveIpv4ConfigurationCmd, SelectedIpv4.IPv4Address);
                AddIpV4Configurations();
            }
        }

        void AddIpv4ConfigurationClick(object sender, RoutedEventArgs e)
        {
            if (Selected != null && new AddIPV4Configuration(InterfaceFriendlyName) { Owner = RoutedCommands.BoundWindow }.ShowDialog() == true)
            {
                AddIpV4Configurations();
            }
        }

        void PageLoaded(object sender, RoutedEventArgs e)
        {
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_manage_interfaces).ToString());
            IsStackLicensed = MainWindow.IsTcpipLicensed ? "true" : "false";
            LoadInterfaces();
        }
    }
}
