/*
 * Yes/No confirmation window whose buttons set DialogResult, which ShowDialog returns to the
 * caller, and then close it.
 */
using System.Windows;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
	/// <summary>
	/// Interaction logic for ConnectionStatusDownload.xaml
	/// </summary>
	public partial class ConnectionStatusDownload : Window
	{
		public ConnectionStatusDownload()
		{
			InitializeComponent();
		}

		private void btnYes_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnNo_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
