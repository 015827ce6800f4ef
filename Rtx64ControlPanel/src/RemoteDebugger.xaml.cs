/*
 * Backs the remote debugger settings page. On load it reports, for each listed Visual Studio
 * version, whether the remote tools are installed and whether both RtBaseDm DLLs are beside them,
 * and it lists this machine's IPv4 addresses. It also shows the settings held in
 * RoutedCommands.ConfigRemoteDebugger. User edits go back out as RoutedCommands commands executed
 * on RoutedCommands.BoundWindow. The "first available" combo item and the loopback address stand
 * for each other in both directions, and port edits are sent when the box loses focus or Return is
 * pressed.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Rtx64ControlPanel
{
    public partial class RemoteDebugger : Page, INotifyPropertyChanged
    {
        // Update constants depending on Microsoft's version naming scheme
        private const string VS2015Ver = "14.0";
        private const string VS2017Ver = "15.0";
        private const string VS2019Ver = "16.0";
        private const string VS2022Ver = "17.0";

        /// <summary>
        /// CheckVSVersions finds each version's three controls by these strings through FindName,
        /// so they must match the XAML element names exactly.
        /// </summary>
        public struct VSConfigNames
        {
            public string vsVersionTextName;
            public string vsVersions;
            public string vsConfigBtnName;
            public string vsConfigTextName;
            public VSConfigNames (string vsVTN, string vsVer, string vsCBN, string vsCTN)
            {
                vsVersionTextName = vsVTN;
                vsVersions = vsVer;
                vsConfigBtnName = vsCBN;
                vsConfigTextName = vsCTN;
            }
        }; // Structure is so functions will only depend on Visual Studio version as inputs
        // Array of VSConfigNames objects corresponding to appropriate element names in the RemoteDebugger.xaml file
        public static readonly VSConfigNames[] VSConfigElementNames =
        {
            new VSConfigNames("VS2015ConfigStatus", VS2015Ver, "VS2015ConfigBtn", "VS2015ConfigText"),
            new VSConfigNames("VS2017ConfigStatus", VS2017Ver, "VS2017ConfigBtn", "VS2017ConfigText"),
            new VSConfigNames("VS2019ConfigStatus", VS2019Ver, "VS2019ConfigBtn", "VS2019ConfigText"),
            new VSConfigNames("VS2022ConfigStatus", VS2022Ver, "VS2022ConfigBtn", "VS2022ConfigText")
        };

        /// <summary>
        /// Inserted at combo index 0, it is sent as LoopBackIP when chosen, and a stored loopback
        /// name is shown as this item on load.
        /// </summary>
        private readonly string firstIPItemStr = "Use first available IP Address";
        private readonly string LoopBackIP = "127.0.0.1";

        /// <summary>
        /// Backing field for VS2019CommandArgs; its setter raises PropertyChanged every time, even
        /// when the value is unchanged.
        /// </summary>
        private string vs2019CommandArgs;

        public RemoteDebugger()
        {
            this.InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string VS2019CommandArgs
        {
            get => vs2019CommandArgs;
            set
            {
                vs2019CommandArgs = value;
                OnPropertyChanged("VS2019CommandArgs");
            }
        }

        /// <summary>
        /// The combo box is filled before the stored IP is matched, because the IndexOf lookup
        /// below only finds items already added.
        /// </summary>
        private void RemoteDebuggerPageLoaded(object sender, RoutedEventArgs e)
        {
            // Mark this page as active
            this.SetCurrentPage();
            this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_debugger_config).ToString());

            // Check if VS Versions supported by RTX64 have been installed/configured
            CheckVSVersions();

            // Fill the IP Address combo box
            List<string> ipv4Addresses = GetLocalIPv4s();
            if (ipv4Addresses != null)
            {
                this.IPAddrComboBox.Items.Add(this.firstIPItemStr);
                foreach (var item in ipv4Addresses)
                    this.IPAddrComboBox.Items.Add(item);
            }

            this.RemoteDebugEnableCheckbox.IsChecked = RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerEnable;
            // Port/URI text boxes
            this.UriInUseLabel.Text = this.GetCurrentUriString(RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerUriInUse);
            this.UriInUseLabel.ToolTip = this.UriInUseLabel.Text;

            // A case-insensitive match on the stored name picks the "first available" item rather
            // than showing the loopback address itself.
            if (0 == String.Compare(RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerName, this.LoopBackIP, true))
            {
                this.IPAddrComboBox.SelectedIndex = 0;         // index 0 => Use first available IP Address
                this.InvalidIpWarning.Visibility = Visibility.Hidden;
            }
            else if (-1 == this.IPAddrComboBox.Items.IndexOf(RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerName))
            {
                this.IPAddrComboBox.Text = RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerName;
                this.InvalidIpWarning.Visibility = Visibility.Visible;
            }
            else
            {
                // The stored name is one of the listed addresses, so it is selected by its index
                // and no warning is shown.
                this.IPAddrComboBox.SelectedIndex = this.IPAddrComboBox.Items.IndexOf(RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerName);
                this.InvalidIpWarning.Visibility = Visibility.Hidden;
            }

            // Port/URI text boxes
            this.PortTextBox.Text = RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerPort.ToString();
        }

        /// <summary>
        /// Builds a fixed path from the version string, e.g. "16.0" gives "C:\Program
        /// Files\Microsoft Visual Studio 16.0\Common7\IDE\Remote Debugger\x64\", and returns null
        /// when that directory does not exist; the trailing backslash lets callers append a file
        /// name directly.
        /// </summary>
        public static String RemoteToolsPath(string version)
        {
            var targetDir = @"C:\Program Files\Microsoft Visual Studio " + version + @"\Common7\IDE\Remote Debugger\x64\";
            var isExists = System.IO.Directory.Exists(targetDir);

            return isExists ? targetDir : null;
        }

        /// <summary>
        /// Both of these DLLs must be present in a version's remote tools folder for that version
        /// to count as configured.
        /// </summary>
        public static readonly string RtBaseDmDllName = "RtBaseDm.dll";
        public static readonly string RtBaseDmUtilDllName = "RtBaseDmUtil.dll";

        // Function to display and manage each version of Visual Studio's remote debugger configuration status
        public void CheckVSVersions()
        {
            // Loop through Elements array to manage each Visual Studio version's Remote Debugger configuration
            for (int i = 0; i < VSConfigElementNames.Length; i++)
            {
                // Turns the version string into its major number, which picks the button's
                // CommandParameter below; if no constant matches, it stays 0 and no parameter is
                // set.
                int VersionNumber = 0;
                if (String.Compare(VSConfigElementNames[i].vsVersions, VS2015Ver) == 0) VersionNumber = 14;
                else if (String.Compare(VSConfigElementNames[i].vsVersions, VS2017Ver) == 0) VersionNumber = 15;
                else if (String.Compare(VSConfigElementNames[i].vsVersions, VS2019Ver) == 0) VersionNumber = 16;
                else if (String.Compare(VSConfigElementNames[i].vsVersions, VS2022Ver) == 0) VersionNumber = 17;

                // Marks text box that will have VS Version status
                TextBlock VSVersionText = (TextBlock)VSVersionStackPanel.FindName(VSConfigElementNames[i].vsVersionTextName);
                // Marks button that will run configuration script
                Button VSConfigBtn = (Button)VSVersionStackPanel.FindName(VSConfigElementNames[i].vsConfigBtnName);
                // Marks text box to be disabled/display changing content during status
                TextBlock VSConfigText = (TextBlock)VSVersionStackPanel.FindName(VSConfigElementNames[i].vsConfigTextName);

                // The status starts as not installed and is raised by the file checks that follow,
                // with the later check taking precedence.
                VSStatus vsStatus = VSStatus.ToolsNotInstalled;

                // Check files in each version directory
                if (File.Exists(RemoteToolsPath(VSConfigElementNames[i].vsVersions) + "msvsmon.exe"))
                {
                    vsStatus = VSStatus.ToolsInstalled;
                }
                // The DLL check runs after the msvsmon.exe check, so finding both DLLs reports
                // Configured and overrides Installed.
                string rtBaseDmPath = RemoteToolsPath(VSConfigElementNames[i].vsVersions) + RtBaseDmDllName;
                string rtBaseDmUtilPath = RemoteToolsPath(VSConfigElementNames[i].vsVersions) + RtBaseDmUtilDllName;
                if (File.Exists(rtBaseDmPath) && File.Exists(rtBaseDmUtilPath))
                {
                    vsStatus = VSStatus.ToolsConfigured;
                }

                // Each status sets the status text, enables or disables the controls, and gives
                // the button an argument to match its label.
                switch (vsStatus)
                {
                    case VSStatus.ToolsNotInstalled:
                        VSVersionText.Text = "Not installed";
                        VSVersionText.IsEnabled = false;
                        VSConfigBtn.IsEnabled = false;
                        // Hidden keeps the text's layout space, so the row does not shift when the
                        // tools are missing.
                        VSConfigText.Visibility = Visibility.Hidden;
                        break;
                    case VSStatus.ToolsInstalled:
                        VSVersionText.Text = "Not configured";
                        VSVersionText.IsEnabled = true;
                        VSConfigBtn.IsEnabled = true;
                        // The "Configure" button gets "/i" plus the version year, e.g. major 16
                        // gives "/i VS2019".
                        switch (VersionNumber)
                        {
                            case 14:
                                VSConfigBtn.CommandParameter = "/i VS2015";
                                break;
                            case 15:
                                VSConfigBtn.CommandParameter = "/i VS2017";
                                break;
                            case 16:
                                VSConfigBtn.CommandParameter = "/i VS2019";
                                break;
                            case 17:
                                VSConfigBtn.CommandParameter = "/i VS2022";
                                break;
                        } // switch (VersionNumber)
                        VSConfigText.Visibility = Visibility.Visible;
                        VSConfigText.Text = "Configure";
                        break;
                    case VSStatus.ToolsConfigured:
                        VSVersionText.Text = "Configured";
                        VSVersionText.IsEnabled = true;
                        VSConfigBtn.IsEnabled = true;
                        // The "Remove Support" button gets "/u" plus the version year, e.g. major
                        // 17 gives "/u VS2022".
                        switch (VersionNumber)
                        {
                            case 14:
                                VSConfigBtn.CommandParameter = "/u VS2015";
                                break;
                            case 15:
                                VSConfigBtn.CommandParameter = "/u VS2017";
                                break;
                            case 16:
                                VSConfigBtn.CommandParameter = "/u VS2019";
                                break;
                            case 17:
                                VSConfigBtn.CommandParameter = "/u VS2022";
                                break;
                        } // switch (VersionNumber)
                        VSConfigText.Visibility = Visibility.Visible;
                        VSConfigText.Text = "Remove Support";
                        break;
                } // switch (VSstate)
            } // for (i < NumberOfVSVersions)
        }

        public string GetCurrentUriString(string uri)
        {
            // When only RTSS port is mentioned...
            if (string.IsNullOrWhiteSpace(uri))
            {
                return "Not active...";
            }

            if (uri.Contains("port") || uri.Contains("error") || uri.Contains("unexpected"))
            {
                return uri;
            }
            else
            {
                return "Listening on " + uri;
            }
        }

        public string ConcatURIString()
        {
            return this.IPAddrComboBox.Text + ":" + this.PortTextBox.Text;
        }

        /// <summary>
        /// Collects IPv4 addresses only from interfaces that are up and have at least one gateway
        /// address, and returns an empty list when none qualify.
        /// </summary>
        internal static List<string> GetLocalIPv4s()
        {
            List<string> ipv4s = new List<string>();

            foreach (NetworkInterface i in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (i.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties adapterProperties = i.GetIPProperties();
                    
                    if (adapterProperties.GatewayAddresses.FirstOrDefault() != null)
                    {
                        foreach (UnicastIPAddressInformation ip in adapterProperties.UnicastAddresses)
                        {
                            // InterNetwork is IPv4, so IPv6 addresses on the same adapter are left
                            // out.
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ipv4s.Add(ip.Address.ToString());
                            }
                        }
                    }
                }
            }

            return ipv4s;
        }

        /// <summary>
        /// The checkbox state is sent to the enable command as the string "False" here and "True"
        /// in the checked handler.
        /// </summary>
        private void RemoteDebugEnableUnchecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.RemoteDebuggerEnableCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        private void RemoteDebugEnableChecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.RemoteDebuggerEnableCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        private void ConnectionSettingsApplyButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Leaving the port box sends its current text, so edits apply without pressing Return.
        /// </summary>
        private void PortTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            RemoteDebugger.SetRemoteDebuggerPort(sender);
        }

        private void PortTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only Return commits here; other keys are left to the normal text box handling.
            if (e.Key != Key.Return) return;

            // Redirect focus manually to capture the latest new port number and update the file
            MainWindow.AdvanceFocus();

            // The port is sent explicitly after focus moves, so the latest text is applied at
            // once.
            RemoteDebugger.SetRemoteDebuggerPort(sender);

            // Marks the key as handled so Return does no further processing after the port is
            // sent.
            e.Handled = true;
        }

        /// <summary>
        /// If the sender is not a TextBox, it returns without sending anything; otherwise the raw
        /// text is passed on unchanged, with no numeric parse here.
        /// </summary>
        private static void SetRemoteDebuggerPort(object sender)
        {
            TextBox PortTextBox = sender as TextBox;
            if (PortTextBox == null) return;

            RoutedCommands.RemoteDebuggerTargetPortCmd.Execute(PortTextBox.Text, RoutedCommands.BoundWindow);
        }

        private void IPAddrComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // This is null when the sender is not a ComboBox, the selection is cleared, or the
            // selected item is not a string; the warning is then shown and no IP command is sent.
            string selectedIPAddr = cb?.SelectedItem as string;
            if (selectedIPAddr == null)
            {
                this.InvalidIpWarning.Visibility = Visibility.Visible;
                return;
            }
            
            // The case-insensitive match on the "first available" text sends LoopBackIP instead of
            // the item's display text.
            if (0 == String.Compare(selectedIPAddr, this.firstIPItemStr, true))
                RoutedCommands.RemoteDebuggerTargetIPCmd.Execute(this.LoopBackIP, RoutedCommands.BoundWindow);
            else
                RoutedCommands.RemoteDebuggerTargetIPCmd.Execute(selectedIPAddr, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed; the
        /// VS2019CommandArgs setter passes its name explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Delegates key filtering for numeric boxes to the shared utility, which decides which
        /// keys get through.
        /// </summary>
        private void RestrictToInteger_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewKeyDownLimitKeyToIntegers(sender, e);
        }
    }
}
