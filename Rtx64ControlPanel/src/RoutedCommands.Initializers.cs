/*
 * Registers the command bindings for restarting the subsystem and for editing per-interface
 * network settings, each as a CanExecute/Executed pair attached to a shared static binding that is
 * added to the given element. Every CanExecute handler enables its command only when the sender is
 * a MainWindow, the command is not already marked running and the relevant Security gates hold.
 * Each Executed handler marks its command running on entry and clears the mark when it finishes,
 * which keeps a second invocation disabled in between. Most network handlers split a "name value"
 * parameter, look the interface up by name, write the property and report failures through Error.
 * The restart handler confirms with the user and collects running processes, then stops and starts
 * the subsystem on a background worker while a second worker polls the Windows services to drive
 * the progress bar, and a completion handler restores the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using Microsoft.Win32;
using System.IO.Ports;
namespace Rtx64ControlPanel
{
    // Custom commands used throughout the Control Panel
    public static partial class RoutedCommands
    {

        // To stop the Subsystem, stop all interrrupt dpcs, and all rt processes, then:
        //  1. Disable and stop all the nics
        //  2. Stop the rtss
        //  3. Stop the hal
        // To Start the Subsystem the reverse applies:
        //  1. Start the hal
        //  2. Start the rtss
        //  3. Finally, enable and start the nics
        //
        // This ordering is critical to a smooth restart of the Subsystem and takes seconds to complete when
        // all goes well.
        //
        //
        // Starting the Subsystem or Stopping the Subsystem cannot be run on the main gui thread as 
        // they can take several seconds to complete.  The pattern in the restart routed command handlers
        // is to 
        //  1. Create a worker thread to start or stop the Subsystem and dispatch that to a worker thread, 
        //  2. Create a worker thread to display progress bar activity
        //  3. Dispatch a result thread whose purpose is to clean up and invalidate the current page once
        //     the subsystem has successfully stopped or started.
        //
        // In the case the stop routine has been long running and the driver hal/rtss driver services have not
        // halted, the stop routine will resort to making the calls using a thread while, stopping all gui
        // updates, and only allowing the application to be closed while the Subsystem Worker thread has exited.

        public static void InitializeRestartSubsystem(UIElement element)
        {
            // The binding object is shared and static. Each call adds it to this element and
            // attaches one more pair of handlers to it, so it is meant to be initialized once.
            element.CommandBindings.Add(RestartSubsystemCmdBinding);

            RestartSubsystemCmdBinding.CanExecute += 
                (sender, e) => 
                {
                    // Restart is enabled only when all of these hold: the subsystem is configured,
                    // no restart is in progress, the user passes the stack-command, administrator
                    // and boot-configuration checks, and both the TCP/IP and NAL configurations
                    // report Started. Failing any one of them disables the command.
                    if (Security.IsSubSystemConfigured &&
                        !e.Command.IsRunning() && 
                        Security.CanStackCommandExecute &&
                        Security.IsUserRtx64Administrator &&
                        Security.InRtxBootConfig &&
                        ConfigRtxNetworkTcpip.Started &&
                        ConfigRtxNetworkNal.Started)
                    {
                        // The sender is the element whose CommandBindings matched. Only a
                        // MainWindow sender can enable the command, so this binding on any other
                        // element stays disabled.
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            // Runs on the UI thread. The quick checks and modal dialogs happen here synchronously,
            // and the slow service control is handed to the two background workers set up below.
            RestartSubsystemCmdBinding.Executed +=
                (sender, e) =>
                {
                    // Marking the command running makes the CanExecute check fail, so the command
                    // stays disabled until SetIsRunning(false) is called. Each early return below
                    // does that. On the worker path it happens only in SubSystemWorker's
                    // completion handler.
                    e.Command.SetIsRunning(true, e.Parameter, "RestartSubsystemCmdBinding");
                    e.Handled = true;

                    // The debugger blocks only the stop half, so this check runs only while the
                    // subsystem is started. A stopped subsystem can still be started while the
                    // debugger runs.
                    if (ControlSubsystem.StateEx == SubsystemState.STARTED)
                    {
                        if (IsDebuggerRunning())
                        {
                            Error.DisplayError("The RTX64 Subsystem cannot be restarted while the RTX64 Debugger is running.  Please end the debugging session before restarting the subsystem.");
                            e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                            return;
                        }
                    }

                    // Shared by closure. The runner thread writes it, false for the stop pass and
                    // true for the start pass. The progress worker reads it once to decide whether
                    // to wait for the services to stop first.
                    bool subsystemIsStarting = false;
                    // Stays Cancel unless the force-stop dialog is shown and accepted. Any value
                    // other than ForceStop leads the runner to the ordinary ControlSubsystem.Stop
                    // call.
                    ForceStopSubsystemChoice stopChoice = ForceStopSubsystemChoice.Cancel;

                    {
                        // Modal confirmation owned by the main window. Any result other than true
                        // abandons the restart before anything has been changed; closing the
                        // window counts as false.
                        Window win = new RestartSubsystem { Owner = BoundWindow };
                        if (win.ShowDialog() != true)
                        {
                            e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                            return;
                        }
                    }

                    // Later steps disable, refresh and invalidate CurrentPage. Without a named
                    // current page the restart is therefore abandoned at this point.
                    string pageName = CurrentPage?.Name;
                    if (string.IsNullOrEmpty(pageName))
                    {
                        e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                        return;
                    }

                    // The page stays disabled for the whole restart. It is re-enabled on each
                    // abort path below and in the completion handler.
                    CurrentPage.IsEnabled = false;

                    // if we are stopping the subsystem determine what is running and
                    // fail to stop if we cannot proceed
                    if (ControlSubsystem.StateEx == SubsystemState.STARTED)
                    {
                        List<RTProcess> runningRtx64Applications;
                        List<Process> runningApplications;

                        // Fills both lists with processes that are still running. A false result
                        // means the lists could not be built, and the restart is abandoned with
                        // the page re-enabled.
                        if (!BuildRunningProcessList(out runningRtx64Applications, out runningApplications))
                        {
                            e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                            CurrentPage.IsEnabled = true;
                            return;
                        }


                        // With nothing running, no dialog is shown and stopChoice stays Cancel, so
                        // the runner takes the ordinary stop path.
                        if ((runningRtx64Applications.Count > 0) || (runningApplications.Count > 0))
                        {

                            // The dialog lists both the Windows processes and the real-time
                            // processes found above, and records in StopChoice how the user chose
                            // to proceed.
                            ForceStopSubSystem forceStop = new ForceStopSubSystem()
                            {
                                Owner = BoundWindow,
                                WinProcesses = runningApplications,
                                RtProcesses = runningRtx64Applications
                            };

                            bool? result = forceStop.ShowDialog();

                            // The process objects were needed only for the dialog. They are
                            // disposed here whether the user confirmed or cancelled.
                            foreach (Process p in runningApplications)
                            {
                                p.Dispose();
                            }

                            foreach (RTProcess p in runningRtx64Applications)
                            {
                                p.Dispose();
                            }

                            // StopChoice is read before the result check but matters only when the
                            // dialog returned true. On any other result the restart is abandoned
                            // and the page re-enabled.
                            stopChoice = forceStop.StopChoice;
                            if (result != true)
                            {
                                e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                                CurrentPage.IsEnabled = true;
                                return;
                            }
                        }
                    }

                    // Drives the progress bar only: it never stops or starts anything and just
                    // polls service states. Cancellation is enabled because SubSystemWorker
                    // cancels it once the control calls return, and that ends its polling loops.
                    BackgroundWorker subsystemProgressWorker = new BackgroundWorker
                    {
                        WorkerReportsProgress = true,
                        WorkerSupportsCancellation = true
                    };

                    // BackgroundWorker raises ProgressChanged on the thread that called
                    // RunWorkerAsync, which is the UI thread here, so the bar can be touched
                    // directly. ProgLock serializes these updates.
                    subsystemProgressWorker.ProgressChanged += (object o, ProgressChangedEventArgs args) =>
                    {
                        lock (ProgLock)
                        {
                            BackgroundWorker worker = o as BackgroundWorker;
                            // Reports that arrive after cancellation are dropped, so a late tick
                            // cannot show the bar again after the completion handler has hidden
                            // it. A value of 0 is dropped as well.
                            if (worker == null ||
                                worker.CancellationPending ||
                                args.ProgressPercentage == 0)
                            {
                                return;
                            }

                            // The first accepted report makes the bar visible and switches it to
                            // determinate mode. Later reports only move PercentDone.
                            IzProgressBar statusBar = BoundWindow.RestartProgressBar;
                            if (statusBar.Visibility != Visibility.Visible)
                            {
                                statusBar.Visibility = Visibility.Visible;
                                statusBar.IsIndeterminent = false;
                            }
                            statusBar.PercentDone = args.ProgressPercentage;

                            HomePage home = CurrentPage as HomePage;
                        }
                    };


                    // Runs on a thread-pool thread and only watches the Windows services through
                    // ServiceController. It reports a percentage each time a service reaches the
                    // state being waited for, and returns early whenever CancellationPending is
                    // set.
                    subsystemProgressWorker.DoWork += (object o, DoWorkEventArgs args) =>
                    {
                        BackgroundWorker worker = o as BackgroundWorker;
                        if (worker == null)
                        {
                            return;
                        }

                        double progress = 0;

                        // Reports 1 rather than 0 so that ProgressChanged accepts it. This shows
                        // the bar before any service has changed state.
                        worker.ReportProgress(1);

                        // Start order and its reverse. The stop pass waits first for the service
                        // that is started last.
                        string[] services = new string[] { "Rtx_Halext", "Rtx_Rtss", "RTX64Server" };
                        string[] reverseServices = new string[] { "RTX64Server", "Rtx_Rtss", "Rtx_Halext" };

                        bool stopping = false;

                        // Read once, when this worker begins. When it is false, the stop wait
                        // below runs before the start wait and the bar is split into halves.
                        // Otherwise only the start wait runs, over the full bar.
                        if (!subsystemIsStarting)
                        {
                            stopping = true;

                            // stop the services in reverse order and wait until they are stopped
                            int serviceCounter = 0;
                            // Each service is polled until it reports Stopped. A service that
                            // never stops keeps this loop running until SubSystemWorker's finally
                            // block cancels the worker.
                            foreach (var service in reverseServices.Select(servicename => new ServiceController(servicename)))
                            {
                                serviceCounter++;
                                do
                                {
                                    if (worker.CancellationPending)
                                    {
                                        return;
                                    }

                                    // Sleep(0) only gives up the rest of the time slice, so this
                                    // is a tight poll. Refresh reloads the cached Status on every
                                    // pass.
                                    Thread.Sleep(0);

                                    service.Refresh();
                                    string rsp = service.Status.ToString();

                                } while (service.Status != ServiceControllerStatus.Stopped);

                                // Stopping fills the first half of the bar in three equal steps.
                                // Adding 100/6 each time gives 16.67, 33.33 and 50.0, which
                                // Convert.ToInt32 reports as 17, 33 and 50.
                                progress += 100.0 / 6;
                                worker.ReportProgress(Convert.ToInt32(progress));
                            }
                        }

                        // Holds the bar at the midpoint after a stop pass. A start-only run goes
                        // back to 0, and ProgressChanged ignores that report.
                        progress = stopping ? 50 : 0;
                        worker.ReportProgress(Convert.ToInt32(progress));

                        Thread.Sleep(0);

                        bool completed = false;

                        // The body runs once: completed is set after all three services have been
                        // seen Running.
                        while (!completed)
                        {
                            int serviceCounter = 0;

                            // wait until the services are started
                            foreach (var service in services.Select(servicename => new ServiceController(servicename)))
                            {
                                serviceCounter++;
                                // Same polling as the stop pass, but waiting for Running.
                                // Cancellation is the only other way out of this loop.
                                do
                                {
                                    if (worker.CancellationPending)
                                    {
                                        return;
                                    }

                                    Thread.Sleep(0);

                                    service.Refresh();

                                    string rsp = service.Status.ToString();

                                } while (service.Status != ServiceControllerStatus.Running);

                                // After a stop pass, each started service adds a sixth of the bar:
                                // 50 goes to 66.67, 83.33 and 100, reported as 67, 83 and 100. On
                                // a start-only run each adds a third: 0 goes to 33.33, 66.67 and
                                // 100, reported as 33, 67 and 100. Both paths end at 100.
                                progress += stopping ? 100.0 / 6 : 200.0 / 6;
                                worker.ReportProgress(Convert.ToInt32(progress));
                            }

                            completed = true;
                        }

                    };

                    subsystemProgressWorker.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs args) =>
                    {
                    };


                    //start the System
                    BackgroundWorker SubSystemWorker = new BackgroundWorker();
                    // Does the actual stop and start work. It blocks its thread-pool thread on a
                    // dedicated runner thread. In its finally block it cancels the progress worker
                    // and signals AllowClose, whether the work succeeded or failed.
                    SubSystemWorker.DoWork += (object o, DoWorkEventArgs args) =>
                    {
                        // AllowClose stays unsignalled while the subsystem is being controlled.
                        // The finally block sets it again, so the signal comes back even when a
                        // control call throws.
                        AllowClose.Reset();

                        try
                        {
                            {
                                // The runner thread signals this once both passes are done or one
                                // has failed. This worker waits on nothing else.
                                AutoResetEvent wait = new AutoResetEvent(false);

                                // Pass 0 stops and pass 1 starts, which gives the stop-then-start
                                // order of a restart. Each pass is skipped when StateEx already
                                // shows the target state, so a stopped subsystem is simply
                                // started.
                                Thread runner = new Thread(() =>
                                {
                                    for (int i = 0; i < 2; i++)
                                    {
                                        // This write is what the progress worker and the error
                                        // message below use to tell the stop pass from the start
                                        // pass.
                                        subsystemIsStarting = i == 1;

                                        try
                                        {
                                            if (subsystemIsStarting && ControlSubsystem.StateEx != SubsystemState.STARTED)
                                            {
                                                ControlSubsystem.Start();
                                            }
                                            else if (!subsystemIsStarting &&
                                                ControlSubsystem.StateEx != SubsystemState.STOPPED)
                                            {
                                                // StopForce is used only when the force-stop dialog
                                                // was accepted with ForceStop. Every other case,
                                                // including the case where no dialog was shown, uses
                                                // Stop.
                                                if(stopChoice == ForceStopSubsystemChoice.ForceStop)
                                                {
                                                    ControlSubsystem.StopForce();
                                                }
                                                else
                                                {
                                                    ControlSubsystem.Stop();
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The runner is not the UI thread, so re-enabling the
                                            // page and showing the error are marshalled through
                                            // Dispatcher.Invoke. Invoke holds the runner until
                                            // that delegate returns.
                                            BoundWindow.Dispatcher.Invoke(() =>
                                            {
                                                CurrentPage.IsEnabled = true;
                                                Error.DisplayException("Can not " + (subsystemIsStarting ? "Start" : "Stop") + " the Subsystem!", ex);
                                            });
                                            // A stop that threw breaks out of the loop before the
                                            // start pass, so the subsystem is not started after a
                                            // failed stop.
                                            break;
                                        }
                                    }

                                    // Reached after the loop whether it completed or broke out.
                                    // This releases the WaitAny below.
                                    wait.Set();
                                    return;
                                });

                                runner.Start();

                                // Blocks this worker thread, not the UI thread, until the runner
                                // signals. With a single handle this behaves like wait.WaitOne().
                                WaitHandle.WaitAny(new[] { wait });
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached only for failures outside the runner's own try block, such
                            // as creating or starting the thread.
                            CurrentPage.IsEnabled = true;
                            Error.DisplayException("Can not restart the Subsystem!", ex);
                        }
                        finally
                        {
                            // Cancelling here ends the progress worker's polling loops even when a
                            // service never reached the state being waited for.
                            subsystemProgressWorker.CancelAsync();
                            AllowClose.Set();
                        }
                    };

                    // Runs on the UI thread because RunWorkerAsync was called from it. It hides
                    // the bar, re-enables the page, refreshes the displayed status and, last of
                    // all, clears the running mark so the command can be enabled again.
                    SubSystemWorker.RunWorkerCompleted += async (object o, RunWorkerCompletedEventArgs args) =>
                    {
                        // Cancelled again so that any progress report still queued is dropped by
                        // ProgressChanged's CancellationPending check rather than making the bar
                        // visible again.
                        subsystemProgressWorker.CancelAsync();

                        BoundWindow.RestartProgressBar.Visibility = Visibility.Hidden;
                        CurrentPage.IsEnabled = true;

                        // Calls UpdateRestartStatus directly when already on the window's
                        // dispatcher thread. Otherwise it marshals the call there synchronously.
                        if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
                        {
                            MainWindow.This.UpdateRestartStatus();
                        }
                        else
                        {
                            BoundWindow.Dispatcher.Invoke(() => MainWindow.This.UpdateRestartStatus());
                        }

                        // Refreshing the frame and invalidating the page make the page pick up
                        // state that changed during the restart.
                        BoundWindow.PageFrame.Refresh();
                        CurrentPage.InvalidateVisual();

                        // Only a HomePage gets the TCP/IP state update, and it is awaited. The
                        // running mark is cleared only after that await finishes.
                        HomePage home = CurrentPage as HomePage;
                        if (home != null)
                        {
                            await home.UpdateTCPIPState();
                        }

                        e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                    };


                    // A TCP/IP stack set to start with NAL cannot start without a license. The
                    // user must either abandon the restart or turn StartWithNAL off before the
                    // workers run.
                    if (Security.IsRttcpIpInstalled && ConfigRtxNetworkTcpip.StartWithNAL && !MainWindow.IsTcpipLicensed)
                    {
                        MessageBoxResult reply = Error.DisplayDialog("The RT-TCP/IP Stack is configured to be started as part of the Subsystem, " +
                                "however the Stack is not licensed and cannot be started. If you continue the stack will be reconfigured " +
                                "so it is not started as part of the subsystem. Do you wish to continue?", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        // Answering No abandons the restart before either worker has started.
                        // CancelAsync on the idle progress worker only sets its pending flag.
                        if (reply == MessageBoxResult.No)
                        {
                            subsystemProgressWorker.CancelAsync();
                            MainWindow window = sender as MainWindow;

                            e.Command.SetIsRunning(false, e.Parameter, "RestartSubsystemCmdBinding");
                            // This assigns the class's static field of the same name, not the
                            // local flag captured by the workers.
                            RoutedCommands.subsystemIsStarting = false;

                            if (window != null)
                            {
                                window.PageFrame.Refresh();
                            }

                            CurrentPage.IsEnabled = true;
                            CurrentPage?.InvalidateVisual();
                            return;
                        }

                        // StartWithNAL is turned off before either worker starts, as the prompt
                        // warned.
                        ConfigRtxNetworkTcpip.StartWithNAL = false;
                        CurrentPage.IsEnabled = false;
                        // Shows the bar at 0 at once. This path then starts both workers and
                        // returns, so the force-stop check at the end of the handler is not
                        // reached from here.
                        BoundWindow.RestartProgressBar.PercentDone = 0;
                        BoundWindow.RestartProgressBar.Visibility = Visibility.Visible;
                        // The progress worker is started first so that it is already polling while
                        // the stop pass runs.
                        subsystemProgressWorker.RunWorkerAsync(e);
                        SubSystemWorker.RunWorkerAsync(e);
                        return;
                    }

                    // Both workers start on the thread pool and this handler returns at once. The
                    // command stays marked running until SubSystemWorker completes.
                    subsystemProgressWorker.RunWorkerAsync(e);
                    SubSystemWorker.RunWorkerAsync(e);

                    if (!subsystemIsStarting && stopChoice == ForceStopSubsystemChoice.ForceStop)
                    {
                        // Raised only for a forced stop, and only when there are subscribers.
                        // BeginInvoke queues the subscribers to run asynchronously on the thread
                        // pool with the current page as sender, and this handler does not wait for
                        // them.
                        SubsystemForceStopTimoutCheckerEvent?.BeginInvoke(CurrentPage, new TransitioningStateEventArgs(200), null, null);
                    }
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's IPv4 gateway from a "name gateway" parameter,
        /// then writes the stored gateway back to the ManageInterfaces page.
        /// </summary>
        public static void InitializeNetworkInterfaceIpV4Gateway(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceGatewayCmdBinding);
            SetNetworkInterfaceGatewayCmdBinding.CanExecute +=
                (sender, e) =>
                {
                    // Requires a configured subsystem, the boot configuration, general command
                    // permission and the administrator check, plus a MainWindow sender as in the
                    // restart binding.
                    if (Security.IsSubSystemConfigured &&
                        !e.Command.IsRunning() &&
                        Security.InRtxBootConfig &&
                        Security.CanCommandExecute &&
                        Security.IsUserRtx64Administrator)
                    {
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            SetNetworkInterfaceGatewayCmdBinding.Executed +=
                (sender, e) =>
                {
                    // Declared outside the try so the write-back below can read the interface even
                    // when validation failed.
                    IConfigNetworkInterface nic = null;

                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceGatewayCmdBinding");
                    e.Handled = true;

                    // Null when any page other than ManageInterfaces is current; in that case no
                    // field is written back.
                    var page = CurrentPage as ManageInterfaces;

                    // split on name, address
                    string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Commas, spaces and tabs all separate parts, and empty entries are dropped.
                    // "nic1,  gw" and "nic1 gw" both give two parts. Any other count, including a
                    // missing gateway, is rejected.
                    if (values.Length != 2)
                    {
                        Error.DisplayError("Invalid gateway.");
                    }
                    else
                    {
                        string nicName = values[0];
                        try
                        {
                            nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                            if (nic == null)
                            {
                                throw new Exception("Can not find interface " + nicName);
                            }

                            string newGateway = values[1];

                            // When the text matches the stored gateway, ignoring case, both
                            // validation and the write are skipped. Otherwise ValidateGateway runs
                            // first, so the setter is reached only if it does not throw.
                            if (String.Compare(newGateway, nic.Gateway, StringComparison.CurrentCultureIgnoreCase) != 0)
                            {
                                Validate.ValidateGateway(newGateway);
                                nic.Gateway = newGateway;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Lookup, validation and setter failures are all reported here. The
                            // page is still refreshed afterwards.
                            Error.DisplaySetException("NetworkInterface Gateway", ex);
                        }
                    }

                    // When the interface was found, the page's gateway field is reset to what the
                    // interface now holds, which is the old value after a rejected entry.
                    // Otherwise InvalidatePage receives a null action.
                    System.Action uiCode = page != null && nic != null ? () => { page.BasicGateway = nic.Gateway; } : (System.Action)null;
                    InvalidatePage(page, uiCode);

                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceGatewayCmdBinding");
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's speed and duplex mode from a "name
        /// description" parameter; the description may contain spaces.
        /// </summary>
        public static void InitializeNetworkInterfaceSpeedDuplex(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceSpeedDuplexCmdBinding);
            SetNetworkInterfaceSpeedDuplexCmdBinding.CanExecute +=
                 (sender, e) =>
                 {
                     // Gated only by the running mark, NAL configuration permission and a
                     // MainWindow sender.
                     if (!e.Command.IsRunning() &&
                         Security.CanNALConfigCommandExecute)
                     {
                         MainWindow window = sender as MainWindow;
                         if (window != null)
                         {
                             e.CanExecute = true;
                             return;
                         }
                     }
                     e.CanExecute = false;
                 };

            SetNetworkInterfaceSpeedDuplexCmdBinding.Executed +=
                (sender, e) =>
                {
                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceSpeedDuplexCmdBinding");
                    e.Handled = true;

                    // split on name, speed duplex
                    string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // At least two parts are needed. Any extra parts belong to a description that
                    // contained spaces.
                    if (values.Length < 2)
                    {
                        Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceSpeedDuplexCmd.");
                    }
                    else
                    {
                        string nicName = values[0];

                        // In case the enumeration description has spaces in it (i.e. '1000 Master') the best we
                        // can do is to rejoin values after the enum value is entered.

                        string newSpeedDuplexValue = string.Empty;
                        // For "nic1 1000 Master" the parts are nic1, 1000 and Master. This loop
                        // builds "1000 Master " and Trim removes the trailing space. Runs of
                        // separators become one space because empty parts were already removed.
                        for (int count = 1; count < values.Length; count++)
                        {
                            newSpeedDuplexValue += values[count] + " ";
                        }
                        newSpeedDuplexValue = newSpeedDuplexValue.Trim();

                        try
                        {
                            IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                            if (nic == null)
                            {
                                throw new Exception("Can not find interface " + nicName);
                            }

                            // The description text is mapped back to an enum value, with
                            // AUTO_NEGOTIATE passed as the default argument. The result is
                            // assigned without comparing it to the current setting.
                            var newVal = EnumDescriptionConverters.GetValueFromDescription<NetworkInterface.SpeedDuplexType>(newSpeedDuplexValue, NetworkInterface.SpeedDuplexType.AUTO_NEGOTIATE);

                            nic.SpeedDuplex = newVal;
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("NetworkInterface Speed Duplex", ex);
                        }
                    }

                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceSpeedDuplexCmdBinding");
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's interrupt type from a "name,description"
        /// parameter.
        /// </summary>
        public static void InitializeNetworkInterfaceInterruptType(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceInterrupTypeCmdBinding);
            SetNetworkInterfaceInterrupTypeCmdBinding.CanExecute +=
                (sender, e) =>
                {
                    // Uses the stack configuration permission, as the priority, ideal processor,
                    // IPv6 prefix and link status priority bindings also do.
                    if (!e.Command.IsRunning() &&
                        Security.CanStackConfigCommandExecute)
                    {
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            SetNetworkInterfaceInterrupTypeCmdBinding.Executed +=
                (sender, e) =>
                {
                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceInterrupTypeCmdBinding");
                    e.Handled = true;

                    // Unlike the other handlers, this one splits only on commas and tabs, so a
                    // description containing spaces stays in one part: "nic1,A B" gives nic1 and
                    // "A B". Parts after the second are ignored.
                    string[] values = e.Parameter.ToString().Split(new char[] { ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length < 2)
                    {
                        Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceInterrupTypeCmd.");
                    }
                    else
                    {
                        string nicName = values[0];
                        try
                        {
                            IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                            if (nic == null)
                            {
                                throw new Exception("Can not find interface " + nicName);
                            }

                            // UNDEFINED is passed as the default argument to the description
                            // lookup. The result is written unconditionally.
                            var newVal = EnumDescriptionConverters.GetValueFromDescription<NetworkInterface.InterruptType>(values[1], NetworkInterface.InterruptType.UNDEFINED);

                            nic.Interrupt = newVal;
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("NetworkInterface interrupt Type", ex);
                        }
                    }

                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceInterrupTypeCmdBinding");
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's interrupt thread priority from a "name
        /// number" parameter.
        /// </summary>
        public static void InitializeNetworkInterfaceInterruptPriority(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceInterruptPriorityCmdBinding);

            SetNetworkInterfaceInterruptPriorityCmdBinding.CanExecute +=
                (sender, e) =>
                {
                    if (!e.Command.IsRunning() &&
                        Security.CanStackConfigCommandExecute)
                    {
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            SetNetworkInterfaceInterruptPriorityCmdBinding.Executed +=
                 (sender, e) =>
                 {
                     e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceInterruptPriorityCmdBinding");
                     e.Handled = true;

                     string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                     // Exactly two parts are required.
                     if (values.Length != 2)
                     {
                         Error.DisplayError("Invalid interrupt thread priority.");
                     }
                     else
                     {
                         string nicName = values[0];

                         try
                         {
                             IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                             if (nic == null)
                             {
                                 throw new Exception("Can not find interface " + nicName);
                             }

                             uint newPriority;
                             // Text that does not parse as a uint, such as "-1" or "high", shows
                             // the configured range instead. A parsed value is compared and handed
                             // to the setter, and the catch below reports anything the setter
                             // throws.
                             if (!uint.TryParse(values[1], out newPriority))
                             {
                                 // The default, minimum and maximum come back boxed as objects.
                                 // Unboxing with (uint) requires each to be a boxed uint; any
                                 // other boxed type throws InvalidCastException into the catch
                                 // below.
                                 object defaultPriority, minPriority, maxPriority;
                                 Product.GetConfigValues(Product.ConfigParameter.InterruptPriority, null, null,
                                     out defaultPriority, out minPriority, out maxPriority);
                                 Error.DisplayRangeError("NetworkInterface InterruptPriority",
                                     (uint)minPriority,
                                     (uint)maxPriority, "");
                             }
                             else
                             {
                                 // Writing only on change leaves the interface untouched when the
                                 // same priority is submitted again.
                                 if (nic.InterruptPriority != newPriority)
                                 {
                                     nic.InterruptPriority = newPriority;
                                 }
                             }
                         }
                         catch (Exception ex)
                         {
                             Error.DisplaySetException("NetworkInterface InterruptPriority", ex);
                         }
                     }

                     e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceInterruptPriorityCmdBinding");
                 };
        }

        /// <summary>
        /// Binds the command that sets the processor an interface's interrupt prefers, from a "name
        /// number" parameter.
        /// </summary>
        public static void InitializeNetworkInterfaceInteruptIdealProcessor(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceInteruptIdealProcessorCmdBinding);

            SetNetworkInterfaceInteruptIdealProcessorCmdBinding.CanExecute +=
                 (sender, e) =>
                 {
                     if (!e.Command.IsRunning() &&
                         Security.CanStackConfigCommandExecute)
                     {
                         MainWindow window = sender as MainWindow;
                         if (window != null)
                         {
                             e.CanExecute = true;
                             return;
                         }
                     }
                     e.CanExecute = false;
                 };

            SetNetworkInterfaceInteruptIdealProcessorCmdBinding.Executed +=
                (sender, e) =>
                {
                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceInteruptIdealProcessorCmdBinding");
                    e.Handled = true;

                    string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length != 2)
                    {
                        Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceInteruptIdealProcessorCmd.");
                    }
                    else
                    {
                        string nicName = values[0];
                        try
                        {
                            IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                            if (nic == null)
                            {
                                throw new Exception("Can not find interface " + nicName);
                            }

                            uint newProcessor;
                            // Text that does not parse as a uint, a negative number included,
                            // shows the range message. A parsed value is compared with the current
                            // one and handed to the setter.
                            if (!uint.TryParse(values[1], out newProcessor))
                            {
                                Error.DisplayRangeError("NetworkInterface InteruptProcessor", 0, 63, "");
                            }
                            else
                            {
                                if (nic.InterruptIdealProcessor != newProcessor)
                                {
                                    nic.InterruptIdealProcessor = newProcessor;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("NetworkInterface InteruptProcessor", ex);
                        }
                    }
                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceInteruptIdealProcessorCmdBinding");
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's IPv4 address from a "name address" parameter.
        /// </summary>
        public static void InitializeNetworkInterfaceIpV4(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceIpV4AddressCmdBinding);

            SetNetworkInterfaceIpV4AddressCmdBinding.CanExecute +=
                (sender, e) =>
                {
                    // Requires a configured subsystem in addition to NAL configuration permission.
                    if (Security.IsSubSystemConfigured &&
                        !e.Command.IsRunning() &&
                        Security.CanNALConfigCommandExecute)
                    {
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            SetNetworkInterfaceIpV4AddressCmdBinding.Executed +=
                (sender, e) =>
                {
                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceIpV4AddressCmdBinding");
                    e.Handled = true;

                    // split on name, address
                    string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length != 2)
                    {
                        Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceIpV4AddressCmd.");
                    }
                    else
                    {
                        string nicName = values[0];
                        try
                        {
                            IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                            if (nic == null)
                            {
                                throw new Exception("Can not find interface " + nicName);
                            }

                            string newIpV4Address = values[1];
                            // Same compare, validate, write order as the gateway handler. An
                            // address equal to the stored one, ignoring case, is neither validated
                            // nor rewritten.
                            if (String.Compare(newIpV4Address, nic.Ipv4Address, StringComparison.CurrentCultureIgnoreCase) != 0)
                            {
                                Validate.ValidateIpV4Address(newIpV4Address);

                                nic.Ipv4Address = newIpV4Address;
                            }
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("NetworkInterface IpV4Address", ex);
                        }
                    }

                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceIpV4AddressCmdBinding");
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's IPv6 address. A missing or blank address
        /// becomes "Auto".
        /// </summary>
        public static void InitializeNetworkInterfaceIpV6(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceIpV6AddressCmdBinding);
            SetNetworkInterfaceIpV6AddressCmdBinding.CanExecute +=
                (sender, e) =>
                {
                    // Gated by the stack command permission rather than a configuration
                    // permission.
                    if (!e.Command.IsRunning() &&
                        Security.CanStackCommandExecute)
                    {
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            SetNetworkInterfaceIpV6AddressCmdBinding.Executed +=
                (sender, e) =>
                {
                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceIpV6AddressCmdBinding");
                    e.Handled = true;

                    string newAddress = string.Empty;

                    string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Any part count other than two presets "Auto". A second part, when present,
                    // overrides the preset below. "nic1" alone therefore gives Auto, and "nic1 x
                    // y" gives x.
                    if (values.Length != 2)
                    {
                        newAddress = "Auto";
                    }

                    string nicName = values[0];
                    try
                    {
                        IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                        if (nic == null)
                        {
                            throw new Exception("Can not find interface " + nicName);
                        }

                        if (values.Length > 1)
                        {
                            newAddress = values[1];
                        }

                        // Normalizes blank input to "Auto" so that the comparison and validation
                        // below see that text.
                        if (string.IsNullOrWhiteSpace(newAddress))
                        {
                            newAddress = "Auto";
                        }

                        // "Auto" goes through the same case-insensitive compare and
                        // ValidateIpV6Address call as a literal address.
                        if (String.Compare(newAddress, nic.Ipv6Address, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            Validate.ValidateIpV6Address(newAddress);

                            nic.Ipv6Address = newAddress;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface IPv6Address", ex);
                    }


                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceIpV6AddressCmdBinding");
                };
        }

        /// <summary>
        /// Binds the command that sets an interface's IPv6 prefix and writes the resulting value
        /// back to the ManageInterfaces page.
        /// </summary>
        public static void InitializeNetworkInterfaceIpv6Prefix(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceIpv6PrefixCmdBinding);

            SetNetworkInterfaceIpv6PrefixCmdBinding.CanExecute +=
                (sender, e) =>
                {
                    if (!e.Command.IsRunning() &&
                        Security.CanStackConfigCommandExecute)
                    {
                        MainWindow window = sender as MainWindow;
                        if (window != null)
                        {
                            e.CanExecute = true;
                            return;
                        }
                    }
                    e.CanExecute = false;
                };

            SetNetworkInterfaceIpv6PrefixCmdBinding.Executed +=
                 (sender, e) =>
                 {
                     string limitText = "";
                     // Kept outside the try so the write-back below can read the stored prefix
                     // even after a rejected entry.
                     IConfigNetworkInterface nic = null;
                     e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceIpv6PrefixCmdBinding");
                     e.Handled = true;

                     // split on name, prefix
                     string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                     if (values.Length != 2)
                     {
                         Error.DisplayError("Invalid IPv6 prefix.");
                     }
                     else
                     {
                         string nicName = values[0];
                         try
                         {
                             nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                             if (nic == null)
                             {
                                 throw new Exception("Can not find interface " + nicName);
                             }

                             uint newPrefix;
                             // Text that is not numeric, or is negative, is reported as a parse
                             // error and leaves the prefix unchanged. A parsed value is written
                             // only if it differs.
                             if (!uint.TryParse(values[1], out newPrefix))
                             {
                                 Error.DisplayParseError("NetworkInterface IPv6Prefix", values[1]);
                             }
                             else
                             {
                                 if (nic.Ipv6Prefix != newPrefix)
                                 {
                                     nic.Ipv6Prefix = newPrefix;
                                 }
                             }
                         }
                         catch (Exception ex)
                         {
                             Error.DisplaySetException("NetworkInterface IPv6Prefix", ex);
                         }
                     }

                     // Whatever the outcome, the page's prefix field is reset to the interface's
                     // stored prefix, so typing "abc" leaves the old value shown. If the interface
                     // was not found, the field is cleared to empty.
                     Page window = CurrentPage;
                     var page = window as ManageInterfaces;
                     if (page != null)
                     {
                         if (nic != null)
                         {
                             limitText = $"{nic.Ipv6Prefix}";
                         }

                         InvalidatePage(page, () => { page.BasicIpV6Prefix = limitText ?? ""; });
                     }

                     e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceIpv6PrefixCmdBinding");
                 };
        }

        /// <summary>
        /// Binds the command that sets an interface's link status from a "name true|false"
        /// parameter and then refreshes the ManageInterfaces page.
        /// </summary>
        public static void InitializeNetworkInterfaceLinkStatus(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceLinkStatusCmdBinding);
            SetNetworkInterfaceLinkStatusCmdBinding.CanExecute +=
                 (sender, e) =>
                 {
                     // Gated by NAL configuration permission and a MainWindow sender.
                     if (!e.Command.IsRunning() &&
                         Security.CanNALConfigCommandExecute)
                     {
                         MainWindow window = sender as MainWindow;
                         if (window != null)
                         {
                             e.CanExecute = true;
                             return;
                         }
                     }
                     e.CanExecute = false;
                 };

            SetNetworkInterfaceLinkStatusCmdBinding.Executed +=
                 (sender, e) =>
                 {
                     e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceLinkStatusCmdBinding");
                     e.Handled = true;

                     var page = CurrentPage as ManageInterfaces;

                     // split on name, linkstatus
                     string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                     if (values.Length != 2)
                     {
                         Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceLinkStatusCmd.");
                     }
                     else
                     {
                         string nicName = values[0];

                         try
                         {
                             IConfigNetworkInterface nic = ConfigRtxNetwork.GetNetworkInterfaceByName(nicName);
                             if (nic == null)
                             {
                                 throw new Exception("Can not find interface " + nicName);
                             }

                             bool newStatus;
                             // bool.TryParse accepts "true" or "false" in any letter case and
                             // allows surrounding whitespace. Values such as "1" or "yes" fail and
                             // show a parse error.
                             if (!bool.TryParse(values[1], out newStatus))
                             {
                                 Error.DisplayParseError("NetworkInterface link status", values[1]);
                             }
                             else
                             {
                                 if (nic.LinkStatus != newStatus)
                                 {
                                     nic.LinkStatus = newStatus;
                                 }
                             }
                         }
                         catch (Exception ex)
                         {
                             Error.DisplaySetException("NetworkInterface link status", ex);
                         }
                     }

                     // The page is refreshed even when the command failed; no field is written
                     // back. page is null when another page is current.
                     InvalidatePage(page);


                     e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceLinkStatusCmdBinding");
                 };
        }

        /// <summary>
        /// Binds the link status priority command. Its handler checks the part count and refreshes
        /// the ManageInterfaces page.
        /// </summary>
        public static void InitializeNetworkInterfaceLinkStatusPriority(UIElement element)
        {
            element.CommandBindings.Add(SetNetworkInterfaceLinkStatusPriorityCmdBinding);

            SetNetworkInterfaceLinkStatusPriorityCmdBinding.CanExecute +=
                 (sender, e) =>
                 {
                     if (!e.Command.IsRunning() &&
                         Security.CanStackConfigCommandExecute)
                     {
                         MainWindow window = sender as MainWindow;
                         if (window != null)
                         {
                             e.CanExecute = true;
                             return;
                         }
                     }
                     e.CanExecute = false;
                 };

            SetNetworkInterfaceLinkStatusPriorityCmdBinding.Executed +=
                (sender, e) =>
                {
                    e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceLinkStatusPriorityCmdBinding");
                    e.Handled = true;

                    var page = CurrentPage as ManageInterfaces;

                    // split on name, linkstatuspriority
                    string[] values = e.Parameter.ToString().Split(new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Two parts are required, otherwise an error is shown. In both cases the page
                    // is then refreshed and the running mark cleared.
                    if (values.Length != 2)
                    {
                        Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceLinkStatusPriorityCmd.");
                    }
                    else
                    {
                        string nicName = values[0];
                    }

                    InvalidatePage(page);


                    e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceLinkStatusPriorityCmdBinding");

                };
        }
    }
}
