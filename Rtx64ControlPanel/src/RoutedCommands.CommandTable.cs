/*
 * Declares the control panel's WPF routed commands as public static fields, each followed by a
 * private static CommandBinding that joins the command to its Executed and CanExecute handlers. It
 * also holds process-wide state: two lock objects, two BackgroundWorker slots with their argument
 * classes, startup flags, the last known subsystem state, an auto-reset close gate and registry
 * name strings. All of it is set up by the type initializer on first use of RoutedCommands, and
 * within one file static initializers run from top to bottom, which is why every binding is
 * declared after the command it captures. Bindings are built in three ways: with both handlers,
 * with only the command, or taken from a member whose name ends in BindingHandlers. If any
 * initializer throws, the runtime raises TypeInitializationException, and every later use of the
 * class fails the same way.
 */
using RennoLix.RTX64.Control;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region Properties

        /// <summary>
        /// The first argument is the RoutedUICommand's Text, which a WPF MenuItem shows as its
        /// header when no header is set. The second is the command's Name, and
        /// typeof(RoutedCommands) is its owner type. Together the Name and owner identify the
        /// command when WPF resolves commands by name.
        /// </summary>
        public static readonly RoutedUICommand AddIpv4ConfigurationCmd = new RoutedUICommand("Add a Ipv4 configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding is declared below its command because it reads AddIpv4ConfigurationCmd at
        /// initialization. If it were moved above, it would capture the field while it is still
        /// null. The constructor order is command, then Executed handler, then CanExecute handler.
        /// Here AddIpv4ConfigurationCmdBinding does the work and AddIpv4ConfigurationCmdCommand
        /// decides whether the command is enabled.
        /// </summary>
        private static readonly CommandBinding AddIpv4ConfigurationCmd_Binding = new CommandBinding(RoutedCommands.AddIpv4ConfigurationCmd, AddIpv4ConfigurationCmdBinding, AddIpv4ConfigurationCmdCommand);

        /// <summary>
        /// A RoutedUICommand does nothing on its own: executing it raises a routed event that
        /// climbs the element tree until it meets a CommandBinding for this exact instance, such as
        /// the one two lines below.
        /// </summary>
        public static readonly RoutedUICommand AddNetworkInterfaceCmd = new RoutedUICommand("Add Network Interface", "AddNetworkInterfaceCmd", typeof(RoutedCommands));
        /// <summary>
        /// This process-wide flag starts false. Because it is static and internal, any code in the
        /// assembly can read or overwrite it, and it keeps whatever value was last written until
        /// the process ends.
        /// </summary>
        internal static bool AddNetworkInterfaceSucceeded;
        /// <summary>
        /// The binding field is private, so only members of RoutedCommands can register it on an
        /// element's CommandBindings or as a class binding. No other code can reach it to attach
        /// it.
        /// </summary>
        private static readonly CommandBinding AddNetworkInterfaceCmd_Binding = new CommandBinding(RoutedCommands.AddNetworkInterfaceCmd, AddNetworkInterfaceCmdBinding, AddNetworkInterfaceCmdCommand);

        /// <summary>
        /// This command and AutoShrinkProcessMSpaceCmd below are separate instances with separate
        /// bindings. Invoking one never runs the other's handlers, even though both concern the
        /// same expand and shrink behavior.
        /// </summary>
        public static readonly RoutedUICommand AutoExpandProcessMSpaceCmd = new RoutedUICommand("MSpace can automatically expand", "AutoExpandProcessMSpaceCmd", typeof(RoutedCommands));
        /// <summary>
        /// WPF calls the CanExecute handler far more often than the Executed handler, for example
        /// on focus changes and when CommandManager requeries. AutoExpandProcessMSpaceCmdCommand
        /// should therefore only compute enablement and leave side effects to
        /// AutoExpandProcessMSpaceCmdBinding.
        /// </summary>
        private static readonly CommandBinding AutoExpandProcessMSpaceCmd_Binding = new CommandBinding(RoutedCommands.AutoExpandProcessMSpaceCmd, AutoExpandProcessMSpaceCmdBinding, AutoExpandProcessMSpaceCmdCommand);

        public static readonly RoutedUICommand AutoShrinkProcessMSpaceCmd = new RoutedUICommand("Expanded MSpace can automatically shrink", "AutoShrinkProcessMSpaceCmd", typeof(RoutedCommands));
        /// <summary>
        /// The handler names follow this file's most common scheme: "…CmdBinding" runs the command
        /// and "…CmdCommand" reports whether it can run.
        /// </summary>
        private static readonly CommandBinding AutoShrinkProcessMSpaceCmd_Binding = new CommandBinding(RoutedCommands.AutoShrinkProcessMSpaceCmd, AutoShrinkProcessMSpaceCmdBinding, AutoShrinkProcessMSpaceCmdCommand);

        public static readonly RoutedUICommand CatPriorityCmd = new RoutedUICommand("Set CAT Priority", "CatPriorityCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding pairs CatPriorityCmdBinding as the Executed handler with
        /// CatPriorityCmdCommand as the CanExecute handler.
        /// </summary>
        private static readonly CommandBinding CatPriorityCmd_Binding = new CommandBinding(RoutedCommands.CatPriorityCmd, CatPriorityCmdBinding, CatPriorityCmdCommand);

        /// <summary>
        /// The Name string here is "LaunchRemoteDebugConfigUtility", without the "Cmd" suffix the
        /// field identifier carries. Anything that looks the command up by Name must use the
        /// string, not the field name.
        /// </summary>
        public static readonly RoutedUICommand LaunchRemoteDebugConfigUtilityCmd = new RoutedUICommand("Launch Remote Debug Configuration Utility", "LaunchRemoteDebugConfigUtility", typeof(RoutedCommands));
        /// <summary>
        /// The binding is private and readonly. The command it refers to is fixed once the type
        /// initializer has run, and the field itself can never be reassigned.
        /// </summary>
        private static readonly CommandBinding LaunchRemoteDebugConfigUtilityCmd_Binding = new CommandBinding(RoutedCommands.LaunchRemoteDebugConfigUtilityCmd, LaunchRemoteDebugConfigUtilityCmdBinding, LaunchRemoteDebugConfigUtilityCmdCommand);

        /// <summary>
        /// The Text "Default Time Quantum" is the user-visible label; the Name
        /// "DefaultTimeQuantumCmd" matches the field identifier.
        /// </summary>
        public static readonly RoutedUICommand DefaultTimeQuantumCmd = new RoutedUICommand("Default Time Quantum", "DefaultTimeQuantumCmd", typeof(RoutedCommands));
        private static readonly CommandBinding DefaultTimeQuantumCmd_Binding = new CommandBinding(RoutedCommands.DefaultTimeQuantumCmd, DefaultTimeQuantumCmdBinding, DefaultTimeQuantumCmdCommand);

        /// <summary>
        /// The Text says the command acts on the selected network interface, but the command itself
        /// carries no selection. Which interface is meant must come from the command parameter or
        /// from state the handlers read.
        /// </summary>
        public static readonly RoutedUICommand DeleteNetworkInterfaceCmd = new RoutedUICommand("Delete selected Network Interface", "DeleteNetworkInterfaceCmd", typeof(RoutedCommands));
        private static readonly CommandBinding DeleteNetworkInterfaceCmd_Binding = new CommandBinding(RoutedCommands.DeleteNetworkInterfaceCmd, DeleteNetworkInterfaceCmdBinding, DeleteNetworkInterfaceCmdCommand);

        /// <summary>
        /// One command is declared for several kinds of message. The Text lists general,
        /// application and startup errors, so the handlers must tell them apart from their own
        /// inputs rather than from the command instance.
        /// </summary>
        public static readonly RoutedUICommand DisplayErrorMessageCmd = new RoutedUICommand("Manage different General, Application or Startup Error Message", "DisplayErrorMessageCmd", typeof(RoutedCommands));
        private static readonly CommandBinding DisplayErrorMessageCmd_Binding = new CommandBinding(RoutedCommands.DisplayErrorMessageCmd, DisplayErrorMessageCmdBinding, DisplayErrorMessageCmdCommand);

        /// <summary>
        /// The Text here is a full sentence, longer than most. Any menu that uses
        /// RoutedUICommand.Text as its header will show the whole sentence.
        /// </summary>
        public static readonly RoutedUICommand EnableSpeedStepCmd = new RoutedUICommand("Enable cost-free, transparent CPU throttling in order to save power", "EnableSpeedStepCmd", typeof(RoutedCommands));
        private static readonly CommandBinding EnableSpeedStepCmd_Binding = new CommandBinding(RoutedCommands.EnableSpeedStepCmd, EnableSpeedStepCmdBinding, EnableSpeedStepCmdCommand);

        /// <summary>
        /// The Name "EnableWatchdogCmd" differs from the field identifier EnableWatchdogTimeOutCmd.
        /// The handler names in the binding below also drop the "Cmd" part:
        /// EnableWatchdogTimeOutBinding and EnableWatchdogTimeOutCommand.
        /// </summary>
        public static readonly RoutedUICommand EnableWatchdogTimeOutCmd = new RoutedUICommand("Enable Watchdog TimeOut", "EnableWatchdogCmd", typeof(RoutedCommands));
        private static readonly CommandBinding EnableWatchdogTimeOutCmd_Binding = new CommandBinding(RoutedCommands.EnableWatchdogTimeOutCmd, EnableWatchdogTimeOutBinding, EnableWatchdogTimeOutCommand);

        /// <summary>
        /// The Text is the label shown to users; the command's behavior comes entirely from
        /// FreeStackOnTerminateThreadCmdBinding and FreeStackOnTerminateThreadCmdCommand in the
        /// binding below.
        /// </summary>
        public static readonly RoutedUICommand FreeStackOnTerminateThreadCmd = new RoutedUICommand("Free related RTX64 Stacks allocations when a process forcily terminate a thread", "FreeStackOnTerminateThreadCmd", typeof(RoutedCommands));
        private static readonly CommandBinding FreeStackOnTerminateThreadCmd_Binding = new CommandBinding(RoutedCommands.FreeStackOnTerminateThreadCmd, FreeStackOnTerminateThreadCmdBinding, FreeStackOnTerminateThreadCmdCommand);

        /// <summary>
        /// A RoutedUICommand carries no value. The period to apply has to arrive as the command
        /// parameter or be read by the handler named in the binding below.
        /// </summary>
        public static readonly RoutedUICommand HalTimerPeriodCmd = new RoutedUICommand("Hal Timer period", "HalTimerPeriodCmd", typeof(RoutedCommands));
        private static readonly CommandBinding HalTimerPeriodCmd_Binding = new CommandBinding(RoutedCommands.HalTimerPeriodCmd, HalTimerPeriodCmdBinding, HalTimerPeriodCmdCommand);

        /// <summary>
        /// Like the other Launch commands, this one uses the "…CmdBinding" / "…CmdCommand" handler
        /// pair rather than the Executed/CanExecute suffixes used from LaunchRtx64MonitorCmd
        /// onward.
        /// </summary>
        public static readonly RoutedUICommand LaunchActivationUtilityCmd = new RoutedUICommand("Launch Activation Utility", "LaunchActivationUtilityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchActivationUtilityCmd_Binding = new CommandBinding(RoutedCommands.LaunchActivationUtilityCmd, LaunchActivationUtilityCmdBinding, LaunchActivationUtilityCmdCommand);


        /// <summary>
        /// The AutoResetEvent starts unsignaled, so a WaitOne on it blocks until some thread calls
        /// Set. Each Set releases at most one waiting thread and then resets the event
        /// automatically. If nothing is waiting, the event stays signaled and the next waiter
        /// passes straight through.
        /// </summary>
        public static System.Threading.AutoResetEvent AllowClose = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// This field is public, static and writable, and null until something assigns it. Reading
        /// resources through it before that assignment will throw a NullReferenceException.
        /// </summary>
        public static ResourceDictionary ControlPanelResourceDict;
        /// <summary>
        /// A private readonly object that serves as a monitor. Because no code outside
        /// RoutedCommands can obtain the reference, only this class can take this lock, which keeps
        /// its critical sections from deadlocking with foreign locks on the same object.
        /// </summary>
        private static readonly object StackLock = new object();

        /// <summary>
        /// It follows the same command-then-binding pair pattern as above; the binding on the next
        /// line must remain after this field.
        /// </summary>
        public static readonly RoutedUICommand LaunchControlPanelCmd = new RoutedUICommand("Launch Control Panel", "LaunchControlPanelCmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchControlPanelCmd_Binding = new CommandBinding(RoutedCommands.LaunchControlPanelCmd, LaunchControlPanelCmdBinding, LaunchControlPanelCmdCommand);

        public static readonly RoutedUICommand LaunchRelativeShellCmd = new RoutedUICommand("Launch a relative shell", "LaunchRelativeShellCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Executed and CanExecute handler names here say "LaunchRelativeCmd…" without "Shell",
        /// so a search for "LaunchRelativeShell" will not find them.
        /// </summary>
        private static readonly CommandBinding LaunchRelativeShellCmd_Binding = new CommandBinding(RoutedCommands.LaunchRelativeShellCmd, LaunchRelativeCmdBinding, LaunchRelativeCmdCommand);

        /// <summary>
        /// Unlike the commands above, this is a plain RoutedCommand. Its constructor takes only a
        /// Name and an owner type and has no Text, so "Launch RTX64 Analyzer Cmd", spaces included,
        /// is the command's Name and no UI label comes from the command.
        /// </summary>
        public static readonly RoutedCommand LaunchRtx64AnalyzerCmd = new RoutedCommand("Launch RTX64 Analyzer Cmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRtx64AnalyzerCmd_Binding = new CommandBinding(RoutedCommands.LaunchRtx64AnalyzerCmd, LaunchRtx64AnalyzerCmdBinding, LaunchRtx64AnalyzerCmdCommand);

        public static readonly RoutedCommand LaunchRtx64MonitorCmd = new RoutedCommand("Launch RTX64 Monitor", typeof(RoutedCommands));
        /// <summary>
        /// From here on, handler names use the Executed/CanExecute suffixes. The binding field is
        /// named LaunchRtx64MonitorCmdBinding without an underscore, unlike the "_Binding" fields
        /// above.
        /// </summary>
        private static readonly CommandBinding LaunchRtx64MonitorCmdBinding = new CommandBinding(RoutedCommands.LaunchRtx64MonitorCmd, LaunchRtx64MonitorCmdExecuted, LaunchRtx64MonitorCmdCanExecute);

        /// <summary>
        /// This is also a RoutedCommand without display text, so any button or menu bound to it has
        /// to supply its own label.
        /// </summary>
        public static readonly RoutedCommand LaunchRtx64TaskManagerCmd = new RoutedCommand("Launch RTX64 Task Manager", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRtx64TaskManagerCmdBinding = new CommandBinding(RoutedCommands.LaunchRtx64TaskManagerCmd, LaunchRtx64TaskManagerCmdExecuted, LaunchRtx64TaskManagerCmdCanExecute);

        public static readonly RoutedUICommand LaunchShellCmd = new RoutedUICommand("Launch a shell", "LaunchShellCmd", typeof(RoutedCommands));
        /// <summary>
        /// The handlers follow the Executed/CanExecute naming; LaunchShellCmdCanExecute controls
        /// whether controls bound to LaunchShellCmd are enabled.
        /// </summary>
        private static readonly CommandBinding LaunchShellCmdBinding = new CommandBinding(RoutedCommands.LaunchShellCmd, LaunchShellCmdExecuted, LaunchShellCmdCanExecute);

        public static readonly RoutedUICommand NetworkInterfaceLinkStatusIdealProcessorCmd = new RoutedUICommand("Set the Network Interface Link Status Ideal Processor", "NetworkInterfaceLinkStatusIdealProcessorCmd", typeof(RoutedCommands));
        /// <summary>
        /// The command field omits the "Set" prefix, but its Executed handler is named
        /// SetNetworkInterfaceLinkStatusIdealProcessorCmdExecuted, so searches should use both
        /// spellings.
        /// </summary>
        private static readonly CommandBinding NetworkInterfaceLinkStatusIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.NetworkInterfaceLinkStatusIdealProcessorCmd, SetNetworkInterfaceLinkStatusIdealProcessorCmdExecuted, NetworkInterfaceLinkStatusIdealProcessorCmdCanExecute);

        public static readonly RoutedUICommand MbaPriorityCmd = new RoutedUICommand("Set MBA Priority", "MbaPriorityCmd", typeof(RoutedCommands));
        /// <summary>
        /// The same pattern applies: the command field MbaPriorityCmd is paired with the
        /// Set-prefixed Executed handler SetMbaPriorityCmdExecuted.
        /// </summary>
        private static readonly CommandBinding MbaPriorityCmdBinding = new CommandBinding(RoutedCommands.MbaPriorityCmd, SetMbaPriorityCmdExecuted, MbaPriorityCmdCanExecute);

        /// <summary>
        /// The Name string "AddIpv4ConfigurationCmd" is the same one given to
        /// AddIpv4ConfigurationCmd and to NalModifyIpv4ConfigurationCmd. Routing still keeps the
        /// three apart, because WPF matches a CommandBinding to the command instance, not to its
        /// Name. Only lookups by Name see the three as one.
        /// </summary>
        public static readonly RoutedUICommand ModifyIpv4ConfigurationCmd = new RoutedUICommand("Modify a Ipv4 configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ModifyIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.ModifyIpv4ConfigurationCmd, ModifyIpv4ConfigurationCmdExecuted, ModifyIpv4ConfigurationCmdCanExecute);

        /// <summary>
        /// The monitor-related commands from here to MonitorNumberOfPreTriggerEventsCmd each have
        /// their own binding; nothing in these declarations makes one depend on another.
        /// </summary>
        public static readonly RoutedUICommand MonitorAutoRotateLogFilesCmd = new RoutedUICommand("RTMemoLogger should automatically rotate log files", "MonitorAutoRotateLogFilesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorAutoRotateLogFilesCmdBinding = new CommandBinding(RoutedCommands.MonitorAutoRotateLogFilesCmd, SetMonitorAutoRotateLogFilesCmdExecuted, MonitorAutoRotateLogFilesCmdCanExecute);

        public static readonly RoutedUICommand MonitorAutoStartCmd = new RoutedUICommand("RTMemoLogger should start automatically if present", "MonitorAutoStartCmd", typeof(RoutedCommands));
        /// <summary>
        /// Here too the Executed handler carries the "Set" prefix while the command field does not.
        /// </summary>
        private static readonly CommandBinding MonitorAutoStartCmdBinding = new CommandBinding(RoutedCommands.MonitorAutoStartCmd, SetMonitorAutoStartCmdExecuted, MonitorAutoStartCmdCanExecute);

        public static readonly RoutedUICommand MonitorEnablePresetEventsCmd = new RoutedUICommand("RTX64 Monitor should enable preset events", "MonitorEnablePresetEventsCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Executed handler MonitorEnablePresetEventsCmdExecuted has no "Set" prefix, unlike
        /// the neighbouring monitor commands.
        /// </summary>
        private static readonly CommandBinding MonitorEnablePresetEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorEnablePresetEventsCmd, MonitorEnablePresetEventsCmdExecuted, MonitorEnablePresetEventsCmdCanExecute);

        public static readonly RoutedUICommand MonitorEnableAllEventsCmd = new RoutedUICommand("RTX64 Monitor should enable all events", "MonitorEnableAllEventsCmd", typeof(RoutedCommands));
        /// <summary>
        /// Preset events and all events are separate commands with separate handlers, so switching
        /// between them runs whichever command the control invokes, not both.
        /// </summary>
        private static readonly CommandBinding MonitorEnableAllEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorEnableAllEventsCmd, SetMonitorEnableAllEventsCmdExecuted, MonitorEnableAllEventsCmdCanExecute);


        /// <summary>
        /// The Text "Monitor RTX64 Rtlogger" differs in wording from the field and Name, so the
        /// label users see is not a reliable search key for this command.
        /// </summary>
        public static readonly RoutedUICommand MonitorEnableCmd = new RoutedUICommand("Monitor RTX64 Rtlogger", "MonitorEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorEnableCmdBinding = new CommandBinding(RoutedCommands.MonitorEnableCmd, SetMonitorEnableCmdExecuted, MonitorEnableCmdCanExecute);

        /// <summary>
        /// The Text says the event is chosen by id. The command carries no id, so the id must come
        /// from the command parameter or from state read by SetMonitorEnableEventCmdExecuted.
        /// </summary>
        public static readonly RoutedUICommand MonitorEnableEventCmd = new RoutedUICommand("Enable specified event by id", "MonitorEnableEventCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorEnableEventCmdBinding = new CommandBinding(RoutedCommands.MonitorEnableEventCmd, SetMonitorEnableEventCmdExecuted, MonitorEnableEventCmdCanExecute);

        /// <summary>
        /// The folder path is not part of the command. The handlers receive it through their event
        /// args or read it themselves.
        /// </summary>
        public static readonly RoutedUICommand MonitorLogFolderCmd = new RoutedUICommand("RTX64 Monitor should write to this log folder", "MonitorLogFolderCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorLogFolderCmdBinding = new CommandBinding(RoutedCommands.MonitorLogFolderCmd, SetMonitorLogFolderCmdExecuted, MonitorLogFolderCmdCanExecute);

        /// <summary>
        /// This command caps the whole log folder, while MonitorLogSizeMaxCmd below caps the log
        /// files. They are two independent settings with their own handlers.
        /// </summary>
        public static readonly RoutedUICommand MonitorLogFolderSizeMaxCmd = new RoutedUICommand("RTX64 Monitor should keep at most those log bytes in the log folder", "MonitorLogFolderSizeMaxCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorLogFolderSizeMaxCmdBinding = new CommandBinding(RoutedCommands.MonitorLogFolderSizeMaxCmd, SetMonitorLogFolderSizeMaxCmdExecuted, MonitorLogFolderSizeMaxCmdCanExecute);

        public static readonly RoutedUICommand MonitorLogSizeMaxCmd = new RoutedUICommand("RTX64 Monitor should use at most this many bytes for its log files", "MonitorLogSizeMaxCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorLogSizeMaxCmdBinding = new CommandBinding(RoutedCommands.MonitorLogSizeMaxCmd, SetMonitorLogSizeMaxCmdExecuted, MonitorLogSizeMaxCmdCanExecute);

        public static readonly RoutedUICommand MonitorMaxNumberOfEventsCmd = new RoutedUICommand("Change the maximum number of events allowed in the circular buffer", "MonitorMaxNumberOfEventsCmd", typeof(RoutedCommands));
        /// <summary>
        /// From here, handler names switch to the "_Executed" / "_CanExecute" form with an
        /// underscore.
        /// </summary>
        private static readonly CommandBinding MonitorMaxNumberOfEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorMaxNumberOfEventsCmd, MonitorMaxNumberOfEventsCmd_Executed, MonitorMaxNumberOfEventsCmd_CanExecute);

        public static readonly RoutedUICommand MonitorMtbSizeCmd = new RoutedUICommand("RTX64 Monitor should have this message buffer size", "MonitorMtbSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The MonitorMtbSizeCmd_Executed and MonitorMtbSizeCmd_CanExecute pair follows the
        /// underscore naming.
        /// </summary>
        private static readonly CommandBinding MonitorMtbSizeCmdBinding = new CommandBinding(RoutedCommands.MonitorMtbSizeCmd, MonitorMtbSizeCmd_Executed, MonitorMtbSizeCmd_CanExecute);

        public static readonly RoutedUICommand MonitorNumberOfPreTriggerEventsCmd = new RoutedUICommand("Change the maximum number of pre-events captured before a trigger is matched", "MonitorNumberOfPreTriggerEventsCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Text speaks of pre-events captured before a trigger; the command only routes, and
        /// the count is handled by MonitorNumberOfPreTriggerEventsCmd_Executed.
        /// </summary>
        private static readonly CommandBinding MonitorNumberOfPreTriggerEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorNumberOfPreTriggerEventsCmd, MonitorNumberOfPreTriggerEventsCmd_Executed, MonitorNumberOfPreTriggerEventsCmd_CanExecute);

        /// <summary>
        /// The Name "NALMSpacePoolMinimumSizeCmd" drops the "Ext" found in the field identifier
        /// NALExtMSpacePoolMinimumSizeCmd.
        /// </summary>
        public static readonly RoutedUICommand NALExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("NAL extension MSpace Pool minimum size", "NALMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NALExtMSpacePoolMinimumSizeCmdBinding = new CommandBinding(RoutedCommands.NALExtMSpacePoolMinimumSizeCmd, NALExtMSpacePoolMinimumSizeCmd_Executed, NALExtMSpacePoolMinimumSizeCmd_CanExecute);

        public static readonly RoutedUICommand NalFilterDriverEnableCmd = new RoutedUICommand("NAL FilterDriver enable", "NalFilterDriverEnableCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding follows the underscore naming for both handlers.
        /// </summary>
        private static readonly CommandBinding NalFilterDriverEnableCmdBinding = new CommandBinding(RoutedCommands.NalFilterDriverEnableCmd, NalFilterDriverEnableCmd_Executed, NalFilterDriverEnableCmd_CanExecute);


        /// <summary>
        /// The Name "SetNalNetworkinterfaceEnableCmd" differs in spelling and wording from the
        /// field SetNalInterfaceEnableCmd, and the Text ends in "(NEW)". Use the field for routing
        /// and the Name string for name lookups.
        /// </summary>
        public static readonly RoutedUICommand SetNalInterfaceEnableCmd = new RoutedUICommand("Change state of NetworkInterfaceEnable(NEW)", "SetNalNetworkinterfaceEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalInterfaceEnableCmdBinding = new CommandBinding(RoutedCommands.SetNalInterfaceEnableCmd, SetNalInterfaceEnableCmd_Executed, SetNalInterfaceEnableCmd_CanExecute);

        /// <summary>
        /// This command shares the Name "AddIpv4ConfigurationCmd" with two other commands but is
        /// routed separately through NalModifyIpv4ConfigurationCmdBinding.
        /// </summary>
        public static readonly RoutedUICommand NalModifyIpv4ConfigurationCmd = new RoutedUICommand("Modify a Ipv4 :NAL", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NalModifyIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.NalModifyIpv4ConfigurationCmd, NalModifyIpv4ConfigurationCmd_Executed, NalModifyIpv4ConfigurationCmd_CanExecute);

        /// <summary>
        /// The Name is "NALMSpacePoolExpandSizeCmd", matching the field; compare with
        /// NALMSpacesPoolExpandableCmd below, whose field has "Spaces" but whose Name has "Space".
        /// </summary>
        public static readonly RoutedUICommand NALMSpacePoolExpandSizeCmd = new RoutedUICommand("NAL MSpace expand size", "NALMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NALMSpacePoolExpandSizeCmdBinding = new CommandBinding(RoutedCommands.NALMSpacePoolExpandSizeCmd, NALMSpacePoolExpandSizeCmd_Executed, NALMSpacePoolExpandSizeCmd_CanExecute);

        /// <summary>
        /// The field is NALMSpacesPoolExpandableCmd but the Name is "NALMSpacePoolExpandableCmd";
        /// the binding field and handlers follow the field's "Spaces" spelling.
        /// </summary>
        public static readonly RoutedUICommand NALMSpacesPoolExpandableCmd = new RoutedUICommand("NAL MSpace Pool expandable", "NALMSpacePoolExpandableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NALMSpacesPoolExpandableCmdBinding = new CommandBinding(RoutedCommands.NALMSpacesPoolExpandableCmd, NALMSpacesPoolExpandableCmd_Executed, NALMSpacesPoolExpandableCmd_CanExecute);

        public static readonly RoutedUICommand SetNalIdealProcessorCmd = new RoutedUICommand("Set the Nal Ideal Processor", "SetNalIdealProcessorCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding uses the Set-prefixed name for the command, binding and handlers alike.
        /// </summary>
        private static readonly CommandBinding SetNalIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetNalIdealProcessorCmd, SetNalIdealProcessorCmd_Executed, SetNalIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand NalSetTransmitCompleteIdealProcCmd = new RoutedUICommand("Set the Nal Transmit Complete Ideal Processor", "SetNalTransmitCompleteIdealProcCmd", typeof(RoutedCommands));
        /// <summary>
        /// The command field starts "NalSet…" while its Name starts "SetNal…", so a search by
        /// either prefix finds only one of the two.
        /// </summary>
        private static readonly CommandBinding NalSetTransmitCompleteIdealProcCmdBinding = new CommandBinding(RoutedCommands.NalSetTransmitCompleteIdealProcCmd, NalSetTransmitCompleteIdealProcCmd_Executed, NalSetTransmitCompleteIdealProcCmd_CanExecute);

        public static readonly RoutedUICommand NalSetTransmitCompleteThreadPriorityCmd = new RoutedUICommand("Set the Nal Transmit Complete Thread Priority", "SetNalTransmitCompleteThreadPriorityCmd", typeof(RoutedCommands));
        /// <summary>
        /// Thread priority and ideal processor for transmit completion are two separate commands,
        /// each with its own handler pair.
        /// </summary>
        private static readonly CommandBinding NalSetTransmitCompleteThreadPriorityCmdBinding = new CommandBinding(RoutedCommands.NalSetTransmitCompleteThreadPriorityCmd, NalSetTransmitCompleteThreadPriorityCmd_Executed, NalSetTransmitCompleteThreadPriorityCmd_CanExecute);

        /// <summary>
        /// A plain RoutedCommand whose Name matches its field. The target page is not part of the
        /// command, so NavigateToPageCmd_Executed must get it from the command parameter or from
        /// its own state.
        /// </summary>
        public static readonly RoutedCommand NavigateToPageCmd = new RoutedCommand("NavigateToPageCmd", typeof(RoutedCommands));
        /// <summary>
        /// Navigation is enabled or disabled through NavigateToPageCmd_CanExecute. Because WPF
        /// requeries CanExecute often, that handler runs many times for each navigation.
        /// </summary>
        private static readonly CommandBinding NavigateToPageCmdBinding = new CommandBinding(RoutedCommands.NavigateToPageCmd, NavigateToPageCmd_Executed, NavigateToPageCmd_CanExecute);

        public static readonly RoutedUICommand NetworkTCPIPMemorySizeCmd = new RoutedUICommand("Network TCPIP Memory size", "NetworkTCPIPMemorySizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The memory size value travels outside the command, through the parameter or handler
        /// state.
        /// </summary>
        private static readonly CommandBinding NetworkTCPIPMemorySizeCmdBinding = new CommandBinding(RoutedCommands.NetworkTCPIPMemorySizeCmd, NetworkTCPIPMemorySizeCmd_Executed, NetworkTCPIPMemorySizeCmd_CanExecute);

        public static readonly RoutedUICommand OpenHelpCmd = new RoutedUICommand("Open a specified help file", "OpenHelpCmd", typeof(RoutedCommands));
        /// <summary>
        /// The help file to open is not fixed by the command; the Text says it is specified, so
        /// OpenHelpCmd_Executed must take it from its input.
        /// </summary>
        private static readonly CommandBinding OpenHelpCmdBinding = new CommandBinding(RoutedCommands.OpenHelpCmd, OpenHelpCmd_Executed, OpenHelpCmd_CanExecute);

        public static readonly RoutedUICommand PriorityInversionEnabledCmd = new RoutedUICommand("Change Priority Inversion attribute setting", "PriorityInversionCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding field spells "enabled" with a lower-case e, while the command field uses
        /// PriorityInversionEnabledCmd and the Name is "PriorityInversionCmd". The handlers switch
        /// to an "…Execute" / "…CanExecute" suffix.
        /// </summary>
        private static readonly CommandBinding PriorityInversionenabledCmdBinding = new CommandBinding(RoutedCommands.PriorityInversionEnabledCmd, SetPriorityInversionEnabledCmdExecute, SetPriorityInversionEnabledCmdCanExecute);

        public static readonly RoutedUICommand ProcessIntMSpacePoolMinSizeCmd = new RoutedUICommand("Process Internal MSpace Pool minimum size", "ProcessIntMSpacePoolMinSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The handler pair follows the "Set…CmdExecute" / "Set…CmdCanExecute" naming used through
        /// RemoteDebuggerEnableCmd.
        /// </summary>
        private static readonly CommandBinding ProcessIntMSpacePoolMinSizeCmdBinding = new CommandBinding(RoutedCommands.ProcessIntMSpacePoolMinSizeCmd, SetProcessIntMSpacePoolMinSizeCmdExecute, SetProcessIntMSpacePoolMinSizeCmdCanExecute);

        public static readonly RoutedUICommand ProcessMSpacePoolExpandSizeCmd = new RoutedUICommand("Process MSpace Pool expand size", "ProcessMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding field name omits "Pool" (ProcessMSpaceExpandSizeCmdBinding), as do its
        /// handlers, although the command field includes it.
        /// </summary>
        private static readonly CommandBinding ProcessMSpaceExpandSizeCmdBinding = new CommandBinding(RoutedCommands.ProcessMSpacePoolExpandSizeCmd, SetProcessMSpaceExpandSizeCmdExecute, SetProcessMSpaceExpandSizeCmdCanExecute);

        public static readonly RoutedUICommand ProcessMSpacePoolMinSizeCmd = new RoutedUICommand("Process MSpace Pool minimum size", "ProcessMSpacePoolMinSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// Its CanExecute handler is SetExtMSpacePoolMinSizeCmdCanExecute, not a
        /// ProcessMSpacePoolMinSize-named one. Enablement of this command follows whatever that
        /// handler decides.
        /// </summary>
        private static readonly CommandBinding ProcessMSpacePoolMinSizeCmdBinding = new CommandBinding(RoutedCommands.ProcessMSpacePoolMinSizeCmd, SetProcessMSpacePoolMinSizeCmdExecute, SetExtMSpacePoolMinSizeCmdCanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceReceiveIdealProcessorCmd = new RoutedUICommand("Set the Network Interface Receive Ideal Processor", "SetNetworkInterfaceReceiveIdealProcessorCmd", typeof(RoutedCommands));
        /// <summary>
        /// Receive ideal processor and receive priority are set by two commands with their own
        /// bindings, declared one after the other.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceReceiveIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceReceiveIdealProcessorCmd, SetNetworkInterfaceReceiveIdealProcessorCmdExecute, SetNetworkInterfaceReceiveIdealProcessorCmdCanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceReceivePriorityCmd = new RoutedUICommand("Set the Network Interface Receive Queue Priority", "SetNetworkInterfaceReceivePriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceReceivePriorityCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceReceivePriorityCmd, SetNetworkInterfaceReceivePriorityCmdExecute, SetNetworkInterfaceReceivePriorityCmdCanExecute);


        public static readonly RoutedUICommand RemoteDebuggerEnableCmd = new RoutedUICommand("Enable or disable the Remote Debugger", "RemoteDebuggerEnableCmd", typeof(RoutedCommands));
        /// <summary>
        /// Enabling and disabling share one command, so SetRemoteDebuggerEnableCmdExecute must
        /// decide the direction from its input or from current state.
        /// </summary>
        private static readonly CommandBinding RemoteDebuggerEnableCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerEnableCmd, SetRemoteDebuggerEnableCmdExecute, SetRemoteDebuggerEnableCmdCanExecute);

        public static readonly RoutedUICommand RemoteDebuggerRefreshServiceCmd = new RoutedUICommand("Refresh the list of available Remote Debugger Services", "RemoteDebuggerRefreshServiceCmd", typeof(RoutedCommands));
        /// <summary>
        /// The handlers drop the "Set" prefix here: RemoteDebuggerRefreshServiceCmdExecute and
        /// RemoteDebuggerRefreshServiceCmdCanExecute.
        /// </summary>
        private static readonly CommandBinding RemoteDebuggerRefreshServiceCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerRefreshServiceCmd, RemoteDebuggerRefreshServiceCmdExecute, RemoteDebuggerRefreshServiceCmdCanExecute);

        public static readonly RoutedUICommand RemoteDebuggerTargetIPCmd = new RoutedUICommand("IP address of target machine for the Remote Debugger Service", "RemoteDebuggerTargetIPCmd", typeof(RoutedCommands));
        /// <summary>
        /// Neither the target IP nor the port is stored in the command; each arrives through its
        /// own command and handler pair.
        /// </summary>
        private static readonly CommandBinding RemoteDebuggerTargetIPCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerTargetIPCmd, RemoteDebuggerTargetIPCmdExecute, RemoteDebuggerTargetIPCmdCanExecute);

        public static readonly RoutedUICommand RemoteDebuggerTargetPortCmd = new RoutedUICommand("Port address of target machine for the Remote Debugger Service", "RemoteDebuggerTargetPortCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RemoteDebuggerTargetPortCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerTargetPortCmd, RemoteDebuggerTargetPortCmdExecute, RemoteDebuggerTargetPortCmdCanExecute);

        public static readonly RoutedUICommand RemoveIpv4ConfigurationCmd = new RoutedUICommand("Remove a Ipv4 configuration", "RemoveIpv4ConfigurationCmd", typeof(RoutedCommands));
        /// <summary>
        /// RemoveIpv4ConfigurationCmd has its own binding, separate from the add and modify
        /// commands declared above.
        /// </summary>
        private static readonly CommandBinding RemoveIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.RemoveIpv4ConfigurationCmd, RemoveIpv4ConfigurationCmdExecute, RemoveIpv4ConfigurationCmdCanExecute);

        /// <summary>
        /// A plain RoutedCommand with no display text; bound controls have to supply their own
        /// label.
        /// </summary>
        public static readonly RoutedCommand RestartNalCmd = new RoutedCommand("RestartNalCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RestartNalCmdBinding = new CommandBinding(RoutedCommands.RestartNalCmd, RestartNalCmdExecute, RestartNalCmdCanExecute);

        public static readonly RoutedUICommand RdtEnableCmd = new RoutedUICommand("Enable RDT Teleprinter trace", "RdtEnableCmd", typeof(RoutedCommands));
        /// <summary>
        /// The same method name is passed as both the Executed and the CanExecute handler. C#
        /// picks, by overload resolution, the RdtEnableCommandCmdBinding overload that matches each
        /// delegate type, so two overloads with different event-args parameters are needed for this
        /// to compile.
        /// </summary>
        private static readonly CommandBinding RdtEnableCmd_Binding = new CommandBinding(RoutedCommands.RdtEnableCmd, RdtEnableCommandCmdBinding, RdtEnableCommandCmdBinding);

        public static readonly RoutedUICommand SearchPathCmd = new RoutedUICommand("Add a search path to the process working path", "SearchPathCmd", typeof(RoutedCommands));
        /// <summary>
        /// As with RdtEnableCmd, one overloaded method group, SearchPathCmdBinding, supplies both
        /// handlers, and the delegate types decide which overload fills each role.
        /// </summary>
        private static readonly CommandBinding SearchPathCmd_Binding = new CommandBinding(RoutedCommands.SearchPathCmd, SearchPathCmdBinding, SearchPathCmdBinding);

        public static readonly RoutedUICommand ServerAutoCloseCmd = new RoutedUICommand("Rtx64 server should close automatically when the service is stopped", "ServerAutoCloseCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Server… commands from here to ServerUsePerProcessConsolesCmd all use the single
        /// overloaded-name pattern for their two handlers.
        /// </summary>
        private static readonly CommandBinding ServerAutoCloseCmd_Binding = new CommandBinding(RoutedCommands.ServerAutoCloseCmd, ServerAutoCloseCmdBinding, ServerAutoCloseCmdBinding);

        public static readonly RoutedUICommand ServerDisplayBufferSizeCmd = new RoutedUICommand("Rtx64 server should use at most this many rows in the message host console", "ServerDisplayBufferSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Text speaks of rows in the message host console; the command carries no number, so
        /// the row count reaches the handler by other means.
        /// </summary>
        private static readonly CommandBinding ServerDisplayBufferSizeCmd_Binding = new CommandBinding(RoutedCommands.ServerDisplayBufferSizeCmd, ServerDisplayBufferSizeCmdBinding, ServerDisplayBufferSizeCmdBinding);

        public static readonly RoutedUICommand ServerDisplayConsoleCmd = new RoutedUICommand("Display Console", "ServerDisplayConsoleCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerDisplayConsoleCmd_Binding = new CommandBinding(RoutedCommands.ServerDisplayConsoleCmd, ServerDisplayConsoleCmdBinding, ServerDisplayConsoleCmdBinding);

        public static readonly RoutedUICommand ServerLogFolderCmd = new RoutedUICommand("Rtx64 Server should write to this log folder", "ServerLogFolderCmd", typeof(RoutedCommands));
        /// <summary>
        /// Log folder and log folder maximum size are separate commands with separate overloaded
        /// handler names.
        /// </summary>
        private static readonly CommandBinding ServerLogFolderCmd_Binding = new CommandBinding(RoutedCommands.ServerLogFolderCmd, ServerLogFolderCmdBinding, ServerLogFolderCmdBinding);

        public static readonly RoutedUICommand ServerLogFolderMaxSizeCmd = new RoutedUICommand("Rtx64 server should keep at most this many logs bytes in the log folder", "ServerLogFolderMaxSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerLogFolderMaxSizeCmd_Binding = new CommandBinding(RoutedCommands.ServerLogFolderMaxSizeCmd, ServerLogFolderMaxSizeCmdBinding, ServerLogFolderMaxSizeCmdBinding);

        public static readonly RoutedUICommand ServerLogOutputCmd = new RoutedUICommand("Rtx64 server should write log output to", "ServerLogOutputCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Text ends with "to" and no object, so a menu that shows it as a header will display
        /// the unfinished phrase.
        /// </summary>
        private static readonly CommandBinding ServerLogOutputCmd_Binding = new CommandBinding(RoutedCommands.ServerLogOutputCmd, ServerLogOutputCmdBinding, ServerLogOutputCmdBinding);

        public static readonly RoutedUICommand ServerStartMinimizedCmd = new RoutedUICommand("Rtx64 server should start minimized", "ServerStartMinimizedCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerStartMinimizedCmd_Binding = new CommandBinding(RoutedCommands.ServerStartMinimizedCmd, ServerStartMinimizedCmdBinding, ServerStartMinimizedCmdBinding);

        public static readonly RoutedUICommand ServerTCPPortCmd = new RoutedUICommand("Rtx64 server should listen on this TCP port", "ServerTCPPortCmd", typeof(RoutedCommands));
        /// <summary>
        /// The TCP port value comes from outside the command, through the parameter or handler
        /// state.
        /// </summary>
        private static readonly CommandBinding ServerTCPPortCmd_Binding = new CommandBinding(RoutedCommands.ServerTCPPortCmd, ServerTCPPortCmdBinding, ServerTCPPortCmdBinding);

        public static readonly RoutedUICommand ServerUsePerProcessConsolesCmd = new RoutedUICommand("Rtx64 server should use allocate a new console for each process", "ServerUsePerProcessConsolesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerUsePerProcessConsolesCmd_Binding = new CommandBinding(RoutedCommands.ServerUsePerProcessConsolesCmd, ServerUsePerProcessConsolesCmdBinding, ServerUsePerProcessConsolesCmdBinding);

        public static readonly RoutedUICommand SetNetworkInterfaceDeviceinstanceIdCmd = new RoutedUICommand("Set the Network Interface Device instance Id", "SetNetworkInterfaceDeviceinstanceIdCmd", typeof(RoutedCommands));
        /// <summary>
        /// Device instance id and friendly name follow the same single-name handler pattern.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceDeviceinstanceIdCmd_Binding = new CommandBinding(RoutedCommands.SetNetworkInterfaceDeviceinstanceIdCmd, SetNetworkInterfaceDeviceinstanceIdCmdBinding, SetNetworkInterfaceDeviceinstanceIdCmdBinding);

        public static readonly RoutedUICommand SetNetworkInterfaceFriendlyNameCmd = new RoutedUICommand("Set the Network Interface Friendly Name", "SetNetworkInterfaceFriendlyNameCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceFriendlyNameCmd_Binding = new CommandBinding(RoutedCommands.SetNetworkInterfaceFriendlyNameCmd, SetNetworkInterfaceFriendlyNameCmdBinding, SetNetworkInterfaceFriendlyNameCmdBinding);

        public static readonly RoutedUICommand RequestLocalMemoryCmd = new RoutedUICommand("Request Local Memory Cmd", "RequestLocalMemoryCmd", typeof(RoutedCommands));
        /// <summary>
        /// RequestLocalMemoryCmdBinding is overloaded to serve as both the Executed and the
        /// CanExecute handler.
        /// </summary>
        private static readonly CommandBinding RequestLocalMemoryCmd_Binding = new CommandBinding(RoutedCommands.RequestLocalMemoryCmd, RequestLocalMemoryCmdBinding, RequestLocalMemoryCmdBinding);

        /// <summary>
        /// Because this is a verbatim string, the backslashes are literal. The path starts at
        /// SYSTEM with no hive prefix, so it is relative to whichever registry hive the caller
        /// opens. The trailing backslash lets a subkey or value name be appended directly.
        /// </summary>
        public static readonly string RTX64CurrentControlSetRegPath = @"SYSTEM\CurrentControlSet\Control\RennoLix\RTX64\";

        /// <summary>
        /// This field and the next keep registry value-name strings in one place, so that every
        /// reader and writer uses the same spelling. They are static readonly rather than const, so
        /// other assemblies read them at run time instead of baking in a copy.
        /// </summary>
        public static readonly string NonPagedPoolAvailableName = "NonPagedPoolAvailablePercent";

        public static readonly string NonPagedPoolPercentUsedByWindowsName = "NonPagedPoolPercentUsedByWindows";

        public static readonly RoutedCommand ResetPageDefaultsCmd = new RoutedCommand("ResetPageDefaultsCmd", typeof(RoutedCommands));
        /// <summary>
        /// These lambdas forward sender and event args unchanged to ResetPageDefaultsCmdBinding and
        /// ResetPageDefaultsCmdCanExecute. Their effect is the same as passing the methods
        /// directly, with the call resolved inside each lambda body.
        /// </summary>
        private static readonly CommandBinding ResetPageDefaultsCmd_Binding = new CommandBinding(RoutedCommands.ResetPageDefaultsCmd, (s, e) => ResetPageDefaultsCmdBinding(s, e), (s, e) => ResetPageDefaultsCmdCanExecute(s, e));

        public static readonly RoutedUICommand RestartComputerCmd = new RoutedUICommand("Restart computer", "RestarComputerCmd", typeof(RoutedCommands));
        /// <summary>
        /// It follows the same lambda-forwarding form as the line above. The Name is spelled
        /// "RestarComputerCmd", so name lookups must use that exact spelling.
        /// </summary>
        private static readonly CommandBinding RestartComputerCmd_Binding = new CommandBinding(RoutedCommands.RestartComputerCmd, (s, e) => RestartComputerCmdBinding(s, e), (s, e) => RestartComputerCmdCanExecute(s, e));

        public static readonly RoutedCommand RestartStackCmd = new RoutedCommand("RestartStackCmd", typeof(RoutedCommands));
        /// <summary>
        /// Only an Executed handler is given. WPF treats a binding with an Executed handler but no
        /// CanExecute handler as enabled, so RestartStackCmd is always executable once the route
        /// reaches this binding.
        /// </summary>
        private static readonly CommandBinding RestartStackCmd_Binding = new CommandBinding(RoutedCommands.RestartStackCmd, (s, e) => RestartStackCmdBinding(s, e));

        /// <summary>
        /// This is a second private lock object, separate from StackLock. Code holding one does not
        /// block code holding the other. Taking both in different orders on different threads can
        /// deadlock, so any nesting has to keep a single order.
        /// </summary>
        private static readonly object ProgLock = new object();

        public static readonly RoutedCommand RestartSubsystemCmd = new RoutedCommand("RestartSubsystemCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding is built with only the command. Until Executed or CanExecute handlers are
        /// attached to this instance, it neither enables nor runs anything, and WPF keeps routing
        /// the command past it to other bindings.
        /// </summary>
        private static readonly CommandBinding RestartSubsystemCmdBinding = new CommandBinding(RoutedCommands.RestartSubsystemCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceGatewayCmd = new RoutedUICommand("Set the Network Interface Gateway", "SetNetworkInterfaceGatewayCmd", typeof(RoutedCommands));
        /// <summary>
        /// This is another command-only binding; the same rule applies to it and to the next
        /// several up to SetNetworkInterfaceLinkStatusPriorityCmdBinding.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceGatewayCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceGatewayCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceSpeedDuplexCmd = new RoutedUICommand("Set the Network Interface Speed Duplex", "SetNetworkInterfaceSpeedDuplexCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceSpeedDuplexCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceSpeedDuplexCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceInterruptTypeCmd = new RoutedUICommand("Set the Network Interface Interrupt Type", "SetNetworkInterfaceInterruptTypeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding field is spelled "InterrupType" without the t, while the command field is
        /// SetNetworkInterfaceInterruptTypeCmd.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceInterrupTypeCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceInterruptTypeCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceInterruptPriorityCmd = new RoutedUICommand("Set the Network Interface Interrupt Priority", "SetNetworkInterfaceInterruptPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceInterruptPriorityCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceInterruptPriorityCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceInterruptIdealProcessorCmd = new RoutedUICommand("Set the Network Interface Interrupt Ideal Processor", "SetNetworkInterfaceInterruptIdealProcessorCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding field is spelled "Interupt" with one r; the command field uses "Interrupt".
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceInteruptIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceInterruptIdealProcessorCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceIpV4AddressCmd = new RoutedUICommand("Set the Network Interface IpV4 Address", "SetNetworkInterfaceIpV4AddressCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceIpV4AddressCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceIpV4AddressCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceIpV6AddressCmd = new RoutedUICommand("Set the Network Interface IpV6 Address", "SetNetworkInterfaceIpV6AddressCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceIpV6AddressCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceIpV6AddressCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceIpv6PrefixCmd = new RoutedUICommand("Set the Network Interface Ipv6 Prefix", "SetNetworkInterfaceIpv6PrefixCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceIpv6PrefixCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceIpv6PrefixCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceLinkStatusCmd = new RoutedUICommand("Set the Network Interface Link Status", "SetNetworkInterfaceLinkStatusCmd", typeof(RoutedCommands));
        /// <summary>
        /// Link status and link status priority both use command-only bindings and get no handlers
        /// at construction.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceLinkStatusCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceLinkStatusCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceLinkStatusPriorityCmd = new RoutedUICommand("Set the Network Interface Link Status Priority", "SetNetworkInterfaceLinkStatusPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceLinkStatusPriorityCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceLinkStatusPriorityCmd);

        public static readonly RoutedUICommand SetNetworkInterfaceMtuCmd = new RoutedUICommand("Set the Network Interface Max Transmission Unit", "SetNetworkInterfaceMtuCmd", typeof(RoutedCommands));
        /// <summary>
        /// The binding is not built here but read from SetNetworkInterfaceMtuCmdBindingHandlers
        /// during static initialization. Because the field is readonly, whatever that member yields
        /// at that moment is kept for the life of the process.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceMtuCmdBinding = SetNetworkInterfaceMtuCmdBindingHandlers;

        public static readonly RoutedUICommand SetNalFilterDriverCmd = new RoutedUICommand("Change state of NalFilterDriver", "SetNalFilterDriverCmd", typeof(RoutedCommands));
        /// <summary>
        /// It follows the same pattern: the value is taken once from
        /// SetNalFilterDriverCmdBindingHandlers. This command is separate from
        /// NalFilterDriverEnableCmd, which has its own handler pair.
        /// </summary>
        private static readonly CommandBinding SetNalFilterDriverCmdBinding = SetNalFilterDriverCmdBindingHandlers;

        public static readonly RoutedUICommand SetNalInterfaceSupportTcpIpCmd = new RoutedUICommand("Change support for TCP/IP", "SetNalInterfaceSupportTcpIpCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalInterfaceSupportTcpIpCmdBinding = SetNalInterfaceSupportTcpIpCmdBindingHandlers;

        public static readonly RoutedUICommand SetNalMaximumPacketSizeCmd = new RoutedUICommand("Setting maximum packet size in network :next session/subsystem", "SetNalMaximumPacketSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Text says the maximum packet size applies to the next session or subsystem start.
        /// The binding comes from SetNalMaximumPacketSizeCmdBindingHandlers, read once at type
        /// initialization.
        /// </summary>
        private static readonly CommandBinding SetNalMaximumPacketSizeCmdBinding = SetNalMaximumPacketSizeCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfaceNetMaskCmd = new RoutedUICommand("Set the Network Interface Net Mask", "SetNetworkInterfaceNetMaskCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNetMaskCmdBinding = SetNetworkInterfaceNetMaskCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkDefaultReceiveQueueCmd = new RoutedUICommand("Set the Network Default Receive Queue", "SetNetworkDefaultReceiveQueueCmd", typeof(RoutedCommands));
        /// <summary>
        /// Each of the …BindingHandlers fields from here to StackMTUCmdBinding is captured in the
        /// same one-time way.
        /// </summary>
        private static readonly CommandBinding SetNetworkDefaultReceiveQueueCmdBinding = SetNetworkDefaultReceiveQueueCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfaceDriverCmd = new RoutedUICommand("Set the Network Interface Driver", "SetNetworkInterfaceDriverCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceDriverCmdBinding = SetNetworkInterfaceDriverCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfaceNumReceiveQueuesCmd = new RoutedUICommand("Set the Network Interface Number of Receive Queues", "SetNetworkInterfaceNumReceiveQueuesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNumReceiveQueuesCmdBinding = SetNetworkInterfaceNumReceiveQueuesCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfaceNumTransmitQueuesCmd = new RoutedUICommand("Set the Network Interface Number of Transmit Queues", "SetNetworkInterfaceNumTransmitQueuesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNumTransmitQueuesCmdBinding = SetNetworkInterfaceNumTransmitQueuesCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfaceNumReceiveBuffersCmd = new RoutedUICommand("Set the Network Interface Number of Receive Buffers", "SetNetworkInterfaceNumReceiveBuffersCmd", typeof(RoutedCommands));
        /// <summary>
        /// Receive and transmit buffer counts have separate commands and separate captured
        /// bindings.
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceNumReceiveBuffersCmdBinding = SetNetworkInterfaceNumReceiveBuffersCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfaceNumTransmitBuffersCmd = new RoutedUICommand("Set the Network Interface Number of Transmis Buffers", "SetNetworkInterfaceNumTransmitBuffersCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Text reads "Transmis Buffers"; the Name and field say "Transmit". Name lookups use
        /// "SetNetworkInterfaceNumTransmitBuffersCmd".
        /// </summary>
        private static readonly CommandBinding SetNetworkInterfaceNumTransmitBuffersCmdBinding = SetNetworkInterfaceNumTransmitBuffersCmdBindingHandlers;

        public static readonly RoutedUICommand SetNetworkInterfacePciBusLocationCmd = new RoutedUICommand("Set the Network Interface Pci Bus Location", "SetNetworkInterfacePciBusLocationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfacePciBusLocationCmdBinding = SetNetworkInterfacePciBusLocationCmdBindingHandlers;

        public static readonly RoutedUICommand StackIpReassemblyTimeoutCmd = new RoutedUICommand("Stack Ip Reassembly Time out", "StackIpReassemblyTimeoutCmd", typeof(RoutedCommands));
        /// <summary>
        /// Reassembly and fragment timeouts are two commands, each with its own captured binding.
        /// </summary>
        private static readonly CommandBinding StackIpReassemblyTimeoutCmdBinding = StackIpReassemblyTimeoutCmdBindingHandlers;

        public static readonly RoutedUICommand SetStackIdealProcessorCmd = new RoutedUICommand("Set the Stack Ideal Processor", "SetStackIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetStackIdealProcessorCmdBinding = SetStackIdealProcessorCmdBindingHandlers;

        public static readonly RoutedUICommand StackIpFragmentTimeoutCmd = new RoutedUICommand("Stack Ip Fragment Time out", "StackIpFragmentTimeoutCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackIpFragmentTimeoutCmdBinding = StackIpFragmentTimeoutCmdBindingHandlers;

        public static readonly RoutedUICommand StackMaxArpEntriesCmd = new RoutedUICommand("Stack Max ARP Entries", "StackMaxArpEntriesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMaxArpEntriesCmdBinding = StackMaxArpEntriesCmdBindingHandlers;

        public static readonly RoutedUICommand StackMaxConcurrencyCmd = new RoutedUICommand("Stack Max Concurrency", "StackMaxConcurrencyCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMaxConcurrencyCmdBinding = StackMaxConcurrencyCmdBindingHandlers;

        public static readonly RoutedUICommand StackMaxSocketsCmd = new RoutedUICommand("Stack Max Sockets", "StackMaxSocketsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMaxSocketsCmdBinding = StackMaxSocketsCmdBindingHandlers;

        public static readonly RoutedUICommand StackMemoryAllocationCmd = new RoutedUICommand("Stack Memory Allocation", "StackMemoryAllocationCmd", typeof(RoutedCommands));
        /// <summary>
        /// The memory allocation binding is also read once from its …BindingHandlers member.
        /// </summary>
        private static readonly CommandBinding StackMemoryAllocationCmdBinding = StackMemoryAllocationCmdBindingHandlers;

        public static readonly RoutedUICommand StackMTUCmd = new RoutedUICommand("Stack MTU", "StackMTUCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMTUCmdBinding = StackMTUCmdBindingHandlers;

        public static readonly RoutedUICommand SetStackPriorityCmd = new RoutedUICommand("Set the Stack Priority", "SetStackPriorityCmd", typeof(RoutedCommands));
        /// <summary>
        /// From here, the bindings are again built with an explicit Executed handler and a
        /// "…_CanExecute" handler.
        /// </summary>
        private static readonly CommandBinding SetStackPriorityCmd_Binding = new CommandBinding(RoutedCommands.SetStackPriorityCmd, SetStackPriorityCmdBinding, SetStackPriorityCmdBinding_CanExecute);

        public static readonly RoutedUICommand StackTickIntervalCmd = new RoutedUICommand("Stack Tick Interval", "StackTickIntervalCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackTickIntervalCmd_Binding = new CommandBinding(RoutedCommands.StackTickIntervalCmd, StackTickIntervalCmdBinding, StackTickIntervalCmdBinding_CanExecute);

        public static readonly RoutedUICommand SetStackTimerExecutePriorityCmd = new RoutedUICommand("Set the Stack TImer Execute Priority", "SetStackTimerExecutePriorityCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Text reads "TImer" with a capital I; only the label is affected, since routing uses
        /// the instance.
        /// </summary>
        private static readonly CommandBinding SetStackTimerExecutePriorityCmd_Binding = new CommandBinding(RoutedCommands.SetStackTimerExecutePriorityCmd, SetStackTimerExecutePriorityCmdBinding, SetStackTimerExecutePriorityCmdBinding_CanExecute);

        public static readonly RoutedUICommand SetStackTimerIdealProcessorCmd = new RoutedUICommand("Set the Stack Timer Ideal Processor", "SetStackTimerIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetStackTimerIdealProcessorCmd_Binding = new CommandBinding(RoutedCommands.SetStackTimerIdealProcessorCmd, SetStackTimerIdealProcessorCmdBinding, SetStackTimerIdealProcessorCmdBinding_CanExecute);

        public static readonly RoutedUICommand StackVerboseModeCmd = new RoutedUICommand("Stack Verbose Mode", "StackVerboseModeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackVerboseModeCmd_Binding = new CommandBinding(RoutedCommands.StackVerboseModeCmd, StackVerboseModeCmdBinding, StackVerboseModeCmdBinding_CanExecute);

        public static readonly RoutedUICommand StartNetworkwithNalCmd = new RoutedUICommand("Start Network With NAL", "StartNetworkwithNalCmd", typeof(RoutedCommands));
        /// <summary>
        /// Starting the network with the NAL and starting the NAL with the subsystem are separate
        /// commands with separate handler pairs.
        /// </summary>
        private static readonly CommandBinding StartNetworkwithNalCmd_Binding = new CommandBinding(RoutedCommands.StartNetworkwithNalCmd, StartNetworkwithNalCmdBinding, StartNetworkwithNalCmdBinding_CanExecute);

        public static readonly RoutedUICommand StartNalWithSubSystemCmd = new RoutedUICommand("StartNalWithSubSystemCmd", "StartNalWithSubSystemCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StartNalWithSubSystemCmd_Binding = new CommandBinding(RoutedCommands.StartNalWithSubSystemCmd, StartNalWithSubSystemCmdBinding, StartNalWithSubSystemCmdBinding_CanExecute);

        /// <summary>
        /// A plain RoutedCommand for both directions; whether it starts or stops is a decision left
        /// to its handlers.
        /// </summary>
        public static readonly RoutedCommand StartStopNALCmd = new RoutedCommand("StartStopNALCmd", typeof(RoutedCommands));
        /// <summary>
        /// This public worker slot stays null until assigned. A BackgroundWorker runs one job at a
        /// time: calling RunWorkerAsync while IsBusy is true throws InvalidOperationException, so a
        /// second start has to check IsBusy or wait for completion.
        /// </summary>
        public static BackgroundWorker NALworker = null;

        /// <summary>
        /// Groups three flags into one object. A BackgroundWorker passes exactly one argument
        /// through RunWorkerAsync to DoWork, so several values have to travel together in a single
        /// object like this.
        /// </summary>
        internal class NALWorkerData
        {
            public bool Starting
            { get; set; }
            public bool StartingFromSubsystem
            { get; set; }
            public bool Waitforsubsystem
            { get; set; }
            /// <summary>
            /// The three bools are positional, so swapping two arguments at a call site still
            /// compiles and silently changes meaning. The order is starting, startingFromSubsystem,
            /// waitforsubsystem.
            /// </summary>
            public NALWorkerData(bool starting, bool startingFromSubsystem, bool waitforsubsystem)
            {
                this.Starting = starting;
                this.StartingFromSubsystem = startingFromSubsystem;
                this.Waitforsubsystem = waitforsubsystem;
            }
        }
        /// <summary>
        /// The binding is declared after the nested class. Nested type declarations have no effect
        /// on the order of static field initializers, so it still sees StartStopNALCmd already set.
        /// </summary>
        private static readonly CommandBinding StartStopNALCmd_Binding = new CommandBinding(RoutedCommands.StartStopNALCmd, StartStopNALCmdBinding, StartStopNALCmdBinding_CanExecute);
        /// <summary>
        /// A private static flag that starts false and is shared by every caller in the class.
        /// </summary>
        private static bool error;
        public static readonly RoutedCommand StartStopStackCmd = new RoutedCommand("StartStopStackCmd", typeof(RoutedCommands));
        /// <summary>
        /// A second worker slot, independent of NALworker, so a stack job and a NAL job can be in
        /// progress at the same time. It has the same one-job-at-a-time rule as NALworker.
        /// </summary>
        public static BackgroundWorker Stackworker = null;

        /// <summary>
        /// This class has the same shape as NALWorkerData but is a distinct type. A handler that
        /// casts its argument to one type gets InvalidCastException if handed the other.
        /// </summary>
        internal class StackWorkerData
        {
            public bool Starting { get; set; }
            public bool StartingFromSubsystem { get; set; }
            public bool Waitforsubsystem { get; set; }
            /// <summary>
            /// The constructor takes the same argument order as NALWorkerData: starting,
            /// startingFromSubsystem, waitforsubsystem.
            /// </summary>
            public StackWorkerData(bool starting, bool startingFromSubsystem, bool waitforsubsystem)
            {
                this.Starting = starting;
                this.StartingFromSubsystem = startingFromSubsystem;
                this.Waitforsubsystem = waitforsubsystem;
            }
        }
        /// <summary>
        /// The binding is declared after StackWorkerData and after StartStopStackCmd, which is the
        /// field it reads.
        /// </summary>
        private static readonly CommandBinding StartStopStackCmd_Binding = new CommandBinding(RoutedCommands.StartStopStackCmd, StartStopStackCmdBinding, StartStopStackCmdBinding_CanExecute);

        /// <summary>
        /// These three internal static flags start false and are plain fields: no lock or volatile
        /// is applied to them in their declarations, so any cross-thread ordering depends on the
        /// code that writes them.
        /// </summary>
        internal static bool subsystemIsStarting = false;
        internal static bool nalIsStarting = false;
        internal static bool networkIsStarting = false;


        /// <summary>
        /// This holds the last observed state, not a live query. It starts as
        /// SubsystemState.STOPPED, so before any update, readers see stopped whatever the real
        /// state is.
        /// </summary>
        internal static SubsystemState LastKnownSubsystemState = SubsystemState.STOPPED;

        /// <summary>
        /// The array holds 13 executable file names, each including its ".exe" extension, and one
        /// contains spaces. The field is private but not readonly, so code in the class can replace
        /// the array, and its elements can be changed in place.
        /// </summary>
        private static string[] HiddenProcess = new string[] {  "NALShell64.exe",
                                                                "NaServer64.exe",  "RTX64LX Pcap Packet Driver.exe",
                                                                "RtxTapDriver.exe", "RtxTcpip64.exe",
                                                                "sc.exe", "VBoxNetAdpCtl.exe" ,
                                                                "VBoxNetDHCP.exe" , "VBoxService.exe" ,
                                                                "VBoxTray.exe", "vmtoolsd.exe", "wsappx.exe" ,
                                                                "WUDFHost.exe"};

        /// <summary>
        /// This internal flag starts false and keeps whatever was last written to it.
        /// </summary>
        internal static bool _rtNalIsRunning = false;
        public static readonly RoutedCommand StartSubsystemCmd = new RoutedCommand("StartSubsystemCmd", typeof(RoutedCommands));
        /// <summary>
        /// The CanExecute handler is OnSubsystemStateCanExecute rather than a StartSubsystem-named
        /// one, so the start command's enablement comes from that handler.
        /// </summary>
        private static readonly CommandBinding StartSubsystemCmd_Binding = new CommandBinding(RoutedCommands.StartSubsystemCmd, StartSubSystemCommandBinding, OnSubsystemStateCanExecute);

        public static readonly RoutedUICommand StopatFirstExceptionBehaviorCmd = new RoutedUICommand("Stop At First exception", "StopatFirstExceptionBehaviorCmd", typeof(RoutedCommands));
        /// <summary>
        /// From here on, handlers use the "On…Executed" / "On…CanExecute" naming.
        /// </summary>
        private static readonly CommandBinding StopatFirstExceptionBehaviorCmdBinding = new CommandBinding(RoutedCommands.StopatFirstExceptionBehaviorCmd, OnStopatFirstExceptionBehaviorExecuted, OnStopatFirstExceptionBehaviorCanExecute);

        public static readonly RoutedUICommand SubsystemStartupTypeCmd = new RoutedUICommand("Subsystem Startup Type", "SubsystemStartupTypeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SubsystemStartupTypeCmdBinding = new CommandBinding(RoutedCommands.SubsystemStartupTypeCmd, OnSubsystemStartupTypeExecuted, OnSubsystemStartupTypeCanExecute);

        public static readonly RoutedUICommand SystemExtMSpacePoolCommitCmd = new RoutedUICommand("System extension MSpace Pool commit", "SystemMSpaceCommitCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Name "SystemMSpaceCommitCmd" drops "ExtMSpacePool" from the field identifier
        /// SystemExtMSpacePoolCommitCmd.
        /// </summary>
        private static readonly CommandBinding SystemExtMSpacePoolCommitCmdBinding = new CommandBinding(RoutedCommands.SystemExtMSpacePoolCommitCmd, OnSystemExtMSpacePoolCommitExecuted, OnSystemExtMSpacePoolCommitCanExecute);

        public static readonly RoutedUICommand SystemExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("System extension MSpace Pool minimum size", "SystemMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Name "SystemMSpacePoolMinimumSizeCmd" likewise omits "Ext".
        /// </summary>
        private static readonly CommandBinding SystemExtMSpacePoolMinimumSizeCmdBinding = new CommandBinding(RoutedCommands.SystemExtMSpacePoolMinimumSizeCmd, OnSystemExtMSpacePoolMinimumSizeExecuted, OnSystemExtMSpacePoolMinimumSizeCanExecute);

        public static readonly RoutedUICommand SystemIntMSpacePoolMinSizeCmd = new RoutedUICommand("System Internal MSpace Pool minimum size", "SystemIntMSpacePoolMinSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemIntMSpacePoolMinSizeCmdBinding = new CommandBinding(RoutedCommands.SystemIntMSpacePoolMinSizeCmd, OnSystemIntMSpacePoolMinSizeExecuted, OnSystemIntMSpacePoolMinSizeCanExecute);

        public static readonly RoutedUICommand SystemMSpacePoolExpandableCmd = new RoutedUICommand("System MSpace can be dynamically expanded", "SystemMSpacePoolExpandableCmd", typeof(RoutedCommands));
        /// <summary>
        /// Expandable and shrinkable are separate commands; turning one on does not route through
        /// the other's handlers.
        /// </summary>
        private static readonly CommandBinding SystemMSpacePoolExpandableCmdBinding = new CommandBinding(RoutedCommands.SystemMSpacePoolExpandableCmd, OnSystemMSpacePoolExpandableExecuted, OnSystemMSpacePoolExpandableCanExecute);

        public static readonly RoutedUICommand SystemMSpacePoolShrinkableCmd = new RoutedUICommand("System MSpace can be shrinked when expanded", "SystemMSpacePoolShrinkableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemMSpacePoolShrinkableCmdBinding = new CommandBinding(RoutedCommands.SystemMSpacePoolShrinkableCmd, OnSystemMSpacePoolShrinkableExecuted, OnSystemMSpacePoolShrinkableCanExecute);

        public static readonly RoutedUICommand SystemMSpacePoolExpandSizeCmd = new RoutedUICommand("System MSpace Pool expand size", "SystemMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemMSpacePoolExpandSizeCmdBinding = new CommandBinding(RoutedCommands.SystemMSpacePoolExpandSizeCmd, OnSystemMSpacePoolExpandSizeExecuted, OnSystemMSpacePoolExpandSizeCanExecute);

        public static readonly RoutedUICommand TCPIPExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("TCPIP Ext MSpace Pool minimum size", "TCPIPMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The Name "TCPIPMSpacePoolMinimumSizeCmd" omits "Ext", while its handlers keep it.
        /// </summary>
        private static readonly CommandBinding TCPIPExtMSpacePoolMinimumSizeCmdBinding = new CommandBinding(RoutedCommands.TCPIPExtMSpacePoolMinimumSizeCmd, OnTCPIPExtMSpacePoolMinimumSizeExecuted, OnTCPIPExtMSpacePoolMinimumSizeCanExecute);

        public static readonly RoutedUICommand TCPIPMSpacesPoolExpandableCmd = new RoutedUICommand("TCPIP MSpace Pool expandable", "TCPIPMSpacePoolExpandableCmd", typeof(RoutedCommands));
        /// <summary>
        /// The field is TCPIPMSpacesPoolExpandableCmd with "Spaces", but the Name says "Space".
        /// </summary>
        private static readonly CommandBinding TCPIPMSpacesPoolExpandableCmdBinding = new CommandBinding(RoutedCommands.TCPIPMSpacesPoolExpandableCmd, OnTCPIPMSpacesPoolExpandableExecuted, OnTCPIPMSpacesPoolExpandableCanExecute);

        public static readonly RoutedUICommand TCPIPMSpacesPoolExpandSizeCmd = new RoutedUICommand("TCPIP MSpace expand size", "TCPIPMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        /// <summary>
        /// The same "Spaces" versus "Space" split between field and Name applies here.
        /// </summary>
        private static readonly CommandBinding TCPIPMSpacesPoolExpandSizeCmdBinding = new CommandBinding(RoutedCommands.TCPIPMSpacesPoolExpandSizeCmd, OnTCPIPMSpacesPoolExpandSizeExecuted, OnTCPIPMSpacesPoolExpandSizeCanExecute);

        /// <summary>
        /// The Text speaks of stopping and restarting after an exception, while the field speaks of
        /// terminating the faulting process; the handlers decide which behavior runs.
        /// </summary>
        public static readonly RoutedUICommand TerminateFaultingProcessOnExceptionCmd = new RoutedUICommand("Devices sets the number of times a Devices will stop and start after an exception is encountered and attempt to restart", "TerminateFaultingProcessOnExceptionCmd", typeof(RoutedCommands));
        private static readonly CommandBinding TerminateFaultingProcessOnExceptionCmdBinding = new CommandBinding(RoutedCommands.TerminateFaultingProcessOnExceptionCmd, OnTerminateFaultingProcessOnExceptionExecuted, OnTerminateFaultingProcessOnExceptionCanExecute);

        public static readonly RoutedUICommand ToggleMonitoringComponentCmd = new RoutedUICommand("Toggle between RTMemoLogger ( Logger ) or RtApl Trace monitoring", "ToggleMonitoringComponentCmd", typeof(RoutedCommands));
        /// <summary>
        /// A single command toggles between two monitoring components, so
        /// OnToggleMonitoringComponentExecuted must work out the current choice to know which way
        /// to switch.
        /// </summary>
        private static readonly CommandBinding ToggleMonitoringComponentCmdBinding = new CommandBinding(RoutedCommands.ToggleMonitoringComponentCmd, OnToggleMonitoringComponentExecuted, OnToggleMonitoringComponentCanExecute);

        public static readonly RoutedUICommand UseStructuredExceptionHandlingCmd = new RoutedUICommand("USE Structured Exception Handling", "UseStructuredExceptionHandlingCmd", typeof(RoutedCommands));
        private static readonly CommandBinding UseStructuredExceptionHandlingCmdBinding = new CommandBinding(RoutedCommands.UseStructuredExceptionHandlingCmd, OnUseStructuredExceptionHandlingExecuted, OnUseStructuredExceptionHandlingCanExecute);

        public static readonly RoutedUICommand WatchdogTimeOutCmd = new RoutedUICommand("Watchdog Time out", "WatchdogTimeOutCmd", typeof(RoutedCommands));
        /// <summary>
        /// WatchdogTimeOutCmd sets the timeout value; EnableWatchdogTimeOutCmd near the top turns
        /// the watchdog on or off. They are separate commands with separate bindings.
        /// </summary>
        private static readonly CommandBinding WatchdogTimeOutCmdBinding = new CommandBinding(RoutedCommands.WatchdogTimeOutCmd, OnWatchdogTimeOutExecuted, OnWatchdogTimeOutCanExecute);

        public static readonly RoutedUICommand WindowsEnergyPerformanceBiasCmd = new RoutedUICommand("Enable Windows Energy Performance Bias", "WindowsEnergyPerformanceBiasCmd", typeof(RoutedCommands));
        private static readonly CommandBinding WindowsEnergyPerformanceBiasCmdBinding = new CommandBinding(RoutedCommands.WindowsEnergyPerformanceBiasCmd, OnWindowsEnergyPerformanceBiasExecuted, OnWindowsEnergyPerformanceBiasCanExecute);

        public static readonly RoutedUICommand ZeroMemoryOnAllocationCmd = new RoutedUICommand("Zero memory when the reserved kernel memory is allocated", "ZeroMemoryOnAllocationCmd", typeof(RoutedCommands));
        /// <summary>
        /// This is the last command-and-binding pair; like the others, its binding must stay below
        /// its command so that the initializer reads a non-null ZeroMemoryOnAllocationCmd.
        /// </summary>
        private static readonly CommandBinding ZeroMemoryOnAllocationCmdBinding = new CommandBinding(RoutedCommands.ZeroMemoryOnAllocationCmd, OnZeroMemoryOnAllocationExecuted, OnZeroMemoryOnAllocationCanExecute);
        #endregion
    }
}
