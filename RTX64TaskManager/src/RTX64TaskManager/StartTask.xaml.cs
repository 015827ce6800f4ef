/*
 * Drives a WPF dialog that starts a Windows (.exe) or RTSS (.rtss) program, or, when
 * OpenScheduledTask is set, registers an .rtss program as a scheduled task. InitializeGui runs
 * from the Loaded handler. It reads processor counts and memory settings from the configuration
 * subsystem and builds one clickable core tile per processor, Windows cores first; each tile's
 * Rectangle.Tag holds a bool that the affinity-mask builders turn into bits. Choosing a file by
 * browsing, typing or picking a recent entry switches the tiles and the ideal-processor list
 * between Windows and RTSS cores. OkButtonClick checks the extension on a pool thread, then
 * dispatches back to the UI thread to read the controls, launch or schedule the program, record it
 * and close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;
using Logging;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using static RennoLix.RTX64.Config.Product;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.Utility;
using ConfigSubsystem = RennoLix.RTX64.Config.Subsystem;
using ControlSubsystem = RennoLix.RTX64.Control.Subsystem;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace RTX64TaskManager
{
    public partial class StartTask : INotifyPropertyChanged
    {
        // ReSharper disable once InconsistentNaming
        public static readonly string HelpTopic = 4001018.ToString();

        /// <summary>
        /// Process-wide list shared by every StartTask instance; InitializeGui copies it into the
        /// recent-items combo box under RecentListLockObject.
        /// </summary>
        private static readonly List<LaunchItem> RecentList = new List<LaunchItem>();
        /// <summary>
        /// Guards RecentList and the recent-item bookkeeping; each code path here that builds a
        /// LaunchItem for the recent list takes this lock first.
        /// </summary>
        public static object RecentListLockObject = new object();

        public const string ChmHelpTopic = @"::/PROJECTS/Utilities/Starting_A_Task.htm";

        private const int MaxRecentListCount = 10;

        private const int MAX_INT_LENGTH = 10;

        /// <summary>
        /// Matches any run of one or more non-digit characters, so a true result from IsMatch means
        /// the typed text holds something other than 0-9.
        /// </summary>
        private static Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
        private string _recentItemValue;
        public bool OpenScheduledTask { get; set; }
        /// <summary>
        /// Both counts are zero until InitializeGui fills them; the affinity masks, the
        /// ideal-processor list and the tile layout all number Windows cores 0..NumWinProcessors-1
        /// and RTSS cores from NumWinProcessors upward.
        /// </summary>
        private uint NumWinProcessors { get; set; }
        private uint NumRtssProcessors { get; set; }

        /// <summary>
        /// Path typed or chosen in the recent-items combo box. Setting it switches the dialog into
        /// Windows or RTSS mode from the extension and records the path as a recent item.
        /// </summary>
        public string RecentItemValue
        {
            get => _recentItemValue;
            set
            {
                _recentItemValue = value;
                OnNotifyPropertyChanged();
                // FileInfo throws on malformed paths, for example ones with illegal characters;
                // the catch below turns any such failure into a disabled OK button.
                try
                {
                    var file = new FileInfo(value);
                    // Only .exe and .rtss enable OK; any other extension disables it and returns
                    // before the parameters are cleared or the item is recorded.
                    switch (file.Extension.ToLowerInvariant())
                    {
                        case ".exe":
                            OkButton.IsEnabled = true;
                            LaunchSelectionChangedToWindowsProgram();
                            break;
                        case ".rtss":
                            OkButton.IsEnabled = true;
                            LaunchSelectionChangedToRtssProgram();
                            break;
                        default:
                            OkButton.IsEnabled = false;
                            return;
                    }

                    // A newly entered path starts with empty parameters, so the LaunchItem below
                    // always records an empty parameter string.
                    CommandLineParameters.Text = "";
                    // The ideal-processor list was just rebuilt by the mode switch with index 0
                    // selected, so this normally finds the first Windows or first RTSS core.
                    if (!(IdealProcessor.SelectedItem is ComboBoxItem item)) return;

                    // A failed parse leaves idealProcessor at 0.
                    int.TryParse(item.Content as string, out var idealProcessor);
                    var affinity = GetRtssAffinityMask();
                    var isLocalMemoryEnabled = ThemeEventClass.GetIsLocalMemoryEnabled();

                    lock (RecentListLockObject)
                    {
                        var launchItem = new LaunchItem(value, CommandLineParameters.Text)
                        {
                            IdealProcessor = idealProcessor,
                            Affinity = affinity,
                            UseLocalMemory = isLocalMemoryEnabled
                        };

                        SaveUserLocationPreferences(launchItem);
                    }
                }
                catch (Exception)
                {
                    OkButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Adds the item to the combo box if no equal item is there yet, selects it, trims the list
        /// to five entries by dropping the oldest at index 0, and mirrors the remaining entries
        /// into the UsersLaunchedItems setting as strings.
        /// </summary>
        private void SaveUserLocationPreferences(LaunchItem launchItem)
        {
            // Contains relies on LaunchItem's own equality, so re-launching the same program does
            // not create a second entry.
            if (!RecentLaunchedItems.Items.Contains(launchItem)) RecentLaunchedItems.Items.Add(launchItem);

            // Selecting the item raises RecentLaunchedItemsSelectionChanged, which re-applies the
            // item's affinity and parameters to the controls.
            RecentLaunchedItems.SelectedItem = launchItem;

            if (RecentLaunchedItems.Items.Count > 5) RecentLaunchedItems.Items.RemoveAt(0);

            // The setting is rebuilt from scratch each time, so its order and count always match
            // the combo box. RecentLaunchedItems_Loaded ensures the collection is not null before
            // this runs.
            Properties.Settings.Default.UsersLaunchedItems.Clear();
            foreach (var item in RecentLaunchedItems.Items)
                Properties.Settings.Default.UsersLaunchedItems.Add(item.ToString());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters below raise change
        /// events for MSpaceExtCommitSize or MSpaceExtExpandSize without passing a string.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Window height used when the options expander is open; InitializeGui adds one row height
        /// per row of core tiles to this base.
        /// </summary>
        public double InternalMaxHeight { get; set; } = 630.0;

        /// <summary>
        /// Parallel lists filled in core order by InitializeGui. Entry i of the Windows lists is
        /// core i, and entry i of the RTSS lists is core NumWinProcessors + i. Each Rectangle.Tag
        /// is a bool selection flag, and each core StackPanel's Tag is its Rectangle.
        /// </summary>
        private readonly List<Rectangle> _rtssRectangles = new List<Rectangle>();
        private readonly List<Rectangle> _windowsRectangles = new List<Rectangle>();
        private readonly List<StackPanel> _rtssStackPanels = new List<StackPanel>();
        private readonly List<StackPanel> _windowsStackPanels = new List<StackPanel>();

        // External Memory Parameters
        private ulong MSpaceMin = 64;
        /// <summary>
        /// Range used to validate both memory-space sizes; StartTaskWindowLoaded overwrites both
        /// bounds from the native configuration. The starting maximum equals uint.MaxValue, the
        /// same limit OkButtonClick uses when it parses the sizes as uint.
        /// </summary>
        private ulong MSpaceMax = 4294967295;
        /// <summary>
        /// These initializers run per dialog instance, before the constructor body, and each opens
        /// a configuration subsystem to read the configured pool sizes.
        /// </summary>
        private ulong _mSpaceExtCommitSize = GetMSpaceExtCommitSize();
        private ulong _mSpaceExtExpandSize = GetMSpaceExtExpandSize();

        /// <summary>
        /// Native query for a configuration parameter's default, minimum and maximum. Strings are
        /// marshalled as UTF-16, the caller cleans the stack (Cdecl), and the bool comes back as a
        /// single byte.
        /// </summary>
        [DllImport("RtfwAPI.dll", EntryPoint = "GetConfigValuesNumeric", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool GetConfigValuesNumeric(ConfigParameter configParameter,
            string deviceInstanceID, string driver, out ulong defaultValue,
            out ulong minimumValue, out ulong maximumValue);

        public StartTask()
        {
            using (new Trace())
            {
                InitializeComponent();

                // To enable binding of Data Grid Check box columns. In .xaml we use UpdateSourceTrigger=PropertyChanged.
                DataContext = this;
            }
        }

        /// <summary>
        /// Splits a parameter string on unquoted spaces and tabs, drops the quote characters, and
        /// re-quotes every token. Example: a "b c" d gives tokens a, b c and d, returned as "a" "b
        /// c" "d". Empty or all-blank input returns an empty string, and an unclosed quote keeps
        /// the rest of the string in one token.
        /// </summary>
        private static string QuoteArgs(string str)
        {
            var cmdline = new List<string>();

            var inQuotes = false;
            var curCmd = new StringBuilder();

            // inQuotes flips at each double quote. Whitespace inside quotes is kept in the current
            // token, and whitespace outside quotes ends it.
            foreach (var ch in str)
                switch (ch)
                {
                    // The guarded cases must come before the unguarded space and tab cases, or
                    // quoted whitespace would split tokens.
                    case '\t' when inQuotes:
                    case ' ' when inQuotes:
                        curCmd.Append(ch);
                        break;
                    case '\t':
                    case ' ':
                        if (curCmd.Length > 0) cmdline.Add(curCmd.ToString().Trim());

                        curCmd.Length = 0;
                        break;
                    case '"':
                        inQuotes = !inQuotes;
                        break;
                    default:
                        curCmd.Append(ch);
                        break;
                }

            // Flushes the last token, which has no trailing whitespace to end it.
            if (curCmd.Length > 0) cmdline.Add(curCmd.ToString().Trim());

            curCmd.Length = 0;
            // The builder is reused for the output; the trailing space after the last token is
            // removed by the final Trim.
            foreach (var curarg in cmdline) curCmd.Append($"{'"'}{curarg}{'"'} ");

            return curCmd.ToString().Trim();
        }

        /// <summary>
        /// Re-read on every access rather than cached, so a binding sees the current local-memory
        /// setting.
        /// </summary>
        public bool IsLocalMemoryEnabled => ThemeEventClass.GetIsLocalMemoryEnabled();

        /// <summary>
        /// Reads the path on the UI thread, checks its extension on a pool thread, then dispatches
        /// the launch or scheduling back to the UI thread, where the controls can be read and the
        /// window closed.
        /// </summary>
        private async void OkButtonClick(object sender, RoutedEventArgs e)
        {
            string fileName;

            // In scheduled-task mode the path comes from the RtssFileName text box; otherwise it
            // comes from the recent-items value.
            if (OpenScheduledTask)
            {
                fileName = RtssFileName.Text;
            }
            else
            {
                fileName = RecentItemValue;
            }

            // The awaited task completes once the switch has queued its dispatcher work, not when
            // the launch itself finishes.
            await Task.Factory.StartNew(() =>
            {
                FileInfo fileInfo;
                try
                {
                    // An empty or malformed path throws here; the error is shown and nothing is
                    // launched.
                    fileInfo = new FileInfo(fileName); //combo box now has async loading. FileName == "";
                }
                catch (Exception exception)
                {
                    Rtx64Exception.DisplayException(exception, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Picks which error format string the catch below uses. It stays true only for
                // .exe, because the .rtss and default branches clear it.
                var isWindows = true;
                try
                {
                    // This try covers only work done on the pool thread. The dispatched lambdas
                    // run later on the UI thread, so their exceptions do not reach this catch.
                    switch (fileInfo.Extension.ToLowerInvariant())
                    {
                        case ".rtss":
                            // RTSS programs are refused unless the machine booted into the
                            // real-time boot configuration; the check runs before any UI work is
                            // queued.
                            if (!Utility.IsRTX64BootConfiguration())
                            {
                                Rtx64Exception.DisplayException(
                                    "The system is not booted into the RTX64 boot configuration. " +
                                    "Reboot the machine and choose the RTX64 boot configuration at system startup.",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            isWindows = false;

                            //required to get a value for "IsLocalMemoryEnabled"
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Runs on the UI thread, because every value below is read from
                                // dialog controls or bound properties.
                                var launchParameters = CommandLineParameters.Text;

                                uint externalCommitSize = 0;
                                uint externalExpandSize = 0;

                                // An indeterminate checkbox (null) counts as unchecked.
                                var startupAllocation = AtProcStartup.IsChecked ?? false;

                                // Without a selected ideal-processor item nothing is launched and
                                // the dialog stays open.
                                if (!(IdealProcessor.SelectedItem is ComboBoxItem item)) return;
                                int.TryParse(item.Content as string, out var idealProcessor);

                                // The getters return the stored ulong as text, so the uint parse
                                // fails only above uint.MaxValue. On failure the message is shown
                                // and TryParse leaves the size at 0.
                                if (!uint.TryParse(MSpaceExtCommitSize, out externalCommitSize))
                                {
                                    Rtx64Exception.DisplayException(
                                        "Cannot parse the memory commit size from value: " + MSpaceExtCommitSize + ".",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }

                                if (!uint.TryParse(MSpaceExtExpandSize, out externalExpandSize))
                                {
                                    Rtx64Exception.DisplayException(
                                        "Cannot parse the memory expand size from value: " + MSpaceExtExpandSize + ".",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }

                                // The AutoExpandMSpace checkbox matters only when local memory is
                                // enabled; then an unchecked box forces an expand size of 0, for
                                // example 0 instead of a configured expansion.
                                var isLocalMemoryEnabled = ThemeEventClass.GetIsLocalMemoryEnabled();

                                if (isLocalMemoryEnabled && (AutoExpandMSpace.IsChecked != true))
                                    externalExpandSize = 0;

                                // Only the RTSS tiles contribute, so bits start at
                                // NumWinProcessors. For example, with 2 Windows cores and only the
                                // first RTSS tile selected, the mask is 0x4.
                                var affinity = GetRtssAffinityMask();

                                // Scheduled-task mode registers the program to start with the
                                // subsystem instead of launching it now.
                                if (OpenScheduledTask)
                                {
                                    // Re-quotes every argument so the stored command line keeps
                                    // arguments that contain spaces together.
                                    launchParameters = QuoteArgs(launchParameters);
                                    try
                                    {
                                        // Keyed attribute set for AddScheduledProcess; the ideal
                                        // processor is cast to uint, as the other size values are.
                                        var processAttributes = new Dictionary<RTProcess.StartParameters, object>
                                        {
                                            { RTProcess.StartParameters.FileName, fileName },
                                            { RTProcess.StartParameters.Arguments, launchParameters },
                                            { RTProcess.StartParameters.IdealProcessor, (uint) idealProcessor },
                                            { RTProcess.StartParameters.ProcessAffinityMask, affinity },
                                            { RTProcess.StartParameters.ExternalMSpaceInitialSize, externalCommitSize },
                                            { RTProcess.StartParameters.ExternalMSpaceExpandSize, externalExpandSize },
                                            { RTProcess.StartParameters.AllocateExtMSpaceAtStartup, startupAllocation },
                                        };

                                        // After a successful add, the main window's scheduled-task
                                        // grid is rebuilt on its own dispatcher so the new entry
                                        // appears.
                                        TaskListManager.ConfigSubsystem.AddScheduledProcess(processAttributes);
                                        MainWindow.This.ScheduledTaskDataGrid.Dispatcher.BeginInvoke(
                                            new Action(MainWindow.RebuildScheduledTasks));
                                    }
                                    catch (RTX64Win32Exception ex)
                                    {
                                        // Error codes that the library marks as custom get its own
                                        // message text; other codes are decoded as Win32 errors.
                                        // This handler has no return, so the dialog still closes
                                        // after the message.
                                        if (RTX64Exception.IsCustomError(ex.ErrorCode))
                                        {
                                            Rtx64Exception.DisplayException(
                                                RTX64Exception.GetCustomErrorMessage(ex.ErrorCode) ?? "",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            // Win32Exception turns the numeric error code into the
                                            // system's message text, which is appended to the
                                            // library's message.
                                            var win32 = new Win32Exception(ex.ErrorCode);
                                            Rtx64Exception.DisplayException(
                                                new Exception(ex.Message + " \n" + win32.Message),
                                                MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        Rtx64Exception.DisplayException(exception, MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                                        return;
                                    }

                                    // Setting DialogResult on a modal window tells ShowDialog's
                                    // caller the task was added.
                                    DialogResult = true;
                                    Close();
                                }
                                else
                                {
                                    // LaunchRtssProgram reports failure by returning false, and
                                    // then the dialog stays open without recording a recent item.
                                    if (!Launch.LaunchRtssProgram(fileName, affinity, idealProcessor, externalCommitSize, externalExpandSize,
                                        launchParameters, startupAllocation))
                                        return;

                                    // Only a launch that succeeded is recorded in the recent list
                                    // and the saved setting.
                                    lock (RecentListLockObject)
                                    {
                                        var launchItem = new LaunchItem(fileName, launchParameters)
                                        {
                                            Affinity = affinity,
                                            IdealProcessor = idealProcessor,
                                            UseLocalMemory = isLocalMemoryEnabled
                                        };

                                        SaveUserLocationPreferences(launchItem);
                                    }

                                    // Optionally also schedules the just-launched program to start
                                    // with the subsystem, with the same parameters, affinity and
                                    // memory sizes. A failure here shows an error and leaves the
                                    // dialog open, although the program was already launched.
                                    if (LaunchAtStartUp.IsChecked ?? false)
                                        try
                                        {
                                            TaskListManager.ConfigSubsystem.AddScheduledProcess(fileName, launchParameters,
                                                (uint)idealProcessor, affinity, externalCommitSize, externalExpandSize, startupAllocation);
                                            MainWindow.This.ScheduledTaskDataGrid.Dispatcher.BeginInvoke(
                                                new Action(MainWindow.RebuildScheduledTasks));
                                        }
                                        catch (Exception exception)
                                        {
                                            Rtx64Exception.DisplayException(exception, MessageBoxButton.OK,
                                                MessageBoxImage.Error);
                                            return;
                                        }

                                    if (this != null)
                                    {
                                        DialogResult = true;
                                        Close();
                                    }
                                }
                            }));
                            // Breaks after queuing the UI work; the launch happens when the
                            // dispatcher runs the lambda.
                            break;
                        case ".exe":
                            // Scheduled tasks must be RTSS programs, so an .exe is rejected in
                            // that mode.
                            if (OpenScheduledTask)
                            {
                                Rtx64Exception.DisplayException("Extensions other than \".rtss\" are invalid.\n",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }

                            // Windows programs need no boot-configuration check and no
                            // memory-space sizes, only affinity, ideal processor and parameters.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                string launchParameters = CommandLineParameters.Text;

                                if (!(IdealProcessor.SelectedItem is ComboBoxItem item)) return;
                                int.TryParse(item.Content as string, out var idealProcessor);

                                // Bits come only from Windows tiles, starting at bit 0; for
                                // example, with the first and third of three cores selected the
                                // mask is 0x5.
                                var affinity = GetWindowsAffinityMask();

                                // A false return from LaunchWindowsProgram keeps the dialog open
                                // without recording the item.
                                if (!Launch.LaunchWindowsProgram(fileName, affinity, idealProcessor, launchParameters, true))
                                    return;

                                lock (RecentListLockObject)
                                {
                                    var launchItem = new LaunchItem(fileName, launchParameters)
                                    {
                                        Affinity = affinity,
                                        IdealProcessor = idealProcessor,
                                        UseLocalMemory = false
                                    };

                                    SaveUserLocationPreferences(launchItem);
                                }

                                DialogResult = true;
                                Close();
                            }));
                            break;
                        // Unknown extensions show an error and queue nothing, so the dialog stays
                        // open.
                        default:
                            isWindows = false;
                            Rtx64Exception.DisplayException("Invalid file extension.", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // Reports exceptions raised on the pool thread, passing the file name and the
                    // extended message as the format arguments of the chosen resource string.
                    Rtx64Exception.DisplayException(
                        string.Format(isWindows ? Properties.Resources.ErrorLaunchingWindowsProcess
                            : Properties.Resources.ErrorLaunchingRTSSProcess, fileName,
                            Rtx64Exception.GetExtendedExceptionMessage(exception)),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                DialogResult = false;
                Close();
            }
        }

        private void StartTaskWindowClosing(object sender, CancelEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // A window closed from its title bar has no result yet; recording false gives the
                // caller an explicit cancel.
                if (DialogResult == null)
                    DialogResult = false;
            }
        }

        private void OptionsExpanderCollapsed(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // Collapsing pins the window to its minimum height and stops it from being resized
                // taller.
                MaxHeight = MinHeight;
                Height = MinHeight;
            }
        }

        private void OptionsExpanderExpanded(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // Expanding restores the height that InitializeGui enlarged for the rows of core
                // tiles.
                MaxHeight = InternalMaxHeight;
                Height = MaxHeight;
            }
        }

        private void StartTaskWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Runs first because the tiles, processor counts and recent list that the next line
            // checks are all created there.
            InitializeGui();

            OkButton.IsEnabled = RecentLaunchedItems.Items.Count > 0;

            // Replaces the starting MSpaceMin and MSpaceMax with the native minimum and maximum
            // for the pool expand-size parameter; these bounds then check both the commit and the
            // expand size. The reported default is not used.
            GetConfigValuesNumeric(ConfigParameter.SS_PROCESSMSPACESPOOLEXPANDSIZE, null, null, out ulong defaultValue, out MSpaceMin, out MSpaceMax);
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // Scheduled-task mode limits the dialog to .rtss files; otherwise the filter comes
                // from the resource string.
                var filter = OpenScheduledTask ? "Programs (.rtss)" + "|*.rtss;" : Properties.Resources.OpenFileDialogFilter;

                var dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // The last visited directory, saved below after each successful pick, takes
                // precedence over the Documents folder.
                if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.LastVisitedDirectory))
                    dir = Properties.Settings.Default.LastVisitedDirectory;

                var dlg = new OpenFileDialog
                {
                    InitialDirectory = dir,
                    DefaultExt = ".rtss", // Default file extension
                    Filter = filter // Filter files by extension
                };

                // ShowDialog returns null or false on cancel, and both end the handler.
                var result = dlg.ShowDialog();
                if (result != true) return;

                var selectedFile = dlg.FileName;

                var fileInfo = new FileInfo(selectedFile);

                // The comparison ignores case after lower-casing, so .EXE and .exe both select the
                // Windows affinity below.
                var isWindows = string.Compare(fileInfo.Extension.ToLowerInvariant(), ".exe",
                    StringComparison.CurrentCultureIgnoreCase) == 0;

                // Switches the tiles and ideal-processor list to the chosen program type. An
                // unsupported extension only shows an error, and the code below still runs.
                switch (fileInfo.Extension.ToLowerInvariant())
                {
                    case ".exe":
                        LaunchSelectionChangedToWindowsProgram();
                        break;
                    case ".rtss":
                        LaunchSelectionChangedToRtssProgram();
                        break;
                    default:
                        Rtx64Exception.DisplayException(new Exception("File extension must be .rtss or .exe"), MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        break;
                }

                // In scheduled-task mode the path just goes into the text box; its TextChanged
                // handler enables OK, and no recent item is created.
                if (OpenScheduledTask)
                {
                    RtssFileName.Text = selectedFile;
                    return;
                }

                // Parameters are reset for a newly browsed file, so the item is recorded with an
                // empty parameter string.
                CommandLineParameters.Text = "";

                if (!(IdealProcessor.SelectedItem is ComboBoxItem item)) return;

                int.TryParse(item.Content as string, out var idealProcessor);
                // The mask reflects the tile state the mode switch just set: every Windows tile
                // selected or every RTSS tile selected.
                var affinity = isWindows ? GetWindowsAffinityMask() : GetRtssAffinityMask();

                var isLocalMemoryEnabled = ThemeEventClass.GetIsLocalMemoryEnabled();

                var launchItem = new LaunchItem(selectedFile, CommandLineParameters.Text)
                {
                    IdealProcessor = idealProcessor,
                    Affinity = affinity,
                    UseLocalMemory = isLocalMemoryEnabled
                };

                // The folder is saved to settings right away so the next dialog opens where this
                // one left off.
                Properties.Settings.Default.LastVisitedDirectory = System.IO.Path.GetDirectoryName(selectedFile);
                Properties.Settings.Default.Save();

                // Unlike SaveUserLocationPreferences, this path neither caps the list at five nor
                // rewrites the UsersLaunchedItems setting.
                if (!RecentLaunchedItems.Items.Contains(launchItem)) RecentLaunchedItems.Items.Add(launchItem);

                // Selecting the item raises RecentLaunchedItemsSelectionChanged, which applies its
                // affinity and parameters to the controls.
                RecentLaunchedItems.SelectedItem = launchItem;
            }
        }

        private void RecentLaunchedItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only entries that are LaunchItem objects are applied; a cleared selection adds
            // nothing and is ignored.
            if (!(sender is ComboBox originComboBox)) return;

            if (e.AddedItems.Count == 0) return;

            if (!(e.AddedItems[0] is LaunchItem launchItem)) return;

            // Any selection means the list is non-empty, so OK becomes enabled here.
            OkButton.IsEnabled = RecentLaunchedItems.Items.Count > 0;

            if (string.IsNullOrEmpty(launchItem.FileName)) return;

            // The worker's DoWork only queues a dispatcher call, so all control updates below run
            // on the UI thread after this handler returns.
            using (var worker = new BackgroundWorker())
            {
                worker.DoWork += (wokersender, workerargs) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // The tooltip shows the item's full text, which can be longer than
                                // the combo box.
                                originComboBox.ToolTip = launchItem.ToString();
                                IdealProcessor.IsEnabled = true;

                                var fileInfo = new FileInfo(launchItem.FileName);

                                // ReSharper disable once InconsistentNaming
                                var cpu = 0;
                                var affinity = launchItem.Affinity;

                                // The extension chooses the mode and which tiles to restore; the
                                // other group's tiles are already cleared by the mode switch.
                                switch (fileInfo.Extension.ToLowerInvariant())
                                {
                                    case ".exe":
                                        LaunchSelectionChangedToWindowsProgram();
                                        // Restores Windows tile selection from the saved mask, bit
                                        // i for core i. A mask of 0 marks every tile selected; for
                                        // example, 0x5 with three cores selects cores 0 and 2.
                                        foreach (var rectangle in _windowsRectangles)
                                        {
                                            var proc = 1ul << cpu;
                                            var useCpu = (affinity & proc) == proc || affinity == 0x0000000000000000;

                                            rectangle.Tag = useCpu;
                                            cpu++;
                                        }

                                        break;
                                    case ".rtss":
                                        LaunchSelectionChangedToRtssProgram();
                                        // RTSS tiles are read from bit NumWinProcessors upward. A
                                        // mask of 0 leaves every tile selected, as
                                        // LaunchSelectionChangedToRtssProgram set them.
                                        if (affinity != 0x0000000000000000)
                                        {
                                            cpu = (int) NumWinProcessors;
                                            foreach (var rectangle in _rtssRectangles)
                                            {
                                                var proc = 1ul << cpu;
                                                var useCpu = (affinity & proc) == proc;

                                                rectangle.Tag = useCpu;
                                                cpu++;
                                            }
                                        }

                                        break;
                                    default:
                                        Rtx64Exception.DisplayException(new Exception("File extension must be .rtss or .exe"),
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                                        break;
                                }

                                // Restores the saved command-line parameters even when the
                                // extension was rejected.
                                CommandLineParameters.Text = launchItem.Parameters;

                                // A zero mask keeps the default ideal processor that the mode
                                // switch chose.
                                if (affinity == 0x0000000000000000) return;
                                IdealProcessor.Text = launchItem.IdealProcessor.ToString();
                            }
                        )
                    );
                };

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Puts the dialog into Windows mode: launch-at-startup is cleared and disabled, every
        /// Windows tile is enabled and selected, every RTSS tile is disabled and cleared, and the
        /// ideal-processor list is rebuilt.
        /// </summary>
        private void LaunchSelectionChangedToWindowsProgram()
        {
            // Only RTSS programs can be scheduled to start with the subsystem, so this option is
            // off for Windows programs.
            LaunchAtStartUp.IsChecked = false;
            LaunchAtStartUp.IsEnabled = false;
            foreach (var rectangle in _windowsStackPanels)
            {
                rectangle.IsEnabled = true;
                foreach (var textBlock in rectangle.Children.OfType<TextBlock>()) textBlock.IsEnabled = true;
            }

            foreach (var windowsRectangle in _windowsRectangles) windowsRectangle.Tag = true;

            foreach (var rectangle in _rtssStackPanels)
            {
                rectangle.IsEnabled = false;
                foreach (var textBlock in rectangle.Children.OfType<TextBlock>()) textBlock.IsEnabled = false;
            }

            foreach (var rtssRectangle in _rtssRectangles) rtssRectangle.Tag = false;

            // The list offers Windows cores 0..NumWinProcessors-1; for example, 4 Windows cores
            // give items 0 to 3, with 0 selected.
            IdealProcessor.Text = 0.ToString();
            IdealProcessor.Items.Clear();
            for (var n = 0; n < NumWinProcessors; n++)
                IdealProcessor.Items.Add(new ComboBoxItem { Content = n.ToString() });

            IdealProcessor.IsEnabled = true;
            IdealProcessor.SelectedIndex = 0;
            SetIdealProcessorTextBlock.IsEnabled = true;
            SetAffinityMaskTextBlock.IsEnabled = true;
        }

        /// <summary>
        /// Puts the dialog into RTSS mode: every RTSS tile is enabled and selected, Windows tiles
        /// are disabled and cleared, and the ideal-processor list holds only RTSS core numbers.
        /// </summary>
        private void LaunchSelectionChangedToRtssProgram()
        {
            LaunchAtStartUp.IsEnabled = true;

            foreach (var rectangle in _rtssStackPanels)
            {
                rectangle.IsEnabled = true;
                foreach (var textBlock in rectangle.Children.OfType<TextBlock>()) textBlock.IsEnabled = true;
            }

            foreach (var rtssRectangle in _rtssRectangles) rtssRectangle.Tag = true;

            foreach (var rectangle in _windowsStackPanels)
            {
                rectangle.IsEnabled = false;
                foreach (var textBlock in rectangle.Children.OfType<TextBlock>()) textBlock.IsEnabled = true;
            }

            foreach (var windowsRectangle in _windowsRectangles) windowsRectangle.Tag = false;

            // RTSS cores are numbered after the Windows cores, so the first RTSS core's number
            // equals NumWinProcessors.
            IdealProcessor.Text = NumWinProcessors.ToString();

            IdealProcessor.Items.Clear();
            // With 4 Windows and 2 RTSS cores this adds items 4 and 5, and index 0 (core 4) is
            // selected below.
            for (var n = NumWinProcessors; n < NumWinProcessors + NumRtssProcessors; n++)
                IdealProcessor.Items.Add(new ComboBoxItem { Content = n.ToString() });

            IdealProcessor.IsEnabled = true;
            IdealProcessor.SelectedIndex = 0;
            SetAffinityMaskTextBlock.IsEnabled = true;
            SetIdealProcessorTextBlock.IsEnabled = true;
        }

        /// <summary>
        /// Builds a mask with bit i set for each selected Windows tile i; with tiles true, false,
        /// true the result is 0x5. With none selected the result is 0.
        /// </summary>
        private ulong GetWindowsAffinityMask()
        {
            ulong affinity = 0;
            var cpu = 0;
            // Each Windows tile's Tag must already hold a bool (InitializeGui sets false), or the
            // cast throws.
            var windowsselected = _windowsRectangles.Select(windowsRectangle => (bool) windowsRectangle.Tag);
            // ReSharper disable once InconsistentNaming
            foreach (var cpu_selected in windowsselected)
            {
                if (cpu_selected)
                {
                    var proc = 1ul << cpu;
                    affinity |= proc;
                }

                cpu++;
            }

            return affinity;
        }

        /// <summary>
        /// Same as GetWindowsAffinityMask but for RTSS tiles, whose bits start at NumWinProcessors;
        /// with 2 Windows cores and RTSS tiles true, true the result is 0xC.
        /// </summary>
        private ulong GetRtssAffinityMask()
        {
            ulong affinity = 0;
            // Offsets the first RTSS tile to its global core number so the mask bits match
            // processor numbers.
            var cpu = (int) NumWinProcessors;

            var rtssSelected = _rtssRectangles.Select(rtssRectangle => (bool) rtssRectangle.Tag);
            foreach (var rectIsSelected in rtssSelected)
            {
                if (rectIsSelected)
                {
                    var proc = 1ul << cpu;
                    affinity |= proc;
                }

                cpu++;
            }

            return affinity;
        }

        /// <summary>
        /// Reads processor counts and memory defaults from the configuration subsystem, builds the
        /// core tiles in rows of 16, sizes the options area, and sets the title or recent list for
        /// the current mode. It must run once, before any mode switch or affinity call.
        /// </summary>
        private void InitializeGui()
        {
            using (new Trace())
            {
                bool isRTSSRuning;

                // ReSharper disable once UseObjectOrCollectionInitializer
                using (var controlSubsystem = new ControlSubsystem())
                {
                    // The control subsystem's state decides below whether to use the actual or the
                    // requested RTSS processor count.
                    isRTSSRuning = controlSubsystem.State == SubsystemState.STARTED;
                }

                using (var configurationSubsystem = new ConfigSubsystem())
                {
                    SetAffinityMaskTextBlock.IsEnabled = false;

                    // A running subsystem reports its actual RTSS core count; otherwise the count
                    // requested in the configuration is used.
                    NumWinProcessors = configurationSubsystem.WindowsProcessors;
                    NumRtssProcessors = isRTSSRuning
                        ? configurationSubsystem.RtssProcessorsActual
                        : configurationSubsystem.RtssProcessorsRequested;

                    IdealProcessor.Text = string.Empty;
                    IdealProcessor.IsEnabled = false;
                    SetIdealProcessorTextBlock.IsEnabled = false;

                    // Without local memory the external memory-space controls are disabled; with
                    // it they show the configured pool sizes and the expandable flag.
                    if (!ThemeEventClass.GetIsLocalMemoryEnabled())
                    {
                        ConfigureLocalMemoryExternalMSpaceTextBlock.IsEnabled = false;
                        ConfigureLocalMemoryExternalMSpaceTextBox.IsEnabled = false;
                        AutoExpandMSpace.IsEnabled = false;
                        AutoExpandMSpaceTextBlock.IsEnabled = false;
                        ConfigureLocalMemoryExpandSizeMSpaceTextBlock.IsEnabled = false;
                        ConfigureLocalMemoryExpandSizeMSpaceTextBox.IsEnabled = false;
                    }
                    else
                    {
                        ConfigureLocalMemoryExternalMSpaceTextBox.Text = configurationSubsystem.ProcessExtMSpacePoolMinimumSize.ToString();
                        AutoExpandMSpace.IsChecked = configurationSubsystem.ProcessMSpacesPoolExpandable;
                        ConfigureLocalMemoryExpandSizeMSpaceTextBox.Text = configurationSubsystem.ProcessMSpacesPoolExpandSize.ToString();
                    }

                    // Tiles go into horizontal rows of at most 16. For example, 4 Windows and 20
                    // RTSS cores start rows at indexes 0 and 16, giving two rows.
                    var numberOfCoresRows = 0;
                    var maxRowHeight = 0.0;
                    const int rowMaxSize = 16;
                    StackPanel rowStackPanel = null;
                    for (var indexCPU = 0;
                        indexCPU < NumWinProcessors + NumRtssProcessors;
                        indexCPU++)
                    {
                        var isWindows = indexCPU < NumWinProcessors;
                        // A new row starts at every multiple of 16. Its Tag records whether the
                        // first core in it is a Windows core, although later cores in the row may
                        // be RTSS.
                        if (indexCPU % rowMaxSize == 0)
                        {
                            rowStackPanel = new StackPanel
                            {
                                Style = MainWindow.ThemeMgr.CurrentThemeDictionary["CoresRowStackPanel"] as Style,
                                Tag = isWindows
                            };

                            numberOfCoresRows++;

                            AffinityMaskStackPanel.Children.Add(rowStackPanel);
                        }


                        // Every tile starts unselected; a mode switch later selects one group.
                        var rectangle = new Rectangle
                        {
                            Tag = false, // IsSelected
                            Style = MainWindow.ThemeMgr.CurrentThemeDictionary[isWindows ? "WindowsCore" : "RtssCore"] as Style
                        };

                        // The row height is measured once, from the first tile, and assumed for
                        // all rows; it adds the row and tile margins to the tile height.
                        if (maxRowHeight < 1 && rowStackPanel != null)
                            maxRowHeight = rowStackPanel.Margin.Top + rowStackPanel.Margin.Bottom +
                                           rectangle.Height + rectangle.Margin.Top + rectangle.Margin.Bottom;

                        var textblockCoreNumber = new TextBlock
                        {
                            Text = indexCPU.ToString(),
                            Style = MainWindow.ThemeMgr.CurrentThemeDictionary["CoreNumberTextBlock"] as Style
                        };

                        // The core panel's Tag links it to its rectangle so the click handler can
                        // reach the selection flag. Panels start disabled until a mode switch
                        // enables one group.
                        var coreStackPanel = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Margin = new Thickness(0, 0, 0, 0),
                            Tag = rectangle,
                            IsEnabled = false,
                            Style = MainWindow.ThemeMgr.CurrentThemeDictionary[isWindows ? "WindowsCoreStackPanel" : "RttsCoreStackPanel"] as Style
                        };

                        // ReSharper disable once AccessToForEachVariableInClosure
                        coreStackPanel.MouseUp += (o, args) =>
                        {
                            // Toggles the clicked core's selection and keeps its number label and
                            // its ideal-processor list entry in step, so an unselected core cannot
                            // be picked as ideal.
                            using (new Trace(o, args))
                            {
                                if (o is StackPanel selectedStackPanel && selectedStackPanel.Tag is Rectangle
                                    rectangle1)
                                {
                                    // The panel's first TextBlock carries the core number; "0" is
                                    // used only if none is found.
                                    var procNumber = "0";
                                    foreach (var textblockProc in selectedStackPanel.Children
                                        .OfType<TextBlock>())
                                    {
                                        procNumber = textblockProc.Text;
                                        break;
                                    }

                                    // Clicking the selected core that is also the current ideal
                                    // processor does nothing, so the ideal processor always stays
                                    // in the affinity mask.
                                    if ((bool) rectangle1.Tag &&
                                        string.Compare(IdealProcessor.Text, procNumber,
                                            StringComparison.CurrentCultureIgnoreCase) == 0)
                                        return; // Do not allow customer to no-select ideal processor

                                    // Flips the bool flag that the affinity-mask builders read.
                                    rectangle1.Tag = !(bool) rectangle1.Tag;

                                    foreach (var textblockProc in selectedStackPanel.Children
                                        .OfType<TextBlock>())
                                        textblockProc.IsEnabled = (bool) rectangle1.Tag;

                                    // Disabling hit testing as well as the item makes an
                                    // unselected core unpickable in the ideal-processor drop-down.
                                    foreach (ComboBoxItem idealFlag in IdealProcessor.Items)
                                        if (string.Compare(idealFlag.Content.ToString(), procNumber,
                                            StringComparison.CurrentCultureIgnoreCase) == 0)
                                        {
                                            idealFlag.IsEnabled = (bool) rectangle1.Tag;
                                            idealFlag.IsHitTestVisible = (bool) rectangle1.Tag;
                                        }
                                }
                            }
                        };

                        // Windows tiles come first, so list positions line up with core numbers
                        // used by the mask builders.
                        if (isWindows)
                        {
                            _windowsRectangles.Add(rectangle);
                            _windowsStackPanels.Add(coreStackPanel);
                        }
                        else
                        {
                            _rtssRectangles.Add(rectangle);
                            _rtssStackPanels.Add(coreStackPanel);
                        }

                        coreStackPanel.Children.Add(rectangle);
                        coreStackPanel.Children.Add(textblockCoreNumber);

                        // rowStackPanel is set at index 0, so every tile lands in a row.
                        rowStackPanel?.Children.Add(coreStackPanel);
                    }

                    // For example, two rows of 30 each raise the expanded height from 630 to 690.
                    InternalMaxHeight += (numberOfCoresRows * maxRowHeight);
                }

                // Scheduled-task mode retitles the dialog, swaps the recent-items box for the
                // plain file-name box, hides launch-at-startup, and forces RTSS mode.
                if (OpenScheduledTask)
                {
                    Title = @"Add scheduled Task";
                    StartText.Text =
                        "A scheduled task is an RTSS process that is scheduled to start automatically with the Subsystem.\r\n\r\nBrowse to a RTX64 program. Optionally, you can enter command line parameters.\r\n";
                    LaunchAtStartUp.Visibility = Visibility.Hidden;
                    RtssFileName.Visibility = Visibility.Visible;
                    RecentLaunchedItems.Visibility = Visibility.Hidden;
                    OpenLable.Text = @"Add: ";
                    LaunchSelectionChangedToRtssProgram();
                }
                else
                {
                    // Copies the shared recent list under its lock and selects the first entry,
                    // which raises RecentLaunchedItemsSelectionChanged to apply it.
                    lock (RecentListLockObject)
                    {
                        foreach (var launchItem in RecentList) RecentLaunchedItems.Items.Add(launchItem);

                        if (RecentLaunchedItems.Items.Count > 0) RecentLaunchedItems.SelectedIndex = 0;
                    }
                }
            }

            InvalidateVisual();
        }

        private void HelpButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Queued on the dispatcher so the help viewer opens after the current input event
            // finishes.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { Help.LaunchHelp(HelpTopic); }));
        }

        private void StartTaskKeyUp(object sender, KeyEventArgs e)
        {
            // F1 reuses the help button handler, which ignores its event arguments, so null is
            // passed.
            if (e.Key == Key.F1) HelpButtonMouseUp(sender, null);
        }

        private void RtssFileName_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // In scheduled-task mode OK is enabled only while the file-name box holds non-blank
            // text.
            OkButton.IsEnabled = string.IsNullOrWhiteSpace(RtssFileName.Text) == false;
        }

        /// <summary>
        /// Bound external memory-space commit size. The setter parses the text and stores it only
        /// when it lies within MSpaceMin..MSpaceMax; otherwise it shows an error and keeps the old
        /// value.
        /// </summary>
        public string MSpaceExtCommitSize
        {
            get => $"{_mSpaceExtCommitSize}";

            set
            {
                // Non-numeric, negative or too-large text fails the ulong parse.
                if (!ulong.TryParse(value, out ulong results))
                {
                    Rtx64Exception.DisplayException("Could parse value for External Commit Size",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (Math.Max(MSpaceMax, results) != MSpaceMax || Math.Min(MSpaceMin, results) != MSpaceMin)
                {
                    // The Max and Min tests reject a value above MSpaceMax or below MSpaceMin;
                    // with bounds 64-4294967295, 32 is rejected and 100 is accepted.
                    Rtx64Exception.DisplayException($"Value {results}" +
                        $" is outside of the range {MSpaceMin}-{MSpaceMax}.",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    _mSpaceExtCommitSize = results;
                    OnNotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Static because it runs from a field initializer; it opens a configuration subsystem just
        /// to read the pool minimum size.
        /// </summary>
        static ulong GetMSpaceExtCommitSize()
        {
            using (var configurationSubsystem = new ConfigSubsystem())
            {
                return configurationSubsystem.ProcessExtMSpacePoolMinimumSize;
            }
        }

        /// <summary>
        /// Bound expand size, validated against the same MSpaceMin..MSpaceMax range as the commit
        /// size; invalid input leaves the stored value unchanged and raises no change event.
        /// </summary>
        public string MSpaceExtExpandSize
        {
            get => $"{_mSpaceExtExpandSize}";

            set
            {
                if (!ulong.TryParse(value, out ulong results))
                {
                    Rtx64Exception.DisplayException("Could parse value for external expand size",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (Math.Max(MSpaceMax, results) != MSpaceMax || Math.Min(MSpaceMin, results) != MSpaceMin)
                {
                    Rtx64Exception.DisplayException($"Value {results}" +
                        $" is outside of the range {MSpaceMin}-{MSpaceMax}.",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    _mSpaceExtExpandSize = results;
                    OnNotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Static for use from the field initializer; it reads the configured pool expand size.
        /// </summary>
        static ulong GetMSpaceExtExpandSize()
        {
            using (var configurationSubsystem = new ConfigSubsystem())
            {
                return configurationSubsystem.ProcessMSpacesPoolExpandSize;
            }
        }

        private void ConfigureLocalMemoryHyperLinkTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the control panel's memory-behavior page.
            TaskListManager.GoToControlPanelPage("MemoryBehavior.xaml");
        }

        private void LaunchActivationUtilityHyperLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The activation tool is found through the Rtx64Common environment variable; without
            // it the user gets an error and nothing starts.
            var rtx64Common = Environment.GetEnvironmentVariable("Rtx64Common");
            if (string.IsNullOrWhiteSpace(rtx64Common))
            {
                Rtx64Exception.DisplayException(
                    "Could not locate the Activation Utility:\n\t" +
                    "The environment varible Rtx64Common was not found."
                    , MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The executable is expected in the bin folder under that directory.
            var filename = rtx64Common + @"\bin\" + "Rtx64ActivationGUI.exe";

            if (!File.Exists(filename))
            {
                Rtx64Exception.DisplayException(
                    "Could not locate the Activation Utility:\n\t" +
                    "The Executable " + filename + " was not found."
                    , MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The runAs verb asks Windows to start the tool elevated, which can show a consent
            // prompt.
            var proc = new System.Diagnostics.Process
            {
                EnableRaisingEvents = true,
                StartInfo =
                {
                    FileName = filename,
                    Arguments = "",
                    Verb = "runAs"
                }
            };

            using (proc)
            {
                try
                {
                    // A declined elevation prompt or a failed start throws, and the exception is
                    // reported in the message box.
                    proc.Start();
                }
                catch (Exception exception)
                {
                    Rtx64Exception.DisplayException(
                        $"Error launching ActivationUtility {filename} \n {exception}",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Limits the memory text boxes to digits and to values that fit in an int. It looks at the
        /// text already in the box, not at where the caret or selection is.
        /// </summary>
        private void ConfigureMemory_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var result = regex.IsMatch(e.Text);

            // Below 9 characters any all-digit input is accepted. At 10 or more characters,
            // further input is refused.
            if (((TextBox)e.Source).Text.Length < 9)
            {
                e.Handled = result;
                return;
            }
            else if (((TextBox)e.Source).Text.Length > 9)
            {
                // Refuses every further keystroke, even digits.
                e.Handled = true;
                return;
            }

            // At exactly 9 characters the new text must parse as an int: 123456789 plus 0 gives
            // 1234567890, which fits and is accepted, while 999999999 plus 9 exceeds int.MaxValue
            // and is refused.
            var ret = int.TryParse((((TextBox)e.Source).Text + e.Text), out int val);

            e.Handled = !ret;
        }

        private void RecentLaunchedItems_Loaded(object sender, RoutedEventArgs e)
        {
            // Creates an empty collection so later Clear and Add calls in
            // SaveUserLocationPreferences have something to work on.
            if (Properties.Settings.Default.UsersLaunchedItems == null)
                Properties.Settings.Default.UsersLaunchedItems = new System.Collections.Specialized.StringCollection();

            // Saved entries are stored as strings, so they are added to the combo box as plain
            // strings, not LaunchItem objects.
            if (Properties.Settings.Default.UsersLaunchedItems.Count > 0)
                foreach (var item in Properties.Settings.Default.UsersLaunchedItems)
                    RecentLaunchedItems.Items.Add(item);
        }
    }
}
