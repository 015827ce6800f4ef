/*
 * Routed command handlers for three actions: resetting the current configuration page to defaults,
 * restarting the computer, and restarting the RT-TCP/IP stack. Each Executed handler marks its
 * command running through Extensions.SetIsRunning, asks for confirmation in a modal dialog owned
 * by BoundWindow, and clears the flag again on each early exit. The reset and restart-computer
 * CanExecute handlers refuse while that flag is set. The page reset picks a branch from the
 * lowercased name of CurrentPage, resets configuration objects held on RoutedCommands, and copies
 * the fresh values back into that page's controls. The stack restart runs on BackgroundWorkers,
 * may start the subsystem first, then stops and starts the stack on helper threads while polling
 * shared error flags.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.IO.Ports;
using Attributes = System.Reflection.FieldAttributes;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Input;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using System.ComponentModel;
using System.Management;
using System.ServiceProcess;
using System.Data;
using System.Windows.Controls;
using System.Security.AccessControl;

namespace Rtx64ControlPanel
{
    #region Commands
        /// <summary>
        /// Routed Commands.  Used for building commands for this application.
        /// </summary>
        public static partial class RoutedCommands
        {
        private static bool _errorStoppingStackB = false;
        private static bool _errorStartingStackB = false;

        /// <summary>
        /// Reset Page Defaults, this method will be deleted when all pages have Reset methods
        /// </summary>
        private static ExecutedRoutedEventHandler ResetPageDefaultsCmdBinding = (sender, e) =>
        {
            // The running flag is raised before the confirmation dialog so
            // ResetPageDefaultsCmdCanExecute disables the command while it is open; every return
            // path below lowers it again.
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            ResetDefaults reset = new ResetDefaults { Owner = BoundWindow };
            bool? result = reset.ShowDialog();
            // A closed or cancelled dialog yields null or false; both end the command without
            // touching any configuration.
            if (result == null || result == false)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            // A missing page and a page with an empty name both abort, because the name is the
            // only key used to choose which settings to reset.
            string name = CurrentPage?.Name;
            if (string.IsNullOrEmpty(name))
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            // The wait cursor set here is put back to the arrow in the InvalidatePage callback at
            // the end of the handler.
            RoutedCommands.BoundWindow.Cursor = Cursors.Wait;
            // Matching is on the lowercased page name, so "SystemBehaviorPage" and
            // "systembehaviorpage" take the same branch; any name without a case reaches the
            // default error message. Each branch catches its own exceptions, so control always
            // reaches the refresh after the switch.
            switch (name.ToLowerInvariant())
            {
                case "configprocoutputpage":
                    try
                    {
                        // Only the stored server console configuration is reset here; the page
                        // controls are refreshed only by the general page refresh after the
                        // switch.
                        ConfigServerConsole.Reset();
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting server console configuration!", error);
                    }
                    break;

                case "remotedebuggerpage":
                    try
                    {
                        // After the remote debugger configuration is reset, the page, if it is the
                        // current one, is redrawn after a short pause.
                        RoutedCommands.ConfigRemoteDebugger.Reset();
                        RemoteDebugger page = CurrentPage as RemoteDebugger;
                        if (page != null)
                        {
                            System.Threading.Thread.Sleep(10);
                            page.InvalidateVisual();
                        }
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting remote debugger configuration!", error);
                    }
                    break;

                case "systembehaviorpage":
                    try
                    {
                        // Each system behavior setting has its own reset call; a throw in any of
                        // them skips the remaining resets and the page update and is reported by
                        // the catch below.
                        RoutedCommands.ConfigSubsystem.ResetHALTimerPeriod();
                        RoutedCommands.ConfigSubsystem.ResetDefaultTimeQuantum();
                        RoutedCommands.ConfigSubsystem.ResetFreeStackOnTerminateThread();
                        RoutedCommands.ConfigSubsystem.ResetPriorityInversionEnabled();
                        RoutedCommands.ConfigSubsystem.ResetCATMode();
                        RoutedCommands.ConfigSubsystem.ResetRDTDisableFlag();
                        RoutedCommands.ConfigSubsystem.ResetMBAMode();
                        Systembehavior page = CurrentPage as Systembehavior;
                        if (page != null)
                        {
                            // Under demand start the startup type command is run with "reset".
                            // This command's running flag is lowered only for that nested call,
                            // and the finally raises it again even if the nested command throws.
                            if (RoutedCommands.ConfigSubsystem.StartMode == SubsystemStartMode.DEMAND_START)
                            {
                                try
                                {
                                    Extensions.SetIsRunning(e.Command, false, e.Parameter);
                                    SubsystemStartupTypeCmd.Execute("reset", BoundWindow);
                                }
                                finally
                                {
                                    Extensions.SetIsRunning(e.Command, true, e.Parameter);
                                }
                            }
                            // The time quantum text and the HAL timer display are refilled from
                            // the freshly reset configuration rather than from the old control
                            // values.
                            page.TimequantumTextBlock.Text = RoutedCommands.ConfigSubsystem.DefaultTimeQuantum.ToString();
                            page.RefreshHalTimerGui();
                        }
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting system behavior!", error);
                    }
                    break;

                case "memorybehaviorpage":
                    try
                    {
                        // Every subsystem memory pool setting is reset, followed by the TCP/IP
                        // memory and the monitor MTB size, before the non-paged pool values are
                        // written to the registry.
                        RoutedCommands.ConfigSubsystem.ResetEnableLocalMemory();
                        RoutedCommands.ConfigSubsystem.ResetProcessExtMSpacePoolMinimumSize();
                        RoutedCommands.ConfigSubsystem.ResetProcessMSpacesPoolExpandSize();
                        RoutedCommands.ConfigSubsystem.ResetProcessMSpacesPoolExpandable();
                        RoutedCommands.ConfigSubsystem.ResetProcessMSpacesPoolShrinkable();
                        RoutedCommands.ConfigSubsystem.ResetProcessIntMSpacePoolMinimumSize();
                        RoutedCommands.ConfigSubsystem.ResetSystemExtMSpacePoolMinimumSize();
                        RoutedCommands.ConfigSubsystem.ResetSystemExtMSpacePoolCommit();
                        RoutedCommands.ConfigSubsystem.ResetSystemIntMSpacePoolMinimumSize();
                        RoutedCommands.ConfigSubsystem.ResetSystemMSpacesPoolExpandable();
                        RoutedCommands.ConfigSubsystem.ResetSystemMSpacesPoolExpandSize();
                        RoutedCommands.ConfigSubsystem.ResetSystemMSpacesPoolShrinkable();
                        RoutedCommands.ConfigSubsystem.ResetTCPIPMSpacesPoolExpandable();
                        RoutedCommands.ConfigSubsystem.ResetNALMSpacesPoolExpandable();
                        RoutedCommands.ConfigSubsystem.ResetTCPIPExtMSpacePoolMinimumSize();
                        RoutedCommands.ConfigSubsystem.ResetTCPIPMSpacesPoolExpandSize();
                        RoutedCommands.ConfigSubsystem.ResetNALExtMSpacePoolMinimumSize();
                        RoutedCommands.ConfigSubsystem.ResetNALMSpacesPoolExpandSize();
                        RoutedCommands.ConfigSubsystem.ResetZeroMemoryAtAllocation();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetMemory();
                        RoutedCommands.MonitorSubsystem.ResetMTBSize();

                        Microsoft.VisualBasic.Devices.ComputerInfo computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
                        // AvailablePhysicalMemory is in bytes; it is converted to double so the
                        // GiB division below keeps its fractional part until Math.Floor.
                        double availMem = Convert.ToDouble(computerInfo.AvailablePhysicalMemory);
                        try
                        {
                            // Any failure opening or writing the key is shown as a plain message,
                            // and the page refresh below still runs afterwards.
                            RegistryKey key = Registry.LocalMachine.OpenSubKey(RTX64CurrentControlSetRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                            key.SetValue(NonPagedPoolPercentUsedByWindowsName, 50);
                            // Bytes are turned into whole GiB, then stored multiplied by 1024
                            // twice. For example, 8.5 GiB available gives availableGiB 8 and
                            // stores 8388608.
                            double availableGiB = Math.Floor(availMem / 1024.0 / 1024.0 / 1024.0);
                            // When the whole-GiB figure is at or below the minimum constant
                            // divided by 1024 twice, it is replaced by 1, so the stored value
                            // becomes 1048576; the write below happens in either case.
                            if (availableGiB <= MemoryBehavior.MinimumAvailableNonPagedPoolSize / 1024 / 1024)
                                availableGiB = 1;
                            {
                                key.SetValue(NonPagedPoolAvailableName, availableGiB * 1024 * 1024);
                            }
                        }
                        catch (Exception error)
                        {
                            Error.DisplayError(error.Message);
                        }

                        MemoryBehavior page = CurrentPage as MemoryBehavior;
                        if (page != null)
                        {
                            // Each pool control is refreshed from the reset configuration, through
                            // the page's Update methods for sizes and by direct IsChecked
                            // assignment for the flags.
                            page.UpdateProcessMSpacePoolMinimumSize();
                            page.UpdateProcessMSpacePoolExpandSize();
                            page.UpdateProcessIntMSpacePoolMinimumSize();
                            page.AutoExpandProcMSpaceCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.ProcessMSpacesPoolExpandable;
                            page.AutoShrinkProcMSpaceCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.ProcessMSpacesPoolShrinkable;
                            page.UpdateSystemExtMSpacePoolMinimumSize();
                            page.UpdateSystemMSpacePoolExpandSize();
                            page.UpdateSystemIntMSpacePoolMinimumSize();
                            page.SystemExtMSpacePoolCommitCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.SystemExtMSpacePoolCommit;
                            page.SystemMSpacePoolExpandableCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.SystemMSpacesPoolExpandable;
                            page.SystemMSpacePoolShrinkableCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.SystemMSpacesPoolShrinkable;
                            page.UpdateNALExtMSpacePoolMinimumSize();
                            page.UpdateNALMSpacePoolExpandSize();
                            page.NALMSpacesPoolExpandableCheckbox.IsChecked = RoutedCommands.ConfigSubsystem.NALMSpacesPoolExpandable;
                            page.UpdateTCPIPExtMSpacePoolMinimumSize();
                            page.UpdateTCPIPMSpacesPoolExpandSize();
                            page.TCPIPMSpacesPoolExpandableCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.TCPIPMSpacesPoolExpandable;
                            page.ZeroMemoryOnAllocationCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.ZeroMemoryAtAllocation;
                            page.UpdateNetworkTCPIPMemorySize();
                            page.UpdateMonitorMTBSize();

                            // The percentage text matches the 50 just written to the registry.
                            page.NonPagedPoolPercentUsedByWindowsTextBox.Text = "50";
                            // The available text box shows physical memory in MiB with up to two
                            // decimals; for example, 8.5 GiB available shows 8704.
                            double singleValue = availMem / 1048576.0f;
                            page.NonPagedPoolAvailableTextBox.Text = singleValue.ToString("0.##");
                        }
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting memory behavior!", error);
                    }
                    break;

                case "watchdogpage":
                    try
                    {
                        // Both the watchdog timeout and the enabled flag are reset, but only the
                        // timeout text box is refilled here.
                        RoutedCommands.ConfigSubsystem.ResetWatchdogTimeout();
                        RoutedCommands.ConfigSubsystem.ResetWatchdogEnabled();
                        Watchdog wt = CurrentPage as Watchdog;
                        if (wt != null)
                        {
                            wt.WatchdogTimeoutTextBox.Text = RoutedCommands.ConfigSubsystem.WatchdogTimeout.ToString();
                        }
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting watchdog settings!", error);
                    }
                    break;

                case "configexceptionpage":
                    try
                    {
                        // Exception settings are reset with no direct control updates; the page is
                        // redrawn only by the refresh after the switch.
                        RoutedCommands.ConfigSubsystem.ResetUseStructuredExceptionHandling();
                        RoutedCommands.ConfigSubsystem.ResetFreezeFaultingProcessOnException();
                        RoutedCommands.ConfigSubsystem.ResetExceptionBehavior();
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting exception status!", error);
                    }
                    break;

                case "configstackbehaviorpage":
                    try
                    {
                        RoutedCommands.ConfigRtxNetwork.ResetVerbose();
                        RoutedCommands.ConfigRtxNetworkNal.ResetAutoStart();
                        RoutedCommands.ConfigRtxNetworkNal.ResetIdealProcessor();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetStartWithNal();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetIdealProcessor();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetTimerIdealProcessor();

                        // ensure Timer Execute Priority is lower than Timer Priority
                        Object defaultValue, discardableMax, discardableIncrement;
                        // Only the default value for TCPIP_TIMERPRIORITY is used; the maximum and
                        // increment outputs are ignored.
                        Product.GetConfigValues(Product.ConfigParameter.TCPIP_TIMERPRIORITY,
                                               "", "", out defaultValue, out discardableMax, out discardableIncrement);

                        // The reset order depends on where the timer priority now sits. At or
                        // above its default, the execute priority is reset first while the higher
                        // timer priority is still in place; below its default, the timer priority
                        // is raised to its default first.
                        if (RoutedCommands.ConfigRtxNetworkTcpip.TimerPriority >= (UInt32)defaultValue)
                        {
                            RoutedCommands.ConfigRtxNetworkTcpip.ResetTimerExecutePriority();
                            RoutedCommands.ConfigRtxNetworkTcpip.ResetTimerPriority();
                        }
                        else
                        {
                            RoutedCommands.ConfigRtxNetworkTcpip.ResetTimerPriority();
                            RoutedCommands.ConfigRtxNetworkTcpip.ResetTimerExecutePriority();
                        }

                        // Tick interval, IP reassembly timeout and the ARP, socket and concurrency
                        // limits are reset independently of the priority ordering above.
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetTickInterval();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetIpReassemblyTimeout();

                        RoutedCommands.ConfigRtxNetworkTcpip.ResetMaxArpEntries();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetMaxSockets();
                        RoutedCommands.ConfigRtxNetworkTcpip.ResetMaxConcurrency();

                        ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;
                        if (page != null)
                        {
                            // Each stack page property is copied from the reset configuration,
                            // with numeric values turned into display strings.
                            page.NetworkVerboseMode = RoutedCommands.ConfigRtxNetwork.Verbose;
                            page.StartNalWithSubsystem = RoutedCommands.ConfigRtxNetworkNal.StartWithSubsystem;
                            page.NalProcessor = RoutedCommands.ConfigRtxNetworkNal.IdealProcessor.ToString();
                            page.StartStackwithNal = RoutedCommands.ConfigRtxNetworkTcpip.StartWithNAL;
                            page.StackProcessor = RoutedCommands.ConfigRtxNetworkTcpip.IdealProcessor.ToString();
                            page.StackTimerProcessor = RoutedCommands.ConfigRtxNetworkTcpip.TimerIdealProcessor.ToString();
                            page.StackTimerPriorityDisplay = RoutedCommands.ConfigRtxNetworkTcpip.TimerPriority.ToString();
                            page.StackTimerExecutePriorityDisplay = RoutedCommands.ConfigRtxNetworkTcpip.TimerExecutePriority.ToString();
                            page.StackTimerIntervalDisplay = RoutedCommands.ConfigRtxNetworkTcpip.TickInterval.ToString();
                            page.StackIpReassmblyTimeoutDisplay = RoutedCommands.ConfigRtxNetworkTcpip.IPReassemblyTimeout.ToString();
                            page.StackMaxArpEntriesDisplay = RoutedCommands.ConfigRtxNetworkTcpip.MaxArpEntries.ToString();
                            page.StackMaxSocketsDisplay = RoutedCommands.ConfigRtxNetworkTcpip.MaxSockets.ToString();
                            page.StackMaxConcurrencyDisplay = RoutedCommands.ConfigRtxNetworkTcpip.MaxConcurrency.ToString();
                        }
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting stack settings!", error);
                    }
                    break;

                case "powermanagementpage":
                    try
                    {
                        // The slider is set straight to 0 instead of being read back from the
                        // reset configuration.
                        RoutedCommands.ConfigSubsystem.ResetDisableSpeedStep();
                        RoutedCommands.ConfigSubsystem.ResetWindowsEnergyPerformanceBias();
                        PowerManagement page = CurrentPage as PowerManagement;
                        if (page != null)
                        {
                            page.BiasSlider.Value = 0;
                        }
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting power management!", error);
                    }
                    break;

                case "monitorsettingspage":
                    try
                    {
                        //this shouldn't be a page level reset so preserve the value when we reset in monitor.cpl
                        UInt64 mtbSize = RoutedCommands.MonitorSubsystem.MTBSize;
                        // ResetAllMonitorProperties also resets the MTB size, which is why the
                        // saved size is written back afterwards; if the reset throws, the restore
                        // is skipped.
                        RoutedCommands.MonitorSubsystem.ResetAllMonitorProperties();
                        MonitorSettings page = CurrentPage as MonitorSettings;
                        if (page != null)
                        {
                            page.MonitorLogSizeLabel.Text = RoutedCommands.MonitorSubsystem.LogSizeMax.ToString();
                            // The maximum event count text is set to the literal 20000 rather than
                            // read from the monitor configuration.
                            page.MaxNumberofEventsTextBox.Text = "20000";
                        }
                        RoutedCommands.MonitorSubsystem.MTBSize = mtbSize;
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting monitor settings!", error);
                    }
                    // This branch also restores the current page's cursor and ForceCursor, in
                    // addition to the window cursor restored after the switch.
                    RoutedCommands.CurrentPage.Cursor = Cursors.Arrow;
                    RoutedCommands.CurrentPage.ForceCursor = false;
                    break;

                case "searchpathpage":
                    try
                    {
                        // The null-conditional call lets the reset succeed when the current page
                        // is not a SearchPath page.
                        RoutedCommands.ConfigSubsystem.ResetSearchPath();
                        SearchPath page = CurrentPage as SearchPath;
                        page?.UpdateSearchPathGui();
                    }
                    catch (Exception error)
                    {
                        Error.DisplayException("Error resetting searchpath settings!", error);
                    }
                    break;

                default:
                    Error.DisplayError("Error resetting " + name + " page!");
                    break;
            }

        // Force screen refresh
        InvalidatePage(CurrentPage, () =>
        {
            // Runs as the InvalidatePage callback: the frame is refreshed and the window cursor
            // returns to the arrow after the wait cursor set before the switch.
            RoutedCommands.BoundWindow.PageFrame.Refresh();
            RoutedCommands.BoundWindow.ForceCursor = false;
            RoutedCommands.BoundWindow.Cursor = Cursors.Arrow;
        });
        // The flag is lowered right after InvalidatePage is called, and the reset command becomes
        // available again.
        Extensions.SetIsRunning(e.Command, false, e.Parameter);
    };

        /// <summary>
        /// Reset Page Defaults can execute.  Not while a stack command is running.
        /// </summary>
        private static CanExecuteRoutedEventHandler ResetPageDefaultsCmdCanExecute = (sender, e) =>
        {
            // Reset is blocked while it is already running, when Security forbids commands, or
            // while the stack start/stop or restart commands are running, since those change the
            // same network settings.
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || Extensions.IsRunning(StartStopStackCmd) || Extensions.IsRunning(RestartStackCmd))
            {
                e.CanExecute = false;
                return;
            }
            // Only a MainWindow sender enables the command; for any other sender CanExecute keeps
            // its WPF default of false.
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        };

        /// <summary>
        /// Restart computer command.  Opens dialog to verify action is wanted.
        /// </summary>
        private static ExecutedRoutedEventHandler RestartComputerCmdBinding = (sender, e) =>
        {
            // As with page reset, the flag stays raised only while the confirmation dialog is open
            // and the restart is attempted.
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            RestartComputer reboot = new RestartComputer { Owner = BoundWindow };
            bool? result = reboot.ShowDialog();
            if (result == null || result == false)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            // The restart also requires a current page with a name, matching the checks in the
            // other handlers.
            if (string.IsNullOrEmpty(CurrentPage?.Name))
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }

            try
            {
                // A failure to restart Windows is reported and the handler continues to refresh
                // the page and lower the flag.
                Restart.DoExitWin();
            }
            catch (Exception error)
            {
                Error.DisplayException("Error Restarting Computer!", error);
            }

            // A null callback means the page is only invalidated, with no extra work after it.
            RoutedCommands.InvalidatePage(CurrentPage, null);
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        };

        /// <summary>
        /// Restart computer can execute.
        /// </summary>
        private static CanExecuteRoutedEventHandler RestartComputerCmdCanExecute = (sender, e) =>
        {
            // Unlike page reset, a computer restart is not blocked by running stack commands.
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        };

        /// <summary>
        /// Restart stack command.  Opens dialog to verify action is wanted.
        /// </summary>
        private static ExecutedRoutedEventHandler RestartStackCmdBinding = (sender, e) =>
        {
            // The flag raised here is cleared on the cancelled and unnamed-page paths below;
            // otherwise mainWorker's finally and completion handler clear it.
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            RestartStack reset = new RestartStack { Owner = BoundWindow };
            bool? result = reset.ShowDialog();
            if (result == null || result == false)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            if (string.IsNullOrEmpty(RoutedCommands.CurrentPage?.Name))
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }

           // This worker only reports progress while the subsystem services come up; it is started
           // only when the subsystem has to be started first.
           BackgroundWorker subsystemProgressWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
           subsystemProgressWorker.ProgressChanged += (o, args) =>
           {
              BackgroundWorker worker = o as BackgroundWorker;
              // A zero percentage is ignored, so the bar appears only with the first report of 1.
              if (worker == null || worker.CancellationPending || args.ProgressPercentage == 0)
              {
                 return;
              }

              // The bar is shown on the first non-zero report and then tracks each percentage.
              IzProgressBar bar = RoutedCommands.BoundWindow.RestartProgressBar;
              if (bar.Visibility != Visibility.Visible)
              {
                 bar.Visibility = Visibility.Visible;
                 bar.IsIndeterminent = false;
              }
              bar.PercentDone = args.ProgressPercentage;
          };
          subsystemProgressWorker.DoWork += (o, args) =>
          {
              BackgroundWorker worker = o as BackgroundWorker;
              if (worker == null)
              {
                 return;
              }
              // The first report of 1 makes the bar visible before any service has been checked.
              int progress = 1;
              worker.ReportProgress(progress);

              // The three services are checked in order; each one must reach Running before the
              // next is polled.
              var serviceNames = new[] { "Rtx_Halext", "Rtx_Rtss", "RTX64Server" };
              int servicenum = 0;
              // Select creates each ServiceController lazily as the loop reaches it; each is
              // refreshed every 100 ms until Running, and cancellation is checked on every pass.
              foreach (var service in serviceNames.Select((servicename) => { return new ServiceController(servicename); }))
              {
                 servicenum++;
                 do
                 {
                    if (worker.CancellationPending)
                    {
                       return;
                    }
                    System.Threading.Thread.Sleep(100);
                    service.Refresh();
                 }
                 while (service.Status != ServiceControllerStatus.Running);
                 // Integer division gives 100 / 3 = 33, so progress goes 33, 66, 99 after the
                 // first, second and third services.
                 progress = (100 / serviceNames.Length) * servicenum;
                 worker.ReportProgress(progress);
              }
          };
          subsystemProgressWorker.RunWorkerCompleted += (o, args) =>
          {
          };

          // When the subsystem is not in Run, it is started first. This command's running flag is
          // cleared around StartSubsystemCmd and set again after it. Progress then comes from the
          // service worker instead of the fixed 50 percent.
          bool waitforsubsystem = false;
          if (RoutedCommands.ControlSubsystem.StateEx != SubsystemState.STARTED)
          {
              waitforsubsystem = true;
              // The flag is lowered with a null parameter before StartSubsystemCmd runs and raised
              // again afterwards.
              Extensions.SetIsRunning(e.Command, false, null);
              RoutedCommands.StartSubsystemCmd.Execute(e.Parameter, sender as UIElement);
              Extensions.SetIsRunning(e.Command, true, e.Parameter);
              // The subsystem start command has already returned at this point; the worker then
              // follows the services until they run or it is cancelled.
              subsystemProgressWorker.RunWorkerAsync(e.Parameter);
          }

          // The main worker does the stop/start sequence off the UI thread, so waits and sleeps do
          // not freeze the window.
          BackgroundWorker mainWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
          mainWorker.DoWork += (o, args) =>
          {
             // DoWork runs on a worker thread, so the page is disabled through its Dispatcher; the
             // outer finally re-enables it the same way.
             RoutedCommands.CurrentPage.Dispatcher.Invoke<bool>(() => RoutedCommands.CurrentPage.IsEnabled = false);

             try
             {
                // Ensure subsystem is running
                if (waitforsubsystem)
                {
                   // This wait has no timeout. It returns once StateEx reaches Run or the
                   // subsystem start has failed.
                   do
                   {
                      // Polls every 200 ms on StateEx and the subsystem start error flag.
                      System.Threading.Thread.Sleep(200);
                   }
                   while (RoutedCommands.ControlSubsystem.StateEx != SubsystemState.STARTED && RoutedCommands.ERRORStartingSubSystem == false);

                   // Once the subsystem wait ends, whether it started or failed, the progress
                   // worker is cancelled so its service polling stops.
                   if (subsystemProgressWorker.IsBusy)
                   {
                      subsystemProgressWorker.CancelAsync();
                   }
                }

                // Stop the stack
                if (!waitforsubsystem || !RoutedCommands.ConfigRtxNetworkTcpip.StartWithNAL)
                {
                   // A stop is needed only when the stack reports itself started.
                   if (RoutedCommands.ConfigRtxNetworkTcpip.Started)
                   {
                      Thread stopRttcpipThread = new Thread(() =>
                      {
                         try
                         {
                            // The stop thread first waits, passing 5000, for processes attached to
                            // RT-TCP/IP to exit, then stops the stack; a failure sets
                            // _errorStoppingStack, which ends the polling loop below.
                            RoutedCommands.WaitforRTTCP_IPAttachedProcessToExit(5000);
                            RoutedCommands.ControlSubsystem.StopTcpipStack();
                         }
                         catch (Exception error)
                         {
                            Error.DisplayException("Error stopping the RT-TCP/IP stack!", error);
                            _errorStoppingStack = true;
                         }
                      });
                      try
                      {
                         // The error flag is cleared before the thread starts, so a value left
                         // from an earlier run cannot end the loop at once.
                         _errorStoppingStack = false;
                         stopRttcpipThread.Start();

                         // wait until thread started or terminated
                         bool started;
                         // Every 100 ms the loop checks whether Started reads false; a read that
                         // throws counts as not yet stopped. It also ends on a subsystem start
                         // error or a stop error.
                         do
                         {
                            System.Threading.Thread.Sleep(100);
                            try
                            {
                               started = RoutedCommands.ConfigRtxNetworkTcpip.Started == false;
                            }
                            catch (Exception)
                            {
                               started = false;
                            }
                         }
                         while (started == false && RoutedCommands.ERRORStartingSubSystem == false && _errorStoppingStack == false);
                      }
                      catch (Exception error)
                      {
                         Error.DisplayException("Error stopping the RT-TCP/IP stack!", error);
                         Extensions.SetIsRunning(e.Command, false, e.Parameter);
                         return;
                      }
                      // Join(-1) waits with no timeout for the stop thread to finish, and is
                      // skipped when the stop already failed.
                      if (_errorStoppingStack == false && stopRttcpipThread.Join(-1) == false)
                      {
                         Error.DisplayError("Error stopping the RT-TCP/IP stack!");
                         Extensions.SetIsRunning(e.Command, false, e.Parameter);
                         return;
                      }
                   }
                }

                // Start the stack
                Thread startRttcpipThread = new Thread(() =>
                {
                   try
                   {
                      RoutedCommands.ControlSubsystem.StartTcpipStack();
                   }
                   catch (Exception error)
                   {
                      Error.DisplayException("Error starting the RT-TCP/IP stack!", error);
                      _errorStartingStack = true;
                   }
                });
                try
                {
                   // A failed stop ends the work here; the finally below still lowers the running
                   // flag.
                   if (_errorStoppingStack == true)
                   {
                      return;
                   }

                   // The start flag is cleared before any start attempt so the wait loop sees only
                   // this attempt's result.
                   _errorStartingStack = false;
                   if (!waitforsubsystem || !RoutedCommands.ConfigRtxNetworkTcpip.StartWithNAL)
                   {
                      startRttcpipThread.Start();
                   }
                   // When the start thread is not launched because the stack starts with NAL, this
                   // loop waits only for Started or an error flag.
                   bool started;

                   // wait until thread started or terminated
                   do
                   {
                      // A Started read that throws counts as not started, so the loop keeps going.
                      bool stackStarted;
                      try
                      {
                         stackStarted = RoutedCommands.ConfigRtxNetworkTcpip.Started;
                      }
                      catch (Exception)
                      {
                         stackStarted = false;
                      }
                      // The loop ends as soon as the stack reports started or any of the three
                      // error flags is set; it polls with no sleep between checks.
                      started = stackStarted || RoutedCommands.ERRORStartingSubSystem == true || _errorStoppingStack == true || _errorStartingStack == true;
                   }
                   while (started == false);

                   // A start failure has already been shown by the start thread, so this path only
                   // returns.
                   if (_errorStartingStack == true)
                   {
                      Extensions.SetIsRunning(e.Command, false, e.Parameter);
                      return;
                   }

                   // This can take some time if there are lots of network interfaces, 20 seconds base time plus 10 for each interface
                   DateTime time = DateTime.Now;
                   // The grace period is 20 seconds plus 10 per interface; with three interfaces
                   // it is 50 seconds.
                   TimeSpan wait = new TimeSpan(0, 0, 0, 20 + RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces().Length * 10);
                   do
                   {
                      // started is reused here to mean the grace period has run out; the loop ends
                      // on that or when Started turns true, every 200 ms.
                      started = DateTime.Now - time > wait;
                      System.Threading.Thread.Sleep(200);
                   }
                   while (RoutedCommands.ConfigRtxNetworkTcpip.Started == false && started == false);
                }
                catch (Exception error)
                {
                   Error.DisplayException("Error starting the RT-TCP/IP stack!", error);
                   return;
                }
                finally
                {
                   // Every path out of the start sequence, including both early returns, lowers
                   // the running flag.
                   Extensions.SetIsRunning(e.Command, false, e.Parameter);
                }
            }
            finally
            {
                RoutedCommands.CurrentPage.Dispatcher.Invoke<bool>(() => RoutedCommands.CurrentPage.IsEnabled = true);
            }
         };
          mainWorker.RunWorkerCompleted += async (o, args) =>
          {
              // BackgroundWorker raises completion on the thread that started it, here the UI
              // thread, so controls are touched directly.
              RoutedCommands.CurrentPage.IsEnabled = true;
              IzProgressBar bar = RoutedCommands.BoundWindow.RestartProgressBar;
              if (bar.Visibility == Visibility.Visible)
              {
                 // The restart progress bar is hidden whichever path showed it: the service worker
                 // reports or the fixed 50 percent below.
                 bar.Visibility = Visibility.Hidden;
                 bar.IsIndeterminent = false;
              }
              if (RoutedCommands.BoundWindow == null || RoutedCommands.BoundWindow.Dispatcher.CheckAccess())
              {
                  // The restart status is updated directly when already on the window's Dispatcher
                  // thread, otherwise through Invoke.
                  MainWindow.This.UpdateRestartStatus();
              }
              else
              {
                 RoutedCommands.BoundWindow.Dispatcher.Invoke(() => MainWindow.This.UpdateRestartStatus());
              }
              RoutedCommands.CurrentPage?.InvalidateVisual();
              if (RoutedCommands.CurrentPage is HomePage)
              {
                  // On the home page the TCP/IP state display is awaited before the flag is
                  // lowered, so the command stays marked running until it is refreshed.
                  await ((HomePage)RoutedCommands.CurrentPage).UpdateTCPIPState();
              }
              Extensions.SetIsRunning(e.Command, false, e.Parameter);
          };

          // When the subsystem was already running, no service progress exists, so the bar shows a
          // fixed 50 percent until the worker completes.
          if (RoutedCommands.ControlSubsystem.StateEx == SubsystemState.STARTED)
          {
              IzProgressBar bar = RoutedCommands.BoundWindow.RestartProgressBar;
              if (bar.Visibility != Visibility.Visible)
              {
                 bar.Visibility = Visibility.Visible;
                 bar.IsIndeterminent = false;
                 bar.PercentDone = 50;
             }
          }
          mainWorker.RunWorkerAsync(e);
        };
        }
        #endregion
}
