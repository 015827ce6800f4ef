using System.Collections.Generic;
using System.Windows;
using RennoLix.RTX64.Monitor;

namespace RTX64MonitorUtility.TreeView
{
	/// <summary>
	/// A category of monitor events in the tree.
	/// </summary>
	public class TreeGroup : DependencyObject
	{
		public string Name { get; set; }
		public List<TreeMonitoringEvent> Members { get; set; }
		public bool IsExpanded { get; set; }
	}

	/// <summary>
	/// The "Custom Events" category: it enables, disables and triggers the custom event kind as a whole.
	/// </summary>
	public class CustomEventTreeGroup : TreeGroup
	{
		public static readonly DependencyProperty ShowAsStartTriggerProperty = TreeMonitoringEvent.ShowAsStartTriggerProperty.AddOwner(typeof(CustomEventTreeGroup));
		public static readonly DependencyProperty ShowAsStopTriggerProperty = TreeMonitoringEvent.ShowAsStopTriggerProperty.AddOwner(typeof(CustomEventTreeGroup));

		public MF_EVENT_KIND CustomEvent
		{
			get { return MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM; }
		}

		public Visibility ShowAsStartTrigger
		{
			get { return (Visibility)GetValue(ShowAsStartTriggerProperty); }
			set { SetValue(ShowAsStartTriggerProperty, value); }
		}

		public Visibility ShowAsStopTrigger
		{
			get { return (Visibility)GetValue(ShowAsStopTriggerProperty); }
			set { SetValue(ShowAsStopTriggerProperty, value); }
		}
	}
}
