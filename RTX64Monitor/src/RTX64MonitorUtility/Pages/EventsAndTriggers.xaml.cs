/*
 * Backs a WPF page where the user picks which RTX64 monitor events are recorded and which of them
 * start or stop recording. A fixed tree of event groups is built once and its check states are
 * loaded from MonitorSubsystem. Each checkbox change is sent to the subsystem at once. The start
 * and stop trigger lists, by contrast, are edited locally by drag and drop and reach the subsystem
 * only when a Set command runs. CommittedTriggers and CommittedCustomTriggers cache what the
 * subsystem last reported; they decide whether a Set command is enabled and where the tree draws
 * its trigger markers. DisableEventCommitsLock and DisableCommitActions keep refreshes, commits
 * and checkbox handlers apart, and GetTriggersFromSubsystem must run before either refresh method
 * because both read the cached arrays.
 */
using RTX64MonitorUtility.Dialogs;
using RTX64MonitorUtility.ListView;
using RTX64MonitorUtility.TreeView;
using RennoLix.RTX64.Monitor;
using static RennoLix.RTX64.Monitor.Subsystem;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using RadioButton = System.Windows.Controls.RadioButton;
using ListBox = System.Windows.Controls.ListBox;

namespace RTX64MonitorUtility.Pages
{
	/// <summary>
	/// Interaction logic for EventsAndTriggers.xaml
	/// </summary>
	public partial class EventsAndTriggers : Page
	{
		#region DataMembers

		/// <summary>
		/// Source of the event tree. Groups and their Members are created once in
		/// BuildCollectionOfMonitoringEvents. Search only swaps the tree's ItemsSource, so this
		/// collection keeps the full set of groups.
		/// </summary>
		public ObservableCollection<TreeGroup> MonitorEventCatagories { get; set; }
		/// <summary>
		/// Pending start triggers as shown in the list. Edits here reach the subsystem only when
		/// SetStartTriggersCmd executes.
		/// </summary>
		public ObservableCollection<TriggerItem> StartMonitorEventTriggers { get; set; }
		/// <summary>
		/// Pending stop triggers, committed by SetStopTriggersCmd.
		/// </summary>
		public ObservableCollection<TriggerItem> StopMonitorEventTriggers { get; set; }
		/// <summary>
		/// Guards the cached trigger arrays and the trigger lists. Refreshes take it with lock; UI
		/// handlers use Monitor.TryEnter and skip their work instead of waiting when it is held.
		/// Monitor is reentrant, so ExecuteSetTriggers can call GetTriggersFromSubsystem while
		/// holding it.
		/// </summary>
		public object DisableEventCommitsLock = new Object();

		/// <summary>
		/// Last trigger flags read from the subsystem, indexed by the integer value of
		/// MF_EVENT_KIND. Each entry may hold the start bit, the stop bit, both or neither. The
		/// array is empty when the monitor is disabled.
		/// </summary>
		internal TriggerKinds[] CommittedTriggers { get; set; }
		/// <summary>
		/// Same kind of flags as CommittedTriggers, but indexed by custom event ID rather than by
		/// event kind.
		/// </summary>
		internal TriggerKinds[] CommittedCustomTriggers { get; set; }

		/// <summary>
		/// Set while RefreshEnabledEventsCollection writes check states into the tree. While it is
		/// set, the checkbox handlers do not send those states back to the subsystem.
		/// </summary>
		public bool DisableCommitActions = false;

		#endregion

		#region Constructor

		public EventsAndTriggers()
		{
			InitializeComponent();
			MainWindow.CurrentPage = this;

			// The page is disabled unless the control subsystem is started and the monitor is not
			// disabled. Page_Loaded repeats this check because the state can change between
			// construction and display.
			if ((MainWindow.ControlSubsystem.State != RennoLix.RTX64.Control.SubsystemState.STARTED) || (MainWindow.MonitorSubsystem.State == MonitorState.Disabled))
			{
				IsEnabled = false;
			}

			StartMonitorEventTriggers = new ObservableCollection<TriggerItem>();
			StopMonitorEventTriggers = new ObservableCollection<TriggerItem>();
			BuildCollectionOfMonitoringEvents();
			// Fills CommittedTriggers and CommittedCustomTriggers. RefreshEnabledEventsCollection
			// and RefreshTriggersCollections dereference these arrays, so this call has to come
			// before them.
			GetTriggersFromSubsystem();

			lock (DisableEventCommitsLock)
			{
				// Copies trigger items held by MainWindow into the new lists, skipping any the
				// list already contains. Each item's ParentListViewCollection is re-pointed at
				// this page's list, so code that reaches the list through the item, such as the
				// NeedIDDialog call in ExecuteSetTriggers, works on the list now shown.
				if (MainWindow.StartTriggers?.Count > 0)
				{
					foreach (var trigger in MainWindow.StartTriggers)
					{
						if (!this.StartMonitorEventTriggers.Contains(trigger))
						{
							trigger.ParentListViewCollection = StartMonitorEventTriggers;
							StartMonitorEventTriggers.Add(trigger);
						}
					}
				}

				if (MainWindow.StopTriggers?.Count > 0)
				{
					foreach (var trigger in MainWindow.StopTriggers)
					{
						if (!this.StopMonitorEventTriggers.Contains(trigger))
						{
							trigger.ParentListViewCollection = StopMonitorEventTriggers;
							StopMonitorEventTriggers.Add(trigger);
						}
					}
				}
			}

			// Subscribed only after the initial fill, so restoring saved triggers does not queue a
			// scroll and selection for every item.
			StartMonitorEventTriggers.CollectionChanged += StartMonitorEventTriggers_CollectionChanged;
			StopMonitorEventTriggers.CollectionChanged += StopMonitorEventTriggers_CollectionChanged;
		}


		private void StopMonitorEventTriggers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only additions react; removals and resets leave the selection unchanged.
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Deferred through the dispatcher at Input priority so the ListView can create the
				// row before it is scrolled to and selected. ObservableCollection.Add raises one
				// event per item, so NewItems[0] is the item just added.
				Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
					new Action(delegate ()
					{
						ListViewStopTrigger.ScrollIntoView(e.NewItems[0]);
						ListViewStopTrigger.SelectedItem = e.NewItems[0];
					}));
			}
		}

		private void StartMonitorEventTriggers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Same deferred scroll and select as the stop list handler, applied to the start
				// list.
				Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
					new Action(delegate ()
					{
						ListViewStartTrigger.ScrollIntoView(e.NewItems[0]);
						ListViewStartTrigger.SelectedItem = e.NewItems[0];
					}));
			}
		}

		/// <summary>
		/// Builds the fixed tree of monitor event groups. Plain TreeMonitoringEvent entries can be
		/// enabled and used as triggers. TreeNonTriggerEvent entries can be enabled but are refused
		/// as triggers, both by HandleListBoxTriggerDrop and by AddMonitorEventToTriggerCollection.
		/// The Custom Events group is a CustomEventTreeGroup holding a single
		/// TreeMonitoringCustomEvent, which the drag and drop code handles separately from ordinary
		/// events.
		/// </summary>
		private void BuildCollectionOfMonitoringEvents()
		{
			MonitorEventCatagories = new ObservableCollection<TreeGroup>
			{
				new TreeGroup
				{
					Name="Critical Sections",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_DELETE){Name="Critical Section Delete"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_ENTER){Name="Critical Section Enter"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_INIT){Name="Critical Section Init"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_LEAVE){Name="Critical Section Leave"}
					}
				},
				new CustomEventTreeGroup
				{
					Name="Custom Events",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringCustomEvent()
					}
				},
				new TreeGroup
				{
					Name="Dynamic Linked Libraries",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MODULE_LOAD){Name="Module Load"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MODULE_UNLOAD){Name="Module Unload"}
					}
				},
				new TreeGroup
				{
					Name="Events",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EVENT_CREATE){Name="Event Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EVENT_DESTROY){Name="Event Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EVENT_OPEN){Name="Event Open"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EVENT_PULSE){Name="Event Pulse"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EVENT_RESET){Name="Event Reset"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EVENT_SET){Name="Event Set"}
					}
				},
				new TreeGroup
				{
					Name="Exceptions",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_EXCEPTION_INTERRUPT){Name="Exception Interrupt"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_UNHANDLED_EXCEPTION_FILTER_CALL){Name="Exception Filter Call"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_UNHANDLED_EXCEPTION_FILTER_SET){Name="Exception Filter Set"}
					}
				},
				new TreeGroup
				{
					Name="Fast Semaphores",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_ACQUIRE){Name="Fast Semaphore Acquire"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_INIT){Name="Fast Semaphore Init"},
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE){Name="Fast Semaphore Release"},
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE_ALL){Name="Fast Semaphore Release All"}
					}
				},
				new TreeGroup
				{
					Name="General Object Events",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_FILE_CREATE){Name="File Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_FILE_DESTROY){Name="File Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HANDLE_CLOSE){Name="Handle Close"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_WFMOEX_RETURN){Name="WaitForMultipleObjectsEx Return"},
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_WFMOEX_WAIT){Name="WaitForMultipleObjectsEx Wait"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_WFSOEX_RETURN){Name="WaitForSingleObjectsEx Return"},
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_WFSOEX_WAIT){Name="WaitForSingleObjectsEx Wait"}
					}
				},
				new TreeGroup
				{
					Name="General System Events",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_SUBSYSTEM_STOP){Name="Subsystem Stop"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TIME_QUANTUM_EXPIRE){Name="Time Quantum Expire"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_WATCHDOG_RESET){Name="Watchdog Reset"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SRI_TO_WINDOWS){Name="SRI to Windows"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SRI_TO_WINDOWS_RETURN){Name="Return from SRI to Windows"},
					}
				},
				new TreeGroup
				{
					Name="Heaps",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_CREATE){Name="Heap Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_DESTROY){Name="Heap Destroy"}
					}
				},
				new TreeGroup
				{
					Name="Interrupts",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_IST_HANDLER){Name="IST Handler"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_LINEBASED_ATTACH){Name="Line-based Interrupt Attach"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_LINEBASED_RELEASE){Name="Line-based Interrupt Release"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_MESSAGEBASED_ATTACH){Name="Message-based Interrupt Attach"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_MESSAGEBASED_RELEASE){Name="Message-based Interrupt Release"}
					}
				},
				new TreeGroup
				{
					Name="Memory",
					Members= new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_ALLOC){Name="Heap Alloc"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_ALLOC_FAIL){Name="Heap Alloc Fail"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_FREE){Name="Heap Free"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_FREE_FAIL){Name="Heap Free Fail"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_HEAP_REALLOC){Name="Heap Realloc"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_ALLOC){Name="Local Memory Alloc"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_ALLOC_FAIL){Name="Local Memory Alloc Fail"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_FREE){Name="Local Memory Free"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_FREE_FAIL){Name="Local Memory Free Fail"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_MAP){Name="Memory Map"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_UNMAP){Name="Memory Unmap"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TLS_ALLOC){Name="Tls Alloc"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TLS_FREE){Name="Tls Free"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TLS_FREE_FAIL){Name="Tls Free Fail"}
					}
				},
				new TreeGroup
				{
					Name="Mutexes",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_CREATE){Name="Mutex Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_DESTROY){Name="Mutex Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_OPEN){Name="Mutex Open"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_RELEASE){Name="Mutex Release"}
					}
				},
				new TreeGroup
				{
					Name="Real-time Processes",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_AFFINITY_MASK_SET){Name="Process Affinity Mask Set"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_CREATE){Name="Process Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_DESTROY){Name="Process Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_OPEN){Name="Process Open"}
					}
				},
				new TreeGroup
				{
					Name="Real-time Threads",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_CLOS_SET){Name="Class of Service Set"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_CONTEXTSWITCH){Name="Context Switch"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_IDEAL_PROCESSOR_SET){Name="Ideal Processor Set"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_PRIORITY_DEMOTION){Name="Priority Demotion"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_PRIORITY_PROMOTION){Name="Priority Promotion"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_RESUME){Name="Resume Thread"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SUSPEND){Name="Suspend Thread"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_AFFINITY_MASK_SET){Name="Thread Affinity Mask Set"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CREATE){Name="Thread Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_DESTROY){Name="Thread Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_OPEN){Name="Thread Open"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_PRIORITY_SET){Name="Thread Priority"},	
						new TreeNonTriggerEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SLEEP){Name="Thread Sleep"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_QUANTUM_SET){Name="Thread Time Quantum Set"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_THREAD_TERMINATE){Name="Thread Terminate"}
					}
				},
				new TreeGroup
				{
					Name="Semaphores",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_CREATE){Name="Semaphore Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_DESTROY){Name="Semaphore Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_OPEN){Name="Semaphore Open"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_RELEASE){Name="Semaphore Release"},
					}
				},
				new TreeGroup
				{
					Name="Shared Memory",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_CREATE){Name="Shared Memory Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_DESTROY){Name="Shared Memory Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_OPEN){Name="Shared Memory Open"},
					}
				},
				new TreeGroup
				{
					Name="Shutdown Handlers",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_HANDLER_CREATE){Name="Shutdown Handlers Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_HANDLER_DESTROY){Name="Shutdown Handlers Destroy"}
					}
				},
				new TreeGroup
				{
					Name="Timers",
					Members=new List<TreeMonitoringEvent>
					{
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CANCEL){Name="Timer Cancel"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CREATE){Name="Timer Create"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TIMER_DESTROY){Name="Timer Destroy"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TIMER_EXPIRATION){Name="Timer Expiration"},
						new TreeMonitoringEvent(MF_EVENT_KIND.MF_EVENT_KIND_TIMER_SET){Name="Timer Set"}
					}
				}
			};

			// Make each TreeMonitoringEvent aware of its parent TreeGroup
			foreach (var EventCategory in MonitorEventCatagories)
			{
				foreach (var MonitoringEvent in EventCategory.Members)
				{
					// SearchTreeView_TextChanged later replaces this parent with a filtered copy
					// of the group, and sets it back when the filter is cleared.
					TreeItemHelper.SetParent(MonitoringEvent, EventCategory);
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Runs each time the page is shown. It re-evaluates whether the page is enabled, then
		/// reloads the enabled events and rebuilds both trigger lists from the cached arrays,
		/// without re-reading triggers from the subsystem.
		/// </summary>
		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			if ((MainWindow.ControlSubsystem.State != RennoLix.RTX64.Control.SubsystemState.STARTED) || (MainWindow.MonitorSubsystem.State == MonitorState.Disabled))
			{
				IsEnabled = false;
			}

			// Check states are refreshed before the trigger lists, because rebuilding the lists
			// sets each item's warning from the tree's current check state.
			this.RefreshEnabledEventsCollection();
			this.RefreshTriggersCollections();
		}

		#region UpdateUI

		/// <summary>
		/// Sets every tree member's check state from the event list the subsystem reports, then
		/// redraws the trigger markers. DisableCommitActions stays true for the whole refresh and
		/// is cleared in finally even if a call throws, so Checked and Unchecked events raised
		/// meanwhile are ignored.
		/// </summary>
		internal void RefreshEnabledEventsCollection()
		{
			try
			{
				DisableCommitActions = true;

				lock (DisableEventCommitsLock)
				{
					// The argument is true only when the monitor is disabled.
					var EventsReturned = MainWindow.MonitorSubsystem.GetMonitorEvents(MainWindow.MonitorSubsystem.State == MonitorState.Disabled);

					foreach (var EventCategory in MonitorEventCatagories)
					{
						foreach (var MonitoringEvent in EventCategory.Members)
						{
							// FirstOrDefault returns the enum's default value when no element
							// matches, so any non-zero result means the kind was reported.
							if (EventsReturned.FirstOrDefault(x => x == MonitoringEvent.MonitorEventKind) != 0)
							{
								MonitoringEvent.SetValue(TreeItemHelper.IsCheckedProperty, true);
							}
							else
							{
								MonitoringEvent.SetValue(TreeItemHelper.IsCheckedProperty, false);
							}
						}
					}
				}

				// The length test keeps index 12 in range. It is also false for the empty arrays
				// used when the monitor is disabled; in that case the markers are left as they
				// are.
				if (CommittedTriggers.Length > 12) // if custom events are being used as triggers
				{
					SyncTriggersWithEventCollection(TriggerKinds.RTX64_TRIGGER_START | TriggerKinds.RTX64_TRIGGER_STOP, CommittedTriggers);
					// The custom group's markers are set from entry 12 alone: visible for start or
					// stop when that entry holds the matching bit, collapsed otherwise. The cast
					// relies on the tree containing a CustomEventTreeGroup, which
					// BuildCollectionOfMonitoringEvents always adds.
					TreeGroup CustomEventTreeGroup = MonitorEventCatagories.FirstOrDefault(x => x is CustomEventTreeGroup);
					((CustomEventTreeGroup)CustomEventTreeGroup).ShowAsStartTrigger = ((CommittedTriggers[12] & TriggerKinds.RTX64_TRIGGER_START) != 0) ? Visibility.Visible : Visibility.Collapsed;
					((CustomEventTreeGroup)CustomEventTreeGroup).ShowAsStopTrigger = ((CommittedTriggers[12] & TriggerKinds.RTX64_TRIGGER_STOP) != 0) ? Visibility.Visible : Visibility.Collapsed;
				}
			}
			finally
			{
				this.DisableCommitActions = false;
			}
		}

		/// <summary>
		/// Rebuilds both trigger lists. Items already listed are removed and re-added through the
		/// Add helpers, so their labels and warnings match the current tree. Every committed
		/// trigger is then added. The helpers' Contains checks skip duplicates, so an uncommitted
		/// item already in a list survives and a committed one is not added twice.
		/// </summary>
		internal void RefreshTriggersCollections()
		{
			lock (DisableEventCommitsLock)
			{
				// A snapshot is needed because the list is cleared before its items are re-added.
				List<TriggerItem> TriggerList = new List<TriggerItem>();

				if (StartMonitorEventTriggers.Count > 0)
				{
					foreach (var trig in StartMonitorEventTriggers)
					{
						TriggerList.Add(trig);
					}

					// Clearing raises a Reset, which the CollectionChanged handlers ignore. Each
					// re-add then raises an Add and queues a scroll and selection.
					StartMonitorEventTriggers.Clear();

					foreach (var trig in TriggerList)
					{
						CustomTriggerItem CustomTrigger = trig as CustomTriggerItem;
						if (CustomTrigger != null)
						{
							// Custom items keep their ID, including -1 for an item still waiting
							// for one.
							AddCustomMonitorEventToTriggerCollection(CustomTrigger.CustomTriggerID, CustomTrigger.TriggerKind, StartMonitorEventTriggers);
						}
						else
						{
							// Rebuilt from the kind alone, so the names and the warning flag are
							// recomputed from the tree.
							AddMonitorEventToTriggerCollection(trig.Trigger, trig.TriggerKind, StartMonitorEventTriggers);
						}
					}
				}

				// The snapshot list is reused for the stop list.
				TriggerList.Clear();

				if (StopMonitorEventTriggers.Count > 0)
				{
					foreach (var trig in StopMonitorEventTriggers)
					{
						TriggerList.Add(trig);
					}

					StopMonitorEventTriggers.Clear();

					foreach (var trig in TriggerList)
					{
						CustomTriggerItem CustomTrigger = trig as CustomTriggerItem;
						if (CustomTrigger != null)
						{
							AddCustomMonitorEventToTriggerCollection(CustomTrigger.CustomTriggerID, CustomTrigger.TriggerKind, StopMonitorEventTriggers);
						}
						else
						{
							AddMonitorEventToTriggerCollection(trig.Trigger, trig.TriggerKind, StopMonitorEventTriggers);
						}
					}
				}

				// Index i is the event kind's integer value. For example, if entry i holds both
				// the start and stop bits, the event is added to both lists. Kinds with no
				// matching tree member, and kinds that AddMonitorEventToTriggerCollection rejects,
				// add nothing.
				for (int i = 0; i < CommittedTriggers.Length; i++)
				{
					if ((CommittedTriggers[i] & TriggerKinds.RTX64_TRIGGER_START) != 0)
					{
						AddMonitorEventToTriggerCollection((MF_EVENT_KIND)i, TriggerKinds.RTX64_TRIGGER_START, StartMonitorEventTriggers);
					}

					if ((CommittedTriggers[i] & TriggerKinds.RTX64_TRIGGER_STOP) != 0)
					{
						AddMonitorEventToTriggerCollection((MF_EVENT_KIND)i, TriggerKinds.RTX64_TRIGGER_STOP, StopMonitorEventTriggers);
					}
				}

				// An all-custom-events trigger is a plain TriggerItem of kind
				// MF_EVENT_KIND_CUSTOM, unlike a CustomTriggerItem, which stands for a single ID.
				// When a list holds one, per-ID custom triggers are not added to that list.
				TriggerItem customEventStartTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM);
				Boolean CustomEventMonitorTriggerAddedToStartColl = customEventStartTrigger != null && !(customEventStartTrigger is CustomTriggerItem);

				TriggerItem customEventStopTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM);
				Boolean CustomEventMonitorTriggerAddedToStopColl = customEventStopTrigger != null && !(customEventStopTrigger is CustomTriggerItem);

				// Index i is the custom event ID.
				for (int i = 0; i < CommittedCustomTriggers.Length; i++)
				{
					if ((CommittedCustomTriggers[i] & TriggerKinds.RTX64_TRIGGER_START) != 0 && !CustomEventMonitorTriggerAddedToStartColl)
					{
						AddCustomMonitorEventToTriggerCollection(i, TriggerKinds.RTX64_TRIGGER_START, StartMonitorEventTriggers);
					}

					if ((CommittedCustomTriggers[i] & TriggerKinds.RTX64_TRIGGER_STOP) != 0 && !CustomEventMonitorTriggerAddedToStopColl)
					{
						AddCustomMonitorEventToTriggerCollection(i, TriggerKinds.RTX64_TRIGGER_STOP, StopMonitorEventTriggers);
					}
				}

				// Redraws the start and stop markers on the tree from the cached committed flags.
				SyncTriggersWithEventCollection(TriggerKinds.RTX64_TRIGGER_START | TriggerKinds.RTX64_TRIGGER_STOP, CommittedTriggers);
			}
		}

		/// <summary>
		/// Adds one trigger for the first tree member whose kind equals EventKind. Nothing is added
		/// if no member matches or an equal item is already listed. The new item shows a warning
		/// when its event, or for custom events the whole Custom Events group, is not fully checked
		/// in the tree.
		/// </summary>
		private void AddMonitorEventToTriggerCollection(MF_EVENT_KIND EventKind, TriggerKinds triggerKind, ObservableCollection<TriggerItem> TriggersCollection)
		{
			// The kinds after DATALOST are the ones built as TreeNonTriggerEvent in the tree. This
			// check therefore repeats the drop handler's refusal for triggers that arrive from the
			// cached arrays.
			if ((EventKind == MF_EVENT_KIND.MF_EVENT_KIND_DATALOST) || // these events should never appear as triggers. If they do, nothing that is done her matters because the RTX64 subsystem is broken.
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_SUBSYSTEM_STOP) ||
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_ACQUIRE) ||
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE) ||
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE_ALL) ||
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_WFSOEX_WAIT) ||
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_WFMOEX_WAIT) ||
				(EventKind == MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SLEEP)
			   )
			{
				return;
			}

			foreach (var EventCategory in MonitorEventCatagories)
			{
				foreach (var MonitoringEvent in EventCategory.Members)
				{
					if (MonitoringEvent.MonitorEventKind == EventKind)
					{
						// The custom kind is matched by the TreeMonitoringCustomEvent inside the
						// Custom Events group. It becomes a single "All" trigger labelled with
						// that group's name.
						if (EventKind == MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM)
						{
							CustomEventTreeGroup CustomEventTreeGroup = EventCategory as CustomEventTreeGroup;
							if (CustomEventTreeGroup != null)
							{
								TriggerItem CustomEventTrigger = new TriggerItem(CustomEventTreeGroup.Name, "All", EventKind, triggerKind, TriggersCollection);
								if (TriggersCollection.Contains(CustomEventTrigger)) return; // do not add if it already exists

								// Warns unless the group is fully checked; a partly checked (null)
								// group also gets the warning.
								if (TreeItemHelper.GetIsChecked(CustomEventTreeGroup) != true)
								{
									CustomEventTrigger.ShowWarning = Visibility.Visible;
								}

								TriggersCollection.Add(CustomEventTrigger);
								return;
							}
						}
						
						// The list label is built from the group name and the event name.
						TriggerItem Trigger = new TriggerItem(EventCategory.Name, MonitoringEvent.Name, EventKind, triggerKind, TriggersCollection);
						if (TriggersCollection.Contains(Trigger)) return; // do not add if it already exists
						if (TreeItemHelper.GetIsChecked(MonitoringEvent) != true)
						{
							Trigger.ShowWarning = Visibility.Visible;
						}

						TriggersCollection.Add(Trigger);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Overload for a new custom trigger with no ID yet. The -1 makes ExecuteSetTriggers ask
		/// the user for an ID before committing.
		/// </summary>
		private void AddCustomMonitorEventToTriggerCollection(TriggerKinds triggerKind, ObservableCollection<TriggerItem> TriggersCollection)
		{
			AddCustomMonitorEventToTriggerCollection(-1, triggerKind, TriggersCollection);
		}

		/// <summary>
		/// Adds a per-ID custom trigger. If an all-custom-events trigger of the same kind is
		/// already listed, it shows TriggerExistsDialog modally and adds nothing.
		/// </summary>
		private void AddCustomMonitorEventToTriggerCollection(int customID, TriggerKinds triggerKind, ObservableCollection<TriggerItem> TriggersCollection)
		{
			// The probe item with blank names exists only for this Contains test, so whether it
			// matches depends on how TriggerItem defines equality.
			if (TriggersCollection.Contains(new TriggerItem("", "", MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, triggerKind, TriggersCollection)))
			{
				var RedundantTriggerDialog = new TriggerExistsDialog(triggerKind, "Custom Events: All")
				{
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
					Owner = MainWindow.currentWindow
				};
				RedundantTriggerDialog.ShowDialog();
				return;
			}

			// This instance serves only the Contains test; a fresh one with the same values is
			// added.
			CustomTriggerItem CustomEventTrigger = new CustomTriggerItem(customID, triggerKind, TriggersCollection);
			if (!TriggersCollection.Contains(CustomEventTrigger))
			{
				TriggersCollection.Add(new CustomTriggerItem(customID, triggerKind, TriggersCollection));
			}
		}

		#endregion

		#region CheckboxEvents

		/// <summary>
		/// Enables every member of a collapsed group, one subsystem call each, and hides the
		/// warnings on matching triggers. Nothing happens when the monitor is disabled, during a
		/// refresh, when the lock is busy, or when the group is expanded.
		/// </summary>
		private void CheckboxTreeGroup_Checked(object sender, RoutedEventArgs e)
		{
			// do not try to enable events when the monitor is disabled, or while the event states are being refreshed
			if (MainWindow.MonitorSubsystem.State == MonitorState.Disabled || DisableCommitActions) return;

			// The try block is the body of this if, so Monitor.Exit in finally runs only when
			// TryEnter succeeded. A busy lock silently skips the whole handler.
			if (Monitor.TryEnter(DisableEventCommitsLock))
			try
			{
				if (e != null && e.Source != null)
				{
					TreeGroup SourceCheckbox = (e.Source as CheckBox)?.DataContext as TreeGroup;
					if (SourceCheckbox != null)
					{
						// This handler makes no subsystem call for an expanded group.
						if (SourceCheckbox.IsExpanded == false)
						{
							foreach (TreeMonitoringEvent EventData in SourceCheckbox.Members)
							{
								// Every member is enabled, including TreeNonTriggerEvent members.
								// Every call on this page passes false as the second argument.
								MainWindow.MonitorSubsystem.EnableMonitorEvents(EventData.MonitorEventKind, false);

								if (StartMonitorEventTriggers.Count > 0)
								{
									// FirstOrDefault updates at most one trigger per list for this
									// kind.
									TriggerItem MatchingTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
									if (MatchingTrigger != null)
									{
										MatchingTrigger.ShowWarning = Visibility.Hidden;
									}
								}

								if (StopMonitorEventTriggers.Count > 0)
								{
									TriggerItem MatchingTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
									if (MatchingTrigger != null)
									{
										MatchingTrigger.ShowWarning = Visibility.Hidden;
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(DisableEventCommitsLock);
			}
		}

		/// <summary>
		/// Counterpart of CheckboxTreeGroup_Checked. It disables each member of a collapsed group
		/// and shows warnings on the matching triggers, which now refer to events that are not
		/// being recorded.
		/// </summary>
		private void CheckboxTreeGroup_Unchecked(object sender, RoutedEventArgs e)
		{
			// do not try to disable events when the monitor is disabled, or while the event states are being refreshed
			if (MainWindow.MonitorSubsystem.State == MonitorState.Disabled || DisableCommitActions) return;

			if (Monitor.TryEnter(DisableEventCommitsLock))
			try
			{
				if (e != null && e.Source != null)
				{
					TreeGroup SourceCheckbox = (e.Source as CheckBox)?.DataContext as TreeGroup;
					if (SourceCheckbox != null)
					{
						if (SourceCheckbox.IsExpanded == false)
						{
							foreach (TreeMonitoringEvent EventData in SourceCheckbox.Members)
							{
								MainWindow.MonitorSubsystem.DisableMonitorEvents(EventData.MonitorEventKind, false);

								if (StartMonitorEventTriggers.Count > 0)
								{
									TriggerItem MatchingTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
									if (MatchingTrigger != null)
									{
										MatchingTrigger.ShowWarning = Visibility.Visible;
									}
								}

								if (StopMonitorEventTriggers.Count > 0)
								{
									TriggerItem MatchingTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
									if (MatchingTrigger != null)
									{
										MatchingTrigger.ShowWarning = Visibility.Visible;
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(DisableEventCommitsLock);
			}
		}

		/// <summary>
		/// Enables one event and hides the warnings on its triggers. Unlike the group handlers, it
		/// does not test the monitor state, and it checks DisableCommitActions only after taking
		/// the lock.
		/// </summary>
		private void CheckboxMonitorEvent_Checked(object sender, RoutedEventArgs e)
		{
			if (Monitor.TryEnter(DisableEventCommitsLock))
			try
			{
				// Monitor is reentrant, so if a refresh on the same thread already holds the lock,
				// TryEnter still succeeds; the flag is then what stops the handler.
				if (!DisableCommitActions && e != null && e.Source != null)
				{
					var SourceCheckbox = e.Source as CheckBox;
					TreeMonitoringEvent EventData = SourceCheckbox?.DataContext as TreeMonitoringEvent;
					if (EventData != null)
					{
						MainWindow.MonitorSubsystem.EnableMonitorEvents(EventData.MonitorEventKind, false);

						if (StartMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Hidden;
							}
						}

						if (StopMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Hidden;
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(DisableEventCommitsLock);
			}
		}

		/// <summary>
		/// Disables one event and shows the warnings on its triggers, with the same lock and flag
		/// rules as the Checked handler.
		/// </summary>
		private void CheckboxMonitorEvent_Unchecked(object sender, RoutedEventArgs e)
		{
			if (Monitor.TryEnter(DisableEventCommitsLock))
			try
			{
				if (!DisableCommitActions && e != null && e.Source != null)
				{
					var SourceCheckbox = e.Source as CheckBox;
					TreeMonitoringEvent EventData = SourceCheckbox?.DataContext as TreeMonitoringEvent;
					if (EventData != null)
					{
						MainWindow.MonitorSubsystem.DisableMonitorEvents(EventData.MonitorEventKind, false);

						if (StartMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Visible;
							}
						}

						if (StopMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.MonitorEventKind);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Visible;
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(DisableEventCommitsLock);
			}
		}

		/// <summary>
		/// Enables the custom event kind held by the group in CustomEvent when the Custom Events
		/// checkbox is checked. Triggers are matched by their Trigger value, the same way as for
		/// other events.
		/// </summary>
		private void CustomEventCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (MainWindow.MonitorSubsystem.State == MonitorState.Disabled || DisableCommitActions) return;

			if (Monitor.TryEnter(DisableEventCommitsLock))
			try
			{
				if (e != null && e.Source != null)
				{
					var SourceCheckbox = e.Source as CheckBox;
					CustomEventTreeGroup EventData = SourceCheckbox?.DataContext as CustomEventTreeGroup;
					if (EventData != null)
					{
						MainWindow.MonitorSubsystem.EnableMonitorEvents(EventData.CustomEvent, false);

						if (StartMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.CustomEvent);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Hidden;
							}
						}

						if (StopMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.CustomEvent);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Hidden;
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(DisableEventCommitsLock);
			}
		}

		/// <summary>
		/// Disables the group's custom event kind and shows warnings on triggers of that kind.
		/// </summary>
		private void CustomEventCheckBox_UnChecked(object sender, RoutedEventArgs e)
		{
			if (MainWindow.MonitorSubsystem.State == MonitorState.Disabled || DisableCommitActions) return;

			if (Monitor.TryEnter(DisableEventCommitsLock))
			try
			{
				if (e != null && e.Source != null)
				{
					var SourceCheckbox = e.Source as CheckBox;
					CustomEventTreeGroup EventData = SourceCheckbox?.DataContext as CustomEventTreeGroup;
					if (EventData != null)
					{
						MainWindow.MonitorSubsystem.DisableMonitorEvents(EventData.CustomEvent, false);

						if (StartMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StartMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.CustomEvent);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Visible;
							}
						}

						if (StopMonitorEventTriggers.Count > 0)
						{
							TriggerItem MatchingTrigger = StopMonitorEventTriggers.FirstOrDefault(x => x.Trigger == EventData.CustomEvent);
							if (MatchingTrigger != null)
							{
								MatchingTrigger.ShowWarning = Visibility.Visible;
							}
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(DisableEventCommitsLock);
			}
		}

		#endregion

		#region DeleteAll

		/// <summary>
		/// Opens DeleteAllDialog for the start list. The dialog's horizontal centre sits at the
		/// link's left edge and its top 20 units below the link's top. Example: a link at screen
		/// (800, 400) and a dialog 300 wide give Left 650 and Top 420.
		/// </summary>
		private void RedHyperlinkDeleteAllStartTriggers_MouseUp(object sender, MouseButtonEventArgs e)
		{
			Window DeleteAllDialog = new DeleteAllDialog(TriggerKinds.RTX64_TRIGGER_START, StartMonitorEventTriggers);
			Point ScreenPoint = RedHyperlinkDeleteAllStartTriggers.PointToScreen(new Point(0, 0));
			ScreenPoint.Offset(-DeleteAllDialog.Width / 2, 20);
			DeleteAllDialog.Top = ScreenPoint.Y;
			DeleteAllDialog.Left = ScreenPoint.X;
			DeleteAllDialog.Owner = MainWindow.currentWindow;
			DeleteAllDialog.ShowDialog();
		}

		/// <summary>
		/// Same placement as the start list's dialog, for the stop list.
		/// </summary>
		private void RedHyperlinkDeleteAllStopTriggers_MouseUp(object sender, MouseButtonEventArgs e)
		{
			Window DeleteAllDialog = new DeleteAllDialog(TriggerKinds.RTX64_TRIGGER_STOP, StopMonitorEventTriggers);
			Point ScreenPoint = RedHyperlinkDeleteAllStopTriggers.PointToScreen(new Point(0, 0));
			ScreenPoint.Offset(-DeleteAllDialog.Width / 2, 20);
			DeleteAllDialog.Top = ScreenPoint.Y;
			DeleteAllDialog.Left = ScreenPoint.X;
			DeleteAllDialog.Owner = MainWindow.currentWindow;
			DeleteAllDialog.ShowDialog();
		}

		#endregion

		#region CommitCmds

		/// <summary>
		/// Routed commands for the Set buttons. Each has a CanExecute and an Executed handler
		/// below, and both pass the trigger kind and its list to shared helpers.
		/// </summary>
		public static readonly RoutedUICommand SetStartTriggersCmd = new RoutedUICommand("SetStartTriggers", "SetStartTriggersCmd", typeof(EventsAndTriggers));
		public static readonly RoutedUICommand SetStopTriggersCmd = new RoutedUICommand("SetStopTriggers", "SetStopTriggersCmd", typeof(EventsAndTriggers));

		private void SetStartTriggersCmd_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// HandleListBoxTriggerDrop forces WPF to re-query this after each drop, so the button
			// follows list edits.
			e.CanExecute = this.CanExecuteSetTriggers(TriggerKinds.RTX64_TRIGGER_START, this.StartMonitorEventTriggers);
		}

		private void SetStartTriggersCmd_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.ExecuteSetTriggers(TriggerKinds.RTX64_TRIGGER_START, this.StartMonitorEventTriggers);
		}

		private void SetStopTriggersCmd_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.CanExecuteSetTriggers(TriggerKinds.RTX64_TRIGGER_STOP, this.StopMonitorEventTriggers);
		}

		private void SetStopTriggersCmd_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.ExecuteSetTriggers(TriggerKinds.RTX64_TRIGGER_STOP, this.StopMonitorEventTriggers);
		}

		/// <summary>
		/// Caches the subsystem's committed triggers. With the monitor disabled both arrays become
		/// empty, which makes SyncTriggersWithEventCollection return early and the length checks
		/// elsewhere fail.
		/// </summary>
		internal void GetTriggersFromSubsystem()
		{
			lock (DisableEventCommitsLock)
			{
				if (MainWindow.MonitorSubsystem.State != RennoLix.RTX64.Monitor.Subsystem.MonitorState.Disabled)
				{
					CommittedTriggers = MainWindow.MonitorSubsystem.GetTriggers();
					CommittedCustomTriggers = MainWindow.MonitorSubsystem.GetTriggersForCustomEvents();
				}
				else
				{
					CommittedTriggers = new TriggerKinds[0];
					CommittedCustomTriggers = new TriggerKinds[0];
				}
			}
		}

		/// <summary>
		/// Allows a Set only when the subsystem can accept one and the list differs from what is
		/// committed.
		/// </summary>
		private bool CanExecuteSetTriggers(TriggerKinds triggerkind, ObservableCollection<TriggerItem> triggerCollection)
		{
			// can execute trigger actions only when the subsystem is started or the monitor is enabled
			if ((MainWindow.ControlSubsystem.State != RennoLix.RTX64.Control.SubsystemState.STARTED) &&
				(MainWindow.MonitorSubsystem.State != RennoLix.RTX64.Monitor.Subsystem.MonitorState.Enabled))
			{
				// Returns false only when both conditions hold: the control subsystem is not
				// started and the monitor is not enabled.
				return false;
			}

			// cannot change the start triggers while recording events
			if ((triggerkind == TriggerKinds.RTX64_TRIGGER_START) &&
				(MainWindow.MonitorSubsystem.State == RennoLix.RTX64.Monitor.Subsystem.MonitorState.Started))
			{
				// Stop triggers can still be changed while recording.
				return false;
			}

			// only execute if the triggerts are udpated (this also checks for changes made to how custom events are processed)
			return this.AreTriggersOutOfSync(triggerkind, triggerCollection) || this.AreCustomTriggersOutOfSync(triggerkind, triggerCollection);
		}

		/// <summary>
		/// Writes one list, start or stop, to the subsystem without changing the other kind. It
		/// reads fresh flags, resets the subsystem's triggers, clears this kind's bit in every
		/// entry, sets it again for each listed item, and writes both arrays back. A busy lock
		/// makes the call do nothing.
		/// </summary>
		internal void ExecuteSetTriggers(TriggerKinds triggerkind, ObservableCollection<TriggerItem> triggerCollection)
		{
			if (Monitor.TryEnter(DisableEventCommitsLock))
			{
				try
				{
					bool TriggersSetForCustomEvents = false;

					// Read again rather than taken from the cache, so the other kind's bits are
					// kept as the subsystem currently holds them.
					TriggerKinds[] UpdatedTriggers = MainWindow.MonitorSubsystem.GetTriggers();
					TriggerKinds[] UpdatedCustomEventTriggers = MainWindow.MonitorSubsystem.GetTriggersForCustomEvents();

					// Reset before writing; SetTriggers and SetTriggersForCustomEvents below then
					// write the full arrays.
					MainWindow.MonitorSubsystem.ResetAllTriggers();
					MainWindow.MonitorSubsystem.ResetTriggersForCustomEvents(UpdatedCustomEventTriggers);

					// reset all triggers of this type
					for (int i = 0; i < UpdatedTriggers.Length; i++)
					{
						// Clears only this kind. Example: an entry holding START|STOP becomes
						// START when triggerkind is STOP.
						UpdatedTriggers[i] &= ~triggerkind;
					}

					// reset all custom event triggers of this type
					for (int i = 0; i < UpdatedCustomEventTriggers.Length; i++)
					{
						UpdatedCustomEventTriggers[i] &= ~triggerkind;
					}

					// add all the specified triggers
					foreach (TriggerItem trigger in triggerCollection)
					{
						CustomTriggerItem CustomTrigger = trigger as CustomTriggerItem;
						if (CustomTrigger != null)
						{
							// Set for any custom item, even one skipped or cancelled below, so the
							// custom group's marker for this kind becomes visible.
							TriggersSetForCustomEvents = true;
							// IDs above the cached custom array's length are skipped. An ID of -1
							// passes this test and goes on to the prompt.
							if (CustomTrigger.CustomTriggerID > CommittedCustomTriggers.Length)
							{
								continue;
							}

							// obtain the custom id for the trigger
							while (CustomTrigger.CustomTriggerID == -1)
							{
								// Prompts until the item gets an ID or the user cancels.
								// CustomTriggerIdString is set from the dialog's answer, and the
								// loop ends once CustomTriggerID is no longer -1.
								var WindowDialog = new NeedIDDialog(CustomTrigger.ParentListViewCollection, CustomTrigger.TriggerKind)
								{
									WindowStartupLocation = WindowStartupLocation.CenterOwner,
									Owner = MainWindow.currentWindow
								};
								WindowDialog.ShowDialog();

								// User cancelled
								if (WindowDialog.UserAnswerAsInt == -1)
								{
									break;
								}
								CustomTrigger.CustomTriggerIdString = WindowDialog.UserAnswer;
							}

							// set the trigger if valid
							if (CustomTrigger.CustomTriggerID != -1)
							{
								UpdatedCustomEventTriggers[CustomTrigger.CustomTriggerID] |= triggerkind;
							}
						}
						else if ((int)trigger.Trigger <= CommittedTriggers.Length)
						{
							UpdatedTriggers[(int)trigger.Trigger] |= triggerkind;

							// An all-custom-events trigger sets this kind on every custom ID.
							if (trigger.Trigger == MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM)
							{
								for (int i = 0; i < UpdatedCustomEventTriggers.Length; i++)
								{
									TriggersSetForCustomEvents = true;
									UpdatedCustomEventTriggers[i] |= triggerkind;
								}
							}
						}
					}

					// Both arrays are written in full. The tree markers for this kind are then
					// redrawn from the array just written.
					MainWindow.MonitorSubsystem.SetTriggers(UpdatedTriggers);
					MainWindow.MonitorSubsystem.SetTriggersForCustomEvents(UpdatedCustomEventTriggers);
					SyncTriggersWithEventCollection(triggerkind, UpdatedTriggers);

					// Only the first CustomEventTreeGroup is visited. Its marker for this kind is
					// shown when any custom trigger was processed and collapsed otherwise.
					foreach (var EventCategory in MonitorEventCatagories)
					{
						CustomEventTreeGroup CustomEventTreeGroup = EventCategory as CustomEventTreeGroup;
						if (CustomEventTreeGroup != null)
						{
							if (TriggersSetForCustomEvents)
							{
								if (triggerkind == TriggerKinds.RTX64_TRIGGER_START)
								{
									CustomEventTreeGroup.ShowAsStartTrigger = Visibility.Visible;
								}
								if (triggerkind == TriggerKinds.RTX64_TRIGGER_STOP)
								{
									CustomEventTreeGroup.ShowAsStopTrigger = Visibility.Visible;
								}
								break;
							}
							else
							{
								if (triggerkind == TriggerKinds.RTX64_TRIGGER_START)
								{
									CustomEventTreeGroup.ShowAsStartTrigger = Visibility.Collapsed;
								}
								if (triggerkind == TriggerKinds.RTX64_TRIGGER_STOP)
								{
									CustomEventTreeGroup.ShowAsStopTrigger = Visibility.Collapsed;
								}
								break;
							}
						}
					}
				}
				finally
				{
					// Reloaded while the lock is still held, so the cached arrays show what the
					// subsystem now holds before other handlers compare against them. This also
					// runs if a call above throws.
					GetTriggersFromSubsystem();
					Monitor.Exit(DisableEventCommitsLock);
				}
			}
		}

		// Returns true if a trigger exists TriggersCollection but is not monitored by the RTX64 subsystem.
		private bool AreTriggersOutOfSync(TriggerKinds triggerKind, ObservableCollection<TriggerItem> TriggerCollection)
		{
			// A null list is treated as in sync.
			if (TriggerCollection == null) { return false; }
			// Counts committed entries holding this kind and compares that number with the
			// non-custom items in the list. When the counts are equal, each item's entry must also
			// hold the bit. Example: three committed start triggers and three listed items, one of
			// which is not committed, returns true in the last loop.
			int ExistingTriggerCount = 0;
			// This includes the all-custom-events TriggerItem, which matches a committed bit on
			// the MF_EVENT_KIND_CUSTOM entry. The query runs again on each Count() call.
			var Triggers = TriggerCollection.Where(x => !(x is CustomTriggerItem));

			foreach (TriggerKinds ExistingTriggerKind in CommittedTriggers)
			{
				if ((ExistingTriggerKind & triggerKind) == triggerKind)
				{
					ExistingTriggerCount++;
				}
			}

			// No committed and no listed triggers means there is nothing to set.
			if (ExistingTriggerCount == 0 && Triggers.Count() == 0)
			{
				return false;
			}

			if (ExistingTriggerCount != Triggers.Count())
			{
				return true;
			}

			foreach (var trigger in Triggers)
			{
				if ((int)trigger.Trigger <= CommittedTriggers.Length && (CommittedTriggers[(int)trigger.Trigger] & triggerKind) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Redraws the start and stop markers on all non-custom tree members. First the markers of
		/// the requested kinds are collapsed. Then every member whose committed entry holds any
		/// requested bit shows a marker for each bit that entry holds. The parameter hides the
		/// property of the same name.
		/// </summary>
		private void SyncTriggersWithEventCollection(TriggerKinds triggerKind, TriggerKinds[] CommittedTriggers)
		{
			foreach (var EventCategory in MonitorEventCatagories)
			{
				if (EventCategory is CustomEventTreeGroup) continue;
				foreach (var MonitoringEvent in EventCategory.Members)
				{
					if ((triggerKind & TriggerKinds.RTX64_TRIGGER_START) == TriggerKinds.RTX64_TRIGGER_START)
					{
						MonitoringEvent.ShowAsStartTrigger = Visibility.Collapsed;
					}

					if ((triggerKind & TriggerKinds.RTX64_TRIGGER_STOP) == TriggerKinds.RTX64_TRIGGER_STOP)
					{
						MonitoringEvent.ShowAsStopTrigger = Visibility.Collapsed;
					}
				}
			}

			// An empty array, as when the monitor is disabled, leaves the markers collapsed.
			if (CommittedTriggers.Length == 0) return;

			foreach (var EventCategory in MonitorEventCatagories)
			{
				if (EventCategory is CustomEventTreeGroup) continue;
				foreach (var MonitoringEvent in EventCategory.Members)
				{
					// Indexed by the member's kind, so the array needs an entry for every kind in
					// the tree.
					if ((CommittedTriggers[(int)MonitoringEvent.MonitorEventKind] & triggerKind) != 0)
					{
						// Markers follow the entry's bits, not triggerKind. With triggerKind STOP
						// and an entry holding START|STOP, the start marker, which was not
						// collapsed above, is set visible again.
						if ((TriggerKinds.RTX64_TRIGGER_START & CommittedTriggers[(int)MonitoringEvent.MonitorEventKind]) == TriggerKinds.RTX64_TRIGGER_START)
						{
							MonitoringEvent.ShowAsStartTrigger = Visibility.Visible;
						}

						if ((TriggerKinds.RTX64_TRIGGER_STOP & CommittedTriggers[(int)MonitoringEvent.MonitorEventKind]) == TriggerKinds.RTX64_TRIGGER_STOP)
						{
							MonitoringEvent.ShowAsStopTrigger = Visibility.Visible;
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether the custom-event part of a list differs from CommittedCustomTriggers.
		/// </summary>
		private bool AreCustomTriggersOutOfSync(TriggerKinds triggerKind, ObservableCollection<TriggerItem> TriggerCollection)
		{
			if (TriggerCollection == null) { return false; }
			int ExistingTriggerCount = 0;
			var Triggers = TriggerCollection.Where(x => (x is CustomTriggerItem));
			// The first item of kind MF_EVENT_KIND_CUSTOM. When it is a plain TriggerItem, it
			// stands for all custom events.
			var GlobalCustomEventTrigger = TriggerCollection.FirstOrDefault(x => x.Trigger == MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM);

			// With an all-custom trigger listed, the list is in sync only if every committed
			// custom ID holds this kind; one missing bit means a Set is needed. An empty committed
			// array gives false.
			if (GlobalCustomEventTrigger != null && !(GlobalCustomEventTrigger is CustomTriggerItem))
			{
				foreach (var committedCustomTrigger in CommittedCustomTriggers)
				{
					if ((committedCustomTrigger & triggerKind) == 0)
					{
						return true;
					}
				}
				return false;
			}
	
			// Otherwise the code compares the number of committed IDs holding this kind with the
			// number of listed CustomTriggerItems, then checks each item.
			foreach (TriggerKinds ExistingTriggerKind in CommittedCustomTriggers)
			{
				if ((ExistingTriggerKind & triggerKind) == triggerKind)
				{
					ExistingTriggerCount++;
				}
			}

			if (ExistingTriggerCount == 0 && Triggers.Count() == 0)
			{
				return false;
			}

			if (ExistingTriggerCount != Triggers.Count())
			{
				return true;
			}

			foreach (CustomTriggerItem trigger in Triggers)
			{
				// An item without an ID always counts as out of sync. This keeps Set enabled so
				// ExecuteSetTriggers can prompt for the ID. The -1 test comes first, so -1 is
				// never used as an index.
				if (trigger.CustomTriggerID == -1 || (CommittedCustomTriggers[trigger.CustomTriggerID] & triggerKind) == 0)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		// all methods for drag drop
		#region DragDrop

		private void DragDrop_MouseDown_DataItem(object sender, MouseButtonEventArgs e)
		{
			// Starts a drag from a tree member, with the member object itself as the data; the
			// drop handler looks the payload up by type. The custom starter is tested first
			// because it is also a TreeMonitoringEvent.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				FrameworkElement FrameWorkElement = e.Source as FrameworkElement;
				if (FrameWorkElement == null) return;

				var Customtrigger = FrameWorkElement.DataContext as TreeMonitoringCustomEvent;
				if (Customtrigger != null)
				{
					DataObject DragData = new DataObject(Customtrigger);
					// DoDragDrop blocks until the drop finishes, so this return follows the
					// completed drag.
					DragDrop.DoDragDrop(TreeViewMonitorEvents, DragData, DragDropEffects.Move);
					return;
				}

				// trigger doing the drag
				var trigger = FrameWorkElement.DataContext as TreeMonitoringEvent;
				// TreeNonTriggerEvent members are dragged too; the drop handler refuses them.
				if (trigger != null)
				{
					// Create an object to carry the data.
					DataObject DragData = new DataObject(trigger);

					// Start the drag operation.
					DragDrop.DoDragDrop(TreeViewMonitorEvents, DragData, DragDropEffects.Move);
				}
			}
		}

		/// <summary>
		/// Starts a drag of a whole group. Both a CustomEventTreeGroup and a plain group are passed
		/// as themselves; HandleListBoxTriggerDrop checks for the custom type before the base type.
		/// </summary>
		private void CheckboxTreeGroup_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				FrameworkElement FrameWorkElement = e.Source as FrameworkElement;
				if (FrameWorkElement == null) return;

				TreeGroup group = FrameWorkElement.DataContext as TreeGroup;
				CustomEventTreeGroup customGroup = group as CustomEventTreeGroup;

				if (customGroup != null)
				{
					DataObject customGroupData = new DataObject(customGroup);
					DragDrop.DoDragDrop(TreeViewMonitorEvents, customGroupData, DragDropEffects.Move);
				}
				else
				{
					// Create an object to carry the data.
					DataObject dataObject = new DataObject(group);

					// Start the drag operation.
					DragDrop.DoDragDrop(TreeViewMonitorEvents, dataObject, DragDropEffects.Move);
				}
			}
		}

		private void ListBoxStartTrigger_Drop(object sender, DragEventArgs e)
		{
			// The start and stop list drops share one handler, which differs only in the kind and
			// list passed.
			HandleListBoxTriggerDrop(e, TriggerKinds.RTX64_TRIGGER_START, StartMonitorEventTriggers);
		}

		private void ListBoxStopTrigger_Drop(object sender, DragEventArgs e)
		{
			HandleListBoxTriggerDrop(e, TriggerKinds.RTX64_TRIGGER_STOP, StopMonitorEventTriggers);
		}

		/// <summary>
		/// Adds whatever was dropped to the given list. Payload types are tried from most to least
		/// specific. Non-trigger events are refused. A single event adds one trigger. The custom
		/// starter adds a custom trigger waiting for an ID. The custom group adds an
		/// all-custom-events trigger. Any other group adds each member that can be a trigger.
		/// </summary>
		private void HandleListBoxTriggerDrop(DragEventArgs e, TriggerKinds triggerKind, ObservableCollection<TriggerItem> triggerCollection)
		{
			try
			{
				// Non-trigger event? do not add
				TreeNonTriggerEvent NonTriggerData = e.Data.GetData(typeof(TreeNonTriggerEvent)) as TreeNonTriggerEvent;
				if (NonTriggerData != null)
				{
					return;
				}

				// add as normal trigger event
				TreeMonitoringEvent EventData = e.Data.GetData(typeof(TreeMonitoringEvent)) as TreeMonitoringEvent;
				if (EventData != null)
				{
					AddMonitorEventToTriggerCollection(EventData.MonitorEventKind, triggerKind, triggerCollection);
					return;
				}

				// add as custom event starter
				TreeMonitoringCustomEvent CustomEventStarter = e.Data.GetData(typeof(TreeMonitoringCustomEvent)) as TreeMonitoringCustomEvent;
				if (CustomEventStarter != null)
				{
					AddCustomMonitorEventToTriggerCollection(triggerKind, triggerCollection);
					return;
				}

				// add as custom event
				CustomEventTreeGroup CustomEventTreeGroup = e.Data.GetData(typeof(CustomEventTreeGroup)) as CustomEventTreeGroup;
				TreeGroup HeaderData;
				if (CustomEventTreeGroup != null)
				{
					// if any custom event triggers exist in the collection, use the enhanced customevent addition process
					if (triggerCollection.FirstOrDefault(x => x is CustomTriggerItem) != null)
					{
						ReplaceCustomEventsDialog ReplaceTrigersDialog = new ReplaceCustomEventsDialog(triggerKind, triggerCollection);
						// The dialog's horizontal centre sits on the pointer and its top 20 units
						// below it, the same offsets as the delete-all dialogs. No Owner is set on
						// this dialog.
						Point clickPoint = GetMousePos();
						clickPoint.Offset(-ReplaceTrigersDialog.Width / 2, 20);
						ReplaceTrigersDialog.Top = clickPoint.Y;
						ReplaceTrigersDialog.Left = clickPoint.X;
						ReplaceTrigersDialog.ShowDialog();
					}
					else
					{
						AddMonitorEventToTriggerCollection(CustomEventTreeGroup.CustomEvent, triggerKind, triggerCollection);
					}
					return;
				}

				// add all events for given subystem.
				HeaderData = e.Data.GetData(typeof(TreeGroup)) as TreeGroup;
				if (HeaderData != null)
				{
					// Each member goes through AddMonitorEventToTriggerCollection, so members
					// already listed are skipped and unchecked ones get a warning.
					foreach (var Event in HeaderData.Members)
					{
						// no non trigger events
						if (Event as TreeNonTriggerEvent != null) continue;

						AddMonitorEventToTriggerCollection(Event.MonitorEventKind, triggerKind, triggerCollection);
					}
					return;
				}
			}
			finally
			{
				// Runs on every path, including the early returns, so WPF re-evaluates the Set
				// commands' CanExecute against the edited list.
				CommandManager.InvalidateRequerySuggested();
			}
		}

		/// <summary>
		/// Returns the cursor's screen position from Windows Forms as a WPF Point, with no unit
		/// conversion.
		/// </summary>
		private Point GetMousePos()
		{
			System.Drawing.Point p = System.Windows.Forms.Control.MousePosition;
			return new Point(p.X, p.Y);
		}

		#endregion

		#region search

		/// <summary>
		/// Filters the tree by the search text, ignoring case. An empty box restores the full tree,
		/// its parent links and the group check states, and collapses it. Any other text shows a
		/// filtered list of groups, fully expanded. MonitorEventCatagories itself is never changed.
		/// </summary>
		private void SearchTreeView_TextChanged(object sender, TextChangedEventArgs e)
		{
			// ToLower is applied to both sides of every comparison below, giving a substring match
			// that ignores case.
			string filter = SearchTreeView.Text.ToString().ToLower();
			if (String.IsNullOrEmpty(filter))
			{
				// reset collection with all possible events
				foreach (TreeGroup currentMonitoringEventGroup in MonitorEventCatagories)
				{
					// Group state is rebuilt from its members: checked and unchecked members
					// together give null (partial), only checked give true, only unchecked give
					// false.
					bool checkedEvents = false;
					bool uncheckedEvents = false;

					foreach (TreeMonitoringEvent monitorEvent in currentMonitoringEventGroup.Members)
					{
						if (TreeItemHelper.GetIsChecked(monitorEvent) == true) checkedEvents = true;
						if (TreeItemHelper.GetIsChecked(monitorEvent) == false) uncheckedEvents = true;

						// Restore the member's parent group
						monitorEvent.SetValue(TreeItemHelper.ParentProperty, currentMonitoringEventGroup);
					}

					if (checkedEvents && uncheckedEvents) TreeItemHelper.SetIsChecked(currentMonitoringEventGroup, null);
					else if (checkedEvents) TreeItemHelper.SetIsChecked(currentMonitoringEventGroup, true);
					else if (uncheckedEvents) TreeItemHelper.SetIsChecked(currentMonitoringEventGroup, false);
				}
				// Restores the full collection as the tree's source and collapses every group.
				TreeViewMonitorEvents.ItemsSource = MonitorEventCatagories;
				ExpandTreeView(TreeViewMonitorEvents, false);
				return;
			}

			// filter collection down to only monitor events that match filter
			var FilteredList = MonitorEventCatagories.Where(x => x.Name.ToLower().Contains(filter) || x.Members.Any(p => p.Name.ToLower().Contains(filter))).ToList();
			for (int i = 0; i < FilteredList.Count(); i++)
			{
				// A group matched by name keeps its original object and all its members. Any other
				// group is replaced by a new TreeGroup holding only the matching members, which
				// shares the same member objects.
				if (!FilteredList[i].Name.ToLower().Contains(filter))
				{
					FilteredList[i] = new TreeGroup
					{
						Name = FilteredList[i].Name,
						Members = FilteredList[i].Members.Where(x => x.Name.ToLower().Contains(filter)).ToList()
					};
				}

				// Re-assign the treeview header to any member events
				foreach (TreeMonitoringEvent monitorEvent in FilteredList[i].Members)
				{
					// Members now point at the displayed group; clearing the filter points them
					// back to their original group.
					monitorEvent.SetValue(TreeItemHelper.ParentProperty, FilteredList[i]);
				}
			}

			// Recalculate checked statuses
			foreach (TreeGroup currentMonitoringEventGroup in FilteredList)
			{
				// A group with both checked and unchecked members shows null, and one with only
				// checked members shows true. A group with no checked member keeps its current
				// state.
				if (currentMonitoringEventGroup.Members.Count > 0)
				{
					var numEnabledEventsInFilteredList = currentMonitoringEventGroup.Members.Where(x => (bool?)x.GetValue(TreeItemHelper.IsCheckedProperty) == true).Count();
					var numDisabledEventsInFilteredList = currentMonitoringEventGroup.Members.Where(x => (bool?)x.GetValue(TreeItemHelper.IsCheckedProperty) == false).Count();

					if (numEnabledEventsInFilteredList > 0 && numDisabledEventsInFilteredList > 0)
					{
						currentMonitoringEventGroup.SetValue(TreeItemHelper.IsCheckedProperty, null);
					}
					else if (numEnabledEventsInFilteredList > 0)
					{
						currentMonitoringEventGroup.SetValue(TreeItemHelper.IsCheckedProperty, true);
					}
				}
			}

			// update user interface with filtered collection
			TreeViewMonitorEvents.ItemsSource = FilteredList;
			// Expands only items whose containers already exist; see ExpandTreeView.
			ExpandTreeView(TreeViewMonitorEvents, true);
		}

		/// <summary>
		/// Sets IsExpanded recursively on generated TreeViewItems. It returns at the first item
		/// that has no container, so that item's later siblings at the same level are left
		/// unchanged.
		/// </summary>
		private static void ExpandTreeView(ItemsControl control, bool expand)
		{
			foreach (object item in control.Items)
			{
				TreeViewItem treeItem = (TreeViewItem)control.ItemContainerGenerator.ContainerFromItem(item);
				if (treeItem == null) return;
				treeItem.IsExpanded = expand;
				ExpandTreeView(treeItem, expand);
			}
		}

		#endregion

		/// <summary>
		/// Sets the checked state on each group only; this handler makes no subsystem call itself.
		/// </summary>
		private void RedHyperlinkSelectAll_MouseUp(object sender, MouseButtonEventArgs e)
		{
			foreach (TreeGroup EventGroup in this.MonitorEventCatagories)
			{
				TreeItemHelper.SetIsChecked(EventGroup, true);
			}
		}

		/// <summary>
		/// Same as select-all, but sets every group unchecked.
		/// </summary>
		private void RedHyperlinkDeselectAll_MouseUp(object sender, MouseButtonEventArgs e)
		{
			foreach (TreeGroup EventGroup in this.MonitorEventCatagories)
			{
				TreeItemHelper.SetIsChecked(EventGroup, false);
			}
		}

		/// <summary>
		/// Disables the start trigger list while the monitor is recording, matching
		/// CanExecuteSetTriggers, which refuses start changes in that state. The check runs only
		/// when the list loads.
		/// </summary>
		private void ListViewStartTrigger_Loaded(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.ListView SourceList = e.Source as System.Windows.Controls.ListView;
			if (SourceList != null && MainWindow.MonitorSubsystem.State == MonitorState.Started)
			{
				SourceList.IsEnabled = false;
			}
		}

		#endregion
	}
}
