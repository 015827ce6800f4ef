/*
 * Handlers for the control panel's routed commands that change priority inversion, process mspace
 * pool sizes, per-interface network receive settings, remote debugger settings and IPv4
 * configurations, and that restart the NAL. Each Execute handler marks its command as running,
 * parses e.Parameter, writes the matching configuration property, reports any failure through
 * Error, and then calls InvalidatePage with a callback that reads the stored value back into the
 * current page. Each CanExecute handler refuses while e.Command.IsRunning() is true or a Security
 * flag forbids the action, and otherwise enables the command only when the sender is MainWindow.
 * The NAL restart uses a modal dialog, an optional subsystem start, two BackgroundWorkers and
 * separate stop/start threads. Those parts share the _errorStoppingNAL, _errorStartingNAL and
 * ERRORStartingSubSystem flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.Config;
using IO = System.IO;
using System.Diagnostics;

namespace Rtx64ControlPanel
{
    //The bulk of the processing of all commands is done in this file
    public static partial class RoutedCommands
    {
        /// <summary>
        /// bool.TryParse accepts "True" or "False" in any letter case. Any other text is reported,
        /// and the running flag is cleared before the early return, because that return skips the
        /// clear at the end. Unlike the memory handlers, the value is written even when it equals
        /// the current setting.
        /// </summary>
        private static void SetPriorityInversionEnabledCmdExecute(object sender, ExecutedRoutedEventArgs e )
        {
            e.Command.SetIsRunning(true, e.Parameter, "PriorityInversionenabledCmdBinding");
            e.Handled = true;
            bool enabled;
            if(!bool.TryParse(e.Parameter.ToString(), out enabled))
            {
                Error.DisplayParseError("priority inversion", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter, "PriorityInversionenabledCmdBinding");
                return;
            }

            try
            {
                ConfigSubsystem.PriorityInversionEnabled = enabled;
            }
            catch(Exception ex)
            {
                Error.DisplaySetException("priority inversion",ex);
            }

            // page is null when another page is shown. The callback checks for that, and after a
            // failed set it puts the checkbox back to the value actually stored.
            var page = CurrentPage as Systembehavior;
            InvalidatePage(page, () =>
            {
                if(page != null)
                    page.UsePriorityInversionCheckBox.IsChecked = ConfigSubsystem.PriorityInversionEnabled;
            });
            e.Command.SetIsRunning(false, e.Parameter, "PriorityInversionenabledCmdBinding");
        }

        /// <summary>
        /// The same gate is used by most CanExecute handlers below. If the command is running or
        /// Security.CanCommandExecute is false, CanExecute is forced false. Otherwise it is set
        /// true only for a MainWindow sender and left unchanged for any other sender.
        /// </summary>
        private static void SetPriorityInversionEnabledCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Sets the internal process mspace pool minimum in kilobytes. Text that is not a uint,
        /// such as "-5" or "1.5", shows a range error from 64 to MemoryBehavior.UsableRam and
        /// writes nothing. A parsed value is passed to the setter only when it differs from the
        /// stored one, so any range check beyond uint parsing belongs to the setter.
        /// </summary>
        private static void SetProcessIntMSpacePoolMinSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The page is captured before any work so that the refresh targets the page that was
            // shown when the command began.
            var page = CurrentPage as MemoryBehavior;
            e.Command.SetIsRunning(true, e.Parameter, "ProcessIntMSpacePoolMinSizeCmdBinding");

            e.Handled = true;
            uint result;
            if(!uint.TryParse(e.Parameter.ToString(), out result))
                Error.DisplayRangeError("Process mspace minimum size", 64, (uint)MemoryBehavior.UsableRam, " kilobytes");
            else if(ConfigSubsystem.ProcessIntMSpacePoolMinimumSize != result)
            {
                try
                {
                    ConfigSubsystem.ProcessIntMSpacePoolMinimumSize = result;
                }
                catch(Exception ex)
                {
                    Error.DisplaySetException("Process mspace minimum size", ex);
                }
            }
            
            // This refresh runs on every path, including parse failure, so the page control goes
            // back to whatever value ConfigSubsystem now holds.
            InvalidatePage(page, () =>
            {
                page?.UpdateProcessIntMSpacePoolMinimumSize();
            });
            e.Command.SetIsRunning(false, e.Parameter, "ProcessIntMSpacePoolMinSizeCmdBinding");
        }

        private static void SetProcessIntMSpacePoolMinSizeCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Follows the same parse, compare, set and refresh sequence for the process mspace pool
        /// expand size, and uses the same 64-to-UsableRam range message.
        /// </summary>
        private static void SetProcessMSpaceExpandSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var page = CurrentPage as MemoryBehavior;
            e.Command.SetIsRunning(true, e.Parameter, "ProcessMSpaceExpandSizeCmdBinding");

            e.Handled = true;
            uint result;
            if(!uint.TryParse(e.Parameter.ToString(), out result))
                Error.DisplayRangeError("process mspace expand size", 64, (uint)MemoryBehavior.UsableRam, " kilobytes");
            else if(ConfigSubsystem.ProcessMSpacesPoolExpandSize != result)
            {
                try
                {
                    ConfigSubsystem.ProcessMSpacesPoolExpandSize = result;
                }
                catch(Exception ex) 
                {
                    Error.DisplaySetException("process mspace expand size", ex);
                }
            }
            InvalidatePage(page, () =>
            {
                page?.UpdateProcessMSpacePoolExpandSize();
            });
            e.Command.SetIsRunning(false, e.Parameter, "ProcessMSpaceExpandSizeCmdBinding");
        }

        private static void SetProcessMSpaceExpandSizeCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Writes ProcessExtMSpacePoolMinimumSize but reuses the label "Process mspace minimum
        /// size", so its error messages read like those of the internal-pool handler. The refresh
        /// calls UpdateProcessMSpacePoolMinimumSize rather than the internal-pool update.
        /// </summary>
        private static void SetProcessMSpacePoolMinSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var page = CurrentPage as MemoryBehavior;
            e.Command.SetIsRunning(true, e.Parameter, "ProcessMSpacePoolMinSizeCmdBinding");

            e.Handled = true;
            uint result;
            if(!uint.TryParse(e.Parameter.ToString(), out result))
                Error.DisplayRangeError("Process mspace minimum size", 64, (uint)MemoryBehavior.UsableRam, " kilobytes");
            else if(ConfigSubsystem.ProcessExtMSpacePoolMinimumSize != result)
            {
                try
                {
                    ConfigSubsystem.ProcessExtMSpacePoolMinimumSize = result;
                }
                catch(Exception ex)
                {
                    Error.DisplaySetException("Process mspace minimum size",ex);
                }
            }
            InvalidatePage(page, () =>
            {
                page?.UpdateProcessMSpacePoolMinimumSize();
            });
            e.Command.SetIsRunning(false, e.Parameter, "ProcessMSpacePoolMinSizeCmdBinding");
        }

        private static void SetExtMSpacePoolMinSizeCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// The parameter must hold exactly two tokens, an interface name and a processor number,
        /// separated by commas, spaces or tabs. Empty entries are dropped, so "eth0, 3" becomes
        /// ["eth0", "3"]. A name that contains a space produces three tokens and is rejected.
        /// </summary>
        private static void SetNetworkInterfaceReceiveIdealProcessorCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceReceiveIdealProcessorCmdBinding");
            e.Handled = true;
            var page = CurrentPage as ManageInterfaces;

            var args = e.Parameter.ToString().Split(new[] { "," , " " , "\t" }, StringSplitOptions.RemoveEmptyEntries);

            if(args.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceReceiveIdealProcessorCmd.");
            }
            else
            {
                var name = args[0];
                try
                {
                    var iface = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                    // An unknown interface is turned into an exception so that it is reported
                    // through the same DisplaySetException path as a failed set.
                    if (iface == null)
                        throw new Exception($"Can not find interface {name}");

                    uint value;
                    // A non-uint token shows the range 0 to 63. A parsed value is written only
                    // when it differs from the interface's current value.
                    if (!uint.TryParse(args[1], out value))
                        Error.DisplayRangeError("NetworkInterface ReceiveIdealprocessor", 0, 63, "");
                    else if (iface.ReceiveIdealProcessor != value)
                        iface.ReceiveIdealProcessor = value;
                }
                catch(Exception ex) { Error.DisplaySetException("NetworkInterface ReceiveIdealprocessor", ex); }
            }
            InvalidatePage(page);
            e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceReceiveIdealProcessorCmdBinding");
        }

        /// <summary>
        /// This gate also requires the subsystem to be configured, and it checks the stack
        /// configuration permission rather than the general command permission.
        /// </summary>
        private static void SetNetworkInterfaceReceiveIdealProcessorCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!Security.IsSubSystemConfigured || e.Command.IsRunning() || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Uses the same two-token "name value" format as the ideal-processor handler, but here a
        /// parse failure reads the allowed range from Product.GetConfigValues. The unboxing casts
        /// of pmin and pmax need boxed uint values; any other boxed type throws, and the outer
        /// catch reports that exception.
        /// </summary>
        private static void SetNetworkInterfaceReceivePriorityCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "SetNetworkInterfaceReceivePriorityCmdBinding");
            e.Handled = true;

            var page = CurrentPage as ManageInterfaces;
            var args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length != 2)
            {
                Error.DisplayError("Invalid receive thread priority.");
            }
            else
            {
                var name = args[0];
                try
                {
                    var iface = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                    if (iface == null)
                        throw new Exception($"Can not find interface {name}");
                    uint value;
                    if (!uint.TryParse(args[1], out value))
                    {
                        object pdefault, pmin, pmax;
                        Product.GetConfigValues(Product.ConfigParameter.NetworkRecvThreadPriority, null, null, out pdefault, out pmin, out pmax);
                        Error.DisplayRangeError("NetworkInterface receivePriority", (uint)pmin, (uint)pmax, "");
                    }
                    else if (iface.ReceivePriority != value)
                        iface.ReceivePriority = value;
                }
                catch (Exception ex) { Error.DisplaySetException("NetworkInterface receivePriority", ex); }
            }
            InvalidatePage(page);
            e.Command.SetIsRunning(false, e.Parameter, "SetNetworkInterfaceReceivePriorityCmdBinding");
        }

        /// <summary>
        /// Unlike the ideal-processor gate, this one does not check Security.IsSubSystemConfigured.
        /// </summary>
        private static void SetNetworkInterfaceReceivePriorityCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Turns the remote debugger on or off, but only when the parsed bool differs from the
        /// current setting.
        /// </summary>
        private static void SetRemoteDebuggerEnableCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "RemoteDebuggerEnableCmdBinding");
            e.Handled = true;

            var page = CurrentPage as RemoteDebugger;

            bool enableRemoteDebugger;
            if (!bool.TryParse(e.Parameter.ToString(), out enableRemoteDebugger))
                Error.DisplayParseError("Remote debugger enable",e.Parameter);
            else if(ConfigRemoteDebugger.RemoteDebuggerEnable != enableRemoteDebugger)
            {
                try
                {
                    ConfigRemoteDebugger.RemoteDebuggerEnable = enableRemoteDebugger;
                    // While the debugger starts, the URI in use can be blank, so this loop polls
                    // every 100 ms for up to 100 tries, about 10 seconds. The loop runs inside the
                    // command handler, so the handler does not return until the URI appears or the
                    // tries run out.
                    if(page != null)
                    {
                        string uriinuse = ConfigRemoteDebugger.RemoteDebuggerUriInUse;
                        int trycount = 0;
                        while (string.IsNullOrWhiteSpace(uriinuse))
                        {
                            Thread.Sleep(100);
                            uriinuse = ConfigRemoteDebugger.RemoteDebuggerUriInUse;
                            trycount++;
                            if (trycount == 100) break;
                        }
                        page.UriInUseLabel.Text = page.GetCurrentUriString(ConfigRemoteDebugger.RemoteDebuggerUriInUse);
                        page.UriInUseLabel.ToolTip = page.UriInUseLabel.Text;
                    }
                }
                catch (Exception ex) { Error.DisplaySetException("Remote debugger enable", ex); }
            }
            
            // This callback runs whether or not the value changed. It syncs the checkbox, then
            // shows "Not active..." when the debugger is off and has no URI.
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.RemoteDebugEnableCheckbox.IsChecked = ConfigRemoteDebugger.RemoteDebuggerEnable;
                    if (string.IsNullOrEmpty(ConfigRemoteDebugger.RemoteDebuggerUriInUse) && !ConfigRemoteDebugger.RemoteDebuggerEnable)
                    {
                        page.UriInUseLabel.Text = "Not active...";
                        return;
                    }

                    // Waits up to 10 more polls of 100 ms, about 1 second, for a URI to appear.
                    int trycount = 0;
                    while(string.IsNullOrWhiteSpace(ConfigRemoteDebugger.RemoteDebuggerUriInUse))
                    {
                        if (trycount >= 10) break;//retry for 1 second wait for element/server to initialize
                        Thread.Sleep(100);
                        trycount++;
                    } 

                    // A URI string containing "port" or "unexpected" is shown as it stands,
                    // without the "Listening on" prefix.
                    if(ConfigRemoteDebugger.RemoteDebuggerUriInUse.Contains("port") || ConfigRemoteDebugger.RemoteDebuggerUriInUse.Contains("unexpected"))
                    {
                        page.UriInUseLabel.Text = ConfigRemoteDebugger.RemoteDebuggerUriInUse;
                        return;
                    }
                    page.UriInUseLabel.Text = $"Listening on {ConfigRemoteDebugger.RemoteDebuggerUriInUse}";
                }
            });
            e.Command.SetIsRunning(false, e.Parameter, "RemoteDebuggerEnableCmdBinding");
        }

        private static void SetRemoteDebuggerEnableCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Restarts the remote debugger service by writing false, waiting 1 second, writing true
        /// and waiting 1 more second. The handler therefore holds for about 2 seconds. The label is
        /// updated afterwards even if one of the writes threw.
        /// </summary>
        private static void RemoteDebuggerRefreshServiceCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "RemoteDebuggerRefreshServiceCmdBinding");
            e.Handled = true;

            try
            {
                ConfigRemoteDebugger.RemoteDebuggerEnable = false;
                System.Threading.Thread.Sleep(1000);
                ConfigRemoteDebugger.RemoteDebuggerEnable = true;
                System.Threading.Thread.Sleep(1000);
            }
            catch(Exception ex)
            {
                Error.DisplaySetException("Remote debugger update",ex);
            }

            var page = CurrentPage as RemoteDebugger;

            if (page != null)
            {
                page.UriInUseLabel.Text = page.GetCurrentUriString(ConfigRemoteDebugger.RemoteDebuggerUriInUse);
                page.UriInUseLabel.ToolTip = page.UriInUseLabel.Text;
            }

            e.Command.SetIsRunning(false, e.Parameter, "RemoteDebuggerRefreshServiceCmdBinding");
        }

        private static void RemoteDebuggerRefreshServiceCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            // Refresh is offered only while a URI is in use, that is, while the debugger is
            // already serving.
            if (string.IsNullOrWhiteSpace(ConfigRemoteDebugger.RemoteDebuggerUriInUse))
            {
                e.CanExecute = false;
                return;
            }
            if(sender is MainWindow)
                e.CanExecute = true;
        }

        private static void RemoteDebuggerTargetIPCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "RemoteDebuggerTargetIPCmdBinding");
            e.Handled = true;

            var page = CurrentPage as RemoteDebugger;

            // The parameter is used as given, with no parsing. string.Compare here is
            // case-sensitive, so a change of letter case alone still counts as a new value and is
            // written.
            string newValue = e.Parameter.ToString();
            if (string.Compare(ConfigRemoteDebugger.RemoteDebuggerName, newValue) != 0)
            {
                try
                {
                    ConfigRemoteDebugger.RemoteDebuggerName = newValue;
                }
                catch (Exception ex){ Error.DisplaySetException("Remote debugger target host name",ex); }
            }
            
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    // The loopback address selects the first combo item. Any other name is looked
                    // up among the items, and IndexOf returns -1 when the name is absent, which
                    // leaves nothing selected.
                    if (string.Compare(ConfigRemoteDebugger.RemoteDebuggerName, "127.0.0.1", true) == 0)
                        page.IPAddrComboBox.SelectedIndex = 0;
                    else
                        page.IPAddrComboBox.SelectedIndex =
                            page.IPAddrComboBox.Items.IndexOf(ConfigRemoteDebugger.RemoteDebuggerName);
                }
            });
            e.Command.SetIsRunning(false, e.Parameter, "RemoteDebuggerTargetIPCmdBinding");
        }

        private static void RemoteDebuggerTargetIPCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        private static void RemoteDebuggerTargetPortCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "RemoteDebuggerTargetPortCmdBinding");
            e.Handled = true;
            var page = CurrentPage as RemoteDebugger;

            uint result;
            // Any uint text is accepted here, including 0; limits beyond that are up to the
            // RemoteDebuggerPort setter. The refresh then shows the stored port in the text box.
            if(!uint.TryParse(e.Parameter.ToString(), out result))
                Error.DisplayParseError("Remote debugger target port", e.Parameter);
            else if (ConfigRemoteDebugger.RemoteDebuggerPort != result)
            {
                try
                {
                    ConfigRemoteDebugger.RemoteDebuggerPort = result;
                }
                catch (Exception ex) { Error.DisplaySetException("Remote debugger target port", ex); }
            }

            InvalidatePage(page, () => { if(page != null) page.PortTextBox.Text = ConfigRemoteDebugger.RemoteDebuggerPort.ToString(); });
            e.Command.SetIsRunning(false, e.Parameter, "RemoteDebuggerTargetPortCmdBinding");
        }

        private static void RemoteDebuggerTargetPortCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        private static void RemoveIpv4ConfigurationCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "RemoveIpv4ConfigurationCmdBinding");
            e.Handled = true;

            // Expects "interface-name configuration" as two tokens. The second token is passed to
            // DeleteIPConfiguration as it stands.
            var argdata = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if(argdata.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to RemoveIpv4ConfigurationCmd.");
            }
            else
            {
                var name = argdata[0];
                try
                {
                    var iface = ConfigRtxNetwork.GetNetworkInterfaceByName(name);
                    // The running flag is cleared here and again after the catch, so an unknown
                    // interface clears it twice. The exception then goes to the catch below.
                    if (iface == null)
                    {
                        e.Command.SetIsRunning(false, e.Parameter, "RemoveIpv4ConfigurationCmdBinding");
                        throw new Exception($"Can not find interface {name}");
                    }
                    iface.DeleteIPConfiguration(argdata[1]);
                }
                catch(Exception ex)
                {
                    Error.DisplayException("Error deleteing IPConfiguration", ex);
                }
            }
            InvalidatePage(CurrentPage as ManageInterfaces);
            e.Command.SetIsRunning(false, e.Parameter, "RemoveIpv4ConfigurationCmdBinding");
        }

        private static void RemoveIpv4ConfigurationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Asks for confirmation and then restarts the NAL on a background worker. If the subsystem
        /// is not started, the handler first starts it and follows its services' progress. The
        /// running flag stays set until the worker's completion handler clears it.
        /// </summary>
        private static void RestartNalCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter, "RestartNalCmdBinding");
            e.Handled = true;
            // win is used only at the end, to refresh its page frame.
            var win = sender as MainWindow;

            var dlg = new RestartNal { Owner = BoundWindow };

            // ShowDialog returns a nullable bool, and only an explicit true goes on. Cancel or
            // close clears the running flag and returns.
            if (dlg.ShowDialog() != true)
            {
                e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding"); 
                return;
            }

            // The worker below uses CurrentPage without a null check, so the restart stops here
            // when there is no current page or it has no Name.
            if(string.IsNullOrEmpty(CurrentPage?.Name))
            {
                e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding"); 
                return;
            }

            var subsystemProgressWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

            // A BackgroundWorker built on the UI thread raises ProgressChanged on that thread, so
            // the progress bar can be changed directly here. Reports of 0, and reports that arrive
            // after cancellation, are ignored. The first other report makes the bar visible.
            subsystemProgressWorker.ProgressChanged += (o,args) =>
            {
                var worker = o as BackgroundWorker;
                if (worker == null || worker.CancellationPending || args.ProgressPercentage == 0) return;
                var pbar = BoundWindow.RestartProgressBar;
                if (pbar.Visibility != Visibility.Visible)
                {
                    pbar.Visibility = Visibility.Visible;
                    pbar.IsIndeterminent = false;
                }
                pbar.PercentDone = args.ProgressPercentage;
            };
            // Reports 1 right away, then waits for each of the three services in order, polling
            // its status every 100 ms until it is Running. After each service it reports 100 / 3 *
            // index using integer division, which gives 33, 66 and 99. Cancellation is checked on
            // every poll.
            subsystemProgressWorker.DoWork += (o, args) =>
            {
                var worker = o as BackgroundWorker;
                if (worker == null) return;

                int percentdone = 1;
                worker.ReportProgress(percentdone);
                var RtxServices = new[] { "Rtx_Halext", "Rtx_Rtss", "RTX64Server" };
                int index = 0;
                // The LINQ query creates each ServiceController only when the foreach reaches that
                // service.
                foreach (var service in from servicename in RtxServices select new System.ServiceProcess.ServiceController(servicename))
                {
                    index++;
                    do
                    {
                        if (worker.CancellationPending)
                        {
                            return;
                        }
                        System.Threading.Thread.Sleep(100);
                        service.Refresh();
                    } 
                    while (service.Status != System.ServiceProcess.ServiceControllerStatus.Running);
                    percentdone = 100 / RtxServices.Length * index;
                    worker.ReportProgress(percentdone);
                }
            };
            subsystemProgressWorker.RunWorkerCompleted += (o, args) =>
            {
                
            };

            // waitforsubsystem records that this handler started the subsystem. Only in that case
            // does the service progress worker run.
            bool waitforsubsystem = false;
            if (ControlSubsystem.StateEx != SubsystemState.STARTED)
            {
                waitforsubsystem = true;
                // The running flag is cleared before StartSubsystemCmd.Execute is called. That
                // call likely goes through the same IsRunning/CanExecute gate, and a flag left set
                // here would block it. It is set again once the call returns.
                e.Command.SetIsRunning(false, null, "RestartNalCmdBinding");
                // The subsystem is started through StartSubsystemCmd with the same parameter and
                // with sender as the command target.
                StartSubsystemCmd.Execute(e.Parameter, sender as UIElement);
                e.Command.SetIsRunning(true, e.Parameter, "RestartNalCmdBinding");
                subsystemProgressWorker.RunWorkerAsync(e.Parameter);
            }

            // This worker runs the stop and start sequence off the UI thread. For that reason it
            // changes CurrentPage.IsEnabled only through the page's Dispatcher.
            var bw = new BackgroundWorker { WorkerSupportsCancellation = true };

            bw.DoWork += (o,args) =>
            {
                CurrentPage.Dispatcher.Invoke(() => CurrentPage.IsEnabled = false);
                try
                {
                    //wait until the subsystem has started or its start has failed
                    if (waitforsubsystem)
                    {
                        // Polls every 200 ms until the subsystem reports STARTED or
                        // ERRORStartingSubSystem is set. It then cancels the progress worker so
                        // that the worker stops polling services.
                        do
                        {
                            System.Threading.Thread.Sleep(200);
                        }
                        while (ControlSubsystem.StateEx != SubsystemState.STARTED && !ERRORStartingSubSystem);
                        if (subsystemProgressWorker.IsBusy)
                            subsystemProgressWorker.CancelAsync();
                    }

                    // The NAL is stopped unless this handler just started the subsystem and the
                    // NAL starts with it. For example, with the subsystem stopped and
                    // StartWithSubsystem true, both the stop and the explicit start are skipped,
                    // and the code only waits for the NAL to report Started.
                    if (!waitforsubsystem || !ConfigRtxNetworkNal.StartWithSubsystem)
                    {
                        // StopNAL runs on its own thread so that this worker can keep polling. A
                        // failure is recorded in _errorStoppingNAL, and the loop below watches
                        // that flag.
                        var stopNal = new Thread(() => { 
                            try 
                            { 
                                ControlSubsystem.StopNAL(); 
                            } 
                            catch (Exception ex) 
                            { 
                                Error.DisplayException("Error stopping the network!", ex);
                                _errorStoppingNAL = true;
                            } 
                        });
                        try
                        {
                            _errorStoppingNAL = false;
                            stopNal.Start();
                            bool stopDone;
                            // Polls every 100 ms. A read of Started that throws is treated as not
                            // yet stopped, and the loop ends on stop, on a subsystem start error
                            // or on a stop error.
                            do
                            {
                                Thread.Sleep(100);
                                bool stopped;
                                try { stopped = !ConfigRtxNetworkNal.Started; }
                                catch (Exception) { stopped = false; }
                                stopDone = stopped || ERRORStartingSubSystem || _errorStoppingNAL;
                            } while (!stopDone);
                        }
                        catch(Exception ex)
                        {
                            Error.DisplayException("Error stopping the network!", ex);
                            e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding");
                            return;
                        }

                        // Join(-1) waits with no timeout for the stop thread to end before the
                        // start step runs.
                        if (!_errorStoppingNAL && !stopNal.Join(-1))
                        {
                            Error.DisplayError("Error stopping the network!");
                            e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding");
                            return;
                        }
                    }
                    
                    var startNal =  new Thread(() => 
                    { 
                        try 
                        { 
                            ControlSubsystem.StartNAL(); 
                        } 
                        catch(Exception ex) 
                        { 
                            Error.DisplayException("Error starting the network",ex);
                            _errorStartingNAL = true;
                        } 
                    } );

                    try
                    {
                        // Returning here still runs the finally below, which clears the running
                        // flag, and the outer finally, which re-enables the page.
                        if (_errorStoppingNAL)
                            return;
                        
                        _errorStartingNAL = false;
                        // StartNAL is called under the same condition as the stop, so a NAL that
                        // starts with the subsystem is only waited for.
                        if (!waitforsubsystem || !ConfigRtxNetworkNal.StartWithSubsystem)
                        {
                            startNal.Start();
                        }
                        bool started;
                        // Polls Started with no delay between reads until it is true or one of the
                        // three error flags is set. A read that throws counts as not started.
                        do
                        {
                            try { started = ConfigRtxNetworkNal.Started; }
                            catch (Exception) { started = false; }
                        } while (!started && !ERRORStartingSubSystem && !_errorStoppingNAL && !_errorStartingNAL);

                        if (_errorStartingNAL)
                        {
                            e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding");
                            return;
                        }
                        //NAL start success, now allow some cushion for interface start as separate thread
                        var now = DateTime.Now;
                        // The interface cushion is 20 seconds plus 10 seconds per configured
                        // interface; with 3 interfaces, for example, that is 50 seconds.
                        var interfaceTimeout = new TimeSpan(0, 0, 0, 20 + ConfigRtxNetwork.GetAllNetworkInterfaces().Length * 10);
                        // Sleeps in 200 ms steps until Started reads true or the cushion has
                        // passed. expired is computed before each sleep.
                        do
                        {
                            var expired = (DateTime.Now - now) > interfaceTimeout;
                            Thread.Sleep(200);
                            if (ConfigRtxNetworkNal.Started || expired)
                                break;
                        } while (true);
                    }
                    catch(Exception ex)
                    {
                        Error.DisplayException("Error starting the network!", ex);
                    }
                    finally
                    {
                        // Clears the running flag on every exit from the inner try, whether it
                        // succeeds, returns early or throws.
                        e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding");
                    }
                } 
                finally 
                {
                    CurrentPage.Dispatcher.Invoke(() => CurrentPage.IsEnabled = true);
                }
            };
            // Runs on the UI thread after the worker ends. It hides the progress bar, updates the
            // restart status, awaits the NAL status refresh on a home or stack page and reloads
            // the window's frame.
            bw.RunWorkerCompleted += async (o,args) =>
            {
                CurrentPage.IsEnabled = true;
                var pbar = BoundWindow.RestartProgressBar;
                if (pbar.Visibility == Visibility.Visible)
                {
                    pbar.Visibility = Visibility.Hidden;
                    pbar.IsIndeterminent = false;
                }

                // The restart status is updated directly when there is no BoundWindow or when this
                // thread already owns its dispatcher; otherwise the call is marshalled through
                // Invoke.
                if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
                    MainWindow.This.UpdateRestartStatus();
                else
                    BoundWindow.Dispatcher.Invoke(() => MainWindow.This.UpdateRestartStatus());

                var nalPage = CurrentPage as HomePage;
                if (nalPage != null) await nalPage.UpdateNalStatus();

                var stackPage = CurrentPage as ConfigStackBehavior;
                if (stackPage != null) await stackPage.UpdateNalStatus();
                win?.PageFrame.Refresh();
                e.Command.SetIsRunning(false, e.Parameter, "RestartNalCmdBinding");
            };

            // When the subsystem was already running, the progress worker never runs, so the bar
            // is shown at a fixed 50 percent.
            if (ControlSubsystem.StateEx == SubsystemState.STARTED)
            {
                var pbar = BoundWindow.RestartProgressBar;
                if (pbar.Visibility != Visibility.Visible)
                {
                    pbar.Visibility = Visibility.Visible;
                    pbar.IsIndeterminent = false;
                    pbar.PercentDone = 50;
                }
            }
            // The worker receives e as its argument, but DoWork reads e through its closure
            // instead.
            bw.RunWorkerAsync(e);
        }

        /// <summary>
        /// A NAL restart is offered only to an RTX64 administrator, in the RTX boot configuration,
        /// with the subsystem configured, with NAL command permission and while the NAL reports
        /// Started.
        /// </summary>
        private static void RestartNalCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!Security.IsSubSystemConfigured || e.Command.IsRunning() || !Security.CanNalCommandExecute || !Security.IsUserRtx64Administrator || !Security.InRtxBootConfig || !ConfigRtxNetworkNal.Started)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }
    }
}
