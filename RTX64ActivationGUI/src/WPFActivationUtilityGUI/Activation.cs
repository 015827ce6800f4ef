/*
 * Runs external command-line tools for license activation and subsystem validation, parses
 * activation keys, and supplies shared WPF plumbing: routed commands with a running flag, a proxy
 * settings dialog, a confirmation dialog and error display. CommandLine starts a hidden child
 * process, collects its standard output for up to about 60 seconds, records its exit code and
 * passes the text to a completion callback, on the sender's dispatcher when the sender has one.
 * Commands keeps one running flag per command in a static dictionary. Handlers set the flag before
 * background work and clear it afterwards, and CanExecute and Closing handlers read it to disable
 * buttons and block closing. Error turns tool output into user messages and shows its message
 * boxes on the main window's thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using RennoLix.RTX64.Utility;
using Microsoft.Win32;
using WPFActivationUtilityGUI.Properties;

namespace WPFActivationUtilityGUI
{
    /// <summary>
    /// Splits trimmed text into activation keys of the form product-ddd-dddd-dddd-dddd-dddd, where
    /// the product part is letters, digits or underscores, and keys are separated by whitespace.
    /// Any deviation throws an Exception carrying ErrorString. For "AB_1-123-4567-8901-2345-6789
    /// XY-321-1111-2222-3333-4444", GetKeys yields both keys unchanged: the first key's field 5
    /// stops at the space, and the second key's field 5 stops at the end of the text.
    /// </summary>
    internal class ActivationStringParser
    {
        /// <summary>
        /// One product code plus five numeric fields; GetKeys reads FieldsPerKey - 1 numeric fields
        /// after the product code.
        /// </summary>
        private const int FieldsPerKey = 6;
        /// <summary>
        /// Required digit count of numeric field 1.
        /// </summary>
        private const int VersionFieldLen = 3;
        /// <summary>
        /// Required digit count of numeric fields 2 to 5.
        /// </summary>
        private const int FieldLen = 4;
        public const string ErrorString = "Invalid activation key.";

        /// <summary>
        /// Input after Trim in the constructor; all helpers index into it through _stringIndex.
        /// </summary>
        internal string StrValue;
        /// <summary>
        /// Read position shared by all helpers; each helper leaves it on the first character it did
        /// not consume.
        /// </summary>
        private int _stringIndex;

        /// <summary>
        /// Lazily yields one normalized key per whitespace-separated group. The position is reset
        /// only when enumeration starts, so each new enumeration rereads from the beginning. An
        /// invalid group throws only when enumeration reaches it, after the earlier keys have
        /// already been yielded.
        /// </summary>
        public IEnumerable<string> GetKeys()
        {
            _stringIndex = 0;
            while (SkipWhiteSpace() && !IsDone())
            {
                // get product code
                var key = GetProductCode() + "-";    // product
                // Reads fields 1 to 5, putting '-' between them but not after the last.
                for (var field = 1; field <= FieldsPerKey - 1; field++)
                {
                    key += GetField(field);
                    if (field < FieldsPerKey - 1)
                    {
                        key += "-";
                    }
                }

                yield return key;
            }
        }

        /// <summary>
        /// Joins all keys with '-', so two keys come out as one dash-joined string; an invalid key
        /// makes this throw rather than return text.
        /// </summary>
        public override string ToString()
        {
            return String.Join("-", GetKeys());
        }

        #region Utilities

        /// <summary>
        /// Moves one character forward and reports whether a character is still available at the
        /// new position.
        /// </summary>
        private bool Advance()
        {
            return (++_stringIndex) < StrValue.Length;
        }

        /// <summary>
        /// Returns false when the text is exhausted, either already or after skipping whitespace.
        /// Otherwise it leaves the position on a non-whitespace character.
        /// </summary>
        private bool SkipWhiteSpace()
        {
            if (_stringIndex >= StrValue.Length)
                return false;
            while (Char.IsWhiteSpace(StrValue[_stringIndex]))
            {
                if (!Advance())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the product name
        /// </summary>
        /// <returns></returns>
        private String GetProductCode()
        {
            // Collects characters up to the first '-'.
            StringBuilder productName = new StringBuilder();

            while (StrValue[_stringIndex] != '-')
            {
                // Only letters, digits and '_' are allowed, so a space before the first '-' also
                // fails.
                if (!Char.IsLetterOrDigit(StrValue[_stringIndex]) && StrValue[_stringIndex] != '_')
                {
                    throw new Exception(ErrorString);
                }

                productName.Append(StrValue[_stringIndex]);

                // Reaching the end before any '-' means the key has no numeric fields.
                if (!Advance())
                {
                    throw new Exception(ErrorString);
                }
            }

            // Steps past the '-'; a '-' as the last character leaves no fields to read.
            if (!Advance())
            {
                throw new Exception(ErrorString);
            }

            return productName.ToString();
        }

        /// <summary>
        /// Gets a field of decimal digits: 3 digits for the
        /// first field, 4 digits for the others.
        /// </summary>
        /// <returns></returns>
        private String GetField(int fieldIndex)
        {
            // Digits of this field, checked for length after the loop.
            StringBuilder versionNumber = new StringBuilder();

            // Reads digits until '-', or for field 5 also until whitespace or the end of the text.
            // Whitespace inside fields 1 to 4 therefore fails the digit check.
            while (StrValue[_stringIndex] != '-')
            {
                // the last field can also have whiteSpace after it 
                if (fieldIndex == FieldsPerKey - 1 && Char.IsWhiteSpace(StrValue[_stringIndex]))
                    break;

                if (!Char.IsDigit(StrValue[_stringIndex]))
                {
                    throw new Exception(ErrorString);
                }

                versionNumber.Append(StrValue[_stringIndex]);

                // Break out if this is the last string
                if (!Advance())
                {
                    // Only field 5 may end the text. For example, "AB-123-4567" runs out inside
                    // field 2 and throws.
                    if (fieldIndex == FieldsPerKey - 1)
                        break;
                    else
                        throw new Exception(ErrorString);
                }
            }

            // first field length check
            if (fieldIndex == 1 && versionNumber.Length != VersionFieldLen)
            {
                // For example, a field 1 of "12" or "1234" fails here.
                throw new Exception(ErrorString);
            }

            // other fields length check
            else if (fieldIndex > 1 && versionNumber.Length != FieldLen)
            {
                throw new Exception(ErrorString);
            }

            // Skip the separator
            if (_stringIndex < StrValue.Length && StrValue[_stringIndex] == '-')
            {
                // A separator as the final character throws, since another field must follow it.
                if (!Advance())
                {
                    throw new Exception(ErrorString);
                }
            }

            return versionNumber.ToString();
        }

        private Boolean IsDone()
        {
            return (_stringIndex >= StrValue.Length);
        }

        /// <summary>
        /// Null or empty input throws at once. Otherwise surrounding whitespace is trimmed, so text
        /// made only of whitespace yields no keys rather than throwing.
        /// </summary>
        public ActivationStringParser(String strvalue)
        {
            _stringIndex = 0;
            if (String.IsNullOrEmpty(strvalue))
            {
                throw new Exception(ErrorString);
            }
               
            StrValue = strvalue.Trim();          
        }

        #endregion
    }

    /// <summary>
    /// Runs the activation tool and the subsystem validator as hidden child processes with
    /// redirected output. The static GenuineWindows flags hold the outcome of activation tool runs
    /// and are shared by all callers.
    /// </summary>
    public class CommandLine
    {
        /// <summary>
        /// Computed once when the type initializes: the tool is expected next to the running
        /// executable, under the file name from application settings.
        /// </summary>
        private static readonly string ActivationUtilityPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + string.Format("{0}{1}", Path.DirectorySeparatorChar, Settings.Default.ActivationCommandLineUtilityName);

        /// <summary>
        /// Makes the check-and-set of GenuineWindowsWarned atomic, so concurrent runs show the
        /// warning dialog once.
        /// </summary>
        private static readonly object ResultLock = new object();

        /// <summary>
        /// Recomputed on every read. It asks Utility.GetRtx64Dir for the install directory through
        /// a 2048-character buffer and appends the bin path directly, so the directory text needs
        /// its trailing separator. It returns an empty string when the file does not exist, and
        /// File.Exists then reports false.
        /// </summary>
        private static string ValidateRtx64SubsystemPath
        {
            get
            {
                int buffSize = 2048;
                var path = new StringBuilder(buffSize);
                Utility.GetRtx64Dir(path, ref buffSize);
                var fi = new FileInfo(String.Format(@"{0}bin\ValidateRtx64Subsystem.exe", path));
                return fi.Exists ? fi.FullName : "";
            }
        }
        /// <summary>
        /// Exit codes of the activation tool whose message is shown as it is.
        /// </summary>
        public enum ExceptionExitCodes
        {
            eExceptionAccessDenied = 5
        }

        /// <summary>
        /// Set after each completed activation tool run: false when the exit code is 2989, true for
        /// any other exit code.
        /// </summary>
        public static bool GenuineWindows { get; set; }
        /// <summary>
        /// Once set, later 2989 exit codes no longer show a dialog for the life of the process.
        /// </summary>
        public static bool GenuineWindowsWarned { get; set; } = false;
        private static string GetActivationUtilityPath()
        {
            return ActivationUtilityPath;
        }

        #region Execute

        /// <summary>
        /// Fire-and-forget: runs the tool on a thread-pool task and returns to the caller at once.
        /// When sender is a DispatcherObject, the completion runs on its thread through a blocking
        /// Invoke; otherwise it runs on the worker thread. A null completion discards the result.
        /// </summary>
        public static async void ExecuteCommandLineUtilityAsync(object sender, string args, string cmdMessage, CommandlineCompletion completion)
        {
            await Task.Factory.StartNew(() =>
            {
                var message = ExecuteCommandLineUtilityInternal(args, out var exitCode);
                if (completion == null)
                    return;
                if (!(sender is DispatcherObject dispatchObject))
                {
                    completion(args, cmdMessage, message, exitCode);
                }
                else
                {
                    dispatchObject.Dispatcher.Invoke(() =>
                    {
                        completion(args, cmdMessage, message, exitCode);
                    });
                }
            });
        }
        /// <summary>
        /// Blocking variant: the caller's thread waits for the tool for up to about 60 seconds. A
        /// DispatcherObject sender gets the completion queued with BeginInvoke, so it runs after
        /// the current dispatcher work even when the caller is already on that thread.
        /// </summary>
        public static void ExecuteCommandLineUtility(object sender, string args, string cmdMessage, CommandlineCompletion completion)
        {
            var message = ExecuteCommandLineUtilityInternal(args, out var exitCode);
            if (completion == null)
                return;
            if (!(sender is DispatcherObject dispatchObject))
            {
                completion(args, cmdMessage, message, exitCode);
            }
            else
            {
                dispatchObject.Dispatcher.BeginInvoke(new Action(() =>
                {
                    completion(args, cmdMessage, message, exitCode);
                }));
            }

        }
        /// <summary>
        /// Returns the validator's standard output and sets exitCode to its exit code. On other
        /// outcomes exitCode stays -1 and the returned text describes the problem, except for the
        /// older-version case below.
        /// </summary>
        internal static string ExecuteValidateRtx64Subsystem(string args, out int exitCode)
        {
            exitCode = -1;

            // Create the command line utility
            if (!File.Exists(ValidateRtx64SubsystemPath))
            {
                var version = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\RTX64\", "Version", "0.0.0.0");
                if(String.Compare(version.ToString(), "0.0.0.0") == 0)
                {
                    return "The RTX64 Runtime Version registry key is corrupted, please reinstall RTX64.";
                }
                var ver = version.ToString().Split('.');
                if(Int32.Parse(ver[0]) < 3 && Int32.Parse(ver[1]) < 6)
                {
                    exitCode = 0;
                    return ""; 
                }
                return "ValidateRTX64Subsystem.exe does not exist, please reinstall RTX64";
            }

            // Output is redirected, so UseShellExecute must be false; no window is shown.
            var process = new Process
            {
                EnableRaisingEvents = true,
                StartInfo =
                {
                    FileName = ValidateRtx64SubsystemPath,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    Arguments = args,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };

            // Launch the process
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                exitCode = -1;
                return "Error launching ValidateRTX64Subsystem\n\n" + ex.Message;
            }

            var processCompleted = false;
            var allResults = new StringBuilder();

            var outputTask = process.StandardOutput.ReadToEndAsync();
            var start = DateTime.Now;
            while (!processCompleted && DateTime.Now - start < new TimeSpan(0, 0, 60))
            {
                // Standard output is read in the background while waiting, so the child never
                // stalls on a full pipe. The run counts as complete once the child has exited and
                // its output is closed. The limit is 60 seconds, checked in 100 ms steps.
                processCompleted = process.WaitForExit(100) && outputTask.Wait(100);
                if (processCompleted)
                    allResults.Append(outputTask.Result);
            }

            // The output text is returned as it is, whatever the exit code; callers judge the exit
            // code themselves.
            if (processCompleted)
            {
                var results = allResults.ToString();
                {
                    exitCode = process.ExitCode;
                }
                return results;
            }

            // On timeout the process handle is released without ending the child, any error from
            // that is ignored, and exitCode stays -1.
            try
            {
                process.Close();
            }
            catch
            {
            }
            return "ValidateRTX64Subsystem timed out.";

        }
        /// <summary>
        /// Runs the activation tool with args and returns its standard output. When the tool cannot
        /// start or does not finish within about 60 seconds, it returns an error text instead,
        /// exitCode stays -1 and GenuineWindows is left unchanged.
        /// </summary>
        public static string ExecuteCommandLineUtilityInternal(string args, out int exitCode)
        {
            exitCode = -1;
            bool showDialog = false;

            // Create the command line utility
            var process = new Process
            {
                EnableRaisingEvents = true,
                StartInfo =
                {
                    FileName = GetActivationUtilityPath(),
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    Arguments = args,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };

            // Launch the process
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                return "Error launching command line utility " + Settings.Default.ActivationCommandLineUtilityName + "\n\n" + ex.Message;
            }

            var processCompleted = false;
            var allResults = new StringBuilder();

            var start = DateTime.Now;
            while (!processCompleted && DateTime.Now - start < new TimeSpan(0, 0, 60))
            {
                // ReadToEnd returns only once the child closes its output, so the first pass
                // normally gathers all output and later passes add empty text.
                processCompleted = process.WaitForExit(100);
                allResults.Append(process.StandardOutput.ReadToEnd());
            }

            if (processCompleted)
            {
                var results = allResults.ToString();
                // Several async calls may finish together; the lock lets exactly one of them claim
                // the first 2989 warning.
                lock (ResultLock)
                {
                    exitCode = process.ExitCode;
                    if(exitCode == 2989)
                    {
                        if (!GenuineWindowsWarned)
                        {
                            GenuineWindowsWarned = true;
                            showDialog = true;
                        }
                    }
                    
                }
                // Updated on every completed run, so a later run with another exit code sets it
                // back to true.
                GenuineWindows = !(exitCode == 2989);
                if (showDialog)
                {
                    GenuineWindowsWarned = true;
                    // The tool's own output becomes the dialog text. This call blocks until the
                    // user closes the box, and the same text is still returned to the caller.
                    Error.DisplayDialog(results, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return results;
                }
                return results;
            }
            else
            {
                try
                {
                    process.Close();
                }
                catch
                {
                }

                // The timeout text names the tool from settings; the process handle was released
                // above.
                return Settings.Default.ActivationCommandLineUtilityName + " timed out.";
            }
        }
        #endregion

    }

    /// <summary>
    /// Routed commands for the application's windows, plus a running flag per command. The flags
    /// live in a static dictionary shared by every window, so a flag set by one window's handler
    /// disables the same command everywhere.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Commands without an entry count as not running.
        /// </summary>
        private static readonly Dictionary<ICommand, bool> CommandDict = new Dictionary<ICommand, bool>();

        #region Commands
        public static readonly RoutedCommand ActivateKey = new RoutedCommand("ActivateKey", typeof(Commands));
        public static readonly RoutedCommand ConnectToServer = new RoutedCommand("ConnectToServer", typeof(Commands));
        public static readonly RoutedCommand ConfigureProxy = new RoutedCommand("ConfigureProxy", typeof(Commands));
        public static readonly RoutedCommand SaveProxyConfiguration = new RoutedCommand("SaveProxyConfiguration", typeof(Commands));
        public static readonly RoutedCommand CancelProxyConfiguration = new RoutedCommand("CancelProxyConfiguration", typeof(Commands));
        public static readonly RoutedCommand EnableLicense = new RoutedCommand("EnableLicense", typeof(Commands));
        public static readonly RoutedCommand SaveFingerPrint = new RoutedCommand("SaveFingerPrint", typeof(Commands));
        public static readonly RoutedCommand ImportLicense = new RoutedCommand("ImportLicense", typeof(Commands));
        public static readonly RoutedCommand ConfigureCores = new RoutedCommand("ConfigureCores", typeof(Commands));
        public static readonly RoutedCommand ListDongles = new RoutedCommand("ListDongles", typeof(Commands));
        public static readonly RoutedCommand GetLicenses = new RoutedCommand("GetLicenses", typeof(Commands));
        public static readonly RoutedCommand GetBootConfigurationStatus = new RoutedCommand("GetBootConfigurationStatus", typeof(Commands));
        /// <summary>
        /// F5 triggers Refresh; the other commands carry no key gestures.
        /// </summary>
        public static readonly RoutedCommand Refresh = new RoutedCommand("Refresh", typeof(Commands), new InputGestureCollection { new KeyGesture(Key.F5, ModifierKeys.None) });
        public static readonly RoutedCommand Reboot = new RoutedCommand("Reboot", typeof(Commands), new InputGestureCollection());
        public static readonly RoutedCommand CheckForNodelock = new RoutedCommand("CheckForNodelock", typeof(Commands), new InputGestureCollection());

        #endregion Commands

        /// <summary>
        /// Extension method: returns true only when the command has an entry set to true.
        /// </summary>
        internal static bool IsRunning(this ICommand command)
        {
            CommandDict.TryGetValue(command, out var isRunning);
            return isRunning;
        }

        /// <summary>
        /// Stores the flag and asks WPF to query CanExecute again, so bound buttons update. The
        /// requery is requested even when the value did not change.
        /// </summary>
        internal static void SetIsRunning(this ICommand command, bool value)
        {
            // update the state
            if (CommandDict.ContainsKey(command))
            {
                CommandDict.TryGetValue(command, out var setInternal);
                if (value != setInternal)
                {
                    CommandDict.Remove(command);
                    CommandDict.Add(command, value);
                }
            }
            else
            {
                CommandDict.Add(command, value);
            }
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Interaction logic for ConfigureProxyServer.xaml
    /// </summary>
    public partial class ConfigureProxyServer : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bound properties; each setter raises PropertyChanged with the
        /// property's own name.
        /// </summary>
        private string _serverName;
        private string _portName;
        private string _userName;
        private string _passwordName;
        public string ServerName
        {
            get => _serverName;
            set
            {
                _serverName = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PortName
        {
            get => _portName;
            set
            {
                _portName = value;
                OnNotifyPropertyChanged();
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnNotifyPropertyChanged();
            }
        }

        public string PasswordName
        {
            get => _passwordName;
            set
            {
                _passwordName = value;
                OnNotifyPropertyChanged();
            }
        }
        #region Event Code

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's name, for example "PortName", so bindings
        /// refresh just that property.
        /// </summary>
        private void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public ConfigureProxyServer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the action on the window's thread.
        /// </summary>
        private void SafeCall(Action action)
        {
            // On the window's thread the action runs at once. Otherwise it is queued, and SafeCall
            // returns before the action runs.
            if (CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.BeginInvoke(action);
            }
        }
        /// <summary>
        /// Saves the proxy settings into this process's environment variables and closes the dialog
        /// with DialogResult true. The work is sent back to the window thread because it reads the
        /// PasswordBox. The running flag disables Save and Cancel and blocks closing until one of
        /// the paths below clears it.
        /// </summary>
        private async void SaveProxyConfigurationBindingxecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Set IsRunning to true
            Commands.SetIsRunning(e.Command, true);

            await Task.Factory.StartNew(() =>
            {
                SafeCall(() =>
                {
                    PasswordName = PasswordTextBox.Password;
                    var hasServer = !string.IsNullOrEmpty(ServerName);
                    var hasPort = !string.IsNullOrEmpty(PortName);
                    // Set the server name
                    if (hasServer & hasPort)
                    {
                        // For example, server "proxy" and port "8080" give HTTP_PROXY
                        // "proxy:8080". The variable is set for this process only, so child
                        // processes started after this, such as the activation tool, inherit it.
                        Environment.SetEnvironmentVariable("HTTP_PROXY", ServerName + ":" + PortName);
                    }
                    // if neither set, then clear the variable
                    else if (!hasServer && !hasPort)
                    {
                        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
                    }
                    else
                    {
                        // Exactly one of server and port is set: the user is told which one is
                        // missing, the flag is cleared and the dialog stays open.
                        if (!hasServer)
                        {
                            Error.DisplayDialog("Server name must be specified.", MessageBoxButton.OK, MessageBoxImage.Hand);
                            Commands.SetIsRunning(e.Command, false);
                        }
                        else
                        {
                            Error.DisplayDialog("Port number must be specified.", MessageBoxButton.OK, MessageBoxImage.Hand);
                            Commands.SetIsRunning(e.Command, false);
                        }
                        return;
                    }

                    // An empty user name removes the credentials variable; otherwise it holds
                    // user:password.
                    Environment.SetEnvironmentVariable("HTTP_PROXY_CREDENTIALS",
                        string.IsNullOrEmpty(UserName) ? null : UserName + ":" + PasswordName);

                    // The flag must be cleared before DialogResult closes the window, since the
                    // Closing handler cancels the close while the flag is set.
                    Commands.SetIsRunning(e.Command, false);
                    DialogResult = true;
                });

            });
        }

        private void SaveProxyConfigurationBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled while a save or cancel is running.
            e.CanExecute = !Commands.IsRunning(e.Command);
        }

        private void CancelProxyConfigurationBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }
        /// <summary>
        /// Clears the flag before setting DialogResult false, for the same reason as in the save
        /// handler, and the window then closes.
        /// </summary>
        private async void CancelProxyConfigurationBindingxecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Set IsRunning to true
            Commands.SetIsRunning(e.Command, true);

            await Task.Factory.StartNew(() =>
                SafeCall(() =>
                {
            Commands.SetIsRunning(e.Command, false);
                    DialogResult = false;
                }));

        }

        /// <summary>
        /// Fills the fields from this process's environment on a worker thread. Text after the last
        /// ':' becomes the port or password: "host:8080" gives server "host" and port "8080", and
        /// credentials "a:b:c" give user "a:b" and password "c". A proxy value without ':' leaves
        /// the server and port unset.
        /// </summary>
        private async void ConfigureProxyServerOnLoaded(object sender, RoutedEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                // Set the name of the server
                var serverName = Environment.GetEnvironmentVariable("HTTP_PROXY");
                if (!string.IsNullOrEmpty(serverName))
                {
                    // get rid of the ":" in the name
                    var index = serverName.LastIndexOf(":", StringComparison.CurrentCultureIgnoreCase);
                    if (index >= 0)
                    {
                        ServerName = serverName.Substring(0, index);
                        try
                        {
                            // Substring at the string's length returns an empty string, so a
                            // trailing ':' gives an empty port.
                            PortName = serverName.Substring(index + 1);
                        }
                        catch (Exception)
                        {
                            PortName = "";
                        }
                    }
                }
                var credentialsEnv = Environment.GetEnvironmentVariable("HTTP_PROXY_CREDENTIALS");
                // Without credentials, or without ':' in them, the user and password stay unset.
                if (string.IsNullOrEmpty(credentialsEnv))
                    return;
                var quit = credentialsEnv.LastIndexOf(":", StringComparison.CurrentCultureIgnoreCase);
                if (quit < 0)
                    return;
                UserName = credentialsEnv.Substring(0, quit);
                try
                {
                    PasswordName = credentialsEnv.Substring(quit + 1);
                }
                catch (Exception)
                {
                    PasswordName = "";
                }
                // The PasswordBox is a control, so it is filled on the window thread.
                SafeCall(() => { PasswordTextBox.Password = PasswordName; });
            }
            );
        }

        /// <summary>
        /// Blocks closing while either dialog command is still running.
        /// </summary>
        private void ConfigureProxyServerOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = (Commands.IsRunning(Commands.SaveProxyConfiguration) || Commands.IsRunning(Commands.CancelProxyConfiguration));
        }

        /// <summary>
        /// Opens help on a worker thread so the window stays responsive; the flag disables the help
        /// command until the call returns.
        /// </summary>
        private async void HelpCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Set IsRunning to true
            Commands.SetIsRunning(e.Command, true);

            await Task.Factory.StartNew(() =>
             {
                 Rtx64Help.OpenHelp();

                 // Set IsRunning to false
                 Commands.SetIsRunning(e.Command, false);
             });
        }
        /// <summary>
        /// Disabled while a help request is running.
        /// </summary>
        private void HelpCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Commands.IsRunning(e.Command);
        }
    }

    public partial class DisableLastLicenseWarning : Window
    {
        /// <summary>
        /// Sets FeatureTypeString before InitializeComponent and makes the window its own
        /// DataContext, so bindings resolve against FeatureTypeString and DontAskAgain.
        /// </summary>
        public DisableLastLicenseWarning(string FeatureType)
        {
            FeatureTypeString = FeatureType;
            this.InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it and makes ShowDialog
        /// return that value.
        /// </summary>
        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// These are plain auto-properties with no change notification, so values set after the
        /// window is built do not refresh bindings.
        /// </summary>
        public string FeatureTypeString
        {
            get; set;
        }
        /// <summary>
        /// Nullable, so it can hold null as well as true and false; it starts as false.
        /// </summary>
        public bool? DontAskAgain
        {
            get; set;
        } = false;

    }

    /// <summary>
    /// Builds user-facing error text and shows message boxes owned by the main window.
    /// </summary>
    public static class Error
    {
        #region ErrorTranslation

        /// <summary>
        /// Pairs of a lowercase fragment and a user message. TranslateRlmError uses the first pair
        /// whose fragment occurs in a lowercased output line, so the order of entries decides when
        /// a line matches several.
        /// </summary>
        private static readonly IReadOnlyCollection<Tuple<string, string>> ErrorLookUps = new List<Tuple<string, string>>
        {
            new Tuple<string, string>  ("activation key not found", "The Activation and Configuration utility was unable to validate the activation key provided. Please make sure you have correctly copied the activation key.\r\n\r\nIf you believe the key to be correct, please contact sales at sales@vendor.example"),
            new Tuple<string, string>  ("no license for product", "The Activation and Configuration utility was unable to validate the activation key provided. Please make sure you have correctly copied the activation key.\r\n\r\nIf you believe the key to be correct, please contact sales at sales@vendor.example"),
            new Tuple<string, string>  ("requested version not supported", "The Activation and Configuration utility was unable to validate the activation key provided. Please make sure you have correctly copied the activation key.\r\n\r\nIf you believe the key to be correct, please contact sales at sales@vendor.example"),
            new Tuple<string, string>  ("bad http transaction with activation server", "The Activation and Configuration utility was unable to connect to the RennoLix licensing system. Please make sure you have an active network connection. If no network connection is available, use the fingerprint process to activate your system. If a network connect is available, make sure it is not blocked by a firewall.\r\n\r\nIf the problem persists, please contact support at support@vendor.example"),
            new Tuple<string, string>  ("error parsing import license file", "The Activation and Configuration utility was unable to read the import license file. Please make sure you are using a license file downloaded from http://activation.vendor.example\r\n\r\nIf you believe the key to be correct, please contact sales at sales@vendor.example"),
            new Tuple<string, string>  ("dongle driver failure", "The Activation and Configuration utility was unable to activate with the connected dongle. You cannot activate components with a dongle from a remote connection.\r\n\r\nIf you encounter this issue on a local system, please contact sales at sales@vendor.example"),
            new Tuple<string, string>  ("merging license information to dongle", "License information cannot be saved to a dongle from a remote connection. The license has been saved to the system. If you need to save the license to the dongle, you must first log in locally and import the license again.\r\n\r\nIf you encounter this issue on a local system, please contact sales at sales@vendor.example")
        };

        #endregion ErrorTranslation


        /// <summary>
        /// Walks the InnerException chain from the outer exception to the innermost one, following
        /// each message with a blank line. A null exception gives an empty string.
        /// </summary>
        public static string GetExtendedExceptionMessage(Exception exception)
        {
            var message = new StringBuilder();
            while (exception != null)
            {
                message.AppendLine(exception.Message);
                message.AppendLine();
                exception = exception.InnerException;
            }
            return message.ToString();
        }

        /// <summary>
        /// Translates an RLM error string to a message meant for users
        /// </summary>
        /// <param name="rmlError">RML error</param>
        /// <returns>Error message</returns>
        public static string TranslateRlmError(string rmlError)
        {
            // Accumulates untranslated lines; they are discarded as soon as any line translates.
            var message = new StringBuilder();

            if (string.IsNullOrEmpty(rmlError))
            {
                return message.ToString();
            }

            // Splitting on CR and LF separately and dropping empty parts turns CRLF line ends into
            // single breaks.
            var splitErrors = rmlError.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var splitError in splitErrors)
            {
                // try to translate the error
                var rmlTemp = splitError.ToLower();
                var lookUp = ErrorLookUps.FirstOrDefault(p => rmlTemp.Contains((p.Item1)));

                if (lookUp != null)
                {
                    // A known error replaces the whole output, including lines already collected.
                    return lookUp.Item2;
                }

                var warning = "warning:";
                // Text after "warning:" is kept without the prefix and on a new line, so "Warning:
                // disk low" adds CRLF plus " disk low". Other lines are copied whole, each ending
                // with a line break.
                var index = rmlTemp.IndexOf(warning, StringComparison.CurrentCultureIgnoreCase);

                if (index >= 0)
                {
                    message.Append("\r\n" + splitError.Substring(index + warning.Length));
                }
                else
                {
                    message.AppendLine(splitError);
                }
            }

            // Input made only of line breaks returns an empty string.
            return message.ToString();
        }

        /// <summary>
        /// Shows the message, a blank line, and then every message in the exception chain.
        /// </summary>
        public static MessageBoxResult DisplayException(string message, Exception exception)
        {
            return DisplayDialog(message + "\n\n" + GetExtendedExceptionMessage(exception), MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public static MessageBoxResult DisplayException(string message, Exception exception, string additionalMessage)
        {
            return DisplayDialog(message + "\n\n" + GetExtendedExceptionMessage(exception) + "\n\n" + additionalMessage, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Shows a message box owned by MainWindow.This, with that window's title as the caption.
        /// From another thread it waits through Dispatcher.Invoke until the user answers, so the
        /// result is returned on either path. A null message shows as empty.
        /// </summary>
        public static MessageBoxResult DisplayDialog(string message, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Hand)
        {
            var rc = MessageBoxResult.None;
            if (MainWindow.This.Dispatcher.CheckAccess())
            {
                rc = MessageBox.Show(MainWindow.This, message ?? "", MainWindow.This.Title, button, icon);
            }
            else
            {
                MainWindow.This.Dispatcher.Invoke(() => rc = MessageBox.Show(MainWindow.This, message ?? "", MainWindow.This.Title, button, icon));
            }
            return rc;
        }
    }
}
