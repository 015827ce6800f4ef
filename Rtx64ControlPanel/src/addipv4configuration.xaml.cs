/*
 * Collects an IPv4 address and netmask for one network interface, named by the friendly name
 * passed to the constructor, and applies them through a routed command. ConfirmClick first checks
 * for empty fields, then validates both values, then executes AddIpv4ConfigurationCmd and
 * refreshes the main window's restart status. A missing field only shows a warning and keeps the
 * dialog open. Any failure after that is shown in a message box and closes the dialog with a false
 * result.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using RennoLix.RTX64.Config;
using static Rtx64ControlPanel.RoutedCommands;

namespace Rtx64ControlPanel
{
	public partial class AddIPV4Configuration : Window
    {
        /// <summary>
        /// Friendly name of the target interface; it is the first field of the command parameter
        /// and the key for the duplicate lookup.
        /// </summary>
        private readonly string currentFriendlyName = "";

        public AddIPV4Configuration(string friendlyName)
        {
            this.InitializeComponent();
            currentFriendlyName = friendlyName;
        }

        void AddIPV4ConfigurationLoaded(object sender, RoutedEventArgs e)
        {

        }

        void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // Returning here without setting DialogResult leaves the dialog open so the user can
            // fill in the field.
            if (string.IsNullOrEmpty(IPV4AddressTextBox.Text) )
            {
                Error.DisplayDialog("Must provide an IPV4Address.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrEmpty(NetmaskTextBox.Text))
            {
                Error.DisplayDialog("Must provide a netmask.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                Validate.ValidateIpV4Address(IPV4AddressTextBox.Text);
                Validate.ValidateNetMask(NetmaskTextBox.Text);
                AddIpv4ConfigurationCmd.Execute(string.Join(",", currentFriendlyName, IPV4AddressTextBox.Text, NetmaskTextBox.Text), BoundWindow);

                MainWindow.This.UpdateRestartStatus();
            }
            catch (RennoLix.RTX64.RTX64Win32Exception f)
            {
                // For the instance-exists status, the code looks up which address on the interface
                // clashes with the new one and names it in the error.
                if (f.ErrorCode == (int)NDIS_STATUS_CODES.RTX64_E_RTIP_INSTANCE_EXISTS)
                {
                    var networkInterface = (NetworkInterface)ConfigRtxNetwork.GetNetworkInterfaceByName(currentFriendlyName);
                    string duplicatedIP;
                    networkInterface.CheckForDuplicateIPV4s(IPV4AddressTextBox.Text, out duplicatedIP);
                    Error.DisplayError("Failed to add IPv4 configuration.\nDuplicate IP detected in Interface " + duplicatedIP);
                    // Setting DialogResult closes a dialog shown with ShowDialog, so every failure
                    // path ends the dialog with false.
                    DialogResult = false;
                    return;
                }
                Error.DisplayException("Failed to add IPv4 configuration.", f);
                DialogResult = false;
                return;
            }
            catch (Exception f)
            {
                Error.DisplayException("Failed to add IPv4 configuration.", f);
                DialogResult = false;
                return;
            }
            
            this.DialogResult = true;
        }

        void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RestrictToIPV4_PreviewIpAdressInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitKeyToIPV4 (sender, e);
        }
        private void ProhibitSpace_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewKeyDownDiscardSpacebar (sender, e);
        }
    }
}
