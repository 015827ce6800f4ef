/*
 * Runs a dialog that adds a real-time network interface. The constructor lists the RTX64 network
 * devices that no enabled interface uses yet. Picking one fills in the bus location, driver,
 * friendly name and IPv4 fields. Confirm checks those fields and joins them into one
 * comma-separated string for the add-interface command. The dialog closes with a true result only
 * when that command reports success; Cancel sets the result to false, and after an exception it
 * stays unset.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RennoLix.RTX64.Config;
using Microsoft.Win32;

namespace Rtx64ControlPanel
{
    public partial class AddInterface
    {
        /// <summary>
        /// Length limit applied whenever the friendly name is derived from a driver name, either on
        /// selection or on browsing.
        /// </summary>
        const int MaxFriendlyNameLength = 13;

        public IConfigNetworkInterface NetworkInterface { get; set; }

        public AddInterface()
        {
            InitializeComponent();

            var rtDevices = RoutedCommands.ConfigDevice.RTX64NetworkDevices;

            // With no devices, the combo box stays empty and the selection handlers have nothing
            // to act on.
            if (rtDevices.Length == 0)
            {
                return;
            }

            // Each item keeps its device in Tag, so that both the selection handler and
            // ConfirmClick can read the device back from the chosen item.
            foreach (var configRtxDevice in rtDevices.Where(configRtxDevice => !IsDeviceConfigured(configRtxDevice)))
            {
                DeviceComboBox.Items.Add(
                    new ComboBoxItem
                    {
                        Tag = configRtxDevice,
                        Content = configRtxDevice.Description,
                        IsEnabled = !IsDeviceConfigured(configRtxDevice),
                        Visibility = IsEnabled ? Visibility.Visible : Visibility.Hidden,
                        ToolTip = configRtxDevice.Description
                    });
                DeviceComboBox.ToolTip = "Please select an interface.";
            }
        }

        void DeviceListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each guard below returns early and leaves every field as it was. That happens when
            // the selection is cleared or when the item lacks a device, a description or a bus
            // location.
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            var comboBoxItem = e.AddedItems[0] as ComboBoxItem;
            if (comboBoxItem == null)
            {
                return;
            }

            if (!(comboBoxItem.Tag is IConfigRtx64Device configRtxDevice))
            {
                return;
            }

            if (string.IsNullOrEmpty(configRtxDevice.Description))
            {
                return;
            }

            if (string.IsNullOrEmpty(configRtxDevice.PCIBusLocation))
            {
                return;
            }

            // Empty parts are dropped before the count check, so "1;;0;0" gives three parts and is
            // rejoined as "1;0;0", while a location with two or four non-empty parts leaves the
            // text box untouched.
            var deviceInfo = configRtxDevice.PCIBusLocation.Split(new[] {";"}, 
                StringSplitOptions.RemoveEmptyEntries);
            if (deviceInfo.Length != 3)
            {
                return;
            }

            var location = deviceInfo[0] + ";" + deviceInfo[1] + ";" + deviceInfo[2];

            LocationTextBox.Text = location;
            LocationTextBox.InvalidateVisual();

            // If no driver is found for the instance id, the handler stops before the friendly
            // name and IPv4 defaults are set.
            var driverName = ManageInterfaces.GetDriverForDevice(configRtxDevice.DeviceInstanceId);
            if (string.IsNullOrEmpty(driverName))
            {
                return;
            }

            DriverNameTextBox.Text = driverName;
            DriverNameTextBox.Focus();
            DriverNameTextBox.CaretIndex = DriverNameTextBox.Text.Length;
            DriverNameTextBox.InvalidateVisual();

            // A name is only generated into an empty box, so a name the user typed, or one from an
            // earlier selection, is kept when the device changes.
            if (string.IsNullOrEmpty(FriendlyNameTextBox.Text))
            {
                FriendlyNameTextBox.Text = GetDefaultFriendlyName(DriverNameTextBox.Text);
                if (FriendlyNameTextBox.Text.Length > MaxFriendlyNameLength)
                {
                    FriendlyNameTextBox.Text = FriendlyNameTextBox.Text.Substring(0, MaxFriendlyNameLength);
                }
            }

            // The location stays editable for every device class except this one GUID.
            LocationTextBox.IsEnabled = string.Compare(configRtxDevice.ClassGuid,
                "{642CCE47-AC56-4EBF-94F4-FF6FDCB0026E}", StringComparison.CurrentCultureIgnoreCase) != 0;

            // Devices of that class get a fixed address and mask; any other class gets cleared
            // IPv4 fields.
            if ("{642CCE47-AC56-4EBF-94F4-FF6FDCB0026E}" != configRtxDevice.ClassGuid)
            {
                Ipv4AddressTextBox.Text = "";
                NetMaskTextBox.Text = "";
            }
            else
            {
                Ipv4AddressTextBox.Text = "192.168.100.50";
                NetMaskTextBox.Text = "255.255.255.0";
            }
        }

        /// <summary>
        /// For "C:\x\Foo.rtdll" the name is "Foo", cut to MaxFriendlyNameLength. If an existing
        /// interface already uses it, ignoring case, the method tries "Foo-2", "Foo-3", and so on
        /// until a name is free.
        /// </summary>
        static string GetDefaultFriendlyName(string driverName)
        {
            var fi = new FileInfo(driverName);
            var name = string.IsNullOrEmpty(fi.Extension) ? fi.Name : fi.Name.Replace(fi.Extension, "");
            if (name.Length > MaxFriendlyNameLength)
            {
                name = name.Substring(0, MaxFriendlyNameLength);
            }

            var interfaces = RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces();

            var exists = interfaces.Any(configNetworkInterface => 
                string.Compare(name, configNetworkInterface.FriendlyName,
                    StringComparison.CurrentCultureIgnoreCase) == 0);

            if (!exists)
            {
                return name;
            }

            string newName;
            var suffix = 2;

            do
            {
                newName = string.Format("{0}-{1}", name, suffix);
                if (newName.Length > MaxFriendlyNameLength)
                {
                    // Long candidates keep their tail, so the suffix survives. For example,
                    // "abcdefghijklm" gives "abcdefghijklm-2" (15 characters), which becomes
                    // "cdefghijklm-2".
                    newName = newName.Substring(newName.Length - MaxFriendlyNameLength);
                }
                exists = interfaces.Any(configNetworkInterface => 
                    string.Compare(newName, configNetworkInterface.FriendlyName,
                        StringComparison.CurrentCultureIgnoreCase) == 0);
                suffix++;
            }
            while (exists);

            name = newName;
            if (name.Length > MaxFriendlyNameLength)
            {
                name = newName.Substring(name.Length - MaxFriendlyNameLength);
            }

            return name;
        }

        void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // An empty friendly name falls back to the whole driver text, which is not shortened
            // here.
            if (string.IsNullOrEmpty(FriendlyNameTextBox.Text))
            {
                FriendlyNameTextBox.Text = DriverNameTextBox.Text;
            }

            try
            {
                IConfigRtx64Device configRtxDevice = null;
                var deviceId = string.Empty;

                if (DeviceComboBox.SelectedItem is ComboBoxItem comboBoxItem)
                {
                    configRtxDevice = comboBoxItem.Tag as IConfigRtx64Device;
                    if (configRtxDevice != null)
                    {
                        deviceId = configRtxDevice.DeviceInstanceId;
                    }
                }

                // Without TCP/IP, the address and mask are sent as single spaces, and neither is
                // validated.
                var ipAddress = " ";
                var netMask = " ";

                if (true == SupportTcpipCheckBox.IsChecked)
                {
                    ipAddress = Ipv4AddressTextBox.Text.Trim();
                    Validate.ValidateIpV4Address(ipAddress);

                    netMask = NetMaskTextBox.Text.Trim();
                    Validate.ValidateNetMask(netMask);
                }

                var busLocation = LocationTextBox.Text.Trim();
                Validate.ValidatePciLocation(busLocation);

                var newMaxSendBufferSize = 0;
                var newMaxRecConsumerRequestQueueSize = 0;

                var networkInterfaceInformation =
                    string.Join(",",
                        FriendlyNameTextBox.Text,
                        DriverNameTextBox.Text,
                        SupportTcpipCheckBox.IsChecked?.ToString(CultureInfo.CurrentCulture),
                        ipAddress,
                        netMask,
                        deviceId,
                        newMaxSendBufferSize.ToString(CultureInfo.CurrentCulture),
                        newMaxRecConsumerRequestQueueSize.ToString(CultureInfo.CurrentCulture),
                        "true",
                        "0.0.0.0",
                        busLocation
                    );

                RoutedCommands.AddNetworkInterfaceCmd.Execute(
                    networkInterfaceInformation,
                    RoutedCommands.BoundWindow);

                // The command reports its outcome through this static flag, which is read right
                // after Execute. On failure the dialog stays open.
                if (!RoutedCommands.AddNetworkInterfaceSucceeded)
                {
                    return;
                }

                DialogResult = true;
                MainWindow.This.UpdateRestartStatus();
            }
            catch (Exception ex)
            {
                Error.DisplayException("Error creating network interface!", ex);
            }
        }

        void BrowseClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = RoutedCommands.BasePath,
                Filter = "rtdll files (*.rtdll)|*.rtdll|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            var bRes = openFileDialog.ShowDialog();
            // A null or false result means the user cancelled, so the fields are left as they
            // were.
            if (!bRes.HasValue || bRes.Value == false)
            {
                return;
            }

            DriverNameTextBox.Text = openFileDialog.FileName;
            DriverNameTextBox.Focus();
            DriverNameTextBox.CaretIndex = DriverNameTextBox.Text.Length;
            DriverNameTextBox.InvalidateVisual();

            var fi = new FileInfo(DriverNameTextBox.Text);
            // Unlike selection, browsing always overwrites the friendly name, applying the length
            // limit but no uniqueness check against existing interfaces.
            FriendlyNameTextBox.Text = string.IsNullOrEmpty(fi.Extension) ? fi.Name : fi.Name.Replace(fi.Extension, "");
            if (FriendlyNameTextBox.Text.Length > MaxFriendlyNameLength)
            {
                FriendlyNameTextBox.Text = FriendlyNameTextBox.Text.Substring(0, MaxFriendlyNameLength);
            }
        }

        void CancelClick(object sender, RoutedEventArgs e)
        {
            NetworkInterface = null;
            DialogResult = false;
        }

        void AddInterfacePageLoaded(object sender, RoutedEventArgs e)
        {
            // Each load starts with TCP/IP enabled and no interface result.
            NetworkInterface = null;
            SupportTcpipCheckBox.IsChecked = true;
        }

        static bool IsDeviceConfigured(IConfigDevice device)
        {
            // A device counts as configured only if an enabled interface has the same instance id,
            // compared case-sensitively. Disabled interfaces free their device for reuse.
            return RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces().Any(networkinterface =>
                networkinterface.Enabled && device.DeviceInstanceId == networkinterface.DeviceInstanceID);
        }

        void SupportTcpipCheckBox_OnChecked(object sender, RoutedEventArgs e) {
            IpV4Grid.IsEnabled = true;
        }

        void SupportTcpipCheckBox_OnUnchecked(object sender, RoutedEventArgs e) {
            IpV4Grid.IsEnabled = false;
        }

        void RestrictToIPV4_PreviewIpAdressInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitKeyToIPV4(sender, e);
        }

        void RestrictIllegalPathChars_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitTextforPath(sender, e);
        }

        void ProhibitSpace_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewKeyDownDiscardSpacebar(sender, e);
        }
    }
}
