/*
 * Runs the WPF settings page for the RTX64 monitoring subsystem. On load it copies the current
 * settings from RoutedCommands.MonitorSubsystem into the sliders, check boxes, text boxes and
 * radio buttons. Each user change goes back by executing a RoutedCommands command with a string
 * argument. The event tree has a root check box, a header check box for each group and a leaf for
 * each MF_EVENT_KIND; leaves send per-event commands, headers show on, off or mixed, and the
 * static flags _setGroup, _mainCheckBoxUpdating and _inexception stop handlers re-entering while
 * code changes boxes. Preset radio buttons come from an XML file and the one matching the
 * subsystem's events is selected; a preset locks the tree, while 'Allow me to choose' unlocks it.
 * A registry change subscription, added on load and removed on unload, refreshes the status label,
 * and the log folder's free space bounds both size sliders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using RennoLix.RTX64;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.Monitor;
using MessageBox = System.Windows.MessageBox;

using Button = System.Windows.Controls.Button;
using RadioButton = System.Windows.Controls.RadioButton;
using TreeView = System.Windows.Controls.TreeView;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace Rtx64ControlPanel
{
    /// <summary>Class <c>MonitorSettings</c>
    /// Handles initialization of the UI for the Monitoring Subsystem
    /// and communicates the settings to the API.
    /// </summary>
    public partial class MonitorSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not to display warning window when a user switches event monitoring settings from
        /// a preset radio button option to 'Allow me to choose'
        /// </summary>
        public bool ShowCustomizedEventCollectionWarning
        {
            // Reads the application setting directly with no local copy, so a value written
            // through the setter is seen by the very next preset switch in
            // EventsToCollectRadioSelected.
            get {
                return Properties.Settings.Default.ShowCustomizedEventCollectionWarning;
            }
            set {
                Properties.Settings.Default.ShowCustomizedEventCollectionWarning = value;
            }
        }

        /// <summary>
        /// Cache behind UsableRam. Zero means the value has not been read yet, so if the subsystem
        /// itself reports zero it is queried again on every read.
        /// </summary>
        private ulong _usableRamForMonitoring;

        /// <summary>
        /// Gets the total amount of usable RAM on the system.
        /// </summary>
        private ulong UsableRam
        {
            get
            {
                // do not calculate more than once or the value
                // will keep changing because of memory usage
                if (_usableRamForMonitoring != 0)
                {
                    return _usableRamForMonitoring;
                }

                // The Subsystem object is disposable and lives only for this one read of
                // MTBMaximumSize; the using block releases it before the cached value is returned.
                using (var subsystem = new global::RennoLix.RTX64.Monitor.Subsystem())
                {
                    _usableRamForMonitoring = subsystem.MTBMaximumSize;
                }

                return _usableRamForMonitoring;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorSettings"/> class.
        /// </summary>
        public MonitorSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disables controls on the monitor settings page if monitoring is enabled.
        /// If tracing is enabled monitoring is enabled. When monitoring is enabled you can change collection behavior but
        /// can no longer enable tracing or autostart monitoring session.
        /// </summary>
        public void EnableDisableControls()
        {
            // InvokeAsync queues the work on the page's dispatcher and returns at once, so this
            // can be called from any thread, but the controls have not changed yet when it
            // returns. Each control's IsEnabled mirrors its routed command's CanExecute, so the
            // commands, not this page, decide what can be edited.
            this.Dispatcher.InvokeAsync(() =>
            {
                MonitoringStatusLabel.IsEnabled = RoutedCommands.MonitorEnableCmd.CanExecute(null, this);
                // Hidden, unlike Collapsed, keeps the label's layout space, so the page does not
                // shift when the control subsystem starts or stops.
                MonitoringStatusLabel.Visibility = RoutedCommands.ControlSubsystem.State == SubsystemState.STARTED ?
                    Visibility.Visible : Visibility.Hidden;
                EnableTracing.IsEnabled = RoutedCommands.MonitorEnableCmd.CanExecute(null, this);
                MonitorLogFileStackPanel.IsEnabled = RoutedCommands.MonitorLogFolderCmd.CanExecute(null, this);
                CustomizeTracingBehaviorExpander.IsEnabled = RoutedCommands.MonitorLogFolderCmd.CanExecute(null, this);
                MonitorSessionLogSizeStackPanel.IsEnabled = RoutedCommands.MonitorLogSizeMaxCmd.CanExecute(null, this);
                MonitorRotateLogFileStackPanel.IsEnabled = RoutedCommands.MonitorAutoRotateLogFilesCmd.CanExecute(null, this);
                AutostartSessionOnStartup.IsEnabled = RoutedCommands.MonitorAutoStartCmd.CanExecute(null, this);
                IncludeNetworkEvents.IsEnabled = RoutedCommands.ToggleMonitoringComponentCmd.CanExecute(null, this);

                // After the page has loaded, the network box has Checked and Unchecked handlers
                // attached. If this assignment changes its state, those handlers run and send a
                // recomputed component mask.
                var components = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
                IncludeNetworkEvents.IsChecked = (components & RennoLix.RTX64.Monitor.Subsystem.MonitorComponent.Network) != 0;
            });
        }

        /// <summary>
        /// The last monitor state seen, held as an int so RegValueChanged can compare it directly
        /// with the registry value. It is seeded from the subsystem state when the page loads.
        /// </summary>
        private int LastMonitorStatus { get; set; }

        /// <summary>
        /// Free space left after reserving the folder-size slider's value, in megabytes. Reading it
        /// also shows or hides FreeSpaceWarningIcon, so it must be read on the UI thread. Example:
        /// 5000 MB free and a folder size of 6000 gives "-1000 megabytes remaining" and shows the
        /// icon.
        /// </summary>
        public string DiskSpaceRemainingText
        {
            get
            {
                // A difference of exactly zero matches neither branch, so the icon keeps the
                // visibility it already had. The visibility checks skip assigning a value the icon
                // already holds.
                if ((freeDiskSpace - MonitorLogFolderSlider.Value < 0.0d) && FreeSpaceWarningIcon.Visibility != Visibility.Visible)
                {
                    FreeSpaceWarningIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    if ((freeDiskSpace - MonitorLogFolderSlider.Value > 0.0d) && FreeSpaceWarningIcon.Visibility != Visibility.Hidden)
                        FreeSpaceWarningIcon.Visibility = Visibility.Hidden;
                }
                return $@"{freeDiskSpace - MonitorLogFolderSlider.Value} megabytes remaining";
            }
        }

        /// <summary>
        /// Number of whole session logs that fit in the folder budget: folder size divided by
        /// session size, rounded half away from zero. Example: 1000 / 300 = 3.33 gives "3 sessions
        /// are allowed", 250 / 100 = 2.5 gives 3, and exactly 1 gives "1 session is allowed". Both
        /// values are doubles, so a zero session size gives infinity or NaN in the text rather than
        /// an exception.
        /// </summary>
        public string PotentialSessionsAllowedText
        {
            get
            {
                var sessions = Math.Round(MonitorLogFolderSlider.Value / MonitorLogSlider.Value, 0, MidpointRounding.AwayFromZero);
                return $@"{sessions} session{(sessions == 1.0d ? " is" : "s are")} allowed";
            }
        }
        /// <summary>
        /// Megabytes free on the log folder's drive. It is assigned in MonitorSettingsPageLoaded
        /// and again in UpDateMonitorFolderGUI when the folder changes.
        /// </summary>
        private long freeDiskSpace;

        /// <summary>
        /// Set while TreeViewItemChecked reverts a check box after a failed command. Both
        /// UpdateCheckBox and TreeViewItemChecked return at once while it is true. It is static, so
        /// every instance of this page shares it.
        /// </summary>
        private static bool _inexception;

        /// <summary>
        /// Initialization of the Monitoring Subsystem Settings page.
        /// </summary>
        private void MonitorSettingsPageLoaded(object sender, RoutedEventArgs e)
        {
            // Registers this page as current and sets its help topic before any control is filled
            // in.
            Extensions.SetCurrentPage(this);
            Extensions.SetHelpTopic(this, ((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_monitoring).ToString());

            // The controls take their starting state from the subsystem's live settings, not from
            // any saved page state.
            EnableTracing.IsChecked = RoutedCommands.MonitorSubsystem.AutoEnable;
            AutostartSessionOnStartup.IsChecked = RoutedCommands.MonitorSubsystem.AutoStart;
            LogFileFolder.Text = RoutedCommands.MonitorSubsystem.LogFolder;

            // Finds the drive whose root name, such as "C:\", equals the log folder's root, and
            // converts its free bytes to whole megabytes by integer division. If no drive matches,
            // FirstOrDefault gives 0, so both sliders get a maximum of zero.
            var drive = new DirectoryInfo(LogFileFolder.Text);
            freeDiskSpace = DriveInfo.GetDrives()
                .Where(i => i.Name == drive.Root.Name)
                .Select(i => i.TotalFreeSpace / (1024L * 1024L))
                .FirstOrDefault();

            // initialize the log size sliders.
            MonitorLogSlider.Maximum = freeDiskSpace;
            // Value is assigned after Maximum, so WPF's range coercion checks the stored size
            // against the free-space limit just set.
            MonitorLogSlider.Value = RoutedCommands.MonitorSubsystem.LogSizeMax;
            // The tick spacing is a tenth of the free space and is also used as the small and
            // large step. Example: 51200 MB free gives steps of 5120 MB.
            MonitorLogSlider.TickFrequency = freeDiskSpace / 10.0;
            MonitorLogSlider.SmallChange = MonitorLogSlider.TickFrequency;
            MonitorLogSlider.LargeChange = MonitorLogSlider.TickFrequency;

            // The folder-size slider gets the same free-space range and step as the session-size
            // slider.
            MonitorLogFolderSlider.Maximum = freeDiskSpace;
            MonitorLogFolderSlider.Value = RoutedCommands.MonitorSubsystem.MaximumFolderSize;
            MonitorLogFolderSlider.TickFrequency = freeDiskSpace / 10.0;
            MonitorLogFolderSlider.SmallChange = MonitorLogFolderSlider.TickFrequency;
            MonitorLogFolderSlider.LargeChange = MonitorLogFolderSlider.TickFrequency;

            // Both texts read both sliders, so they are computed only after both sliders have
            // their values.
            FreeSpaceLabel.Content = DiskSpaceRemainingText;
            SessionsLabel.Content = PotentialSessionsAllowedText;

            // Log rotation on maps to ContinueTracing; StopTracing gets the opposite value so that
            // one of the pair is selected.
            ContinueTracing.IsChecked = RoutedCommands.MonitorSubsystem.AutoRotateLogFiles;
            StopTracing.IsChecked = !ContinueTracing.IsChecked;

            // Autostart only makes sense with auto-enable on. The queued EnableDisableControls
            // call at the end of this method later replaces this value with the command's
            // CanExecute result.
            AutostartSessionOnStartup.IsEnabled = RoutedCommands.MonitorSubsystem.AutoEnable;

            // Seeds the value that RegValueChanged compares against, so the first registry
            // notification refreshes the label only if the state really changed.
            LastMonitorStatus = (int)RoutedCommands.MonitorSubsystem.State;
            // Paired with the removal in MonitorSettingsPageUnloaded, so the registry event does
            // not keep calling a page that has been unloaded.
            RoutedCommands.RegistryValueChangedEvent += RegValueChanged;
            var components = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
            IncludeNetworkEvents.IsChecked = (components & RennoLix.RTX64.Monitor.Subsystem.MonitorComponent.Network) != 0;
            // The handlers are attached only after the box's starting state is set, so loading the
            // page does not send a component command.
            IncludeNetworkEvents.Checked += IncludeNetworkEventsOnChecked;
            IncludeNetworkEvents.Unchecked += IncludeNetworkEventsOnUnchecked;

            NumberOfPreTriggerEvents.Text = RoutedCommands.MonitorSubsystem.GetPreTriggerEventsToSave(true).ToString();
            var maxEvents = RoutedCommands.MonitorSubsystem.GetMaxEventsInSession(true);
            // uint.MaxValue is the value meaning unlimited. In that case the text box shows a
            // fixed starting count instead, so switching to a limited count has a number to offer.
            if (maxEvents == uint.MaxValue)
            {
                MaxNumberofEventsTextBox.Text = @"20000";
            }
            else
            {
                MaxNumberofEventsTextBox.Text = maxEvents.ToString();
            }

            // The radio choice uses the same rule: uint.MaxValue selects UnlimitedEvents, and any
            // other value selects LimitedEvents.
            if (RoutedCommands.MonitorSubsystem.GetMaxEventsInSession(true) == uint.MaxValue)
            {
                UnlimitedEvents.IsChecked = true;
            }
            else
            {
                LimitedEvents.IsChecked = true;
            }

            // The status label is set right away. The enable pass is queued on the dispatcher, so
            // it runs after this handler finishes.
            UpdateMonitoringState();
            EnableDisableControls();
        }

        /// <summary>
        /// Clears only the Network bit and leaves every other component, Ethernet included, as it
        /// was. Example: a mask of Network|Ethernet becomes Ethernet alone.
        /// </summary>
        private static void IncludeNetworkEventsOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var components = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
            components &= ~(RennoLix.RTX64.Monitor.Subsystem.MonitorComponent.Network);
            RoutedCommands.ToggleMonitoringComponentCmd.Execute((int)components, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Sets Network and Ethernet together. Because the Unchecked handler clears only Network,
        /// Ethernet stays on after the box is cleared again.
        /// </summary>
        private static void IncludeNetworkEventsOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var components = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
            components |= RennoLix.RTX64.Monitor.Subsystem.MonitorComponent.Network;
            components |= RennoLix.RTX64.Monitor.Subsystem.MonitorComponent.Ethernet;
            RoutedCommands.ToggleMonitoringComponentCmd.Execute((int)components, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Raised through RoutedCommands when a registry value changes. It reads MonitorState under
        /// HKLM\SOFTWARE\RennoLix\RTX64, and any failure to read or convert it is treated as
        /// Disabled.
        /// </summary>
        private void RegValueChanged(object o, EventArgs e)
        {
            int currentMonitorStatus;
            try
            {
                currentMonitorStatus = Convert.ToInt32(RTX64Registry.ReadRegistry(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\RennoLix\RTX64", "MonitorState"));
            }
            catch (Exception)
            {
                currentMonitorStatus = (int)RennoLix.RTX64.Monitor.Subsystem.MonitorState.Disabled;
            }

            // Does nothing unless the state differs from the last one seen, so unrelated registry
            // changes do not refresh the label.
            if (LastMonitorStatus == currentMonitorStatus)
            {
                return;
            }

            LastMonitorStatus = currentMonitorStatus;
            // The label is refreshed from the subsystem's State, not from the registry value just
            // read; the registry value only decides whether a refresh happens.
            UpdateMonitoringState();
        }

        /// <summary>
        /// Labels the state in order of precedence. Started wins even though isEnableded is also
        /// true for it, so "Enabled" appears only for the Enabled state, then "Paused", and every
        /// other state shows "Disabled".
        /// </summary>
        private void UpdateMonitoringState()
        {
            var state = RoutedCommands.MonitorSubsystem.State;
            var isStarted = state == RennoLix.RTX64.Monitor.Subsystem.MonitorState.Started;
            var isPaused = state == RennoLix.RTX64.Monitor.Subsystem.MonitorState.Paused;
            var isEnableded = state == RennoLix.RTX64.Monitor.Subsystem.MonitorState.Started || state == RennoLix.RTX64.Monitor.Subsystem.MonitorState.Enabled;

            // On the UI thread the label is set directly. From any other thread Dispatcher.Invoke
            // blocks the caller until the UI thread has applied the change.
            if (MonitoringStatus.CheckAccess())
            {
                MonitoringStatus.Content = isStarted ? "Started" : (isEnableded ? "Enabled" : (isPaused ? "Paused" : "Disabled"));
                MonitoringStatus.InvalidateVisual();
            }
            else
            {
                MonitoringStatus.Dispatcher.Invoke(() =>
                {
                    MonitoringStatus.Content = isStarted ? "Started" : (isEnableded ? "Enabled" : (isPaused ? "Paused" : "Disabled"));
                    MonitoringStatus.InvalidateVisual();
                });
            }
        }

        /// <summary>
        /// Sets the leaf for one event kind to the given state, then recomputes its group header
        /// and the root check box. It does nothing while a bulk update or an error revert is under
        /// way.
        /// </summary>
        public void UpdateCheckBox(global::RennoLix.RTX64.Monitor.MF_EVENT_KIND evt, bool check)
        {
            if (_mainCheckBoxUpdating)
            {
                return;
            }

            if (_inexception)
            {
                return;
            }

            // Looks up the leaf check box for this event kind; if none exists in the tree, nothing
            // changes.
            var checkBox = MonitorEventsTreeView.Find(evt);
            if (checkBox == null)
            {
                return;
            }

            // The box is assigned only when its state differs. Each assignment raises Checked or
            // Unchecked, which runs TreeViewItemChecked for that box.
            if (checkBox.IsChecked != check)
            {
                checkBox.IsChecked = check;
            }

            // update the parent item
            var treeViewData = checkBox?.Tag as TreeViewData;
            if (treeViewData == null)
            {
                return;
            }

            // The leaf's Tag, set in TreeViewLoaded, names its group item, and both counts cover
            // that group's leaves. Example: a group of four with two checked gives totalCount 4
            // and count 2.
            var totalCount = treeViewData.Item.Items.Count;
            var count = treeViewData.Item.Items.OfType<CheckBox>().Count(itemCheckBox => itemCheckBox.IsChecked == true);

            // if no children than we are done
            if (totalCount <= 0)
            {
                return;
            }

            if (!(treeViewData.Item.Header is CheckBox header))
            {
                return;
            }

            // _setGroup is false while TreeViewGroupItemChecked sets a group's leaves one by one.
            // Skipping the header here leaves it at the state the user chose instead of flickering
            // through partial counts.
            if (!_setGroup)
            {
                return;
            }

            // Header rule: every leaf checked gives true, none gives false, anything else gives
            // null (mixed). With four leaves and two checked, the header becomes null.
            if (totalCount == count)
            {
                if (header.IsChecked != true)
                {
                    header.IsChecked = true;
                }
            }
            else
            {
                if (count == 0)
                {
                    if (header.IsChecked != false)
                    {
                        header.IsChecked = false;
                    }
                }
                else
                {
                    header.IsChecked = null;
                }
            }
            // Rolls the change up from the group header to the root check box.
            UpdateMainCheckBox();
        }

        /// <summary>
        /// Sends the command that turns monitoring of one event kind on or off when its leaf box
        /// changes. Both guards are checked synchronously before the await, so programmatic changes
        /// made under either flag never reach the command.
        /// </summary>
        private async void TreeViewItemChecked(object o, RoutedEventArgs args)
        {
            if (_mainCheckBoxUpdating)
            {
                return;
            }

            if (_inexception)
            {
                return;
            }

            // The handler returns to the code that raised Checked at this await. Task.Run then
            // posts the work back to the UI thread, so the command runs after the current event
            // has finished.
            await Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    // get the parent checkbox tag
                    if (!(o is CheckBox checkBox))
                    {
                        return;
                    }

                    if (!(checkBox.Tag is TreeViewData parent))
                    {
                        return;
                    }

                    // A box in the mixed state carries no on/off choice, so no command is sent.
                    if (checkBox.IsChecked == null)
                    {
                        return;
                    }

                    try
                    {
                        // The argument is "<event kind name>:true:<True|False>". Example: checking
                        // the timer-set leaf sends "MF_EVENT_KIND_TIMER_SET:true:True".
                        RoutedCommands.MonitorEnableEventCmd.Execute($"{parent.MonitorEventKind}:true:{checkBox.IsChecked.Value}", RoutedCommands.BoundWindow);
                    }
                    catch (Exception ex)
                    {
                        var str = checkBox.IsChecked.Value ? "on" : "off";
                        // While the box is set back to its old state, the flag makes the Checked
                        // or Unchecked event raised by that revert return at once, so it does not
                        // send a second command.
                        _inexception = true;
                        Error.DisplayException($"Error turning {str} monitoring for {checkBox.Content}!", ex);
                        checkBox.IsChecked = !checkBox.IsChecked;
                        _inexception = false;
                    }
                });
            });
        }

        /// <summary>
        /// Sends a new maximum folder size when the folder slider moves after the page has loaded.
        /// </summary>
        private void MonitorLogFolderSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsLoaded)
            {
                return;
            }

            if (!(sender is Slider slider))
            {
                return;
            }

            // Writing the rounded value raises ValueChanged again with a whole number of
            // megabytes. That nested call does the real work, and this outer call then finds the
            // subsystem already matches.
            slider.Value = Math.Round(e.NewValue, 0);

            // Skips the command when the subsystem already has this size. This also silences the
            // events raised when UpDateMonitorLogFolderSizeMax or UpDateMonitorFolderGUI copy the
            // subsystem's value into the slider.
            if (RoutedCommands.MonitorSubsystem.MaximumFolderSize == (uint)slider.Value)
            {
                return;
            }

            RoutedCommands.MonitorLogFolderSizeMaxCmd.Execute(slider.Value.ToString(), RoutedCommands.BoundWindow);

            // The folder budget must hold at least one session log. Example: a folder size of 500
            // MB with a session maximum of 800 MB shows the warning.
            bool invalidSessionSize = slider.Value < RoutedCommands.MonitorSubsystem.LogSizeMax;
            UpdateMaxLogSizeFreeSpaceWarningIcon(invalidSessionSize);
        }

        /// <summary>
        /// Mirrors MonitorLogFolderSliderValueChanged for the session log size, using the same
        /// rounding and skip-if-equal rules.
        /// </summary>
        private void MonitorLogSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsLoaded)
            {
                return;
            }

            if (!(sender is Slider slider))
            {
                return;
            }

            slider.Value = Math.Round(e.NewValue, 0);

            if (RoutedCommands.MonitorSubsystem.LogSizeMax == (uint)slider.Value)
            {
                return;
            }

            RoutedCommands.MonitorLogSizeMaxCmd.Execute(slider.Value.ToString(), RoutedCommands.BoundWindow);

            // Invalid when one session log would exceed the folder budget. Example: a session size
            // of 800 MB with a folder maximum of 500 MB shows the warning.
            bool invalidSessionsSize = slider.Value > RoutedCommands.MonitorSubsystem.MaximumFolderSize;
            UpdateMaxLogSizeFreeSpaceWarningIcon(invalidSessionsSize);
        }

        private void UpdateMaxLogSizeFreeSpaceWarningIcon(bool invalid)
        {
            // Hidden rather than Collapsed keeps the icon's layout space, and the tooltip is
            // cleared so a hidden icon carries no stale message.
            MaxLogSizeFreeSpaceWarningIcon.Visibility = invalid ? Visibility.Visible : Visibility.Hidden;
            MaxLogSizeFreeSpaceWarningIcon.ToolTip = invalid ? "Maximum session log size exceeds the maximum disk space allowed." : "";
        }

        /// <summary>
        /// Updates the maximum session monitoring size.
        /// </summary>
        public void UpDateMonitorLogSizeMax()
        {
            // Copies the subsystem's session size back into the slider on the UI thread, blocking
            // the caller until done. The slider's ValueChanged then finds the values equal and
            // sends nothing.
            MonitorLogSlider.Dispatcher.Invoke(() =>
            {
                MonitorLogSlider.Value = RoutedCommands.MonitorSubsystem.LogSizeMax;
                SessionsLabel.Content = PotentialSessionsAllowedText;
            });
        }

        /// <summary>
        /// Updates the maximum folder monitoring size.
        /// </summary>
        public void UpDateMonitorLogFolderSizeMax()
        {
            // Besides the folder slider, this refreshes both texts that depend on it; reading
            // DiskSpaceRemainingText also updates the free-space warning icon.
            MonitorLogSlider.Dispatcher.Invoke(() =>
            {
                MonitorLogFolderSlider.Value = RoutedCommands.MonitorSubsystem.MaximumFolderSize;
                FreeSpaceLabel.Content = DiskSpaceRemainingText;
                SessionsLabel.Content = PotentialSessionsAllowedText;
            });
        }

        private void MonitorTextboxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is FrameworkElement textbox))
            {
                return;
            }

            // Lets the shared utility reject keys that are not part of an integer before the
            // function-key check runs.
            RTX64WPFUtility.RtxUtil_PreviewKeyDownLimitKeyToIntegers(sender, e);

            // F1 through F10 push the text box value out before focus moves on, so pressing one of
            // those keys does not lose an unsaved entry.
            if (e.Key >= Key.F1 && e.Key <= Key.F10)
            {
                UpdateDataBinding(textbox);
                MainWindow.AdvanceFocus();
            }
        }

        /// <summary>
        /// Forces the text box to give up logical focus and take it back, which raises its
        /// LostFocus event and so runs the page's LostFocus handlers that send the typed value.
        /// </summary>
        private static void UpdateDataBinding(FrameworkElement sender)
        {
            if (sender == null)
            {
                return;
            }

            // get the parent
            var parent = sender.Parent as FrameworkElement;

            // now find a parent that is focusable
            while (parent?.Parent != null && !parent.Focusable)
            {
                parent = parent.Parent as FrameworkElement;
            }

            // set the focus to something in that scope
            // this will force the textbox to lose focus
            var scope = FocusManager.GetFocusScope(sender);
            // Moving logical focus within the same focus scope raises LostFocus on the text box;
            // the next call returns focus to it so the user stays in place.
            FocusManager.SetFocusedElement(scope, parent);

            // now set it back to the textbox
            FocusManager.SetFocusedElement(scope, sender);
        }


        /// <summary>
        /// Starts monitoring session.
        /// </summary>
        private void EnableTracingChecked(object sender, RoutedEventArgs e)
        {
            // Changes made before the page has loaded send no command.
            if (!IsLoaded)
            {
                return;
            }
            // Sends the enable command as the string "True", then sets the check box again so it
            // shows the enabled state after the command has run.
            RoutedCommands.MonitorEnableCmd.Execute("True", RoutedCommands.BoundWindow);
            if (sender is CheckBox)
            {
                ((CheckBox)sender).IsChecked = true;
            }
        }

        /// <summary>
        /// Stops monitoring session.
        /// </summary>
        private void EnableTracingUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }

            // Sends "False" to the enable command and sets the check box to match afterwards.
            RoutedCommands.MonitorEnableCmd.Execute("False", RoutedCommands.BoundWindow);
            if (sender is CheckBox)
            {
                ((CheckBox)sender).IsChecked = false;
            }
        }

        /// <summary>
        /// Element name of the 'Allow me to choose' radio button. Code compares
        /// LastRadioButtonSelected's name against it to tell the custom choice from the presets.
        /// </summary>
        private const string CustomEventCollection = "CustomEventCollection";

        /// <summary>
        /// Loads radio buttons with preset monitoring event sets.
        /// </summary>
        private void EventPresetsLoad(object sender, RoutedEventArgs e)
        {
            // One shared margin for every radio button in the list.
            var presetointStyle = new Thickness { Top = 5 };
            // Removes the existing radio buttons from the end, so reloading the page does not add
            // a second set.
            while (PresetRadios.Children.Count > 0)
            {
                PresetRadios.Children.RemoveAt(PresetRadios.Children.Count - 1);
            }

            // The presets are read from RTX64ControlPanelItems\MonitoringEventPresets.xml under
            // RoutedCommands.BasePath; XDocument.Load throws if the file is missing or is not
            // well-formed XML.
            var xmlPath = Path.Combine(RoutedCommands.BasePath, @"RTX64ControlPanelItems\", @"MonitoringEventPresets.xml");
            var xdoc = XDocument.Load(xmlPath);
            var customDetected = false;
            // Each Preset element needs a PresetName attribute and a FriendlyName child; if either
            // is missing, .Value is read from null and throws.
            foreach (var presetElement in xdoc.Descendants("Preset"))
            {
                var evtList = new List<global::RennoLix.RTX64.Monitor.MF_EVENT_KIND>();
                var name = presetElement.Attribute("PresetName").Value;
                var friendlyName = presetElement.Element("FriendlyName").Value;
                var isChecked = false;
                // customDetected turns true at the first preset that matches, so later presets
                // skip the comparison and stay unchecked.
                if (!customDetected)
                {
                    foreach (var monEventEl in presetElement.Descendants("Event"))
                    {
                        try
                        {
                            // Enum.TryParse reports a bad name through its return value instead of
                            // throwing.
                            Enum.TryParse((string)monEventEl, out global::RennoLix.RTX64.Monitor.MF_EVENT_KIND evt);
                            evtList.Add(evt);
                        }
                        catch (Exception exc)
                        {
                            Error.DisplaySetException("Parsing Montiroing event presets", exc);

                        }
                    }

                    // Both kinds are added to every preset before the comparison, so a preset
                    // matches only when the subsystem's list contains both of them.
                    evtList.Add(global::RennoLix.RTX64.Monitor.MF_EVENT_KIND.MF_EVENT_KIND_SUBSYSTEM_STOP);
                    evtList.Add(global::RennoLix.RTX64.Monitor.MF_EVENT_KIND.MF_EVENT_KIND_MONITOR);

                    var currentPresetEvents = evtList.ToArray();
                    // Array.Sort orders the kinds by their numeric values. The comparison below is
                    // positional, so it only matches if the subsystem returns its list in the same
                    // order; duplicate kinds also change the length and block a match.
                    Array.Sort(currentPresetEvents);
                    var monitorEvents = RoutedCommands.MonitorSubsystem.GetMonitorEvents(true);

                    if (currentPresetEvents.Length == monitorEvents.Length)
                    {
                        // The preset is marked only when the loop reaches the last index without a
                        // mismatch. Example: preset {A, B} plus the two added kinds gives four
                        // sorted entries, which must equal the subsystem's four entries one by
                        // one. The list is never empty, since two kinds are always added.
                        for (var i = 0; i < currentPresetEvents.Length; i++)
                        {
                            if (currentPresetEvents[i] != monitorEvents[i]) break;
                            if (i + 1 == currentPresetEvents.Length)
                            {
                                isChecked = true;
                                customDetected = true;
                            }
                        }
                    }
                }

                // The radio's Name is the preset's PresetName, which EventsToCollectRadioSelected
                // later sends as the command argument. WPF throws if it is not a valid element
                // name.
                var presetRadioBtn = new RadioButton
                {
                    Name = name,
                    GroupName = "MonitoringEventsPresets",
                    Content = friendlyName,
                    Margin = presetointStyle,
                    IsChecked = isChecked
                };
                // LastRadioButtonSelected starts at whichever button is checked, so the first
                // switch away from it can be recognised.
                if (isChecked)
                {
                    LastRadioButtonSelected = presetRadioBtn;
                }
                // Checked sends the preset; Unchecked records which button was left.
                presetRadioBtn.Checked += EventsToCollectRadioSelected;
                presetRadioBtn.Unchecked += PresetRadioUnChecked;
                PresetRadios.Children.Add(presetRadioBtn);
            }

            // add custom selection radio button
            var customRadio = new RadioButton
            {
                Name = CustomEventCollection,
                GroupName = "MonitoringEventsPresets",
                Content = "Allow me to choose",
                Margin = presetointStyle,
                IsChecked = !customDetected
            };
            // The custom button is checked only when no preset matched the subsystem's events. Its
            // Checked handler only unlocks the tree and sends no command.
            customRadio.Checked += CustomEventsToCollectRadioSelected;
            customRadio.Unchecked += PresetRadioUnChecked;
            PresetRadios.Children.Add(customRadio);
            if (!customDetected)
            {
                LastRadioButtonSelected = customRadio;
            }
        }

        /// <summary>
        /// The radio button selected before the current one. PresetRadioUnChecked sets it, and
        /// EventsToCollectRadioSelected and TreeViewLoaded read it to decide on the warning dialog
        /// and the tree lock.
        /// </summary>
        private RadioButton LastRadioButtonSelected;

        /// <summary>
        /// Applies a preset. Only events whose original source is a radio button count, and presets
        /// picked before the page has loaded send nothing.
        /// </summary>
        private void EventsToCollectRadioSelected(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is RadioButton))
            {
                return;
            }

            if (!IsLoaded)
            {
                return;
            }

            bool proceedwithswitching = true;

            // The dialog appears only when the setting allows it and the user is leaving 'Allow me
            // to choose', because the preset would replace a hand-picked event set.
            if (ShowCustomizedEventCollectionWarning)
            {
                // display a warning if the user wants to see 
                if (LastRadioButtonSelected?.Name == CustomEventCollection)
                {
                    var w = new Dialogs.PresetEventsAfterCustomDialogue();
                    w.Owner = RoutedCommands.BoundWindow;
                    w.ShowDialog();

                    // On cancel the previous radio is checked again and the preset is not sent.
                    if (w.DialogResult == false)
                    {
                        LastRadioButtonSelected.IsChecked = true;
                        proceedwithswitching = false;
                    }

                    // 'Don't ask again' is honoured whether or not the user went on with the
                    // switch.
                    if (w.DontAskAgain == true)
                    {
                        ShowCustomizedEventCollectionWarning = false;
                    }
                }
            }
            if (proceedwithswitching)
            {
                var rb = sender as RadioButton;
                // Sends the radio's Name, which is the preset's PresetName from the XML. The tree
                // is then locked, because a preset decides the events rather than individual
                // leaves.
                RoutedCommands.MonitorEnablePresetEventsCmd.Execute(rb.Name, RoutedCommands.BoundWindow);
                TreeViewRecursiveAction(false);
            }
        }

        /// <summary>
        /// Enables or disables every check box at three levels: the root header, each group header
        /// and each leaf. The foreach loops cast each item to a sortable type and throw
        /// InvalidCastException if the tree holds anything else.
        /// </summary>
        private void TreeViewRecursiveAction(bool Enable)
        {
            foreach (SortableTreeViewItem mainTreeViewItem in MonitorEventsTreeView.Items)
            {
                (mainTreeViewItem.Header as SortableCheckBox).IsEnabled = Enable;
                foreach (SortableTreeViewItem treeViewItem in mainTreeViewItem.Items)
                {
                    (treeViewItem.Header as SortableCheckBox).IsEnabled = Enable;
                    foreach (SortableCheckBox childTreeViewItem in treeViewItem.Items)
                    {
                        childTreeViewItem.IsEnabled = Enable;
                    }
                }
            }
        }

        /// <summary>
        /// Unlocks every check box in the tree so events can be picked one by one; no command is
        /// sent here.
        /// </summary>
        private void CustomEventsToCollectRadioSelected(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            TreeViewRecursiveAction(true);
        }

        /// <summary>
        /// In a WPF radio group, Unchecked on the old button is raised before Checked on the new
        /// one. So when EventsToCollectRadioSelected runs, LastRadioButtonSelected holds the button
        /// just left.
        /// </summary>
        private void PresetRadioUnChecked(object sender, RoutedEventArgs e)
        {
            var rb = e.OriginalSource as RadioButton;
            if (rb != null)
            {
                LastRadioButtonSelected = rb;
            }
        }


        /// <summary>
        /// Autostarts montoring session on system startup.
        /// </summary>
        private void AutostartSessionOnStartupChecked(object sender, RoutedEventArgs e)
        {
            // The command is skipped when autostart is already on, so reloading the box from the
            // subsystem does not send a repeat.
            if (!IsLoaded)
            {
                return;
            }
            if (RoutedCommands.MonitorSubsystem.AutoStart)
            {
                return;
            }
            RoutedCommands.MonitorAutoStartCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Stops autostarting monitoring session on system startup. Monitoring will still be enabled, however.
        /// </summary>
        private void AutostartSessionOnStartupUnChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Likewise skipped when autostart is already off.
            if (!RoutedCommands.MonitorSubsystem.AutoStart)
            {
                return;
            }
            RoutedCommands.MonitorAutoStartCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Option to log and stop once max session log size has been reached.
        /// </summary>
        private void StopTracingChecked(object sender, RoutedEventArgs e)
        {
            // Stopping when the session log is full is sent as log rotation "False";
            // ContinueTracingChecked sends "True".
            if (!IsLoaded)
            {
                return;
            }
            RoutedCommands.MonitorAutoRotateLogFilesCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Option to log and continue rotating log files if needed once max session log size has been reached.
        /// </summary>
        private void ContinueTracingChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            RoutedCommands.MonitorAutoRotateLogFilesCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Signature of ChangeFolderBrowserBoxTitle, so that BrowseClick can queue it with
        /// Dispatcher.BeginInvoke.
        /// </summary>
        public delegate void ChangeTitleDelegate(string title);

        /// <summary>
        /// Populates the Monitoring Settigs treeview
        /// </summary>
        public void TreeViewLoaded(object sender, RoutedEventArgs e)
        {
            // Rebuilds the event tree from scratch and sets every box from the subsystem's enabled
            // events. The code changing a box's state runs before that box's handlers are
            // attached, so building the tree sends no commands.
            if (!(sender is TreeView monitorEventsTreeView))
            {
                return;
            }

            // Clears the old tree first; UpdateTreeView calls this method again to reload it.
            MonitorEventsTreeView.Items.Clear();

            // create the checkboxes
            var treeViewItems = new[]
            {
                new SortableTreeViewItem()
                {
                    // The root header is two-state for user clicks, and code sets it to null to
                    // show a mixed state.
                    Header = new SortableCheckBox()
                    {
                        Content = "Monitoring Events",
                        IsThreeState = false,
                    },
                    Cursor = Cursors.Hand,
                    IsExpanded = true,
                    ItemsSource = new[]
                    {
                        new SortableTreeViewItem
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Critical Sections",
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    // Leaf Tags start as bare MF_EVENT_KIND values. The loop below
                                    // reads each one, then replaces it with a TreeViewData that
                                    // links the leaf to its group.
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_ENTER
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_ACQUIRE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_TRY_ACQUIRE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_LEAVE
                                }
                            }
                        },
                        new SortableTreeViewItem
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Custom Events",
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM
                                },
                            }
                        },
                        new SortableTreeViewItem
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Dynamic Linked Libraries",
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MODULE_LOAD
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MODULE_UNLOAD
                                },

                            }
                        },
                        new SortableTreeViewItem
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Events",
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_PULSE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_RESET
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_SET
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_UNTRIGGER
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_GLOBAL_PULSE
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Exceptions"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRT_EXCEPTION
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_STRUCTURED_EXCEPTION
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMEOUT
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Fast Semaphores"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_ACQUIRE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_ATTEMPT
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_INIT
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "General Object Events"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_DELETE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_IDENTIFY
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_OPEN
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_HANDLE_CLOSE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_DUPLICATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_REOPEN
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "General System Events"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_RT_EXIT
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_RT_SYNC
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SUBSYSTEM_INITIALIZE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_EXIT
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_USERNAME
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Heaps"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_HEAP_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_HEAP_DESTROY
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Interrupts"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_ATTACH_ISR
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_ATTACH_ISR_THREAD
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_CONNECT
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_DETACH
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_DISCONNECT
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Memory"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_ALLOC
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_ALLOC_DMA
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_ALLOC_IO_PORT
                                },
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_ALLOC_PARTITION
                                },
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_ALLOC_MTB
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_DELETE
                                },
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_DESTROY_PARTITION
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_FREE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_FREE_MTB
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_FREE_PARTITION
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_REALLOC_PARTITION
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_SHM_ALLOC
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEM_SHM_FREE
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Mutexes"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_LOCK
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_TRY_LOCK
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_RELEASE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_UNLOCK_ALL
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Real-time Processes"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_GET_ID
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_KILL
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_OPEN
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Real-time Threads"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_ENTER
                                },
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CHANGE_PERIOD
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CURRENT_TIME
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_EXIT
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_DELAY_UNTIL
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_DELAY_CYCLICALLY_UNTIL
                                },
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_MIGRATE_TO_REMOTE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_RESUME
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SLEEP
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SLEEP_UNTIL
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SET_PERIOD
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SUSPEND
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_YIELD
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_RAISE_EXCEPTION
                                },
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Semaphores"
                            },
                            ItemsSource = new []
                            {
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_ACQUIRE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_RELEASE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_SET_RAW_PROPERTIES
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_TRY_ACQUIRE
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Shared Memory"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_OPEN
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_CLOSE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_MAP
                                },
                            }

                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Shutdown Handlers"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_HANDLER_DESTROY
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_HANDLER_CREATE
                                }
                            }
                        },
                        new SortableTreeViewItem()
                        {
                            Header = new SortableCheckBox()
                            {
                                Content = "Timers"
                            },
                            ItemsSource = new[]
                            {
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_SET
                                },
                                new SortableCheckBox
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CANCEL
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_EXPIRATION
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CREATE
                                },
                                new SortableCheckBox()
                                {
                                    Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CLOCK_GET_TIME
                                },
                            }
                        }
                    }
                }
            };

            // Sort 
            Array.Sort(treeViewItems);

            // The enabled event kinds; each leaf is checked exactly when its kind is in this list.
            var monitorEvents = RoutedCommands.MonitorSubsystem.GetMonitorEvents(true);
            // Totals across all groups, used later to set the root header.
            var enabledChildCount = 0;
            var disablesChildCount = 0;

            // Set events & name etc
            foreach (var treeViewItem in treeViewItems)
            {
                monitorEventsTreeView.Items.Add(treeViewItem);
                // The root's groups are reached through the ItemsSource array they were built
                // with.
                if (treeViewItem.ItemsSource is IEnumerable<SortableTreeViewItem> children)
                {
                    foreach (var child in children)
                    {
                        // Groups with no leaves are skipped, so they get no key handler, header
                        // state or header handlers.
                        var count = child.Items.Count;
                        if (count <= 0)
                        {
                            continue;
                        }

                        // Keyboard navigation and checking inside a group is handled by
                        // TreeViewItemOnPreviewKeyDown.
                        child.PreviewKeyDown += TreeViewItemOnPreviewKeyDown;

                        // Get the number of enabled children in this tree             
                        var enabledCount = 0;
                        var disabledCount = 0;
                        var childItems = child.Items.OfType<CheckBox>();
                        foreach (var checkBox in childItems)
                        {
                            // The Tag must be read as a kind before it is replaced below; running
                            // this twice over the same boxes would fail the cast.
                            var mfEventKind = (MF_EVENT_KIND)checkBox.Tag;
                            checkBox.Content = MonitorEvent.GetEventTypeString((uint)mfEventKind);
                            checkBox.IsChecked = monitorEvents.Contains(mfEventKind);
                            checkBox.IsThreeState = false;
                            checkBox.Cursor = Cursors.Hand;
                            // From here on the Tag is a TreeViewData, which UpdateCheckBox and
                            // TreeViewItemChecked rely on.
                            checkBox.Tag = new TreeViewData(child, (MF_EVENT_KIND)checkBox.Tag);
                            if (checkBox.IsChecked == true)
                            {
                                enabledCount++;
                            }
                            else
                            {
                                disabledCount++;
                            }
                            // The same handler serves both directions and sends the box's new
                            // state.
                            checkBox.Checked += TreeViewItemChecked;
                            checkBox.Unchecked += TreeViewItemChecked;
                        }

                        if (child.Header is CheckBox childHeader)
                        {
                            childHeader.IsThreeState = false;
                            childHeader.Cursor = Cursors.Hand;
                            // The header's Tag is its group item, which TreeViewGroupItemChecked
                            // uses to reach the leaves.
                            childHeader.Tag = child;
                            enabledChildCount += enabledCount;
                            disablesChildCount += disabledCount;
                            // Same rule as in UpdateCheckBox. Example: a group of five with five
                            // checked gives true, with none gives false, and with three gives
                            // null.
                            if (count == enabledCount)
                            {
                                childHeader.IsChecked = true;
                            }
                            else if (enabledCount == 0)
                            {
                                childHeader.IsChecked = false;
                            }
                            else
                            {
                                childHeader.IsChecked = null;
                            }
                            childHeader.Checked += TreeViewGroupItemChecked;
                            childHeader.Unchecked += TreeViewGroupItemChecked;
                        }
                    }
                }
                // Sorts each group's leaves by their displayed event text, set in the loop above.
                foreach (SortableTreeViewItem child in treeViewItem.Items)
                {
                    if (child.ItemsSource is IEnumerable<SortableCheckBox> items)
                    {
                        child.ItemsSource = items.OrderBy(i => i.Content);
                    }
                }
                // Set the parent Header.
                if (treeViewItem.Header is CheckBox header)
                {
                    // The root is checked when no leaf anywhere is off, cleared when none is on,
                    // and mixed otherwise.
                    if (disablesChildCount == 0)
                    {
                        header.IsChecked = true;
                    }
                    else if (enabledChildCount == 0)
                    {
                        header.IsChecked = false;
                    }
                    else
                    {
                        header.IsChecked = null;
                    }
                    // The root header's handlers turn all events on or off with one command.
                    header.Checked += ContainerHheaderCheckBoxOnChecked;
                    header.Unchecked += ContainerHheaderCheckBoxOnUnchecked;
                }
            }

            // Locks or unlocks the tree from the radio choice, so EventPresetsLoad must have run
            // first. If no radio has been recorded yet, the tree is locked.
            if (LastRadioButtonSelected?.Name == CustomEventCollection)
            {
                TreeViewRecursiveAction(true);
            }
            else
            {
                TreeViewRecursiveAction(false);
            }
        }

        /// <summary>
        /// Sends the enable-all command with "false". It changes no check boxes itself;
        /// UpdateMainCheckBox(bool) is what moves every box to one state.
        /// </summary>
        private static void ContainerHheaderCheckBoxOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            RoutedCommands.MonitorEnableAllEventsCmd.Execute("false", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Sends the enable-all command with "true", again without touching the check boxes.
        /// </summary>
        private static void ContainerHheaderCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            RoutedCommands.MonitorEnableAllEventsCmd.Execute("true", RoutedCommands.BoundWindow);
        }


        /// <summary>
        /// False while a group header is setting its own leaves, so UpdateCheckBox leaves that
        /// header alone. Static, so shared by every instance.
        /// </summary>
        private static bool _setGroup = true;
        /// <summary>
        /// True while UpdateMainCheckBox(bool) sets every box. Leaf and group handlers then send
        /// nothing, and the root roll-up is skipped.
        /// </summary>
        private static bool _mainCheckBoxUpdating = false;

        /// <summary>
        /// Propagates a group header click to its leaves. Each leaf that changes runs
        /// TreeViewItemChecked, so one command is sent per changed event.
        /// </summary>
        private async void TreeViewGroupItemChecked(object o, RoutedEventArgs args)
        {
            if (_mainCheckBoxUpdating)
            {
                return;
            }

            // As in TreeViewItemChecked, the handler returns at this await and the work runs later
            // on the UI thread.
            await Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    // get the parent checkbox tag
                    var header = o as CheckBox;
                    // The header's Tag was set to its group item in TreeViewLoaded; a header
                    // without it is ignored.
                    if (!(header?.Tag is TreeViewItem streeViewItem))
                    {
                        return;
                    }

                    // Stops UpdateCheckBox from recomputing this header while its leaves change.
                    _setGroup = false;

                    // True checks only the unchecked leaves and anything else clears only the
                    // checked ones, so leaves already in the target state raise no event. The
                    // header is not three-state, so a click gives only true or false.
                    if (header.IsChecked == true)
                    {
                        var availableToCheck = streeViewItem.Items.OfType<CheckBox>().Where(checkBox => checkBox.IsChecked != true);
                        foreach (var checkBox in availableToCheck)
                        {
                            checkBox.IsChecked = true;
                        }
                    }
                    else 
                    {
                        // for a false setting disable everything in this group
                        var availableToGrayout = streeViewItem.Items.OfType<CheckBox>().Where(checkBox => checkBox.IsChecked == true);
                        foreach (var checkBox in availableToGrayout)
                        {
                            checkBox.IsChecked = false;
                        }
                    }
                    // With the flag restored, the root header is recomputed once from the final
                    // group states.
                    _setGroup = true;
                    UpdateMainCheckBox();
                });
            });
        }

        /// <summary>
        /// Reloads the tree view.
        /// </summary>
        public void UpdateTreeView()
        {
            var treeView = MonitorEventsTreeView;
            // Passes the tree itself as sender, because TreeViewLoaded ignores any sender that is
            // not a TreeView.
            TreeViewLoaded(treeView, null);
        }

        /// <summary>
        /// Updates all checkboxes based on a state
        /// </summary>
        /// <param name="check"></param>
        public void UpdateMainCheckBox(bool check)
        {
            // Runs synchronously on the UI thread, so it can be called from any thread and returns
            // once every box is set.
            Dispatcher.Invoke(() =>
            {
                // Raised before any box changes, so the Checked and Unchecked events fired below
                // send no per-event or per-group commands.
                _mainCheckBoxUpdating = true;
                // The root item is taken to be the tree's first entry.
                if (!(MonitorEventsTreeView.Items[0] is SortableTreeViewItem mainTreeViewItem))
                {
                    return;
                }

                foreach (SortableTreeViewItem grouping in mainTreeViewItem.Items)
                {
                    if (grouping.Header is SortableCheckBox headerCheckbox)
                    {
                        if (headerCheckbox.IsChecked != check)
                        {
                            headerCheckbox.IsChecked = check;
                            headerCheckbox.InvalidateVisual();
                        }
                    }

                    foreach (SortableCheckBox checkbox in grouping.Items)
                    {
                        if (checkbox != null)
                        {
                            if (checkbox.IsChecked != check)
                            {
                                checkbox.IsChecked = check;
                                checkbox.InvalidateVisual();
                            }
                        }
                    }
                }

                // The root is set last, after every group and leaf already shows the target state.
                if (mainTreeViewItem.Header is CheckBox mainHeaderCheckbox)
                {
                    if (mainHeaderCheckbox.IsChecked != check)
                    {
                        mainHeaderCheckbox.IsChecked = check;
                        mainHeaderCheckbox.InvalidateVisual();
                    }
                }
                _mainCheckBoxUpdating = false;
            });
        }

        /// <summary>
        /// Updates the 'parent' checkbox in a tree view grouping acting as a header.
        /// The parent updates based on number of checked child checkboxes inside the group.
        /// Updates main tree view checkbox by calling UpdateMainCheckBox().
        /// </summary>
        public void UpdateMainCheckBox()
        {
            // if main checkbox updating then get out 
            if (_mainCheckBoxUpdating)
            {
                return;
            }

            // Recomputes only the root from the group headers; the leaves and group headers are
            // left as they are.
            if (!(MonitorEventsTreeView.Items[0] is SortableTreeViewItem mainTree))
            {
                return;
            }

            var enabledCount = 0;
            var disabledCount = 0;

            var mainTreeExpander = mainTree.Header as CheckBox;
            foreach (TreeViewItem groupItems in mainTree.Items)
            {
                if (!(groupItems.Header is CheckBox groupExpander))
                {
                    continue;
                }

                // One mixed group makes the root mixed, and the rest of the groups need not be
                // looked at.
                if (groupExpander.IsChecked == null)
                {
                    if (mainTreeExpander != null) mainTreeExpander.IsChecked = null;
                    return;
                }

                if (groupExpander.IsChecked == true)
                    enabledCount++;
                else
                    disabledCount++;
            }

            // All enabled
            if (disabledCount == 0)
            {
                // Setting the root to true or false raises its Checked or Unchecked event and so
                // runs the enable-all handlers; setting it to null raises neither. Example: three
                // groups all true gives true, all false gives false, and two true with one false
                // gives null.
                if (mainTreeExpander != null) mainTreeExpander.IsChecked = true;
            }
            else if (enabledCount == 0) // all disabled
            {
                if (mainTreeExpander != null) mainTreeExpander.IsChecked = false;
            }
            else
            {
                if (mainTreeExpander != null) mainTreeExpander.IsChecked = null;
            }
        }

        #region INPC

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked a the property changes.
        /// </summary>
        /// <param name="name">The name of the property that changed.</param>
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // CallerMemberName fills in the calling property's name when none is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Handles keyboard navigation in a tree view group.
        /// Moves the focus to the next or previous item and checks or unchecks items.
        /// </summary>
        private static void TreeViewItemOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // Runs only for a group item whose logical parent is a TreeView; for any other item
            // the key passes through untouched.
            if (!(sender is TreeViewItem treeViewItem))
            {
                return;
            }
            if (!(treeViewItem.Parent is TreeView treeView))
            {
                return;
            }

            var nextCheckboxFocus = false;
            switch (keyEventArgs.Key)
            {
                // Expand or children to the check-box above it
                case Key.Up:
                    // Expand to last child of an expanded group
                    if (treeViewItem.IsExpanded)
                    {
                        // Walks the group's leaves from the bottom. Once the focused leaf is
                        // found, the next one visited, which is the leaf above it, gets the focus.
                        for (var i = (treeViewItem.Items.Count - 1); i >= 0; i--)
                        {
                            if (!(treeViewItem.Items[i] is CheckBox checkBox))
                            {
                                continue;
                            }
                            if (nextCheckboxFocus)
                            {
                                checkBox.Focus();
                                checkBox.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }

                            if (checkBox.IsFocused)
                            {
                                nextCheckboxFocus = true;
                            }
                        }
                        // The focused leaf was the group's first, so focus moves up to the group
                        // item itself.
                        if (nextCheckboxFocus)
                        {
                            treeViewItem.Focus();
                            return;
                        }
                    }

                    // Go to the parent above it
                    for (var i = (treeView.Items.Count - 1); i >= 0; i--)
                    {
                        if (!(treeView.Items[i] is TreeViewItem item))
                        {
                            continue;
                        }
                        if (nextCheckboxFocus)
                        {
                            // The entry above this group is selected, and if it is expanded its
                            // last leaf also gets the focus.
                            item.IsSelected = true;
                            keyEventArgs.Handled = true;

                            if (item.IsExpanded)
                            {
                                if (!(item.Items[item.Items.Count - 1] is CheckBox checkBox))
                                {
                                    continue;
                                }
                                checkBox.Focus();
                                checkBox.InvalidateVisual();
                            }
                            return;
                        }

                        if (item.Equals(treeViewItem))
                        {
                            nextCheckboxFocus = true;
                        }
                    }

                    // Go back to the last parent if necessary
                    if (!(treeView.Items[0] is TreeViewItem headTreeViewItemUp))
                    {
                        break;
                    }
                    // Reached when no entry lies above this group, so the first entry is selected.
                    headTreeViewItemUp.IsSelected = true;
                    keyEventArgs.Handled = true;
                    break;

                // move children to the check-box below it
                case Key.Tab:
                case Key.Down:
                    // Expand to first child of an expanded group
                    if (treeViewItem.IsExpanded)
                    {
                        // Down or Tab from a leaf moves focus to the leaf below it. This cast
                        // throws if a group holds anything other than check boxes.
                        foreach (CheckBox item in treeViewItem.Items)
                        {
                            if (nextCheckboxFocus)
                            {
                                item.Focus();
                                item.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }

                            if (item.IsFocused)
                            {
                                nextCheckboxFocus = true;
                            }
                        }

                        // No leaf had focus, so the group item itself was focused and the first
                        // leaf gets the focus.
                        if (!nextCheckboxFocus)
                        {
                            if (!(treeViewItem.Items[0] is CheckBox checkBox))
                            {
                                return;
                            }
                            checkBox.Focus();
                            checkBox.InvalidateVisual();
                            keyEventArgs.Handled = true;
                            return;
                        }
                        // The last leaf had focus, so the flag is reset and the search moves on to
                        // the group below.
                        nextCheckboxFocus = false;
                    }

                    // Go to the parent below it
                    foreach (TreeViewItem item in treeView.Items)
                    {
                        // Selects the entry after this group.
                        if (nextCheckboxFocus)
                        {
                            item.IsSelected = true;
                            keyEventArgs.Handled = true;
                            return;
                        }

                        if (item.Equals(treeViewItem))
                        {
                            nextCheckboxFocus = true;
                        }
                    }

                    // Go back to the first parent if necessary
                    if (!(treeView.Items[0] is TreeViewItem headTreeViewItem))
                    {
                        break;
                    }
                    // Below the last entry, selection wraps to the first one.
                    headTreeViewItem.IsSelected = true;
                    keyEventArgs.Handled = true;
                    break;

                // Check or uncheck child or parents
                case Key.Return:
                case Key.Space:
                    {
                        // Check or Uncheck a group member
                        foreach (var item in treeViewItem.Items.Cast<CheckBox>().Where(checkboxItem => checkboxItem.IsFocused))
                        {
                            // Space or Return toggles the focused leaf; its Checked or Unchecked
                            // handler sends the command.
                            item.IsChecked = !item.IsChecked;
                            keyEventArgs.Handled = true;
                            return;
                        }

                        // Get the state of the header
                        var header = treeViewItem.Header as CheckBox;
                        if (header == null)
                        {
                            return;
                        }
                        // With no leaf focused, the whole group flips from its header state: a
                        // mixed or cleared header checks every leaf, and a checked header clears
                        // them all. Each changed leaf sends its own command.
                        var check = header.IsChecked == null || !header.IsChecked.Value;

                        // Check or Uncheck the group
                        foreach (CheckBox item in treeViewItem.Items)
                        {
                            item.IsChecked = check;
                        }

                        keyEventArgs.Handled = true;
                        break;
                    }

                // move check-box right to expand it
                case Key.Right:
                    // Right only expands a collapsed group; on an expanded group the key is left
                    // unhandled.
                    if (!treeViewItem.IsExpanded)
                    {
                        treeViewItem.IsExpanded = true;
                        keyEventArgs.Handled = true;
                    }

                    break;
            }
        }



        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            // BeginInvoke queues the rename instead of running it now. It cannot run until the
            // dispatcher next processes its queue, by which time this method has gone on to open
            // the dialog the rename is aimed at.
            var titleDelegate = new ChangeTitleDelegate(ChangeFolderBrowserBoxTitle);
            Dispatcher.BeginInvoke(titleDelegate, new object[] { RoutedCommands.BoundWindow.Title });
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = true;
                dlg.SelectedPath = LogFileFolder.Text;
                dlg.Description = "Select the root location for RTX64 monitoring session logs. Session logs can only be created on local drives.";
                // Wraps the bound window's Win32 handle so the Windows Forms dialog can use that
                // WPF window as its owner.
                System.Windows.Forms.IWin32Window win = new WindowWrapper(new System.Windows.Interop.WindowInteropHelper(RoutedCommands.BoundWindow).Handle);
                RoutedCommands.BoundWindow.Focus();
                if (dlg.ShowDialog(win) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Nothing changes if the user cancels; a chosen folder goes through the same path
                // as a typed one.
                SetMontoringFolder(dlg.SelectedPath);
            }
        }

        private void SetMontoringFolder(string path)
        {
            // The paths are compared ignoring case, so "C:\Logs" and "c:\logs" count as the same
            // folder. A real change sends the command; otherwise the page is simply refreshed from
            // the stored folder, which also puts the stored text back in the box.
            if (string.Compare(path, RoutedCommands.MonitorSubsystem.LogFolder, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                RoutedCommands.MonitorLogFolderCmd.Execute(path, RoutedCommands.BoundWindow);
            }
            else
            {
                UpDateMonitorFolderGUI();
            }
            InvalidateVisual();
        }

        public void UpDateMonitorFolderGUI()
        {
            // Shows the folder the subsystem holds, which can differ from what was typed if the
            // command did not store it.
            LogFileFolder.Text = RoutedCommands.MonitorSubsystem.LogFolder;

            try
            {
                // The free space is worked out in fractional megabytes, for example 10,737,418,240
                // bytes gives 10240. freeDiskSpace keeps it truncated to a whole number, and the
                // slider maximums use it rounded. Any exception, such as one from an invalid path,
                // is shown to the user instead of being thrown.
                var drive = new DirectoryInfo(LogFileFolder.Text);
                var freespace = DriveInfo.GetDrives()
                    .Where(i => i.Name == drive.Root.Name)
                    .Select(i => (System.Convert.ToDouble(i.TotalFreeSpace) / (1024.0 * 1024.0)))
                    .FirstOrDefault();
                freeDiskSpace = (long)freespace;

                MonitorLogSlider.Maximum = Math.Round(freespace, 0);
                // Each Value is set after its Maximum, so it is coerced against the new drive's
                // free space. Only the free-space label is refreshed here; the sessions label is
                // left as it was.
                MonitorLogSlider.Value = RoutedCommands.MonitorSubsystem.LogSizeMax;
                MonitorLogSlider.TickFrequency = freespace / 10.0;
                MonitorLogSlider.SmallChange = MonitorLogSlider.TickFrequency;
                MonitorLogSlider.LargeChange = MonitorLogSlider.TickFrequency;

                MonitorLogFolderSlider.Maximum = Math.Round(freespace, 0);
                MonitorLogFolderSlider.Value = RoutedCommands.MonitorSubsystem.MaximumFolderSize;
                MonitorLogFolderSlider.TickFrequency = freespace / 10.0;
                MonitorLogFolderSlider.SmallChange = MonitorLogFolderSlider.TickFrequency;
                MonitorLogFolderSlider.LargeChange = MonitorLogFolderSlider.TickFrequency;
                FreeSpaceLabel.Content = DiskSpaceRemainingText;
            }
            catch (Exception exception)
            {
                Error.DisplayException("Error setting Monitoring folder!", exception);
            }
        }

        private static void ChangeFolderBrowserBoxTitle(string title)
        {
            var titleChanged = false;

            var mainWindowTitle = RoutedCommands.BoundWindow.Title;
            // The timer callback runs on a thread-pool thread every 500 ms. It renames every
            // window of this process whose title is not empty and differs from the main window's
            // title, giving it the passed title. Exceptions inside it are swallowed.
            var timerCallback = new TimerCallback((a) =>
            {
                var windowTitle = new StringBuilder(1024);
                try
                {
                    // LINQ runs lazily, so the shared StringBuilder holds each handle's title at
                    // the moment Where tests it.
                    var list = EnumerateProcessWindowHandles(Process.GetCurrentProcess().Id)
                        .Select(handle => new { handle, len = NativeMethods.GetWindowText(handle, windowTitle, windowTitle.Capacity) })
                        .Where(e => e.len > 0 && string.Compare(windowTitle.ToString(), mainWindowTitle,
                                        StringComparison.CurrentCultureIgnoreCase) != 0)
                        .Select(i => i.handle);

                    foreach (var handle in list)
                    {
                        // Change the specific window, not the main window
                        NativeMethods.SetWindowText(handle, title);
                        titleChanged = true;
                    }
                }
                catch (Exception)
                {
                }
            });

            Timer timer = null;

            try
            {
                var now = DateTime.Now;
                // The first tick comes after 500 ms and then every 500 ms until the timer is
                // disposed.
                timer = new Timer(timerCallback, null, 500, 500);
                // loop until window title changes or 5 seconds passes
                while (!titleChanged && (DateTime.Now - now).TotalSeconds < 5)
                {
                    // Keeps pumping messages on this thread for up to five seconds, or until a
                    // rename has happened; the finally block then stops the timer.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                timer?.Dispose();
            }
        }

        public static DriveType GetPathDriveType(string path)
        {
            // A path starting with two backslashes is a UNC path and is reported as a network
            // drive without searching the local drives.
            if (path.StartsWith(@"\\"))
            {
                return DriveType.Network;
            }
            // Returns the type of the first drive whose root name starts the path, ignoring case;
            // for example "d:\logs" matches "D:\". Unknown is returned when no drive matches.
            var drive = DriveInfo.GetDrives()
                .FirstOrDefault(i => path.StartsWith(i.Name, StringComparison.OrdinalIgnoreCase));
            return drive?.DriveType ?? DriveType.Unknown;
        }

        private void MonitorSettingsPageUnloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the subscription made on load, so registry events stop reaching this page.
            RoutedCommands.RegistryValueChangedEvent -= RegValueChanged;
        }

        private static IEnumerable<IntPtr> EnumerateProcessWindowHandles(int processId)
        {
            // Gathers handles from EnumThreadWindows over every thread of the process. The
            // callback returns true so enumeration continues through every window.
            var handles = new List<IntPtr>();
            var threads = Process.GetProcessById(processId).Threads;
            foreach (ProcessThread thread in threads)
            {
                NativeMethods.EnumThreadWindows(thread.Id, (hWnd, lParam) =>
                {
                    handles.Add(hWnd);
                    return true;
                }, IntPtr.Zero);
            }
            return handles;
        }

        private void OpenMonitorUIMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts the separate monitor application through the shell-launch command.
            RoutedCommands.LaunchShellCmd.Execute("RTX64Monitor.exe", RoutedCommands.BoundWindow);
        }

        private void LogFileFolder_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Return applies the typed folder at once and then moves focus on.
            if (e.Key == Key.Return)
            {
                SetMontoringFolder(LogFileFolder.Text);
                MainWindow.AdvanceFocus();
            }
        }

        private void LogFileFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box applies the typed folder; SetMontoringFolder skips the command when
            // it matches the stored one.
            SetMontoringFolder(LogFileFolder.Text);
        }
        private void NavigateToMemoryMouseDown(object sender, RoutedEventArgs e)
        {
            RoutedCommands.NavigateToPageCmd.Execute("MemoryBehavior", RoutedCommands.BoundWindow);
        }

        private void NumberOfPreTriggerEvents_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Sends the raw box text; this page does no check on it beyond the key filter.
            RoutedCommands.MonitorNumberOfPreTriggerEventsCmd.Execute(NumberOfPreTriggerEvents.Text, RoutedCommands.BoundWindow);
        }

        private void MaxNumberofEventsTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            try
            {
                // Convert.ToUInt32 throws on text that is not a number and on values above
                // uint.MaxValue. uint.MaxValue itself is rejected because it is the value meaning
                // unlimited.
                if (Convert.ToUInt32(MaxNumberofEventsTextBox.Text) == uint.MaxValue)
                {
                    throw new Exception($"Value cannot be {uint.MaxValue} or higher");
                }
            }
            catch (Exception exc)
            {
                Error.DisplayException("Error setting the maximum number of events.", exc);
                // After an error the box gets the subsystem's current value back.
                MaxNumberofEventsTextBox.Text = RoutedCommands.MonitorSubsystem.GetMaxEventsInSession(true).ToString();
                return;
            }
            RoutedCommands.MonitorMaxNumberOfEventsCmd.Execute(MaxNumberofEventsTextBox.Text, RoutedCommands.BoundWindow);
        }

        private void UnlimitedEvents_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Sends uint.MaxValue as text, the same value that page load reads as unlimited.
            RoutedCommands.MonitorMaxNumberOfEventsCmd.Execute(uint.MaxValue.ToString(), RoutedCommands.BoundWindow);
        }

        private void LimitedEvents_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            try
            {
                var maxEvents = Convert.ToUInt32(MaxNumberofEventsTextBox.Text);
                var pretriggers = Convert.ToUInt32(NumberOfPreTriggerEvents.Text);

                // A maximum below the pre-trigger count is refused. Example: a maximum of 100 with
                // 500 pre-trigger events shows the error and switches back to Unlimited, whose
                // Checked handler then sends the unlimited value.
                if (maxEvents < pretriggers)
                {
                    // this results in a situation where the log file will never be able to be scanned
                    Error.DisplayError(
                        "Error setting the maximum number of collected events.\nThe number of events cannot be lower than the number of pretrigger events.");
                    UnlimitedEvents.IsChecked = true;
                    return;
                }
                RoutedCommands.MonitorMaxNumberOfEventsCmd.Execute(MaxNumberofEventsTextBox.Text, RoutedCommands.BoundWindow);
            }
            catch (Exception exc)
            {
                Error.DisplayException("Error switching to a limited number of collected events.", exc);
            }
        }

        private void RestrictIllegalPathChars_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Filtering of path characters is left to the shared utility.
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitTextforPath(sender, e);
        }

        /// <summary>
        /// A check box that sorts by its content.
        /// </summary>
        internal sealed class SortableCheckBox : CheckBox, IComparable<CheckBox>, IComparable
        {
            public int CompareTo(CheckBox other)
            {
                // Orders check boxes by their displayed content, ignoring case under the current
                // culture.
                return string.Compare(Content.ToString(), other.Content.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }

            public int CompareTo(object other)
            {
                if (other is CheckBox checkBox)
                {
                    return CompareTo(checkBox);
                }
                // Anything that is not a check box sorts after this one.
                return 1;
            }
        }

        /// <summary>
        /// A tree view item that sorts by its check box header.
        /// </summary>
        internal sealed class SortableTreeViewItem : TreeViewItem, IComparable<SortableTreeViewItem>, IComparable
        {
            public int CompareTo(SortableTreeViewItem other)
            {
                // Items whose headers are not sortable check boxes compare as equal; otherwise
                // items sort by header text.
                if (!(Header is SortableCheckBox header) || !(other.Header is SortableCheckBox otherHeader))
                {
                    return 0;
                }
                return header.CompareTo((CheckBox)otherHeader);
            }

            public int CompareTo(object other)
            {
                if (other is SortableTreeViewItem item)
                {
                    return CompareTo(item);
                }
                // Anything that is not a sortable tree view item sorts after this one.
                return 1;
            }
        }

        /// <summary>
        /// Links an event check box to its group and monitoring event.
        /// </summary>
        public sealed class TreeViewData
        {
            /// <summary>
            /// The group item that holds this leaf; UpdateCheckBox counts its siblings through it,
            /// and MonitorEventKind supplies the kind name for TreeViewItemChecked's command.
            /// </summary>
            public TreeViewItem Item { get; private set; }

            public MF_EVENT_KIND MonitorEventKind { get; private set; }

            public TreeViewData(TreeViewItem item, MF_EVENT_KIND monitorEventKind)
            {
                Item = item;
                MonitorEventKind = monitorEventKind;
            }
        }
    }
}
