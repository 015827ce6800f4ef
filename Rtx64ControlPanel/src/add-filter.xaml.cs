/*
 * A dialog that lets the user type or browse for a driver file and, on confirm, asks the
 * caller-supplied NetworkInterface to create a network filter for it. The result is returned
 * through NetworkFilter and DialogResult.
 */
using RennoLix.RTX64.Config;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for AddFilter.xaml
    /// </summary>
    public partial class AddFilter : Window
    {
        public IConfigNetworkFilter NetworkFilter{ get; set; }
        public IConfigNetworkInterface NetworkInterface { get; set; }

        public AddFilter()
        {
            InitializeComponent();
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty text leaves the dialog open and creates nothing.
                if (!string.IsNullOrEmpty(DriverNameTextBox.Text))
                {
                    NetworkFilter = NetworkInterface.CreateNetworkFilter(DriverNameTextBox.Text, true, 0);
                    // For a window shown with ShowDialog, this closes it and returns true to the
                    // caller.
                    this.DialogResult = true;
                }
            }
            catch (Exception)
            {
                // Any failure, including an unset NetworkInterface, closes the dialog with false,
                // and NetworkFilter keeps its previous value.
                this.DialogResult = false;
            }
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                InitialDirectory = RoutedCommands.BasePath,
                Filter = "rtdll files (*.rtdll)|*.rtdll|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            // ShowDialog returns a nullable bool, so cancelling leaves the text box unchanged.
            if (openFileDialog.ShowDialog() == true)
            {                
                // FileName holds the full path, so Confirm passes the whole path on, not just the
                // file name.
                DriverNameTextBox.Text = openFileDialog.FileName;
            }
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void AddFilterPageLoaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
