/*
 * Confirmation dialog: each button sets DialogResult, true for confirm and false for cancel, then
 * closes, so ShowDialog returns that value to the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    public partial class RestartNal : Window
    {
        public RestartNal()
        {
            this.InitializeComponent();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }


        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

    }
}
