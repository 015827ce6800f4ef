/*
 * Routed commands that change real-time network settings and start or stop the NAL, the TCP/IP
 * stack and the subsystem. Each setting command parses its parameter, writes one ConfigRtxNetwork
 * value, reports failures through Error, and then has the ConfigStackBehavior page reread the
 * value. The start/stop commands read an empty or null parameter as start and anything else as
 * stop. They run the slow call on a separate thread behind a BackgroundWorker. The static flags
 * error and ERRORStartingSubSystem let a NAL or stack start that first launched the subsystem stop
 * waiting when that launch fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using SubsystemState = RennoLix.RTX64.Control.SubsystemState;


namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region NetworkConfig
        #region NetworkConfig TIMERS

        //------------------------------------------------------------------------
        //
        // Stack Timer 
        //
        #region StackTimer
        private static readonly RoutedUICommand _setStackPriorityCmd = new RoutedUICommand("Set the Stack Timer Priority Configuration", "SetStackTimerPriorityCmd", typeof(RoutedCommands));
        /// <summary>
        /// Read-only accessor for the single static command instance, so every binding and control
        /// refers to the same command object.
        /// </summary>
        public static RoutedUICommand SetStackPriorityCmdB
        {
            get { return _setStackPriorityCmd; }
        }
        /// <summary>
        /// Changes the stack timer priority. The command is marked running first, and the
        /// CanExecute handler below refuses while e.Command.IsRunning() is true, so the control
        /// stays disabled for the length of the change.
        /// </summary>
        static void SetStackPriorityCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // This mark is paired with the SetIsRunning(false) at the end of the method. The
            // try/catch around the setter keeps a failing write from skipping that call.
            e.Command.SetIsRunning(true, e.Parameter, nameof(SetStackPriorityCmdBinding));
            e.Handled = true;

            // The cast yields null when another page is showing. The refresh lambda below uses ?.
            // so it then does nothing.
            var page = CurrentPage as ConfigStackBehavior;
            // Only a parse failure shows the 1 to 127 range message. For example "abc" or "-5"
            // fails parsing, while "300" parses and goes straight on to the setter, whose own
            // exception, if any, is reported by DisplaySetException.
            if (!UInt32.TryParse(e.Parameter.ToString(), out uint val))
            {
                Error.DisplayRangeError("stack priority", 1, 127, "");
            }
            else if (ConfigRtxNetworkTcpip.TimerPriority != val)
            {
                // The write is skipped when the stored priority already equals the parsed value,
                // so sending the same value again causes no configuration write.
                try
                {
                    ConfigRtxNetworkTcpip.TimerPriority = val;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack priority", ex);
                }
            }

            // The page is refreshed on every path, including parse and set failures, so the
            // control shows the value actually stored rather than what was typed.
            InvalidatePage(page, () => page?.UpdateStackTimerPriority());
            e.Command.SetIsRunning(false, e.Parameter, nameof(SetStackPriorityCmdBinding));
        }
        /// <summary>
        /// Disabled while the command is running or when the user lacks stack configuration rights.
        /// When both checks pass, CanExecute becomes true only for a MainWindow sender; any other
        /// sender leaves CanExecute at its incoming value.
        /// </summary>
        static void SetStackPriorityCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion StackTimer

        //
        // Stack Interval 
        //
        #region StackInterval
        private static readonly RoutedUICommand _setStackIntervalCmd = new RoutedUICommand("Set the Stack Timer Interval", "SetStackIntervalCmd", typeof(RoutedCommands));
        public static RoutedUICommand StackTickIntervalCmdB
        {

            // Same single-instance accessor pattern as the other commands in this file.
            get { return _setStackIntervalCmd; }
        }

        /// <summary>
        /// Same flow as the priority command, with two differences: the interval is written even
        /// when it equals the current value, and a parse failure reports a 1 to 1000 millisecond
        /// range.
        /// </summary>
        static void StackTickIntervalCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {

            e.Command.SetIsRunning(true, e.Parameter, nameof(StackTickIntervalCmdBinding));
            e.Handled = true;

            var page = CurrentPage as ConfigStackBehavior;
            // A parsed value outside 1 to 1000 is not rejected here. It is passed to the
            // TickInterval setter, and any exception it throws is shown by DisplaySetException.
            if (!uint.TryParse(e.Parameter.ToString(), out uint intervalTicks))
            {
                Error.DisplayRangeError("stack interval time", 1, 1000, " milliseconds");
            }
            else
            {
                try
                {
                    ConfigRtxNetworkTcpip.TickInterval = intervalTicks;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack interval time", ex);
                }
            }

            // Refreshes the interval display whether or not the write succeeded, so a rejected
            // value is replaced by the stored one.
            InvalidatePage(page, () => page?.UpdateStackTimerInterval());
            e.Command.SetIsRunning(false, e.Parameter, nameof(StackTickIntervalCmdBinding));
        }
        /// <summary>
        /// Same gating as the priority command: off while running or without stack configuration
        /// rights, and on only for a MainWindow sender.
        /// </summary>
        static void StackTickIntervalCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion StackInterval

        //
        // Stack Execute Priority 
        //
        #region StackExecutePriority
        private static readonly RoutedUICommand _setStackExecutePriorityCmd = new RoutedUICommand("Set the Stack Timer Execution Priority", "SetStackTimerExecutePriorityCmdB", typeof(RoutedCommands));
        public static RoutedUICommand SetStackTimerExecutePriorityCmdB
        {
            get { return _setStackExecutePriorityCmd; }
        }

        /// <summary>
        /// Sets the priority at which the stack timer work executes. Unlike the timer priority, the
        /// range message allows 0. An unchanged value is not written again.
        /// </summary>
        static void SetStackTimerExecutePriorityCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(SetStackTimerExecutePriorityCmdBinding));
            e.Handled = true;
            var page = CurrentPage as ConfigStackBehavior;
            // Parsing as UInt32 rejects negative text such as "-1", which leads to the 0 to 127
            // message. Values above 127 still reach the setter.
            if (!UInt32.TryParse(e.Parameter.ToString(), out UInt32 val))
            {
                Error.DisplayRangeError("stack timer execute priority", 0, 127, "");
            }
            else if (ConfigRtxNetworkTcpip.TimerExecutePriority != val)
            {
                try
                {
                    ConfigRtxNetworkTcpip.TimerExecutePriority = val;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack timer execute priority", ex);
                }
            }

            // Rereads the execute priority from the stored configuration on every path, including
            // failures.
            InvalidatePage(page, () => page?.UpdateStackTimerExecutePriority());
            e.Command.SetIsRunning(false, e.Parameter, nameof(SetStackTimerExecutePriorityCmdBinding));
        }

        /// <summary>
        /// Same gating as the other stack timer commands.
        /// </summary>
        static void SetStackTimerExecutePriorityCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion StackExecutePriority

        //
        // Stack Timer Ideal Processor 
        //
        #region Stack Timer Ideal Processor
        private static readonly RoutedUICommand _setStackTimerIdealProcessorCmd = new RoutedUICommand("Set the Stack Timer Ideal Processor", "SetStackTimerIdealProcessorCmdB", typeof(RoutedCommands));
        public static RoutedUICommand SetStackTimerIdealProcessorCmdB
        {
            get { return _setStackTimerIdealProcessorCmd; }
        }
        /// <summary>
        /// Writes the processor the stack timer should prefer. Non-numeric input gets a parse error
        /// that names the raw parameter rather than a range message, because no range is checked in
        /// this method.
        /// </summary>
        static void SetStackTimerIdealProcessorCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(SetStackTimerIdealProcessorCmdBinding));
            e.Handled = true;

            var page = CurrentPage as ConfigStackBehavior;
            if (!UInt32.TryParse(e.Parameter.ToString(), out UInt32 val))
            {
                Error.DisplayParseError("stack timer ideal processor", e.Parameter);
            }
            else
            {
                try
                {
                    // The value is written even if it is unchanged. A value the configuration
                    // rejects surfaces through DisplaySetException.
                    ConfigRtxNetworkTcpip.TimerIdealProcessor = val;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack timer ideal processor", ex);
                }
            }

            // The processor field is refreshed from the stored setting whatever the outcome above.
            InvalidatePage(page, () => page?.UpdateStackProcessor());
            e.Command.SetIsRunning(false, e.Parameter, nameof(SetStackTimerIdealProcessorCmdBinding));
        }

        /// <summary>
        /// Stricter than the other timer commands: it also requires a configured subsystem, which
        /// is checked before the running mark and the rights.
        /// </summary>
        static void SetStackTimerIdealProcessorCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!Security.IsSubSystemConfigured ||
                e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion Stack Timer Ideal Processor
        #endregion NetworkConfig TIMERS


        #region NetworkConfig  VERBOSE MODE
        private static readonly RoutedUICommand _setStackVerboseModeCmd = new RoutedUICommand("Set the Stack Verbose mode", "SetStackVerboseModeCmdB", typeof(RoutedCommands));
        public static RoutedUICommand StackVerboseModeCmdB
        {
            get { return _setStackVerboseModeCmd; }
        }
        /// <summary>
        /// Switches network verbose output. Boolean.TryParse accepts "true" and "false" in any
        /// casing, such as the "True" a checkbox value gives from ToString. Text like "1" or "yes"
        /// is a parse error.
        /// </summary>
        static void StackVerboseModeCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(StackVerboseModeCmdBinding));
            e.Handled = true;

            var page = CurrentPage as ConfigStackBehavior;
            if (!Boolean.TryParse(e.Parameter.ToString(), out Boolean val))
            {
                Error.DisplayParseError("stack verbose mode", e.Parameter);
            }
            else
            {
                try
                {
                    // This writes ConfigRtxNetwork.Verbose, a network-wide setting, rather than a
                    // ConfigRtxNetworkTcpip value like the timer commands.
                    ConfigRtxNetwork.Verbose = val;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stack verbose mode", ex);
                }
            }

            InvalidatePage(page, () => page?.UpdateNetworkVerboseMode());
            e.Command.SetIsRunning(false, e.Parameter, nameof(StackVerboseModeCmdBinding));
        }

        /// <summary>
        /// Same gating as the stack timer commands: off while running or without stack
        /// configuration rights.
        /// </summary>
        static void StackVerboseModeCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion NetworkConfig  VERBOSE MODE

        #region NetworkConfig  START STACK WITH NAL
        private static readonly RoutedUICommand _setStartStackwithNalCmd = new RoutedUICommand("Start the TCP/IP Stack with the NAL", "StartNetworkwithNalCmdB", typeof(RoutedCommands));
        public static RoutedUICommand StartStackwithNalCmd
        {
            get { return _setStartStackwithNalCmd; }
        }
        /// <summary>
        /// Stores whether the TCP/IP stack starts together with the NAL. It only writes the flag
        /// through ConfigRtxNetwork.TCPIPStack; nothing is started or stopped here.
        /// </summary>
        static void StartNetworkwithNalCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(StartNetworkwithNalCmdBinding));
            e.Handled = true;

            var page = CurrentPage as ConfigStackBehavior;
            if (!Boolean.TryParse(e.Parameter.ToString(), out Boolean val))
            {
                Error.DisplayParseError("start the network with NAL", e.Parameter);
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.TCPIPStack.StartWithNAL = val;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("start the network with NAL", ex);
                }
            }

            // The page rereads the flag so the checkbox reflects the stored value after a failed
            // write.
            InvalidatePage(page, () => page?.UpdateStartStackwithNal());
            e.Command.SetIsRunning(false, e.Parameter, nameof(StartNetworkwithNalCmdBinding));
        }


        /// <summary>
        /// Uses stack configuration rights, like the timer commands.
        /// </summary>
        static void StartNetworkwithNalCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion NetworkConfig  START STACK WITH NAL Button

        #region NetworkConfig  START NAL WITH SUBSYSTEM
        private static readonly RoutedUICommand _setStartNalWithSubsystemCmd = new RoutedUICommand("Start the NAL with the Subsystem", "StartNalWithSubSystemCmdB", typeof(RoutedCommands));
        public static RoutedUICommand StartNalWithSubsystemCmd
        {
            get { return _setStartNalWithSubsystemCmd; }
        }
        /// <summary>
        /// Stores whether the NAL starts with the subsystem. The start/stop handlers below read
        /// ConfigRtxNetworkNal.StartWithSubsystem when they decide what a subsystem start will
        /// bring up.
        /// </summary>
        static void StartNalWithSubSystemCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(StartNalWithSubSystemCmdBinding));
            e.Handled = true;

            var page = CurrentPage as ConfigStackBehavior;
            if (!Boolean.TryParse(e.Parameter.ToString(), out Boolean val))
            {
                Error.DisplayParseError("start the Nal with the subsystem", e.Parameter);
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.NALStack.StartWithSubsystem = val;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("start the Nal with the subsystem", ex);
                }
            }

            InvalidatePage(page, () => page?.UpdateStartNalWithSubsystem());
            e.Command.SetIsRunning(false, e.Parameter, nameof(StartNalWithSubSystemCmdBinding));
        }

        /// <summary>
        /// Gated on NAL configuration rights rather than stack rights, unlike the other commands in
        /// this region.
        /// </summary>
        static void StartNalWithSubSystemCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||
                !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            else if (sender is MainWindow win)
            {
                e.CanExecute = true;
            }
        }
        #endregion NetworkConfig  START NAL WITH SUBSYSTEM Button
        #endregion NetworkConfig

        #region START STOP Commands 
        #region Start and Stop the NAL
        private static readonly RoutedUICommand _startStopNALCmd = new RoutedUICommand("Start or Stop the Network Abstraction Layer (NAL)", "StartStopNALCmdB", typeof(RoutedCommands));
        public static RoutedUICommand StartStopNALCmdB
        {
            get
            {
                return _startStopNALCmd;
            }
        }

        /// <summary>
        /// Starts or stops the NAL. If a start is requested while the subsystem is not STARTED, it
        /// starts the subsystem first. It attaches the worker handlers on first use, adds a
        /// one-shot completion handler, shows the starting or stopping text, and runs NALworker.
        /// The command stays marked running until that completion handler clears the mark.
        /// </summary>
        static void StartStopNALCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(StartStopNALCmdBinding));
            e.Handled = true;

            // At most one of the two page casts succeeds. Both results are kept for the status
            // text set now and in the completion handler.
            var win = sender as MainWindow;
            var homepage = CurrentPage as HomePage;
            var networkConfigPage = CurrentPage as ConfigStackBehavior;

            // An empty or null parameter means start and any other text means stop. For example,
            // Execute("") starts the NAL and Execute("stop") stops it.
            var starting = (string.IsNullOrEmpty(e.Parameter?.ToString()));
            var startnal = false;
            var startingsubsystem = false;
            // error is static and shared with the NAL and stack workers. Clearing it here drops a
            // failure left from an earlier run before this run's worker reads it.
            error = false;

            #region Check if we need to start the subbsystem first.
            // Only a start with the subsystem not yet STARTED launches the subsystem. A stop never
            // does.
            if (starting && ControlSubsystem.StateEx != SubsystemState.STARTED)
            {
                startingsubsystem = true;
                // The subsystem command is raised with an empty parameter, which this file's
                // handlers read as start. Its work runs on its own worker, so the subsystem may
                // still be coming up when NALworker runs. startingsubsystem is passed on so the
                // NAL worker waits for it.
                StartSubsystemCmd.Execute("", sender as UIElement);
                // startnal records that the subsystem start is configured to bring the NAL up by
                // itself.
                if (ConfigRtxNetworkNal.StartWithSubsystem)
                {
                    startnal = true;
                }
            }
            #endregion Check if we need to Start the subbsystem first.

            // The progress and work handlers are attached only once because NALworker is reused across runs.
            // Attaching them again would make each event fire once per earlier run.
            if (!_nalIsInitialized)
            {
                // The page is read from CurrentPage when each progress event arrives, so the
                // status goes to whichever HomePage is showing at that moment, not to the page
                // captured at the first call.
                NALworker.ProgressChanged +=
                    new ProgressChangedEventHandler(
                        delegate (object o, ProgressChangedEventArgs args)
                        {
                            // The ReportProgress(0, ...) call in DoWork falls into this early
                            // return, so only the values 1 and 50 change the status text.
                            if (!(o is BackgroundWorker b) || b.CancellationPending || args.ProgressPercentage == 0)
                            {
                                return;
                            }
                            var page = CurrentPage as HomePage;
                            if (page == null)
                                return;
                            // Without NALWorkerData as user state, the handler assumes a start and
                            // shows "starting.".
                            if (!(args.UserState is NALWorkerData workerData))
                            {
                                page.NalStatus = "starting.";
                                return;
                            }

                            page.NalStatus = workerData.Starting ? "starting." : "stopping.";
                        });
                // DoWork runs on the BackgroundWorker thread. It disables the current page and
                // runs the start or stop call on a separate thread. It blocks until that thread
                // signals, then polls until the NAL reaches the requested state or a failure flag
                // is set.
                NALworker.DoWork +=
                    new DoWorkEventHandler(
                        delegate (object o, DoWorkEventArgs args)
                        {
                            // Dispatcher.Invoke is needed because IsEnabled belongs to the UI
                            // thread. The page is enabled again by the completion handler, not
                            // here.
                            CurrentPage.Dispatcher.Invoke(new Func<bool>(() => CurrentPage.IsEnabled = false));
                            var arg = args.Argument;
                            // An argument of another type throws. BackgroundWorker passes that
                            // exception to RunWorkerCompleted as args.Error, so the completion
                            // handler still runs and enables the page again.
                            if (!(arg is NALWorkerData workerData))
                            {
                                throw new Exception("Internal error");
                            }
                            NALworker.ReportProgress(0, workerData);
                            // This event is set in the worker thread's finally, so the wait below
                            // returns whether the call succeeded, failed or returned early.
                            AutoResetEvent wait = new AutoResetEvent(false);

                            var thread = new Thread(new ThreadStart(delegate ()
                            {
                                NALworker.ReportProgress(1, workerData);
                                try
                                {
                                    // When this command started the subsystem, the thread polls
                                    // its state every 200 ms until it is STARTED or
                                    // ERRORStartingSubSystem is set by the subsystem handler. The
                                    // loop has no timeout of its own.
                                    if (workerData.Waitforsubsystem)
                                    {
                                        while (!ERRORStartingSubSystem)
                                        {
                                            Thread.Sleep(200);
                                            if (ControlSubsystem.StateEx == SubsystemState.STARTED)
                                                break;
                                        }
                                        // After a failed subsystem start the NAL call is skipped.
                                        // The return still passes through finally, so wait is set.
                                        if (error || ERRORStartingSubSystem)
                                            return;
                                    }

                                    // A start skips StartNAL when the data marks it as starting
                                    // from the subsystem, leaving the NAL to the subsystem start.
                                    // A stop always calls StopNAL and discards its result.
                                    if (workerData.Starting && !workerData.StartingFromSubsystem)
                                    {
                                        ControlSubsystem.StartNAL();
                                    }
                                    else if (!workerData.Starting)
                                    {
                                        _ = ControlSubsystem.StopNAL();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Setting the shared error flag ends the polling loop below
                                    // and suppresses the separate "Failed to" message.
                                    error = true;
                                    Error.DisplayException("Error " + (workerData.Starting ? "starting" : "stopping") + " the network!", ex);
                                    Thread.Sleep(0);
                                }
                                finally
                                {
                                    wait.Set();
                                }
                            }));
                            thread.Start();
                            // Blocks the BackgroundWorker thread, not the UI thread, until the
                            // worker thread's finally sets wait.
                            WaitHandle.WaitAny(new WaitHandle[] { wait });
                            try
                            {
                                // Progress 50 updates the status text through the progress handler
                                // while the state is being polled.
                                NALworker.ReportProgress(50, workerData);
                                bool done;
                                // Polls Started with no delay between reads until it equals the
                                // requested direction or a failure flag is set. A read that throws
                                // counts as not started. A stop can therefore finish when the NAL
                                // state becomes unreadable, while a start keeps polling.
                                do
                                {
                                    bool isNalStarted;
                                    try
                                    {
                                        isNalStarted = ConfigRtxNetworkNal.Started;
                                    }
                                    catch (Exception)
                                    {
                                        isNalStarted = false;
                                    }
                                    // For a stop, Starting is false, so the loop ends once Started
                                    // reads false. For a start it ends once Started reads true.
                                    bool stateReachedOrFailed = (isNalStarted == workerData.Starting) || error || ERRORStartingSubSystem;
                                    if (stateReachedOrFailed)
                                    {
                                        // Sleep(0) only gives up the rest of the current time
                                        // slice before the loop exits.
                                        Thread.Sleep(0);
                                        done = true;
                                    }
                                    else
                                    {
                                        done = false;
                                    }
                                } while (!done);

                                // Started is read again after the loop. The failure message
                                // appears only when this second read differs from the request and
                                // neither failure flag is set, since those cases already showed
                                // their own error. If this read throws, the outer catch reports
                                // it.
                                if (ConfigRtxNetworkNal.Started != workerData.Starting && !error && !ERRORStartingSubSystem)
                                {
                                    Error.DisplayError("Failed to " + (workerData.Starting ? "start" : "stop") + " the network!");

                                    // Adjust the startup status
                                    updateNalStatusOnPage(homepage, networkConfigPage,
                                        starting);
                                }
                                // The restart status is refreshed after every start attempt. After
                                // a stop it is not refreshed here.
                                if (workerData.Starting)
                                {
                                    //Refresh the status of the program so it 
                                    //indicates that there is a restart required
                                    //This uses the UIThread so the appropriate
                                    //window updates
                                    if ((BoundWindow == null) ||
                                        (BoundWindow.Dispatcher.CheckAccess()))
                                    {
                                        // Called directly when there is no bound window or this
                                        // thread already owns its dispatcher. Otherwise the Invoke
                                        // below runs the same call on the window's thread and
                                        // waits for it.
                                        MainWindow.This.UpdateRestartStatus();
                                    }
                                    else
                                    {
                                        BoundWindow.Dispatcher.Invoke(new Action(() =>
                                            {
                                                MainWindow.This.UpdateRestartStatus();
                                            }));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // homepage, networkConfigPage and starting here come from the call
                                // that first attached this handler, because the handler is
                                // attached only once.
                                Error.DisplayException("Error " + (workerData.Starting ? "starting" : "stopping"), ex);
                                updateNalStatusOnPage(homepage, networkConfigPage, starting);
                            }
                        });
                // Set only after both handlers are attached, so later calls go straight on to the
                // completion handler.
                _nalIsInitialized = true;
            }

            // The completion handler is attached for each run and removes itself, so it uses the
            // pages, starting and e of this run.
            RunWorkerCompletedEventHandler nalCompleted = null;
            // Declared as null first so the delegate can refer to itself and detach before doing
            // its work. Without the detach, every later run would invoke it again with stale pages
            // and a stale e.
            nalCompleted = delegate (object o, RunWorkerCompletedEventArgs args)
            {
                NALworker.RunWorkerCompleted -= nalCompleted;
                // Updates the NAL status on this run's pages, enables the page disabled in DoWork,
                // and clears the running mark so the command can be used again.
                updateNalStatusOnPage(homepage, networkConfigPage, starting);
                CurrentPage.Dispatcher.Invoke(new Func<bool>(() => CurrentPage.IsEnabled = true));
                win?.PageFrame.Refresh();
                e.Command.SetIsRunning(false, e.Parameter, nameof(StartStopNALCmdBinding));
            };
            NALworker.RunWorkerCompleted += nalCompleted;

            // The status text is set before the worker starts, so the page shows the change at
            // once.
            if (homepage != null)
            {
                homepage.NalStatus = starting ? "starting." : "stopping.";
            }

            if (networkConfigPage != null)
            {
                networkConfigPage.NalStatusSentence = starting ? "starting" : "stopping";
            }
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy, so a
            // run must finish before the next one is requested. The argument order is starting,
            // startnal, startingsubsystem.
            NALworker.RunWorkerAsync(new NALWorkerData(starting, startnal, startingsubsystem));
        }

        /// <summary>
        /// The checks go from environment to rights to state. A MainWindow sender, a configured
        /// subsystem and an RTX boot configuration come first, then the running mark and the user's
        /// rights.
        /// </summary>
        static void StartStopNALCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((!(sender is MainWindow win)) ||
                (!Security.IsSubSystemConfigured) ||
                (!Security.InRtxBootConfig))
            {
                e.CanExecute = false;
                return;
            }
            if (e.Command.IsRunning() ||
                !Security.CanNalCommandExecute ||
                !Security.IsUserRtx64Administrator)
            {
                e.CanExecute = false;
                return;
            }

            var starting = (string.IsNullOrEmpty(e.Parameter?.ToString()));
            var subsystem = ControlSubsystem.StateEx == SubsystemState.STARTED;
            // The NAL must be installed and configured and not already in the requested state, and
            // a stop also needs a STARTED subsystem. Example: a start with IsNALRunning false
            // gives false != true, so it is allowed. A stop with the subsystem not STARTED gives
            // false.
            var newstate = ((IsNALInstalledAndConfigured) && (IsNALRunning != starting) && ((starting) ? true : subsystem));
            // CanExecute is written, and the page invalidated, only when the answer changes, so a
            // repeated query does not redraw the page.
            if (newstate != e.CanExecute)
            {
                e.CanExecute = newstate;
                CurrentPage.InvalidateVisual();
            }
        }
        #endregion Start and Stop the NAL

        #region Start and Stop the TCPIP Stack
        private static readonly RoutedUICommand _startStopStackCmd = new RoutedUICommand("Start or Stop the TCPIP Stack", "StartStopStackCmdB", typeof(RoutedCommands));
        public static RoutedUICommand StartStopStackCmdB
        {
            get
            {
                return _startStopStackCmd;
            }
        }

        /// <summary>
        /// Starts or stops the real-time TCP/IP stack with the same structure as the NAL command,
        /// using Stackworker, StackWorkerData and the TCPIP status properties.
        /// </summary>
        static void StartStopStackCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, nameof(StartStopStackCmdBinding));
            e.Handled = true;

            var win = sender as MainWindow;

            var homepage = CurrentPage as HomePage;
            var networkConfigPage = CurrentPage as ConfigStackBehavior;

            // Same convention as the NAL command: empty or null means start, any other text means
            // stop.
            var starting = (string.IsNullOrEmpty(e.Parameter?.ToString()));
            var startnal = false;
            var startingsubsystem = false;

            error = false;

            #region Check if we need to start the subbsystem first.
            if (starting && ControlSubsystem.StateEx != SubsystemState.STARTED)
            {
                startingsubsystem = true;
                // _startingFromStack stays true until the subsystem command's completion handler
                // clears it.
                _startingFromStack = true;
                StartSubsystemCmd.Execute("", sender as UIElement);
                // The NAL comes up with the subsystem only if the stack is set to start with the
                // NAL and the NAL is set to start with the subsystem. Both must hold for startnal.
                if ((ConfigRtxNetworkTcpip.StartWithNAL) && (ConfigRtxNetworkNal.StartWithSubsystem))
                {
                    startnal = true;
                }
            }
            #endregion Check if we need to Start the subbsystem first.

            // As with the NAL worker, the progress and work handlers are attached once. They capture the pages,
            // starting and e from the first call only.
            if (!_stackisInitialized)
            {
                // Progress 0 or a cancelled worker changes nothing. Otherwise the HomePage takes
                // precedence over the configuration page, and without StackWorkerData the text
                // assumes a start.
                Stackworker.ProgressChanged +=
                    new ProgressChangedEventHandler(
                        delegate (object o, ProgressChangedEventArgs args)
                        {
                            if (!(o is BackgroundWorker b) || b.CancellationPending || args.ProgressPercentage == 0)
                            {
                                return;
                            }
                            if (args.UserState is StackWorkerData workerData)
                            {
                                if (homepage != null)
                                {
                                    homepage.TCPIPStatus = workerData.Starting ? "starting." : "stopping.";
                                    return;
                                }
                                else if (networkConfigPage != null)
                                {
                                    networkConfigPage.TCPIPStatusSentence = workerData.Starting ? "starting" : "stopping";
                                    return;
                                }
                            }
                            else
                            {
                                if (homepage != null)
                                {
                                    homepage.TCPIPStatus = "starting.";
                                    return;
                                }
                                else if (networkConfigPage != null)
                                {
                                    networkConfigPage.TCPIPStatusSentence = "starting";
                                    return;
                                }
                            }
                        });
                // Same DoWork pattern as the NAL worker: disable the page, run the call on its own
                // thread, wait for its signal, then poll ConfigRtxNetworkTcpip.Started.
                Stackworker.DoWork +=
                    new DoWorkEventHandler(
                        delegate (object o, DoWorkEventArgs args)
                        {
                            CurrentPage.Dispatcher.Invoke(new Func<bool>(() => CurrentPage.IsEnabled = false));
                            var arg = args.Argument;
                            if (!(arg is StackWorkerData workerData))
                            {
                                throw new Exception("Internal error");
                            }
                            Stackworker.ReportProgress(0, workerData);
                            AutoResetEvent wait = new AutoResetEvent(false);

                            var thread = new Thread(new ThreadStart(delegate ()
                            {
                                Stackworker.ReportProgress(1, workerData);
                                try
                                {
                                    // Waits in 200 ms steps for the subsystem started by this
                                    // command. It leaves early only when ERRORStartingSubSystem is
                                    // set.
                                    if (workerData.Waitforsubsystem)
                                    {
                                        while (!ERRORStartingSubSystem)
                                        {
                                            Thread.Sleep(200);
                                            if (ControlSubsystem.StateEx == SubsystemState.STARTED)
                                                break;
                                        }
                                        if (error || ERRORStartingSubSystem)
                                            return;
                                    }

                                    // A start that the subsystem start will cover skips
                                    // StartTcpipStack. A stop first waits for attached processes,
                                    // then stops the stack and discards the result.
                                    if (workerData.Starting && !workerData.StartingFromSubsystem)
                                    {
                                        ControlSubsystem.StartTcpipStack();
                                    }
                                    else if (!workerData.Starting)
                                    {
                                        WaitforRTTCP_IPAttachedProcessToExit(5000);
                                        //Wait to if an RTTCP/IP attached process (like RtPing) to exits so the subsytem can stop
                                        _ = ControlSubsystem.StopTcpipStack();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The shared error flag ends the polling below and suppresses
                                    // the "Failed to" message.
                                    error = true;

                                    Error.DisplayException("Error " + (workerData.Starting ? "starting" : "stopping") + " the real-time TCP/IP stack!", ex);
                                    Thread.Sleep(0);
                                }
                                finally
                                {
                                    wait.Set();
                                }

                            }));
                            thread.Start();
                            WaitHandle.WaitAny(new WaitHandle[] { wait });

                            try
                            {
                                Stackworker.ReportProgress(50, workerData);
                                bool done;
                                // Polling ends when Started matches the request or a failure flag
                                // is set. A read that throws counts as stopped.
                                do
                                {
                                    bool isStarted;
                                    try
                                    {
                                        isStarted = ConfigRtxNetworkTcpip.Started;
                                    }
                                    catch (Exception)
                                    {
                                        isStarted = false;
                                    }
                                    done = (isStarted == workerData.Starting) || error || ERRORStartingSubSystem;
                                    if (done)
                                    {
                                        Thread.Sleep(0);
                                    }
                                } while (!done);
                                // Unlike the NAL worker, the restart status is refreshed after a
                                // stop too, whenever Started matches the request. A mismatch with
                                // a failure flag set shows nothing more here.
                                if (ConfigRtxNetworkTcpip.Started != workerData.Starting)
                                {
                                    if (!error && !ERRORStartingSubSystem)
                                    {
                                        Error.DisplayError("Failed to " + (workerData.Starting ? "start" : "stop") + " the real-time TCP/IP stack!");
                                    }
                                }
                                else
                                {
                                    //Refresh the status of the program so it 
                                    //indicates that there is a restart required
                                    //This uses the UIThread so the appropriate
                                    //window updates
                                    if ((BoundWindow == null) ||
                                        (BoundWindow.Dispatcher.CheckAccess()))
                                    {
                                        MainWindow.This.UpdateRestartStatus();
                                    }
                                    else
                                    {
                                        BoundWindow.Dispatcher.Invoke(new Action(() =>
                                        {
                                            MainWindow.This.UpdateRestartStatus();
                                        }));
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A throw from the status reads or the restart refresh is reported
                                // here and does not reach RunWorkerCompleted as an error.
                                Error.DisplayException("Error " + (workerData.Starting ? "starting" : "stoping"), ex);
                            }

                            return;
                        });
                _stackisInitialized = true;
            }

            // The completion handler is attached for each run and removes itself, so it uses the
            // pages, starting and e of this run.
            RunWorkerCompletedEventHandler stackCompleted = null;
            // One-shot handler like the NAL one. It writes the final "started." or "stopped." text
            // for the requested direction without rereading Started.
            stackCompleted = delegate (object o, RunWorkerCompletedEventArgs args)
            {
                Stackworker.RunWorkerCompleted -= stackCompleted;
                if (homepage != null)
                {
                    homepage.TCPIPStatus = starting ? "started." : "stopped.";
                }
                if (networkConfigPage != null)
                {
                    networkConfigPage.TCPIPStatusSentence = starting ? "started" : "stopped";
                }
                // Enables the page disabled by DoWork, on the page's own dispatcher.
                CurrentPage.Dispatcher.Invoke(new Func<bool>(() => CurrentPage.IsEnabled = true));
                win?.PageFrame.Refresh();
                e.Command.SetIsRunning(false, e.Parameter, nameof(StartStopStackCmdBinding));
            };
            Stackworker.RunWorkerCompleted += stackCompleted;

            if (homepage != null)
            {
                homepage.TCPIPStatus = starting ? "starting." : "stopping.";
            }
            if (networkConfigPage != null)
            {
                networkConfigPage.TCPIPStatusSentence = starting ? "starting" : "stopping";
            }
            Stackworker.RunWorkerAsync(new StackWorkerData(starting, startnal, startingsubsystem));
        }

        /// <summary>
        /// The licence check comes first, so an unlicensed stack is disabled regardless of the
        /// other checks. The rest follows the NAL rules, except that CanExecute is assigned on
        /// every query.
        /// </summary>
        static void StartStopStackCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!MainWindow.IsTcpipLicensed)
            {
                e.CanExecute = false;
                return;
            }
            if ((!(sender is MainWindow win)) ||
                (!Security.IsSubSystemConfigured) ||
                (!Security.IsRttcpIpInstalled) ||
                (!Security.InRtxBootConfig))
            {
                e.CanExecute = false;
                return;
            }
            if (e.Command.IsRunning() ||
                !Security.CanStackCommandExecute ||
                !Security.IsUserRtx64Administrator)
            {
                e.CanExecute = false;
                return;
            }
            var starting = (string.IsNullOrEmpty(e.Parameter?.ToString()));
            var subsystem = ControlSubsystem.StateEx == SubsystemState.STARTED;

            // Example: a stop with the stack running and the subsystem STARTED gives (true !=
            // false) and true, so it is enabled. The same stop with the subsystem down is
            // disabled.
            e.CanExecute = IsStackInstalledAndConfigured && ((IsStackRunning != starting) && ((starting) ? true : subsystem));
        }
        #endregion Start and Stop the TCPIP Stack

        #region Start and Stop the SUBSYSTEM
        private static readonly RoutedUICommand _startSubsystemCmd = new RoutedUICommand("Start or Stop the Subsystem", "StartSubSystemCommand", typeof(RoutedCommands));
        public static RoutedUICommand StartSubsystemCmdB
        {
            get
            {
                return _startSubsystemCmd;
            }
        }

        /// <summary>
        /// Starts or stops the subsystem on a new BackgroundWorker created for each call, so its
        /// handlers are attached every time and use this call's e, starting and stopChoice. A stop
        /// needs AllowSubSystemToStop to agree. A start may first ask about an unlicensed stack
        /// that is configured to start with the subsystem.
        /// </summary>
        static void StartSubSystemCommandBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // subsystemIsStarting uses IsNullOrWhiteSpace, while starting below uses
            // IsNullOrEmpty. A parameter made only of spaces therefore sets this flag yet is
            // handled as a stop.
            if (string.IsNullOrWhiteSpace(e.Parameter?.ToString()))
            {
                subsystemIsStarting = true;
            }

            e.Command.SetIsRunning(true, e.Parameter, nameof(StartSubSystemCommandBinding));
            e.Handled = true;

            ForceStopSubsystemChoice stopChoice = ForceStopSubsystemChoice.Cancel;

            // AllowSubSystemToStop runs on every call, including starts, and fills stopChoice. Its
            // result only matters for a stop.
            var stopAllowed = AllowSubSystemToStop(out stopChoice);

            var starting = (string.IsNullOrEmpty(e.Parameter?.ToString()));

            var worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork +=
                new DoWorkEventHandler(
                    delegate (object o, DoWorkEventArgs args)
                    {
                        // Disables the page on the UI thread. The outer finally enables it again
                        // on every exit from this handler.
                        CurrentPage.Dispatcher.Invoke(new Func<bool>(() => CurrentPage.IsEnabled = false));

                        try
                        {
                            // Cleared before the attempt because the NAL and stack workers poll
                            // this flag to stop waiting. A value left from an earlier failure
                            // would end their wait at once.
                            ERRORStartingSubSystem = false;

                            try
                            {
                                AutoResetEvent wait = new AutoResetEvent(false);

                                var thread = new Thread(new ThreadStart(delegate ()
                                {
                                    try
                                    {
                                        // AllowClose is reset while the subsystem call runs and
                                        // set again in finally, on success and failure alike.
                                        AllowClose.Reset();
                                        // A start does nothing if the subsystem is already
                                        // STARTED, and a stop does nothing if it is already
                                        // STOPPED. Any other state goes on to the call.
                                        if (starting && ControlSubsystem.StateEx != SubsystemState.STARTED)
                                        {
                                            ControlSubsystem.Start();
                                        }
                                        else if (!starting && ControlSubsystem.StateEx != SubsystemState.STOPPED)
                                        {
                                            // ForceStop as returned by AllowSubSystemToStop
                                            // selects StopForce. Any other choice uses Stop.
                                            if (stopChoice == ForceStopSubsystemChoice.ForceStop)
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
                                        // Both branches set ERRORStartingSubSystem.
                                        // _rtNalIsRunning only selects the message, which in that
                                        // case also asks the user to stop the NAL first.
                                        if (!_rtNalIsRunning)
                                        {
                                            ERRORStartingSubSystem = true;
                                            Error.DisplayException("The Subsystem cannot be " + (starting ? "started" : "stopped") + ".", ex);
                                        }
                                        else
                                        {
                                            ERRORStartingSubSystem = true;
                                            Error.DisplayException("The Subsystem cannot be " + (starting ? "started" : "stopped")
                                                                    + " because the\nRTX64 Network Abstraction Layer(NAL) is currently running.\n"
                                                                    + "Please stop the NAL with Real-time process RtNalStop and try again.", ex);
                                        }
                                    }
                                    finally
                                    {
                                        wait.Set();
                                        AllowClose.Set();
                                    }
                                }));
                                thread.Start();

                                //If the homepage is the current page, we want to have it update more ofter as the subsystem starts/stops.
                                var currentPage = CurrentPage;
                                // Only when a HomePage is showing is its status panel refreshed,
                                // once, on its own dispatcher, right after the subsystem thread
                                // starts.
                                var home = currentPage as HomePage;
                                home?.Dispatcher.Invoke(new Action(() =>
                                {
                                    home?.UpdateHomePageStatusPanel();
                                }));

                                // Blocks the worker until the subsystem thread's finally sets
                                // wait. The outer finally then enables the page.
                                WaitHandle.WaitAny(new WaitHandle[] { wait });
                                return;
                            }
                            catch (Exception ex)
                            {
                                // Reached only if starting the thread, the page refresh or the
                                // wait throws. It sets the same failure flag that the waiting NAL
                                // and stack workers check.
                                Error.DisplayException("The Subsystem cannot be " + (starting ? "started" : "stopped") + ".", ex);
                                ERRORStartingSubSystem = true;
                                return;
                            }
                        }
                        finally
                        {
                            CurrentPage.Dispatcher.Invoke(new Func<bool>(() => CurrentPage.IsEnabled = true));
                        }
                    });
            worker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(
                    delegate (object o, RunWorkerCompletedEventArgs args)
                    {
                        (sender as MainWindow)?.PageFrame.Refresh();
                        // The page is redrawn after completion so status and button states reflect
                        // the new subsystem state.
                        CurrentPage?.InvalidateVisual();

                        // Cleared on completion so a later subsystem start from elsewhere does not
                        // appear to come from the stack command.
                        if (_startingFromStack)
                        {
                            _startingFromStack = false;
                        }
                        // Clearing the running mark and subsystemIsStarting here ends the busy
                        // state for every run the worker completes.
                        e.Command.SetIsRunning(false, e.Parameter, nameof(StartSubSystemCommandBinding));
                        subsystemIsStarting = false;
                    });

            // A stop refused by AllowSubSystemToStop only clears the running mark. The worker is
            // never run, so its completion handler does not execute.
            if ((!starting) && (!stopAllowed))
            {
                e.Command.SetIsRunning(false, e.Parameter, nameof(StartSubSystemCommandBinding));
                return;
            }

            // After the return above, this condition holds on every path that reaches it.
            if ((starting || stopAllowed))
            {
                // When all four conditions hold and the licence is missing, the subsystem start
                // would also try to bring up the stack, so the user is asked first.
                if (Security.IsRttcpIpInstalled &&
                    starting &&
                    ConfigRtxNetworkNal.StartWithSubsystem &&
                    ConfigRtxNetworkTcpip.StartWithNAL &&
                    !MainWindow.IsTcpipLicensed)
                {
                    var result = Error.DisplayDialog("The RT-TCP/IP Stack is configured to be started as part of the Subsystem, " +
                                                        "however the Stack is not licensed and cannot be started. If you" +
                                                        " continue the stack will be reconfigured so it is not started as " +
                                                        "part of the subsystem. Do you wish to continue?",
                                                     MessageBoxButton.YesNo,
                                                     MessageBoxImage.Exclamation);
                    if (result == MessageBoxResult.No)
                    {
                        // Cancelling a worker that was never started has no effect. The running
                        // mark, subsystemIsStarting and the page are reset here directly because
                        // no completion handler will run.
                        worker.CancelAsync();
                        var win = sender as MainWindow;
                        e.Command.SetIsRunning(false, e.Parameter, nameof(StartSubSystemCommandBinding));
                        subsystemIsStarting = false;
                        win?.PageFrame.Refresh();

                        CurrentPage?.InvalidateVisual();
                        return;
                    }
                    else
                    {
                        // Answering Yes turns StartWithNAL off before the worker starts, so the
                        // subsystem start no longer brings the stack up.
                        ConfigRtxNetworkTcpip.StartWithNAL = false;
                        worker.RunWorkerAsync(e);
                    }
                }
                else
                {
                    // The worker receives e as its argument, although DoWork works from the
                    // captured variables instead.
                    worker.RunWorkerAsync(e);
                    if (!starting && stopChoice == ForceStopSubsystemChoice.ForceStop)
                    {
                        // Only a forced stop raises SubsystemForceStopTimoutCheckerEvent,
                        // asynchronously through BeginInvoke, with the current page and
                        // TransitioningStateEventArgs(200). With no subscribers, the ?. skips it.
                        SubsystemForceStopTimoutCheckerEvent?.BeginInvoke(CurrentPage, new TransitioningStateEventArgs(200), null, null);
                    }
                }
            }
        }
        #endregion Start and Stop the SUBSYSTEM
        #endregion START STOP Commands
    }
}
