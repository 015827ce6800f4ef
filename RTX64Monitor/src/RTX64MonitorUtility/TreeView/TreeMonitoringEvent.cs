using System.Windows;
using RennoLix.RTX64.Monitor;

namespace RTX64MonitorUtility.TreeView
{
	/// <summary>
	/// One monitor event kind in the tree; the markers show whether it is a committed start or stop trigger.
	/// </summary>
	public class TreeMonitoringEvent : DependencyObject
	{
		public static readonly DependencyProperty ShowAsStartTriggerProperty = DependencyProperty.Register("ShowAsStartTrigger", typeof(Visibility), typeof(TreeMonitoringEvent), new PropertyMetadata(Visibility.Collapsed));
		public static readonly DependencyProperty ShowAsStopTriggerProperty = DependencyProperty.Register("ShowAsStopTrigger", typeof(Visibility), typeof(TreeMonitoringEvent), new PropertyMetadata(Visibility.Collapsed));

		public TreeMonitoringEvent(MF_EVENT_KIND monitorEventKind)
		{
			MonitorEventKind = monitorEventKind;
		}

		public string Name { get; set; }

		public MF_EVENT_KIND MonitorEventKind { get; private set; }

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

	/// <summary>
	/// An event kind that can be monitored but never serves as a trigger.
	/// </summary>
	public class TreeNonTriggerEvent : TreeMonitoringEvent
	{
		public TreeNonTriggerEvent(MF_EVENT_KIND monitorEventKind) : base(monitorEventKind)
		{
		}
	}

	/// <summary>
	/// The entry of the custom events group that is dragged onto a trigger list to add a trigger for one custom event ID.
	/// </summary>
	public class TreeMonitoringCustomEvent : TreeMonitoringEvent
	{
		public TreeMonitoringCustomEvent() : base(MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM)
		{
			Name = "Custom Event ID";
		}
	}
}
