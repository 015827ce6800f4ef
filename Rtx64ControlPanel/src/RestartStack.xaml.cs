using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for RestartStack.xaml
    /// </summary>
	public partial class RestartStack : Window
	{
		public RestartStack()
		{
			this.InitializeComponent();
		}

		// Execution for the Confirm button
		private void ConfirmClick( object sender, RoutedEventArgs e )
		{
			// DialogResult can be set only when this window was opened with ShowDialog. True
			// becomes that call's return value.
			this.DialogResult = true;
			this.Close();
		}

		// Execution for the Cancel button
		private void CancelClick( object sender, RoutedEventArgs e )
		{
			// ShowDialog returns false, so the caller treats the restart as declined.
			this.DialogResult = false;
			this.Close();
		}
	}
}
