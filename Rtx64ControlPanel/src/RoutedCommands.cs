/*
 * Central static hub for the RTX64 control panel UI. It lazily creates the shared RTX64
 * configuration, control and monitor objects and resolves paths to helper utilities. It runs
 * background watchers for registry changes, network reachability, USB device events and service
 * states, and these push refreshes to the page currently shown. BindCommandsToWindow must run
 * first, because it sets BoundWindow, which the exception handler, the USB handler, home
 * navigation and the force-stop dialog all use. Before the subsystem is stopped,
 * AllowSubSystemToStop gathers the running real-time and proxy processes and asks the user what to
 * do with them.
 */
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.RTAPI.IO;
using Microsoft.Win32;
using RegistryMonitor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands 
    {
        #region Miscellaneous

        /// <summary>
        /// Executable names that are joined onto folder paths by the path properties below.
        /// </summary>
        const string RemoteDebugConfigUtilityName = "RTX64RemoteConfig.exe";
        const string ActivationCommandLineUtilityName = "RTX64ActivationGUI.exe";

        /// <summary>
        /// Resolved on every read from the Rtx64Common environment variable plus a RemoteTools
        /// subfolder. If the variable is unset, Path.Combine receives null and throws
        /// ArgumentNullException.
        /// </summary>
        private static string RemoteDebugConfigUtilityPath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("Rtx64Common"), "RemoteTools"), RemoteDebugConfigUtilityName);
            }
        }
        /// <summary>
        /// Built the same way as the remote debug tool path, but under the bin subfolder of the
        /// same environment variable.
        /// </summary>
        private static string ActivationUtilityPath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("RTX64Common"), "bin"), ActivationCommandLineUtilityName);
            }
        }

        /// <summary>
        /// Looks up which process owns the current foreground window and compares it with this
        /// process's id, so the result is true only while one of this process's windows is in
        /// front.
        /// </summary>
        public static bool ApplicationIsActivated()
        {
            var activatedHandle = NativeMethods.GetForegroundWindow();
            if (activatedHandle == IntPtr.Zero)
            {
                return false;       // No window is currently activated
            }

            var procId = Process.GetCurrentProcess().Id;
            int activeProcId;
            // The owning process id comes back through the out parameter and the call's return
            // value is ignored.
            NativeMethods.GetWindowThreadProcessId(activatedHandle, out activeProcId);
            return activeProcId == procId;
        }

        /// <summary>
        /// Cache for the help URL. It is filled from the registry on first read and returned
        /// directly after that.
        /// </summary>
        private static string _Rtx64HelpUrl;
        private static string Rtx64HelpUrl
        {
            get
            {
                // Only a non-empty cached value counts as loaded, so an empty registry value is
                // read again on every access.
                if (!string.IsNullOrEmpty(_Rtx64HelpUrl))
                {
                    return _Rtx64HelpUrl;
                }

                _Rtx64HelpUrl = RTX64Registry.ReadRegistry(Registry.LocalMachine, @"SOFTWARE\RennoLix\RTX64", "HelpUrl").ToString();
                return _Rtx64HelpUrl;
            }
        }
        /// <summary>
        /// Set by UpDateNetworkConnectivity on a background task and read elsewhere as a simple
        /// flag; it starts out false.
        /// </summary>
        public static bool HaveNetworkConnection { get; set; }
        public static MainWindow BoundWindow { get; set; }

        public static string WindowTitle { get { return "RTX64 4.5 Control Panel";  } }

        /// <summary>
        /// Each of these lazily created RTX64 objects is built on its first access and the same
        /// instance is returned afterward. Nothing here resets or disposes them.
        /// </summary>
        static RennoLix.RTX64.Config.Subsystem _configSubsystem;
        /// <summary>
        /// Used to configure the RTX64 Subsystem Configuration (RTSS)
        /// </summary>
        public static RennoLix.RTX64.Config.Subsystem ConfigSubsystem
        {
            get { return _configSubsystem ?? (_configSubsystem = new RennoLix.RTX64.Config.Subsystem()); }
        }

        static RennoLix.RTX64.Config.ServerConsole _configServerConsole;
        /// <summary>
        /// Used to configure the RTX64 Subsystem Console Settings
        /// </summary>
        public static RennoLix.RTX64.Config.ServerConsole ConfigServerConsole
        {
            get { return _configServerConsole ?? (_configServerConsole = new RennoLix.RTX64.Config.ServerConsole()); }
        }

        static RennoLix.RTX64.Config.Product _product;
        /// <summary>
        /// Used to manage and query RTX64 Product Settings
        /// </summary>
        public static RennoLix.RTX64.Config.Product Product
        {
            get { return _product ?? (_product = new RennoLix.RTX64.Config.Product()); }
        }

        static RennoLix.RTX64.Control.Subsystem _controlSubSystem;
        /// <summary>
        /// Used to control the RTX64 Subsyste (RTSS)
        /// </summary>
        public static RennoLix.RTX64.Control.Subsystem ControlSubsystem
        {
            get { return _controlSubSystem ?? (_controlSubSystem = new RennoLix.RTX64.Control.Subsystem()); }
        }

        /// <summary>
        /// Unlike the other lazy objects, this one has a setter, so it can be replaced; the TCPIP
        /// and NAL accessors below read through whichever instance is current.
        /// </summary>
        static RennoLix.RTX64.Config.Network _configRtxNetwork;
        public static RennoLix.RTX64.Config.Network ConfigRtxNetwork
        {
            get { return _configRtxNetwork ?? (_configRtxNetwork = new RennoLix.RTX64.Config.Network()); }
            set { _configRtxNetwork = value; }
        }

        /// <summary>
        /// Not cached separately, so after ConfigRtxNetwork is replaced this returns the new
        /// instance's stack.
        /// </summary>
        public static RennoLix.RTX64.Config.TCPIP ConfigRtxNetworkTcpip
        {
            get => ConfigRtxNetwork.TCPIPStack;
        }

        public static RennoLix.RTX64.Config.NAL ConfigRtxNetworkNal
        {
            get => ConfigRtxNetwork.NALStack;
        }

        static RennoLix.RTX64.Config.Device _configDevice;
        public static RennoLix.RTX64.Config.Device ConfigDevice
        {
            get { return _configDevice ?? (_configDevice = new RennoLix.RTX64.Config.Device()); }
        }

        static RennoLix.RTX64.Monitor.Subsystem _monitorSubsystem;
        /// <summary>
        /// Used to query and manage Subsystem Monitoring information
        /// </summary>
        public static RennoLix.RTX64.Monitor.Subsystem MonitorSubsystem
        {
            get { return _monitorSubsystem ?? (_monitorSubsystem = new RennoLix.RTX64.Monitor.Subsystem()); }
        }

        static RennoLix.RTX64.Config.RemoteDebugger _rtxRemoteDebugger;
        /// <summary>
        /// Used to configure the RTX64 Remote Debugger settings stored in the registry
        /// </summary>
        public static RennoLix.RTX64.Config.RemoteDebugger ConfigRemoteDebugger
        {
            get { return _rtxRemoteDebugger ?? (_rtxRemoteDebugger = new RennoLix.RTX64.Config.RemoteDebugger()); }
        }

        /// <summary>
        /// Returns the Current Page in the PageFrame
        /// </summary>
        public static Page CurrentPage { get; set; }

        private static string _basePath;
        /// <summary>
        /// Directory of the assembly that contains RoutedCommands. It is computed once and then
        /// cached, and the analyzer path is resolved relative to it.
        /// </summary>
        public static string BasePath
        {
            get
            {
                if (string.IsNullOrEmpty(_basePath))
                {
                    _basePath = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(RoutedCommands)).Location);
                }
                return _basePath;
            }
        }

        /// <summary>
        /// Non-null only while a monitor is running; RegisterForRegistryChanges uses it as a guard
        /// against creating a second monitor.
        /// </summary>
        private static RegistryMonitor.RegistryMonitor RegistryMonitorStatus { get; set; }
        /// <summary>
        /// Starts one monitor on the RTX64 key under HKEY_LOCAL_MACHINE. A second call does nothing
        /// until UnRegisterForRegistryEvents clears the monitor.
        /// </summary>
        public static void RegisterForRegistryChanges()
        {
            if (RegistryMonitorStatus != null)
            {
                return;
            }
            RegistryMonitorStatus = new RegistryMonitor.RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\RennoLix\\RTX64");
            RegistryMonitorStatus.RegChanged += RegValueChanged;
            RegistryMonitorStatus.Start();
        }
        /// <summary>
        /// Forwards the monitor's change notification to RegistryValueChangedEvent, keeping the
        /// original sender and arguments. The event fires on whatever thread the monitor raises it
        /// from.
        /// </summary>
        static void RegValueChanged(object o, EventArgs e)
        {
            var dt = DateTime.Now;
            var timestamp = $"[{dt.ToShortDateString().PadRight(10)} {dt:HH:mm:ss}.{dt.Millisecond:D3}]";
            RegistryValueChangedEvent?.Invoke(o, e);
        }

        public static event EventHandler RegistryValueChangedEvent;

        /// <summary>
        /// Reads the NAL control shared memory region into a NetworkControlRegion under StackLock.
        /// The layout is four Int32 fields, 2048 client PIDs, the interface count and 50 interface
        /// states, which is 2103 Int32 values or 8412 bytes.
        /// </summary>
        public static NetworkControlRegion TcpIp_Stack_Shared_Memory_Region_To_TcpStackControl()
        {
            NetworkControlRegion SharedMemoryRegion = new NetworkControlRegion();
            lock (StackLock)
            {
                try
                {

                    // Fields are read strictly in region order. If the region is missing or any
                    // read fails, the empty catch leaves the fields already read set and the rest
                    // at their defaults.
                    using (BinaryReader brHandle = new BinaryReader(RTSharedMemory.OpenExisting("RTX64NALControlSharedMemory")))
                    {
                        SharedMemoryRegion.State = (ComponentStatus)brHandle.ReadInt32();
                        SharedMemoryRegion.ErrorCode = brHandle.ReadInt32();
                        SharedMemoryRegion.PID = brHandle.ReadInt32();
                        SharedMemoryRegion.ClientCount = brHandle.ReadInt32();
                        // The array size is fixed at 2048 regardless of ClientCount, so all slots
                        // are read and the unused ones hold whatever the region stores there.
                        SharedMemoryRegion.ClientPIDs = new int[2048];
                        for (int i = 0; i < SharedMemoryRegion.ClientPIDs.Count(); ++i)
                            SharedMemoryRegion.ClientPIDs[i] = brHandle.ReadInt32();

                        SharedMemoryRegion.InterfaceCount = brHandle.ReadInt32();
                        // Likewise fixed at 50 entries, independent of InterfaceCount.
                        SharedMemoryRegion.InterfaceStatus = new ComponentStatus[50];
                        for (int i = 0; i < SharedMemoryRegion.InterfaceStatus.Count(); ++i)
                            SharedMemoryRegion.InterfaceStatus[i] = (ComponentStatus)brHandle.ReadInt32();
                    }
                }
                catch { }
            }
            // When the region could not be opened, ClientCount stays 0, so callers cannot tell
            // this apart from a region that reports no clients.
            return SharedMemoryRegion;
        }

        const int MaxNALTimeout = -1;
        static bool _errorStoppingNAL;
        static bool _errorStartingNAL;
        const int MaxTcpipTimeout = -1;
        static bool _errorStoppingStack;
        static bool _errorStartingStack;
        public static bool ERRORStartingSubSystem;

        static bool _nalIsInitialized;
        static bool _stackisInitialized;

        /// <summary>
        /// Polls the client count about every 100 ms until it reaches zero or less. The timeout is
        /// in milliseconds: with 5000 it returns false after just over five seconds of non-zero
        /// counts, and with zero or a negative value it returns false after the first sleep.
        /// </summary>
        public static bool WaitforRTTCP_IPAttachedProcessToExit(int timeout)
        {
            DateTime fromTime = DateTime.Now;
            bool clientcountIs0 = false;

            do
            {
                // A region that cannot be read yields ClientCount 0, which ends the wait with
                // true.
                clientcountIs0 = TcpIp_Stack_Shared_Memory_Region_To_TcpStackControl().ClientCount <= 0;
                if (!clientcountIs0)
                {
                    Thread.Sleep(100);
                    // The elapsed time is only checked after a sleep, so a zero count on the first
                    // read returns true immediately.
                    if (DateTime.Now - fromTime > new TimeSpan(0, 0, 0, 0, timeout))
                        return false;
                }
            } while (!clientcountIs0);

            // RTTCP_IP process should have exited
            return true;
        }

        /// <summary>
        /// Upper limit on the combined real-time and proxy process count checked in
        /// AllowSubSystemToStop; 220 processes are allowed and 221 are refused.
        /// </summary>
        const int MaxProcessesToForceStop = 220;
        static bool _startingFromStack;

        /// <summary>
        /// Adds unhandled exception handling for the UI thread
        /// </summary>
        public static void AttachUnhandledExceptions()
        {
            // Handles exceptions on the application's dispatcher. It dereferences BoundWindow, so
            // BindCommandsToWindow must have run before any exception reaches this handler.
            Application.Current.DispatcherUnhandledException += (sender, args) =>
            {
                BoundWindow.Dispatcher.Invoke(() =>
                {
                    var headerText = "An unexpected error has occurred";
                    string overrideText = null;
                    var rtxException = args.Exception as RTX64Win32Exception;
                    // Only this specific RTX64 error code gets the configuration-specific header
                    // and reinstall text; every other exception uses the generic header and the
                    // exception's own text.
                    if (rtxException != null && rtxException.ErrorCode == 0x2000005B)
                    {
                        headerText = "Error retrieving Subsystem configuration";
                        overrideText = "The RTX64 Control Panel was unable to retrieve Subsystem configuration information.  Please reinstall RTX64 Runtime.";
                    }
                    var dialog = new ExceptionDialog
                    {
                        Owner = BoundWindow,
                        DialogTitleText = BoundWindow.Title,
                        HeaderText = headerText,
                        ErrorType = MessageBoxImage.Warning,
                        OverrideExceptionText = overrideText,
                        ExceptionToDisplay = args.Exception
                    };
                    // Modal dialog owned by the main window; a true result means the user chose to
                    // close the application.
                    var answer = dialog.ShowDialog();

                    // Marked handled before the shutdown decision, so the dispatcher does not also
                    // treat the exception as fatal.
                    args.Handled = true;
                    if (answer.GetValueOrDefault())
                    {
                        // Shutdown exits with code 0 even after an error. The cleanup below still
                        // runs in this handler call, since Shutdown does not return control by
                        // throwing.
                        Application.Current.Shutdown(0);
                    }

                    // Reset the commands and navigate back
                    Extensions.ClearRoutedCommands();
                    BoundWindow.Focus();

                    // Returns to the previous page so the page that raised the error is left
                    // behind; if there is no back history, the frame stays where it is.
                    if (BoundWindow.PageFrame.CanGoBack)
                        BoundWindow.PageFrame.GoBack();
                });
            };
        }

        /// <summary>
        /// Binds all the RoutedCommands to the target window
        /// </summary>
        /// <param name="window">The window to add the compiled and implemented commands to</param>
        public static void BindCommandsToWindow(MainWindow window)
        {
            // Stored first, because the exception handler, navigation and the force-stop dialog
            // all read BoundWindow.
            BoundWindow = window;
            // Reflection over the non-public static fields of every part of this partial class, so
            // any private static CommandBinding field declared anywhere in RoutedCommands is
            // picked up without registration.
            var fieldsToAdd = typeof(RoutedCommands).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            foreach (var field in fieldsToAdd)
            {
                // The type must match CommandBinding exactly; fields declared as a derived type
                // are skipped, as are null fields.
                if (field.FieldType != typeof(System.Windows.Input.CommandBinding))
                {
                    continue;
                }
                var binding = field.GetValue(null) as System.Windows.Input.CommandBinding;
                if (binding != null)
                {
                    var dt = DateTime.Now;
                    var timestamp = $"[{dt.ToShortDateString().PadRight(10)} {dt:HH:mm:ss}.{dt.Millisecond:D3}]";
                    window.CommandBindings.Add(binding);
                }
            }
        }

        #region Network Connectivity
        /// <summary>
        /// Decides HaveNetworkConnection by fetching the help URL and looking for a marker string
        /// in the returned page. This is a real fetch, not just a link check.
        /// </summary>
        private static void UpDateNetworkConnectivity()
        {
            // No network interface available means no connection, with no request made.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                HaveNetworkConnection = false;
                return;
            }

            // The URL comes from the registry value cached in Rtx64HelpUrl.
            var helpWebRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(Rtx64HelpUrl));
            WebResponse response = null;
            try
            {
                var proxyAddress = Environment.GetEnvironmentVariable("HTTP_PROXY");
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    var proxyCredential = Environment.GetEnvironmentVariable("HTTP_PROXY_CREDENTIALS");
                    var proxy = new WebProxy { Address = new Uri($"http://{proxyAddress}") };
                    if (!string.IsNullOrEmpty(proxyCredential))
                    {
                        // Credentials are read as user:password. Only the first two parts are
                        // used, so a value of user:pass:word yields the password pass.
                        var credentialInfo = proxyCredential.Split(':');
                        if (credentialInfo.Length > 1)
                        {
                            // The password is copied character by character into a SecureString
                            // for the NetworkCredential constructor.
                            var password = credentialInfo[1];
                            var userPass = new SecureString();
                            foreach (var c in password)
                            {
                                userPass.AppendChar(c);
                            }
                            proxy.Credentials = new NetworkCredential(credentialInfo[0], userPass);
                        }
                    }
                    helpWebRequest.Proxy = proxy;
                }
                // GetResponse throws for HTTP error statuses and for connection failures; both
                // land in the catch below.
                response = helpWebRequest.GetResponse();
                var stream = response.GetResponseStream();
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        var text = reader.ReadToEnd();
                        // An empty body leaves HaveNetworkConnection unchanged.
                        if (!string.IsNullOrEmpty(text))
                        {
                            // True only if the page contains this marker; any other page sets it
                            // to false.
                            HaveNetworkConnection = text.Contains("MadCap.Utilities.Url");
                        }
                    }
                }
                response.Close();
            }
            catch (Exception)
            {
                // Any failure leaves HaveNetworkConnection at its previous value and only closes
                // the response if one was received.
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// Runs the connectivity check once now and again on every network availability change,
        /// each time on a background task so the web request never blocks the caller. Each call
        /// adds another handler.
        /// </summary>
        public static void RegisterForNetworkConnectivity()
        {
            NetworkChange.NetworkAvailabilityChanged += async (sender, args) =>
            {
                await Task.Factory.StartNew(UpDateNetworkConnectivity);
            };
            Task.Factory.StartNew(UpDateNetworkConnectivity);
        }
        #endregion

        #region Paths to support utilities

        const string AnalyzerUtilityName = "Analyzer.exe";
        const string MonitorUtilName = "RTX64Monitor.exe";
        const string TaskManagerName = "RTX64TaskManager.exe";
        const string Rtx64HelpViewer = "rtx64helpviewer.exe";

        /// <summary>
        /// Looked up next to the control panel's own assembly, unlike the monitor and task manager
        /// utilities, which are looked up under Program Files.
        /// </summary>
        static string AnalyzerUtilityPath
        {
            get
            {
                return Path.Combine(BasePath, AnalyzerUtilityName);
            }
        }
        /// <summary>
        /// Fixed install location under the Program Files folder of this process. It does not
        /// depend on the Rtx64Common variable.
        /// </summary>
        static string MonitorUtilPath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"RennoLix\RTX64\bin"), MonitorUtilName);
            }
        }
        static string TaskManagerPath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"RennoLix\RTX64\bin"), TaskManagerName);
            }
        }

        #endregion

        #region USB Device event monitoring
        /// <summary>
        /// Set while a WMI watcher exists, and cleared by UnRegisterForUsbEvents.
        /// </summary>
        private static ManagementEventWatcher UsbEventWatcher { get; set; }
        /// <summary>
        /// The awaited Task.Run only queues watcher creation onto the main window's dispatcher, so
        /// the returned task completes before the watcher has actually started.
        /// </summary>
        public static async Task RegisterForUsbEvents()
        {
            await Task.Run(() =>
            {
                MainWindow.This.Dispatcher.InvokeAsync(() =>
                {
                    // Privileges are enabled on the WMI scope before the query is issued.
                    var scope = new System.Management.ManagementScope(@"root\CIMV2")
                    {
                        Options = { EnablePrivileges = true }
                    };
                    try
                    {
                        // WMI polls every second for creation, deletion or modification of USB
                        // controller-to-device associations.
                        var query = new System.Management.WqlEventQuery
                        {
                            EventClassName = "__InstanceOperationEvent",
                            WithinInterval = new TimeSpan(0, 0, 0, 1),
                            Condition = "TargetInstance ISA 'Win32_USBControllerdevice'"
                        };

                        UsbEventWatcher = new System.Management.ManagementEventWatcher(scope, query);
                        // Each event is processed on a thread-pool task so the WMI delivery thread
                        // is not held while the event's properties are examined.
                        UsbEventWatcher.EventArrived +=
                            new System.Management.EventArrivedEventHandler(
                            async (sender, args) =>
                            {
                                await Task.Run(() =>
                                {
                                    var dt = DateTime.Now;
                                    var timestamp = $"[{dt.ToShortDateString().PadRight(10)} {dt:HH:mm:ss}.{dt.Millisecond:D3}]";
                                    // Scans every embedded object in the event, such as the target
                                    // instance, and checks whether any of its property values
                                    // contains either of the two hardware ID substrings, ignoring
                                    // case.
                                    var isRtLicForAgentNIFPGAUsb = args.NewEvent
                                        .Properties.Cast<PropertyData>()
                                        .Where(prop => prop.Value is ManagementBaseObject)
                                        .Select(prop => prop.Value as ManagementBaseObject)
                                        .Any(mb => mb.Properties.Cast<PropertyData>()
                                            .Any(subprop =>
                                                subprop.Value != null &&
                                                (subprop.Value.ToString().ToLowerInvariant().Contains(@"vid_0529&pid_0001") || subprop.Value.ToString().ToLowerInvariant().Contains(@"vid_0529&pid_0003"))));

                                    // Events for any other USB device are ignored.
                                    if (!isRtLicForAgentNIFPGAUsb)
                                    {
                                        return;
                                    }

                                    // Clearing the cached licence data makes the next read of
                                    // RtLics fetch it again; this happens even when there is no
                                    // bound window.
                                    HomePage.RtLics = null;
                                    if (BoundWindow == null)
                                    {
                                        return ;
                                    }

                                    // The reload and the installed-software refresh run on the UI
                                    // thread, because they update page state.
                                    MainWindow.This.Dispatcher.InvokeAsync(async () =>
                                    {
                                        // updating rtlics here will auto update the status on the page
                                        var _ = HomePage.RtLics; 
                                        await HomePage.UpdateInstalledSoftwareCollection();
                                    });
                                });
                            });

                        // If Start or any step above throws ManagementException, no USB
                        // notifications are delivered and the panel carries on without them.
                        UsbEventWatcher.Start();
                    }
                    catch (ManagementException)
                    {
                        // USB might not be supported, ignore and move on
                    }
                });
            });
        }
        /// <summary>
        /// Stops and disposes the watcher and clears it, so calling this again, or before
        /// registering, does nothing.
        /// </summary>
        public static void UnRegisterForUsbEvents()
        {
            if (UsbEventWatcher == null)
            {
                return;
            }
            UsbEventWatcher.Stop();
            UsbEventWatcher.Dispose();
            UsbEventWatcher = null;
        }
        #endregion

        #region NavigateToHomePage
        /// <summary>
        /// Executes the navigation command with the page name HomePage as its parameter and the
        /// bound window as its target.
        /// </summary>
        public static void NavigateToHomePage()
        {
            NavigateToPageCmd.Execute("HomePage", BoundWindow);
        }
        #endregion

        #region  Detect IE is configured as standard browser
        /// <summary>
        /// Returns the executable name for the user's default http handler, or null when the
        /// handler's ProgId has no shell open command under HKEY_CLASSES_ROOT.
        /// </summary>
        static string GetStandardBrowserPath()
        {
            string browserPath = "msedge.exe";
            string browserClassName = "msedge";
            bool isNotConfigured = false;
            // The per-user UserChoice ProgId wins. If the key or value is missing, the default
            // class name and executable set above are used.
            using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                var userChoiceValue = userChoiceKey?.GetValue("Progid");
                if (userChoiceValue != null)
                {
                    // The lowercased ProgId is matched by substring in the order listed, and the
                    // first match picks the executable. A ProgId matching none of them keeps the
                    // default executable but is still used for the registry check below.
                    browserClassName = userChoiceValue.ToString().ToLowerInvariant();
                    if (browserClassName.Contains("chrome"))
                        browserPath = "chrome.exe";
                    else if (browserClassName.Contains("firefox"))
                        browserPath = "firefox.exe";
                    else if (browserClassName.Contains("safari"))
                        browserPath = "safari.exe";
                    else if (browserClassName.Contains("opera"))
                        browserPath = "opera.exe";
                    else if (browserClassName.Contains("edge"))
                        browserPath = "msedge.exe";
                }
            }

            // The ProgId itself, not the chosen executable, decides whether a browser is
            // configured: the open command key must exist under that class name.
            var browserOpenCommandSubpath = $@"{browserClassName}\shell\open\command";
            using (RegistryKey browserOpenKey = Registry.ClassesRoot.OpenSubKey(browserOpenCommandSubpath))
            {
                if (browserOpenKey == null)
                {
                    isNotConfigured = true;
                }
            }
            // In that case null is returned even though an executable name was chosen above.
            if (isNotConfigured)
            {
                browserPath = null;
            }
            return browserPath;
        }

        /// <summary>
        /// Only checks that the executable file exists at its standard location under the Program
        /// Files folder of this process.
        /// </summary>
        static bool InternetExplorerIsInstalled()
        {
            var found = File.Exists((Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) ?? "") +
                                    "\\Internet Explorer\\iexplore.exe");
            return found;
        }

        #endregion

        #region Properly start and stop the TCPIP stack
        /// <summary>
        /// NAL counts as installed and configured exactly when the subsystem is configured.
        /// </summary>
        private static bool IsNALInstalledAndConfigured
        {
            get { return Security.IsSubSystemConfigured; }
        }
        private static bool IsNALRunning
        {
            get { return IsNALInstalledAndConfigured && ConfigRtxNetworkNal.Started; }
        }
        /// <summary>
        /// At most one page is updated, and the home page takes priority when both are passed. If
        /// both are null, nothing changes.
        /// </summary>
        private static void updateNalStatusOnPage(HomePage homepage, ConfigStackBehavior networkConfigPage, bool starting)
        {
            if (starting && homepage != null)
            {
                homepage.NalStatus = "Started";
            }
            else if (!starting && homepage != null)
            {
                homepage.NalStatus = "Stopped";
            }
            else if (starting && networkConfigPage != null)
            {
                networkConfigPage.NalStatusSentence = "Started";
            }
            else if (!starting && networkConfigPage != null)
            {
                networkConfigPage.NalStatusSentence = "Stopped";
            }

        }

        /// <summary>
        /// The stack counts as configured either when the subsystem is configured or when the
        /// RT-TCP/IP component is not installed at all.
        /// </summary>
        private static bool IsStackInstalledAndConfigured
        {
            get { return Security.IsSubSystemConfigured || !Security.IsRttcpIpInstalled; }
        }
        private static bool IsStackRunning
        {
            get { return IsStackInstalledAndConfigured && ConfigRtxNetworkTcpip.Started; }
        }
        #endregion

        #region Page monitoring
        /// <summary>
        /// Public so callers can inspect it; it is replaced on each RegisterForServiceEvents call,
        /// and the DoWork loop reads its cancellation flag through this field.
        /// </summary>
        public static BackgroundWorker ServiceWatcherWorker;

        /// <summary>
        /// Polls the three RTX64 services on a background worker and refreshes the home page status
        /// panel when they settle. Stop it with UnRegisterForServiceEvents.
        /// </summary>
        public static void RegisterForServiceEvents()
        {
            ServiceWatcherWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            ServiceWatcherWorker.DoWork += (sender, e) =>
            {
                // serviceNames and previousStates are parallel arrays matched by index.
                string[] serviceNames = { "Rtx_Halext", "Rtx_Rtss", "RTX64Server" };
                // Every service is assumed Stopped at start, so the first pass counts as a change
                // only if some service is in another state.
                ServiceControllerStatus[] previousStates = { ServiceControllerStatus.Stopped, ServiceControllerStatus.Stopped, ServiceControllerStatus.Stopped };

                // One pass sleeps 300 ms after each service and 100 ms at the end, so a pass takes
                // a little over one second.
                do
                {
                    int runningCount = 0, stoppedCount = 0;
                    bool Updated = false;
                    for (var index = 0; index < serviceNames.Length; ++index)
                    {

                        using (var service = new ServiceController(serviceNames[index]))
                        {
                            try
                            {
                                service.Refresh();
                                var currentStatus = service.Status;
                                switch (currentStatus)
                                {
                                    case ServiceControllerStatus.Stopped:
                                        ++stoppedCount;
                                        break;
                                    case ServiceControllerStatus.Running:
                                        ++runningCount;
                                        break;
                                    default:
                                        break;
                                }
                                // The recorded state is updated even when no refresh follows, so a
                                // later pass compares against the intermediate state.
                                if (previousStates[index] != currentStatus)
                                {
                                    Updated = true;
                                    previousStates[index] = currentStatus;
                                }
                            }
                            catch (Exception exc)
                            {
                                Error.DisplayException("Error monitoring service states", exc);
                            }
                            // The per-service sleep is skipped once cancellation is requested, so
                            // the pass finishes quickly.
                            if (!ServiceWatcherWorker.CancellationPending) {
                                System.Threading.Thread.Sleep(300);
                            }
                        }
                    }

                    // The panel refreshes only on a change that leaves all three services in the
                    // same state. For example, after a pass with two running and one
                    // start-pending, no refresh happens; the pass where the third reaches Running
                    // is a change and all three are running, so the panel refreshes.
                    if (Updated)
                    {
                        // A service whose status query threw counts as neither running nor
                        // stopped, so its pass cannot trigger a refresh.
                        if (runningCount == serviceNames.Length || stoppedCount == serviceNames.Length)
                        {
                            var dt = DateTime.Now;
                            var timestamp = $"[{dt.ToShortDateString().PadRight(10)} {dt:HH:mm:ss}.{dt.Millisecond:D3}]";
                            if (CurrentPage is HomePage)
                            {
                                var page = CurrentPage as HomePage;
                                // The page's own dispatcher is used when the worker is off the UI
                                // thread. Failures in the panel update are swallowed so the
                                // monitoring loop keeps going.
                                if (page.CheckAccess())
                                {
                                    try
                                    {
                                        page.UpdateHomePageStatusPanel();
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    page.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            page.UpdateHomePageStatusPanel();
                                        }
                                        catch
                                        {
                                        }
                                    });
                                }
                            }
                        }
                    }
                    // The loop exits at the end of the pass in which CancelAsync was observed.
                    if (!ServiceWatcherWorker.CancellationPending)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                } while (!ServiceWatcherWorker.CancellationPending);
            };
            ServiceWatcherWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs the optional action and then invalidates the page's rendering on the page's own
        /// thread. It runs them directly when already on that thread, and queues them otherwise.
        /// </summary>
        internal static void InvalidatePage(object pageObject, Action action = null)
        {
            var page = pageObject as Page;
            // Anything that is not a Page is ignored, and the action is not run either.
            if (page == null)
            {
                return;
            }

            if (page.CheckAccess())
            {
                action?.Invoke();
                page.InvalidateVisual();
            }
            else
            {
                // BeginInvoke returns at once, so the caller does not wait for the action to
                // finish.
                page.Dispatcher.BeginInvoke(
                new Action(() =>
                    {
                        action?.Invoke();
                        page.InvalidateVisual();
                    }), null);
            }
        }

        /// <summary>
        /// Stops and releases the registry monitor and clears the field, which lets
        /// RegisterForRegistryChanges start a new one later.
        /// </summary>
        public static void UnRegisterForRegistryEvents()
        {
            RegistryMonitorStatus?.Stop();
            RegistryMonitorStatus?.Dispose();
            RegistryMonitorStatus = null;
        }

        /// <summary>
        /// Only requests cancellation; the worker's loop ends at the end of its current pass.
        /// </summary>
        public static void UnRegisterForServiceEvents()
        {
            ServiceWatcherWorker?.CancelAsync();
        }

        internal static event EventHandler SubsystemIsTransitioningEvent;
        internal static event EventHandler SubsystemForceStopTimoutCheckerEvent;

        /// <summary>
        /// Fills both lists with the processes that block a subsystem stop. Real-time processes are
        /// dropped if they have exited, are RTK processes or are hidden names. Windows proxy
        /// processes are dropped if they have exited or are this process. It returns false as soon
        /// as a Windows process cannot be queried.
        /// </summary>
        public static bool BuildRunningProcessList(out List<RTProcess> rtProcessList, out List<Process> windowsProcessList)
        {
            // The proxy list is derived from the real-time list before that list is filtered.
            rtProcessList = RTProcess.EnumerateProcesses();
            windowsProcessList = RTProcess.EnumerateProxyProcesses(rtProcessList);

            List<RTProcess> itemsToRemove = new List<RTProcess>();
            // Reset before the scan and then OR-ed per process, so it ends true if any non-exited,
            // non-RTK process name ends with the second HiddenProcess entry.
            _rtNalIsRunning = false;
            foreach (
                var item in
                    rtProcessList)
            {
                if (item.HasExited)
                {
                    itemsToRemove.Add(item);
                    continue;
                }

                if (item.IsRtkProcess)
                {
                    itemsToRemove.Add(item);
                    continue;
                }

                bool isHiddenProcess = false;
                bool rtNalIsRunning = false;
                // Names are compared by case-insensitive suffix, so a process whose name ends with
                // a hidden entry is hidden too.
                foreach (var hiddenProc in HiddenProcess)
                {
                    if (item.ProcessName.ToLowerInvariant().EndsWith(hiddenProc.ToLowerInvariant()))
                    {
                        isHiddenProcess = true;
                    }

                    if (item.ProcessName.ToLowerInvariant().EndsWith(HiddenProcess[1].ToLowerInvariant()))
                    {
                        rtNalIsRunning = true;
                    }
                }
                // This is set once any remaining process matches, so after the loop it reflects
                // all processes examined. Items already removed as exited or RTK do not update
                // it.
                _rtNalIsRunning |= rtNalIsRunning;
                if (isHiddenProcess)
                {
                    itemsToRemove.Add(item);
                }
            }
            // Removal is deferred until after the loop, because the list cannot be changed while
            // it is being enumerated.
            foreach (var item in itemsToRemove)
            {
                rtProcessList.Remove(item);
            }

            // Every running Windows process whose name contains Ksrtm is added too; this match is
            // case-sensitive.
            foreach (var item in Process.GetProcesses().ToList())
            {
                if (item.ProcessName.Contains("Ksrtm"))
                    windowsProcessList.Add(item);
            }

            var removeWin32Items = new List<Process>();

            // Captured so the control panel never lists itself as a process to stop.
            var currentProcess = Process.GetCurrentProcess();

            // HasExited can throw when the process cannot be opened, for example for lack of
            // rights.
            foreach (var item in windowsProcessList)
            {
                try
                {
                    if (item.HasExited)
                    {
                        removeWin32Items.Add(item);
                        continue;
                    }
                    if (item.Id == currentProcess.Id)
                    {
                        removeWin32Items.Add(item);
                        continue;
                    }
                }
                catch (Win32Exception ex)
                {
                    removeWin32Items.Add(item);
                    // Native error 5 is access denied and gets its own message suggesting a
                    // restart with Administrator rights. Any other Win32 error reports the process
                    // name and the extended error text.
                    Error.DisplayDialog(ex.NativeErrorCode == 0x05
                            ? "The RTX64 Subsystem cannot be stopped.\nThere was an error getting process information. Access is denied.\n\nPlease relaunch the utility with Administrator permissions."
                            : $"The RTX64 Subsystem cannot be stopped.\nError getting process information for {item.ProcessName}.\n\n{Error.GetExtendedExceptionMessage(ex)}", MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Returning here leaves windowsProcessList only partly filtered; callers treat
                    // false as a reason not to stop.
                    return false;
                }
                catch (Exception ex)
                {
                    removeWin32Items.Add(item);
                    Error.DisplayDialog($"The RTX64 Subsystem cannot be stopped.\nError getting process information for {item.ProcessName}.\n\n{Error.GetExtendedExceptionMessage(ex)}", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            foreach (var item in removeWin32Items)
            {
                windowsProcessList.Remove(item);
            }
            return true;
        }
        #endregion

        #region Subsystem status retrieval
        /// <summary>
        /// Thin wrapper so AllowSubSystemToStop can catch failures of the debugger query
        /// separately.
        /// </summary>
        private static bool IsDebuggerRunning()
        {
            return RTProcess.IsRealTimeDebuggerActive();
        }
        #endregion

        /// <summary>
        /// Decides whether a subsystem stop may go ahead. stopChoice stays Cancel unless the
        /// force-stop dialog is shown and sets it.
        /// </summary>
        internal static bool AllowSubSystemToStop(out ForceStopSubsystemChoice stopChoice)
        {
            stopChoice = ForceStopSubsystemChoice.Cancel;

            // Any state other than STARTED is allowed to stop without checks.
            if (ControlSubsystem.StateEx != SubsystemState.STARTED)
            {
                return true;
            }

            try
            {
                if (IsDebuggerRunning())
                {
                    Error.DisplayError(
                        "The RTX64 Subsystem cannot be stopped while the RTX64 Debugger is running.  Please end the debugging session before stopping the subsystem.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Error.DisplayDialog(
                    $"Error querying real-time debugger status.\n\n{Error.GetExtendedExceptionMessage(ex)}",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            List<RTProcess> rtProcesses;
            List<Process> winProcesses;
            // BuildRunningProcessList has already shown its own error dialog when it returns
            // false.
            if (!BuildRunningProcessList(out rtProcesses, out winProcesses))
            {
                return false;
            }

            // The limit applies to the combined count; 200 real-time and 21 proxy processes make
            // 221, which is refused.
            if (rtProcesses.Count + winProcesses.Count > MaxProcessesToForceStop)
            {
                Error.DisplayError(
                    "The RTX64 Subsystem cannot be stopped, as there are too many real-time and/or proxy processes currently running. Please reduce the number of running real-time and/or proxy processes to 220 or fewer and try again");
                return false;
            }

            // With nothing running, the stop is allowed and stopChoice remains Cancel.
            if (rtProcesses.Count == 0 && winProcesses.Count == 0)
            {
                return true;
            }

            // Bring up the ForceStopSubSystem dialog
            var forceStopSubsystem = new ForceStopSubSystem
            {
                Owner = BoundWindow,
                WinProcesses = winProcesses,
                RtProcesses = rtProcesses
            };
            var answer = forceStopSubsystem.ShowDialog();
            // The choice is copied whatever the dialog's result, so a cancelled dialog still
            // reports its StopChoice.
            stopChoice = forceStopSubsystem.StopChoice;
            // Every process object is disposed once the dialog has closed, so none of them may be
            // used after this method returns.
            foreach (var item in winProcesses)
            {
                item.Dispose();
            }
            foreach (var item in rtProcesses)
            {
                item.Dispose();
            }
            // A dialog closed without a result counts as refusal; otherwise the dialog's true or
            // false is returned.
            if (!answer.HasValue)
            {
                return false;
            }
            return answer.Value;
        }
        #endregion
    }
}
