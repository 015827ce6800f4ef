using System.Windows;
using System.Windows.Controls;
using Ookii.Dialogs.Wpf;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
	/// <summary>
	/// The settings dialogue window
	/// </summary>
	public partial class SettingsDialogue
	{
		#region Constructor
		/// <summary>
		/// Instantiates a new instance of this class
		/// </summary>
		public SettingsDialogue()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Gets a <see cref="SettingsDialogueVM"/> associated with this particullar dialogue instance
		/// </summary>
		public SettingsDialogueVM VM => DataContext as SettingsDialogueVM;

		/// <summary>
		/// OK and Cancel share this handler. Cancel closes without applying; OK's command applies
		/// the changes.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		
		private void btnSelectDir_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new VistaFolderBrowserDialog();
			
			// The browser starts at the current input when there is one; otherwise it uses its own
			// default.
			if (VM.LocationInput != null)
			{
				dialog.SelectedPath = VM.LocationInput;
			}

			var result = dialog.ShowDialog();
			
			// GetValueOrDefault treats a null result like a cancel, so the input stays unchanged.
			if (result.GetValueOrDefault())
			{
				VM.LocationInput = dialog.SelectedPath;
			}
		}
	}
}
