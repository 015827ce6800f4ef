/*
 * Binds a user control to an IConfigIPv4Configuration object so the user can edit its IPv4 address
 * and network mask in place. Assigning Ipv4Configuration copies both values into the Ipv4Address
 * and NetMask properties. Setting either property writes through to the configuration object and
 * then reads the value back from it, so bindings see what the configuration holds. Each field
 * pairs a label with a hidden edit box. A mouse-up on the label swaps in the edit box, and losing
 * focus or releasing Return swaps back. Exceptions raised while setting a value are passed to
 * Error.DisplayException instead of propagating.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using RennoLix.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for IPv4ConfigUserControl.xaml
    /// </summary>
    public partial class IPv4ConfigUserControl : INotifyPropertyChanged
    {
        private string _Ipv4Address;
        private string _netMask;
        private IConfigIPv4Configuration _IPv4Configuration;

        public IPv4ConfigUserControl()
        {
            InitializeComponent();
            // DataContext is the control itself, so XAML bindings resolve against Ipv4Address,
            // NetMask and Ipv4Configuration on this instance.
            DataContext = this;
        }

        public string Ipv4Address
        {
            get => _Ipv4Address;
            set
            {
                // Setting the same text as the cached value does nothing, so it raises no
                // notification.
                if (string.Compare(_Ipv4Address, value, StringComparison.CurrentCulture) != 0)
                {
                    try
                    {
                        // The configuration is only written when its value differs too. When the
                        // Ipv4Configuration setter copies the value in, the values already match,
                        // so that path skips the write and the extra notification.
                        if (string.Compare(Ipv4Configuration.IPv4Address, value, StringComparison.CurrentCulture) != 0)
                        {
                            Ipv4Configuration.IPv4Address = value;
                            OnNotifyPropertyChanged("Ipv4Configuration");
                        }
                        // The cache takes the value read back from the configuration, not value,
                        // so the control shows whatever the configuration actually stored.
                        _Ipv4Address = Ipv4Configuration.IPv4Address;
                        OnNotifyPropertyChanged();
                    }
                    catch (Exception e)
                    {
                        // A failing write, or a null Ipv4Configuration, ends here; _Ipv4Address
                        // stays unchanged and no change is announced.
                        Error.DisplayException("Error setting IPv4 Address.", e);
                    }
                }
            }
        }

        public string NetMask
        {
            get => _netMask;
            set
            {
                // This follows the same compare, write-through, read-back and error path as
                // Ipv4Address, using the configuration's Netmask.
                if (string.Compare(_netMask, value, StringComparison.CurrentCulture) != 0)
                {
                    try
                    {
                        if (string.Compare(Ipv4Configuration.Netmask, value, StringComparison.CurrentCulture) != 0)
                        {
                            Ipv4Configuration.Netmask = value;
                            OnNotifyPropertyChanged("Ipv4Configuration");
                        }
                        _netMask = Ipv4Configuration.Netmask;
                        OnNotifyPropertyChanged();
                    }
                    catch (Exception e)
                    {
                        Error.DisplayException("Error setting Network Mask.", e);
                    }
                }
            }
        }

        public IConfigIPv4Configuration Ipv4Configuration
        {
            get => _IPv4Configuration;
            set
            {
                // A null value is not accepted: reading IPv4Address on the next lines throws
                // NullReferenceException, outside any catch.
                _IPv4Configuration = value;
                OnNotifyPropertyChanged("Ipv4Configuration");
                // The property setters are used rather than the fields, so the caches update and
                // raise their own notifications.
                Ipv4Address = _IPv4Configuration.IPv4Address;
                NetMask = _IPv4Configuration.Netmask;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, name is the calling member's name, for example "Ipv4Address" when
        /// called from that setter.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A loaded event for the user control  
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event Arguments</param>
        private void IPv4ConfigUserControlLoaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Lock shows the label and hides the edit box, then moves focus to the control itself,
        /// away from the now hidden box.
        /// </summary>
        private void NetworkMaskLock()
        {
            NetworkMaskLabel.Visibility = Visibility.Visible;
            NetworkMaskEditText.Visibility = Visibility.Hidden;
            Focus();
        }

        private void NetworkMaskUnLock()
        {
            NetworkMaskLabel.Visibility = Visibility.Hidden;
            NetworkMaskEditText.Visibility = Visibility.Visible;
            NetworkMaskEditText.Focus();
            // Select(0, 0) puts the caret at the start with no text selected.
            NetworkMaskEditText.Select(0, 0);
        }
        private void IPv4AddressLock()
        {
            IPv4AddressLabel.Visibility = Visibility.Visible;
            IPv4AddressEditText.Visibility = Visibility.Hidden;
            Focus();
        }
        private void IPv4AddressUnLock()
        {
            IPv4AddressLabel.Visibility = Visibility.Hidden;
            IPv4AddressEditText.Visibility = Visibility.Visible;
            IPv4AddressEditText.Focus();
            IPv4AddressEditText.Select(0, 0);
        }

        private void IPv4AddressLableMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The event is marked handled so the mouse-up stops routing to parent elements.
            e.Handled = true;
            IPv4AddressUnLock();
        }

        private void NetworkMaskLabelMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            NetworkMaskUnLock();
        }

        /// <summary>
        /// Leaving the edit box by any means returns the field to label view.
        /// </summary>
        private void NetworkMaskEditTextLostFocus(object sender, RoutedEventArgs e)
        {
            NetworkMaskLock();
        }

        private void IPv4AddressEditText_LostFocus(object sender, RoutedEventArgs e)
        {
            IPv4AddressLock();
        }

        private void IPv4AddressEditTextPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only Return locks the field; other keys pass through to the edit box untouched.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                IPv4AddressLock();
            }
        }

        private void NetworkMaskEditTextPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                NetworkMaskLock();
            }
        }
    }
}
