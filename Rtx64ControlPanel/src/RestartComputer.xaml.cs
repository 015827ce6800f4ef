using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for RestartComputer.xaml
    /// </summary>
    public partial class RestartComputer : Window
    {
		public RestartComputer()
		{
			this.InitializeComponent();
		}

		// Execution for the Confirm button
		private void ConfirmClick( object sender, RoutedEventArgs e )
		{
			// DialogResult can be set only when this window was opened with ShowDialog. True is
			// returned to the caller.
			this.DialogResult = true;
			this.Close();
		}

		// Execution for the Cancel button
		private void CancelClick( object sender, RoutedEventArgs e )
		{
			// ShowDialog returns false, so the caller knows the restart was declined and should
			// not proceed.
			this.DialogResult = false;
			this.Close();
		}
	}
}
