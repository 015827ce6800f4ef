/*
 * Handles the control panel's routed commands for launching helper programs, network interface
 * settings, memory bandwidth allocation mode and the monitoring subsystem's settings. Each command
 * has an Executed handler and a CanExecute handler. An Executed handler marks the command as
 * running with SetIsRunning under its binding name and applies the change, sometimes on a
 * BackgroundWorker. It then asks InvalidatePage to refresh the current page through a callback and
 * clears the running flag. CanExecute handlers keep a command disabled while it is running or when
 * the Security flags refuse it, and enable it only when the command is routed from MainWindow.
 */
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Monitor;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region Launch
        /// <summary>
        /// Starts the program at MonitorUtilPath on a BackgroundWorker, passing the command
        /// parameter's text as its arguments, so the UI thread does not wait on process start-up.
        /// The running flag is set here and cleared in RunWorkerCompleted, which runs after DoWork
        /// has finished. That keeps CanExecute reporting false for the whole launch.
        /// </summary>
        public static void LaunchRtx64MonitorCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "LaunchRtx64MonitorCmdBinding");
            e.Handled = true;

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                var process = new Process();
                // The process is only started, never awaited, so DoWork ends as soon as Start
                // returns.
                process.EnableRaisingEvents = true;
                process.StartInfo.FileName = MonitorUtilPath;
                process.StartInfo.Arguments = e.Parameter.ToString();
                // Disposing the Process releases only the component's handle. The launched program
                // keeps running after the using block exits.
                using (process)
                {
                    try
                    {
                        process.Start();
                    }
                    catch (Exception ex)
                    {
                        // Launch failures are shown to the user here instead of escaping the
                        // worker, so RunWorkerCompleted still runs and clears the running flag.
                        Error.DisplayException("Error launching RTX64 Monitor Utility", ex);
                    }
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                // After the launch attempt the current page is invalidated and the frame
                // refreshed, then the running flag is cleared so requeried CanExecute handlers can
                // enable the command again.
                InvalidatePage(CurrentPage, () =>
                {
                    BoundWindow.PageFrame.Refresh();
                });
                e.Command.SetIsRunning(false, e.Parameter, "LaunchRtx64MonitorCmdBinding");
            };

            // The file is checked after the handlers are wired but before RunWorkerAsync, so no
            // worker is started for a missing executable.
            if (!new FileInfo(MonitorUtilPath).Exists)
            {
                Error.DisplayError("Unable find to find " + MonitorUtilPath);
                return;
            }

            //and start
            bw.RunWorkerAsync("/log");
        }

        /// <summary>
        /// Disabled while a launch is in progress or while the executable is absent. The FileInfo
        /// is rebuilt on each requery, so the command becomes available as soon as the file appears
        /// on disk.
        /// </summary>
        public static void LaunchRtx64MonitorCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FileInfo monitorUtil = new FileInfo(MonitorUtilPath);
            if (e.Command.IsRunning() || !monitorUtil.Exists)
            {
                e.CanExecute = false;
            }
            else
            {
                // The IsRunning test repeats the one above, so in this branch the result depends
                // only on whether the sender is MainWindow.
                e.CanExecute = sender is MainWindow && !e.Command.IsRunning();
            }
        }

        /// <summary>
        /// Same flow as the monitor launch above, but for the program at TaskManagerPath: flag set,
        /// process started on a worker, page refreshed and flag cleared on completion.
        /// </summary>
        public static void LaunchRtx64TaskManagerCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "LaunchRtx64TaskManagerCmdBinding");
            e.Handled = true;

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                var process = new Process();
                process.EnableRaisingEvents = true;
                process.StartInfo.FileName = TaskManagerPath;
                process.StartInfo.Arguments = e.Parameter.ToString();
                using (process)
                {
                    try
                    {
                        process.Start();
                    }
                    catch (Exception ex)
                    {
                        Error.DisplayException("Error launching RTX64 Task Manager", ex);
                    }
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                InvalidatePage(CurrentPage, () =>
                {
                    BoundWindow.PageFrame.Refresh();
                });
                e.Command.SetIsRunning(false, e.Parameter, "LaunchRtx64TaskManagerCmdBinding");
            };

            // A missing task manager executable is reported before any worker starts.
            if (!new FileInfo(TaskManagerPath).Exists)
            {
                Error.DisplayError("Unable find to find " + TaskManagerPath);
                return;
            }

            //and start
            bw.RunWorkerAsync("/log");
        }

        /// <summary>
        /// Follows the same rule as the monitor launch: no launch while one is running or when
        /// TaskManagerPath does not exist.
        /// </summary>
        public static void LaunchRtx64TaskManagerCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FileInfo taskManager = new FileInfo(TaskManagerPath);
            if (e.Command.IsRunning() || !taskManager.Exists)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = sender is MainWindow && !e.Command.IsRunning();
            }
        }

        /// <summary>
        /// Starts the command parameter itself as the process file name. Web addresses are first
        /// checked against the default browser so they are not sent to the help viewer.
        /// </summary>
        public static void LaunchShellCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "LaunchShellCmdBinding");
            e.Handled = true;

            string target = e.Parameter.ToString().ToLowerInvariant();
            if (target.StartsWith("http:") || target.StartsWith("https:"))
            {
                // The default browser lookup happens only for http and https targets. Other
                // strings go straight to the worker.
                string browserPath = GetStandardBrowserPath();
                // A null browser path, or one ending in the Rtx64HelpViewer name (compared
                // case-insensitively), stops the command. The running flag is cleared before
                // returning because no worker will run to clear it.
                if (browserPath == null || browserPath.EndsWith(Rtx64HelpViewer, StringComparison.OrdinalIgnoreCase))
                {
                    Error.DisplayError("RTX64HelpViewer cannot open: " + e.Parameter.ToString() + "\n\nTo open, please choose a default web browser and try again.");
                    e.Command.SetIsRunning(false, null, "LaunchShellCmdBinding");
                    return;
                }
            }

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                string fileName = e.Parameter.ToString();
                // The file name is read again from e.Parameter inside the worker through the
                // closure, keeping its original case.
                var process = new Process { EnableRaisingEvents = true, StartInfo = { FileName = fileName } };
                try
                {
                    process.Start();
                }
                catch (Exception ex)
                {
                    // A failed start, for example a path that does not exist, is reported with the
                    // target text and does not stop RunWorkerCompleted from running.
                    Error.DisplayException("Error launching " + e.Parameter.ToString() + "!", ex);
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                // Unlike the launch commands, the page is invalidated with no callback, so the
                // frame is not explicitly refreshed.
                InvalidatePage(CurrentPage, null);
                e.Command.SetIsRunning(false, e.Parameter, "LaunchShellCmdBinding");
            };

            //and start
            bw.RunWorkerAsync(e);
        }

        /// <summary>
        /// The only gate is whether the command is already running. There is no file check, because
        /// the target may be a URL or any path.
        /// </summary>
        public static void LaunchShellCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = sender is MainWindow && !e.Command.IsRunning();
            }
        }
        #endregion

        #region Network
        /// <summary>
        /// Splits the parameter on commas, spaces and tabs with empty entries dropped. For example,
        /// "Ethernet0, 2" yields two tokens, "Ethernet0" and "2". A token count other than two
        /// shows an error. The running flag is cleared at the end on every path.
        /// </summary>
        public static void SetNetworkInterfaceLinkStatusIdealProcessorCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "NetworkInterfaceLinkStatusIdealProcessorCmdBinding");
            e.Handled = true;

            string[] splitString = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitString.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceLinkStatusIdealProcessorCmd.");
            }

            e.Command.SetIsRunning(false, e.Parameter, "NetworkInterfaceLinkStatusIdealProcessorCmdBinding");
        }

        /// <summary>
        /// Requires both the stack command permission and a configured subsystem, in addition to
        /// the usual running and MainWindow checks.
        /// </summary>
        public static void NetworkInterfaceLinkStatusIdealProcessorCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanStackCommandExecute || !Security.IsSubSystemConfigured)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = sender is MainWindow && !e.Command.IsRunning();
            }
        }

        /// <summary>
        /// Expects four tokens split on commas, spaces or tabs. The first is the interface name and
        /// the other three go to ModifyIPConfiguration in order. An interface name that contains a
        /// space splits into extra tokens and fails the count check.
        /// </summary>
        public static void ModifyIpv4ConfigurationCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "ModifyIpv4ConfigurationCmdBinding");
            e.Handled = true;

            string[] splitString = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitString.Length != 4)
            {
                Error.DisplayError("Invalid parameter passed to ModifyIpv4ConfigurationCmd.");
            }
            else
            {
                string interfaceName = splitString[0];
                try
                {
                    // Looks the interface up by the exact first token. A miss is turned into an
                    // exception so it takes the same cleanup path as a failing modify.
                    IConfigNetworkInterface networkInterface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                    if (networkInterface == null)
                    {
                        throw new Exception("Can not find interface " + interfaceName);
                    }
                    networkInterface.ModifyIPConfiguration(splitString[1], splitString[2], splitString[3]);
                }
                catch (Exception)
                {
                    // On any failure the running flag is cleared before the exception is rethrown,
                    // so the command does not stay disabled. The page is not invalidated on this
                    // path.
                    e.Command.SetIsRunning(false, e.Parameter, "ModifyIpv4ConfigurationCmdBinding");
                    throw;
                }
            }

            // The cast yields null when another page is shown. An empty callback is passed, so
            // only InvalidatePage's own work happens.
            InvalidatePage(CurrentPage as ManageInterfaces, () => { });

            e.Command.SetIsRunning(false, e.Parameter, "ModifyIpv4ConfigurationCmdBinding");
        }

        /// <summary>
        /// CanExecute is only ever set to true when the sender is MainWindow. For other senders it
        /// keeps its incoming value, which defaults to false.
        /// </summary>
        public static void ModifyIpv4ConfigurationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }
        #endregion

        #region System behavior
        /// <summary>
        /// Parses the parameter as a bool, with true choosing priority mode and false choosing flat
        /// mode. It writes ConfigSubsystem.MBAMode only when the mode differs. The page is then
        /// refreshed from the mode read back afterwards, so the radio buttons show the real setting
        /// even after a parse error or a failed write.
        /// </summary>
        public static void SetMbaPriorityCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MbaPriorityCmdBinding");
            e.Handled = true;

            // Captured before the change so the refresh callback updates the page that was shown
            // when the command ran. It is null on any other page.
            Systembehavior page = CurrentPage as Systembehavior;
            bool mbaPriority;
            // bool.TryParse ignores case, so "True" and "false" parse, but "1" or "yes" reach the
            // parse error.
            if (!bool.TryParse(e.Parameter.ToString(), out mbaPriority))
            {
                Error.DisplayParseError("Memory Bandwidth Allocation", e.Parameter);
            }
            else
            {
                RDTFeatureMode mbaMode = mbaPriority ? RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY : RDTFeatureMode.RDT_FEATURE_MODE_FLAT;
                if (ConfigSubsystem.MBAMode != mbaMode)
                {
                    try
                    {
                        ConfigSubsystem.MBAMode = mbaMode;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Memory Bandwidth Allocation", ex);
                    }
                }
            }

            InvalidatePage(page, () =>
            {
                // Nothing is updated unless the shown page is the system behavior page and
                // Security reports RDT capability.
                if (page == null || !Security.IsRdtCapable)
                {
                    return;
                }

                RDTFeatureMode currentMode = ConfigSubsystem.MBAMode;
                // When the hardware reports the feature as not available, the flat button is
                // disabled and both check states are left as they were.
                page.RdtMbaFlatPerformance.IsEnabled = currentMode != RDTFeatureMode.RDT_FEATURE_MODE_NOT_AVAILABLE;
                if (!page.RdtMbaFlatPerformance.IsEnabled)
                {
                    return;
                }

                // Each button is checked only for its own mode. Any mode value other than flat or
                // priority leaves both unchecked.
                page.RdtMbaFlatPerformance.IsChecked = currentMode == RDTFeatureMode.RDT_FEATURE_MODE_FLAT;
                page.RdtMbaClosPerformance.IsChecked = currentMode == RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY;
            });

            e.Command.SetIsRunning(false, e.Parameter, "MbaPriorityCmdBinding");
        }

        public static void MbaPriorityCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // MBAMode is read on every requery, so the command stays disabled while the feature is
            // reported as not available.
            if (ConfigSubsystem.MBAMode == RDTFeatureMode.RDT_FEATURE_MODE_NOT_AVAILABLE || e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = sender is MainWindow && !e.Command.IsRunning();
            }
        }
        #endregion

        #region Monitor
        /// <summary>
        /// Parses the auto-enable value, then writes MonitorSubsystem.AutoEnable on a worker, and
        /// only when it differs from the current value. On completion the EnableTracing box is set
        /// from the value read back, so a failed write shows the previous setting.
        /// </summary>
        public static void SetMonitorEnableCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorEnableCmdBinding");
            e.Handled = true;

            MonitorSettings page = CurrentPage as MonitorSettings;
            bool monitorEnable;
            // A parameter that is not "true" or "false" (in any case) shows a parse error and
            // returns before a worker is created.
            if (!bool.TryParse(e.Parameter.ToString(), out monitorEnable))
            {
                Error.DisplayParseError("monitor auto enable", e.Parameter);
                return;
            }

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                try
                {
                    if (MonitorSubsystem.AutoEnable != monitorEnable)
                    {
                        MonitorSubsystem.AutoEnable = monitorEnable;
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("monitor auto enable", ex);
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                // The page reference was captured before the worker started, so the refresh
                // applies only if the monitoring settings page was showing when the command ran.
                InvalidatePage(page, () =>
                {
                    if (page != null)
                    {
                        page.EnableTracing.IsChecked = MonitorSubsystem.AutoEnable;
                    }
                });
                e.Command.SetIsRunning(false, e.Parameter, "MonitorEnableCmdBinding");
            };

            //and start
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Same rule as the other monitor commands: blocked while running or when
        /// Security.CanCommandExecute is false, and enabled only for MainWindow.
        /// </summary>
        public static void MonitorEnableCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Writes MonitorSubsystem.AutoStart on a worker without first comparing it with the
        /// current value. The auto-start box is then reset from the value read back.
        /// </summary>
        public static void SetMonitorAutoStartCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorAutoStartCmdBinding");
            e.Handled = true;

            MonitorSettings page = CurrentPage as MonitorSettings;
            bool monitorAutoStart;
            if (!bool.TryParse(e.Parameter.ToString(), out monitorAutoStart))
            {
                // On a parse failure the flag is cleared and the check box is reset from the
                // stored AutoStart value, which undoes the click that sent the bad parameter.
                Error.DisplayParseError("monitor auto start", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorAutoStartCmdBinding");

                //update state in UI
                InvalidatePage(page, () =>
                {
                    if (page != null)
                    {
                        page.AutostartSessionOnStartup.IsChecked = MonitorSubsystem.AutoStart;
                    }
                });
                return;
            }

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                try
                {
                    MonitorSubsystem.AutoStart = monitorAutoStart;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("monitor auto start", ex);
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                InvalidatePage(page, () =>
                {
                    if (page != null)
                    {
                        page.AutostartSessionOnStartup.IsChecked = MonitorSubsystem.AutoStart;
                    }
                });
                e.Command.SetIsRunning(false, e.Parameter, "MonitorAutoStartCmdBinding");
            };

            //and start
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Auto start can only be changed while AutoEnable is true, so turning auto enable off also
        /// disables this command.
        /// </summary>
        public static void MonitorAutoStartCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((e.Command.IsRunning()) || !(Security.CanCommandExecute) || !(RoutedCommands.MonitorSubsystem.AutoEnable))
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Acts only when the monitoring settings page is showing. pageUpdate copies
        /// AutoRotateLogFiles into ContinueTracing and its negation into StopTracing, so the two
        /// boxes stay opposite. For example, true checks ContinueTracing and clears StopTracing,
        /// and a null state stays null in both.
        /// </summary>
        public static void SetMonitorAutoRotateLogFilesCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorAutoRotateLogFilesCmdBinding");
            e.Handled = true;

            Page page = CurrentPage;
            MonitorSettings MonitororingPage = page as MonitorSettings;
            if (MonitororingPage == null)
            {
                return;
            }

            Action pageUpdate = () =>
            {
                MonitororingPage.ContinueTracing.IsChecked = MonitorSubsystem.AutoRotateLogFiles;
                MonitororingPage.StopTracing.IsChecked = MonitororingPage.ContinueTracing.IsChecked == null ? null : !MonitororingPage.ContinueTracing.IsChecked;
            };

            // Despite its name, this holds the parsed auto-rotate value.
            bool monitorAutoStart;
            if (!bool.TryParse(e.Parameter.ToString(), out monitorAutoStart))
            {
                Error.DisplayParseError("monitor auto rotate log files", e.Parameter);
                // A bad parameter re-syncs the boxes from the stored setting and clears the flag.
                InvalidatePage(MonitororingPage, pageUpdate);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorAutoRotateLogFilesCmdBinding");
                return;
            }

            //check that we are actually making a change
            if (MonitorSubsystem.AutoRotateLogFiles == monitorAutoStart)
            {
                InvalidatePage(MonitororingPage, pageUpdate);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorAutoRotateLogFilesCmdBinding");
                return;
            }

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                e.Command.SetIsRunning(true, e.Parameter, "MonitorAutoRotateLogFilesCmdBinding");
                try
                {
                    MonitorSubsystem.AutoRotateLogFiles = monitorAutoStart;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("monitor auto rotate log files", ex);
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                // The boxes are set from the value read back after the write, so a failed write
                // leaves them showing the old setting.
                InvalidatePage(MonitororingPage, pageUpdate);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorAutoRotateLogFilesCmdBinding");
            };

            //and start
            bw.RunWorkerAsync();
        }

        public static void MonitorAutoRotateLogFilesCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }
        
        /// <summary>
        /// Loads MonitoringEventPresets.xml from the RTX64ControlPanelItems folder under BasePath.
        /// It collects the text of every Event descendant of each Preset whose Name attribute
        /// equals the parameter and parses each one as an MF_EVENT_KIND. All monitor events are
        /// then disabled before the collected ones are enabled. This runs synchronously on the
        /// calling thread.
        /// </summary>
        public static void MonitorEnablePresetEventsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorEnablePresetEventsCmdBinding");
            e.Handled = true;

            List<MF_EVENT_KIND> events = new List<MF_EVENT_KIND>();

            //the parameter tells use which preset
            var presetsEl = XElement.Load(System.IO.Path.Combine(BasePath , "RTX64ControlPanelItems\\" , "MonitoringEventPresets.xml"));
            // The Name comparison uses string equality, so it is exact and case-sensitive. If
            // several presets share the name, their events are all combined.
            var presets = from preset in presetsEl.Elements("Preset") where preset.Attribute("Name").Value == e.Parameter.ToString() select preset;
            // Casting an XElement to string yields its text content, so each Event element
            // contributes its inner text as the enum name.
            foreach (var monEvent in from preset in presets from monEvent in preset.Descendants("Event") select (string)monEvent)
            {
                MF_EVENT_KIND kind;
                try
                {
                    Enum.TryParse(monEvent, out kind);
                    events.Add(kind);
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("monitor enable preset events", ex);
                }
            }

            // When no preset matches, the array is empty. The disable call still runs and an empty
            // array is passed to enable.
            MF_EVENT_KIND[] configEvents = events.ToArray();
            try
            {
                //reset all events to off, then enable correct events
                MonitorSubsystem.DisableMonitorEvents(true);
                MonitorSubsystem.EnableMonitorEvents(configEvents, true);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("monitor enable preset events", ex);
            }

            MonitorSettings page = CurrentPage as MonitorSettings;
            InvalidatePage(page, () =>
            {
                // The page's main check box is recomputed after the change, and nothing happens if
                // another page is showing.
                page?.UpdateMainCheckBox();
            });

            e.Command.SetIsRunning(false, e.Parameter, "MonitorEnablePresetEventsCmdBinding");
        }

        public static void MonitorEnablePresetEventsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Parses the parameter and enables or disables every monitor event on a worker. Unlike the
        /// preset command, the page is then updated with the requested value, not a value read
        /// back. So if the call fails, the main check box still shows the request.
        /// </summary>
        public static void SetMonitorEnableAllEventsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorEnableAllEventsCmdBinding");
            e.Handled = true;

            MonitorSettings page = CurrentPage as MonitorSettings;
            bool monitorEnable;
            // A parse failure returns right after the error, before any worker is started.
            if (!bool.TryParse(e.Parameter.ToString(), out monitorEnable))
            {
                Error.DisplayParseError("monitor enable all events", e.Parameter);
                return;
            }

            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                try
                {
                    if (monitorEnable)
                    {
                        MonitorSubsystem.EnableMonitorEvents(true);
                    }
                    else
                    {
                        MonitorSubsystem.DisableMonitorEvents(true);
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("monitor enable all events", ex);
                }
            };

            //after the operation finished
            bw.RunWorkerCompleted += (o, args) =>
            {
                InvalidatePage(page, () =>
                {
                    page?.UpdateMainCheckBox(monitorEnable);
                });
                e.Command.SetIsRunning(false, e.Parameter, "MonitorEnableAllEventsCmdBinding");
            };

            //and start
            bw.RunWorkerAsync();
        }

        public static void MonitorEnableAllEventsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Expects three tokens split on colons or commas: an event kind, then lazyWrite, then
        /// enable. For example, a kind name followed by ",true,false" parses as lazyWrite true and
        /// enable false, so DisableMonitorEvents is called. Any other token count, or a token that
        /// fails to parse, stops the command before anything is written.
        /// </summary>
        public static void SetMonitorEnableEventCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorEnableEventCmdBinding");
            e.Handled = true;
            string[] splitString = e.Parameter.ToString().Split(new[] { ":", "," }, StringSplitOptions.RemoveEmptyEntries);
            MF_EVENT_KIND eventKind = default(MF_EVENT_KIND);
            bool lazyWrite = true;
            bool enable = true;
            bool parseOK = splitString.Length == 3;
            if (parseOK)
            {
                // Enum.TryParse also accepts numeric strings, so a number that is not a named
                // member still parses.
                parseOK = Enum.TryParse(splitString[0], out eventKind);
            }
            if (parseOK)
            {
                parseOK = bool.TryParse(splitString[1], out lazyWrite);
            }
            if (parseOK)
            {
                parseOK = bool.TryParse(splitString[2], out enable);
            }

            // The defaults set above never reach the subsystem, because any parse failure returns
            // here.
            if (!parseOK)
            {
                Error.DisplayParseError("monitor enable event", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorEnableEventCmdBinding");
                return;
            }

            try
            {
                if (enable)
                {
                    MonitorSubsystem.EnableMonitorEvents(eventKind, lazyWrite);
                }
                else
                {
                    MonitorSubsystem.DisableMonitorEvents(eventKind, lazyWrite);
                }
            }
            catch (Exception ex)
            {
                // The message names the direction and the event kind, and processing continues to
                // the page update afterwards.
                Error.DisplayException(string.Format("Error {0} monitoring event {1}.!", (enable ? "enabling" : "disabling"), eventKind.ToString()), ex);
            }
            MonitorSettings page = CurrentPage as MonitorSettings;
            InvalidatePage(page, () =>
            {
                // The event's check box is set to the requested state even when the call above
                // threw.
                page?.UpdateCheckBox(eventKind, enable);
            });

            e.Command.SetIsRunning(false, e.Parameter, "MonitorEnableEventCmdBinding");
        }

        public static void MonitorEnableEventCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Assigns the parameter text to MonitorSubsystem.LogFolder with no validation here. Any
        /// rejection surfaces as the exception caught below. The page then redraws its folder
        /// display from the subsystem.
        /// </summary>
        public static void SetMonitorLogFolderCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorLogFolderCmdBinding");
            e.Handled = true;

            string monitorLogFolder = e.Parameter.ToString();

            // Captured before the assignment so the refresh targets the page that was showing when
            // the command ran.
            MonitorSettings page = CurrentPage as MonitorSettings;

            try
            {
                MonitorSubsystem.LogFolder = monitorLogFolder;
            }
            catch (Exception ex)
            {
                Error.DisplayException("Error setting Monitoring folder.", ex);
            }

            InvalidatePage(page, () =>
            {
                page?.UpDateMonitorFolderGUI();
            });

            e.Command.SetIsRunning(false, e.Parameter, "MonitorLogFolderCmdBinding");
        }

        public static void MonitorLogFolderCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Parses the maximum log size as a ulong, so "-1", "1.5" and blank text fail. When the
        /// value equals the current one, the flag is cleared and nothing is written. Otherwise the
        /// new value is applied and the page redraws its size field.
        /// </summary>
        public static void SetMonitorLogSizeMaxCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorLogSizeMaxCmdBinding");
            e.Handled = true;

            ulong monitorLogSizeMax;
            if (!ulong.TryParse(e.Parameter.ToString(), out monitorLogSizeMax))
            {
                Error.DisplayParseError("monitor maximum log size", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorLogSizeMaxCmdBinding");
                return;
            }

            // Skipping an equal value avoids a write and a page refresh when the user re-enters
            // the same number.
            if (MonitorSubsystem.LogSizeMax == monitorLogSizeMax)
            {
                //not actually changing, done
                e.Command.SetIsRunning(false, e.Parameter, "MonitorLogSizeMaxCmdBinding");
                return;
            }

            try
            {
                MonitorSubsystem.LogSizeMax = monitorLogSizeMax;
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("monitor maximum log size", ex);
            }

            MonitorSettings page = CurrentPage as MonitorSettings;
            InvalidatePage(page, () =>
            {
                page?.UpDateMonitorLogSizeMax();
            });

            e.Command.SetIsRunning(false, e.Parameter, "MonitorLogSizeMaxCmdBinding");
        }

        public static void MonitorLogSizeMaxCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else
            {
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Same flow as the log size command, but for MaximumFolderSize, which is parsed as a uint.
        /// Text above 4294967295 or containing a sign fails the parse and shows an error.
        /// </summary>
        public static void SetMonitorLogFolderSizeMaxCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "MonitorLogFolderSizeMaxCmdBinding");
            e.Handled = true;

            uint monitorLogFolderSizeMax;
            if (!uint.TryParse(e.Parameter.ToString(), out monitorLogFolderSizeMax))
            {
                Error.DisplayParseError("monitor maximum log folder size", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter, "MonitorLogFolderSizeMaxCmdBinding");
                return;
            }

            // An equal value returns early with the flag cleared, so no write or refresh happens.
            if (MonitorSubsystem.MaximumFolderSize == monitorLogFolderSizeMax)
            {
                //not actually changing, done
                e.Command.SetIsRunning(false, e.Parameter, "MonitorLogFolderSizeMaxCmdBinding");
                return;
            }

            try
            {
                MonitorSubsystem.MaximumFolderSize = monitorLogFolderSizeMax;
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("monitor maximum log folder size", ex);
            }

            MonitorSettings page = CurrentPage as MonitorSettings;
            InvalidatePage(page, () =>
            {
                page?.UpDateMonitorLogFolderSizeMax();
            });

            e.Command.SetIsRunning(false, e.Parameter, "MonitorLogFolderSizeMaxCmdBinding");
        }

        /// <summary>
        /// Written with an early return, but it gives the same result as the other monitor
        /// CanExecute handlers.
        /// </summary>
        public static void MonitorLogFolderSizeMaxCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }
        #endregion
    }
}
