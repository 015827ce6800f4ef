/*
 * Checks how TriggerItem equality decides whether ObservableCollection.Contains finds a trigger
 * that is already in the list. A plain trigger matches on event kind and Start/Stop kind and
 * ignores its names. A custom trigger matches on its ID, and it never matches the
 * all-custom-events trigger.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RennoLix.RTX64.Monitor;
using RTX64MonitorUtility.ListView;
using Xunit;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace RTX64MonitorUtility.Tests
{
	public class TriggerTests
	{
		private const TriggerKinds Start = TriggerKinds.RTX64_TRIGGER_START;
		private const TriggerKinds Stop = TriggerKinds.RTX64_TRIGGER_STOP;

		[Fact]
		public void TriggerListRefusesTheSameEventAndKindWhateverItsName()
		{
			var list = new ObservableCollection<TriggerItem> { new TriggerItem("Mutexes", "Mutex Create", MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_CREATE, Start, null) };

			// A probe with empty names still matches, because the names take no part in equality.
			Assert.True(list.Contains(new TriggerItem("", "", MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_CREATE, Start, list)));
			// Same event, but Stop instead of Start, so there is no match.
			Assert.False(list.Contains(new TriggerItem("Mutexes", "Mutex Create", MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_CREATE, Stop, list)));
			Assert.False(list.Contains(new TriggerItem("Mutexes", "Mutex Open", MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_OPEN, Start, list)));
		}

		[Fact]
		public void CustomEventIdTriggersStandApartFromTheAllCustomEventsTrigger()
		{
			var list = new ObservableCollection<TriggerItem> { new CustomTriggerItem(5, Start, null) };

			// The page's probe for "Custom Events: All" must not match an ID trigger, nor an ID trigger the probe.
			Assert.False(list.Contains(new TriggerItem("", "", MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, Start, list)));
			Assert.True(list.Contains(new CustomTriggerItem(5, Start, list)));
			Assert.False(list.Contains(new CustomTriggerItem(6, Start, list)));
			// The check is also made the other way round: the list holds the all-custom trigger
			// and the probe is an ID trigger.
			Assert.False(new List<TriggerItem> { new TriggerItem("Custom Events", "All", MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, Start, list) }.Contains(new CustomTriggerItem(5, Start, list)));
		}
	}
}
