using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using RennoLix.RTX64.Monitor;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace RTX64MonitorUtility.ListView
{
	/// <summary>
	/// An event kind on the start or stop trigger list. Two items are the same trigger when they are of one
	/// class and have the same event kind and trigger kind; the names only label the item.
	/// </summary>
	public class TriggerItem : INotifyPropertyChanged
	{
		private readonly string EventGroup;
		private readonly string EventName;

		public TriggerItem(string eventGroup, string eventName, MF_EVENT_KIND trigger, TriggerKinds triggerKind, ObservableCollection<TriggerItem> parentListViewCollection)
		{
			EventGroup = eventGroup;
			EventName = eventName;
			Trigger = trigger;
			TriggerKind = triggerKind;
			ParentListViewCollection = parentListViewCollection;
		}

		public MF_EVENT_KIND Trigger { get; private set; }

		public TriggerKinds TriggerKind { get; private set; }

		/// <summary>
		/// The list the item is on.
		/// </summary>
		public ObservableCollection<TriggerItem> ParentListViewCollection { get; set; }

		// The Visibility's value; hidden until the event kind is found not monitored.
		private int showWarning = (int)Visibility.Hidden;

		/// <summary>
		/// Visible while the event kind is not being monitored; the trigger lists show a warning by it.
		/// </summary>
		public Visibility ShowWarning
		{
			get { return (Visibility)showWarning; }
			set
			{
				showWarning = (int)value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWarning)));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public override bool Equals(object obj)
		{
			TriggerItem other = obj as TriggerItem;
			return other != null && other.GetType() == GetType() && other.Trigger == Trigger && other.TriggerKind == TriggerKind;
		}

		public override int GetHashCode()
		{
			return (int)Trigger;
		}

		public override string ToString()
		{
			return EventGroup + ": " + EventName;
		}
	}

	/// <summary>
	/// A trigger on one custom event ID; -1 while the ID is not known yet.
	/// </summary>
	public class CustomTriggerItem : TriggerItem
	{
		public CustomTriggerItem(int customTriggerID, TriggerKinds triggerKind, ObservableCollection<TriggerItem> parentListViewCollection)
			: base("Custom Events", "ID", MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, triggerKind, parentListViewCollection)
		{
			CustomTriggerID = customTriggerID;
		}

		public int CustomTriggerID { get; private set; }

		/// <summary>
		/// The ID as the user types it: anything but a whole number from 0 up leaves the trigger without an ID.
		/// </summary>
		public string CustomTriggerIdString
		{
			get { return CustomTriggerID.ToString(); }
			set
			{
				int id;
				CustomTriggerID = int.TryParse(value, out id) && id >= 0 ? id : -1;
			}
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj) && ((CustomTriggerItem)obj).CustomTriggerID == CustomTriggerID;
		}

		public override int GetHashCode()
		{
			return CustomTriggerID;
		}

		public override string ToString()
		{
			return base.ToString() + " " + (CustomTriggerID == -1 ? "?" : CustomTriggerID.ToString());
		}
	}
}
