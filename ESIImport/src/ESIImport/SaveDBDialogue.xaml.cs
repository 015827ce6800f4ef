/*
 * Code-behind for the save-database window. It focuses the first control on load and lets the user
 * browse for the location folder. On closing, it tells the view model whether OK was pressed, and
 * the view model then keeps or discards the inputs.
 */
using RennoLix.KINGSTAR.AppCore;
using Ookii.Dialogs.Wpf;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESIImport
{
	/// <summary>
	/// SaveDBDialogue.xaml の相互作用ロジック
	/// </summary>
	public partial class SaveDBDialogue : Window
	{
		public SaveDBDialogue()
		{
			InitializeComponent();
			// Closing fires for OK, Cancel and any other way the window closes, so only _isOK
			// marks the OK path.
			Closing += (s, e) => VM.OnDialogueClosing(_isOK);
			Loaded += (object sender, RoutedEventArgs e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
		}

		SaveDBDialogueVM VM => DataContext as SaveDBDialogueVM;

		private void btnSelectDir_Click(object sender, RoutedEventArgs e)
		{
			var openPrjFolderDialog = new VistaFolderBrowserDialog();
			if (VM.LocationInput != null)
				openPrjFolderDialog.SelectedPath = VM.LocationInput;
			// GetValueOrDefault treats a null dialog result as cancel, leaving the location
			// unchanged.
			if (openPrjFolderDialog.ShowDialog().GetValueOrDefault())
				VM.LocationInput = openPrjFolderDialog.SelectedPath;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			_isOK = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		bool _isOK;
	}
}
