/*
 * Code-behind for the virtual network view. It binds to the shared VirtualNetworkVM and tells it
 * to store each address and mask text box's value when that box loses focus.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public partial class VirtualNetworkView : UserControl
    {
        public VirtualNetworkView()
        {
            InitializeComponent();
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.VirtualNetworkVM;
                // Window deactivation is also handled, because when the user switches to another
                // app, focus inside the window stays on the box and LostFocus does not fire.
                Application.Current.MainWindow.Deactivated += MainWindow_Deactivated;
            }
        }

        private VirtualNetworkVM VM => DataContext as VirtualNetworkVM;

        /// <summary>
        /// Commits only the box that has focus, using the same view model call as that box's
        /// LostFocus handler.
        /// </summary>
        private void MainWindow_Deactivated(object sender, System.EventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return;
            }

            if (tbRtVnicIp.IsFocused)
            {
                VM.SetRtVnicIpIfValid();
            }
            else if (tbRtVnicSubnetMask.IsFocused)
            {
                VM.SetRtVnicSubnetMask();
            }
            else if (tbWinVnicIp.IsFocused)
            {
                VM.SetWinVnicIp();
            }
            else if (tbWinVnicSubnetMask.IsFocused)
            {
                VM.SetWinVnicSubnetMask();
            }
        }

        private void tbRtVnicIp_LostFocus(object sender, RoutedEventArgs e)
        {
            VM.SetRtVnicIpIfValid();
        }

        private void tbRtVnicSubnetMask_LostFocus(object sender, RoutedEventArgs e)
        {
            VM.SetRtVnicSubnetMask();
        }

        private void tbWinVnicIp_LostFocus(object sender, RoutedEventArgs e)
        {
            VM.SetWinVnicIp();
        }

        private void tbWinVnicSubnetMask_LostFocus(object sender, RoutedEventArgs e)
        {
            VM.SetWinVnicSubnetMask();
        }

        /// <summary>
        /// Changing the enable selection is passed to the view model immediately rather than
        /// waiting for focus to move.
        /// </summary>
        private void cbxEnable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic)
            {
                return;
            }
            VM.SetRtVnicEnabled();
        }
    }
}
