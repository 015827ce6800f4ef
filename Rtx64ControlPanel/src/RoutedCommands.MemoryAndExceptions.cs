/*
 * Routed command handlers for a control panel that edits subsystem memory, exception, watchdog,
 * startup and monitoring settings through ConfigSubsystem and MonitorSubsystem. Each setting has
 * an Executed handler and a CanExecute handler. An Executed handler flags its command as running
 * via Extensions.SetIsRunning, parses e.Parameter, writes the setting and reports any failure
 * through Error. It then passes InvalidatePage a callback that reads the stored value back into
 * the current page's control, and clears the running flag last. While the flag is set, the
 * matching CanExecute handler reports false, which keeps the command from running again.
 * CanExecute handlers also consult Security flags and enable a command only when the query comes
 * from MainWindow.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using static RennoLix.RTX64.Monitor.Subsystem;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        /// <summary>
        /// Decides whether a subsystem state command may run, and records the latest observed
        /// subsystem state in LastKnownSubsystemState as a side effect. An empty parameter and a
        /// non-empty one are gated against opposite states.
        /// </summary>
        private static void OnSubsystemStateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This returns before the try, so LastKnownSubsystemState is not updated while no page
            // is shown.
            if (CurrentPage == null)
            {
                e.CanExecute = false;
                return;
            }

            // A null parameter and one whose text is empty both count as "no parameter".
            bool noParameter = string.IsNullOrEmpty(e.Parameter?.ToString());
            // The state is read once, so every check below and the bookkeeping in finally see the
            // same value.
            SubsystemState state = ControlSubsystem.StateEx;
            try
            {
                // This blocks the command while it or RestartSubsystemCmd is running, or while the
                // subsystem is unconfigured, the user lacks administrator rights, or the boot
                // configuration check fails. The Security transition flag is only consulted for
                // the no-parameter form.
                if (Extensions.IsRunning(e.Command) || Extensions.IsRunning(RestartSubsystemCmd) || !Security.IsSubSystemConfigured
                    || (noParameter && Security.IsSubSytemInTransition) || !Security.IsUserRtx64Administrator || !Security.InRtxBootConfig)
                {
                    e.CanExecute = false;
                    return;
                }
                // With no parameter and a state of STARTED, the command is refused. With a
                // parameter, the check below refuses it when the state is STOPPED.
                if (noParameter && state == SubsystemState.STARTED)
                {
                    e.CanExecute = false;
                    return;
                }
                if (!noParameter && state == SubsystemState.STOPPED)
                {
                    e.CanExecute = false;
                    return;
                }
                // A TRANSITIONING state blocks both forms, whatever the parameter.
                if (state == SubsystemState.TRANSITIONING)
                {
                    e.CanExecute = false;
                    return;
                }
                // The handler sets true only for MainWindow. Other senders leave CanExecute
                // untouched.
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
            finally
            {
                // Finally runs after every early return inside the try, so a state change is
                // recorded on whichever branch decided CanExecute.
                if (state != LastKnownSubsystemState)
                {
                    // The transitioning event is raised only on the query where the state first
                    // changes to TRANSITIONING. A later query in the same state matches
                    // LastKnownSubsystemState and raises nothing.
                    if (state == SubsystemState.TRANSITIONING && e != null)
                    {
                        ICommand command = e.Command;
                        // A null command yields null rather than false, so the event is skipped
                        // when there is no command to check.
                        bool? running = command == null ? (bool?)null : Extensions.IsRunning(command);
                        if (running == false)
                        {
                            HomePage home = CurrentPage as HomePage;
                            if (home != null)
                            {
                                // BeginInvoke raises the event asynchronously with the home page
                                // as sender. If the current page is not a HomePage, nothing is
                                // raised.
                                SubsystemIsTransitioningEvent?.BeginInvoke(home, new TransitioningStateEventArgs(200), null, null);
                            }
                        }
                    }
                    // Storing the new state here is what keeps the TRANSITIONING event from
                    // repeating on every CanExecute query.
                    LastKnownSubsystemState = state;
                }
            }
        }

        /// <summary>
        /// Sets the exception behavior flag from a "true"/"false" parameter. The write happens even
        /// when the value is unchanged.
        /// </summary>
        private static void OnStopatFirstExceptionBehaviorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking the command running first makes OnStopatFirstExceptionBehaviorCanExecute
            // return false until the final SetIsRunning call.
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "StopatFirstExceptionBehaviorCmdBinding");
            e.Handled = true;
            ConfigException page = CurrentPage as ConfigException;
            bool value;
            // bool.TryParse ignores case, so "True" and "false" are accepted. Any other text only
            // shows a parse error, but the page is still refreshed below.
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("stop an first exception behavior", e.Parameter);
            }
            else
            {
                try
                {
                    // A setter exception is shown to the user and not rethrown, so the handler
                    // still reaches the refresh and clears the running flag.
                    ConfigSubsystem.ExceptionBehavior = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stop an first exception behavior", ex);
                }
            }
            // The callback reads the value back from ConfigSubsystem instead of using the parsed
            // one, so the checkbox shows what was actually stored even when the write failed or
            // the input did not parse.
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }
                value = ConfigSubsystem.ExceptionBehavior;
                page.HaltSystemandDumpMemory.IsChecked = value;
            });
            // Clearing the flag lets CanExecute return true again on its next evaluation.
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "StopatFirstExceptionBehaviorCmdBinding");
        }

        /// <summary>
        /// Disabled while the command runs or when Security.CanCommandExecute is false. Otherwise
        /// it is enabled only when queried by MainWindow. Most CanExecute handlers below follow
        /// this same shape.
        /// </summary>
        private static void OnStopatFirstExceptionBehaviorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Changes the subsystem startup type by launching a helper executable with elevation, then
        /// refreshes the startup combo box from the stored start mode.
        /// </summary>
        private static void OnSubsystemStartupTypeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SubsystemStartupTypeCmdBinding");
            e.Handled = true;
            Systembehavior page = CurrentPage as Systembehavior;
            // An empty parameter skips the helper entirely, but the page is still refreshed.
            if (!string.IsNullOrEmpty(e.Parameter.ToString()))
            {
                // The helper is expected next to the application under BasePath, joined with the
                // platform directory separator.
                string helperPath = string.Format("{0}{1}RTX64ControlPanelHelper.exe", BasePath, Path.DirectorySeparatorChar);
                // Quotes are removed and trailing backslashes trimmed so the value can be wrapped
                // in one pair of quotes without breaking the argument. For example, "x\" becomes
                // x, which is passed as subsystemstartuptype "x".
                string startupType = e.Parameter.ToString().Replace("\"", string.Empty).TrimEnd('\\');
                // The runAs verb asks the shell to start the helper elevated. CreateNoWindow keeps
                // it from showing a console window.
                Process helper = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        FileName = helperPath,
                        Arguments = "subsystemstartuptype \"" + startupType + "\"",
                        Verb = "runAs",
                        CreateNoWindow = true
                    }
                };
                try
                {
                    // WaitForExit blocks this handler for up to 60000 ms (60 seconds). The
                    // helper's exit code is not read, so success is judged only by the refreshed
                    // start mode.
                    helper.Start();
                    helper.WaitForExit(60000);
                }
                catch (Exception ex)
                {
                    // Launch failures, such as a declined elevation prompt, are shown here, and
                    // execution continues to the refresh.
                    Error.DisplayException("Error changing the subsystem startup type!", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }
                // Only BOOT_START maps to index 1. Every other start mode shows index 0.
                if (ConfigSubsystem.StartMode != SubsystemStartMode.BOOT_START)
                {
                    page.StartupTypeComboBox.SelectedIndex = 0;
                    return;
                }
                page.StartupTypeComboBox.SelectedIndex = 1;
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SubsystemStartupTypeCmdBinding");
        }

        private static void OnSubsystemStartupTypeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Besides the running and general permission checks, this also requires the boot
            // configuration check to pass.
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.InRtxBootConfig)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets whether the system external pool is committed at subsystem startup. The setter is
        /// called only when the parsed value differs from the stored one.
        /// </summary>
        private static void OnSystemExtMSpacePoolCommitExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SystemExtMSpacePoolCommitCmdBinding");
            e.Handled = true;
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            bool value;
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("Commit at subsystem startup", e.Parameter);
            }
            else if (ConfigSubsystem.SystemExtMSpacePoolCommit != value)
            {
                // This runs only when the requested value differs from the stored one, so
                // re-sending the current value causes no write.
                try
                {
                    ConfigSubsystem.SystemExtMSpacePoolCommit = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("Commit at subsystem startup", ex);
                }
            }
            // The callback re-reads the stored flag, so after a failed write the checkbox returns
            // to the real setting.
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.SystemExtMSpacePoolCommitCheckBox.IsChecked = ConfigSubsystem.SystemExtMSpacePoolCommit;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SystemExtMSpacePoolCommitCmdBinding");
        }

        private static void OnSystemExtMSpacePoolCommitCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the system external pool minimum size. The parameter is parsed as an unsigned
        /// integer and written only if it differs from the stored size.
        /// </summary>
        private static void OnSystemExtMSpacePoolMinimumSizeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SystemExtMSpacePoolMinimumSizeCmdBinding");
            e.Handled = true;
            uint value;
            // Only a parse failure produces this range message, from 64 to usable RAM in
            // kilobytes. Negative numbers and non-numeric text both fail uint.TryParse.
            if (!uint.TryParse(e.Parameter.ToString(), out value))
            {
                uint maximum = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("System ext mspace pool minimum size", 64u, maximum, " kilobytes");
            }
            else if (ConfigSubsystem.SystemExtMSpacePoolMinimumSize != value)
            {
                try
                {
                    // A value that parses goes to the setter without a range check here. If the
                    // setter throws, the exception is shown through DisplaySetException.
                    ConfigSubsystem.SystemExtMSpacePoolMinimumSize = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("System ext mspace pool minimum size", ex);
                }
            }
            // The page refreshes its own display of the size. The null-conditional call makes this
            // a no-op when the current page is not a MemoryBehavior.
            InvalidatePage(page, () => page?.UpdateSystemExtMSpacePoolMinimumSize());
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SystemExtMSpacePoolMinimumSizeCmdBinding");
        }

        private static void OnSystemExtMSpacePoolMinimumSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Same parse, compare and write flow as the external pool minimum size, applied to the
        /// system internal pool minimum size.
        /// </summary>
        private static void OnSystemIntMSpacePoolMinSizeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SystemIntMSpacePoolMinSizeCmdBinding");
            e.Handled = true;
            uint value;
            if (!uint.TryParse(e.Parameter.ToString(), out value))
            {
                uint maximum = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("System Internal mspace minimum size", 64u, maximum, " kilobytes");
            }
            else if (ConfigSubsystem.SystemIntMSpacePoolMinimumSize != value)
            {
                try
                {
                    ConfigSubsystem.SystemIntMSpacePoolMinimumSize = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("System Internal mspace minimum size", ex);
                }
            }
            InvalidatePage(page, () => page?.UpdateSystemIntMSpacePoolMinimumSize());
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SystemIntMSpacePoolMinSizeCmdBinding");
        }

        private static void OnSystemIntMSpacePoolMinSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets whether the system pool may expand, writing only when the request differs from the
        /// stored flag.
        /// </summary>
        private static void OnSystemMSpacePoolExpandableExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SystemMSpacePoolExpandableCmdBinding");
            e.Handled = true;
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            bool value;
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("System mspace pool expandable", e.Parameter);
            }
            else if (!ConfigSubsystem.SystemMSpacesPoolExpandable == value)
            {
                // The condition !stored == value holds exactly when stored differs from value. For
                // example, stored true and requested false gives !true == false, which is true, so
                // the write happens. Requesting true again gives false, so it is skipped.
                try
                {
                    ConfigSubsystem.SystemMSpacesPoolExpandable = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("System mspace pool expandable", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.SystemMSpacePoolExpandableCheckBox.IsChecked = ConfigSubsystem.SystemMSpacesPoolExpandable;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SystemMSpacePoolExpandableCmdBinding");
        }

        private static void OnSystemMSpacePoolExpandableCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Same change-only write as the expandable flag, applied to the system pool shrinkable
        /// flag.
        /// </summary>
        private static void OnSystemMSpacePoolShrinkableExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SystemMSpacePoolShrinkableCmdBinding");
            e.Handled = true;
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            bool value;
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("System mspace pool shrinkable", e.Parameter);
            }
            else if (!ConfigSubsystem.SystemMSpacesPoolShrinkable == value)
            {
                try
                {
                    ConfigSubsystem.SystemMSpacesPoolShrinkable = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("System mspace pool shrinkable", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.SystemMSpacePoolShrinkableCheckBox.IsChecked = ConfigSubsystem.SystemMSpacesPoolShrinkable;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SystemMSpacePoolShrinkableCmdBinding");
        }

        private static void OnSystemMSpacePoolShrinkableCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the system pool expand size in kilobytes. Like the minimum-size handlers, only a
        /// parse failure yields the 64-to-usable-RAM range message.
        /// </summary>
        private static void OnSystemMSpacePoolExpandSizeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SystemMSpacePoolExpandSizeCmdBinding");
            e.Handled = true;
            uint value;
            if (!uint.TryParse(e.Parameter.ToString(), out value))
            {
                uint maximum = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("System mspace expand size", 64u, maximum, " kilobytes");
            }
            else if (ConfigSubsystem.SystemMSpacesPoolExpandSize != value)
            {
                try
                {
                    ConfigSubsystem.SystemMSpacesPoolExpandSize = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("System mspace expand size", ex);
                }
            }
            InvalidatePage(page, () => page?.UpdateSystemMSpacePoolExpandSize());
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SystemMSpacePoolExpandSizeCmdBinding");
        }

        private static void OnSystemMSpacePoolExpandSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the TCP/IP external pool minimum size. It then refreshes the main window's restart
        /// status before updating the page.
        /// </summary>
        private static void OnTCPIPExtMSpacePoolMinimumSizeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "TCPIPExtMSpacePoolMinimumSizeCmdBinding");
            e.Handled = true;
            uint value;
            if (!uint.TryParse(e.Parameter.ToString(), out value))
            {
                uint maximum = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("TCPIP ext mspace pool minimum size", 64u, maximum, " kilobytes");
            }
            else if (ConfigSubsystem.TCPIPExtMSpacePoolMinimumSize != value)
            {
                try
                {
                    ConfigSubsystem.TCPIPExtMSpacePoolMinimumSize = value;
                }
                catch (RTX64Win32Exception ex)
                {
                    // RTX64Win32Exception is caught first and shown through DisplayException. Any
                    // other exception takes the generic set-error path.
                    Error.DisplayException("TCPIP ext mspace pool minimum size", ex);
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("TCPIP ext mspace pool minimum size", ex);
                }
            }
            // UpdateRestartStatus runs on the UI thread. It is called directly when there is no
            // bound window or when this is already the dispatcher thread; otherwise it is
            // marshalled with a synchronous Dispatcher.Invoke.
            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
            {
                MainWindow.This.UpdateRestartStatus();
            }
            else
            {
                BoundWindow.Dispatcher.Invoke(new Action(() => MainWindow.This.UpdateRestartStatus()));
            }
            InvalidatePage(page, () => page?.UpdateTCPIPExtMSpacePoolMinimumSize());
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "TCPIPExtMSpacePoolMinimumSizeCmdBinding");
        }

        private static void OnTCPIPExtMSpacePoolMinimumSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // TCP/IP pool commands also require Security.CanStackConfigCommandExecute, on top of
            // the general permission check.
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets whether the TCP/IP pool may expand. The write happens only when !stored == value,
        /// meaning the stored flag differs from the request.
        /// </summary>
        private static void OnTCPIPMSpacesPoolExpandableExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "TCPIPMSpacesPoolExpandableCmdBinding");
            e.Handled = true;
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            bool value;
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("TCPIP mspaces pool expandable", e.Parameter);
            }
            else if (!ConfigSubsystem.TCPIPMSpacesPoolExpandable == value)
            {
                try
                {
                    ConfigSubsystem.TCPIPMSpacesPoolExpandable = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("TCPIP mspaces pool expandable", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.TCPIPMSpacesPoolExpandableCheckBox.IsChecked = ConfigSubsystem.TCPIPMSpacesPoolExpandable;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "TCPIPMSpacesPoolExpandableCmdBinding");
        }

        private static void OnTCPIPMSpacesPoolExpandableCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the TCP/IP pool expand size, with the same parse, compare and write flow as the
        /// other size handlers.
        /// </summary>
        private static void OnTCPIPMSpacesPoolExpandSizeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "TCPIPMSpacesPoolExpandSizeCmdBinding");
            e.Handled = true;
            uint value;
            if (!uint.TryParse(e.Parameter.ToString(), out value))
            {
                uint maximum = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("TCPIP mspace pool expand size", 64u, maximum, " kilobytes");
            }
            else if (ConfigSubsystem.TCPIPMSpacesPoolExpandSize != value)
            {
                try
                {
                    ConfigSubsystem.TCPIPMSpacesPoolExpandSize = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("TCPIP mspace pool expand size", ex);
                }
            }
            InvalidatePage(page, () => page?.UpdateTCPIPMSpacesPoolExpandSize());
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "TCPIPMSpacesPoolExpandSizeCmdBinding");
        }

        private static void OnTCPIPMSpacesPoolExpandSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// The parameter says whether to terminate a faulting process, but the setting is stored as
        /// its inverse, FreezeFaultingProcessOnException.
        /// </summary>
        private static void OnTerminateFaultingProcessOnExceptionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "TerminateFaultingProcessOnExceptionCmdBinding");
            e.Handled = true;
            ConfigException page = CurrentPage as ConfigException;
            bool terminate;
            if (!bool.TryParse(e.Parameter.ToString(), out terminate))
            {
                Error.DisplayParseError("freeze process", e.Parameter);
            }
            else
            {
                try
                {
                    // For example, a parameter of "true" stores freeze = false, and "false" stores
                    // freeze = true.
                    ConfigSubsystem.FreezeFaultingProcessOnException = !terminate;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("freeze process", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }
                // Both controls are set from the single stored flag, so they always show
                // complementary values.
                bool freeze = ConfigSubsystem.FreezeFaultingProcessOnException;
                page.TerminiateFaultingProcess.IsChecked = !freeze;
                page.FreezeFaultingProcess.IsChecked = freeze;
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "TerminateFaultingProcessOnExceptionCmdBinding");
        }

        private static void OnTerminateFaultingProcessOnExceptionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the enabled monitoring components on a background thread from an integer bitmask
        /// parameter.
        /// </summary>
        private static void OnToggleMonitoringComponentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "ToggleMonitoringComponentCmdBinding");
            e.Handled = true;
            int setcomponent;
            // On a parse failure no worker is started, so the running flag must be cleared here.
            // Otherwise RunWorkerCompleted would never clear it and the command would stay
            // disabled.
            if (!int.TryParse(e.Parameter.ToString(), out setcomponent))
            {
                Error.DisplayParseError("toggle monitoring component", e.Parameter);
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "ToggleMonitoringComponentCmdBinding");
                return;
            }
            // BackgroundWorker runs DoWork on a thread-pool thread, so these monitoring calls do
            // not block the UI thread.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, args) =>
            {
                try
                {
                    // The integer is cast to the MonitorComponent bitmask as is. If the requested
                    // set equals the currently enabled set, nothing changes.
                    MonitorComponent requested = (MonitorComponent)setcomponent;
                    MonitorComponent enabled = MonitorSubsystem.GetEnabledComponents(true);
                    if (requested != enabled)
                    {
                        // The requested bits are enabled first. Then ~requested disables every
                        // other bit. For example, a request of 0b0101 leaves only bits 0 and 2
                        // enabled.
                        MonitorSubsystem.EnableComponents(requested, true, true);
                        MonitorSubsystem.EnableComponents(~requested, false, true);
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("toggle monitoring component", ex);
                }
            };
            worker.RunWorkerCompleted += (o, args) =>
            {
                // RunWorkerCompleted fires after DoWork finishes, including after a caught error,
                // so the running flag is cleared on every started run. It is cleared with a null
                // parameter rather than e.Parameter.
                Extensions.SetIsRunning(e.Command, false, null, "ToggleMonitoringComponentCmdBinding");
            };
            worker.RunWorkerAsync();
        }

        private static void OnToggleMonitoringComponentCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets whether structured exception handling is used. The parsed value is written even if
        /// unchanged.
        /// </summary>
        private static void OnUseStructuredExceptionHandlingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "UseStructuredExceptionHandlingCmdBinding");
            e.Handled = true;
            ConfigException page = CurrentPage as ConfigException;
            bool value;
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("use structured exception handling", e.Parameter);
            }
            else
            {
                try
                {
                    ConfigSubsystem.UseStructuredExceptionHandling = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("use structured exception handling", ex);
                }
            }
            // A null callback means InvalidatePage is given no control update for this setting.
            InvalidatePage(page, null);
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "UseStructuredExceptionHandlingCmdBinding");
        }

        private static void OnUseStructuredExceptionHandlingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the watchdog timeout from an unsigned integer that must be at least 1.
        /// </summary>
        private static void OnWatchdogTimeOutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "WatchdogTimeOutCmdBinding");
            e.Handled = true;
            Watchdog page = CurrentPage as Watchdog;
            uint value;
            // Zero is rejected along with unparsable text, and both show a range of 1 to
            // uint.MaxValue with no unit suffix.
            if (!uint.TryParse(e.Parameter.ToString(), out value) || value < 1u)
            {
                Error.DisplayRangeError("watchdog timeout", 1u, uint.MaxValue, "");
            }
            else
            {
                try
                {
                    ConfigSubsystem.WatchdogTimeout = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("watchdog timeout", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }
                // The textbox is rewritten with the stored timeout, replacing whatever text the
                // user entered if the write failed or was rejected.
                page.WatchdogTimeoutTextBox.Text = ConfigSubsystem.WatchdogTimeout.ToString();
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "WatchdogTimeOutCmdBinding");
        }

        private static void OnWatchdogTimeOutCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Sets the Windows energy performance bias. Any value that parses as a uint is written
        /// when it differs from the stored one; there is no range check here beyond the parse.
        /// </summary>
        private static void OnWindowsEnergyPerformanceBiasExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "WindowsEnergyPerformanceBiasCmdBinding");
            e.Handled = true;
            Systembehavior page = CurrentPage as Systembehavior;
            uint value;
            if (!uint.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("Windows energy performance bias", e.Parameter);
            }
            else if (ConfigSubsystem.WindowsEnergyPerformanceBias != value)
            {
                try
                {
                    ConfigSubsystem.WindowsEnergyPerformanceBias = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("Windows energy performance bias", ex);
                }
            }
            // No control update is passed to InvalidatePage for this setting.
            InvalidatePage(page, null);
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "WindowsEnergyPerformanceBiasCmdBinding");
        }

        private static void OnWindowsEnergyPerformanceBiasCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            // Unlike the other handlers, this one assigns false explicitly for senders other than
            // MainWindow instead of leaving CanExecute untouched.
            e.CanExecute = sender is MainWindow;
        }

        /// <summary>
        /// Sets whether memory is zeroed at allocation, writing only when !stored == value, that
        /// is, when the stored flag differs from the request.
        /// </summary>
        private static void OnZeroMemoryOnAllocationExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "ZeroMemoryOnAllocationCmdBinding");
            e.Handled = true;
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            bool value;
            if (!bool.TryParse(e.Parameter.ToString(), out value))
            {
                Error.DisplayParseError("Zero Memory on Allocation", e.Parameter);
            }
            else if (!ConfigSubsystem.ZeroMemoryAtAllocation == value)
            {
                try
                {
                    ConfigSubsystem.ZeroMemoryAtAllocation = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("Zero Memory on Allocation", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.ZeroMemoryOnAllocationCheckBox.IsChecked = ConfigSubsystem.ZeroMemoryAtAllocation;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "ZeroMemoryOnAllocationCmdBinding");
        }

        private static void OnZeroMemoryOnAllocationCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Custom service control codes that start at 128, the lower bound Windows reserves for
        /// user-defined service controls. Implicit numbering gives CommandEnable 129,
        /// CommandUpdateUri 130, CommandEnableLog 131 and CommandDisableLog 132.
        /// </summary>
        public enum ServiceCustomCommands
        {
            CommandDisable = 128,
            CommandEnable,
            CommandUpdateUri,
            CommandEnableLog,
            CommandDisableLog
        }
    }
}
