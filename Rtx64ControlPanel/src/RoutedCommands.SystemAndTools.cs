/*
 * Executes and enables the Control Panel's routed commands for network interfaces, subsystem
 * settings and external tools. Each command has an Executed handler (the …CmdBinding methods) and
 * a CanExecute handler (the …CmdCommand methods), linked through a per-command running flag. An
 * Executed handler sets that flag, marks the event handled and parses the string parameter.
 * Settings handlers write a configuration property only when the value changes, then call
 * InvalidatePage with a callback that reloads the current page's controls from configuration.
 * Launch handlers start a process on a BackgroundWorker and clear the flag in RunWorkerCompleted.
 * CanExecute handlers refuse while the flag is set, and the configuration commands also require a
 * Security permission.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using RennoLix.RTX64;
using RennoLix.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// A convenient container for all of the main RTX64 Control Panel commands.
    /// </summary>
    public static partial class RoutedCommands
    {
        /// <summary>
        /// Adds an RTX64 network interface from an 11-field comma-separated parameter and records
        /// the outcome in AddNetworkInterfaceSucceeded. That flag is set on each handled path:
        /// false for a bad parameter or an RTX64Win32Exception, true once CreateNetworkInterface
        /// returns. The ManageInterfaces page is reloaded afterwards whatever the outcome.
        /// </summary>
        private static void AddNetworkInterfaceCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute checks the running flag set here, so the command cannot start again until
            // the flag is cleared at the end.
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // Captured before the work so the reload targets the page shown when the command
            // began; it is null when another page is current, and the reload callback then does
            // nothing.
            ManageInterfaces page = CurrentPage as ManageInterfaces;

            // RemoveEmptyEntries drops blank fields, so an empty field shifts later ones down and
            // the count check then fails. Example: "n,t,true,p,r,c,2,2,false,m,x" gives 11 values,
            // while "n,,true,p,r,c,2,2,false,m,x" gives 10 and is rejected. e.Parameter must be
            // non-null because ToString is called on it directly.
            var values = e.Parameter.ToString().Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);

            // Check if all parameters were included.
            if (values.Length != 11 || !bool.TryParse(values[2], out var isSymmetricEthernet) ||
                !uint.TryParse(values[6], out var receiveQueues) || !uint.TryParse(values[7], out var transmitQueues) ||
                !bool.TryParse(values[8], out var enableStatistics))
            {
                // Reached when the count is not 11, when field 2 or 8 is not a bool, or when field
                // 6 or 7 is not a uint; the string fields are not validated.
                Error.DisplayError("Invalid parameter passed to AddNetworkInterfaceCmd.");
                AddNetworkInterfaceSucceeded = false;
            }
            else
            {
                // Fields are read by fixed position. Indexes 2, 6, 7 and 8 were already parsed
                // into typed locals by the check above, so only the string fields are picked out
                // here.
                var deviceName = values[0];

                var deviceTag = values[1];

                var physAddress = values[3];

                var receiveAddress = values[4];

                var networkCapability = values[5];

                var managementType = values[9];

                var transmitType = values[10];

                try
                {
                    // Line-based interrupts are the default. MSI is chosen only when the
                    // capability string contains one of the listed substrings, matched anywhere in
                    // the string and ignoring case. Example: a capability containing "dev_1521"
                    // selects MSI, while one with none of the substrings keeps LINEBASED.
                    var interruptType = NetworkInterface.InterruptType.LINEBASED;
                    if (networkCapability.IndexOf("RtxMini", 0, StringComparison.CurrentCultureIgnoreCase) != -1
                        || networkCapability.IndexOf("DEV_1520", 0, StringComparison.CurrentCultureIgnoreCase) != -1
                        || networkCapability.IndexOf("DEV_1521", 0,
                            StringComparison.CurrentCultureIgnoreCase) != -1
                        || networkCapability.IndexOf("DEV_1522", 0,
                            StringComparison.CurrentCultureIgnoreCase) != -1
                        || networkCapability.IndexOf("DEV_1523", 0,
                            StringComparison.CurrentCultureIgnoreCase) != -1
                        || networkCapability.IndexOf("DEV_1524", 0,
                            StringComparison.CurrentCultureIgnoreCase) != -1
                        || networkCapability.IndexOf("DEV_152F", 0,
                            StringComparison.CurrentCultureIgnoreCase) != -1
                    )
                    {
                        interruptType = NetworkInterface.InterruptType.MSI;
                    }

                    // The parsed fields are forwarded in positional order, followed by fixed
                    // values that this method passes unchanged on every call; among those trailing
                    // arguments, only the interrupt type varies.
                    ConfigRtxNetwork.CreateNetworkInterface(deviceName, deviceTag, isSymmetricEthernet, physAddress,
                        receiveAddress, networkCapability, receiveQueues, transmitQueues, enableStatistics,
                        managementType, transmitType, 64, 1500, "Auto", 64, 63, interruptType, 256, 256,
                        1514, 0, 1, 1, 62, 0);

                    AddNetworkInterfaceSucceeded = true;
                }
                catch (RTX64Win32Exception ex)
                {
                    // A duplicate device ID gets its own message. Any other RTX64Win32Exception
                    // code is shown with the device name and the exception details. Exceptions of
                    // other types are not caught here.
                    if (ex.ErrorCode == (int)RTX64ErrorCode.RT_ERROR_DUPLICATE_NETWORK_DEVICE)
                    {
                        Error.DisplayError("Cannot enable the interface because another interface with the same DeviceID was detected.");
                    }
                    else
                    {
                        Error.DisplayException("Error creating network interface " + deviceName, ex);
                    }

                    AddNetworkInterfaceSucceeded = false;
                }
            }

            // Runs after both success and failure, so the interface list shows the configuration
            // as it stands after the attempt.
            InvalidatePage(page, () => { page?.LoadInterfaces(); });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Enabled only when this command is idle, stack configuration is permitted and the query
        /// comes from MainWindow. For any other sender, CanExecute keeps its default.
        /// </summary>
        private static void AddNetworkInterfaceCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanStackConfigCommandExecute)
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
        /// Adds an IP configuration to a named interface. The parameter is split on commas, spaces
        /// and tabs and must give exactly three tokens: the device name, then two values passed
        /// unchanged to AddIPConfiguration. Example: "Dev1 a b" gives three tokens, while a device
        /// name containing a space gives four and is rejected.
        /// </summary>
        private static void AddIpv4ConfigurationCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            var values = e.Parameter.ToString().Split(new[] {",", " ", "\t"}, StringSplitOptions.RemoveEmptyEntries);

            // Check if all parameters were included.
            if (values.Length != 3)
            {
                Error.DisplayError("Invalid parameter passed to AddIpv4ConfigurationCmd.");
            }
            else
            {
                var deviceName = values[0];

                try
                {
                    // A failed lookup is turned into an exception, so a missing interface takes
                    // the same catch path as a failed add.
                    IConfigNetworkInterface interfaceDevice = ConfigRtxNetwork.GetNetworkInterfaceByName(deviceName);
                    if (interfaceDevice == null)
                    {
                        throw new Exception("Can not find interface " + deviceName);
                    }

                    interfaceDevice.AddIPConfiguration(values[1], values[2]);
                }
                catch (Exception)
                {
                    // The running flag is cleared before rethrowing because the exception leaves
                    // the method and skips the reset at its end. Without this, the command would
                    // stay disabled.
                    e.Command.SetIsRunning(false, e.Parameter);
                    throw;
                }
            }

            // The refresh callback is empty, so only the ManageInterfaces page invalidation
            // happens here.
            InvalidatePage(CurrentPage as ManageInterfaces, () => { });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Unlike the add-interface check, this uses the general command permission and does not
        /// require MainWindow as the sender.
        /// </summary>
        private static void AddIpv4ConfigurationCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.SetCanExecute(false);
                return;
            }

            e.SetCanExecute(true);
        }

        /// <summary>
        /// Parses a true/false parameter and writes it to ProcessMSpacesPoolExpandable only when it
        /// differs, then resyncs the MemoryBehavior checkbox from the stored value.
        /// </summary>
        private static void AutoExpandProcessMSpaceCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            MemoryBehavior page = CurrentPage as MemoryBehavior;

            if (!bool.TryParse(e.Parameter.ToString(), out bool checkState))
            {
                Error.DisplayParseError("Auto Expand Process MSpace", e.Parameter);
            }
            else
            {
                // Skipping an unchanged value avoids a redundant configuration write; the setter
                // runs only on a real change.
                if (ConfigSubsystem.ProcessMSpacesPoolExpandable != checkState)
                {
                    try
                    {
                        ConfigSubsystem.ProcessMSpacesPoolExpandable = checkState;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Auto Expand Process MSpace", ex);
                    }
                }
            }

            // The checkbox is reread from configuration rather than taken from checkState, so
            // after a failed set or a parse error it shows the value actually stored.
            InvalidatePage(page,
                () =>
                {
                    if (page != null)
                    {
                        page.AutoExpandProcMSpaceCheckBox.IsChecked = ConfigSubsystem.ProcessMSpacesPoolExpandable;
                    }
                });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void AutoExpandProcessMSpaceCmdCommand(object sender, CanExecuteRoutedEventArgs e)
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

        /// <summary>
        /// Works like the auto-expand command, but for ProcessMSpacesPoolShrinkable: the same
        /// parse, change-only write and checkbox resync, applied to AutoShrinkProcMSpaceCheckBox.
        /// </summary>
        private static void AutoShrinkProcessMSpaceCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            MemoryBehavior page = CurrentPage as MemoryBehavior;

            if (!bool.TryParse(e.Parameter.ToString(), out bool checkState))
            {
                Error.DisplayParseError("Auto Shrink Process MSpace", e.Parameter);
            }
            else
            {
                if (ConfigSubsystem.ProcessMSpacesPoolShrinkable != checkState)
                {
                    try
                    {
                        ConfigSubsystem.ProcessMSpacesPoolShrinkable = checkState;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Auto Shrink Process MSpace", ex);
                    }
                }
            }

            InvalidatePage(page,
                () =>
                {
                    if (page != null)
                    {
                        page.AutoShrinkProcMSpaceCheckBox.IsChecked = ConfigSubsystem.ProcessMSpacesPoolShrinkable;
                    }
                });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Same gate as the auto-expand command: the command must be idle, permitted and queried
        /// from MainWindow.
        /// </summary>
        private static void AutoShrinkProcessMSpaceCmdCommand(object sender, CanExecuteRoutedEventArgs e)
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

        /// <summary>
        /// Maps a boolean parameter to a cache allocation mode: true selects
        /// RDT_FEATURE_MODE_PRIORITY and false selects RDT_FEATURE_MODE_FLAT. The mode is written
        /// only when it differs from the current CATMode.
        /// </summary>
        private static void CatPriorityCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            if (!bool.TryParse(e.Parameter.ToString(), out bool checkState))
            {
                Error.DisplayParseError("cache allocation technology", e.Parameter);
            }
            else
            {
                RDTFeatureMode operatingMode = checkState ? RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY : RDTFeatureMode.RDT_FEATURE_MODE_FLAT;

                if (ConfigSubsystem.CATMode != operatingMode)
                {
                    try
                    {
                        ConfigSubsystem.CATMode = operatingMode;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("cache allocation technology", ex);
                    }
                }
            }

            Systembehavior page = CurrentPage as Systembehavior;

            InvalidatePage(page,
                () =>
                {
                    if (page == null)
                    {
                        return;
                    }

                    // When the system is not RDT capable, the two options are left untouched.
                    if (!Security.IsRdtCapable) return;

                    RDTFeatureMode operatingMode = ConfigSubsystem.CATMode;
                    // The flat option is enabled unless the mode is NOT_AVAILABLE; when it is
                    // disabled, the check states below are not updated.
                    page.RdtCatFlatPerformance.IsEnabled = !(operatingMode == RDTFeatureMode.RDT_FEATURE_MODE_NOT_AVAILABLE);

                    if (!page.RdtCatFlatPerformance.IsEnabled) return;

                    // FLAT checks the flat option and PRIORITY checks the priority option. Any
                    // other available mode leaves both unchecked.
                    page.RdtCatFlatPerformance.IsChecked = operatingMode == RDTFeatureMode.RDT_FEATURE_MODE_FLAT;
                    page.RdtCatClosPerformance.IsChecked = operatingMode == RDTFeatureMode.RDT_FEATURE_MODE_PRIORITY;
                });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// CATMode is read on every query, so the command is disabled whenever the subsystem
        /// reports the feature as NOT_AVAILABLE, on top of the running and permission checks.
        /// </summary>
        private static void CatPriorityCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            RDTFeatureMode operatingMode = ConfigSubsystem.CATMode;

            if (e.Command.IsRunning() ||
                !Security.CanCommandExecute ||
                operatingMode == RDTFeatureMode.RDT_FEATURE_MODE_NOT_AVAILABLE)
            {
                e.SetCanExecute(false);
            }
            else
            {
                e.SetCanExecute(true);
            }
        }

        /// <summary>
        /// Sets the default thread time quantum from a UInt64 parameter. Negative numbers,
        /// fractions and text fail the parse and show an error quoting the range 0 to
        /// UInt64.MaxValue. A value that parses is written only if it differs from the current one.
        /// </summary>
        private static void DefaultTimeQuantumCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            if (!UInt64.TryParse(e.Parameter.ToString(), out var quantum))
            {
                Error.DisplayError(string.Format("Error setting {0} to {1}.\nValue must a number from 0 to {2}", "default thread time quantum", e.Parameter, UInt64.MaxValue));
            }

            else
            {
                if (ConfigSubsystem.DefaultTimeQuantum != quantum)
                {
                    try
                    {
                        ConfigSubsystem.DefaultTimeQuantum = quantum;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("default thread time quantum", ex);
                    }
                }
            }

            Systembehavior page = CurrentPage as Systembehavior;

            InvalidatePage(page,
                () =>
                {
                    if (page == null)
                    {
                        return;
                    }

                    // Text is assigned only when it differs from the stored value, so an unchanged
                    // quantum leaves the text block alone.
                    var valString = ConfigSubsystem.DefaultTimeQuantum.ToString();
                    if (string.Compare(page.TimequantumTextBlock.Text, valString, StringComparison.CurrentCulture) ==
                        0)
                    {
                        return;
                    }

                    page.TimequantumTextBlock.Text = ConfigSubsystem.DefaultTimeQuantum.ToString();
                });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Enabled whenever the command is idle and permitted, with no sender check.
        /// </summary>
        private static void DefaultTimeQuantumCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.SetCanExecute(false);
                return;
            }

            e.SetCanExecute(true);
        }

        /// <summary>
        /// Deletes the interface named by the raw parameter. Any exception from the delete is shown
        /// with that name, and the interface list is reloaded in both cases.
        /// </summary>
        private static void DeleteNetworkInterfaceCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            ManageInterfaces page = CurrentPage as ManageInterfaces;

            string deviceName = e.Parameter.ToString();
            try
            {
                ConfigRtxNetwork.DeleteNetworkInterface(deviceName);
            }
            catch (Exception ex)
            {
                Error.DisplayException("Error deleting network interface " + deviceName, ex);
            }

            InvalidatePage(page, () => { page?.LoadInterfaces(); });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Same gate as adding an interface: idle, stack configuration permitted and a MainWindow
        /// sender.
        /// </summary>
        private static void DeleteNetworkInterfaceCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanStackConfigCommandExecute)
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
        /// Shows the parameter as an error message from a thread-pool task. The running flag is
        /// cleared as soon as the task is queued, without waiting for the message to appear.
        /// string.Format turns a null parameter into an empty message.
        /// </summary>
        private static void DisplayErrorMessageCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            Task.Run(() =>
            {
                Error.DisplayError(string.Format("{0}", e.Parameter));
            });

            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Only the running flag gates this command; no permission or sender check applies.
        /// </summary>
        private static void DisplayErrorMessageCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.SetCanExecute(!e.Command.IsRunning());
        }

        /// <summary>
        /// The parameter says whether speed step should be enabled, while configuration stores the
        /// inverse in DisableSpeedStep.
        /// </summary>
        private static void EnableSpeedStepCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            if (!bool.TryParse(e.Parameter.ToString(), out bool checkState))
            {
                Error.DisplayParseError("speed step", e.Parameter);
            }
            else
            {
                // Because the stored flag is inverted, equal values mean the stored state
                // disagrees with the request. Example: a parameter of true with DisableSpeedStep
                // true means a change is needed, and DisableSpeedStep becomes false.
                if (ConfigSubsystem.DisableSpeedStep == checkState)
                {
                    try
                    {
                        ConfigSubsystem.DisableSpeedStep = !checkState;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("speed step", ex);
                    }
                }
            }

            PowerManagement page = CurrentPage as PowerManagement;

            InvalidatePage(page,
                () =>
                {
                    if (page == null)
                    {
                        return;
                    }

                    // Inverted again so the checkbox shows enabled when DisableSpeedStep is false.
                    var checkOn = ConfigSubsystem.DisableSpeedStep;
                    page.EnbleSpeedStep.IsChecked = !checkOn;
                    page.InvalidateVisual();
                });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Enabled only when idle, permitted and queried from MainWindow.
        /// </summary>
        private static void EnableSpeedStepCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Turns runaway-thread watchdog monitoring on or off from a boolean parameter, writing
        /// WatchdogEnabled only when it changes.
        /// </summary>
        private static void EnableWatchdogTimeOutBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            if (!bool.TryParse(e.Parameter.ToString(), out var watchdogEnabled))
            {
                Error.DisplayParseError("Watchdog timeout enable", e.Parameter);
            }
            else
            {
                if (ConfigSubsystem.WatchdogEnabled != watchdogEnabled)
                {
                    try
                    {
                        ConfigSubsystem.WatchdogEnabled = watchdogEnabled;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Watchdog timeout enable", ex);
                    }
                }
            }

            Watchdog page = CurrentPage as Watchdog;

            InvalidatePage(page,
                () =>
                {
                    if (page == null)
                    {
                        return;
                    }

                    // Both controls follow the stored value: the timeout box can be edited only
                    // while monitoring is enabled, and after a failed write the page stays
                    // consistent with configuration.
                    page.MonitorforRunawayThreadsCheckBox.IsChecked = ConfigSubsystem.WatchdogEnabled;
                    page.WatchdogTimeoutTextBox.IsEnabled = ConfigSubsystem.WatchdogEnabled;
                    page.WatchdogTimeoutTextBox.InvalidateVisual();
                });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void EnableWatchdogTimeOutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Writes FreeStackOnTerminateThread from a boolean parameter only when it changes, then
        /// resyncs the Systembehavior checkbox from configuration.
        /// </summary>
        private static void FreeStackOnTerminateThreadCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            if (!bool.TryParse(e.Parameter.ToString(), out var freeStackOnTerminate))
            {
                Error.DisplayParseError("free stack on terminate thread", e.Parameter);
            }
            else
            {
                if (ConfigSubsystem.FreeStackOnTerminateThread != freeStackOnTerminate)
                {
                    try
                    {
                        ConfigSubsystem.FreeStackOnTerminateThread = freeStackOnTerminate;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("free stack on terminate thread", ex);
                    }
                }
            }

            Systembehavior page = CurrentPage as Systembehavior;

            InvalidatePage(page,
                () =>
                {
                    if (page == null)
                    {
                        return;
                    }

                    page.FreeStackOnTerminateThreadCheckBox.IsChecked = ConfigSubsystem.FreeStackOnTerminateThread;
                });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void FreeStackOnTerminateThreadCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Sets the HAL timer period from a UInt32 parameter. Only a parse failure reports the 1 to
        /// 1000 range. A value that parses, including 0 or one above 1000, goes to the setter, and
        /// any exception it throws is shown.
        /// </summary>
        private static void HalTimerPeriodCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            if (!UInt32.TryParse(e.Parameter.ToString(), out var timerPeriod))
            {
                Error.DisplayRangeError("HAL Timer Period", 1U, 1000U);
            }
            else
            {
                if (ConfigSubsystem.HALTimerPeriod != timerPeriod)
                {
                    try
                    {
                        ConfigSubsystem.HALTimerPeriod = timerPeriod;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("HAL Timer Period", ex);
                    }
                }
            }

            Systembehavior page = CurrentPage as Systembehavior;

            // Page refresh is left to RefreshHalTimerGui and is skipped when another page is
            // shown.
            InvalidatePage(page, () => { page?.RefreshHalTimerGui(); });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void HalTimerPeriodCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
        }

        /// <summary>
        ///     Launches the activation utility.
        /// </summary>
        private static void LaunchActivationUtilityCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts the activation utility on a BackgroundWorker, passing the command parameter
            // as its arguments. The running flag stays set until RunWorkerCompleted fires, so the
            // command stays disabled while the worker runs.
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // Create a worker thread to launch the utility.
            BackgroundWorker activateUtilityWorker = new BackgroundWorker();

            // Define the event handler for processing an activation utility
            activateUtilityWorker.DoWork += (o, args) =>
            {
                // The runAs verb asks Windows to start the program elevated.
                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        FileName = ActivationUtilityPath,
                        Arguments = e.Parameter.ToString(),
                        Verb = "runAs"
                    }
                };

                // Disposing the Process object only releases its handle: the utility keeps
                // running, and the worker returns without waiting for it.
                using (process)
                {
                    try
                    {
                        process.Start();
                    }
                    catch (Exception exception)
                    {
                        Error.DisplayException("Error launching ActivationUtility RTX64ActivationGUI.exe", exception);
                    }
                }
            };

            // Define the event handler for when the thread stops running.
            activateUtilityWorker.RunWorkerCompleted += (o, args) =>
            {
                // RunWorkerCompleted is raised through the synchronization context of the thread
                // that called RunWorkerAsync, so the invalidation and the flag reset run on that
                // thread.
                InvalidatePage(CurrentPage, null);
                e.Command.SetIsRunning(false, e.Parameter);
            };

            // DoWork does not read this argument; it uses the captured e directly.
            activateUtilityWorker.RunWorkerAsync(e);
        }

        /// <summary>
        ///     Determines if it is safe to execute the LaunchActivationUtilityCmd
        ///     command binding.
        /// </summary>
        private static void LaunchActivationUtilityCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // No security permission is required; only the running flag and a MainWindow sender
            // decide.
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
        }

        /// <summary>
        ///     Launches the remote debug configuration utility.
        /// </summary>
        private static void LaunchRemoteDebugConfigUtilityCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // Works like the activation launcher, but waits up to five seconds for the
            // configuration utility to exit and then calls CheckVSVersions if the RemoteDebugger
            // page is shown.
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // Create a worker thread to launch the utility.
            BackgroundWorker remoteDebugConfigWorker = new BackgroundWorker();

            // Define the event handler for processing a remote debug config utility
            remoteDebugConfigWorker.DoWork += (o, args) =>
            {
                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        FileName = RemoteDebugConfigUtilityPath,
                        Arguments = e.Parameter.ToString(),
                        Verb = "runAs"
                    }
                };

                using (process)
                {
                    try
                    {
                        process.Start();
                        // The wait is capped at 5000 ms. If the utility is still running after
                        // that, the worker finishes anyway and the page check runs against the
                        // state at that moment.
                        process.WaitForExit(5000);
                    }
                    catch (Exception exception)
                    {
                        Error.DisplayException("Error launching ActivationUtility RTX64RemoteConfig.exe", exception);
                    }
                }
            };

            // Define the event handler for when the thread stops running.
            remoteDebugConfigWorker.RunWorkerCompleted += (o, args) =>
            {
                if (CurrentPage is RemoteDebugger page)
                {
                    // Only the RemoteDebugger page gets this follow-up call; any other page is
                    // only invalidated.
                    page.CheckVSVersions();
                }

                InvalidatePage(CurrentPage, null);
                e.Command.SetIsRunning(false, e.Parameter);
            };

            remoteDebugConfigWorker.RunWorkerAsync(e);
        }

        /// <summary>
        ///     Determines if it is safe to execute the
        ///     LaunchRemoteDebugConfigUtilityCmdBinding binding.
        /// </summary>
        private static void LaunchRemoteDebugConfigUtilityCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Besides the running flag, the command is disabled when the utility's file is absent,
            // which is checked on each CanExecute query.
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            if (!File.Exists(RemoteDebugConfigUtilityPath))
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = sender is MainWindow && !e.Command.IsRunning();
        }

        /// <summary>
        ///     Launches the appropriate Control Panel applet based on the passed argument.
        /// </summary>
        private static void LaunchControlPanelCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens a Control Panel applet by running the "Control" program with the parameter as
            // its arguments, without shell execution and with no console window.
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // Create a worker thread to launch the applet.
            BackgroundWorker controlPanelWorker = new BackgroundWorker();

            // Define the event handler for launching the Control Panel applet.
            controlPanelWorker.DoWork += (o, args) =>
            {
                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        FileName = "Control",
                        Arguments = e.Parameter.ToString(),
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                try
                {
                    // The worker does not wait for the applet, so completion follows right after
                    // Start returns or throws.
                    process.Start();
                }
                catch (Exception exception)
                {
                    var msg = "Error opening Control Panel " + e.Parameter + "!";
                    Error.DisplayException(msg, exception);
                }
            };

            // Define the event handler for when the thread stops running.
            controlPanelWorker.RunWorkerCompleted += (o, args) =>
            {
                InvalidatePage(CurrentPage, null);
                e.Command.SetIsRunning(false, e.Parameter);
            };

            controlPanelWorker.RunWorkerAsync(e);
        }

        /// <summary>
        ///     Determines if it is safe to execute the LaunchControlPanelCmd
        ///     command binding.
        /// </summary>
        private static void LaunchControlPanelCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Also disabled while the start or restart subsystem commands are running, not only
            // while this command runs.
            if (e.Command.IsRunning() ||
                RoutedCommands.StartSubsystemCmd.IsRunning() ||
                RoutedCommands.RestartSubsystemCmd.IsRunning())
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
            }
        }

        /// <summary>
        ///     Launches an executable located in the same folder as the control panel.
        /// </summary>
        private static void LaunchRelativeCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts the program named by the parameter, joined to BasePath with Path.Combine.
            // Example: a parameter of "tool.exe" starts tool.exe inside BasePath.
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // Create a worker thread to launch the executable.
            BackgroundWorker launchExeWorker = new BackgroundWorker();

            // Define the event handler for launching an executable in the same folder as the RTX64 control panel.
            launchExeWorker.DoWork += (o, args) =>
            {
                string exeFile = Path.Combine(BasePath, e.Parameter.ToString());

                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        FileName = exeFile
                    }
                };

                try
                {
                    // The worker does not wait for the program to exit; it completes once the
                    // process starts or fails to start.
                    process.Start();
                }
                catch (Exception exception)
                {
                    Error.DisplayException($"Error Launching {e.Parameter}", exception);
                }
            };

            // Define the event handler for when the thread stops running.
            launchExeWorker.RunWorkerCompleted += (o, args) =>
            {
                InvalidatePage(CurrentPage, null);
                e.Command.SetIsRunning(false, e.Parameter);
            };

            launchExeWorker.RunWorkerAsync(e);
        }

        /// <summary>
        ///     Determines if it is safe to execute the LaunchRelativeCmd
        ///     command binding.
        /// </summary>
        private static void LaunchRelativeCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same gate as the Control Panel launcher: blocked while this command,
            // StartSubsystemCmd or RestartSubsystemCmd is running.
            if (e.Command.IsRunning() || RoutedCommands.StartSubsystemCmd.IsRunning() ||
                RoutedCommands.RestartSubsystemCmd.IsRunning())
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
            }
        }

        /// <summary>
        ///     Launches the RTXAnalyzer GUI
        /// </summary>
        private static void LaunchRtx64AnalyzerCmdBinding(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs the analyzer with the "/log" argument on a worker that waits for it to exit, so
            // the command stays disabled for the analyzer's whole run.
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // Create a worker thread to run the analyzer and wait until it ends.
            BackgroundWorker analyzerWorker = new BackgroundWorker();

            // Define the event handler for launching the analyzer.
            analyzerWorker.DoWork += (o, args) =>
            {
                // The arguments come from args.Argument, which holds the "/log" string passed to
                // RunWorkerAsync below.
                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        CreateNoWindow = false,
                        UseShellExecute = false,
                        FileName = AnalyzerUtilityPath,
                        Arguments = (string) args.Argument
                    }
                };

                try
                {
                    process.Start();
                    // WaitForExit without a timeout blocks the worker thread, not the caller's
                    // thread, until the analyzer ends.
                    process.WaitForExit();

                    // A nonzero exit code is reported as an early termination that may have left
                    // the output file incomplete; an exit code of zero shows nothing.
                    if (process.ExitCode != 0)
                    {
                        Error.DisplayError(
                            "RTX64 Analyzer terminated prior to completion.\nThe resulting output file might be incomplete.");
                    }
                }
                catch (Exception exception)
                {
                    Error.DisplayException("Error launching RTX64 Analyzer", exception);
                }
            };

            // Define the event handler for when the thread stops running.
            analyzerWorker.RunWorkerCompleted += (o, args) =>
            {
                // Besides invalidating the page, the main window's PageFrame is refreshed.
                InvalidatePage(CurrentPage, () => { BoundWindow.PageFrame.Refresh(); });

                e.Command.SetIsRunning(false, e.Parameter);
            };

            // The existence check comes after the handlers are attached but before the worker
            // starts. If the file is missing, the worker never runs and RunWorkerCompleted never
            // fires, so the running flag must be cleared here or the command would stay disabled.
            var analyzerFile = new FileInfo(AnalyzerUtilityPath);
            if (analyzerFile.Exists == false)
            {
                Error.DisplayError("Unable find to find " + AnalyzerUtilityPath);
                e.Command.SetIsRunning(false, e.Parameter);
                return;
            }

            analyzerWorker.RunWorkerAsync("/log");
        }

        /// <summary>
        ///     Determines if it is safe to execute the LaunchRtx64AnalyzerCmdBinding
        ///     command binding.
        /// </summary>
        private static void LaunchRtx64AnalyzerCmdCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the running flag and a MainWindow sender decide; the analyzer file is checked
            // when the command runs, not here.
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = (sender is MainWindow) && !e.Command.IsRunning();
        }
    }
}
