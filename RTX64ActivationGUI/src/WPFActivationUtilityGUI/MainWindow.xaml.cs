/*
 * Hosts a single-instance WPF window that lists installed licenses, activates new ones (over the
 * network, through a fingerprint file or by importing a license file) and splits the machine's
 * logical cores between Windows and the real-time subsystem. Nearly every action is a routed
 * command whose Executed handler marks the command running, runs an external command-line utility
 * through CommandLine, and in the completion callback updates bindable properties and clears the
 * running flag. Each CanExecute handler reports false while its own command is running. Results
 * reach the UI thread through SafeCall, and property setters raise PropertyChanged and recompute
 * dependent flags such as EnableNetworkActivation and ConfigureExpander.IsEnabled. Startup, USB
 * device events, license-file changes and successful imports re-run the same sequence of status
 * commands, and a ten-second timer re-probes the license server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RennoLix.RTX64.Utility;
using Microsoft.Win32;
using Rtx64ControlPanel;
using Control = System.Windows.Controls.Control;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using TextBox = System.Windows.Controls.TextBox;

namespace WPFActivationUtilityGUI
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Named system mutex that is acquired in the constructor and released in
        /// ActivationMainWindowClosing. A second instance fails to take it and ends itself. A mutex
        /// is owned by the thread that acquired it, so the release has to happen on the same UI
        /// thread that took it.
        /// </summary>
        private readonly Mutex _singleInstanceMutex;
        /// <summary>
        /// The "Global\\" prefix puts the mutex in the machine-wide kernel object namespace, so
        /// instances started in different user sessions still find the same object.
        /// </summary>
        private const string MutextName = "Global\\RTX64ActivationUtilitySingleton4.5.5";
        /// <summary>
        /// Held in a field so the watcher created by AddFileLicenseWatcher stays referenced and
        /// keeps raising events for the lifetime of the window.
        /// </summary>
        private FileSystemWatcher _licenseFileSystemWatcher;
        private int _numOfLics;

        /// <summary>
        /// Static handle to the running window, set first thing in the constructor.
        /// RegisterForNetworkConnectivity is static and uses it as the command target, so it must
        /// not be called before a window exists.
        /// </summary>
        public static MainWindow This;

        /// <summary>
        /// License count taken from the last GetLicenses run. The setter does nothing when the
        /// value is unchanged and raises no PropertyChanged. Instead it queues
        /// UpdateLabelForLicense with BeginInvoke, so it may be assigned from any thread without
        /// touching controls directly.
        /// </summary>
        public int NumberOfLicenses
        {
            get { return _numOfLics; }
            set
            {
                if (_numOfLics == value)
                {
                    return;
                }
                _numOfLics = value;
                Dispatcher.BeginInvoke(new Action(UpdateLabelForLicense));
            }
        }

        /// <summary>
        /// Shows the empty-table hint only when the count is exactly 0. Hidden rather than
        /// Collapsed keeps the hint's layout space reserved in both states.
        /// </summary>
        private void UpdateLabelForLicense()
        {
            if (_numOfLics == 0)
            {
                EmptyComponentTableHint.Visibility = Visibility.Visible;
            }
            else
            {
                EmptyComponentTableHint.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Null means the installation has not been queried yet. The first read of RuntimeInstalled
        /// fills it and it is never cleared.
        /// </summary>
        private bool? _runtimeInstalled;

        /// <summary>
        /// Is the Rtx64 runtime installed
        /// </summary>
        public bool RuntimeInstalled
        {
            get
            {
                // The feature query runs once per process. Installing or removing the runtime
                // while the window is open is not reflected until the application restarts. The
                // path returned through the out parameter is discarded.
                if (!_runtimeInstalled.HasValue)
                {
                    var runtime64Path = "";
                    _runtimeInstalled = Product.IsFeatureInstalledEx("RTX64", 4, out runtime64Path);
                }
                return _runtimeInstalled.Value;
            }
        }

        /// <summary>
        /// Set to false at the start of every GetLicenses rebuild and then ORed with the state of
        /// each runtime license line, so any one usable runtime license makes it true.
        /// </summary>
        private bool _runtimeIsLicencedAndInstalled;
        public bool RuntimeIsLicencedAndInstalled
        {
            get
            {
                return _runtimeIsLicencedAndInstalled;
            }
            set
            {
                // Assigning here and in LicensedCores both recompute ConfigureExpander.IsEnabled
                // from the same two values. The core-configuration panel is enabled only when at
                // least one core is licensed and a runtime license is usable, whichever of the two
                // changes last.
                _runtimeIsLicencedAndInstalled = value;
                this.OnNotifyPropertyChanged();
                ConfigureExpander.IsEnabled = LicensedCores > 0 && _runtimeIsLicencedAndInstalled;
            }

        }

        /// <summary>
        /// Window title text, rebuilt on every read. " Evaluation" is inserted when either the
        /// runtime or the SDK edition query returns EVAL. For example, a non-evaluation runtime
        /// with an evaluation SDK still yields the base name followed by " Evaluation Activation
        /// and Configuration".
        /// </summary>
        public string ApplicationName
        {
            get
            {
                var edition = Utility.CheckEdition("RTX64", 4);
                var name = "RTX64";
                if (Utility.RTX64_Edition.EVAL == edition || Utility.RTX64_Edition.EVAL == Utility.CheckEdition("SDK64", 4))
                {
                    name += " Evaluation";
                }
                name += " Activation and Configuration";
                return name;
            }
        }

        /// <summary>
        /// A Visibility rather than a bool so it can bind straight to a warning element.
        /// HasBootConfig keeps it as the inverse of that flag, and GetLicenses forces it Visible
        /// when the runtime is not installed.
        /// </summary>
        private Visibility _bootConfigValid;

        public Visibility BootConfigValid
        {
            get { return _bootConfigValid; }
            set
            {
                _bootConfigValid = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private string _currentConfig;

        public string CurrentConfig
        {
            get
            {
                return _currentConfig;
            }
            set
            {
                _currentConfig = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private bool _hasBootConfig;

        /// <summary>
        /// Set by GetBootConfigurationStatus. Besides notifying, it flips BootConfigValid and
        /// refreshes the CurrentConfig summary text.
        /// </summary>
        public bool HasBootConfig
        {
            get
            {
                return _hasBootConfig;
            }
            set
            {
                _hasBootConfig = value;
                this.OnNotifyPropertyChanged();
                // Visible exactly when no boot configuration exists, so the warning shows in the
                // unconfigured state.
                BootConfigValid = value ? Visibility.Hidden : Visibility.Visible;
                if (!_hasBootConfig)
                {
                    CurrentConfig = "Cores not configured";
                    return;
                }
                // When the registry read fails, CurrentConfig keeps whatever text it had before.
                // On success, a request of 3 Windows cores and 1 RTSS core produces "Cores:
                // Windows 3, RTSS 1".
                int windowsProcessors;
                int rtxProcessors;
                var success = WPFActivationUtilityGUI.WindowsCores.GetProcessorRequestedRegistryValues(out windowsProcessors, out rtxProcessors);
                if (success)
                {
                    CurrentConfig = string.Format("Cores: Windows {0}, RTSS {1}", windowsProcessors, rtxProcessors);
                }
            }
        }

        /// <summary>
        /// Remembers which license expanders are open, keyed by the GetLicKey value of each
        /// expander. GetLicenses throws the rows away and rebuilds them, and this dictionary lets
        /// it re-open the same licenses afterward. The Expanded and Collapsed handlers add and
        /// remove keys, and a delete removes the entry stored under the license tag.
        /// </summary>
        private readonly Dictionary<string, Expander> _expanderDict = new Dictionary<string, Expander>(); 

        private Visibility _error = Visibility.Hidden;
        public Visibility Error
        {
            get { return _error; }
            set
            {                
                _error = value;
                this.OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The stock Windows warning icon, converted once when the window is constructed through
        /// the ToImageSource extension so XAML can bind to it.
        /// </summary>
        public System.Windows.Media.ImageSource WarningIcon { get; } = System.Drawing.SystemIcons.Warning.ToImageSource();

        private string _errorText;

        /// <summary>
        /// Every command callback reports failures here; an empty string means the last action
        /// succeeded.
        /// </summary>
        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                _errorText = value;
                this.OnNotifyPropertyChanged();
                // The error area hides only when the text is empty and a nodelock is present.
                // Without a nodelock it stays visible even after a successful action, so the
                // hardware message set by CheckForNodelock remains on screen. NodelockPresent must
                // therefore be assigned before ErrorText for the visibility to use the new value.
                Error = string.IsNullOrEmpty(value) && NodelockPresent ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private bool _needReboot;

        /// <summary>
        /// True when the Windows core count requested in the registry differs from the numproc
        /// value of the running boot line. DisplayStatusChange turns it into a restart prompt.
        /// </summary>
        public bool NeedReboot
        {
            get { return _needReboot; }
            set
            {
                _needReboot = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private bool _configurationChanged;

        /// <summary>
        /// True when the RTSS core count changed without requiring a restart. DisplayStatusChange
        /// then asks the user to restart the subsystem instead of the machine.
        /// </summary>
        public bool ConfigurationChanged
        {
            get { return _configurationChanged; }
            set
            {
                _configurationChanged = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private bool _nodelockPresent;

        /// <summary>
        /// Result of the "-hasndlk" query. It feeds ErrorText visibility, activation CanExecute and
        /// EnableNetworkActivation. Its setter does not recompute EnableNetworkActivation itself;
        /// that happens the next time ConnectedToServer or ActivationKeyValidated is assigned.
        /// </summary>
        public bool NodelockPresent
        {
            get { return _nodelockPresent; }
            set
            {
                _nodelockPresent = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private string _donglesConnected = "none";

        /// <summary>
        /// Holds "none", "single" or "multiple" as set by ListDongles. Activation and fingerprint
        /// creation are allowed only for an empty value, "none" or "single", and "single" switches
        /// the utility to its "-dongle" mode.
        /// </summary>
        public string DonglesConnected
        {
            get { return _donglesConnected; }
            set
            {
                _donglesConnected = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private string _dongleText = "not";

        /// <summary>
        /// "not" when no dongle is found; otherwise a comma-separated list of the normalized dongle
        /// IDs built by ListDongles.
        /// </summary>
        public string DongleText
        {
            get { return _dongleText; }
            set
            {
                _dongleText = value;
                this.OnNotifyPropertyChanged();
            }
        }        

        private bool _bootConfigurationValid;

        /// <summary>
        /// Result of IsBootConfigurationValid for the current combo box selections. It is refreshed
        /// when the boxes are rebuilt, when either box loses focus and on every ConfigureCores
        /// CanExecute query.
        /// </summary>
        public bool BootConfigurationValid
        {
            get { return _bootConfigurationValid;}
            set
            {
                _bootConfigurationValid = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private int _licensedCores;
        /// <summary>
        /// Number of cores in rtxclientxx license
        /// </summary>
        public int LicensedCores
        {
            get { return _licensedCores; }
            set
            {
                _licensedCores = value;
                this.OnNotifyPropertyChanged();
                ConfigureExpander.IsEnabled = _licensedCores > 0 && RuntimeIsLicencedAndInstalled;
            }
        }
        
        /// <summary>
        /// Read once when the window is constructed. Both core lists and the validity check treat
        /// this as the total number of logical processors available to split.
        /// </summary>
        private int NumWindowsCores { get; } = WPFActivationUtilityGUI.WindowsCores.NumLogicalCores();

        private bool _connectedToServer;
        /// <summary>
        /// Set from the HTTP probe in ConnectToNetworkBindingEventHandlerDoWork. Network activation
        /// needs a reachable server, a validated key and a nodelock, so this setter recomputes that
        /// combination.
        /// </summary>
        public bool ConnectedToServer
        {
            get
            {
                return _connectedToServer;
            }
            set
            {
                _connectedToServer = value;
                this.OnNotifyPropertyChanged();
                EnableNetworkActivation = value && ActivationKeyValidated && NodelockPresent;
            }
        }

        private bool _activateOverNetworkExpand;
        /// <summary>
        /// ActivateOverNetworkExpand, SetBootConfigurationExpand, ActivateFingerPrintExpand and
        /// ImportLicenseExpand act as one accordion. Setting one to true sets the other three to
        /// false. Setting one to false only stores it and notifies, which is what stops the mutual
        /// assignments from recursing.
        /// </summary>
        public bool ActivateOverNetworkExpand
        {
            get
            {
                return _activateOverNetworkExpand;
            }
            set 
            {
                _activateOverNetworkExpand = value;
                this.OnNotifyPropertyChanged();
                if (!value)
                {
                    return;
                }
                ActivateFingerPrintExpand = false;
                SetBootConfigurationExpand = false;
                ImportLicenseExpand = false;
                // Pushes the text box's current text into its binding source when the network
                // panel opens, so ActivationKey and the validation state reflect what is already
                // typed.
                ActivationKeyTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private bool _setBootConfigurationExpand;
        public bool SetBootConfigurationExpand
        {
            get
            {
                return _setBootConfigurationExpand;
            }
            set
            {
                // Runs on every assignment, including the false assignments made when another
                // panel opens. The core lists and their selections are therefore rebuilt from the
                // registry each time, and any unsaved choice in the combo boxes is discarded.
                BuildConfigureCoresComboBoxes();
                _setBootConfigurationExpand = value;
                this.OnNotifyPropertyChanged();
                if (!value)
                {
                    return;
                }
                ActivateOverNetworkExpand = false;
                ActivateFingerPrintExpand = false;
                ImportLicenseExpand = false;
            }
        }

        private bool _activateFingerPrintExpand;
        public bool ActivateFingerPrintExpand
        {
            get
            {
                return _activateFingerPrintExpand;
            }
            set
            {
                _activateFingerPrintExpand = value;
                this.OnNotifyPropertyChanged();
                if (!value)
                {
                    return;
                }
                ActivateOverNetworkExpand = false;
                SetBootConfigurationExpand = false;
                ImportLicenseExpand = false;
                // Same refresh of the bound key as the network panel, applied to the fingerprint
                // panel's text box.
                FingerprintKeyTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private bool _importLicenseExpand;
        public bool ImportLicenseExpand
        {
            get
            {
                return _importLicenseExpand;
            }
            set
            {
                _importLicenseExpand = value;
                this.OnNotifyPropertyChanged();
                if (!value)
                {
                    return;
                }
                ActivateOverNetworkExpand = false;
                ActivateFingerPrintExpand = false;
                SetBootConfigurationExpand = false;
            }
        }

        private bool _activationKeyValidated;
        /// <summary>
        /// Switched by the ActivationValidationRule events: false when validation starts and true
        /// when it succeeds. Fingerprint creation needs only a valid key, while network activation
        /// also needs a server connection and a nodelock.
        /// </summary>
        public bool ActivationKeyValidated
        {
            get { return _activationKeyValidated; }
            set
            {
                _activationKeyValidated = value;
                this.OnNotifyPropertyChanged();
                EnableNetworkActivation = value && ConnectedToServer && NodelockPresent;
                EnbleFingerPrintActivation = value; 
            }
        }

        private bool _enableNetworkActivation;
        public bool EnableNetworkActivation
        {
            get { return _enableNetworkActivation; }
            set
            {
                _enableNetworkActivation = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private bool _enbleFingerPrintActivation;
        public bool EnbleFingerPrintActivation
        {
            get { return _enbleFingerPrintActivation; }
            set
            {
                _enbleFingerPrintActivation = value;
                this.OnNotifyPropertyChanged();
            }
        }

        private string _activationKey;
        /// <summary>
        /// The raw key text from the bound text box. The activate and fingerprint commands wrap it
        /// in ActivationStringParser and put that object's string form on the utility's command
        /// line.
        /// </summary>
        public string ActivationKey
        {
            get { return _activationKey; }
            set
            {
                _activationKey = value;
                this.OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Stored in user settings, so the "Don't ask again" choice in the last-license dialog
        /// survives restarts once Settings.Save runs during closing.
        /// </summary>
        public bool ShowDisableLastLicenseWarning
        {
            get
            {
                return Properties.Settings.Default.ShowDisableLastLicenseWarning;
            }
            set
            {
                Properties.Settings.Default.ShowDisableLastLicenseWarning = value;
            }
        }


        /// <summary>
        /// Re-probes the license server every ten seconds. Its Tick handler is attached in the
        /// constructor, and it runs from ActivationMainWindow_Loaded until the window closes.
        /// </summary>
        public DispatcherTimer timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(10)};
        public MainWindow()
        {
            // InitializeComponent must run first because the code below touches named controls
            // such as ConfigureExpander and the core combo boxes.
            InitializeComponent();
            This = this;
            PositionWindow();

            UnhandledException.AttachUnhandledExceptions();

            try
            {
                // Grants full control to the Everyone SID, so a process running under another
                // account can still open the same global mutex instead of failing with access
                // denied.
                MutexAccessRule everyoneFullControl = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                MutexSecurity mutexSecurity = new MutexSecurity();
                mutexSecurity.AddAccessRule(everyoneFullControl);
                // The mutex is created unowned and then claimed with WaitOne(0), which returns at
                // once. Another running instance makes it return false, and the thrown exception
                // sends control into the catch block.
                bool createdNew; _singleInstanceMutex = new Mutex(false, MutextName, out createdNew, mutexSecurity);
                if (!_singleInstanceMutex.WaitOne(0)) throw new Exception("Failed get mutex");
            }
            catch (Exception e)
            {
                try
                {
                    // On failure the existing instance, found by this process's own name, is
                    // brought to the front and this process ends itself.
                    var myProcess = Process.GetCurrentProcess();
                    NativeMethods.BringToFront(myProcess.ProcessName);
                    myProcess.Kill();
                }
                catch (Exception ex)
                {
                    //ignore
                }
                this.Close();
            }

            // These static validation events drive ActivationKeyValidated, and through it the
            // enabled state of both activation paths.
            ActivationValidationRule.ActivationKeyValidating += RuleActivationKeyValidating;
            ActivationValidationRule.ActivationKeyValidated += RuleActivationKeyValidated;
            // Any USB arrival or removal re-runs the startup status commands so dongle and license
            // information follow the hardware.
            UsbWatcher.RegisterForUsbEvents(UsbEventCallBack);

            // The watcher is attached before the first Refresh, so license-file changes made while
            // the initial queries run still trigger a rebuild.
            AddFileLicenseWatcher();
            Refresh();

            Rtx64Help.CshId = 4001014.ToString();

            // Only the handler is attached here. ActivationMainWindow_Loaded starts the timer, so
            // the first timed probe comes ten seconds after the window loads.
            timer.Tick += ConnectToNetworkBindingEventHandler;
        }
        /// <summary>
        /// We are going to try to get through our initial configuration easily as possible
        /// </summary>
        private void Refresh()
        {
            // Queues the status commands and then builds the core lists. The lists use
            // LicensedCores as it stands at that moment.
            ExecuteStartUpRoutedCommands();
            BuildConfigureCoresComboBoxes();
        }

        /// <summary>
        /// When we start we just go in for the landing
        /// </summary>
        private void ExecuteStartUpRoutedCommands()
        {
            // Each command is guarded by CanExecute, which is false while that command's running
            // flag is set, so a command still in progress is skipped rather than started twice.
            // The order is server probe, dongles, licenses, boot configuration, nodelock. This
            // method is called from Refresh, USB events and successful imports.
            var connectToServer = Commands.ConnectToServer;
            if (connectToServer.CanExecute(connectToServer, this))
            {
                connectToServer.Execute(connectToServer, this);
            }

            if (Commands.ListDongles.CanExecute(Commands.ListDongles, this))
            {
                Commands.ListDongles.Execute(Commands.ListDongles, this);
            }

            if (Commands.GetLicenses.CanExecute(Commands.GetLicenses, this))
            {
                Commands.GetLicenses.Execute(Commands.GetLicenses, this);
            }

            if (Commands.GetBootConfigurationStatus.CanExecute(Commands.GetBootConfigurationStatus, this))
            {
                Commands.GetBootConfigurationStatus.Execute(Commands.GetBootConfigurationStatus, this);
            }

            if (Commands.CheckForNodelock.CanExecute(Commands.CheckForNodelock, this))
            {
                Commands.CheckForNodelock.Execute(Commands.CheckForNodelock, this);
            }
        }

        private void BuildConfigureCoresComboBoxes()
        {
            SafeCall(() =>
            {
                // One core is reserved for the other side. With N logical cores both lists offer 1
                // to N-1; N = 4 gives the items "1", "2" and "3".
                const int minRtx = 1;

                WindowsCores.Items.Clear();
                var maxWindows = NumWindowsCores - minRtx;
                for (int i = 1; i <= maxWindows; ++i)
                {
                    var windowsCoreOption = new ComboBoxItem { Content = string.Format("{0}", i) };
                    WindowsCores.Items.Add(windowsCoreOption);
                }

                RtssCores.Items.Clear();
                var maxRtx = NumWindowsCores - minRtx;
                for (int i = 1; i <= maxRtx; ++i)
                {
                    var rtssCoresOption = new ComboBoxItem { Content = string.Format("{0}", i) };
                    RtssCores.Items.Add(rtssCoresOption);
                }

                int windowsProcessors;
                int rtxProcessors;
                // Selection indexes are the core count minus one because the first item is "1".
                var success = WPFActivationUtilityGUI.WindowsCores.GetProcessorRequestedRegistryValues(out windowsProcessors, out rtxProcessors);
                if (success)
                {
                    // With stored values the Windows box shows the stored count. The RTSS index is
                    // capped by Min; for example N = 4, Windows 3 and RTSS 1 gives Windows index 2
                    // and RTSS index Min(0, 2) = 0, showing "3" and "1".
                    WindowsCores.SelectedIndex = windowsProcessors - 1;
                    RtssCores.SelectedIndex = Math.Min(rtxProcessors - 1, NumWindowsCores - (windowsProcessors - 1));
                }
                else
                {
                    // Without stored values the defaults are one Windows core and N-1 RTSS cores.
                    // A licensed count L with 0 < L < N is preferred: N = 8 and L = 2 selects RTSS
                    // "2" and Windows index 5, that is "6", so all eight cores are assigned. With
                    // one logical core both lists are empty and the RTSS index becomes -1, which
                    // means no selection.
                    WindowsCores.SelectedIndex = 0;
                    RtssCores.SelectedIndex = maxRtx - 1;
                    if (LicensedCores > 0 && LicensedCores < NumWindowsCores)
                    {
                        RtssCores.SelectedIndex = LicensedCores - 1;
                        WindowsCores.SelectedIndex = NumWindowsCores - LicensedCores - 1;
                    }
                }

                BootConfigurationValid = IsBootConfigurationValid();
            });
        }
        /// <summary>
        /// Takes each count from the selected item or, with no selection, from the combo box's
        /// typed text. It returns true only when both parse as positive integers whose sum does not
        /// exceed NumWindowsCores: with 4 cores, 3 + 1 passes and 3 + 2 fails. Any exception also
        /// yields false.
        /// </summary>
        private bool IsBootConfigurationValid()
        {
            try
            {
                var windows = "";
                if (WindowsCores.SelectedIndex >= 0)
                {
                    var content = WindowsCores.Items[WindowsCores.SelectedIndex] as ComboBoxItem;
                    if (content != null)
                    {
                        windows = content.Content.ToString();
                    }

                }
                else
                {
                    windows = WindowsCores.Text;
                }

                var rtss = "";
                if (RtssCores.SelectedIndex >= 0)
                {
                    var content = RtssCores.Items[RtssCores.SelectedIndex] as ComboBoxItem;
                    if (content != null)
                    {
                        rtss = content.Content.ToString();
                    }
                }
                else
                {
                    rtss = RtssCores.Text;
                }
                
                int numWindows;
                if (!int.TryParse(windows, out numWindows))
                {
                    return false;
                }

                int numRtss;
                if (!int.TryParse(rtss, out numRtss))
                {
                    return false;
                }

                return numWindows > 0 && numRtss > 0 && NumWindowsCores >= (numWindows + numRtss);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Device events arrive on a background management thread, so the work is marshaled through
        /// SafeCall. The one-second sleep happens inside the marshaled action, so the UI thread
        /// pauses briefly before the status commands are queued.
        /// </summary>
        private void UsbEventCallBack(object sender, System.Management.EventArrivedEventArgs args)
        {
            SafeCall(() =>
            {
                Thread.Sleep(1000);
                ExecuteStartUpRoutedCommands();
                this.InvalidateVisual();
            });
        }
        private void RuleActivationKeyValidating(object sender, ValidationRuleEventArgs e)
        {
            ActivationKeyValidated = false;
        }
        private void RuleActivationKeyValidated(object sender, ValidationRuleEventArgs e)
        {
            ActivationKeyValidated = true;
        }
        /// <summary>
        /// Runs before the window is shown to fix the stored geometry. A non-positive saved width
        /// or height resets every user setting to its default, which also restores
        /// ShowDisableLastLicenseWarning. A saved Left or Top at or below 0 is replaced by a
        /// position centered in the screen's working area for the saved size, and the result is
        /// written back to the Top and Left settings.
        /// </summary>
        private void PositionWindow()
        {
            var screen = WpfScreen.GetScreenFrom(this);
            if (Properties.Settings.Default.Width <= 0 || Properties.Settings.Default.Height <= 0)
            {
                Properties.Settings.Default.Reset();
            }
            Point defaultPosition = new Point(Properties.Settings.Default.Left, Properties.Settings.Default.Top);
            if (defaultPosition.X <=0 || defaultPosition.Y <= 0)
            {
                defaultPosition = screen.WorkingArea.Center(Properties.Settings.Default.Height, Properties.Settings.Default.Width);

            }
            Properties.Settings.Default.Top = defaultPosition.Y;
            Properties.Settings.Default.Left = defaultPosition.X;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the setters call this
        /// without arguments. A call from a plain method would report that method's name instead.
        /// </summary>
        private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Maps lowercase feature codes to display names. It is used only when the friendly-name
        /// lookup from the license options fails. The default comparer is case-sensitive, and the
        /// lookups here pass codes taken from lowercased utility output, so keys must stay
        /// lowercase.
        /// </summary>
        private static readonly Dictionary<string, string> Rtx64ComponentLookUp = new Dictionary<string, string>()
        {
            {"rtx64", "RTX64 Runtime"},
            {"sdk64", "RTX64 SDK"},
            {"tcp64", "RTX64 RT-TCP/IP Stack"},
            {"bld64", "RTX64 Rebuild Support"},
            {"man64", "RTX64 Maintenance"},
            {"exm64", "RTX64 Extended Maintenance"},
            { "izrtx64", "RTX64 Runtime" },
            {"izsdk64", "RTX64 SDK"},
            {"iztcp64", "RTX64 RT-TCP/IP Stack"},
            {"izbld64", "RTX64 Rebuild Support"},
            {"izman64", "RTX64 Maintenance"},
            {"izexm64", "RTX64 Extended Maintenance"},
            {"izvis64", "RTX64 Vision"}

        };

        /// <summary>
        /// Second fallback table, consulted only when a code is not found in Rtx64ComponentLookUp;
        /// an unknown code is shown as the raw code.
        /// </summary>
        private static readonly Dictionary<string, string> KingStarComponent = new Dictionary<string, string>()
        {
            {"ksm64sdk", "KingStar Motion SDK"},
            {"ksm64", "KingStar Motion"},
            {"ksio64sdk", "KingStar IO SDK"},
            {"ksio64", "KingStar IO"},
            {"axel64", "KingStar PLC"},
            {"isgraf64", "KingStar"}
        };

        private static readonly Dictionary<string, string> LicenseVersionDict = new Dictionary<string, string>()
        {
            {"1", "RTX64 2013"},
            {"2", "RTX64 2014"}
        };

        private void ActivationMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs first, so closing the window with a pending core change still offers the
            // restart prompt or the subsystem notice. The mutex is released here on the UI thread
            // that acquired it, and the settings are saved afterward.
            DisplayStatusChange();
            UsbWatcher.UnRegisterForUsbEvents();
            _singleInstanceMutex.ReleaseMutex();
            Properties.Settings.Default.Save();
            timer.Stop();
        }

        private void EnableLicenseCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Dispatcher.Invoke runs inline when already on the UI thread, which is where routed
            // commands execute, so the wait cursor appears before the blocking utility calls
            // below.
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }));


            // The parameter is the check box itself, because GetLicenses sets each box's
            // CommandParameter to the box. The click has already toggled IsChecked, so the value
            // below is the state the user asked for.
            var checkbox = e.Parameter as CheckBox;
            if (checkbox == null)
            {
                // should not return null, but just in case
                return;
            }
            var enable = checkbox.IsChecked == true ? 1 : 0;
            // The tag is the pipe-separated "key:value" string built for this license in
            // GetLicenses.
            string licId = checkbox.Tag.ToString();
            Commands.SetIsRunning(e.Command, true);

            // Disabling needs extra work: the utility is asked how many enabled licenses share
            // this feature, and the user is warned before the last one is turned off.
            if (enable == 0)
            {
                // if it's the last enabled license with for this specific feature, ask for confirmation
                int exitCode;
                // Only the fname and raw entries are used here. For "fname:abc64|cid:x|raw:o1,o2"
                // the feature becomes "abc64" and the options string "o1,o2". Pieces that do not
                // split into exactly two parts are ignored, so a value containing ':' is dropped.
                // The placeholder feature name matches no real line when fname is absent.
                var licenses = licId.Split(new string[] {"|"}, StringSplitOptions.RemoveEmptyEntries);
                var featureToChangeName = "notarealfeaturename";
                var optionsString = "";
                foreach (var lic in licenses)
                {
                    var keyvalue = lic.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (keyvalue.Length == 2)
                    {
                        switch (keyvalue[0])
                        {
                            case "fname":
                                featureToChangeName = keyvalue[1];
                                break;
                            case "raw":
                                optionsString = keyvalue[1];
                                break;
                        }
                    }
                }

                var sameFeatEnabledLics = 0;
                // Runs the utility synchronously on the UI thread, so the window blocks until the
                // validation listing returns.
                var allInfo = CommandLine.ExecuteCommandLineUtilityInternal("-extendedvalidate", out exitCode);
                // Because this handler runs on the UI thread, SafeCall executes the counting
                // inline, and the count is final before the warning check below.
                SafeCall(() =>
                {
                    if (exitCode != 0)
                    {
                        this.ErrorText = allInfo;
                        Commands.SetIsRunning(e.Command, false);
                        return;
                    }

                    // Each output line describes one license as space-separated "key:value"
                    // tokens. After every token the line is checked, so token order does not
                    // matter. A line counts once as soon as it shows "enabled:1" and the same
                    // feature, compared ignoring case. The listing is taken before the -enable
                    // call below, so the license being switched off is still included in the
                    // count.
                    foreach (var licensestring in allInfo.ToLower().Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var featurecode = "";
                        var enabled = 0;
                        var licElems = licensestring.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        var sb = new StringBuilder();

                        foreach (var licElem in licElems)
                        {
                            var keyvalue = licElem.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            if (keyvalue.Length == 2)
                            {
                                switch (keyvalue[0])
                                {
                                    case "enabled":
                                        int.TryParse(keyvalue[1], out enabled);
                                        break;
                                    case "feature":
                                        featurecode = keyvalue[1];
                                        break;
                                }

                                if (enabled == 1 && String.Compare(featureToChangeName, featurecode, true) == 0)
                                {
                                    sameFeatEnabledLics += enabled;
                                    break;
                                }
                            }
                        }
                    }
                });

                // Display name resolution: the product's friendly name derived from the raw
                // options, then the two lookup tables, and finally the feature code itself.
                var optsString = optionsString.Split(',');
                var componentName = "";
                var friendlyName = "";
                if (Product.GetFriendlyNameFromLicenseOptions(featureToChangeName, optsString, out friendlyName))
                {
                    componentName = friendlyName;
                }

                if ("" == componentName)
                {
                    if (!Rtx64ComponentLookUp.TryGetValue(featureToChangeName, out componentName))
                    {
                        if (!KingStarComponent.TryGetValue(featureToChangeName, out componentName))
                        {
                            componentName = featureToChangeName;
                        }
                    }
                }

                // A count of 1 or less means no other enabled license of this feature remains. The
                // wait cursor is cleared so the modal dialog is usable. Cancelling puts the check
                // mark back, clears the running flag and returns without calling the utility.
                if (ShowDisableLastLicenseWarning && sameFeatEnabledLics <= 1)
                {
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            Mouse.OverrideCursor = null;
                        }));
                    var dlg = new DisableLastLicenseWarning(componentName);
                    dlg.ShowDialog();
                    if (dlg.DialogResult == false)
                    {
                        checkbox.IsChecked = true;
                        Commands.SetIsRunning(e.Command, false);
                        return;
                    }

                    if (dlg.DontAskAgain == true)
                    {
                        ShowDisableLastLicenseWarning = false;
                    }
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                        }));
                }
            }
            e.Handled = true;
            // Task.Run(...).Wait() blocks the UI thread until the utility call returns. The
            // completion callback goes through SafeCall from the worker thread, which uses
            // BeginInvoke rather than a blocking Invoke, so the wait does not depend on the
            // blocked UI thread running that callback.
            Task.Run(() =>
            {
                var actionstring = enable == 1 ? "enabled" : "disabled";
                // Produces a line such as -enable "fname:abc64|...|raw:o1" 0, passing the whole
                // tag quoted, followed by 1 or 0.
                var commandArgs = string.Format("-enable \"{0}\" {1}", licId, enable);
                CommandLine.ExecuteCommandLineUtility(sender, commandArgs, "License " + actionstring, (args, cmdMessage, message, exitCode) => SafeCall(() =>
                {
                    // Same error rule used by every utility callback: the access-denied exit code
                    // shows the utility's message as is, exit code 0 clears the error, and any
                    // other code shows the message translated by TranslateRlmError. A successful
                    // change re-reads the license list.
                    ErrorText = exitCode == (int)CommandLine.ExceptionExitCodes.eExceptionAccessDenied ? message : (exitCode == 0 ? "" : WPFActivationUtilityGUI.Error.TranslateRlmError(message));
                    Commands.SetIsRunning(e.Command, false);
                    InvalidateVisual();
                    if (exitCode != 0)
                    {
                        return;
                    }
                    if (Commands.GetLicenses.CanExecute(Commands.GetLicenses, this))
                    {
                        Commands.GetLicenses.Execute(Commands.GetLicenses, this);
                    }
                }));
            }).Wait();
            // Clears the wait cursor once the utility call above has returned.
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    Mouse.OverrideCursor = null;
                }));
        }

        private void EnableLicenseCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The same pattern is used by every CanExecute handler: a command cannot start again
            // while its own running flag is set.
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void ActivateCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            e.Handled = true;
            // The progress bar is hidden again only inside the completion callback, so it stays
            // visible for the whole utility run.
            ActivateProgressBar.IsIndeterminent = true;
            ActivateProgressBar.Visibility = Visibility.Visible;

            // Built on the UI thread from the bound key before the background task starts; its
            // string form is what reaches the command line.
            var parser = new ActivationStringParser(ActivationKey);
            
            await Task.Factory.StartNew(() =>
            {
                // "-dongle" is chosen only when exactly one dongle is attached; CanExecute already
                // rules out "multiple". For example, with no dongle and a key the call becomes
                // "-nodongle -a " followed by the parser's text.
                var dongleswitch = "-nodongle";
                if (string.IsNullOrEmpty(DonglesConnected) == false && String.Compare(DonglesConnected, "single",
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    dongleswitch = "-dongle";
                }
                // On success the license list is refreshed. On failure the error text is set and
                // only a redraw is requested.
                CommandLine.ExecuteCommandLineUtility(sender, string.Format("{0} -a {1}", dongleswitch, parser), "Activation succeeded", (args, cmdMessage, message, exitCode) => SafeCall(() =>
                {
                    ActivateProgressBar.Visibility = Visibility.Hidden;
                    ActivateProgressBar.PercentDone = 0;
                    ErrorText = exitCode == (int)CommandLine.ExceptionExitCodes.eExceptionAccessDenied ? message : (exitCode == 0 ? "" : WPFActivationUtilityGUI.Error.TranslateRlmError(message));
                    Commands.SetIsRunning(e.Command, false); 
                    if (exitCode != 0)
                    {
                        this.InvalidateVisual();
                        return;
                    }
                    if (Commands.GetLicenses.CanExecute(Commands.GetLicenses, this))
                    {
                        Commands.GetLicenses.Execute(Commands.GetLicenses, this);
                    }
                }));
            });
        }

        /// <summary>
        /// Runs the action immediately on the UI thread. From any other thread it queues the action
        /// with BeginInvoke and returns without waiting. Code that follows a SafeCall on a
        /// background thread therefore cannot rely on the action having run, and an exception
        /// thrown by the action surfaces on the dispatcher instead of in the caller.
        /// </summary>
        private void SafeCall(Action action)
        {
            if (this.CheckAccess())
            {
                action();
                return;
            }
            this.Dispatcher.BeginInvoke(action);
        }
        /// <summary>
        /// Static hook that re-probes the server whenever network availability changes and also
        /// starts one probe immediately. The command executes against the window held in This, on a
        /// task thread.
        /// </summary>
        public static void RegisterForNetworkConnectivity()
        {
            NetworkChange.NetworkAvailabilityChanged += async delegate
            {
                await Task.Factory.StartNew(() =>
                {
                    Commands.ConnectToServer.Execute("", This);
                });
            };
            Task.Factory.StartNew(() =>
            {
                Commands.ConnectToServer.Execute("", This);
            });

        }
        /// <summary>
        /// Returns true only when the network is up, the configured license server answers, and the
        /// returned page contains the fingerprint-uploader form marker. The server URL comes from
        /// the LicenseServer value of the product's HKLM key in the 64-bit registry view, then from
        /// the SDK key, then from the application setting.
        /// </summary>
        private static bool HaveNetworkConnectionToRlmServer()
        {
            var networkup = NetworkInterface.GetIsNetworkAvailable();
            if (!networkup)
            {
                return false;
            }
            var networkPath = string.Empty;

            //check if we can able to connect internet/activation server
            try
            {
                var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                try
                {
                    // A missing key makes GetValue throw on null and a missing value throws
                    // explicitly; both land in the catch below, which tries the SDK key next. A
                    // failure there is ignored and leaves the path empty.
                    var key =
                        registryKey.OpenSubKey("SOFTWARE\\RennoLix\\RTX64", false);

                    networkPath = key.GetValue("LicenseServer") as string;

                    if (null == networkPath)
                    {
                        throw new Exception("Null LicenseServer value");
                    }

                    key.Close();
                }
                catch (Exception)
                {
                    var installPath = "SOFTWARE\\RennoLix\\RTX64SDKs\\4.5.5";


                    try
                    {
                        var key =
                            registryKey.OpenSubKey(installPath, false);

                        networkPath = key.GetValue("LicenseServer") as string;

                        if (null == networkPath)
                        {
                            throw new Exception("Null LicenseServer value");
                        }

                        key.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                registryKey.Close();
            }
            catch (Exception ex)
            {
                // Only a failure to open the registry base key reaches this handler, which shows
                // the error and falls through to the default server.
                WPFActivationUtilityGUI.Error.DisplayException("Error opening the RTX64 registry key.", ex, "Attempting to connect to default server.");
            }

            var fingerprintExists = false;
            if (string.IsNullOrEmpty(networkPath))
            {
                networkPath = Properties.Settings.Default.LicenseServer;
            }
            var http = (HttpWebRequest)WebRequest.CreateDefault(new Uri(networkPath));

            WebResponse response = null;
            try
            {
                var proxyEnvVar = Environment.GetEnvironmentVariable("HTTP_PROXY");
                if (!string.IsNullOrEmpty(proxyEnvVar))
                {
                    var proxyCredentialEnvVar = Environment.GetEnvironmentVariable("HTTP_PROXY_CREDENTIALS");
                    var proxy = new WebProxy {Address = new Uri("http://" + proxyEnvVar)};
                    if (!string.IsNullOrEmpty(proxyCredentialEnvVar))
                    {
                        var slist = proxyCredentialEnvVar.Split(new [] {':'});
                        if (slist.Length > 1)
                        {
                            var securePassword = new SecureString();
                            var password = slist[1];
                            foreach (var c in password)
                            {
                                securePassword.AppendChar(c);
                            }
                            proxy.Credentials = new NetworkCredential(slist[0], securePassword);
                        }
                    }
                    http.Proxy = proxy;
                }
                // GetResponse throws on timeouts and on HTTP error statuses. The catch closes any
                // response and leaves the result false.
                response = http.GetResponse();
                var s = response.GetResponseStream();
                if (s != null)
                {
                    var t = new StreamReader(s, Encoding.UTF8).ReadToEnd();
                    if (!string.IsNullOrEmpty(t))
                    {
                        // The probe counts as success only if this form action text appears in the
                        // response body; any other reply, even a successful one, returns false.
                        fingerprintExists = t.Contains("action=\"fingerprint_uploader.php\"");
                    }
                }
                response.Close();
            }
            catch
            {
                if (response != null)
                {
                    response.Close();
                }
            }
            return fingerprintExists;
        }

        private void ActivationCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Activation is blocked while more than one dongle is attached ("multiple"); an empty
            // value, "none" and "single" are accepted.
            var donsleUnconnectedOrSingleDongle = string.IsNullOrEmpty(DonglesConnected) ||
                                                  string.Compare(DonglesConnected, "none",
                                                                 StringComparison.CurrentCultureIgnoreCase) == 0 ||
                                                  string.Compare(DonglesConnected, "single",
                                                                 StringComparison.CurrentCultureIgnoreCase) == 0;
            e.CanExecute = donsleUnconnectedOrSingleDongle && NodelockPresent && EnableNetworkActivation && !Commands.IsRunning(e.Command);
        }

        /// <summary>
        /// Starts an endless one-second spin of the network icon, runs the blocking probe on a task
        /// and then marshals the result back. Setting RenderTransform to null removes the animated
        /// transform, which stops the visible spin. The result then drives ConnectedToServer.
        /// </summary>
        private async void ConnectToNetworkBindingEventHandlerDoWork()
        {
            var animation = new System.Windows.Media.Animation.DoubleAnimation(0.0, 360.0, new TimeSpan(0, 0, 1))
            {
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
            };
            var rotateTransform = new System.Windows.Media.RotateTransform();
            NetworkIconImage.RenderTransform = rotateTransform;
            NetworkIconImage.RenderTransformOrigin = new Point(0.5, 0.5);
            rotateTransform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, animation);

            await Task.Factory.StartNew(() =>
            {
                var haveconnection = HaveNetworkConnectionToRlmServer();
                SafeCall(() =>
                {
                    NetworkIconImage.RenderTransform = null;
                    ConnectedToServer = haveconnection;
                    this.InvalidateVisual();
                });
            });
        }

        /// <summary>
        /// Timer tick. The awaited BeginInvoke finishes once the async void DoWork reaches its
        /// first await, not when the probe completes.
        /// </summary>
        private async void ConnectToNetworkBindingEventHandler(object sender, EventArgs e)
        {
            await this.Dispatcher.BeginInvoke(new Action(ConnectToNetworkBindingEventHandlerDoWork));
        }

        private async void ConnectToNetworkBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // For the same reason the running flag here covers only the start of the spin. It is
            // cleared while the probe may still be running, so a later probe can overlap an
            // earlier one.
            Commands.SetIsRunning(e.Command, true);
            e.Handled = true;
            await this.Dispatcher.BeginInvoke(new Action(ConnectToNetworkBindingEventHandlerDoWork));
            Commands.SetIsRunning(e.Command, false);
        }

        private void ConnectToNetworkBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void ConfigureProxyBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            e.Handled = true;
            // The pattern StartNew(() => SafeCall(...)), used by several handlers below, queues
            // the action onto the UI thread from the worker thread. The await therefore completes
            // as soon as the action is queued, and the running flag is cleared inside the action
            // after the modal dialog closes.
            await Task.Factory.StartNew(() => SafeCall(() =>
            {
                var prox = new ConfigureProxyServer
                {
                    Owner = this
                };
                prox.ShowDialog();

                Commands.SetIsRunning(e.Command, false);
                this.InvalidateVisual();
            }));
        }

        private void ConfigureProxyBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private void GetBootConfigurationStatusCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }
        private async void GetBootConfigurationStatusCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            // Reads the boot configuration state on the UI thread through the queued action
            // described above.
            await Task.Factory.StartNew(() => SafeCall(() =>
            {
                // Without a boot configuration entry the HasBootConfig setter already shows "Cores
                // not configured", so only the running flag needs clearing.
                HasBootConfig = WPFActivationUtilityGUI.WindowsCores.HaveBootConfigurationGuid();
                if (!HasBootConfig)
                {
                    Commands.SetIsRunning(e.Command, false);
                    return;
                }

                var currentnp = -1;
                int winProcessors;
                int numRtxProcessors;
                var success = WPFActivationUtilityGUI.WindowsCores.GetProcessorRequestedRegistryValues(out winProcessors, out numRtxProcessors);

                // Missing requested values count as needing a restart, and HasBootConfig is reset
                // so the warning and summary text reflect the unconfigured state.
                if (!success)
                {
                    NeedReboot = true;
                    HasBootConfig = false;
                    Commands.SetIsRunning(e.Command, false);
                    return;
                }
                // Scans the running boot line for a "numproc=N" token, compared in lowercase. With
                // no such token the value stays -1 and always differs from the requested count.
                // For example, numproc=3 with a requested Windows count of 2 sets NeedReboot.
                var currentbl = WPFActivationUtilityGUI.WindowsCores.GetCurrentBootLine().Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                foreach (var cmd in currentbl)
                {
                    if (!cmd.Contains("="))
                    {
                        continue;
                    }
                    var pair = cmd.ToLower().Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries);
                    if (pair[0] == "numproc")
                    {
                        int.TryParse(pair[1], out currentnp);
                    }
                }
                NeedReboot = (currentnp != winProcessors);
                Commands.SetIsRunning(e.Command, false);
            }));
        }

        private async void HelpCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            // Opening help runs on a task thread, and the running flag is cleared from that thread
            // when OpenHelp returns.
            await Task.Factory.StartNew(() =>
            {
                Rtx64Help.OpenHelp();
                Commands.SetIsRunning(e.Command, false);
            });
        }

        private void HelpCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void SaveFingerPrintCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() => SafeCall(() =>
            {
                // The dialog runs on the UI thread inside the queued action. Cancelling or closing
                // it clears the running flag and stops.
                var SavedFileDialog = new SaveFileDialog
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Filter = "fingerprint file (*.rfp)|*.rfp",
                    AddExtension = true,
                    FileName = "Fingerprintfile.rfp"
                };

                // Process save file dialog box results
                var result = SavedFileDialog.ShowDialog();
                if (result == null || !result.Value)
                {
                    Commands.SetIsRunning(e.Command, false);
                    return;
                }

                var dongleswitch = "-nodongle";
                if (string.IsNullOrEmpty(DonglesConnected) == false && String.Compare(DonglesConnected, "single", StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    dongleswitch = "-dongle";
                }
                var parser = new ActivationStringParser(ActivationKey);
                // Produces, for example, -nodongle -ef "<parsed key>" "<chosen path>", with the
                // key and path each quoted.
                var args = $"{dongleswitch} -ef \"{parser}\" \"{SavedFileDialog.FileName}\"";
                CommandLine.ExecuteCommandLineUtility(sender, args,
                    "Fingerprint file created. Please upload to http://activation.example",
                    (arg, cmdMessage, message, exitCode) =>
                    {
                        Commands.SetIsRunning(e.Command, false);
                        ErrorText = exitCode == (int)CommandLine.ExceptionExitCodes.eExceptionAccessDenied ? message : (exitCode == 0 ? "" : WPFActivationUtilityGUI.Error.TranslateRlmError(message));
                        if (exitCode != 0)
                        {
                            return;
                        }
                        // After a successful save the import panel opens, and through the
                        // accordion rule the fingerprint panel closes.
                        ImportLicenseExpand = true;
                    });
            }));
        }

        private void SaveFingerPrintCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var donsleUnconnectedOrSingleDongle = string.IsNullOrEmpty(DonglesConnected) || string.Compare(DonglesConnected,
                                                         "none", StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare(DonglesConnected,
                                                         "single", StringComparison.CurrentCultureIgnoreCase) == 0;
            // Needs only a validated key, an acceptable dongle count and no run in progress; no
            // server connection or nodelock is required.
            e.CanExecute = donsleUnconnectedOrSingleDongle && EnbleFingerPrintActivation && !Commands.IsRunning(e.Command); 
        }

        private async void ImportLicenseCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() => SafeCall(() =>
            {
                var openFileDialog = new OpenFileDialog()
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Filter = "license file (*.lic)|*.lic",
                    AddExtension = true
                };
                var result = openFileDialog.ShowDialog();
                if (result == null || !result.Value)
                {
                    Commands.SetIsRunning(e.Command, false);
                    return;
                }
                // The chosen path is quoted so paths with spaces reach the utility as one
                // argument.
                var command = "-lf \"" + openFileDialog.FileName + "\"";
                CommandLine.ExecuteCommandLineUtility(sender, command, "License file imported", (arg, cmdMessage, message, exitCode) =>
                {
                    ActivateProgressBar.Visibility = Visibility.Hidden;
                    ActivateProgressBar.PercentDone = 0;
                    // Messages containing "failed" have their line breaks flattened: ".\r\n"
                    // becomes ". " so sentences stay separated, and any remaining "\r\n" is
                    // removed.
                    if (message.Contains("failed"))
                    {
                        message = message.Replace(".\r\n", ". ");
                        message = message.Replace("\r\n", "");
                        ErrorText = message;
                    }
                    ErrorText = exitCode == (int)CommandLine.ExceptionExitCodes.eExceptionAccessDenied ? message : (exitCode == 0 ? "" : WPFActivationUtilityGUI.Error.TranslateRlmError(message));
                    Commands.SetIsRunning(e.Command, false);
                    if (exitCode != 0)
                    {
                        this.InvalidateVisual();
                        return;
                    }
                    // A successful import re-runs the full startup sequence, so licenses, dongles,
                    // boot state and nodelock are all refreshed.
                    ExecuteStartUpRoutedCommands();
                });
            }));
        }

        private void ImportLicenseCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void ConfigureCoresCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() => 
                SafeCall(() =>
                {
                    int originalNumRtxProcessors;
                    int originalWinProcessors;
                    var wincorestring = "";
                    // Both counts are read the same way as in IsBootConfigurationValid: the
                    // selected item's text, or the typed text when nothing is selected.
                    if (WindowsCores.SelectedIndex >= 0)
                    {
                        var content = WindowsCores.Items[WindowsCores.SelectedIndex] as ComboBoxItem;
                        if (content != null)
                        {
                            wincorestring = content.Content.ToString();
                        }
                    }
                    else
                    {
                        wincorestring = WindowsCores.Text;
                    }
                    var rtsscorestring = "";
                    if (RtssCores.SelectedIndex >= 0)
                    {
                        var content = RtssCores.Items[RtssCores.SelectedIndex] as ComboBoxItem;
                        if (content != null)
                        {
                            rtsscorestring = content.Content.ToString();
                        }
                    }
                    else
                    {
                        rtsscorestring = RtssCores.Text;
                    }
                    // Registry values are read before the change. When none exist yet,
                    // ConfigurationChanged starts as true, so even a failed run can still show the
                    // subsystem notice.
                    this.ConfigurationChanged = !WPFActivationUtilityGUI.WindowsCores.GetProcessorRequestedRegistryValues(out originalWinProcessors, out originalNumRtxProcessors);
                    // With Windows "3" and RTSS "1" this produces "-novalidate -w 3 -r 1".
                    var command = "-novalidate -w " + wincorestring + " -r " + rtsscorestring;
                    CommandLine.ExecuteCommandLineUtility(sender, command, "", (arg, cmdMessage, message, exitCode) =>
                    {
                        NeedReboot = false;
                        int currentnp = -1;
                        // After a successful change the subsystem is validated separately, and its
                        // errors or warnings are shown in a dialog when the exit code is nonzero
                        // and there is output.
                        if (exitCode == 0)
                        {
                            int exitcode;
                            var output = CommandLine.ExecuteValidateRtx64Subsystem("", out exitcode);
                            if (exitcode != 0 && "" != output)
                            {
                                var dlg = new ValidationDialog { Owner = this, ErrorsAndWarnings = output };
                                dlg.ShowDialog();
                            }

                            int numRtxProcessors;
                            int winProcessors;
                            var success = WPFActivationUtilityGUI.WindowsCores.GetProcessorRequestedRegistryValues(out winProcessors,
                                out numRtxProcessors);

                            if (!success)
                            {
                                NeedReboot = true;
                            }
                            else
                            {
                                // Compares the new registry values with the originals. An RTSS
                                // change sets ConfigurationChanged. A restart is needed when the
                                // running numproc differs from the new Windows count or the
                                // Windows count itself changed. Example: 3/1 becomes 2/2 with
                                // numproc=3, so both flags are true and DisplayStatusChange shows
                                // the restart prompt, which takes precedence.
                                ConfigurationChanged = !(originalNumRtxProcessors == numRtxProcessors);
                                var currentbl =
                                    WPFActivationUtilityGUI.WindowsCores.GetCurrentBootLine()
                                                .Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                                foreach (var cmd in currentbl)
                                {
                                    if (!cmd.Contains("="))
                                    {
                                        continue;
                                    }
                                    var pair = cmd.ToLower().Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries);
                                    if (pair[0] == "numproc")
                                    {
                                        int.TryParse(pair[1], out currentnp);
                                    }
                                }
                                NeedReboot = (currentnp != winProcessors) || !(originalWinProcessors == winProcessors);
                            }
                        }
                        // The boot status is re-read afterward so the summary and warning match
                        // the new registry values.
                        Commands.SetIsRunning(e.Command, false);
                        DisplayStatusChange();
                        if (Commands.GetBootConfigurationStatus.CanExecute(Commands.GetBootConfigurationStatus, this))
                        {
                            Commands.GetBootConfigurationStatus.Execute(Commands.GetBootConfigurationStatus, this);
                        }
                    });
                })
            );

        }
        /// <summary>
        /// A pending restart takes precedence: the user is asked to restart, and a "Yes" executes
        /// the Reboot command when it can run. Only when no restart is needed does a changed
        /// configuration produce the notice to restart the subsystem instead.
        /// </summary>
        private void DisplayStatusChange()
        {
            if (NeedReboot)
            {
                var dlgmessage =
                    "A restart of your system is required for your configuration changes to take effect.\r\n" +
                    "If you have never configured your system to work with RTX64, you must restart your system before you can use RTX64.\r\n\r\n" +
                    "Would you like to restart now?";
                // On Windows version 6.2 and later the prompt uses the shorter wording about
                // reallocating processors.
                if (Environment.OSVersion.Version >= new Version(6, 2))
                {
                    dlgmessage =
                        "You must restart your system to reallocate processors between Windows and RTSS.\r\n\r\n" +
                        "Would you like to restart now?";
                }
                SafeCall(() =>
                {
                    var result = MessageBox.Show(this, dlgmessage, this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    this.InvalidateVisual();
                    if (result == MessageBoxResult.Yes && Commands.Reboot.CanExecute(Commands.Reboot, this))
                    {

                        Commands.Reboot.Execute(Commands.Reboot, this);
                    }
                });
                return;
            }
            if (ConfigurationChanged)
            {
                MessageBox.Show(this, "Please use RTX64 Control Panel to restart the subsystem for these changes to take effect.", this.Title,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.InvalidateVisual();
            }
        }

        private void ConfigureCoresCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Core configuration is unavailable when the runtime is not installed, and also when
            // the RTSS text is not an integer.
            if(!RuntimeInstalled)
            {
                e.CanExecute = false;
                return;
            }

            var rtss = "";
            if (RtssCores.SelectedIndex >= 0)
            {
                var content = RtssCores.Items[RtssCores.SelectedIndex] as ComboBoxItem;
                if (content != null)
                {
                    rtss = content.Content.ToString();
                }
            }
            else
            {
                rtss = RtssCores.Text;
            }

            int numRtss;
            if (!int.TryParse(rtss, out numRtss))
            {
                e.CanExecute = false;
                return;
            }
            // Routed-command CanExecute handlers are queried often by WPF, so the validity flag is
            // refreshed here as a side effect. Licensed cores must cover the requested RTSS count:
            // 2 licensed cores with RTSS "3" keeps the command disabled.
            BootConfigurationValid = IsBootConfigurationValid();
            e.CanExecute = !Commands.IsRunning(e.Command) && BootConfigurationValid && LicensedCores >= numRtss;
        }

        private async void ListDonglesCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() =>
            {
                CommandLine.ExecuteCommandLineUtility(sender, "-listdongles", "", (arg, cmdMessage, message, exitCode) => {
                    // A nonzero exit code or a "no dongle" message resets to the "not"/"none"
                    // state.
                    if (message.ToLower().Contains("no dongle") || exitCode != 0)
                    {
                        DongleText = "not";
                        DonglesConnected = "none";
                        this.InvalidateVisual();
                    }
                    else
                    {
                        var lines = message.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        var sb = new StringBuilder();
                        foreach (var line in lines)
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append(", ");
                            }
                            // Each output line is reduced to its IDs. For "Dongle detected
                            // RTID1=abc RLMID1=def", lowercasing and removing "dongle", "detected"
                            // and spaces gives "rtid1=abcrlmid1=def". Removing "rtid1=" and
                            // turning "rlmid1=" into a space then gives "abc def".
                            var dongle = line.ToLower()
                                .Replace("dongle", "")
                                .Replace("detected", "")
                                .Replace(" ", "")
                                .ToLower()
                                .Replace("rtid1=", "")
                                .Replace("rlmid1=", " ");
                            sb.Append(dongle);
                        }
                        DongleText = sb.ToString();
                        // One output line means "single"; two or more mean "multiple", which
                        // blocks activation and fingerprint creation.
                        DonglesConnected = lines.Length > 1 ? "multiple" : "single";
                        this.InvalidateVisual();
                    }
                    Commands.SetIsRunning(e.Command, false);

                });
            });

        }

        private void ListDonglesCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void CheckForNodelockCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() =>
            {
                CommandLine.ExecuteCommandLineUtility(sender, "-hasndlk", "", (arg, cmdMessage, message, exitCode) =>
                {
                    // Any "YES" in the upper-cased output counts as a nodelock. NodelockPresent is
                    // set before ErrorText so the error visibility rule sees the new value.
                    NodelockPresent = message.ToUpper().Contains("YES");
                    if (!NodelockPresent)
                    {
                        ErrorText = "Products cannot be licensed to the current system hardware. Please purchase a small form factor dongle, connect it to the machine, and try again.";
                    }
                    this.InvalidateVisual();
                    Commands.SetIsRunning(e.Command, false);
                });
            });
        }

        private void CheckForNodelockCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void GetLicensesCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() =>
            {
                CommandLine.ExecuteCommandLineUtility(sender, "-extendedvalidate", "", (arg, cmdMessage, message, exitCode) => SafeCall(() =>
                {
                    // Derived state is cleared before parsing, so a failed run leaves the runtime
                    // unlicensed and LicensedCores at 0.
                    RuntimeIsLicencedAndInstalled = false;
                    // Rows 0 and 1 of ComponentGrid are kept, presumably as headers; every element
                    // placed in a later row is removed.
                    foreach (var element in this.ComponentGrid.Children.Cast<UIElement>().Select(child => new { child, row = Grid.GetRow(child) }).Where(item => item.row > 1).Select(item => item.child).ToList())
                    {
                        this.ComponentGrid.Children.Remove(element);
                    }
                    int index = 0;
                    // The counter in the predicate skips the first two row definitions. ToList
                    // forces one ordered pass before any removal changes the collection.
                    foreach (var rowdefinition in this.ComponentGrid.RowDefinitions.Where(rowdefinition => index++ > 1).ToList())
                    {
                        this.ComponentGrid.RowDefinitions.Remove(rowdefinition);
                    }
                    LicensedCores = 0;
                    if (exitCode != 0)
                    {
                        // Errors from the listing are shown untranslated, unlike the other
                        // commands' callbacks.
                        this.ErrorText = message;
                        Commands.SetIsRunning(e.Command, false);
                        return;
                    }

                    // Each nonempty line of the lowercased output is one license, so every key and
                    // value below is compared in lowercase. License rows start at grid row 2.
                    var lines = message.ToLower().Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    int row = 2;
                    int numLics = 0;
                    foreach (var licensestring in lines)
                    {
                        ++numLics;
                        var feature = "";
                        var major = "";
                        var exp = "";
                        var dongleSerialNumber = "";
                        var hasDS = false;
                        var proc = 0;
                        var customerId = "";
                        var issued = "";
                        var licValid = false;
                        var licEnabled = true;
                        var hostIDValid = true;
                        var licEnabledint = 1;
                        var isBest = false;
                        var isExpired = false;
                        var donglePresent = false;
                        var rawOptions = "";
                        // Builds the license tag: "key:value" pairs joined by '|' in token order.
                        // The same string becomes the Tag of the check box (sent with -enable),
                        // the delete area (sent with -del) and the expander (source of the
                        // GetLicKey key). The best, expired, hostidvalid, enabled, donglepresent
                        // and valid tokens are not copied into it.
                        var sb = new StringBuilder();
                        foreach (var licElem in licensestring.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var keyvalue = licElem.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            // Tokens that do not split into exactly two non-empty parts are
                            // ignored. bool.TryParse and int.TryParse store false or 0 when
                            // parsing fails, so a malformed hostidvalid value turns its default
                            // true into false.
                            if (keyvalue.Length == 2)
                            {
                                switch (keyvalue[0])
                                {
                                    case "best":
                                        bool.TryParse(keyvalue[1], out isBest);
                                        break;
                                    case "expired":
                                        bool.TryParse(keyvalue[1], out isExpired);
                                        break;
                                    case "hostidvalid":
                                        bool.TryParse(keyvalue[1], out hostIDValid);
                                        break;
                                    case "enabled":
                                        int.TryParse(keyvalue[1], out licEnabledint);
                                        break;
                                    case "donglepresent":
                                        bool.TryParse(keyvalue[1], out donglePresent);
                                        break;
                                    case "dongletype":
                                        {
                                            var dongleType = keyvalue[1];
                                            if (sb.Length != 0)
                                            {
                                                sb.Append("|");
                                            }

                                            sb.Append("dongletype:" + dongleType);
                                        }
                                        break;
                                    case "feature":
                                        {
                                            feature = keyvalue[1];
                                            if (sb.Length != 0)
                                            {
                                                sb.Append("|");
                                            }
                                            sb.Append("fname:" + feature);
                                            break;
                                        }
                                    case "cid":
                                    {
                                        customerId = keyvalue[1];
                                        if (sb.Length != 0)
                                        {
                                            sb.Append("|");
                                        }
                                        sb.Append("cid:" + customerId);
                                        break;
                                    }
                                    case "issued":
                                    {
                                        // "none" becomes zero year, month and day entries.
                                        // Otherwise the sanitized value is read as day-month-year
                                        // separated by '-', and ToMonthNumber converts the month
                                        // part, giving "isYear:..|isMonth:..|isDay:..".
                                        issued = keyvalue[1].SanitizedDate();
                                        if (sb.Length != 0)
                                        {
                                            sb.Append("|");
                                        }
                                        if (String.Compare(issued, "none", StringComparison.CurrentCultureIgnoreCase) ==
                                            0)
                                        {
                                            sb.Append("isYear:0" + "|" +
                                                      "isMonth:0" + "|" +
                                                      "isDay:0");
                                            break;
                                        }
                                        var isparts = issued.Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
                                        sb.Append((string.Format("isYear:{0}|isMonth:{1}|isDay:{2}", isparts[2],
                                                                 isparts[1].ToMonthNumber(), isparts[0])));
                                        break;
                                    }
                                    case "version":
                                        major = keyvalue[1];
                                        if (sb.Length != 0)
                                        {
                                            sb.Append("|");
                                        }
                                        sb.Append("maj:" + major);
                                        break;
                                    case "expiration":
                                    {
                                        // Handled like the issue date, using exYear, exMonth and
                                        // exDay entries.
                                        exp = keyvalue[1].SanitizedDate();
                                        if (sb.Length != 0)
                                        {
                                            sb.Append("|");
                                        }
                                        if (String.Compare(exp, "none", StringComparison.CurrentCultureIgnoreCase) ==
                                            0)
                                        {
                                            sb.Append("exYear:0" + "|" +
                                                      "exMonth:0" + "|" +
                                                      "exDay:0");
                                            break;
                                        }
                                        var expparts = exp.Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
                                        if (sb.Length != 0)
                                        {
                                            sb.Append("|");
                                        }
                                        sb.Append(string.Format("exYear:{0}|exMonth:{1}|exDay:{2}", expparts[2],
                                                                expparts[1].ToMonthNumber(), expparts[0]));
                                        break;
                                    }
                                    case "status":
                                            var stat = keyvalue[1];
                                            if (sb.Length != 0)
                                            {
                                                sb.Append("|");
                                            }
                                            sb.Append("stat:" + stat);
                                            break;
                                    case "installed":
                                            // "installed" drives licEnabled, which controls
                                            // dimming, the best-license star and runtime
                                            // licensing. The check box state comes from the
                                            // separate "enabled" token instead.
                                            bool.TryParse(keyvalue[1], out licEnabled);
                                            if (sb.Length != 0)
                                            {
                                                sb.Append("|");
                                            }
                                            sb.Append(string.Format("ins:{0}", licEnabled ? 1 : 0));
                                            break;
                                    case "dongleserialnumber":
                                            hasDS = true;
                                            dongleSerialNumber = keyvalue[1];
                                            if (sb.Length != 0)
                                            {
                                                sb.Append("|");
                                            }
                                            sb.Append("ds:" + dongleSerialNumber);
                                            break;
                                    case "raw":
                                            rawOptions = keyvalue[1];
                                            if (sb.Length != 0)
                                            {
                                                sb.Append("|");
                                            }
                                            sb.Append("raw:" + rawOptions);
                                            break;
                                    case "licensedcpus":
                                            // "unlimited" places an "unlimited" label in column 1
                                            // of this row and stores 63 as the processor count. A
                                            // numeric value is parsed, becoming 0 when unparsable.
                                            // Both cases append "proc:N" to the tag.
                                            if (String.Compare(keyvalue[1], "unlimited", StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                var uncounted = new TextBlock
                                                {
                                                    Text = "unlimited",
                                                    HorizontalAlignment = HorizontalAlignment.Center,
                                                    FontSize = 12,
                                                    Margin = new Thickness(0, 10, 0, 0)
                                                };
                                                ComponentGrid.Children.Add(uncounted);
                                                Grid.SetRow(uncounted, row);
                                                Grid.SetColumn(uncounted, 1);
                                                if (sb.Length != 0)
                                                {
                                                    sb.Append("|");
                                                }
                                                proc = 63;
                                            }
                                            else
                                            {
                                                int.TryParse(keyvalue[1], out proc);
                                                if (sb.Length != 0)
                                                {
                                                    sb.Append("|");
                                                }
                                            }
                                            sb.Append("proc:" + proc);
                                        break;
                                    case "valid":
                                        bool.TryParse(keyvalue[1], out licValid);
                                        break;
                                }

                            }
                        }
                        // One auto-height row is added per license line, matching the row counter
                        // that started at 2.
                        ComponentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        var nameIfFound = true;
                        var componentName = "";
                        var major0 = 0;
                        // When the version parses, the installed-feature lookup supplies a first
                        // name through its out value; a friendly name from the raw options
                        // replaces it when found.
                        if (int.TryParse(major, out major0))
                        {
                            Product.IsFeatureInstalledEx(feature, major0, out componentName);
                        }

                        var optsString = rawOptions.Split(',');
                        var friendlyName = "";
                        if (Product.GetFriendlyNameFromLicenseOptions(feature, optsString, out friendlyName))
                        {
                            componentName = friendlyName;
                        }

                        // With no name so far the two tables are tried. Only a complete miss
                        // clears nameIfFound, which makes the version number appear in the
                        // displayed name.
                        if ("" == componentName)
                        {
                            if (!Rtx64ComponentLookUp.TryGetValue(feature, out componentName))
                            {
                                if (!KingStarComponent.TryGetValue(feature, out componentName))
                                {
                                    nameIfFound = false;
                                    componentName = feature;
                                }
                            }
                        }

                        // Both the plain and the "iz" runtime codes count. Any one line that is
                        // installed, valid and has more than zero processors makes the runtime
                        // usable for the whole rebuild.
                        if (string.Compare(feature, "rtx64", StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare(feature, "izrtx64", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            this.RuntimeIsLicencedAndInstalled |= licEnabled && licValid && proc > 0;
                        }

                        if (string.Compare(feature, "izbld64", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            //The build for integrator license does not allow this property to be turned on and off.  In order to deduce
                            //if the build feature is installed, we have to check out its prerequisite license - the sdk
                            var sdklicenseinstalled = "";
                            Product.IsFeatureInstalledEx("izsdk64", major0, out sdklicenseinstalled);
                            if ("" != sdklicenseinstalled)
                            {
                                licEnabled = true;
                            }
                        }
                        // Dimmed to half opacity when the license is invalid, not installed, or
                        // bound to a dongle that is not present; the && applies only to the dongle
                        // pair.
                        var componentOpacity = (!licValid || !licEnabled || hasDS && !donglePresent) ? 0.5 : 1.0;
                        var bestTagLeft = (isBest && licEnabled) ? "★" : "";
                        // "none" as the expiration adds nothing; any other value adds " (Expired)"
                        // or " (Eval)" depending on the expired flag.
                        var userInfo = (String.Compare(exp, "none", StringComparison.CurrentCultureIgnoreCase) == 0) ? "" : (isExpired ? " (Expired)" : " (Eval)");
                        var nametb = new TextBlock
                        {
                            VerticalAlignment = VerticalAlignment.Top,
                            Text = nameIfFound ? componentName + " " + userInfo + " " + bestTagLeft : componentName + " " + major + userInfo + " " + bestTagLeft,
                            FontSize = 12,
                            TextWrapping = TextWrapping.Wrap,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Opacity = componentOpacity,

                        };
                        if (isBest && licEnabled)
                        {
                            nametb.ToolTip = new ToolTip { Template = TryFindResource("ToolTipTemplate") as ControlTemplate, Content = "This is the most recent and preferred license for this component."};
                        }
                        var expander = new Expander
                        {
                            Margin = new Thickness(10, 10, 0, ((numLics == lines.Length) ? 10 : 0)),
                            Header = nametb
                        };
                        var v = new TextBlock { Text = major, HorizontalAlignment = HorizontalAlignment.Center, FontSize = 12, Margin = new Thickness(0, 10, 0, 0), Opacity = componentOpacity };
                        ComponentGrid.Children.Add(v);
                        v.SetRowAndColumn(row, 1);
                        // Processor counts appear only for valid licenses with more than zero
                        // processors. LicensedCores takes the count of a "best" license; if
                        // several lines are marked best, the last one wins.
                        if (licValid && proc > 0)
                        {
                            if (isBest)
                            {
                                LicensedCores = proc;
                            }
                            var numCpus = new TextBlock
                            {
                                Text = proc.ToString(),
                                HorizontalAlignment = HorizontalAlignment.Center,
                                FontSize = 12,
                                Margin = new Thickness(0, 10, 0, 0),
                                Opacity = componentOpacity
                            };
                            ComponentGrid.Children.Add(numCpus);
                            numCpus.SetRowAndColumn(row, 2);                            
                        }
                        var img = new Image
                        {
                            Source =
                                new BitmapImage(
                                    new Uri(
                                        hasDS ? (donglePresent ? "Images\\dongle-connected.png" : "Images\\dongle-disconnected.png") : (hostIDValid ? "Images\\lockedtohd.png" : "Images\\lockedtoanotherhd.png"),
                                        UriKind.RelativeOrAbsolute)),
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Top,
                            Stretch = System.Windows.Media.Stretch.None,
                            Opacity = 1,
                            Margin = new Thickness(0, 10, 0, 0)
                        };
                        if (hasDS)
                        {
                            img.ToolTip = new ToolTip { Template = TryFindResource("ToolTipSmallTemplate") as ControlTemplate, Content = dongleSerialNumber };
                        }
                        ComponentGrid.Children.Add(img);
                        img.SetRowAndColumn(row, 3);

                        // Detail grid of three 100-pixel columns and three auto rows: labels in
                        // row 0, values in row 1, and the check box and delete control in row 2.
                        var grid = new Grid
                        {
                            Margin = new Thickness(25, 0, 0, 0),
                            Tag = sb.ToString(),
                        };
                        grid.ColumnDefinitions.AddRange(new[]
                        {
                                                               new ColumnDefinition
                                                               {
                                                                   Width =
                                                                       new GridLength(100, GridUnitType.Pixel)
                                                               },
                                                               new ColumnDefinition
                                                               {
                                                                   Width =
                                                                       new GridLength(100, GridUnitType.Pixel)
                                                               },
                                                               new ColumnDefinition
                                                               {
                                                                   Width =
                                                                       new GridLength(100, GridUnitType.Pixel)
                                                               }
                                                           });

                        grid.RowDefinitions.AddRange(new[]
                        {
                                                            new RowDefinition
                                                                {
                                                                    Height =
                                                                        new GridLength(1, GridUnitType.Auto)
                                                                },
                                                            new RowDefinition
                                                                {
                                                                    Height =
                                                                        new GridLength(1, GridUnitType.Auto)
                                                                },
                                                            new RowDefinition
                                                                {
                                                                    Height =
                                                                        new GridLength(1, GridUnitType.Auto)
                                                                }
                                                        });
                        var datetb = new TextBlock { Text = "Issued date:", FontSize = 11, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 10, 0, 0), Opacity = componentOpacity };
                        grid.Children.Add(datetb);
                        datetb.SetColumn(0);
                        var exptb = new TextBlock { Text = "Expiration date:", FontSize = 11, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 10, 0, 0), Opacity = componentOpacity };
                        grid.Children.Add(exptb);
                        exptb.SetColumn(1);
                        var cidtb = new TextBlock { Text = "Customer ID:", FontSize = 11, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 10, 0, 0), Opacity = componentOpacity };
                        grid.Children.Add(cidtb);
                        Grid.SetColumn(cidtb, 2);
                        var issuedtb = new TextBlock { Text = issued, FontSize = 11, Opacity = componentOpacity };
                        grid.Children.Add(issuedtb);
                        issuedtb.SetRowAndColumn(1, 0);
                        var validtb = new TextBlock
                        {
                            Text = exp,
                            FontSize = 11,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Opacity = componentOpacity
                        };
                        grid.Children.Add(validtb);
                        validtb.SetRowAndColumn(1, 1);
                        var customeridtb = new TextBlock
                        {
                            Text = customerId,
                            FontSize = 11,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Opacity = componentOpacity                           
                        };
                        grid.Children.Add(customeridtb);
                        customeridtb.SetRowAndColumn(1, 2);                            
                        // The check box passes itself as the command parameter so EnableLicense
                        // can read both its new IsChecked state and the tag.
                        var licenseEnabled = new CheckBox
                        {
                            Content = new TextBlock { Text = "Enabled", FontSize = 11, HorizontalAlignment = HorizontalAlignment.Left },
                            Cursor = Cursors.Hand,
                            Margin = new Thickness(0, 10, 0, 0),
                            IsChecked = licEnabledint != 0 ? true : false,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            IsEnabled = true,
                            Command = Commands.EnableLicense,
                            Tag = sb.ToString(),
                        };
                        licenseEnabled.CommandParameter = licenseEnabled;
                        grid.Children.Add(licenseEnabled);
                        licenseEnabled.SetRowAndColumn(2, 0);

                        // This grid acts as the delete button through PreviewMouseUp. Its hidden
                        // progress bar in row 1 is the one DeleteLicenseButtonGridOnPreviewMouseUp
                        // looks for and shows.
                        var deleteButtonGrid = new Grid {Margin = new Thickness(0, 10, 0, 0), Cursor = Cursors.Hand, Tag = sb.ToString() };
                        deleteButtonGrid.PreviewMouseUp += DeleteLicenseButtonGridOnPreviewMouseUp;
                        deleteButtonGrid.ColumnDefinitions.AddRange(new[]
                                                                    {
                                                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                                                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                                                                    });
                        deleteButtonGrid.RowDefinitions.AddRange(new[]
                                                            {
                                                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                                                new RowDefinition { Height = new GridLength(10, GridUnitType.Pixel) }
                                                            });

                        var img0 = new Image
                        {
                            Source = new BitmapImage(new Uri("Images\\delete.png", UriKind.RelativeOrAbsolute)),
                            Stretch = System.Windows.Media.Stretch.None,
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Left
                        };
                        deleteButtonGrid.Children.Add(img0);
                        img0.SetColumn(0);

                        var v0 = new TextBlock
                        {
                            Text = "Delete this license",
                            FontSize = 11,
                            VerticalAlignment = VerticalAlignment.Top,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Margin = new Thickness(5, 0, 0, 0)
                        };
                        deleteButtonGrid.Children.Add(v0);
                        v0.SetRowAndColumn(0, 1);
                        var prog = new IzProgressBar
                        {
                            Visibility = Visibility.Hidden,
                            IsIndeterminent = true,
                            Margin = new Thickness(0,0,0,0),
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                        deleteButtonGrid.Children.Add(prog);
                        prog.SetRowAndColumn(1, 0);
                        prog.SetColumnSpan(3);
                        grid.Children.Add(deleteButtonGrid);
                        deleteButtonGrid.SetRowAndColumn(2, 1);
                        deleteButtonGrid.SetColumnSpan(2);

                        expander.Content = grid;
                        ComponentGrid.Children.Add(expander);
                        // The expander takes the current row and the counter advances for the next
                        // license.
                        expander.SetRow(row++);
                        expander.SetColumnSpan(2);
                        expander.Tag = sb.ToString();
                        // If this license's key was recorded as expanded before the rebuild, it is
                        // reopened. IsExpanded is set before the handlers below are attached;
                        // otherwise the Expanded handler would Add a key already in the
                        // dictionary, and Dictionary.Add throws on a duplicate.
                        var key = expander.GetLicKey();
                        if (this._expanderDict.ContainsKey(key))
                        {
                            expander.IsExpanded = true;
                        }


                        expander.Collapsed += (o, eventArgs) =>
                        {
                            var ex = o as Expander;
                            if (ex == null)
                            {
                                return;
                            }
                            key = ex.GetLicKey();
                            if (this._expanderDict.ContainsKey(key))
                            {
                                this._expanderDict.Remove(key);
                            }
                        };
                        expander.Expanded += (o, eventArgs) =>
                        {
                            var ex = o as Expander;
                            if (ex == null)
                            {
                                return;
                            }
                            key = ex.GetLicKey();
                            this._expanderDict.Add(key, ex);
                        };

                    }
                    // The count is the number of output lines, whether or not each parsed fully,
                    // so any line at all hides the empty-table hint.
                    NumberOfLicenses = lines.Length;
                    if (this.RuntimeInstalled == false)
                    {
                        // Without the runtime installed the configuration warning is forced
                        // visible, the warning image is hidden, and the tooltip says the subsystem
                        // is not installed.
                        BootConfigValid = Visibility.Visible;
                        WarningImage.Visibility = Visibility.Hidden;
                    }
                    var toolTip = new System.Windows.Controls.ToolTip {Template = TryFindResource("ToolTipSmallTemplate") as ControlTemplate,
                        Content = this.RuntimeInstalled ? "The subsystem is not configured." : "The subsystem is not installed."};
                    this.WarningImage.ToolTip = toolTip;
                    Commands.SetIsRunning(e.Command, false);
                    InvalidateVisual();
                }));
            });
        }

        private async void DeleteLicenseButtonGridOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var grid = sender as Grid;
            if (grid == null)
            {
                return;
            }

            // Disabled at once so a second click cannot start another delete; every exit path
            // below re-enables it.
            grid.IsEnabled = false;
            var licData = grid.Tag.ToString();
            InvalidateVisual();
            var deleteratio = "";

            // When the tag's dongletype value equals k_Ratio or k_Uncounted and a "ds:" entry
            // exists, the prompt also names the dongle serial. Each value is read up to the next
            // '|' or newline, so "...|dongletype:4|...|ds:XYZ|..." adds a note about dongle XYZ.
            var ratiooffset = licData.IndexOf("dongletype:", StringComparison.CurrentCulture);
            if (ratiooffset > 0)
            {
                const int k_Ratio = 4;
                const int k_Uncounted = 1;
                var part = licData.Substring(ratiooffset + 11);
                var end = part.IndexOfAny(new char[] { '|', '\n' });
                part = part.Substring(0, end);
                if (string.Compare(part, k_Ratio.ToString(), StringComparison.Ordinal) == 0 || string.Compare(part, k_Uncounted.ToString(), StringComparison.Ordinal) == 0)
                {

                    var dongleoffset = licData.IndexOf("ds:", StringComparison.CurrentCulture);
                    if (dongleoffset > 0)
                    {
                        var dongle = licData.Substring(dongleoffset + 3);
                        var end0 = dongle.IndexOfAny(new char[] { '|', '\n' });
                        deleteratio = "\n\nThis will also remove the license from the dongle " + dongle.Substring(0, end0) + ".";
                    }
                }
            }
            var result = WPFActivationUtilityGUI.Error.DisplayDialog("Are you sure you want to remove the license from the system?" + deleteratio, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                grid.IsEnabled = true;
                return;
            }

            IzProgressBar prog = null;
            // Shows the delete area's own progress bar while the utility runs; the callback hides
            // it again.
            foreach (var child in grid.Children)
            {
                if (!(child is IzProgressBar))
                {
                    continue;
                }
                prog = child as IzProgressBar;
                prog.Visibility = Visibility.Visible;
                break;
            }

            // Drops any remembered expanded state stored under this tag before the list is
            // rebuilt.
            if (_expanderDict.ContainsKey(licData))
            {
                _expanderDict.Remove(licData);
            }

            await Task.Factory.StartNew(() =>
            {
                // The whole tag is quoted and sent with -del. Success refreshes the license list,
                // which recreates every row.
                CommandLine.ExecuteCommandLineUtility(sender, string.Format("-del {0}{1}{2}", '"', licData, '"'), "Delete succeeded", (args, cmdMessage, message, exitCode) => SafeCall(() =>
                {
                    if (prog != null)
                    {
                        prog.Visibility = Visibility.Hidden;
                    }
                    grid.IsEnabled = true;
                    ErrorText = exitCode == (int)CommandLine.ExceptionExitCodes.eExceptionAccessDenied ? message : (exitCode == 0 ? "" : WPFActivationUtilityGUI.Error.TranslateRlmError(message));
                    this.InvalidateVisual();
                    if (exitCode != 0)
                    {
                        return;
                    }
                    if (Commands.GetLicenses.CanExecute(Commands.GetLicenses, this))
                    {
                        Commands.GetLicenses.Execute(Commands.GetLicenses, this);
                    }
                }));
            });
        }

        private void GetLicensesCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private async void RefreshCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            await Task.Factory.StartNew(() => SafeCall(() =>
            {
                // Refresh runs on the UI thread inside the queued action, and the running flag is
                // cleared after it has queued its commands.
                Refresh();
                Commands.SetIsRunning(e.Command, false);
            }));
        }

        private void RefreshCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private void RebootCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Commands.SetIsRunning(e.Command, true);
            // Runs the privilege adjustment and system exit synchronously on the UI thread with
            // flag 2.
            DoExitWin(2);
            Commands.SetIsRunning(e.Command, false);
        }

        private void RebootCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private void WindowsCoresOnLostFocus(object sender, RoutedEventArgs e)
        {
            BootConfigurationValid = IsBootConfigurationValid();
        }

        private void RtssCoresOnLostFocus(object sender, RoutedEventArgs e)
        {
            BootConfigurationValid = IsBootConfigurationValid();
        }

        /// <summary>
        /// Create a file system watcher around the license file folder to catch changes outside of the program's modifications to the license file.
        /// This can happen if a batch script changes a the license file, but the normal user controls like the enable check box will not
        /// be a problem.
        /// </summary>
        private void AddFileLicenseWatcher()
        {
            // Events stay off until the path, filter and handlers are configured. The watched
            // folder is a vendor folder under the common application data directory, created when
            // missing; if creation fails the path is not set.
            _licenseFileSystemWatcher = new FileSystemWatcher {EnableRaisingEvents = false};
            var commonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var fingerprintPath = System.IO.Path.Combine(new[] {commonApplicationDataPath, "RennoLix"});
            DirectoryInfo foldInfo = null;
            if (!System.IO.Directory.Exists(fingerprintPath))
            {
                var exception = false;
                try
                {
                    foldInfo = System.IO.Directory.CreateDirectory(fingerprintPath);
                }
                catch
                {
                    exception = true;
                }
                if (!exception && foldInfo.Exists)
                {
                    _licenseFileSystemWatcher.Path = fingerprintPath;
                }
            }
            else
            {
                _licenseFileSystemWatcher.Path = fingerprintPath;
            }
            // Only .lic files are watched. Any change, creation, deletion or rename triggers a
            // license refresh. One save can raise several events, and GetLicenses ignores those
            // that arrive while a refresh is still running.
            _licenseFileSystemWatcher.Filter = "*.lic";
            _licenseFileSystemWatcher.Changed += (caller, args) => UpDateLicenseInfo();
            _licenseFileSystemWatcher.Created += (caller, args) => UpDateLicenseInfo();
            _licenseFileSystemWatcher.Deleted += (caller, args) => UpDateLicenseInfo();
            _licenseFileSystemWatcher.Renamed += (caller, args) => UpDateLicenseInfo();
            _licenseFileSystemWatcher.EnableRaisingEvents = true;
        }

        private void UpDateLicenseInfo()
        {
            // Watcher events arrive on thread-pool threads, so the command is executed through
            // SafeCall on the UI thread.
            SafeCall(() =>
            {
                if (Commands.GetLicenses.CanExecute(Commands.GetLicenses, this))
                {
                    Commands.GetLicenses.Execute(Commands.GetLicenses, this);
                }
            });
        }

        #region Reboot Code

        /// <summary>
        /// Enables the shutdown privilege on this process's token and then calls ExitWindowsEx with
        /// the given flag. Any failing step returns silently without exiting Windows.
        /// </summary>
        public static void DoExitWin(int flg)
        {
            // GetCurrentProcess returns a pseudo handle for this process, which OpenProcessToken
            // accepts.
            IntPtr tokenHandle = NativeMethods.GetCurrentProcess();// must use this for win7

            NativeMethods.TokPriv1Luid token;
            var htok = IntPtr.Zero;
            if (!NativeMethods.OpenProcessToken(tokenHandle, NativeMethods.TOKEN_ADJUST_PRIVILEGES | NativeMethods.TOKEN_QUERY, ref htok))
            {
                return;
            }
            // One privilege entry, marked enabled. LookupPrivilegeValue fills its LUID for the
            // shutdown privilege on the local system, because the system name is null.
            token.Count = 1;
            token.Luid = 0L;
            token.Attr = NativeMethods.SE_PRIVILEGE_ENABLED;

            if (!NativeMethods.LookupPrivilegeValue(null, NativeMethods.SE_SHUTDOWN_NAME, ref token.Luid))
            {
                return;
            }
            if (!NativeMethods.AdjustTokenPrivileges(htok, false, ref token, 0, IntPtr.Zero, IntPtr.Zero))
            {
                return;
            }
            NativeMethods.ExitWindowsEx(flg, 0);
        }

        #endregion

        private void MainWindowOnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only F5 is handled: it runs the Refresh command when possible and marks the key
            // handled.
            if (e.Key != Key.F5)
            {
                return;
            }
            if (Commands.Refresh.CanExecute(Commands.Refresh, this))
            {
                Commands.Refresh.Execute(Commands.Refresh, this);
            }
            e.Handled = true;
        }

        private void ActivationMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the periodic server probe; DispatcherTimer raises its first tick one interval
            // after Start.
            timer.Start();
        }
    }
}
