using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RennoLix.RTX64.Monitor;
using RTX64MonitorUtility.ListView;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace RTX64MonitorUtility.Dialogs
{
	/// <summary>
	/// Shown when the custom events group is dropped on a list that holds custom event ID triggers:
	/// Yes replaces them with the trigger on every custom event.
	/// </summary>
	public partial class ReplaceCustomEventsDialog : Window
	{
		private readonly TriggerKinds TriggerKind;
		private readonly ObservableCollection<TriggerItem> Triggers;

		public ReplaceCustomEventsDialog(TriggerKinds triggerKind, ObservableCollection<TriggerItem> triggers)
		{
			InitializeComponent();
			TriggerKind = triggerKind;
			Triggers = triggers;
		}

		private void Yes_Click(object sender, RoutedEventArgs e)
		{
			foreach (TriggerItem trigger in Triggers.OfType<CustomTriggerItem>().ToList())
			{
				Triggers.Remove(trigger);
			}
			Triggers.Add(new TriggerItem("Custom Events", "All", MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, TriggerKind, Triggers));
			Close();
		}
	}
}
