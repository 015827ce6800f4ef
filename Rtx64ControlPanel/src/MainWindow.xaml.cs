/*
 * Main window code-behind for a control panel that enforces a single running instance, keeps a
 * restart-needed banner current and hosts page navigation and search. The constructor checks the
 * process count and claims a named mutex; on any failure it brings the other window forward and
 * ends this process. It then starts registry monitors that feed UpdateRestartStatus and watches a
 * folder for license file changes. When the window is loaded it registers event sources on a
 * background task, binds commands on the UI thread, replays command-line arguments as commands and
 * starts a message bus receive loop. Closing stops the loop, waits for RoutedCommands.AllowClose,
 * releases the mutex and tears down monitors and subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Utility;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Name of the system-wide mutex the constructor must claim without waiting; another
        /// process holding it sends construction to the failure path.
        /// </summary>
        private const string MutextName = "RTX64ControlPanelMutex";
        /// <summary>
        /// Claimed in the constructor and released in MainWindow1Closing; static so it stays with
        /// the process for the window's lifetime.
        /// </summary>
        internal static System.Threading.Mutex SingleInstanceMutex;
        /// <summary>
        /// Set right after InitializeComponent; static helpers such as ProcessCommandLine use it
        /// when RoutedCommands.BoundWindow is still null.
        /// </summary>
        public static MainWindow This;

        /// <summary>
        /// Backing field for IsTcpipLicensed; the setter compares against it so pages are only
        /// touched when the value really changes.
        /// </summary>
        private static bool _isTcpipLicensed;
        /// <summary>
        /// Loop flag for the receive task from StartMessageBusEvents; it both keeps that loop
        /// running and stops a second loop from being started while one is active.
        /// </summary>
        private static bool _enableMessageBusEvents;
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once FieldCanBeMadeReadOnly.Global
        public static ShutdownHandlerPending ShutdownHandlerPendingDialogue;
        /// <summary>
        /// Clears the flag before closing the bus, so when the receive loop's blocking call returns
        /// it sees false and exits. Called from MainWindow1Closing.
        /// </summary>
        public static void StopMessageBusEvents()
        {
            _enableMessageBusEvents = false;
            RTX64MessageBusManaged.MessageBusAPIs.RtmbClose();
        }

        /// <summary>
        /// Pushes a licensing change to the current page only: ManageInterfaces and
        /// ConfigStackBehavior get it as the string "true" or "false", MemoryBehavior re-evaluates
        /// its controls, and any other page is left unchanged.
        /// </summary>
        public static bool IsTcpipLicensed
        {
            get { return _isTcpipLicensed; }
            set
            {
                // Assigning the same value again returns here, so no page refresh happens.
                if (value == _isTcpipLicensed) return;
                _isTcpipLicensed = value;
                if (RoutedCommands.CurrentPage is ManageInterfaces)
                {
                    (RoutedCommands.CurrentPage as ManageInterfaces)!.IsStackLicensed =
                        _isTcpipLicensed ? "true" : "false";
                    return;
                }

                if (RoutedCommands.CurrentPage is ConfigStackBehavior)
                {
                    (RoutedCommands.CurrentPage as ConfigStackBehavior)!.IsStackLicensed =
                        _isTcpipLicensed ? "true" : "false";
                    return;
                }

                if (RoutedCommands.CurrentPage is MemoryBehavior)
                {
                    (RoutedCommands.CurrentPage as MemoryBehavior)!.EnableDisableControls();
                }
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MainWindow" /> class.
        /// </summary>
        public MainWindow()
        {
            // Any exception here, including the two thrown deliberately for a second instance,
            // goes to the catch block, which shows the running window and kills this process.
            try
            {
                // Counts processes named like the entry assembly file without its extension; the
                // current process is included, so a count of 2 already means another copy is
                // running.
                var count = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()!.Location)).Count();
                if (count > 1)
                {
                    throw new Exception("Multiple instances of Control panel Exist.");
                }

                InitializeComponent();
                This = this;

                Title = "RTX64 4.5 Control Panel";
                // Created with initiallyOwned false and claimed by WaitOne(0); a zero timeout
                // returns false at once when another process owns it, which leads to the catch
                // block.
                SingleInstanceMutex = new System.Threading.Mutex(false, MutextName);

                if (!SingleInstanceMutex.WaitOne(0))
                {
                    throw new Exception("Failed get mutex");
                }

                // Runs before the window is loaded, so the warning banner is filled from the
                // registry state once during construction.
                MonitorRestartStatus();
                // Created with events off so nothing is raised until its path, filter and handlers
                // are in place below.
                var watcher = new FileSystemWatcher
                {
                    EnableRaisingEvents = false
                };
                // Folder under CommonApplicationData whose license files are watched.
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RennoLix");
                var di = (DirectoryInfo) null;

                // A missing folder is created first; if creation throws, error stays true and the
                // watcher's path is left unset.
                if (Directory.Exists(path) == false)
                {
                    var error = false;

                    try
                    {
                        di = Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        error = true;
                    } 

                    if (!error && di.Exists)
                    {
                        watcher.Path = path;
                    };
                }
                else
                {
                    watcher.Path = path;
                }

                // Only files matching *.lic raise events, and all four kinds of change go to the
                // same handler.
                watcher.Filter = "*.lic";
                watcher.Changed += _licenseFileSystemWatcher_Changed;
                watcher.Created += _licenseFileSystemWatcher_Changed;
                watcher.Deleted += _licenseFileSystemWatcher_Changed;
                watcher.Renamed += _licenseFileSystemWatcher_Changed;
                watcher.EnableRaisingEvents = true;

            }
            catch (Exception)
            {
                try
                {
                    // Activates and restores a top-level window titled exactly like this one, so
                    // the user sees an already running copy.
                    BringToFront(Title);

                    var current = Process.GetCurrentProcess();
                    // Sessions are compared so that a warning is shown once for every same-named
                    // process running in a different session; the current process matches its own
                    // session and never warns.
                    var sessionId = current.SessionId;
                    foreach (var process in
                        Process.GetProcessesByName("Rtx64ControlPanel"))
                    {
                        if (sessionId != process.SessionId)
                        {
                            MessageBox.Show(
                                "Another instance of the RTX64ControlPanel is running in another session",
                                "Rtx64ControlPanel", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    // Ends this process directly rather than continuing construction.
                    current.Kill();
                }
                catch (Exception excep)
                {
                    throw excep;
                }
                Close();
            }
        }

        /// <summary>
        /// Replays the process arguments as commands on the UI thread, then navigates to
        /// HomePage.xaml unless some argument was NavigateToPageCmd.
        /// </summary>
        internal static async System.Threading.Tasks.Task ProcessCommandLine()
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                var args = System.Environment.GetCommandLineArgs();
                var shouldNavigate = false;
                if (args.Length > 1)
                {
                    // Starts at index 1 because index 0 is the program path; argindex advances
                    // inside the body, once for the command and once more when a parameter is
                    // consumed.
                    for (var argindex = 1; argindex < args.Length;)
                    {
                        var cmd = args[argindex++];
                        // Compared case-insensitively with the command's name text, so any
                        // capitalization suppresses the home navigation.
                        if (String.Compare(cmd, nameof(RoutedCommands.NavigateToPageCmd),
                                StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            shouldNavigate = true;
                        }
                        // IF first parameter is a navigatetpagecmd, don't go home

                        // if next param is not a command treat as param
                        var presentDotxaml = argindex < args.Length && RoutedCommands.BoundWindow.Dispatcher.Invoke(() => ProcessMessages.GetRoutedCommand(args[argindex], out _));
                        // Example: args exe, NavigateToPageCmd, HomePage.xaml; if HomePage.xaml is
                        // not recognized as a command, param becomes HomePage.xaml and argindex
                        // ends at 3, closing the loop. With no argument left, param is empty.
                        var param = argindex >= args.Length ? string.Empty : !presentDotxaml ? args[argindex++] : string.Empty;
                        // The command text is built by Utility.FormatCplCommand from the name and
                        // the parameter.
                        var command = Utility.FormatCplCommand(cmd, param, true);

                        RoutedCommands.BoundWindow ??= MainWindow.This;

                        // Queued with BeginInvoke without waiting, so commands are posted to the
                        // UI thread in argument order.
                        RoutedCommands.BoundWindow.Dispatcher.BeginInvoke(new Action(() => ProcessMessages.ProcessCommand(command)), Array.Empty<object>());
                    }
                }

                // Should we navigate home
                if (!shouldNavigate)
                {
                    // Home page navigation is built and queued the same way as the argument
                    // commands.
                    var navigateToHomeCommand = Utility.FormatCplCommand(nameof(RoutedCommands.NavigateToPageCmd),
                        "HomePage.xaml", true);
                    RoutedCommands.BoundWindow ??= MainWindow.This;
                    RoutedCommands.BoundWindow.Dispatcher.BeginInvoke(
                       new Action(() => ProcessMessages.ProcessCommand(navigateToHomeCommand)), Array.Empty<object>());
                }
            });
        }

        /// <summary>
        /// Watch the license directory for activity
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _licenseFileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on a thread-pool thread, so the work is moved to
            // the frame's dispatcher.
            this.PageFrame.Dispatcher.InvokeAsync(() =>
            {
                // Always invalidate license cache if any file in path changes
                HomePage.RtLics = null;

                // On the home page a frame refresh reloads it with the cleared cache; on other
                // pages the installed software collection is updated instead.
                if (RoutedCommands.CurrentPage is HomePage)
                {
                    this.PageFrame.Refresh();
                    return;
                }

                HomePage.UpdateInstalledSoftwareCollection().RunSynchronously();
            });
        }

        /// <summary>
        ///     Moves focus to the first element of the bound window.
        /// </summary>
        public static void AdvanceFocus()
        {
            RoutedCommands.BoundWindow?.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>
        /// Looks up a top-level window by exact title through native FindWindow; a zero handle
        /// means no match and nothing happens.
        /// </summary>
        private static void BringToFront(string title)
        {
            var handle = NativeMethods.FindWindow(null, title);
            if (handle == IntPtr.Zero)
            {
                return;
            }

            NativeMethods.SetForegroundWindow(handle);
            // Restore also un-minimizes the window after it has been brought to the foreground.
            NativeMethods.ShowWindow(handle, NativeMethods.ShowWindowCommands.Restore);
        }

        /// <summary>
        /// Registrations run on a thread-pool task so the UI thread stays free; the UI work is then
        /// awaited on the dispatcher, so the message bus loop starts only after commands are bound.
        /// </summary>
        private async void WindowLoaded(object sender, RoutedEventArgs e)
        {
            await Task.Run(async () =>
            {
                await RoutedCommands.RegisterForUsbEvents();
                // That method removes the handler before adding it, so a repeated Loaded leaves
                // only one subscription.
                RegisterHandleForceShtudownExtendedTransitioningCheckThread();
                RoutedCommands.RegisterForServiceEvents();
                RoutedCommands.RegisterForNetworkConnectivity();
                RoutedCommands.RegisterForRegistryChanges();

                // Everything inside touches the window, its bindings or its size, so it has to run
                // on the UI thread.
                await Dispatcher.InvokeAsync(() =>
                {
                    Glass.ExtendGlassFrame(this);
                    RoutedCommands.BindCommandsToWindow(this);
                    RoutedCommands.InitializeRestartSubsystem(this);
                    RoutedCommands.InitializeNetworkInterfaceIpV4Gateway(this);
                    RoutedCommands.InitializeNetworkInterfaceSpeedDuplex(this);
                    RoutedCommands.InitializeNetworkInterfaceInterruptType(this);
                    RoutedCommands.InitializeNetworkInterfaceInterruptPriority(this);
                    RoutedCommands.InitializeNetworkInterfaceInteruptIdealProcessor(this);
                    RoutedCommands.InitializeNetworkInterfaceIpV4(this);
                    RoutedCommands.InitializeNetworkInterfaceIpV6(this);
                    RoutedCommands.InitializeNetworkInterfaceIpv6Prefix(this);
                    RoutedCommands.InitializeNetworkInterfaceLinkStatus(this);
                    RoutedCommands.InitializeNetworkInterfaceLinkStatusPriority(this);
                    RoutedCommands.AttachUnhandledExceptions();

                    // Checking command line
                    Task.Run(ProcessCommandLine);

                    // A window larger than the work area is moved to the work area's top-left
                    // corner and each side clipped. Example: a 1200-high window on a 1040-high
                    // work area becomes 1040 high, and a width that already fits stays.
                    if (Height > SystemParameters.WorkArea.Height || Width > SystemParameters.WorkArea.Width)
                    {
                        Left = SystemParameters.WorkArea.Left;
                        Top = SystemParameters.WorkArea.Top;
                        Height = Math.Min(Height, SystemParameters.WorkArea.Height);
                        Width = Math.Min(Width, SystemParameters.WorkArea.Width);
                    }
                });
                // The returned Task is not awaited; the loop keeps running until the flag is
                // cleared.
                StartMessageBusEvents();
            }); // Task.Run(async () =>
        }

        /// <summary>
        /// Blocks the raising thread while polling StateEx; if the subsystem is still TRANSITIONING
        /// after about 15 seconds and the sender is a Page, it shows ShutdownHandlerPending, keeps
        /// polling until the state changes and then closes the dialog.
        /// </summary>
        public static void HandleForceShtudownExtendedTransitioningCheck(object sender, EventArgs e)
        {
            // 100 ms unless the event args are TransitioningStateEventArgs, whose PollingInterval
            // then sets the sleep between polls.
            var pollingInterval = 100;

            if (e is TransitioningStateEventArgs args)
            {
                pollingInterval = args.PollingInterval;
            }

            var state = RoutedCommands.ControlSubsystem.StateEx;

            // Elapsed time is the difference of two times of day; the loop ends early by returning
            // as soon as the state leaves TRANSITIONING. With 100 ms polls that is roughly 150
            // checks before the dialog.
            var start = DateTime.Now.TimeOfDay;
            TimeSpan end;
            TimeSpan diff;

            do
            {
                System.Threading.Thread.Sleep(pollingInterval);

                state = RoutedCommands.ControlSubsystem.StateEx;
                if (state != SubsystemState.TRANSITIONING)
                {
                    return;
                }

                end = DateTime.Now.TimeOfDay;
                diff = end.Subtract(start);
            } while (diff.TotalSeconds < 15);


            // With any other sender the method ends after the wait, without showing anything.
            if (sender is Page page)
            {
                Action action = () =>
                {
                    // Kept in the static field so the close action queued later can reach this
                    // instance.
                    ShutdownHandlerPendingDialogue = new ShutdownHandlerPending();
                    ShutdownHandlerPendingDialogue.Owner = RoutedCommands.BoundWindow;
                    ShutdownHandlerPendingDialogue.ShowDialog();
                };
                // BeginInvoke returns at once, so this thread keeps polling while the UI thread
                // shows the dialog.
                page.Dispatcher.BeginInvoke(action, Array.Empty<object>());

                while (state == SubsystemState.TRANSITIONING)
                {
                    System.Threading.Thread.Sleep(pollingInterval);
                    state = RoutedCommands.ControlSubsystem.StateEx;
                }

                // ShowDialog runs a nested dispatcher loop, so this queued close is processed
                // while the dialog is still open.
                Action closeAction = () =>
                {
                    ShutdownHandlerPendingDialogue.Close();
                };
                page.Dispatcher.BeginInvoke(closeAction, Array.Empty<object>());
            }
        }

        /// <summary>
        /// Removing before adding means repeated calls leave exactly one subscription of the static
        /// handler.
        /// </summary>
        public void RegisterHandleForceShtudownExtendedTransitioningCheckThread()
        {
            RoutedCommands.SubsystemForceStopTimoutCheckerEvent -=
                HandleForceShtudownExtendedTransitioningCheck;
            RoutedCommands.SubsystemForceStopTimoutCheckerEvent +=
                HandleForceShtudownExtendedTransitioningCheck;

        }

        /// <summary>
        /// Window-level shortcuts: Escape clears the search, Ctrl+F focuses the search box, F1
        /// opens help and F5 refreshes; other keys stay unhandled.
        /// </summary>
        private void MainWindow1KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;
            switch (e.Key)
            {
                case Key.Escape:
                    ClearSearch();
                    e.Handled = true;
                    return;

                case Key.F:
                    {
                        // Either Ctrl key counts; F alone is left for normal typing.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            SearchTextBox.Focus();
                            e.Handled = true;
                        }
                    }
                    break;

                case Key.F1:
                    {
                        this.Cursor = Cursors.Wait;
                        RoutedCommands.OpenHelpCmd.Execute("", RoutedCommands.BoundWindow);
                        this.Cursor = Cursors.Arrow;
                        e.Handled = true;
                    }
                    break;


                // Refresh
                case Key.F5:
                    {
                        this.Cursor = Cursors.Wait;
                        // Refresh clears the cached network config and license list so the
                        // reloaded page reads them again, then updates the restart banner and
                        // re-queries command state.
                        RoutedCommands.ConfigRtxNetwork = null;
                        HomePage.RtLics = null;
                        PageFrame.Refresh();
                        this.Cursor = Cursors.Arrow;
                        e.Handled = true;
                        UpdateRestartStatus();
                        CommandManager.InvalidateRequerySuggested();
                    }
                    break;
            }
        }

        /// <summary>
        /// The result list is rebuilt on every change of the search text.
        /// </summary>
        private void SearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            BuildMenu();
        }

        /// <summary>
        /// Number of search results, not list rows; SearchTextBoxKeyDown uses it to choose what
        /// Enter does.
        /// </summary>
        private int SearchCount { get; set; }

        /// <summary>
        /// Rebuilds SearchMenu from SearchEngine.Search: each result adds a page row with optional
        /// icon, then one row per task, all tagged with the page location. Empty text hides the
        /// menu; no results shows one message panel.
        /// </summary>
        private void BuildMenu()
        {
            // Cleared first so every path, including the early returns, leaves no stale rows.
            SearchMenu.Items.Clear();

            var txt = SearchTextBox;
            if (txt == null)
            {
                return;
            }

            var text = txt.Text;
            if (string.IsNullOrEmpty(text))
            {
                SearchMenu.Visibility = Visibility.Hidden;
                return;
            }

            SearchMenu.Visibility = Visibility.Visible;
            var list = SearchEngine.Search(text);
            // Stored before the empty check, so no results records 0.
            SearchCount = list.Count;

            if (list.Count == 0)
            {
                // The message is a plain StackPanel rather than a ListBoxItem, so the Enter and
                // mouse handlers, which look for tagged ListBoxItem rows, skip it.
                var stackPanel = new StackPanel();
                stackPanel.Children.Add(new TextBlock()
                {
                    Text = "No items match your search",
                    Style = RoutedCommands.ControlPanelResourceDict["SearchListPageText"] as Style
                });

                SearchMenu.Items.Add(stackPanel);
                return;
            }

            foreach (var item in list)
            {
                // Results for pages that cannot be navigated to right now stay listed but
                // disabled, with the icon at half opacity.
                var isEnabled = RoutedCommands.NavigateToPageCmd.CanExecute(item.PageLocation, this);

                var stackPanel1 = new StackPanel() { Orientation = Orientation.Horizontal };
                if (!string.IsNullOrEmpty(item.Icon))
                {
                    // Icon is used as an absolute URI string for the bitmap.
                    var image = new Image()
                    {
                        Source = new BitmapImage(new Uri(item.Icon)),
                        Opacity = (isEnabled ? 1.0 : 0.5)
                    };
                    stackPanel1.Children.Add(image);
                }

                stackPanel1.Children.Add(new TextBlock()
                {
                    Text = item.PageName,
                    ToolTip = item.ToolTip,
                    Tag = item.PageLocation,
                    IsEnabled = isEnabled,
                    Style = RoutedCommands.ControlPanelResourceDict["SearchListPageText"] as Style
                });

                var listboxPage = new ListBoxItem
                {
                    Content = stackPanel1,
                    IsEnabled = isEnabled,
                    Tag = item.PageLocation,
                    Style = RoutedCommands.ControlPanelResourceDict["SearchListPageItem"] as Style
                };
                SearchMenu.Items.Add(listboxPage);

                // Task rows carry the same Tag as their page row, so choosing a task navigates to
                // that page.
                foreach (var task in item.Tasks)
                {
                    var taskstack = new StackPanel();
                    taskstack.Children.Add(new TextBlock()
                    {
                        Text = task,
                        ToolTip = item.ToolTip,
                        IsEnabled = isEnabled,
                        Style = RoutedCommands.ControlPanelResourceDict["SearchListText"] as Style
                    });

                    var listboxItem = new ListBoxItem
                    {
                        Content = taskstack,
                        Tag = item.PageLocation,
                        IsEnabled = isEnabled,
                        Style = RoutedCommands.ControlPanelResourceDict["SearchListItem"] as Style
                    };
                    SearchMenu.Items.Add(listboxItem);
                }
            }
        }

        private void SearchTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            BuildMenu();
        }

        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            BuildMenu();
        }

        /// <summary>
        /// Keyboard handling inside the result list: Up and Down wrap around, Enter opens the
        /// focused row's page, and Escape clears the search and returns focus to the window.
        /// </summary>
        private void SearchMenuKeyDown(object sender, KeyEventArgs e)
        {
            // An empty list gives -1, and nothing is handled.
            var maxIndex = SearchMenu.Items.Count - 1;
            if (maxIndex < 0)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Escape:
                    ClearSearch();
                    RoutedCommands.BoundWindow.Focus();
                    e.Handled = true;
                    break;

                case Key.Enter:
                    // Only a focused ListBoxItem with a Tag navigates; the search is cleared first
                    // and only the first match is used.
                    foreach (var item in SearchMenu.Items.Cast<object>().Select(t => t as ListBoxItem)
                        .Where(item => item != null)
                        .Where(item => item.IsFocused)
                        .Where(item => item.Tag != null))
                    {
                        ClearSearch();
                        RoutedCommands.NavigateToPageCmd.Execute(item.Tag, RoutedCommands.BoundWindow);
                        break;
                    }

                    break;

                case Key.Down:
                    // Down on the last row wraps to row 0 and scrolls it into view. Example with 5
                    // rows: index 4 goes to 0, index 2 goes to 3.
                    if (SearchMenu.SelectedIndex == maxIndex)
                    {
                        SearchMenu.SelectedIndex = 0;
                        SearchMenu.ScrollIntoView(SearchMenu.Items[0]);
                    }
                    else
                    {
                        SearchMenu.SelectedIndex++;
                    }

                    FocusManager.SetFocusedElement(this, SearchMenu);
                    // The selected row is also given keyboard focus, which is what the Enter case
                    // checks through IsFocused.
                    SearchMenu.SelectedItem = SearchMenu.Items[SearchMenu.SelectedIndex];
                    ((ListBoxItem)SearchMenu.SelectedItem).Focus();
                    e.Handled = true;
                    break;

                case Key.Up:
                    // Up on row 0 wraps to the last row and scrolls it into view.
                    if (SearchMenu.SelectedIndex == 0)
                    {
                        SearchMenu.SelectedIndex = maxIndex;
                        SearchMenu.ScrollIntoView(SearchMenu.Items[maxIndex]);
                    }
                    else
                    {
                        SearchMenu.SelectedIndex--;
                    }

                    FocusManager.SetFocusedElement(this, SearchMenu);
                    SearchMenu.SelectedItem = SearchMenu.Items[SearchMenu.SelectedIndex];
                    ((ListBoxItem)SearchMenu.SelectedItem).Focus();

                    e.Handled = true;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }


        /// <summary>
        /// Enter in the box: no results does nothing, several results select row 0 and move focus
        /// into the list, and exactly one result navigates straight to it.
        /// </summary>
        private void SearchTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    ClearSearch();
                    e.Handled = true;
                    break;

                case Key.Enter:
                    if (SearchCount < 1)
                    {
                        break;
                    }

                    // SearchCount counts results, so a single result may still have several rows;
                    // they share one Tag, and the first tagged row is used.
                    if (SearchCount != 1)
                    {
                        SearchMenu.SelectedIndex = 0;
                        FocusManager.SetFocusedElement(this, SearchMenu);
                        e.Handled = true;
                        break;
                    }

                    foreach (var item in SearchMenu.Items.Cast<object>().Select(t => t as ListBoxItem))
                    {
                        // A row that is not a ListBoxItem ends the handler; that is only the
                        // no-match panel, which the SearchCount check has already ruled out.
                        if (item == null)
                        {
                            return;
                        }

                        if (item.Tag != null)
                        {
                            ClearSearch();
                            RoutedCommands.NavigateToPageCmd.Execute(item.Tag, RoutedCommands.BoundWindow);
                            break;
                        }
                    }

                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// The box text is kept, so focusing the box or clicking the image rebuilds the list from
        /// it.
        /// </summary>
        private void ClearSearch()
        {
            SearchMenu.Items.Clear();
            SearchMenu.Visibility = Visibility.Hidden;
        }

        private RegistryMonitor.RegistryMonitor MonitorStack { get; set; }
        private RegistryMonitor.RegistryMonitor MonitorSubsystem { get; set; }

        /// <summary>
        /// The stack key is watched only when the TCP/IP stack is installed; the subsystem key is
        /// always watched. Both feed MonitorRegChanged, and the banner is filled once here.
        /// </summary>
        private void MonitorRestartStatus()
        {
            if (Security.IsRttcpIpInstalled)
            {
                MonitorStack = new RegistryMonitor.RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\RennoLix\\RTX64\\RTTCPIP\\TCPIP00");
                MonitorStack.RegChanged += MonitorRegChanged;
                MonitorStack.Error += MonitorOnError;
                MonitorStack.Start();
            }

            MonitorSubsystem = new RegistryMonitor.RegistryMonitor("HKEY_LOCAL_MACHINE\\SOFTWARE\\RennoLix\\RTX64");
            MonitorSubsystem.RegChanged += MonitorRegChanged;
            MonitorSubsystem.Error += MonitorOnError;

            MonitorSubsystem.Start();
            UpdateRestartStatus();
        }

        /// <summary>
        /// Monitor errors are ignored; watching may stop without any message.
        /// </summary>
        private static void MonitorOnError(object sender, ErrorEventArgs errorEventArgs)
        {
        }

        /// <summary>
        /// RegChanged can arrive on a monitor thread, so the background worker only posts
        /// UpdateRestartStatus to ErrorText's dispatcher.
        /// </summary>
        private void MonitorRegChanged(object sender, EventArgs e)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += delegate {
                // we may be running on another thread so handle it
                ErrorText.Dispatcher.BeginInvoke(new Action(UpdateRestartStatus), Array.Empty<object>());
            };

            bw.RunWorkerAsync(this);
        }

        /// <summary>
        /// Picks one banner message by precedence: unconfigured subsystem, invalid boot
        /// configuration, subsystem restart and computer restart each return at once; otherwise the
        /// stack and then the network checks may set it, the network message winning if both apply.
        /// </summary>
        public void UpdateRestartStatus()
        {

            // This key gets wiped at startup
            if (!Security.IsSubSystemConfigured)
            {
                ErrorText.Text = "Subsystem not yet configured. Some pages are disabled.";
                WarningStackPanel.Visibility = Visibility.Visible;
                return;
            }

            if (!Security.InRtxBootConfig)
            {
                ErrorText.Text = "An invalid RTX64 Boot Configuration was detected.  Starting and Stopping the subsystem is disabled.";
                WarningStackPanel.Visibility = Visibility.Visible;
                return;
            }

            switch (RoutedCommands.ConfigSubsystem.RestartNeeded)
            {
                case RestartKind.SUBSYSTEM:
                    ErrorText.Text = "You must restart the RTX64 Subsystem for any changes to take effect.";
                    WarningStackPanel.Visibility = Visibility.Visible;
                    return;

                // NONE and unknown values clear the banner and go on to the stack and network
                // checks.
                case RestartKind.NONE:
                    WarningStackPanel.Visibility = Visibility.Hidden;
                    ErrorText.Text = string.Empty;
                    break;

                case RestartKind.COMPUTER:
                    ErrorText.Text = "You must restart your computer for changes to take effect.";
                    WarningStackPanel.Visibility = Visibility.Visible;
                    return;

                default:
                    WarningStackPanel.Visibility = Visibility.Hidden;
                    ErrorText.Text = string.Empty;
                    break;
            }

            if (Security.IsRttcpIpInstalled && RoutedCommands.ConfigRtxNetworkTcpip.RestartNeeded)
            {
                ErrorText.Text = "You must restart the RT-TCP/IP Stack for any changes to take effect.";
                WarningStackPanel.Visibility = Visibility.Visible;
            }

            if (RoutedCommands.ConfigRtxNetworkNal.RestartNeeded)
            {
                ErrorText.Text = "You must restart the Network for any changes to take effect.";
                WarningStackPanel.Visibility = Visibility.Visible;
            }
            // Reached only when no earlier branch returned, so command state is re-queried after
            // the banner settles.
            Extensions.InvalidateRoutedCommands();
        }

        private void PageFrameLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Any open result list is closed once the new page has loaded.
            ClearSearch();
        }

        /// <summary>
        /// Stops the message bus and saves settings, waits up to one minute for
        /// RoutedCommands.AllowClose in 100 ms slices, then releases the mutex, stops and disposes
        /// the monitors and unregisters the event sources.
        /// </summary>
        private void MainWindow1Closing(object sender, CancelEventArgs e)
        {
            StopMessageBusEvents();
            // store the values in the settings store
            Rtx64ControlPanel.Properties.Settings.Default.Save();

            Cursor = Cursors.Wait;

            var closeAllowed = false;
            var hadToWait = false;
            var startedWaiting = DateTime.Now;
            var waitMax = new TimeSpan(0, 1, 0);
            const int poll = 100;
            do
            {
                // Returns true as soon as the handle is signalled, otherwise after 100 ms.
                closeAllowed = RoutedCommands.AllowClose.WaitOne(new TimeSpan(0, 0, 0, 0, poll));
                // Remembers whether any slice timed out, which adds the 200 ms pause after the
                // loop.
                hadToWait |= closeAllowed == false;
                System.Threading.Thread.Sleep(0);
                // Example: after about 600 missed slices the elapsed time passes one minute; the
                // cursor is restored before the exception leaves the handler.
                if (DateTime.Now - startedWaiting > waitMax)
                {
                    Cursor = Cursors.Arrow;
                    throw new Exception("Timed out waiting to close the RTX64 4.5 Control Panel.");
                }
            }
            while (closeAllowed == false);


            if (hadToWait)
            {
                System.Threading.Thread.Sleep(200);
            }


            Cursor = Cursors.Arrow;
            // Released on the UI thread, the same thread that claimed it in the constructor, as a
            // Mutex requires.
            SingleInstanceMutex?.ReleaseMutex();

            if (MonitorStack != null)
            {
                MonitorStack.Stop();
                MonitorStack.Dispose();
            }

            if (MonitorSubsystem != null)
            {
                MonitorSubsystem.Stop();
                MonitorSubsystem.Dispose();
            }
            RoutedCommands.UnRegisterForUsbEvents();
            RoutedCommands.UnRegisterForServiceEvents();
            RoutedCommands.UnRegisterForRegistryEvents();
        }

        private void SearchMenuGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// A click opens the focused tagged row's page, if there is one, and the search is cleared
        /// either way.
        /// </summary>
        private void SearchMenuMouseUp(object sender, MouseButtonEventArgs e)
        {
            foreach (var item in SearchMenu.Items.Cast<object>().Select(t => t as ListBoxItem)
                .Where(item => item != null)
                .Where(item => item.IsFocused)
                .Where(item => item.Tag != null))
            {
                ClearSearch();
                RoutedCommands.NavigateToPageCmd.Execute(item.Tag, RoutedCommands.BoundWindow);
                break;
            }

            ClearSearch();
        }

        private void PageFrameNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // The wait cursor is forced over every element until PageFrameNavigated resets it.
            Cursor = Cursors.Wait;
            ForceCursor = true;
        }

        private void PageFrameNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Cursor = Cursors.Arrow;
            ForceCursor = false;
            // Each newly shown page refreshes the restart banner and the state of its commands.
            UpdateRestartStatus();
        }

        

        /// <summary>
        /// Starts one receive loop at most: it blocks on RtmbRecieve, turns string messages into
        /// commands on the UI thread and refreshes the window on subsystem start or stop events.
        /// </summary>
        public Task StartMessageBusEvents()
        {
            // A loop that is already running is left alone and a completed task is returned.
            if (_enableMessageBusEvents)
            {
                return Task.CompletedTask;
            }

            _enableMessageBusEvents = true;
            return Task.Factory.StartNew(() =>
            {
                while (_enableMessageBusEvents)
                {
                    try
                    {
                        // The filter names two message types and the control panel's queue ID.
                        RTX64MessageBusManaged.MessageBusAPIs.RtmbRecieve(new[]
                        {
                            (int) RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_MESSAGE_STRING,
                            (int) RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_APPLICATION_MESSAGE, (int) RTX64MessageBusManaged.MessageRegistry.RTX64_CONTROL_PANEL_QUEUE_ID
                        }, out var rtmbType, out _, out var data);

                        switch (rtmbType)
                        {
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_MESSAGE_STRING:
                                // The bytes are decoded as ASCII and handled by
                                // ProcessMessages.ProcessCommand in the same way as command-line
                                // commands.
                                var stringMessage = new string(System.Text.Encoding.ASCII.GetChars(data));
                                RoutedCommands.BoundWindow.Dispatcher.BeginInvoke(
                                    new Action(() => ProcessMessages.ProcessCommand(stringMessage)), Array.Empty<object>());
                                break;
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT:

                                var subsystemEvent =
                                    RTX64MessageBusManaged.MessageBusAPIs.ByteArrayToSubsystemEventMessage(data);
                                var eventType =
                                    (RTX64MessageBusManaged.RTMB_SUBSYSTEM_EVENT) subsystemEvent.SubsystemEvent;
                                switch (eventType)
                                {
                                    case RTX64MessageBusManaged.RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STARTED:
                                    case RTX64MessageBusManaged.RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STOPPED:
                                        // Starting or stopping changes which commands may run, so
                                        // their state is re-queried and the window redrawn; Invoke
                                        // waits for the UI thread.
                                        Extensions.InvalidateRoutedCommands();
                                        Dispatcher.Invoke(new Action(InvalidateVisual));
                                        break;
                                    case RTX64MessageBusManaged.RTMB_SUBSYSTEM_EVENT
                                        .RTMB_SUBSYSTEM_EVENT_ALL_NT_OBJECTS_RELEASED:
                                    case RTX64MessageBusManaged.RTMB_SUBSYSTEM_EVENT
                                        .RTMB_SUBSYSTEM_EVENT_HARD_REALTIME_INITIALIZED:
                                        break;
                                    default:
                                        // The text prints the message type, not the event value
                                        // that went unmatched.
                                        Console.WriteLine(
                                            $"Unknown subsystem message of: {rtmbType}");
                                        break;
                                }

                                break;
                            // These message types are received and then ignored.
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_APPLICATION_MESSAGE:
                                break;
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_SHMEM_MESSAGE:
                                break;
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_SERVICE_MESSAGE:
                                break;
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_SERVICE_MESSAGE_RESPONSE:
                                break;
                            case RTX64MessageBusManaged.RTMB_MESSAGE_TYPE.RTMB_SECURE_MESSAGE:
                                break;
                            default:
                                Console.WriteLine($"Unknown type of: {rtmbType}");
                                break;
                        }
                    }

                    catch (Exception exception)
                    {
                        // Any failure shows the exception and clears the flag, which ends the loop
                        // with no retry.
                        Error.DisplayException("", exception);
                        _enableMessageBusEvents = false;
                    }
                }

                // Runs whether the loop ended through StopMessageBusEvents or through an error.
                RTX64MessageBusManaged.MessageBusAPIs.RtmbClose();
            });
        }
    }
}
