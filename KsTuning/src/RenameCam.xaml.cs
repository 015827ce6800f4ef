/*
 * Rename dialog: Escape closes it without saving, while OK passes the action to the RenameCamVM
 * set as DataContext and then closes.
 */
using System.Windows;
using System.Windows.Input;

namespace KsTuning
{
	/// <summary>
	/// Interaction logic for RenameCam.xaml
	/// </summary>
	public partial class RenameCam : Window
	{
		public RenameCam()
		{
			InitializeComponent();
			PreviewKeyDown += (s, e) =>
			{
				if (e.Key == Key.Escape)
				{
					Close();
				}
			};
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			((RenameCamVM)DataContext).OK();
			Close();
		}
	}
}
