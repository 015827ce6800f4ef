/*
 * Window whose OK handler asks its view model to revert invalid input and store values, then
 * closes.
 */
using System.Windows;

namespace KsTuning
{
	/// <summary>
	/// Interaction logic for ExtraEncoderSettings.xaml
	/// </summary>
	public partial class ExtraEncoderSettings : Window
	{
		public ExtraEncoderSettings()
		{
			InitializeComponent();
		}

		private async void btnOK_Click(object sender, RoutedEventArgs e)
		{
			var vm = (this.DataContext as ExtraEncoderSettingsVM);
			// Blocks input during the await.
			IsEnabled = false;
			await vm.RevertInvalidInput_and_SetToModel();
			IsEnabled = true;
			Close();
		}
	}
}
