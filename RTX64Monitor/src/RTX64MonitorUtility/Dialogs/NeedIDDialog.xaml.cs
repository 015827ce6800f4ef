using System.Collections.ObjectModel;
using System.Windows;
using RTX64MonitorUtility.ListView;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace RTX64MonitorUtility.Dialogs
{
	/// <summary>
	/// Asks for the ID of a custom event trigger that has none. UserAnswerAsInt stays -1 when cancelled.
	/// </summary>
	public partial class NeedIDDialog : Window
	{
		private readonly ObservableCollection<TriggerItem> Triggers;
		private readonly TriggerKinds TriggerKind;

		public NeedIDDialog(ObservableCollection<TriggerItem> triggers, TriggerKinds triggerKind)
		{
			InitializeComponent();
			Triggers = triggers;
			TriggerKind = triggerKind;
			Message.Text = string.Format("Enter the custom event ID for the {0} trigger:", triggerKind == TriggerKinds.RTX64_TRIGGER_START ? "start" : "stop");
			IdText.Focus();
		}

		public string UserAnswer { get; private set; }

		public int UserAnswerAsInt { get; private set; } = -1;

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			// The ID indexes the subsystem's custom trigger table, and one ID stands once on a list.
			var answer = new CustomTriggerItem(-1, TriggerKind, Triggers) { CustomTriggerIdString = IdText.Text };
			if (answer.CustomTriggerID == -1 || answer.CustomTriggerID >= MainWindow.CurrentPage.CommittedCustomTriggers.Length)
			{
				ErrorText.Text = string.Format("The ID is a number from 0 to {0}.", MainWindow.CurrentPage.CommittedCustomTriggers.Length - 1);
				return;
			}
			if (Triggers.Contains(answer))
			{
				ErrorText.Text = "A trigger for this ID is already on the list.";
				return;
			}

			UserAnswer = IdText.Text;
			UserAnswerAsInt = answer.CustomTriggerID;
			Close();
		}
	}
}
