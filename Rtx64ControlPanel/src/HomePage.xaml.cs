/*
 * Backs a control-panel home page that shows installed and licensed features, the processor split,
 * and the status of the subsystem, its NAL and TCP/IP components, memory mode, monitoring and
 * remote debugging. The page is its own DataContext, so its string properties raise
 * PropertyChanged to feed the XAML bindings. The Update methods read the control objects reached
 * through RoutedCommands and write those properties, either on the Dispatcher or inside Task.Run.
 * On load the page fills a static license cache, subscribes a static transition handler and runs
 * every update at once, rebuilding the installed-software grid in code. The Starting/Stopping
 * texts depend on remembered last settled states, so the order in which refreshes run changes what
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RennoLix.RTX64.Config;
using static RennoLix.RTX64.Config.Product;
using RennoLix.RTX64.Control;
using static RennoLix.RTX64.Monitor.Subsystem;
using RennoLix.RTX64.Utility;
using System.IO;
using System.Runtime.CompilerServices;

namespace Rtx64ControlPanel
{
	public partial class HomePage : Page, INotifyPropertyChanged
	{
		#region Dictionaries

		/// <summary>
		/// Maps the RtProcessors option of a runtime license to an edition name;
		/// UpdateInstalledSoftwareCollection falls back to "Custom" when the value has no entry
		/// here.
		/// </summary>
		private static readonly Dictionary<int, string> _cpuDict = new Dictionary<int, string>
		{
			{ 1, "Solo"},
			{ 2, "Entry"},
			{ 3, "Basic"},
			{ 7, "Professional"},
			{ 15, "Premium"},
			{ 63, "Ultimate"}
		};

		/// <summary>
		/// Display names for features older than version 4; for version 4 and above the name comes
		/// from IsFeatureInstalledEx instead.
		/// </summary>
		private static readonly Dictionary<string, string> RtxProductFeatureNameDict = new Dictionary<string, string>()
		{
			{ LicenseInfo.FeatureRuntime, "RTX64 Subsystem"},
			{ LicenseInfo.FeatureTCPIP, "RTX64 TCP/IP Stack"},
			{ LicenseInfo.FeatureVision, "RTX64 Vision"}
		};

		private static readonly Dictionary<string, string> LicenseVersionDict = new Dictionary<string, string>
		{
			{"1", "RTX64 2013"},
			{"2", "RTX64 2014"},
			{"3", "RTX64 3.x"},
			{"4", "RTX64 4.x"}
		};

		/// <summary>
		/// Display text for each subsystem state; UpdateSubSystemStatus uses it, and an unmapped
		/// state leaves the status string null.
		/// </summary>
		internal static readonly Dictionary<SubsystemState, string> SubSystemStateDict = new Dictionary<SubsystemState, string>
		{
			{SubsystemState.ERROR, "Error"},
			{SubsystemState.NOT_CONFIGURED, "Not configured"},
			{SubsystemState.STARTED, "Started"},
			{SubsystemState.STOPPED, "Stopped"},
			{SubsystemState.TRANSITIONING, "Transitioning"},
			{SubsystemState.UNKNOWN, "Unknown"}
		};

		/// <summary>
		/// Display text for NAL and TCP/IP component states; a status missing from this table is
		/// shown as "Unknown".
		/// </summary>
		internal static readonly Dictionary<ComponentStatus, string> ComponentStateDict = new Dictionary<ComponentStatus, string>
		{
			{ComponentStatus.Unknown, "Unknown"},
			{ComponentStatus.Stopped, "Stopped"},
			{ComponentStatus.Started, "Started"},
			{ComponentStatus.Stopping, "Stopping" },
			{ComponentStatus.Starting, "Starting"},
			{ComponentStatus.Transitioning, "Transitioning"},
			{ComponentStatus.NotConfigured, "NotConfigured"},
			{ComponentStatus.Error, "Error"}
		};

		#endregion

		#region Variable Declaration


		/// <summary>
		/// Static, so the flag is shared by every HomePage instance: once any instance finishes
		/// loading, later instances skip the license warm-up.
		/// </summary>
		private static bool _pageLoadedOnce;
		public string CopyrightText { get { return "Copyright © 2010-2026 Example Systems, Inc."; } }
		/// <summary>
		/// Bound page title; the evaluation suffix is added whenever the edition check reports
		/// EVAL, and the check runs again on every read.
		/// </summary>
		public string HomePageHeader
		{
			get
			{
				var retVal = "RTX64";

				if (Utility.RTX64_Edition.EVAL == Utility.CheckEdition("RTX64", 4))
					retVal += " Evaluation";

				return retVal;
			}
		}

		/// <summary>
		/// Static cache of the best license per feature and version, shared by all pages and by the
		/// static installed-software refresh.
		/// </summary>
		private static List<RT_LICENSE_INFO> _rtLics = new List<RT_LICENSE_INFO>();
		public SubsystemState LastKnownSubsystemState { get; set; } = SubsystemState.UNKNOWN;
		/// <summary>
		/// Every status string starts as "unknown" so that bindings have text before the first
		/// refresh finishes.
		/// </summary>
		private string _monitoringState = "unknown";
		private string _monitingAutoEnabled = "unknown";
		private string _monitingAutoStart = "unknown";
		private string _remoteDebuggingState = "unknown";
		private string _remoteDebuggingAllowed = "unknown";
		private string _memoryState = "unknown";
		private string _nalStatus = "unknown";
		private string _stackStartWithNalStatus = "unknown";
		private string _stackStatus = "unknown";
		private string _nalStartWithSubsystemStatus = "unknown";
		/// <summary>
		/// Last subsystem status that was not Starting... or Stopping...; the value "unknown" makes
		/// the transition branch show the generic "Transitioning..." text.
		/// </summary>
		private string _lastSubsystemNonTransitionState = "unknown";
		private string _subystemIsInTransitionText = "";
		/// <summary>
		/// These two are static, so the remembered NAL and TCP/IP states outlive a page instance
		/// and carry over to the next HomePage.
		/// </summary>
		private static string _lastNALNonTransitionState = "unknown";
		private static string _lastTCPIPNonTransitionState = "unknown";
		#endregion
		public HomePage()
		{
			InitializeComponent();
			// Makes the page its own binding source, so XAML paths such as NalStatus resolve to
			// the properties below.
			DataContext = this;
		}
		/// <summary>
		/// Collects a (feature, version) pair for each license whose status is EVAL or VALID, with
		/// the feature name upper-cased; expired or other statuses add nothing, so an empty input
		/// gives an empty list.
		/// </summary>
		private static IEnumerable<LicencedFeatures> GetFeatures(IEnumerable<RT_LICENSE_INFO> lics)
		{
			var retVal = new List<LicencedFeatures>();

			foreach (var lic in lics)
			{
				if (lic.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EVAL || lic.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID)
				{
					var newItem = new LicencedFeatures(lic.featureName.ToUpper(), lic.majorVersion);

					if (!retVal.Contains(newItem))
						retVal.Add(newItem);
				}
			}

			return retVal;
		}

		/// <summary>
		/// For each pair from GetFeatures, PickBestLicense returns an index into lics or a negative
		/// value when nothing fits; negative results are dropped and the rest become license
		/// entries. For example, indexes 2 and -1 give a one-item list holding lics[2].
		/// </summary>
		private static List<RT_LICENSE_INFO> CreateBestLicenseList(RT_LICENSE_INFO[] lics)
		{
			return GetFeatures(lics).Select(feature => BestLicense.PickBestLicense(feature.Feature, lics, (int)feature.Version)).Where(bestIndex => bestIndex >= 0).Select(bestIndex => lics[bestIndex]).ToList();
		}
		/// <summary>
		/// Lazy cached list. Both null and empty count as "not loaded", so a query that found no
		/// licenses runs again on the next read.
		/// </summary>
		public static List<RT_LICENSE_INFO> RtLics
		{
			get
			{
				if (_rtLics != null && _rtLics?.Count != 0)
				{
					return _rtLics;
				}
				DateTime ts = DateTime.Now;
				string tstamp = string.Format("[{0} {1:HH:mm:ss}.{2:D3}]", ts.ToShortDateString().PadRight(10), ts, ts.Millisecond);
				try
				{
					// Any failure while fetching or ranking licenses leaves an empty list, which
					// also means the next read retries the query.
					_rtLics = CreateBestLicenseList(RoutedCommands.Product.GetLicenses());
				}
				catch (Exception e)
				{
					_rtLics = new List<RT_LICENSE_INFO>();
				}
				return _rtLics;
			}
			// Replaces the cache outright; assigning null or an empty list makes the next getter
			// read query the licenses again.
			set
			{
				_rtLics = null;
				_rtLics = value;
			}
		}
		/// <summary>
		/// Class that holds the feature and version tuple
		/// </summary>
		private class LicencedFeatures
		{
			public string Feature { get; }
			public uint Version { get; }

			public LicencedFeatures(string feature, uint version)
			{
				Feature = feature;
				Version = version;
			}
		}

		/// <summary>
		/// Setter writes the static field, so the change notification comes from this instance
		/// while the value applies to all pages.
		/// </summary>
		public bool PageLoadedOnce
		{
			get => _pageLoadedOnce;
			set
			{
				_pageLoadedOnce = value;
				OnPropertyChanged("PageLoadedOnce");
			}
		}

		private string _subsystemStatusString;
		public string SubsystemStatusString
		{
			get => _subsystemStatusString;
			set
			{
				_subsystemStatusString = value;
				OnPropertyChanged("SubsystemStatusString");
			}
		}


		/// <summary>
		/// Both steps run on the UI thread. UpdateTCPIPStatusText reads the start-with-NAL text
		/// stored by the previous call, because the new value is written only after it returns.
		/// </summary>
		public async Task UpdateTCPIPState()
		{
			await Dispatcher.InvokeAsync(() =>
			{
				UpdateTCPIPStatusText();
				TCPIPStartWithNalStatus = RoutedCommands.ConfigRtxNetworkTcpip.StartWithNAL ? "Enabled" : "Disabled";
			});
		}

		/// <summary>
		/// Drops the last dot-separated part, which BuildNumber shows. "4.5.1.1234" splits into
		/// four parts; ".1234" is removed, giving "Runtime version: 4.5.1". A null or blank version
		/// gives UNKNOWN.
		/// </summary>
		public string RuntimeVersion
		{
			get
			{
				var tRTVersion = RoutedCommands.Product.RuntimeVersion;
				tRTVersion = tRTVersion ?? "";
				if (string.IsNullOrWhiteSpace(tRTVersion))
				{
					return "Runtime version: UNKNOWN";
				}
				var tRTVersionArray = tRTVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				var tRTVersionBStr = tRTVersionArray[tRTVersionArray.Length - 1];
				return "Runtime version: " + tRTVersion.Replace("." + tRTVersionBStr, "");
			}
		}

		/// <summary>
		/// Returns the last dot-separated part of the runtime version: "4.5.1.1234" gives "Build
		/// number: 1234", and a version with no dot such as "42" gives "Build number: 42".
		/// </summary>
		public string BuildNumber
		{
			get
			{
				var tRTVersion = RoutedCommands.Product.RuntimeVersion;
				tRTVersion = tRTVersion ?? "";
				if (string.IsNullOrWhiteSpace(tRTVersion))
				{
					return "Build number: UNKNOWN";
				}
				var tRTVersionArray = tRTVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
				var tRTVersionBStr = tRTVersionArray[tRTVersionArray.Length - 1];
				return "Build number: " + tRTVersionBStr;
			}

		}

		private string _processorConfiguration;
		public string ProcessorConfiguration
		{
			get => _processorConfiguration;
			set
			{
				_processorConfiguration = value;
				OnPropertyChanged("ProcessorConfiguration");
			}
		}

		public string MonitoringState
		{
			get => _monitoringState;
			set
			{
				_monitoringState = value;
				OnPropertyChanged("MonitoringState");
			}
		}
		public string MonitoringAutoEnabled
		{
			get => _monitingAutoEnabled;
			set
			{
				_monitingAutoEnabled = value;
				OnPropertyChanged("MonitoringAutoEnabled");
			}
		}
		public string MonitoringAutoStart
		{
			get => _monitingAutoStart;
			set
			{
				_monitingAutoStart = value;
				OnPropertyChanged("MonitoringAutoStart");
			}
		}

		/// <summary>
		/// Built from the RTX64Common environment variable; if that variable is unset, null
		/// concatenates as empty and only the relative remainder of the path is left.
		/// </summary>
		private string remoteDebuggerExecutable => Environment.GetEnvironmentVariable("RTX64Common") + "\\RemoteTools\\Rtx64Remote.exe";
		private bool isRemoteDebuggerInstalled => File.Exists(remoteDebuggerExecutable);
		/// <summary>
		/// String form ("True"/"False") for binding; the file check runs on every read, so the
		/// value follows installs and removals.
		/// </summary>
		public string IsRemoteDebuggerInstalled
		{
			get { return isRemoteDebuggerInstalled ? "True" : "False"; }
		}
		public string RemoteDebuggingState
		{
			get => _remoteDebuggingState;
			set
			{
				_remoteDebuggingState = value;
				OnPropertyChanged("RemoteDebuggingState");
			}
		}
		public string RemoteDebuggingAllowed
		{
			get => _remoteDebuggingAllowed;
			set
			{
				_remoteDebuggingAllowed = value;
				OnPropertyChanged("RemoteDebuggingAllowed");
			}
		}
		public string MemoryState
		{
			get => _memoryState;
			set
			{
				_memoryState = value;
				OnPropertyChanged("MemoryState");
			}
		}
		public string NalStatus
		{
			get => _nalStatus;
			set
			{
				_nalStatus = value;
				OnPropertyChanged("NalStatus");
			}
		}
		public string TCPIPStartWithNalStatus
		{
			get => _stackStartWithNalStatus;
			set
			{
				_stackStartWithNalStatus = value;
				OnPropertyChanged("TCPIPStartWithNalStatus");
			}
		}

		public string TCPIPStatus
		{
			get => _stackStatus;
			set
			{
				_stackStatus = value;
				OnPropertyChanged("TCPIPStatus");
			}
		}

		public string NalStartWithSubsystemStatus
		{
			get => _nalStartWithSubsystemStatus;
			set
			{
				_nalStartWithSubsystemStatus = value;
				OnPropertyChanged("NalStartWithSubsystemStatus");
			}
		}
		/// <summary>
		/// async void, so callers cannot await it or see its exceptions; it refreshes the six
		/// status areas at once but not the processor or installed-software sections.
		/// </summary>
		public async void UpdateHomePageStatusPanel()
		{
			var items = new List<Task>
			{
					UpdateSubSystemStatus(),
					UpdateNalStatus(),
					UpdateTCPIPState(),
					UpdateMemoryStatus(),
					UpdateMonitoringState(),
					UpdateRemoteDebugState()
			};
			await Task.WhenAll(items);
		}
		/// <summary>
		/// Guard that limits UpdateSubSystemStatus to a single retry after a failure; it is cleared
		/// again at the end of each call.
		/// </summary>
		private bool RetryUpdateSubSystemStatusOnce = false;
		public async Task UpdateSubSystemStatus()
		{
			// Runs on the UI thread. While a start command is running or a transition is flagged,
			// it shows a transition text chosen from the last settled state and returns without
			// querying the real state.
			var statusUpdateTask = new Action(() => {
																										   try
																										   {
																										   	if (Extensions.IsRunning(RoutedCommands.StartSubsystemCmd) ||
																										   	    Security.IsSubSytemInTransition)
																										   	{
																										   		// "unknown" means no settled state has been seen
																										   		// yet, so neither Starting nor Stopping can be
																										   		// inferred and a generic text is shown.
																										   		if (string.Compare(_lastSubsystemNonTransitionState, "unknown",
																										   		                   StringComparison.CurrentCultureIgnoreCase) == 0)
																										   		{
																										   			SubsystemStatusString = "Transitioning...";
																										   			SubsystemIsTransitionText = "The subsystem is in transition...";
																										   		}
																										   		else
																										   		if (RoutedCommands.subsystemIsStarting ||
																										   		    string.Compare(_lastSubsystemNonTransitionState, "Stopped",
																										   		                   StringComparison.CurrentCultureIgnoreCase) == 0)
																										   		{
																										   		    SubsystemStatusString = "Starting...";
																										   		    SubsystemIsTransitionText = "The subsystem is starting...";
																										   		}
																										   		else
																										   		if (!RoutedCommands.subsystemIsStarting ||
																										   		    string.Compare(_lastSubsystemNonTransitionState, "Started",
																										   		                   StringComparison.CurrentCultureIgnoreCase) == 0)
																										   		{
																										   			SubsystemStatusString = "Stopping...";
																										   			SubsystemIsTransitionText = "The subsystem is stopping...";
																										   		}

																										   		SubsystemIsTransitioning = "true";
																										   		return;
																										   	}

																										   	// A state missing from SubSystemStateDict leaves
																										   	// tString null, and that null is bound as the
																										   	// status.
																										   	SubSystemStateDict.TryGetValue(RoutedCommands.ControlSubsystem.State, out var tString);
																										   	SubsystemStatusString = tString;
																										   	SubsystemIsTransitionText = "";
																										   	SubsystemIsTransitioning = "false";

																										   	// The warning icon is shown only for ERROR; for
																										   	// every other state the code continues and hides it.
																										   	if (RoutedCommands.ControlSubsystem.State == SubsystemState.ERROR &&
																										   	    SubsystemWarningIcon != null)
																										   	{
																										   		RoutedCommands.BoundWindow.Dispatcher.Invoke(delegate { return SubsystemWarningIcon.Visibility = Visibility.Visible;});
																										   		return;
																										   	}
																										   	RoutedCommands.BoundWindow.Dispatcher.Invoke(delegate { return SubsystemWarningIcon.Visibility = Visibility.Hidden; });
																										   }
																										   catch
																										   {
																										   	SubsystemIsTransitionText = "";
																										   	SubsystemIsTransitioning = "false";
																										   	SubsystemStatusString = "Unknown";
																										   	// Clears the transition display, then rethrows so
																										   	// the outer catch can choose between a retry and the
																										   	// final "Unknown" text.
																										   	throw;
																										   }
																									   }
																									  );
			try
			{
				await Dispatcher.InvokeAsync(statusUpdateTask);
			}
			catch
			{
				// First failure: waits 500 ms and calls itself once with the guard set; if that
				// retry also fails, the status stays "Unknown". The sleep blocks the thread that
				// is running this continuation.
				if (!RetryUpdateSubSystemStatusOnce)
				{
					RetryUpdateSubSystemStatusOnce = true;
					Thread.Sleep(500);
					await UpdateSubSystemStatus();
				}
				else
				{ 
					SubsystemStatusString = "Unknown";
				}
			}

			// Only the Starting... and Stopping... texts are excluded, so every other result,
			// including Unknown, becomes the state that the next transition decision is based on.
			if (SubsystemStatusString != "Stopping..." && SubsystemStatusString != "Starting...")
				_lastSubsystemNonTransitionState = SubsystemStatusString;

			RetryUpdateSubSystemStatusOnce = false;
		}

		/// <summary>
		/// Same order as the TCP/IP update: the status text is computed first, and only then is the
		/// start-with-subsystem flag refreshed for later transition checks.
		/// </summary>
		public async Task UpdateNalStatus()
		{
			await Dispatcher.InvokeAsync(() =>
			{
				UpdateNalStatusText();
				NalStartWithSubsystemStatus = RoutedCommands.ConfigRtxNetworkNal.StartWithSubsystem ? "Enabled" : "Disabled";
			});
		}

		/// <summary>
		/// Starting, Stopping and Transitioning all count as moving; the status updates keep the
		/// previous text for these states instead of showing them.
		/// </summary>
		internal static bool IsInTransition(ComponentStatus status)
		{
			return status == ComponentStatus.Starting || status == ComponentStatus.Stopping ||
				   status == ComponentStatus.Transitioning;
		}

		/// <summary>
		/// During a subsystem transition it guesses the NAL direction: Starting... when NAL is set
		/// to start with the subsystem and was last Stopped, Stopping... when it was last Started.
		/// In any other case it falls through to a real query.
		/// </summary>
		internal ComponentStatus UpdateNalStatusText()
		{
			if (Extensions.IsRunning(RoutedCommands.StartSubsystemCmd) ||
				Security.IsSubSytemInTransition)
			{
				if (string.Compare(_nalStartWithSubsystemStatus, "Enabled",
					StringComparison.CurrentCultureIgnoreCase) == 0 &&
					string.Compare(_lastNALNonTransitionState, "Stopped",
						StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					NalStatus = "Starting...";
					OnPropertyChanged("UpdateNalStatusText");
					return ComponentStatus.Starting;
				}
				else
				  if (
					string.Compare(_lastNALNonTransitionState, "Started",
					StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					NalStatus = "Stopping...";
					OnPropertyChanged("UpdateNalStatusText");
					return ComponentStatus.Stopping;
				}
			}

			// Returns the component status and writes a separate error code to status; a non-zero
			// code takes precedence over the state text, so 31 is shown as "Error: 0x1F".
			var nalStatus = RoutedCommands.ControlSubsystem.GetNALStatus(out var status);
			if (!IsInTransition(nalStatus))
			{
				if (!ComponentStateDict.TryGetValue(nalStatus, out var tString))
				{
					NalStatus = "Unknown";
				}
				else
				{
					NalStatus = status != 0 ? $"Error: 0x{status:X}" : tString;
				}
			}
			// Records the shown text even when a transition state left it unchanged, so the static
			// memory always matches what is displayed.
			_lastNALNonTransitionState = NalStatus;

			return nalStatus;
		}

		/// <summary>
		/// Mirrors UpdateNalStatusText, using the start-with-NAL setting and the static TCP/IP
		/// memory instead of the NAL ones.
		/// </summary>
		internal ComponentStatus UpdateTCPIPStatusText()
		{
			if (Extensions.IsRunning(RoutedCommands.StartSubsystemCmd) ||
				Security.IsSubSytemInTransition)
			{
				if (string.Compare(_stackStartWithNalStatus, "Enabled",
					StringComparison.CurrentCultureIgnoreCase) == 0 &&
					string.Compare(_lastTCPIPNonTransitionState, "Stopped",
						StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					TCPIPStatus = "Starting...";
					OnPropertyChanged("UpdateTCPIPStatusText");
					return ComponentStatus.Starting;
				}
				else
					if (
					string.Compare(_lastTCPIPNonTransitionState, "Started",
						StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					TCPIPStatus = "Stopping...";
					OnPropertyChanged("UpdateTCPIPStatusText");
					return ComponentStatus.Stopping;
				}
			}

			// A non-zero error code is shown in hex in place of the state name, for example 255
			// becomes "Error: 0xFF".
			var tcpipStatus = RoutedCommands.ControlSubsystem.GetTCPIPStatus(out var status);
			if (!IsInTransition(tcpipStatus))
			{
				if (!ComponentStateDict.TryGetValue(tcpipStatus, out var tString))
				{
					TCPIPStatus = "Unknown";
				}
				else
				{
					TCPIPStatus = status != 0 ? $"Error: 0x{status:X}" : tString;
				}
			}
			_lastTCPIPNonTransitionState = TCPIPStatus;

			return tcpipStatus;
		}

		/// <summary>
		/// Runs off the UI thread; "Local" when local memory is enabled, otherwise "Windows". The
		/// property is only set when the text differs, ignoring case, so an unchanged mode raises
		/// no notification.
		/// </summary>
		public async Task UpdateMemoryStatus() => await Task.Run(() =>
																												{
																													var windowsMemState = RoutedCommands.ConfigSubsystem.EnableLocalMemory ? "Local" : "Windows";
																													if (string.Compare(MemoryState, windowsMemState, StringComparison.CurrentCultureIgnoreCase) != 0)
																													{
																														MemoryState = windowsMemState;
																													}
																												});

		private bool kSubsystemIsTransitioning = false;
		/// <summary>
		/// Exposed as a string for binding: any casing of "true" sets the flag and any other value,
		/// null included, clears it. Reads return "True" or "False", and every set raises a
		/// notification.
		/// </summary>
		public string SubsystemIsTransitioning
		{
			get { return kSubsystemIsTransitioning.ToString(); }
			set
			{
				if (string.Compare(value, "true", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					kSubsystemIsTransitioning = true;
				}
				else
				{
					kSubsystemIsTransitioning = false;
				}

				OnPropertyChanged("SubsystemIsTransitioning");
			}
		}

		/// <summary>
		/// Notifies only when the text changes while ignoring case, so switching between "" and
		/// null, or a change in case alone, is not pushed to the UI.
		/// </summary>
		public string SubsystemIsTransitionText
		{
			get { return _subystemIsInTransitionText; }
			set
			{
				if (string.Compare(value, _subystemIsInTransitionText, StringComparison.CurrentCultureIgnoreCase) != 0)
				{
					_subystemIsInTransitionText = value;
					OnPropertyChanged("SubsystemIsTransitionText");
				}
			}
		}

		/// <summary>
		/// Each configuration read is guarded on its own, so a failure shows 0 for Windows
		/// processors or "Unknown" for RTSS. The actual RTSS count is used when the subsystem is
		/// STARTED, otherwise the requested count; for example 2 and 6 give "Current: 2 RTSS / 6
		/// Windows".
		/// </summary>
		public async Task UpdateProcessorConfiguration() => await Task.Run(() =>
																										  {
																										  	uint rtssProcessors;
																										  	uint windowsProcessors;
																										  	try
																										  	{
																										  		windowsProcessors = RoutedCommands.ConfigSubsystem.WindowsProcessors;
																										  	}
																										  	catch (Exception)
																										  	{
																										  		windowsProcessors = 0;
																										  	}
																										  	try
																										  	{
																										  		// StateEx is read here, not State, to decide between
																										  		// the actual and the requested processor count.
																										  		rtssProcessors = RoutedCommands.ControlSubsystem.StateEx == SubsystemState.STARTED ? RoutedCommands.ConfigSubsystem.RtssProcessorsActual : RoutedCommands.ConfigSubsystem.RtssProcessorsRequested;
																										  	}
																										  	catch (Exception)
																										  	{
																										  		rtssProcessors = 0;
																										  	}
																										  	ProcessorConfiguration = $"Current: {(rtssProcessors == 0 ? "Unknown" : rtssProcessors.ToString())} RTSS / {windowsProcessors} Windows";
																										  });

		public async Task UpdateMonitoringState() => await Task.Run(() =>
																									  {
																									  	var monitorState = RoutedCommands.MonitorSubsystem.State;
																									  	var isStarted = monitorState == MonitorState.Started;
																									  	var isEnabled = monitorState == MonitorState.Started || monitorState == MonitorState.Enabled;
																									  	var isPaused = monitorState == MonitorState.Started || monitorState == MonitorState.Paused;
																									  	var subsystemState = RoutedCommands.ControlSubsystem.StateEx;
																									  	// The checks run in order, so Started wins even
																									  	// though it also matches the enabled and paused
																									  	// tests: Started, then Enabled, then Paused, and
																									  	// anything else is "Disabled".
																									  	var stateText = isStarted
																											? "Started"
																											: isEnabled
																										 	? "Enabled"
																										 	: isPaused ? "Paused" : "Disabled";
			MonitoringState = stateText ?? "";
																									  	MonitoringAutoEnabled = RoutedCommands.MonitorSubsystem.AutoEnable ? "Enabled" : "Disabled";
																									  	MonitoringAutoStart = RoutedCommands.MonitorSubsystem.AutoStart ? "Enabled" : "Disabled";
																									  });

		/// <summary>
		/// When the remote tool executable is missing, both fields report that and no configuration
		/// is read. Otherwise the state is "Listening" only when debugging is enabled and a URI in
		/// use is set.
		/// </summary>
		public async Task UpdateRemoteDebugState() => await Task.Run(() =>
																									   {
																									   	if (!isRemoteDebuggerInstalled)
																									   	{
																									   		RemoteDebuggingAllowed = "Disabled";
																									   		RemoteDebuggingState = "Not Installed";
																									   		return;
																									   	}
																									   	var fRemDbgEnable = RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerEnable;
																									   	if (fRemDbgEnable)
																									   	{
																									   		RemoteDebuggingAllowed = "Enabled";
																									   	}
																									   	else
																									   	{
																									   		RemoteDebuggingAllowed = "Disabled";
																									   	}
																									   	var remoteDebuggerIsRunning = Process.GetProcessesByName("RTX64Remote").Length != 0;

																									   	if ((fRemDbgEnable && !string.IsNullOrWhiteSpace(RoutedCommands.ConfigRemoteDebugger.RemoteDebuggerUriInUse)))
																									   	{
																									   		RemoteDebuggingState = "Listening";
																									   	}
																									   	else
																									   	{
																									   		RemoteDebuggingState = "Not Active";
																									   	}
																									   });


		/// <summary>
		/// Static, so it can run before a page exists. It builds the component list off the UI
		/// thread and then, only if the current page is a HomePage, queues the grid rebuild on that
		/// page's Dispatcher without awaiting it, so the returned task can complete before the grid
		/// is redrawn.
		/// </summary>
		public static async Task UpdateInstalledSoftwareCollection() => await Task.Run(() =>
																													 {
																														 var installedComponents = new ObservableCollection<InstalledSoftware>();

																														 string[] rtxFeatures = new string[] {LicenseInfo.FeatureRuntime, LicenseInfo.FeatureTCPIP, LicenseInfo.FeatureVision};

																														 int maxTestVersion = 4;

																														 foreach (var feature in rtxFeatures)
																														 {
																															 // Versions are probed from 4 down to 1, and each
																															 // installed version of a feature becomes its own
																															 // row.
																															 for (int i = maxTestVersion; i > 0; --i)
																															 {
																																 if (!RennoLix.RTX64.Utility.Product.IsFeatureInstalledEx(feature, i, out string tString))
																																	 continue;

																																 DateTime ts = DateTime.Now;
																																 string tstamp = string.Format("[{0} {1:HH:mm:ss}.{2:D3}]", ts.ToShortDateString().PadRight(10), ts, ts.Millisecond);

																																 var newComponent = new InstalledSoftware(feature, i.ToString());

																																 // if this is version 4 use the name returned from IsFeatureInstalledEx otherwise use the name in the RtxProductFeatureNameDict
																																 if (i >= 4)
																																 {
																																	 newComponent.featureDisplayName = tString;
																																 }
																																 else if (RtxProductFeatureNameDict.ContainsKey(feature))
																																 {
																																	 newComponent.featureDisplayName = RtxProductFeatureNameDict[feature];
																																 }
																																 else
																																 {
																																	 newComponent.featureDisplayName = feature;
																																 }

																																 if (string.Compare(feature, LicenseInfo.FeatureRuntime, StringComparison.CurrentCultureIgnoreCase) == 0)
																																 {
																																	 // The shown version is the first dot-separated part
																																	 // of the runtime version, so "4.5.1.1234" gives "4";
																																	 // the three feature names are compared ignoring
																																	 // case.
																																	 newComponent.Version = RoutedCommands.Product.RuntimeVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
																																 }
																																 else if (string.Compare(feature, LicenseInfo.FeatureTCPIP, StringComparison.CurrentCultureIgnoreCase) == 0)
																																 {
																																	 newComponent.Version = RoutedCommands.Product.RuntimeVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
																																 }
																																 else if (string.Compare(feature, LicenseInfo.FeatureVision, StringComparison.CurrentCultureIgnoreCase) == 0)
																																 {
																																	 newComponent.Version = RoutedCommands.Product.RuntimeVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0];
																																 }
																																 else
																																 {
																																	 newComponent.Version = i.ToString();
																																 }

																																 // Licenses are matched only for version 3 and above,
																																 // by product code and by the major version as a
																																 // string equal to the shown version; if several
																																 // licenses match, fields set on every pass end up
																																 // with the values from the last one.
																																 if (i >= 3)
																																 {
																																	 foreach (var lic in RtLics.Where(configRtLicenseInfos => string.Compare(configRtLicenseInfos.featureName, newComponent.ProductCode, StringComparison.CurrentCultureIgnoreCase) == 0).Where(configRtLicenseInfos =>
																																	 {
																																		 var a = configRtLicenseInfos;
																																		 return string.Compare(a.majorVersion.ToString(), newComponent.Version, StringComparison.CurrentCultureIgnoreCase) == 0;
																																	 }))
																																	 {
																																		 // EVAL and VALID both count as licensed, while EVAL
																																		 // and EVAL_EXPIRED both count as evaluation, so an
																																		 // expired evaluation is an evaluation that is not
																																		 // licensed.
																																		 newComponent.isLicensed = lic.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EVAL ||
																																								   lic.status ==
																																								   RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID;

																																		 newComponent.isEval =
																																			 lic.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EVAL ||
																																			 lic.status == RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EVAL_EXPIRED;

																																		 var serialNumber = lic.dongleSerialNumber;

																																		 // A non-empty dongle serial becomes the host ID and
																																		 // marks the row as dongle-based; otherwise the
																																		 // license is shown as bound to the local machine.
																																		 if (!string.IsNullOrEmpty(serialNumber))
																																		 {
																																			 newComponent.hostid = serialNumber;
																																			 newComponent.isDongle = true;
																																		 }
																																		 else
																																		 {
																																			 newComponent.hostid = "local machine";
																																		 }

																																		 if (newComponent.isEval)
																																		 {
																																			 // The expiration date is built only for evaluation
																																			 // licenses, from year, month and day; any other
																																			 // license leaves expirationDate at its default.
																																			 DateTime expdt = new DateTime((int)lic.expirationDate.expirationDateYear, (int)lic.expirationDate.expirationDateMonth, (int)lic.expirationDate.expirationDateDay);
																																			 newComponent.expirationDate = expdt;
																																		 }

																																		 if (string.Compare(feature, LicenseInfo.FeatureRuntime, StringComparison.CurrentCultureIgnoreCase) == 0)
																																		 {
																																			 if (!_cpuDict.TryGetValue(lic.options.RtProcessors, out newComponent.edition))
																																			 {
																																				 newComponent.edition = "Custom";
																																			 }
																																		 }

																																		 if (newComponent.Version == "")
																																		 {
																																			 newComponent.Version = lic.majorVersion.ToString();
																																		 }
																																	 }
																																 }
																																 installedComponents.Add(newComponent);

																																 // Publishes TCP/IP license status for MainWindow.
																																 // Because the loop goes from version 4 down to 1,
																																 // the last installed TCP64 version to be processed
																																 // is the one that decides.
																																 if (string.Equals(newComponent.ProductCode, "TCP64", StringComparison.CurrentCultureIgnoreCase))
																																 {
																																	 MainWindow.IsTcpipLicensed = newComponent.isLicensed;
																																 }
																															 }
																														 }

																														 var cp = RoutedCommands.CurrentPage;
																														 var page = cp as HomePage;
																														 page?.InstalledSoftwareGrid.Dispatcher
																															  .InvokeAsync(() =>
																															  {
																																  // The grid is cleared completely and rebuilt, so
																																  // rows from an earlier run never remain next to the
																																  // new ones.
																																  page.InstalledSoftwareGrid
																																	  .RowDefinitions
																																	  .Clear();

																																  page.InstalledSoftwareGrid
																																	  .Children
																																	  .Clear();

																																  int rowIndex = 0;
																																  foreach (InstalledSoftware ilw in installedComponents)
																																  {
																																	  int colIndex = 0;
																																	  // Each component gets a fixed 22-pixel row.
																																	  var rowDef = new RowDefinition
																																	  {
																																		  Height =
																																			  new GridLength(22,
																																				  GridUnitType.Pixel)
																																	  };
																																	  page.InstalledSoftwareGrid
																																		  .RowDefinitions
																																		  .Add(rowDef);

																																	  // Add license key image
																																	  if (ilw.isDongle)
																																	  {
																																		  var __dongleIcon =
																																		  new Image
																																		  {
																																			  Source =
																																				  new BitmapImage((ilw.isExpired || !ilw.isLicensed) ? new Uri("pack://application:,,,/images/dongle_notfound_20.png") : new Uri("pack://application:,,,/images/dongle_active_20.png")),
																																			  Visibility = Visibility.Visible,
																																			  VerticalAlignment = VerticalAlignment.Center,
																																			  Margin = new Thickness(0, 0, 0, 0),
																																			  Cursor = Cursors.Arrow
																																		  };
																																		  ToolTipService.SetToolTip(__dongleIcon, $"Node locked to {ilw.hostid}");

																																		  Grid.SetRow(__dongleIcon, rowIndex);
																																		  Grid.SetColumn(__dongleIcon, colIndex);
																																		  page.InstalledSoftwareGrid
																																			  .Children
																																			  .Add(__dongleIcon);
																																	  }
																																	  else
																																		  if (!ilw.isDongle && ilw.isLicensed)
																																	  {
																																		  var __lockedToHostImage = new Image
																																		  {
																																			  Source =
																																				  new BitmapImage(
																																					  new Uri(
																																						  "pack://application:,,,/images/lockedtohd.png")),
																																			  Visibility = Visibility.Visible,
																																			  VerticalAlignment = VerticalAlignment.Center,
																																			  Margin = new Thickness(0, 0, 0, 0),
																																			  Cursor = Cursors.Arrow
																																		  };
																																		  ToolTipService.SetToolTip(__lockedToHostImage, $"Node locked to {ilw.hostid}");

																																		  Grid.SetRow(__lockedToHostImage, rowIndex);
																																		  Grid.SetColumn(__lockedToHostImage, colIndex);
																																		  page.InstalledSoftwareGrid
																																			  .Children
																																			  .Add(__lockedToHostImage);
																																	  }

																																	  colIndex++;
																																	  // Add feature name
																																	  var __featureName = new Label
																																	  {
																																		  Content = ilw.featureDisplayName ?? "",
																																		  Margin = new Thickness(0, 0, 0, 0),
																																		  VerticalAlignment = VerticalAlignment.Center,
																																		  Padding = new Thickness(4, 0, 0, 0),
																																		  Cursor = Cursors.Arrow,
																																		  Foreground = ilw.isLicensed ? new SolidColorBrush((Colors.Black)) : RoutedCommands.ControlPanelResourceDict["Expired"] as Brush,
																																		  FontWeight = FontWeights.Bold
																																	  };

																																	  if (ilw.isLicensed)
																																	  {
																																		  ToolTipService.SetToolTip(__featureName, $"Node locked to {ilw.hostid}");
																																	  }

																																	  Grid.SetRow(__featureName, rowIndex);
																																	  // The post-increment puts the name in column 1 and
																																	  // advances to 2; the version label then takes column
																																	  // 2 and advances to 3.
																																	  Grid.SetColumn(__featureName, colIndex++);
																																	  page.InstalledSoftwareGrid
																																		  .Children
																																		  .Add(__featureName);

																																	  // Add version and edition
																																	  var __edition = string.IsNullOrEmpty(ilw.edition)
																																		  ? $"Version: {ilw.Version}"
																																		  : $"Version: {ilw.Version}    Edition: {ilw.edition} ";

																																	  var __rtxVersion = new Label
																																	  {
																																		  Content = __edition,
																																		  Margin = new Thickness(0, 0, 0, 0),
																																		  VerticalAlignment = VerticalAlignment.Center,
																																		  Padding = new Thickness(4, 0, 0, 0),
																																		  Cursor = Cursors.Arrow,
																																		  Foreground = ilw.isLicensed ? new SolidColorBrush((Colors.Black)) : RoutedCommands.ControlPanelResourceDict["Expired"] as Brush
																																	  };

																																	  if (ilw.isLicensed)
																																	  {
																																		  ToolTipService.SetToolTip(__rtxVersion, $"Node locked to {ilw.hostid}");
																																	  }

																																	  Grid.SetRow(__rtxVersion, rowIndex);
																																	  Grid.SetColumn(__rtxVersion, colIndex++);
																																	  page.InstalledSoftwareGrid
																																		  .Children
																																		  .Add(__rtxVersion);

																																	  // The extra increment places the expiration label in
																																	  // column 4, leaving column 3 empty.
																																	  colIndex++;

																																	  // Add expiration date if eval
																																	  if (ilw.isEval)
																																	  {
																																		  var __expireDate = new Label
																																		  {
																																			  Content = ilw.isExpired
																																				  ? "Expired"
																																				  : $"Expires: {ilw.expirationDate.ToShortDateString()}",
																																			  Margin = new Thickness(0, 0, 10, 0),
																																			  VerticalAlignment = VerticalAlignment.Center,
																																			  Padding = new Thickness(4, 0, 0, 0),
																																			  Cursor = Cursors.Arrow,
																																			  Foreground = ilw.isLicensed ? new SolidColorBrush((Colors.Black)) : RoutedCommands.ControlPanelResourceDict["Expired"] as Brush
																																		  };
																																		  Grid.SetRow(__expireDate, rowIndex);
																																		  Grid.SetColumn(__expireDate, colIndex);
																																		  page.InstalledSoftwareGrid
																																			  .Children
																																			  .Add(__expireDate);
																																	  }

																																	  rowIndex++;
																																  }
																															  });
																													 });

		#region Event Handlers
		/// <summary>
		/// The first load fills the static license cache on a worker thread, so the
		/// installed-software refresh started below finds it already populated.
		/// </summary>
		private async void HomePage_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (!PageLoadedOnce)
			{
				await Task.Run(() =>
							   {
							   	// we access this but don't do anything with it. this gets the list of RT_LICENSE_INFO so later calls find it cached
							   	var unused = RtLics;
							   });
			}

			// Re-subscribed on every load; the handler is static and is removed before being
			// added, so repeated loads never stack duplicate subscriptions.
			RegisterTransitionStatusThread();
			// Must come before the refresh tasks: UpdateInstalledSoftwareCollection draws only
			// into the page held by RoutedCommands.CurrentPage.
			Extensions.SetCurrentPage(this);
			Extensions.SetHelpTopic(this, ((int)HelpTopic.control_panel_home).ToString(CultureInfo.CurrentCulture));
			var UpdateTasks = new List<Task>();

			// All refreshes start at once and are awaited together, so a slow one does not hold
			// back the others.
			UpdateTasks.Add(UpdateProcessorConfiguration());
			UpdateTasks.Add(UpdateInstalledSoftwareCollection());

			UpdateTasks.Add(UpdateSubSystemStatus());
			UpdateTasks.Add(UpdateMonitoringState());
			UpdateTasks.Add(UpdateMemoryStatus());
			UpdateTasks.Add(UpdateNalStatus());
			UpdateTasks.Add(UpdateTCPIPState());
			UpdateTasks.Add(UpdateRemoteDebugState());

			await Task.WhenAll(UpdateTasks);
			UpdateTasks.Clear();

			MainWindow.AdvanceFocus();

			// Set only after all refreshes complete, so a load that fails partway will warm the
			// cache again next time.
			if (PageLoadedOnce)
				return;

			PageLoadedOnce = true;
		}

		/// <summary>
		/// Runs on the thread that raises the event, and blocks it with sleeps while it polls. The
		/// polling interval comes from TransitioningStateEventArgs when supplied, otherwise 100 ms,
		/// and it acts only when the sender is a HomePage and the subsystem is TRANSITIONING.
		/// </summary>
		public static void HandleHomePageWileTransitioning(object sender, EventArgs e)
		{
			var sleepDuration = 100;
			if (e is TransitioningStateEventArgs newArgs)
			{
				sleepDuration = newArgs.PollingInterval;
			}
			if (sender is HomePage home)
			{
				var subsystemState = RoutedCommands.ControlSubsystem.StateEx;
				if (subsystemState == SubsystemState.TRANSITIONING)
				{
					// The page is disabled for the whole wait so no command can be issued while
					// the subsystem is still changing state.
					home.Dispatcher.Invoke(() =>
										   {
											   return home.IsEnabled = false;
										   });
					home.UpdateHomePageStatusPanel();
					do
					{
						Thread.Sleep(sleepDuration);
						subsystemState = RoutedCommands.ControlSubsystem.StateEx;
					} while (subsystemState == SubsystemState.TRANSITIONING);

					// NAL is waited for only when it starts with the subsystem, and TCP/IP only
					// when it starts with NAL. Each loop sleeps before it polls and exits on any
					// status other than Transitioning.
					if (RoutedCommands.ConfigRtxNetwork.NALStack.StartWithSubsystem)
					{
						var nalStatus = ComponentStatus.Unknown;
						do
						{
							Thread.Sleep(sleepDuration);
							nalStatus = RoutedCommands.ControlSubsystem.GetNALStatus(out uint status);
						} while (nalStatus == ComponentStatus.Transitioning);
						if (RoutedCommands.ConfigRtxNetwork.TCPIPStack.StartWithNAL)
						{
							var tcpipStatus = ComponentStatus.Unknown;
							do
							{
								Thread.Sleep(sleepDuration);
								tcpipStatus = RoutedCommands.ControlSubsystem.GetTCPIPStatus(out uint status);
							} while (tcpipStatus == ComponentStatus.Transitioning);
						}
					}

					home.Dispatcher.Invoke(() =>
										   {
											   home.IsEnabled = true;
											   // Makes WPF query CanExecute again, so command
											   // availability reflects the settled state once the
											   // page is enabled.
											   CommandManager.InvalidateRequerySuggested();
										   });
					// A second refresh shows the settled states; the one before the wait showed
					// the transition texts.
					home.UpdateHomePageStatusPanel();
				}
			}
		}

		public void RegisterTransitionStatusThread()
		{
			// Removing first is a no-op when nothing is subscribed; since both operations name the
			// same static method, there is at most one subscription.
			RoutedCommands.SubsystemIsTransitioningEvent -= HandleHomePageWileTransitioning;
			RoutedCommands.SubsystemIsTransitioningEvent += HandleHomePageWileTransitioning;
		}
		#endregion

		#region PropertyChangedMethods

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName fills in the caller's name when no argument is given; the setters in
		/// this class pass the property name explicitly.
		/// </summary>
		public void OnPropertyChanged([CallerMemberName] string name = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
		#endregion
	}
}
