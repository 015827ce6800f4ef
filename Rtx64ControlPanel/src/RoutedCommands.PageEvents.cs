/*
 * Handles the running and enabling of the WPF routed commands that the control panel's main window
 * raises for help, page navigation, and the subsystem, monitor and network settings. Each Executed
 * handler marks its command as running through Extensions.SetIsRunning and sets Handled. Most then
 * parse the string form of e.Parameter, compare it with the stored setting and write it only when
 * it differs, report failures through Error, and clear the running flag. Each CanExecute handler
 * reads Extensions.IsRunning, so a command cannot start again while an earlier run is still in
 * progress, and combines that with Security flags and, in most cases, a check that the sender is
 * the MainWindow. After a write, most handlers pass the current page and a refresh callback to
 * InvalidatePage, and subsystem writes also refresh the restart status on the window's dispatcher
 * thread.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Utility;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region MainWindow Events
        /// <summary>
        /// Disables the command while an earlier help request is still running. Otherwise it
        /// enables the command only when it is raised from the MainWindow, and for any other sender
        /// it leaves CanExecute at the WPF default of false.
        /// </summary>
        public static void OpenHelpCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command))
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Marks the command running, then opens help on a BackgroundWorker thread. The running
        /// flag is cleared only in RunWorkerCompleted, so the command stays disabled until the help
        /// call has returned, not merely until this method returns.
        /// </summary>
        public static void OpenHelpCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "OpenHelpCmdBinding");
            e.Handled = true;

            // use a thread to call OpenRuntimeHelpTopic to avoid suspending the main ControlPanel thread
            BackgroundWorker bgw = new BackgroundWorker();

            // Runs off the UI thread. Exceptions inside are caught and shown through Error, and
            // RunWorkerCompleted resets the flag either way.
            bgw.DoWork += new DoWorkEventHandler(
                delegate (object o, DoWorkEventArgs args)
                {
                    try
                    {
                        // With no parameter at all, the topic starts out blank so the page-specific
                        // fallback below is used.
                        String helpTopic = e.Parameter?.ToString() ?? String.Empty;
                        // if no parameter is passed display the help page related to the active page of 
                        // the ControlPanel 
                        if (String.IsNullOrWhiteSpace(helpTopic))
                        {
                            MainWindow win = (sender as MainWindow);
                            String pageFrameName = String.Empty;

                            // have to use the dispatcher to avoid false cross thread errors.
                            BoundWindow.Dispatcher.Invoke(new Action(() =>
                            {
                                // PageFrame belongs to the UI thread, so its Content is read
                                // through the dispatcher and the lowercased text is copied back
                                // into pageFrameName before matching. Dispatcher.Invoke waits, so
                                // the value is set before the matching below.
                                pageFrameName = win.PageFrame.Content.ToString().ToLowerInvariant();
                            }));

                            // Matching is by substring, in this order, and the first hit wins. For
                            // example, text containing "configsubsystem" hits "subsystem", while
                            // text containing "configstackbehavior" passes every earlier test and
                            // lands on "stack", giving the control network topic. If nothing
                            // matches, helpTopic stays empty and is passed on unchanged. The topic
                            // is the enum's integer value written as text.
                            if (pageFrameName.Contains("home"))
                                helpTopic = ((int)HelpTopic.control_panel_home).ToString();
                            else if (pageFrameName.Contains("subsystem"))
                                helpTopic = ((int)HelpTopic.control_panel_subsystem).ToString();
                            else if (pageFrameName.Contains("systembehavior"))
                                helpTopic = ((int)HelpTopic.control_panel_system_behavior).ToString();
                            else if (pageFrameName.Contains("memory"))
                                helpTopic = ((int)HelpTopic.control_panel_memory_allocation).ToString();
                            else if (pageFrameName.Contains("monitor"))
                                helpTopic = ((int)HelpTopic.control_panel_monitoring).ToString();
                            else if (pageFrameName.Contains("watchdog"))
                                helpTopic = ((int)HelpTopic.control_panel_watchdog).ToString();
                            else if (pageFrameName.Contains("exception"))
                                helpTopic = ((int)HelpTopic.control_panel_exception).ToString();
                            else if (pageFrameName.Contains("power"))
                                helpTopic = ((int)HelpTopic.control_panel_power_management).ToString();
                            else if (pageFrameName.Contains("search"))
                                helpTopic = ((int)HelpTopic.control_panel_search_path).ToString();
                            else if (pageFrameName.Contains("stack"))
                                helpTopic = ((int)HelpTopic.control_panel_control_network).ToString();
                            else if (pageFrameName.Contains("interface"))
                                helpTopic = ((int)HelpTopic.control_panel_manage_interfaces).ToString();
                            else if (pageFrameName.Contains("procoutput"))
                                helpTopic = ((int)HelpTopic.control_panel_application_output).ToString();
                            else if (pageFrameName.Contains("remotedebugger"))
                                helpTopic = ((int)HelpTopic.control_panel_debugger_config).ToString();
                        }

                        // A false return means the help could not be opened. The last Win32 error
                        // is then read to choose the message: file-not-found maps to the runtime's
                        // own help-failure text, and any other code is shown as its number.
                        if (!Utility.OpenRuntimeHelpTopic(helpTopic))
                        {
                            // get and format the win32 error
                            int hr = Marshal.GetLastWin32Error();

                            if (hr == HResult.ERROR_FILE_NOT_FOUND)
                            {
                                // use the runtime error message if that is what occured.
                                Error.DisplayError(Utility.OpenHelpTopicFailureMessage);
                            }
                            else // otherwise show the win32 error result in a message box.
                            {
                                Error.DisplayError(string.Format("Could not open help. Error {0}", hr));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplayException("Error opening Rtx64Help!", ex);
                    }
                }
            );

            // Runs after DoWork ends, whether it completed or threw, and re-enables the command.
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                delegate (object o, RunWorkerCompletedEventArgs args)
                {
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "OpenHelpCmdBinding");
                }
            );

            // DoWork never reads args.Argument; it reaches e and sender through the closure
            // instead.
            bgw.RunWorkerAsync(e);
        }

        /// <summary>
        /// Enables navigation only from the MainWindow and only when no navigation is in progress.
        /// The target is the last '/'-separated segment of the parameter, lowercased, with ".xaml"
        /// added when it has no dot. For example, "/Rtx64ControlPanel;component/Pages/WatchDog"
        /// becomes "watchdog.xaml".
        /// </summary>
        public static void NavigateToPageCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!(sender is MainWindow) || Extensions.IsRunning(e.Command))
            {
                e.CanExecute = false;
                return;
            }

            // RemoveEmptyEntries drops the empty pieces around a leading or trailing '/', so
            // "Pages/HomePage/" still yields "homepage" as the last segment.
            string[] paramList = e.Parameter.ToString().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string CmdParameter = paramList[paramList.Length - 1].ToLowerInvariant();
            if(CmdParameter.Contains(".") == false)
            {
                CmdParameter = CmdParameter.ToLowerInvariant() + ".xaml";
            }

            // Configuration pages need a configured subsystem, the home page is always reachable,
            // and any name not listed here is disabled.
            switch (CmdParameter)
            {
                case "configstackbehavior.xaml":
                case "manageinterfaces.xaml":
                case "configexception.xaml":
                case "configsubsystem.xaml":
                case "memorybehavior.xaml":
                case "monitorsettings.xaml":
                case "powermanagement.xaml":
                case "searchpath.xaml":
                case "systembehavior.xaml":
                case "watchdog.xaml":
                case "configprocoutput.xaml":
                    e.CanExecute = Security.IsSubSystemConfigured;
                    break;

                case "remotedebugger.xaml":
                    e.CanExecute = Security.IsSubSystemConfigured;
                    e.CanExecute = Security.IsRemoteDebuggerInstalled;
                    break;

                case "homepage.xaml":
                    e.CanExecute = true;
                    break;

                default:
                    e.CanExecute = false;
                    break;
            }
        }

        /// <summary>
        /// Builds a relative pack URI from the parameter and navigates the window's frame to it.
        /// The running flag is cleared at the end, after either the success path or the catch path.
        /// </summary>
        public static void NavigateToPageCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NavigateToPageCmdBinding");
            e.Handled = true;

            MainWindow win = sender as MainWindow;
            if (win == null)
                return;


            try
            {
                // The whole parameter is lowercased, not just the page name, and ".xaml" is added
                // only when it contains no dot.
                string navPage = e.Parameter.ToString().ToLowerInvariant();

                if(navPage.Contains(".") == false)
                {
                    navPage += ".xaml";
                }

                // A bare page name is placed under the Pages folder of this assembly's component
                // path, while a value that already starts with "/" is used as given. Example:
                // "Watchdog" becomes "watchdog.xaml" and then
                // "/Rtx64ControlPanel;component/Pages/watchdog.xaml".
                if(navPage.StartsWith("/") == false)
                {
                    navPage = "/Rtx64ControlPanel;component/Pages/" + navPage;
                }

                Uri uri = new Uri(navPage, UriKind.Relative);
                // Frame.Navigate returns false when the navigation is cancelled. That case is
                // turned into an exception so it follows the same error path as a failed lookup.
                if (win.PageFrame.Navigate(uri) == false)
                {
                    throw new Exception("Uri not found!");
                }

            }
            catch (Exception ex)
            {
                // After reporting the failure, the frame is sent back to the home page through the
                // dispatcher, so the navigation runs on the window's thread.
                Error.DisplayException("Can not navigate to page " + e.Parameter.ToString(), ex);

                BoundWindow.Dispatcher.Invoke(new Action(() =>
                {
                    win.PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Pages/HomePage.xaml", UriKind.Relative));
                }));
            }

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NavigateToPageCmdBinding");
        }
        #endregion

        #region Monitor Page Events
        /// <summary>
        /// Parses the parameter as an unsigned 32-bit count, so negative text, non-numeric text or
        /// values above 4294967295 fail. Each early return clears the running flag itself, because
        /// the reset at the end would be skipped and CanExecute would otherwise keep the command
        /// disabled.
        /// </summary>
        public static void MonitorMaxNumberOfEventsCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "MonitorMaxNumberOfEventsCmdBinding");
            e.Handled = true;

            uint newMax;
            if (!uint.TryParse(e.Parameter.ToString(), out newMax))
            {
                Error.DisplayParseError("maximum number of events per monitoring session", e.Parameter);
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorMaxNumberOfEventsCmdBinding");
                return;
            }

            // The current value is kept in max for two reasons: to skip the write when nothing
            // changed, and to restore the text box if the write fails.
            uint max = MonitorSubsystem.GetMaxEventsInSession(true);
            if (max == newMax)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorMaxNumberOfEventsCmdBinding");
                return;
            }

            try
            {
                MonitorSubsystem.SetMaxEventsInSession(newMax, true);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("maximum number of events per monitoring session", ex);

                // Only the Monitor settings page has this text box, so the rollback happens only
                // when that page is showing.
                if (CurrentPage is MonitorSettings msPage)
                {
                    msPage.MaxNumberofEventsTextBox.Text = max.ToString();
                }
            }

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorMaxNumberOfEventsCmdBinding");
        }

        /// <summary>
        /// Requires that the command is idle, that Security.CanCommandExecute is true and that the
        /// sender is the MainWindow.
        /// </summary>
        public static void MonitorMaxNumberOfEventsCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Uses the same parse, compare and write sequence as the event count, but with a 64-bit
        /// size and no text-box rollback. Instead, the memory page is refreshed through
        /// InvalidatePage after the write attempt, whether it succeeded or not. When the value is
        /// unchanged, the method returns before that refresh.
        /// </summary>
        public static void MonitorMtbSizeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "MonitorMtbSizeCmdBinding");
            e.Handled = true;

            ulong size;
            // ulong.TryParse accepts values up to 18446744073709551615; negative or non-numeric
            // text fails and is reported as a parse error.
            if (!ulong.TryParse(e.Parameter.ToString(), out size))
            {
                Error.DisplayParseError("monitor transfer buffer size", e.Parameter);
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorMtbSizeCmdBinding");
                return;
            }

            if (MonitorSubsystem.MTBSize == size)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorMtbSizeCmdBinding");
                return;
            }

            try
            {
                MonitorSubsystem.MTBSize = size;
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("monitor transfer buffer size", ex);
            }

            // page is null unless the Memory behavior page is showing, and the null-conditional
            // call in the callback handles that case.
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            InvalidatePage(page, () =>
            {
                page?.UpdateMonitorMTBSize();
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorMtbSizeCmdBinding");
        }

        public static void MonitorMtbSizeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// The stored value is read before parsing, so that both a parse failure and a failed write
        /// can put the original number back into the page's text box.
        /// </summary>
        public static void MonitorNumberOfPreTriggerEventsCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "MonitorNumberOfPreTriggerEventsCmdBinding");
            e.Handled = true;

            uint original = MonitorSubsystem.GetPreTriggerEventsToSave(true);
            uint newValue;

            // uint.TryParse rejects anything outside 0 to 4294967295, which is the range quoted in
            // the message below.
            if (!uint.TryParse(e.Parameter.ToString(), out newValue))
            {
                Error.DisplayError("Error setting number of pre-start-trigger events to collect.\n\n" +
                    "The value must be between 0 and 4294967295, inclusive.");

                if (CurrentPage is MonitorSettings msPage)
                {
                    msPage.NumberOfPreTriggerEvents.Text = original.ToString();
                }

                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorNumberOfPreTriggerEventsCmdBinding");
                return;
            }

            if (original == newValue)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorNumberOfPreTriggerEventsCmdBinding");
                return;
            }

            try
            {
                MonitorSubsystem.SetPreTriggerEventsToSave(newValue, true);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("number of pre-start-trigger events to collect", ex);

                if (CurrentPage is MonitorSettings msPage)
                {
                    msPage.NumberOfPreTriggerEvents.Text = original.ToString();
                }

                // This failure path returns early, so it clears the running flag itself rather
                // than relying on the reset at the end.
                Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorNumberOfPreTriggerEventsCmdBinding");
                return;
            }

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "MonitorNumberOfPreTriggerEventsCmdBinding");
        }

        /// <summary>
        /// Same idle, permission and MainWindow checks as the other monitor commands.
        /// </summary>
        public static void MonitorNumberOfPreTriggerEventsCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
                e.CanExecute = true;
        }
        #endregion

        #region ConfigSubsystem Page Events
        /// <summary>
        /// The current page is captured first, so the refresh at the end targets the page that was
        /// showing when the command started.
        /// </summary>
        public static void NALExtMSpacePoolMinimumSizeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MemoryBehavior page = CurrentPage as MemoryBehavior;

            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NALExtMSpacePoolMinimumSizeCmdBinding");
            e.Handled = true;
            uint size;
            // A parse failure is reported as a range error from 64 to the usable RAM (cast to
            // uint) in kilobytes. The write is skipped, but the restart status and the page are
            // still refreshed below.
            if (!uint.TryParse(e.Parameter.ToString(), out size))
            {
                uint maxRam = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("Nal ext mspace pool minimum size", 64, maxRam, " kilobytes");
            }
            else
            {
                // Writes only when the value differs, so re-entering the stored value leaves the
                // setting untouched.
                if (ConfigSubsystem.NALExtMSpacePoolMinimumSize != size)
                {
                    try
                    {
                        ConfigSubsystem.NALExtMSpacePoolMinimumSize = size;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Nal ext mspace pool minimum size", ex);
                    }
                }
            }

            // UpdateRestartStatus is called directly when there is no bound window or the caller
            // is already on its dispatcher thread. Otherwise it is marshalled with
            // Dispatcher.Invoke, which waits for it to finish before the page refresh runs.
            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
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

            InvalidatePage(page, () =>
            {
                page?.UpdateNALExtMSpacePoolMinimumSize();
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NALExtMSpacePoolMinimumSizeCmdBinding");
        }

        /// <summary>
        /// Needs both the general and the NAL configuration permissions, in addition to the idle
        /// and MainWindow checks.
        /// </summary>
        public static void NALExtMSpacePoolMinimumSizeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Expects "interfaceName,true|false"; for example, "Ethernet 2,false" splits into the name
        /// "Ethernet 2" and false. Empty pieces are dropped, so any count other than two is
        /// rejected, including a name that itself contains a comma.
        /// </summary>
        public static void NalFilterDriverEnableCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NalFilterDriverEnableCmdBinding");
            e.Handled = true;
            ManageInterfaces page = CurrentPage as ManageInterfaces;

            string[] paramArray = e.Parameter.ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (paramArray.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to NalFilterDriverEnableCmd.");
            }
            else
            {
                // Only the name is trimmed; the boolean part goes to bool.TryParse as split, and
                // bool.TryParse accepts "true" or "false" in any letter case.
                string interfaceName = paramArray[0].Trim();

                if (!bool.TryParse(paramArray[1], out bool enable))
                {
                    Error.DisplayError("Invalid parameter passed to NalFilterDriverEnableCmd.");
                }
                else
                {
                    try
                    {
                        IConfigNetworkInterface iface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (iface == null)
                            throw new Exception("Can not find interface " + interfaceName);

                        // Only the first filter returned is changed. An interface with no filters,
                        // or a null result, is reported as an error.
                        var filters = iface.GetAllNetworkFilters();
                        if (filters == null || filters.Length == 0)
                            throw new Exception("Can not find filter for interface " + interfaceName);

                        // set the value of the first filter
                        filters[0].FilterEnabled = enable;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NetworkInterface filter driver enable", ex);
                    }
                }
            }

            // The page is invalidated with no callback on every path. It may be null when Manage
            // interfaces is not the current page.
            InvalidatePage(page, null);

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NalFilterDriverEnableCmdBinding");
        }

        public static void NalFilterDriverEnableCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Expects the same "name,bool" pair as the filter command, but here the name is not
        /// trimmed. Unlike the other handlers, failures are shown and then rethrown to the caller.
        /// The running flag is cleared before each rethrow because the final reset is skipped on
        /// that path.
        /// </summary>
        public static void SetNalInterfaceEnableCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNalInterfaceEnableCmdBinding");
            e.Handled = true;

            IConfigNetworkInterface netInterface = null;
            string[] paramArray = e.Parameter.ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (paramArray.Length != 2)
            {
                Error.DisplayError("Invalid parameter(s) passed to SetNalInterfaceEnableCmd.");
            }
            else
            {
                string interfaceName = paramArray[0];
                // The lookup happens outside the try so that netInterface stays visible
                // afterwards. A null result is raised as an error only inside the try.
                netInterface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);

                try
                {
                    if (!bool.TryParse(paramArray[1], out bool enable))
                    {
                        throw new RTX64Exception("Inavalid parameter " + paramArray[1]);
                    }
                    else
                    {
                        if (netInterface == null)
                            throw new Exception("Can not find interface " + interfaceName);

                        netInterface.Enabled = enable;
                    }
                }
                catch (RTX64Win32Exception rtxException)
                {
                    // For a duplicate-device error, the loops first look for an enabled interface
                    // with the same device instance ID, then for one at the same PCI bus location,
                    // to name the conflicting interface. If neither loop matches, the name in the
                    // message is empty.
                    if (rtxException.ErrorCode == (int)RTX64ErrorCode.RT_ERROR_DUPLICATE_NETWORK_DEVICE)
                    {
                        var netInterfaces = ConfigRtxNetwork.GetAllNetworkInterfaces();
                        string enabledInterfaceName = String.Empty;
                        bool found = false;
                        foreach (IConfigNetworkInterface ni in netInterfaces)
                        {
                            if (ni.Enabled && ni.DeviceInstanceID == netInterface.DeviceInstanceID)
                            {
                                enabledInterfaceName = ni.FriendlyName;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            foreach (IConfigNetworkInterface ni in netInterfaces)
                            {
                                if (ni.Enabled && ni.PciBusLocation == netInterface.PciBusLocation)
                                {
                                    enabledInterfaceName = ni.FriendlyName;
                                    break;
                                }
                            }
                        }

                        Error.DisplayError(String.Format("Cannot enable the interface because interface {0} is already enabled " +
                                "for the same network device.", enabledInterfaceName));
                    }
                    else
                    {
                        Error.DisplaySetException("Network Interface Enable", rtxException);
                    }

                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalInterfaceEnableCmdBinding");
                    throw;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("Network Interface Enable", ex);
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalInterfaceEnableCmdBinding");
                    throw;
                }
            }

            var page = CurrentPage;
            ManageInterfaces nalInterface = page as ManageInterfaces;
            if (nalInterface != null)
            {
                // The page shows the Enabled value read back from the interface. netInterface is
                // null here only when the parameter did not split into two parts, and in that case
                // false is shown.
                bool enable = (netInterface != null) ? netInterface.Enabled : false;
                InvalidatePage(nalInterface, () =>
                {
                    nalInterface.InterfaceEnabled = String.Format("{0}", enable);
                });
            }

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalInterfaceEnableCmdBinding");
        }

        public static void SetNalInterfaceEnableCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Splits on commas, spaces and tabs into exactly four tokens: the interface name, followed
        /// by the three values passed in order to ModifyIPConfiguration. Because spaces also
        /// separate tokens, an interface name that contains a space produces too many tokens and is
        /// rejected.
        /// </summary>
        public static void NalModifyIpv4ConfigurationCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NalModifyIpv4ConfigurationCmdBinding");
            e.Handled = true;
            string[] paramArray = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (paramArray.Length != 4)
            {
                Error.DisplayError("Invalid IPv4 Configuration.");
            }
            else
            {
                string interfaceName = paramArray[0];
                try
                {
                    IConfigNetworkInterface iface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                    if (iface == null)
                        throw new Exception("Can not find interface " + interfaceName);

                    iface.ModifyIPConfiguration(paramArray[1], paramArray[2], paramArray[3]);
                }
                catch (Exception ex)
                {
                    // The flag is cleared before the error dialog and again at the end. A failure
                    // still falls through to refresh the page's IPv4 list.
                    Extensions.SetIsRunning(e.Command, false, e.Parameter, "NalModifyIpv4ConfigurationCmdBinding");
                    Error.DisplaySetException("IPv4 configuration", ex);
                }
            }

            Page page = CurrentPage;
            ManageInterfaces nalInterface = page as ManageInterfaces;
            if (nalInterface != null)
            {
                InvalidatePage(nalInterface, () =>
                {
                    nalInterface.AddIpV4Configurations();
                });
            }

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NalModifyIpv4ConfigurationCmdBinding");
        }

        /// <summary>
        /// Uses the SetCanExecute extension and, unlike the other handlers, does not check the
        /// sender. Any source can run it once the command is idle and the stack configuration
        /// permission holds.
        /// </summary>
        public static void NalModifyIpv4ConfigurationCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(Extensions.IsRunning(e.Command) || !Security.CanStackConfigCommandExecute)
            {
                e.SetCanExecute(false);
                return;
            }

            e.SetCanExecute(true);
        }

        #endregion

        #region ConfigStackBehavior Page Events

        /// <summary>
        /// Follows the same parse, compare, write, restart-status and page-refresh sequence as the
        /// NAL external mspace pool minimum size, here applied to the NAL mspace pool expand size.
        /// </summary>
        public static void NALMSpacePoolExpandSizeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NALMSpacePoolExpandSizeCmdBinding");
            e.Handled = true;

            MemoryBehavior page = CurrentPage as MemoryBehavior;
            uint size;
            if (!uint.TryParse(e.Parameter.ToString(), out size))
            {
                uint maxRam = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("NAL mspace pool expand size", 64, maxRam, " kilobytes");
            }
            else
            {
                if (ConfigSubsystem.NALMSpacesPoolExpandSize != size)
                {
                    try
                    {
                        ConfigSubsystem.NALMSpacesPoolExpandSize = size;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("NAL mspace pool expand size", ex);
                    }
                }
            }

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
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

            InvalidatePage(page, () =>
            {
                page?.UpdateNALMSpacePoolExpandSize();
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NALMSpacePoolExpandSizeCmdBinding");
        }

        /// <summary>
        /// Needs the general and the NAL configuration permissions, like the minimum-size command.
        /// </summary>
        public static void NALMSpacePoolExpandSizeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// A value other than "true" or "false" (in any letter case) is reported as a parse error.
        /// Otherwise the setting is written only when it changes.
        /// </summary>
        public static void NALMSpacesPoolExpandableCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NALMSpacesPoolExpandableCmdBinding");
            e.Handled = true;
            MemoryBehavior page = CurrentPage as MemoryBehavior;
            if (!bool.TryParse(e.Parameter.ToString(), out bool expand))
            {
                Error.DisplayParseError("NAL mspaces pool expandable", e.Parameter);
            }
            else if (!(ConfigSubsystem.NALMSpacesPoolExpandable == expand))
            {
                try
                {
                    ConfigSubsystem.NALMSpacesPoolExpandable = expand;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("NAL mspaces pool expandable", ex);
                }
            }

            if (BoundWindow == null || BoundWindow.Dispatcher.CheckAccess())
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

            // The check box is reset from the stored setting. After a parse failure or a rejected
            // write, it therefore shows the value actually kept rather than the user's click.
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.NALMSpacesPoolExpandableCheckbox.IsChecked = ConfigSubsystem.NALMSpacesPoolExpandable;
                }
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NALMSpacesPoolExpandableCmdBinding");
        }

        public static void NALMSpacesPoolExpandableCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Writes the parsed processor number without comparing it to the current value, then
        /// refreshes the stack behavior page on every path.
        /// </summary>
        public static void SetNalIdealProcessorCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "SetNalIdealProcessorCmdBinding");
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            // Text that does not parse as an unsigned 32-bit number, such as "-1", brings up a
            // dialog instead of a range error.
            if (uint.TryParse(e.Parameter.ToString(), out uint iProc))
            {
                try
                {
                    ConfigRtxNetworkNal.IdealProcessor = iProc;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("NAL ideal processor", ex);
                }
            }
            else
            {
                Error.DisplayDialog(String.Format("Unable to parse {0}", e.Parameter),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            InvalidatePage(page, () =>
            {
                page?.UpdateNalProcessor();
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "SetNalIdealProcessorCmdBinding");
        }

        public static void SetNalIdealProcessorCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Expects an interface name and a processor number separated by a comma, space or tab, for
        /// example "eth0,2", so the name cannot contain spaces. No page is refreshed afterwards.
        /// </summary>
        public static void NalSetTransmitCompleteIdealProcCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NalSetTransmitCompleteIdealProcCmdBinding");
            e.Handled = true;

            string[] paramArray = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (paramArray.Length != 2)
            {
                Error.DisplayError("Invalid transmit complete ideal processor.");
            }
            else
            {
                string interfaceName = paramArray[0];
                try
                {
                    IConfigNetworkInterface iface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                    if (iface == null)
                        throw new Exception("Can not find interface " + interfaceName);

                    // The inner try reports a rejected write itself. The outer try catches the
                    // missing-interface error, and both use the same message.
                    if (uint.TryParse(paramArray[1], out uint iProc))
                    {
                        try
                        {
                            iface.TransmitCompleteIdealProcessor = iProc;
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("Transmit complete ideal processor", ex);
                        }
                    }
                    else
                    {
                        // The dialog quotes the whole parameter, not only the number that failed
                        // to parse.
                        Error.DisplayDialog(String.Format("Unable to parse {0}", e.Parameter),
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("Transmit complete ideal processor", ex);
                }
            }
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NalSetTransmitCompleteIdealProcCmdBinding");
        }

        public static void NalSetTransmitCompleteIdealProcCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        /// <summary>
        /// Uses the same name-and-number split as the ideal processor command. It writes the
        /// priority only when it differs from the interface's current value.
        /// </summary>
        public static void NalSetTransmitCompleteThreadPriorityCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NalSetTransmitCompleteThreadPriorityCmdBinding");
            e.Handled = true;

            var page = CurrentPage;
            string[] paramArray = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (paramArray.Length != 2)
            {
                Error.DisplayError("Invalid transmit complete thread priority.");
            }
            else
            {
                string interfaceName = paramArray[0];
                try
                {
                    IConfigNetworkInterface iface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                    if (iface == null)
                        throw new Exception("Can not find interface " + interfaceName);

                    if (uint.TryParse(paramArray[1], out uint priority))
                    {
                        if (iface.TransmitCompletePriority != priority)
                        {
                            iface.TransmitCompletePriority = priority;
                        }
                    }
                    else
                    {
                        // On a parse failure, the allowed minimum and maximum are fetched from the
                        // product configuration and shown as a range. The boxed values are cast to
                        // uint for the message.
                        RennoLix.RTX64.Config.Product.GetConfigValues(RennoLix.RTX64.Config.Product.ConfigParameter.NetworkInterfaceTransmitCompletePriority, 
                            null, null, out object value, out object minValue, out object maxValue);
                        Error.DisplayRangeError("NetworkInterface TransmitCompleteThreadPriority", 
                            (uint)minValue, (uint)maxValue, "");
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("NetworkInterface TransmitCompleteThreadPriority", ex);
                }
            }
            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NalSetTransmitCompleteThreadPriorityCmdBinding");
        }

        /// <summary>
        /// Also requires a configured subsystem, which the other NAL command checks do not test.
        /// </summary>
        public static void NalSetTransmitCompleteThreadPriorityCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!Security.IsSubSystemConfigured || Extensions.IsRunning(e.Command) || !Security.CanNALConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        #endregion

        #region ConfigRtxNetworkTcpip Page Events

        /// <summary>
        /// Sets the TCP/IP stack memory using the same parse, compare and write pattern. A parse
        /// failure is reported as a range of 64 to the usable RAM in kilobytes, and the Memory
        /// behavior page is refreshed on every path.
        /// </summary>
        public static void NetworkTCPIPMemorySizeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter, "NetworkTCPIPMemorySizeCmdBinding");
            e.Handled = true;

            Page page = CurrentPage;
            MemoryBehavior mbPage = page as MemoryBehavior;

            uint memSize;
            if (!uint.TryParse(e.Parameter.ToString(), out memSize))
            {
                uint maxRam = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("network TCPIP memory size", 64, maxRam, " kilobytes");
            }
            else if (ConfigRtxNetworkTcpip.Memory != memSize)
            {
                try
                {
                    ConfigRtxNetworkTcpip.Memory = memSize;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("network TCPIP memory size", ex);
                }
            }

            InvalidatePage(mbPage, () =>
            {
                mbPage?.UpdateNetworkTCPIPMemorySize();
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter, "NetworkTCPIPMemorySizeCmdBinding");
        }

        /// <summary>
        /// Needs both the general and the stack configuration permissions, in addition to the idle
        /// and MainWindow checks.
        /// </summary>
        public static void NetworkTCPIPMemorySizeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute || !Security.CanStackConfigCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
                e.CanExecute = true;
        }

        #endregion
    }
}
