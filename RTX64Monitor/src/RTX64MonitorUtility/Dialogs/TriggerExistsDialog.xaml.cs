using System.Windows;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace RTX64MonitorUtility.Dialogs
{
	/// <summary>
	/// Says that the trigger list already holds a trigger that covers the one being added.
	/// </summary>
	public partial class TriggerExistsDialog : Window
	{
		public TriggerExistsDialog(TriggerKinds triggerKind, string triggerName)
		{
			InitializeComponent();
			Message.Text = string.Format("The {0} trigger \"{1}\" already exists.", triggerKind == TriggerKinds.RTX64_TRIGGER_START ? "start" : "stop", triggerName);
		}
	}
}
