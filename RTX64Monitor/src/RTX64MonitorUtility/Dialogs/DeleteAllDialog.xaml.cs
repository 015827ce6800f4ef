/*
 * Confirms before emptying a start or stop trigger list. The message is worded from the trigger
 * kind, and Yes clears the list it was given, then closes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using RTX64MonitorUtility.ListView;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace RTX64MonitorUtility.Dialogs
{
	/// <summary>
	/// Asks before the start or stop trigger list is emptied.
	/// </summary>
	public partial class DeleteAllDialog : Window
	{
		private readonly ObservableCollection<TriggerItem> Triggers;

		public DeleteAllDialog(TriggerKinds triggerKind, ObservableCollection<TriggerItem> triggers)
		{
			InitializeComponent();
			Triggers = triggers;
			// Any kind other than start is worded "stop".
			Message.Text = string.Format("Delete all {0} triggers?", triggerKind == TriggerKinds.RTX64_TRIGGER_START ? "start" : "stop");
		}

		private void Yes_Click(object sender, RoutedEventArgs e)
		{
			// Clears the shared collection, so a bound list empties at once; closing without Yes
			// leaves the list as it was.
			Triggers.Clear();
			Close();
		}
	}
}
