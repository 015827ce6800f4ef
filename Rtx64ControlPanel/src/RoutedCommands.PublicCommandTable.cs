/*
 * Declares the control panel's WPF routed commands as public static fields, each followed by a
 * CommandBinding that ties it to a named pair of static handlers: an Executed handler run when the
 * command fires and a CanExecute handler that tells buttons and menu items whether it is
 * available. Process-wide shared state sits among them: two lock objects, an AutoResetEvent gate,
 * two BackgroundWorker instances, start-up flags, tri-state results, a loaded resource dictionary
 * and registry name strings. Static initialization creates every field before the class is first
 * used, and initializers here run in the order written. Each binding is therefore placed after the
 * command it reads, since it needs that command object to already exist. A binding takes effect
 * only once it is added to some element's or class's command bindings; WPF then routes an
 * invocation up from its target to the nearest element holding a binding for that command object.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using System.Net.Sockets;
using System.Management;
using Microsoft.VisualBasic;
using RennoLix.RTX64;
using RennoLix.RTX64.Control;
using System.Windows.Forms;





namespace Rtx64ControlPanel
{
   public static partial class RoutedCommands
   {
      /// <summary>
      /// RoutedUICommand takes the display text first, the command name second and the owner type
      /// third. No InputGestureCollection is passed, so the command starts with no key gestures.
      /// During routing the command is identified by the object reference held in this field, not
      /// by either string.
      /// </summary>
      public static RoutedUICommand AddIpv4ConfigurationCmd = new RoutedUICommand("AddIpv4Configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding reads AddIpv4ConfigurationCmd while it is being built, so the command must
      /// stay above it. With the two swapped, the binding would receive null, the CommandBinding
      /// constructor would throw ArgumentNullException, and the whole type would fail to
      /// initialize. This pair of handlers is named without the Cmd suffix.
      /// </summary>
      public static CommandBinding AddIpv4ConfigurationCmdBinding =
        new CommandBinding(AddIpv4ConfigurationCmd, new ExecutedRoutedEventHandler(AddIpv4Configuration_Executed),
        new CanExecuteRoutedEventHandler(AddIpv4Configuration_CanExecute));

      /// <summary>
      /// The display text and the name are the same string here, suffix included. A MenuItem with
      /// no Header of its own takes its header from RoutedUICommand.Text, so it would show this
      /// exact string.
      /// </summary>
      public static RoutedUICommand AddNetworkInterfaceCmd = new RoutedUICommand("AddNetworkInterfaceCmd", "AddNetworkInterfaceCmd", typeof(RoutedCommands));
      /// <summary>
      /// A single process-wide value that starts false. Any write replaces the previous result for
      /// every reader, so it reflects only the latest outcome that some code recorded.
      /// </summary>
      public static bool AddNetworkInterfaceSucceeded = false;
      /// <summary>
      /// Declaring the flag between the command and its binding does not affect initialization,
      /// because the binding reads only AddNetworkInterfaceCmd, which is already assigned above.
      /// </summary>
      public static CommandBinding AddNetworkInterfaceCmdBinding =
      new CommandBinding(AddNetworkInterfaceCmd, new ExecutedRoutedEventHandler(AddNetworkInterfaceCmd_Executed),
      new CanExecuteRoutedEventHandler(AddNetworkInterfaceCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix that the name keeps. Text is what UI can display, while the
      /// name is the identifier carried by the command object.
      /// </summary>
      public static RoutedUICommand AutoExpandProcessMSpaceCmd = new RoutedUICommand("AutoExpandProcessMSpace", "AutoExpandProcessMSpaceCmd", typeof(RoutedCommands));
      /// <summary>
      /// The CanExecute handler decides whether bound sources are enabled. WPF re-queries it
      /// whenever CommandManager raises RequerySuggested, for example after input or focus changes,
      /// or after an explicit CommandManager.InvalidateRequerySuggested call. A handler that leaves
      /// CanExecute unset reports false, because CanExecuteRoutedEventArgs starts with CanExecute
      /// false.
      /// </summary>
      public static CommandBinding AutoExpandProcessMSpaceCmdBinding =
      new CommandBinding(AutoExpandProcessMSpaceCmd, new ExecutedRoutedEventHandler(AutoExpandProcessMSpaceCmd_Executed), new CanExecuteRoutedEventHandler(AutoExpandProcessMSpaceCmd_CanExecute));

      /// <summary>
      /// Paired with the command above in naming; the two are separate objects and each needs its
      /// own binding.
      /// </summary>
      public static RoutedUICommand AutoShrinkProcessMSpaceCmd = new RoutedUICommand("AutoShrinkProcessMSpace", "AutoShrinkProcessMSpaceCmd", typeof(RoutedCommands));
      /// <summary>
      /// The explicit ExecutedRoutedEventHandler and CanExecuteRoutedEventHandler constructors wrap
      /// static methods. In a static class no instance exists, so every handler named in these
      /// bindings has to be static.
      /// </summary>
      public static CommandBinding AutoShrinkProcessMSpaceCmdBinding =
      new CommandBinding(AutoShrinkProcessMSpaceCmd, new ExecutedRoutedEventHandler(AutoShrinkProcessMSpaceCmd_Executed), new CanExecuteRoutedEventHandler(AutoShrinkProcessMSpaceCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand CatPriorityCmd = new RoutedUICommand("CatPriorityCmd", "CatPriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// If no element on the route from the target upward holds this binding, the CanExecute query
      /// comes back false and any source bound to the command stays disabled.
      /// </summary>
      public static CommandBinding CatPriorityCmdBinding =
      new CommandBinding(CatPriorityCmd, new ExecutedRoutedEventHandler(CatPriorityCmd_Executed), new CanExecuteRoutedEventHandler(CatPriorityCmd_CanExecute));

      /// <summary>
      /// Owner type and name go into the command so that tooling and diagnostics can tell it apart
      /// from commands of other classes that use the same name string.
      /// </summary>
      public static RoutedUICommand LaunchRemoteDebugConfigUtilityCmd = new RoutedUICommand("LaunchRemoteDebugConfigUtility", "LaunchRemoteDebugConfigUtilityCmd", typeof(RoutedCommands));
      /// <summary>
      /// The Executed handler receives ExecutedRoutedEventArgs, whose Parameter carries the
      /// CommandParameter set on the invoking source, or null when the source set none.
      /// </summary>
      public static CommandBinding LaunchRemoteDebugConfigUtilityCmdBinding =
      new CommandBinding(LaunchRemoteDebugConfigUtilityCmd, new ExecutedRoutedEventHandler(LaunchRemoteDebugConfigUtilityCmd_Executed),
      new CanExecuteRoutedEventHandler(LaunchRemoteDebugConfigUtilityCmd_CanExecute));

      /// <summary>
      /// Declared as public and non-readonly, like every command here. Reassigning the field later
      /// would not update the binding below, which keeps the object it captured at initialization.
      /// </summary>
      public static RoutedUICommand DefaultTimeQuantumCmd = new RoutedUICommand("DefaultTimeQuantum", "DefaultTimeQuantumCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding holds the command, the Executed handler and the CanExecute handler together.
      /// Removing it from a collection disables routing for the command at that element.
      /// </summary>
      public static CommandBinding DefaultTimeQuantumCmdBinding =
      new CommandBinding(DefaultTimeQuantumCmd, new ExecutedRoutedEventHandler(DefaultTimeQuantumCmd_Executed),
      new CanExecuteRoutedEventHandler(DefaultTimeQuantumCmd_CanExecute));

      /// <summary>
      /// The text equals the name. Other commands that act on network interfaces use distinct text
      /// strings or share one.
      /// </summary>
      public static RoutedUICommand DeleteNetworkInterfaceCmd = new RoutedUICommand("DeleteNetworkInterfaceCmd", "DeleteNetworkInterfaceCmd", typeof(RoutedCommands));
      /// <summary>
      /// This is one of several bindings dealing with network interfaces. Each routes
      /// independently, because routing matches on the command object.
      /// </summary>
      public static CommandBinding DeleteNetworkInterfaceCmdBinding =
      new CommandBinding(DeleteNetworkInterfaceCmd, new ExecutedRoutedEventHandler(DeleteNetworkInterfaceCmd_Executed),
      new CanExecuteRoutedEventHandler(DeleteNetworkInterfaceCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand DisplayErrorMessageCmd = new RoutedUICommand("DisplayErrorMessageCmd", "DisplayErrorMessageCmd", typeof(RoutedCommands));
      /// <summary>
      /// This binding has its own CanExecute handler, so the command's availability is decided
      /// separately from every other command's.
      /// </summary>
      public static CommandBinding DisplayErrorMessageCmdBinding =
      new CommandBinding(DisplayErrorMessageCmd, new ExecutedRoutedEventHandler(DisplayErrorMessageCmd_Executed),
      new CanExecuteRoutedEventHandler(DisplayErrorMessageCmd_CanExecute));

      /// <summary>
      /// Text without the suffix, name with it; the same pattern as most commands in this class.
      /// </summary>
      public static RoutedUICommand EnableSpeedStepCmd = new RoutedUICommand("EnableSpeedStep", "EnableSpeedStepCmd", typeof(RoutedCommands));
      /// <summary>
      /// Once added to an element's CommandBindings, this binding handles EnableSpeedStepCmd for
      /// that element and for any descendants the command is routed up from.
      /// </summary>
      public static CommandBinding EnableSpeedStepCmdBinding =
      new CommandBinding(EnableSpeedStepCmd, new ExecutedRoutedEventHandler(EnableSpeedStepCmd_Executed),
      new CanExecuteRoutedEventHandler(EnableSpeedStepCmd_CanExecute));

      /// <summary>
      /// The command field carries the Cmd suffix, but its binding field below does not.
      /// </summary>
      public static RoutedUICommand EnableWatchdogTimeOutCmd = new RoutedUICommand("EnableWatchdogTimeOut", "EnableWatchdogTimeOutCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field is named EnableWatchdogTimeOutBinding. Code that registers bindings must
      /// use that exact identifier, because C# names are matched exactly.
      /// </summary>
      public static CommandBinding EnableWatchdogTimeOutBinding =
      new CommandBinding(EnableWatchdogTimeOutCmd, new ExecutedRoutedEventHandler(EnableWatchdogTimeOutCmd_Executed),
      new CanExecuteRoutedEventHandler(EnableWatchdogTimeOutCmd_CanExecute));

      /// <summary>
      /// The text and the name differ only by the Cmd suffix.
      /// </summary>
      public static RoutedUICommand FreeStackOnTerminateThreadCmd = new RoutedUICommand("FreeStackOnTerminateThread", "FreeStackOnTerminateThreadCmd", typeof(RoutedCommands));
      /// <summary>
      /// Handler names follow the command field name with _Executed and _CanExecute appended.
      /// </summary>
      public static CommandBinding FreeStackOnTerminateThreadCmdBinding =
      new CommandBinding(FreeStackOnTerminateThreadCmd, new ExecutedRoutedEventHandler(FreeStackOnTerminateThreadCmd_Executed),
      new CanExecuteRoutedEventHandler(FreeStackOnTerminateThreadCmd_CanExecute));

      /// <summary>
      /// A command for a single setting. Its handlers, not the command object, hold all of its
      /// behavior.
      /// </summary>
      public static RoutedUICommand HalTimerPeriodCmd = new RoutedUICommand("HalTimerPeriod", "HalTimerPeriodCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding is written on one line but is built the same way as the multi-line bindings.
      /// </summary>
      public static CommandBinding HalTimerPeriodCmdBinding =
      new CommandBinding(HalTimerPeriodCmd, new ExecutedRoutedEventHandler(HalTimerPeriodCmd_Executed), new CanExecuteRoutedEventHandler(HalTimerPeriodCmd_CanExecute));

      /// <summary>
      /// Creates the command object that sources such as Button.Command refer to.
      /// </summary>
      public static RoutedUICommand LaunchActivationUtilityCmd = new RoutedUICommand("LaunchActivationUtility", "LaunchActivationUtilityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Sources bound to LaunchActivationUtilityCmd are enabled only when the CanExecute handler
      /// named here reports true for the current target.
      /// </summary>
      public static CommandBinding LaunchActivationUtilityCmdBinding =
      new CommandBinding(LaunchActivationUtilityCmd, new ExecutedRoutedEventHandler(LaunchActivationUtilityCmd_Executed),
      new CanExecuteRoutedEventHandler(LaunchActivationUtilityCmd_CanExecute));

      /// <summary>
      /// The event is created signaled, so the first WaitOne returns at once and, because it
      /// auto-resets, leaves the event unsignaled. Each later WaitOne blocks until some code calls
      /// Set. Each Set either releases exactly one waiting thread or, with none waiting, lets the
      /// next WaitOne pass once. Example: Set twice with nobody waiting still lets only one later
      /// WaitOne through.
      /// </summary>
      public static System.Threading.AutoResetEvent AllowClose = new System.Threading.AutoResetEvent(true);
      /// <summary>
      /// Setting Source loads the XAML at the pack-relative URI during type initialization, on
      /// whichever thread first touches RoutedCommands. If that load throws, the class cannot
      /// initialize, and every later access to any of its members fails with
      /// TypeInitializationException. Because of that, no command here can be used unless this
      /// dictionary loads.
      /// </summary>
      public static ResourceDictionary ControlPanelResourceDict = new ResourceDictionary()
      { Source = new Uri("/Rtx64ControlPanel;component/Rtx64ControlPanelResourceDictionary.xaml", UriKind.RelativeOrAbsolute) };

      /// <summary>
      /// An object used only as a monitor for lock statements. Being public and static, every lock
      /// on it anywhere in the process excludes every other, whatever class takes it.
      /// </summary>
      public static object StackLock = new object();

      /// <summary>
      /// The text drops the Cmd suffix that the name keeps.
      /// </summary>
      public static RoutedUICommand LaunchControlPanelCmd = new RoutedUICommand("LaunchControlPanel", "LaunchControlPanelCmd", typeof(RoutedCommands));
      /// <summary>
      /// This binding, like the others, is inert until some code adds it to a CommandBindings
      /// collection.
      /// </summary>
      public static CommandBinding LaunchControlPanelCmdBinding =
      new CommandBinding(LaunchControlPanelCmd, new ExecutedRoutedEventHandler(LaunchControlPanelCmd_Executed), new CanExecuteRoutedEventHandler(LaunchControlPanelCmd_CanExecute));

      /// <summary>
      /// The text equals the name, suffix included.
      /// </summary>
      public static RoutedUICommand LaunchRelativeShellCmd = new RoutedUICommand("LaunchRelativeShellCmd", "LaunchRelativeShellCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field is named LaunchRelativeCmdBinding, without "Shell", although the command
      /// and its handlers carry "Shell" in their names.
      /// </summary>
      public static CommandBinding LaunchRelativeCmdBinding =
      new CommandBinding(LaunchRelativeShellCmd, new ExecutedRoutedEventHandler(LaunchRelativeShellCmd_Executed),
      new CanExecuteRoutedEventHandler(LaunchRelativeShellCmd_CanExecute));

      /// <summary>
      /// Command objects are independent of the programs they may relate to. The command only
      /// raises routed events, and what happens next is up to its handlers.
      /// </summary>
      public static RoutedUICommand LaunchRtx64AnalyzerCmd = new RoutedUICommand("LaunchRtx64Analyzer", "LaunchRtx64AnalyzerCmd", typeof(RoutedCommands));
      /// <summary>
      /// The Executed handler runs on the UI thread that raised the routed event. Any long work
      /// inside it blocks input until it returns.
      /// </summary>
      public static CommandBinding LaunchRtx64AnalyzerCmdBinding =
      new CommandBinding(LaunchRtx64AnalyzerCmd, new ExecutedRoutedEventHandler(LaunchRtx64AnalyzerCmd_Executed),
      new CanExecuteRoutedEventHandler(LaunchRtx64AnalyzerCmd_CanExecute));

      /// <summary>
      /// The display text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand LaunchRtx64MonitorCmd = new RoutedUICommand("LaunchRtx64Monitor", "LaunchRtx64MonitorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for LaunchRtx64MonitorCmd. Its CanExecute result is recomputed on each requery,
      /// not cached.
      /// </summary>
      public static CommandBinding LaunchRtx64MonitorCmdBinding =
      new CommandBinding(LaunchRtx64MonitorCmd, new ExecutedRoutedEventHandler(LaunchRtx64MonitorCmd_Executed),
      new CanExecuteRoutedEventHandler(LaunchRtx64MonitorCmd_CanExecute));

      /// <summary>
      /// The display text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand LaunchRtx64TaskManagerCmd = new RoutedUICommand("LaunchRtx64TaskManager", "LaunchRtx64TaskManagerCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for LaunchRtx64TaskManagerCmd, with the usual _Executed and _CanExecute handler
      /// pair.
      /// </summary>
      public static CommandBinding LaunchRtx64TaskManagerCmdBinding =
      new CommandBinding(LaunchRtx64TaskManagerCmd, new ExecutedRoutedEventHandler(LaunchRtx64TaskManagerCmd_Executed),
      new CanExecuteRoutedEventHandler(LaunchRtx64TaskManagerCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand LaunchShellCmd = new RoutedUICommand("LaunchShellCmd", "LaunchShellCmd", typeof(RoutedCommands));
      /// <summary>
      /// Routes LaunchShellCmd. It is separate from LaunchRelativeShellCmd; each has its own
      /// binding and handlers.
      /// </summary>
      public static CommandBinding LaunchShellCmdBinding =
      new CommandBinding(LaunchShellCmd, new ExecutedRoutedEventHandler(LaunchShellCmd_Executed), new CanExecuteRoutedEventHandler(LaunchShellCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same long string, suffix included.
      /// </summary>
      public static RoutedUICommand NetworkInterfaceLinkStatusIdealProcessorCmd = new RoutedUICommand("NetworkInterfaceLinkStatusIdealProcessorCmd", "NetworkInterfaceLinkStatusIdealProcessorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NetworkInterfaceLinkStatusIdealProcessorCmd, kept on one long line.
      /// </summary>
      public static CommandBinding NetworkInterfaceLinkStatusIdealProcessorCmdBinding =
      new CommandBinding(NetworkInterfaceLinkStatusIdealProcessorCmd, new ExecutedRoutedEventHandler(NetworkInterfaceLinkStatusIdealProcessorCmd_Executed), new CanExecuteRoutedEventHandler(NetworkInterfaceLinkStatusIdealProcessorCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand MbaPriorityCmd = new RoutedUICommand("MbaPriorityCmd", "MbaPriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MbaPriorityCmd. Its handler names carry the full command field name.
      /// </summary>
      public static CommandBinding MbaPriorityCmdBinding =
      new CommandBinding(MbaPriorityCmd, new ExecutedRoutedEventHandler(MbaPriorityCmd_Executed), new CanExecuteRoutedEventHandler(MbaPriorityCmd_CanExecute));

      /// <summary>
      /// The text drops the suffix, while the handlers below are named without Cmd:
      /// ModifyIpv4Configuration_Executed and ModifyIpv4Configuration_CanExecute.
      /// </summary>
      public static RoutedUICommand ModifyIpv4ConfigurationCmd = new RoutedUICommand("ModifyIpv4Configuration", "ModifyIpv4ConfigurationCmd", typeof(RoutedCommands));
      /// <summary>
      /// This is the only binding in this group not followed by a blank line. The layout has no
      /// effect on initialization order.
      /// </summary>
      public static CommandBinding ModifyIpv4ConfigurationCmdBinding =
      new CommandBinding(ModifyIpv4ConfigurationCmd, new ExecutedRoutedEventHandler(ModifyIpv4Configuration_Executed),
      new CanExecuteRoutedEventHandler(ModifyIpv4Configuration_CanExecute));
      /// <summary>
      /// This starts the group of settings named with a Monitor prefix. Each has its own command
      /// object and binding.
      /// </summary>
      public static RoutedUICommand MonitorAutoRotateLogFilesCmd = new RoutedUICommand("MonitorAutoRotateLogFiles", "MonitorAutoRotateLogFilesCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorAutoRotateLogFilesCmd.
      /// </summary>
      public static CommandBinding MonitorAutoRotateLogFilesCmdBinding =
      new CommandBinding(MonitorAutoRotateLogFilesCmd, new ExecutedRoutedEventHandler(MonitorAutoRotateLogFilesCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorAutoRotateLogFilesCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorAutoStartCmd = new RoutedUICommand("MonitorAutoStart", "MonitorAutoStartCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorAutoStartCmd, written on one line.
      /// </summary>
      public static CommandBinding MonitorAutoStartCmdBinding =
      new CommandBinding(MonitorAutoStartCmd, new ExecutedRoutedEventHandler(MonitorAutoStartCmd_Executed), new CanExecuteRoutedEventHandler(MonitorAutoStartCmd_CanExecute));

      /// <summary>
      /// Separate from MonitorEnableAllEventsCmd and MonitorEnableEventCmd. The three are distinct
      /// objects with distinct handlers.
      /// </summary>
      public static RoutedUICommand MonitorEnablePresetEventsCmd = new RoutedUICommand("MonitorEnablePresetEvents", "MonitorEnablePresetEventsCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorEnablePresetEventsCmd.
      /// </summary>
      public static CommandBinding MonitorEnablePresetEventsCmdBinding =
      new CommandBinding(MonitorEnablePresetEventsCmd, new ExecutedRoutedEventHandler(MonitorEnablePresetEventsCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorEnablePresetEventsCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorEnableAllEventsCmd = new RoutedUICommand("MonitorEnableAllEvents", "MonitorEnableAllEventsCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorEnableAllEventsCmd.
      /// </summary>
      public static CommandBinding MonitorEnableAllEventsCmdBinding =
      new CommandBinding(MonitorEnableAllEventsCmd, new ExecutedRoutedEventHandler(MonitorEnableAllEventsCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorEnableAllEventsCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorEnableCmd = new RoutedUICommand("MonitorEnable", "MonitorEnableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorEnableCmd. Its CanExecute handler decides availability independently of
      /// the per-event commands.
      /// </summary>
      public static CommandBinding MonitorEnableCmdBinding =
      new CommandBinding(MonitorEnableCmd, new ExecutedRoutedEventHandler(MonitorEnableCmd_Executed), new CanExecuteRoutedEventHandler(MonitorEnableCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorEnableEventCmd = new RoutedUICommand("MonitorEnableEvent", "MonitorEnableEventCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorEnableEventCmd. A source can pass which event is meant through
      /// CommandParameter, which arrives as the Parameter of the handler arguments.
      /// </summary>
      public static CommandBinding MonitorEnableEventCmdBinding =
      new CommandBinding(MonitorEnableEventCmd, new ExecutedRoutedEventHandler(MonitorEnableEventCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorEnableEventCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorLogFolderCmd = new RoutedUICommand("MonitorLogFolder", "MonitorLogFolderCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorLogFolderCmd.
      /// </summary>
      public static CommandBinding MonitorLogFolderCmdBinding =
      new CommandBinding(MonitorLogFolderCmd, new ExecutedRoutedEventHandler(MonitorLogFolderCmd_Executed), new CanExecuteRoutedEventHandler(MonitorLogFolderCmd_CanExecute));

      /// <summary>
      /// Separate from MonitorLogSizeMaxCmd, which follows.
      /// </summary>
      public static RoutedUICommand MonitorLogFolderSizeMaxCmd = new RoutedUICommand("MonitorLogFolderSizeMax", "MonitorLogFolderSizeMaxCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorLogFolderSizeMaxCmd.
      /// </summary>
      public static CommandBinding MonitorLogFolderSizeMaxCmdBinding =
      new CommandBinding(MonitorLogFolderSizeMaxCmd, new ExecutedRoutedEventHandler(MonitorLogFolderSizeMaxCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorLogFolderSizeMaxCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorLogSizeMaxCmd = new RoutedUICommand("MonitorLogSizeMax", "MonitorLogSizeMaxCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorLogSizeMaxCmd.
      /// </summary>
      public static CommandBinding MonitorLogSizeMaxCmdBinding =
      new CommandBinding(MonitorLogSizeMaxCmd, new ExecutedRoutedEventHandler(MonitorLogSizeMaxCmd_Executed), new CanExecuteRoutedEventHandler(MonitorLogSizeMaxCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorMaxNumberOfEventsCmd = new RoutedUICommand("MonitorMaxNumberOfEvents", "MonitorMaxNumberOfEventsCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorMaxNumberOfEventsCmd.
      /// </summary>
      public static CommandBinding MonitorMaxNumberOfEventsCmdBinding =
      new CommandBinding(MonitorMaxNumberOfEventsCmd, new ExecutedRoutedEventHandler(MonitorMaxNumberOfEventsCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorMaxNumberOfEventsCmd_CanExecute));

      /// <summary>
      /// The field is spelled MonitorMtbSizeCmd, while its text and name strings use capital MTB.
      /// The strings do not have to match the identifier.
      /// </summary>
      public static RoutedUICommand MonitorMtbSizeCmd = new RoutedUICommand("MonitorMTBSize", "MonitorMTBSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// The handlers use the field's spelling, MonitorMtbSizeCmd_Executed and
      /// MonitorMtbSizeCmd_CanExecute.
      /// </summary>
      public static CommandBinding MonitorMtbSizeCmdBinding =
      new CommandBinding(MonitorMtbSizeCmd, new ExecutedRoutedEventHandler(MonitorMtbSizeCmd_Executed), new CanExecuteRoutedEventHandler(MonitorMtbSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand MonitorNumberOfPreTriggerEventsCmd = new RoutedUICommand("MonitorNumberOfPreTriggerEvents", "MonitorNumberOfPreTriggerEventsCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for MonitorNumberOfPreTriggerEventsCmd.
      /// </summary>
      public static CommandBinding MonitorNumberOfPreTriggerEventsCmdBinding =
      new CommandBinding(MonitorNumberOfPreTriggerEventsCmd, new ExecutedRoutedEventHandler(MonitorNumberOfPreTriggerEventsCmd_Executed),
      new CanExecuteRoutedEventHandler(MonitorNumberOfPreTriggerEventsCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand NALExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("NALExtMSpacePoolMinimumSize", "NALExtMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NALExtMSpacePoolMinimumSizeCmd.
      /// </summary>
      public static CommandBinding NALExtMSpacePoolMinimumSizeCmdBinding =
      new CommandBinding(NALExtMSpacePoolMinimumSizeCmd, new ExecutedRoutedEventHandler(NALExtMSpacePoolMinimumSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(NALExtMSpacePoolMinimumSizeCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand NalFilterDriverEnableCmd = new RoutedUICommand("NalFilterDriverEnableCmd", "NalFilterDriverEnableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NalFilterDriverEnableCmd. It is distinct from SetNalFilterDriverCmd, declared
      /// further down.
      /// </summary>
      public static CommandBinding NalFilterDriverEnableCmdBinding =
      new CommandBinding(NalFilterDriverEnableCmd, new ExecutedRoutedEventHandler(NalFilterDriverEnableCmd_Executed),
      new CanExecuteRoutedEventHandler(NalFilterDriverEnableCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SetNalInterfaceEnableCmd = new RoutedUICommand("SetNalInterfaceEnableCmd", "SetNalInterfaceEnableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNalInterfaceEnableCmd.
      /// </summary>
      public static CommandBinding SetNalInterfaceEnableCmdBinding =
      new CommandBinding(SetNalInterfaceEnableCmd, new ExecutedRoutedEventHandler(SetNalInterfaceEnableCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNalInterfaceEnableCmd_CanExecute));


      /// <summary>
      /// The text and the name are the same string. It is a separate command from
      /// ModifyIpv4ConfigurationCmd, so each can be enabled on its own.
      /// </summary>
      public static RoutedUICommand NalModifyIpv4ConfigurationCmd = new RoutedUICommand("NalModifyIpv4ConfigurationCmd", "NalModifyIpv4ConfigurationCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NalModifyIpv4ConfigurationCmd.
      /// </summary>
      public static CommandBinding NalModifyIpv4ConfigurationCmdBinding =
      new CommandBinding(NalModifyIpv4ConfigurationCmd, new ExecutedRoutedEventHandler(NalModifyIpv4ConfigurationCmd_Executed),
      new CanExecuteRoutedEventHandler(NalModifyIpv4ConfigurationCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand NALMSpacePoolExpandSizeCmd = new RoutedUICommand("NALMSpacePoolExpandSize", "NALMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NALMSpacePoolExpandSizeCmd.
      /// </summary>
      public static CommandBinding NALMSpacePoolExpandSizeCmdBinding =
      new CommandBinding(NALMSpacePoolExpandSizeCmd, new ExecutedRoutedEventHandler(NALMSpacePoolExpandSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(NALMSpacePoolExpandSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand NALMSpacesPoolExpandableCmd = new RoutedUICommand("NALMSpacesPoolExpandable", "NALMSpacesPoolExpandableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NALMSpacesPoolExpandableCmd.
      /// </summary>
      public static CommandBinding NALMSpacesPoolExpandableCmdBinding =
      new CommandBinding(NALMSpacesPoolExpandableCmd, new ExecutedRoutedEventHandler(NALMSpacesPoolExpandableCmd_Executed),
      new CanExecuteRoutedEventHandler(NALMSpacesPoolExpandableCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SetNalIdealProcessorCmd = new RoutedUICommand("SetNalIdealProcessorCmd", "SetNalIdealProcessorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNalIdealProcessorCmd.
      /// </summary>
      public static CommandBinding SetNalIdealProcessorCmdBinding =
      new CommandBinding(SetNalIdealProcessorCmd, new ExecutedRoutedEventHandler(SetNalIdealProcessorCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNalIdealProcessorCmd_CanExecute));

      /// <summary>
      /// The text, SetTransmitCompleteIdealProcessor, is not derived from the field name. UI
      /// showing Text sees that string, not the identifier.
      /// </summary>
      public static RoutedUICommand NalSetTransmitCompleteIdealProcCmd = new RoutedUICommand("SetTransmitCompleteIdealProcessor", "NalSetTransmitCompleteIdealProcCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NalSetTransmitCompleteIdealProcCmd.
      /// </summary>
      public static CommandBinding NalSetTransmitCompleteIdealProcCmdBinding =
      new CommandBinding(NalSetTransmitCompleteIdealProcCmd, new ExecutedRoutedEventHandler(NalSetTransmitCompleteIdealProcCmd_Executed),
      new CanExecuteRoutedEventHandler(NalSetTransmitCompleteIdealProcCmd_CanExecute));

      /// <summary>
      /// The text, SetTransmitThreadPriority, differs from both the field name and the name string.
      /// </summary>
      public static RoutedUICommand NalSetTransmitCompleteThreadPriorityCmd = new RoutedUICommand("SetTransmitThreadPriority", "NalSetTransmitCompleteThreadPriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NalSetTransmitCompleteThreadPriorityCmd.
      /// </summary>
      public static CommandBinding NalSetTransmitCompleteThreadPriorityCmdBinding =
      new CommandBinding(NalSetTransmitCompleteThreadPriorityCmd, new ExecutedRoutedEventHandler(NalSetTransmitCompleteThreadPriorityCmd_Executed),
      new CanExecuteRoutedEventHandler(NalSetTransmitCompleteThreadPriorityCmd_CanExecute));

      /// <summary>
      /// A single command for page changes. Which page is meant can only come from the invoking
      /// source, through CommandParameter.
      /// </summary>
      public static RoutedUICommand NavigateToPageCmd = new RoutedUICommand("NavigateToPage", "NavigateToPageCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NavigateToPageCmd.
      /// </summary>
      public static CommandBinding NavigateToPageCmdBinding =
      new CommandBinding(NavigateToPageCmd, new ExecutedRoutedEventHandler(NavigateToPageCmd_Executed), new CanExecuteRoutedEventHandler(NavigateToPageCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand NetworkTCPIPMemorySizeCmd = new RoutedUICommand("NetworkTCPIPMemorySize", "NetworkTCPIPMemorySizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for NetworkTCPIPMemorySizeCmd.
      /// </summary>
      public static CommandBinding NetworkTCPIPMemorySizeCmdBinding =
      new CommandBinding(NetworkTCPIPMemorySizeCmd, new ExecutedRoutedEventHandler(NetworkTCPIPMemorySizeCmd_Executed),
      new CanExecuteRoutedEventHandler(NetworkTCPIPMemorySizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand OpenHelpCmd = new RoutedUICommand("OpenHelp", "OpenHelpCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for OpenHelpCmd.
      /// </summary>
      public static CommandBinding OpenHelpCmdBinding =
      new CommandBinding(OpenHelpCmd, new ExecutedRoutedEventHandler(OpenHelpCmd_Executed), new CanExecuteRoutedEventHandler(OpenHelpCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand PriorityInversionEnabledCmd = new RoutedUICommand("PriorityInversionEnabled", "PriorityInversionEnabledCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field is spelled PriorityInversionenabledCmdBinding, with a lowercase "e".
      /// References to it have to match that casing.
      /// </summary>
      public static CommandBinding PriorityInversionenabledCmdBinding =
      new CommandBinding(PriorityInversionEnabledCmd, new ExecutedRoutedEventHandler(PriorityInversionEnabledCmd_Executed),
      new CanExecuteRoutedEventHandler(PriorityInversionEnabledCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ProcessIntMSpacePoolMinSizeCmd = new RoutedUICommand("ProcessIntMSpacePoolMinSize", "ProcessIntMSpacePoolMinSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ProcessIntMSpacePoolMinSizeCmd.
      /// </summary>
      public static CommandBinding ProcessIntMSpacePoolMinSizeCmdBinding =
      new CommandBinding(ProcessIntMSpacePoolMinSizeCmd, new ExecutedRoutedEventHandler(ProcessIntMSpacePoolMinSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(ProcessIntMSpacePoolMinSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ProcessMSpacePoolExpandSizeCmd = new RoutedUICommand("ProcessMSpacePoolExpandSize", "ProcessMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field is ProcessMSpaceExpandSizeCmdBinding, without "Pool", while the command
      /// and handlers include it.
      /// </summary>
      public static CommandBinding ProcessMSpaceExpandSizeCmdBinding =
      new CommandBinding(ProcessMSpacePoolExpandSizeCmd, new ExecutedRoutedEventHandler(ProcessMSpacePoolExpandSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(ProcessMSpacePoolExpandSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ProcessMSpacePoolMinSizeCmd = new RoutedUICommand("ProcessMSpacePoolMinSize", "ProcessMSpacePoolMinSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ProcessMSpacePoolMinSizeCmd.
      /// </summary>
      public static CommandBinding ProcessMSpacePoolMinSizeCmdBinding =
      new CommandBinding(ProcessMSpacePoolMinSizeCmd, new ExecutedRoutedEventHandler(ProcessMSpacePoolMinSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(ProcessMSpacePoolMinSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceReceiveIdealProcessorCmd = new RoutedUICommand("SetNetworkInterfaceReceiveIdealProcessor", "SetNetworkInterfaceReceiveIdealProcessorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceReceiveIdealProcessorCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceReceiveIdealProcessorCmdBinding =
      new CommandBinding(SetNetworkInterfaceReceiveIdealProcessorCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceReceiveIdealProcessorCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceReceiveIdealProcessorCmd_CanExecute));

      /// <summary>
      /// The text is SetNetworkInterface, which this command shares with eleven others in this
      /// class. A MenuItem taking its header from Text would show the same header for all twelve,
      /// while routing still keeps them apart by object.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceReceivePriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceReceivePriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceReceivePriorityCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceReceivePriorityCmdBinding =
      new CommandBinding(SetNetworkInterfaceReceivePriorityCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceReceivePriorityCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceReceivePriorityCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand RemoteDebuggerEnableCmd = new RoutedUICommand("RemoteDebuggerEnable", "RemoteDebuggerEnableCmd", typeof(RoutedCommands));
      /// <summary>
      /// The Executed handler follows the command's name, but the CanExecute handler is
      /// EnableRemoteDebugCmd_CanExecute, which follows a different naming.
      /// </summary>
      public static CommandBinding RemoteDebuggerEnableCmdBinding =
      new CommandBinding(RemoteDebuggerEnableCmd, new ExecutedRoutedEventHandler(RemoteDebuggerEnableCmd_Executed),
      new CanExecuteRoutedEventHandler(EnableRemoteDebugCmd_CanExecute));

      /// <summary>
      /// The name string is RemoteDebuggerRefreshServiceCmd. The text string is spelled
      /// independently of it.
      /// </summary>
      public static RoutedUICommand RemoteDebuggerRefreshServiceCmd = new RoutedUICommand("RemoteDebuggeRefreshService", "RemoteDebuggerRefreshServiceCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RemoteDebuggerRefreshServiceCmd.
      /// </summary>
      public static CommandBinding RemoteDebuggerRefreshServiceCmdBinding =
      new CommandBinding(RemoteDebuggerRefreshServiceCmd, new ExecutedRoutedEventHandler(RemoteDebuggerRefreshServiceCmd_Executed),
      new CanExecuteRoutedEventHandler(RemoteDebuggerRefreshServiceCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand RemoteDebuggerTargetIPCmd = new RoutedUICommand("RemoteDebuggerTargetIP", "RemoteDebuggerTargetIPCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RemoteDebuggerTargetIPCmd.
      /// </summary>
      public static CommandBinding RemoteDebuggerTargetIPCmdBinding =
      new CommandBinding(RemoteDebuggerTargetIPCmd, new ExecutedRoutedEventHandler(RemoteDebuggerTargetIPCmd_Executed),
      new CanExecuteRoutedEventHandler(RemoteDebuggerTargetIPCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand RemoteDebuggerTargetPortCmd = new RoutedUICommand("RemoteDebuggerTargetPort", "RemoteDebuggerTargetPortCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RemoteDebuggerTargetPortCmd.
      /// </summary>
      public static CommandBinding RemoteDebuggerTargetPortCmdBinding =
      new CommandBinding(RemoteDebuggerTargetPortCmd, new ExecutedRoutedEventHandler(RemoteDebuggerTargetPortCmd_Executed),
      new CanExecuteRoutedEventHandler(RemoteDebuggerTargetPortCmd_CanExecute));

      /// <summary>
      /// The text drops the suffix. The handlers below are named without Cmd, like the Add and
      /// Modify IPv4 pairs.
      /// </summary>
      public static RoutedUICommand RemoveIpv4ConfigurationCmd = new RoutedUICommand("RemoveIpv4Configuration", "RemoveIpv4ConfigurationCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RemoveIpv4ConfigurationCmd.
      /// </summary>
      public static CommandBinding RemoveIpv4ConfigurationCmdBinding =
      new CommandBinding(RemoveIpv4ConfigurationCmd, new ExecutedRoutedEventHandler(RemoveIpv4Configuration_Executed),
      new CanExecuteRoutedEventHandler(RemoveIpv4Configuration_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand RestartNalCmd = new RoutedUICommand("RestartNal", "RestartNalCmd", typeof(RoutedCommands));
      /// <summary>
      /// The Executed handler is RestartNALCmd_Executed, with capital NAL, while the CanExecute
      /// handler is RestartNalCmd_CanExecute. C# names are case-sensitive, so each must match
      /// exactly.
      /// </summary>
      public static CommandBinding RestartNalCmdBinding = new CommandBinding(RestartNalCmd, new ExecutedRoutedEventHandler(RestartNALCmd_Executed), new CanExecuteRoutedEventHandler(RestartNalCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand RdtEnableCmd = new RoutedUICommand("RdtEnableCmd", "RdtEnableCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding and its handlers are named RdtEnableCommandCmd, not RdtEnableCmd.
      /// </summary>
      public static CommandBinding RdtEnableCommandCmdBinding =
      new CommandBinding(RdtEnableCmd, new ExecutedRoutedEventHandler(RdtEnableCommandCmd_Executed), new CanExecuteRoutedEventHandler(RdtEnableCommandCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SearchPathCmd = new RoutedUICommand("SearchPathCmd", "SearchPathCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SearchPathCmd.
      /// </summary>
      public static CommandBinding SearchPathCmdBinding =
      new CommandBinding(SearchPathCmd, new ExecutedRoutedEventHandler(SearchPathCmd_Executed), new CanExecuteRoutedEventHandler(SearchPathCmd_CanExecute));

      /// <summary>
      /// This begins the Server-prefixed settings, each a separate command with its own binding.
      /// </summary>
      public static RoutedUICommand ServerAutoCloseCmd = new RoutedUICommand("ServerAutoClose", "ServerAutoCloseCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerAutoCloseCmd.
      /// </summary>
      public static CommandBinding ServerAutoCloseCmdBinding =
      new CommandBinding(ServerAutoCloseCmd, new ExecutedRoutedEventHandler(ServerAutoCloseCmd_Executed), new CanExecuteRoutedEventHandler(ServerAutoCloseCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerDisplayBufferSizeCmd = new RoutedUICommand("ServerDisplayBufferSize", "ServerDisplayBufferSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerDisplayBufferSizeCmd.
      /// </summary>
      public static CommandBinding ServerDisplayBufferSizeCmdBinding =
      new CommandBinding(ServerDisplayBufferSizeCmd, new ExecutedRoutedEventHandler(ServerDisplayBufferSizeCmd_Executed), new CanExecuteRoutedEventHandler(ServerDisplayBufferSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerDisplayConsoleCmd = new RoutedUICommand("ServerDisplayConsole", "ServerDisplayConsoleCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerDisplayConsoleCmd.
      /// </summary>
      public static CommandBinding ServerDisplayConsoleCmdBinding =
      new CommandBinding(ServerDisplayConsoleCmd, new ExecutedRoutedEventHandler(ServerDisplayConsoleCmd_Executed), new CanExecuteRoutedEventHandler(ServerDisplayConsoleCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerLogFolderCmd = new RoutedUICommand("ServerLogFolder", "ServerLogFolderCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerLogFolderCmd.
      /// </summary>
      public static CommandBinding ServerLogFolderCmdBinding =
      new CommandBinding(ServerLogFolderCmd, new ExecutedRoutedEventHandler(ServerLogFolderCmd_Executed), new CanExecuteRoutedEventHandler(ServerLogFolderCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerLogFolderMaxSizeCmd = new RoutedUICommand("ServerLogFolderMaxSize", "ServerLogFolderMaxSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerLogFolderMaxSizeCmd.
      /// </summary>
      public static CommandBinding ServerLogFolderMaxSizeCmdBinding =
      new CommandBinding(ServerLogFolderMaxSizeCmd, new ExecutedRoutedEventHandler(ServerLogFolderMaxSizeCmd_Executed), new CanExecuteRoutedEventHandler(ServerLogFolderMaxSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerLogOutputCmd = new RoutedUICommand("ServerLogOutput", "ServerLogOutputCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerLogOutputCmd.
      /// </summary>
      public static CommandBinding ServerLogOutputCmdBinding =
      new CommandBinding(ServerLogOutputCmd, new ExecutedRoutedEventHandler(ServerLogOutputCmd_Executed), new CanExecuteRoutedEventHandler(ServerLogOutputCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerStartMinimizedCmd = new RoutedUICommand("ServerStartMinimized", "ServerStartMinimizedCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerStartMinimizedCmd.
      /// </summary>
      public static CommandBinding ServerStartMinimizedCmdBinding =
      new CommandBinding(ServerStartMinimizedCmd, new ExecutedRoutedEventHandler(ServerStartMinimizedCmd_Executed), new CanExecuteRoutedEventHandler(ServerStartMinimizedCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerTCPPortCmd = new RoutedUICommand("ServerTCPPort", "ServerTCPPortCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerTCPPortCmd.
      /// </summary>
      public static CommandBinding ServerTCPPortCmdBinding =
      new CommandBinding(ServerTCPPortCmd, new ExecutedRoutedEventHandler(ServerTCPPortCmd_Executed), new CanExecuteRoutedEventHandler(ServerTCPPortCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ServerUsePerProcessConsolesCmd = new RoutedUICommand("ServerUsePerProcessConsoles", "ServerUsePerProcessConsolesCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ServerUsePerProcessConsolesCmd.
      /// </summary>
      public static CommandBinding ServerUsePerProcessConsolesCmdBinding =
      new CommandBinding(ServerUsePerProcessConsolesCmd, new ExecutedRoutedEventHandler(ServerUsePerProcessConsolesCmd_Executed),
      new CanExecuteRoutedEventHandler(ServerUsePerProcessConsolesCmd_CanExecute));

      /// <summary>
      /// The text and name strings use their own capitalization, independent of the field
      /// identifier SetNetworkInterfaceDeviceinstanceIdCmd.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceDeviceinstanceIdCmd = new RoutedUICommand("SetNetworkInterfaceDeviceiNstanceId", "SetNetworkInterfaceDeviceinstanceIdCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceDeviceinstanceIdCmd, with handlers that use the field's
      /// casing.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceDeviceinstanceIdCmdBinding =
      new CommandBinding(SetNetworkInterfaceDeviceinstanceIdCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceDeviceinstanceIdCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceDeviceinstanceIdCmd_CanExecute));

      /// <summary>
      /// The text is RenameInterface, unrelated to the field name, so UI reading Text shows that
      /// word.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceFriendlyNameCmd = new RoutedUICommand("RenameInterface", "SetNetworkInterfaceFriendlyNameCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceFriendlyNameCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceFriendlyNameCmdBinding =
      new CommandBinding(SetNetworkInterfaceFriendlyNameCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceFriendlyNameCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceFriendlyNameCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand RequestLocalMemoryCmd = new RoutedUICommand("RequestLocalMemory", "RequestLocalMemoryCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RequestLocalMemoryCmd.
      /// </summary>
      public static CommandBinding RequestLocalMemoryCmdBinding =
      new CommandBinding(RequestLocalMemoryCmd, new ExecutedRoutedEventHandler(RequestLocalMemoryCmd_Executed),
      new CanExecuteRoutedEventHandler(RequestLocalMemoryCmd_CanExecute));

      /// <summary>
      /// A registry subkey path with no hive prefix. The verbatim string keeps the backslashes
      /// literal, and code using it has to open it under a root key of its own choosing.
      /// </summary>
      public static string RTX64CurrentControlSetRegPath = @"SOFTWARE\RennoLix\RTX64";

      /// <summary>
      /// A bare value-name string with no path separators. It is public and not readonly, so a
      /// reassignment is seen by every later reader.
      /// </summary>
      public static string NonPagedPoolAvailableName = "NonPagedPoolAvailable";

      /// <summary>
      /// Another bare value-name string. It is kept as a field so that every reader uses the same
      /// spelling.
      /// </summary>
      public static string NonPagedPoolPercentUsedByWindowsName = "NonPagedPoolPercentUsedByWindows";

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand ResetPageDefaultsCmd = new RoutedUICommand("ResetPageDefaults", "ResetPageDefaultsCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ResetPageDefaultsCmd. Which page to reset can only reach the handler through
      /// CommandParameter or the event's source.
      /// </summary>
      public static CommandBinding ResetPageDefaultsCmdBinding =
      new CommandBinding(ResetPageDefaultsCmd, new ExecutedRoutedEventHandler(ResetPageDefaultsCmd_Executed), new CanExecuteRoutedEventHandler(ResetPageDefaultsCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand RestartComputerCmd = new RoutedUICommand("RestartComputer", "RestartComputerCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RestartComputerCmd.
      /// </summary>
      public static CommandBinding RestartComputerCmdBinding =
      new CommandBinding(RestartComputerCmd, new ExecutedRoutedEventHandler(RestartComputerCmd_Executed), new CanExecuteRoutedEventHandler(RestartComputerCmd_CanExecute));

      /// <summary>
      /// The name string is ReStartStackCmd, with a capital S in the middle, and the handlers below
      /// use that casing, not the field's.
      /// </summary>
      public static RoutedUICommand RestartStackCmd = new RoutedUICommand("RestartStack", "ReStartStackCmd", typeof(RoutedCommands));
      /// <summary>
      /// The field is RestartStackCmdBinding, but the handlers are ReStartStackCmd_Executed and
      /// ReStartStackCmd_CanExecute.
      /// </summary>
      public static CommandBinding RestartStackCmdBinding =
      new CommandBinding(RestartStackCmd, new ExecutedRoutedEventHandler(ReStartStackCmd_Executed), new CanExecuteRoutedEventHandler(ReStartStackCmd_CanExecute));

      /// <summary>
      /// A second lock object, independent of StackLock: holding one does not exclude holders of
      /// the other. Code that takes both must always take them in the same order, or two threads
      /// could each hold one while waiting for the other.
      /// </summary>
      public static object ProgLock = new object();

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand RestartSubsystemCmd = new RoutedUICommand("RestartSubsystemCmd", "RestartSubsystemCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for RestartSubsystemCmd.
      /// </summary>
      public static CommandBinding RestartSubsystemCmdBinding =
      new CommandBinding(RestartSubsystemCmd, new ExecutedRoutedEventHandler(RestartSubsystemCmd_Executed), new CanExecuteRoutedEventHandler(RestartSubsystemCmd_CanExecute));

      /// <summary>
      /// Another of the twelve commands with the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceGatewayCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceGatewayCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceGatewayCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceGatewayCmdBinding =
      new CommandBinding(SetNetworkInterfaceGatewayCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceGatewayCmd_Executed), new CanExecuteRoutedEventHandler(SetNetworkInterfaceGatewayCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceSpeedDuplexCmd = new RoutedUICommand("SetNetworkInterfaceSpeedDuplex", "SetNetworkInterfaceSpeedDuplexCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceSpeedDuplexCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceSpeedDuplexCmdBinding =
      new CommandBinding(SetNetworkInterfaceSpeedDuplexCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceSpeedDuplexCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceSpeedDuplexCmd_CanExecute));

      /// <summary>
      /// The text and name strings are spelled SetNetworkInterfaceInterrupType, which differs from
      /// the field identifier. Code looking a command up by Name must use the string as written
      /// here.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceInterruptTypeCmd = new RoutedUICommand("SetNetworkInterfaceInterrupType", "SetNetworkInterfaceInterrupTypeCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field carries the same spelling as the name string, while the handlers follow
      /// the field identifier SetNetworkInterfaceInterruptTypeCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceInterrupTypeCmdBinding =
      new CommandBinding(SetNetworkInterfaceInterruptTypeCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceInterruptTypeCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceInterruptTypeCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceInterruptPriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceInterruptPriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceInterruptPriorityCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceInterruptPriorityCmdBinding =
      new CommandBinding(SetNetworkInterfaceInterruptPriorityCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceInterruptPriorityCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceInterruptPriorityCmd_CanExecute));

      /// <summary>
      /// The text is SetInteruptProcessor, and the name string differs in spelling from the field
      /// identifier.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceInterruptIdealProcessorCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceInteruptIdealProcessorCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field follows the name string's spelling, while the handlers follow the field
      /// identifier.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceInteruptIdealProcessorCmdBinding =
      new CommandBinding(SetNetworkInterfaceInterruptIdealProcessorCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceInterruptIdealProcessorCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceInterruptIdealProcessorCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceIpV4AddressCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpV4AddressCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceIpV4AddressCmd. It is distinct from the Add, Modify and
      /// Remove IPv4 configuration commands.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceIpV4AddressCmdBinding =
      new CommandBinding(SetNetworkInterfaceIpV4AddressCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceIpV4AddressCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceIpV4AddressCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceIpV6AddressCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpV6AddressCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceIpV6AddressCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceIpV6AddressCmdBinding =
      new CommandBinding(SetNetworkInterfaceIpV6AddressCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceIpV6AddressCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceIpV6AddressCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceIpv6PrefixCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpv6PrefixCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceIpv6PrefixCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceIpv6PrefixCmdBinding =
      new CommandBinding(SetNetworkInterfaceIpv6PrefixCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceIpv6PrefixCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceIpv6PrefixCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceLinkStatusCmd = new RoutedUICommand("SetNetworkInterfaceLinkStatus", "SetNetworkInterfaceLinkStatusCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceLinkStatusCmd. It is separate from the link-status priority
      /// command and from NetworkInterfaceLinkStatusIdealProcessorCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceLinkStatusCmdBinding =
      new CommandBinding(SetNetworkInterfaceLinkStatusCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceLinkStatusCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceLinkStatusCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceLinkStatusPriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceLinkStatusPriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceLinkStatusPriorityCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceLinkStatusPriorityCmdBinding =
      new CommandBinding(SetNetworkInterfaceLinkStatusPriorityCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceLinkStatusPriorityCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceLinkStatusPriorityCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceMtuCmd = new RoutedUICommand("SetNetworkInterfaceMtuCmd", "SetNetworkInterfaceMtuCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceMtuCmd. It is separate from StackMTUCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceMtuCmdBinding =
      new CommandBinding(SetNetworkInterfaceMtuCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceMtuCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceMtuCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SetNalFilterDriverCmd = new RoutedUICommand("SetNalFilterDriverCmd", "SetNalFilterDriverCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNalFilterDriverCmd.
      /// </summary>
      public static CommandBinding SetNalFilterDriverCmdBinding =
      new CommandBinding(SetNalFilterDriverCmd, new ExecutedRoutedEventHandler(SetNalFilterDriverCmd_Executed), new CanExecuteRoutedEventHandler(SetNalFilterDriverCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SetNalInterfaceSupportTcpIpCmd = new RoutedUICommand("SetNalInterfaceSupportTcpIpCmd", "SetNalInterfaceSupportTcpIpCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNalInterfaceSupportTcpIpCmd.
      /// </summary>
      public static CommandBinding SetNalInterfaceSupportTcpIpCmdBinding =
      new CommandBinding(SetNalInterfaceSupportTcpIpCmd, new ExecutedRoutedEventHandler(SetNalInterfaceSupportTcpIpCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNalInterfaceSupportTcpIpCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand SetNalMaximumPacketSizeCmd = new RoutedUICommand("SetNalMaximumPacketSizeCmd", "SetNalMaximumPacketSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNalMaximumPacketSizeCmd.
      /// </summary>
      public static CommandBinding SetNalMaximumPacketSizeCmdBinding =
      new CommandBinding(SetNalMaximumPacketSizeCmd, new ExecutedRoutedEventHandler(SetNalMaximumPacketSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNalMaximumPacketSizeCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceNetMaskCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNetMaskCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceNetMaskCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceNetMaskCmdBinding =
      new CommandBinding(SetNetworkInterfaceNetMaskCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceNetMaskCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceNetMaskCmd_CanExecute));

      /// <summary>
      /// The text is SetDefaultReceiveQueue, which differs from both the field name and the name
      /// string.
      /// </summary>
      public static RoutedUICommand SetNetworkDefaultReceiveQueueCmd = new RoutedUICommand("SetDefaultReceiveQueue", "SetNetworkDefaultReceiveQueueCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkDefaultReceiveQueueCmd.
      /// </summary>
      public static CommandBinding SetNetworkDefaultReceiveQueueCmdBinding =
      new CommandBinding(SetNetworkDefaultReceiveQueueCmd, new ExecutedRoutedEventHandler(SetNetworkDefaultReceiveQueueCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkDefaultReceiveQueueCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceDriverCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceDriverCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceDriverCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceDriverCmdBinding =
      new CommandBinding(SetNetworkInterfaceDriverCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceDriverCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceDriverCmd_CanExecute));

      /// <summary>
      /// The text is SetNumOfReceiveQueues.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceNumReceiveQueuesCmd = new RoutedUICommand("SetNumOfReceiveQueues", "SetNetworkInterfaceNumReceiveQueuesCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceNumReceiveQueuesCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceNumReceiveQueuesCmdBinding =
      new CommandBinding(SetNetworkInterfaceNumReceiveQueuesCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceNumReceiveQueuesCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceNumReceiveQueuesCmd_CanExecute));

      /// <summary>
      /// The text is SetNumOfTransmitQueues.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceNumTransmitQueuesCmd = new RoutedUICommand("SetNumOfTransmitQueues", "SetNetworkInterfaceNumTransmitQueuesCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceNumTransmitQueuesCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceNumTransmitQueuesCmdBinding =
      new CommandBinding(SetNetworkInterfaceNumTransmitQueuesCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceNumTransmitQueuesCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceNumTransmitQueuesCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceNumReceiveBuffersCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNumReceiveBuffersCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceNumReceiveBuffersCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceNumReceiveBuffersCmdBinding =
      new CommandBinding(SetNetworkInterfaceNumReceiveBuffersCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceNumReceiveBuffersCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceNumReceiveBuffersCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfaceNumTransmitBuffersCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNumTransmitBuffersCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfaceNumTransmitBuffersCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfaceNumTransmitBuffersCmdBinding =
      new CommandBinding(SetNetworkInterfaceNumTransmitBuffersCmd, new ExecutedRoutedEventHandler(SetNetworkInterfaceNumTransmitBuffersCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfaceNumTransmitBuffersCmd_CanExecute));

      /// <summary>
      /// Shares the text SetNetworkInterface; it is the last of the twelve.
      /// </summary>
      public static RoutedUICommand SetNetworkInterfacePciBusLocationCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfacePciBusLocationCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetNetworkInterfacePciBusLocationCmd.
      /// </summary>
      public static CommandBinding SetNetworkInterfacePciBusLocationCmdBinding =
      new CommandBinding(SetNetworkInterfacePciBusLocationCmd, new ExecutedRoutedEventHandler(SetNetworkInterfacePciBusLocationCmd_Executed),
      new CanExecuteRoutedEventHandler(SetNetworkInterfacePciBusLocationCmd_CanExecute));

      /// <summary>
      /// The text uses capital IP while the field uses Ip. Only the field identifier is matched by
      /// code.
      /// </summary>
      public static RoutedUICommand StackIpReassemblyTimeoutCmd = new RoutedUICommand("StackIPReassemblyTimeout", "StackIPReassemblyTimeoutCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackIpReassemblyTimeoutCmd.
      /// </summary>
      public static CommandBinding StackIpReassemblyTimeoutCmdBinding =
      new CommandBinding(StackIpReassemblyTimeoutCmd, new ExecutedRoutedEventHandler(StackIpReassemblyTimeoutCmd_Executed),
      new CanExecuteRoutedEventHandler(StackIpReassemblyTimeoutCmd_CanExecute));


      /// <summary>
      /// The text, StackIdealProcessor, drops the Set prefix that the name string keeps.
      /// </summary>
      public static RoutedUICommand SetStackIdealProcessorCmd = new RoutedUICommand("StackIdealProcessor", "SetStackIdealProcessorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetStackIdealProcessorCmd.
      /// </summary>
      public static CommandBinding SetStackIdealProcessorCmdBinding =
      new CommandBinding(SetStackIdealProcessorCmd, new ExecutedRoutedEventHandler(SetStackIdealProcessorCmd_Executed),
      new CanExecuteRoutedEventHandler(SetStackIdealProcessorCmd_CanExecute));


      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackIpFragmentTimeoutCmd = new RoutedUICommand("StackIpFragmentTimeout", "StackIpFragmentTimeoutCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackIpFragmentTimeoutCmd. It is separate from the reassembly timeout command.
      /// </summary>
      public static CommandBinding StackIpFragmentTimeoutCmdBinding =
      new CommandBinding(StackIpFragmentTimeoutCmd, new ExecutedRoutedEventHandler(StackIpFragmentTimeoutCmd_Executed),
      new CanExecuteRoutedEventHandler(StackIpFragmentTimeoutCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackMaxArpEntriesCmd = new RoutedUICommand("StackMaxArpEntries", "StackMaxArpEntriesCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackMaxArpEntriesCmd.
      /// </summary>
      public static CommandBinding StackMaxArpEntriesCmdBinding =
      new CommandBinding(StackMaxArpEntriesCmd, new ExecutedRoutedEventHandler(StackMaxArpEntriesCmd_Executed),
      new CanExecuteRoutedEventHandler(StackMaxArpEntriesCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackMaxConcurrencyCmd = new RoutedUICommand("StackMaxConcurrency", "StackMaxConcurrencyCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackMaxConcurrencyCmd.
      /// </summary>
      public static CommandBinding StackMaxConcurrencyCmdBinding =
      new CommandBinding(StackMaxConcurrencyCmd, new ExecutedRoutedEventHandler(StackMaxConcurrencyCmd_Executed),
      new CanExecuteRoutedEventHandler(StackMaxConcurrencyCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackMaxSocketsCmd = new RoutedUICommand("StackMaxSockets", "StackMaxSocketsCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackMaxSocketsCmd.
      /// </summary>
      public static CommandBinding StackMaxSocketsCmdBinding =
      new CommandBinding(StackMaxSocketsCmd, new ExecutedRoutedEventHandler(StackMaxSocketsCmd_Executed),
      new CanExecuteRoutedEventHandler(StackMaxSocketsCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackMemoryAllocationCmd = new RoutedUICommand("StackMemoryAllocation", "StackMemoryAllocationCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackMemoryAllocationCmd.
      /// </summary>
      public static CommandBinding StackMemoryAllocationCmdBinding =
      new CommandBinding(StackMemoryAllocationCmd, new ExecutedRoutedEventHandler(StackMemoryAllocationCmd_Executed),
      new CanExecuteRoutedEventHandler(StackMemoryAllocationCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackMTUCmd = new RoutedUICommand("StackMTU", "StackMTUCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackMTUCmd, written on one line.
      /// </summary>
      public static CommandBinding StackMTUCmdBinding = new CommandBinding(StackMTUCmd, new ExecutedRoutedEventHandler(StackMTUCmd_Executed), new CanExecuteRoutedEventHandler(StackMTUCmd_CanExecute));

      /// <summary>
      /// The text drops the Set prefix.
      /// </summary>
      public static RoutedUICommand SetStackPriorityCmd = new RoutedUICommand("StackPriority", "SetStackPriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetStackPriorityCmd.
      /// </summary>
      public static CommandBinding SetStackPriorityCmdBinding =
      new CommandBinding(SetStackPriorityCmd, new ExecutedRoutedEventHandler(SetStackPriorityCmd_Executed), new CanExecuteRoutedEventHandler(SetStackPriorityCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackTickIntervalCmd = new RoutedUICommand("StackTickInterval", "StackTickIntervalCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackTickIntervalCmd.
      /// </summary>
      public static CommandBinding StackTickIntervalCmdBinding =
      new CommandBinding(StackTickIntervalCmd, new ExecutedRoutedEventHandler(StackTickIntervalCmd_Executed), new CanExecuteRoutedEventHandler(StackTickIntervalCmd_CanExecute));

      /// <summary>
      /// The text drops the Set prefix.
      /// </summary>
      public static RoutedUICommand SetStackTimerExecutePriorityCmd = new RoutedUICommand("StackTimerExecutePriority", "SetStackTimerExecutePriorityCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetStackTimerExecutePriorityCmd.
      /// </summary>
      public static CommandBinding SetStackTimerExecutePriorityCmdBinding =
      new CommandBinding(SetStackTimerExecutePriorityCmd, new ExecutedRoutedEventHandler(SetStackTimerExecutePriorityCmd_Executed),
      new CanExecuteRoutedEventHandler(SetStackTimerExecutePriorityCmd_CanExecute));

      /// <summary>
      /// The text drops the Set prefix.
      /// </summary>
      public static RoutedUICommand SetStackTimerIdealProcessorCmd = new RoutedUICommand("StackTimerIdealProcessor", "SetStackTimerIdealProcessorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SetStackTimerIdealProcessorCmd.
      /// </summary>
      public static CommandBinding SetStackTimerIdealProcessorCmdBinding =
      new CommandBinding(SetStackTimerIdealProcessorCmd, new ExecutedRoutedEventHandler(SetStackTimerIdealProcessorCmd_Executed),
      new CanExecuteRoutedEventHandler(SetStackTimerIdealProcessorCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StackVerboseModeCmd = new RoutedUICommand("StackVerboseMode", "StackVerboseModeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StackVerboseModeCmd.
      /// </summary>
      public static CommandBinding StackVerboseModeCmdBinding =
      new CommandBinding(StackVerboseModeCmd, new ExecutedRoutedEventHandler(StackVerboseModeCmd_Executed), new CanExecuteRoutedEventHandler(StackVerboseModeCmd_CanExecute));

      /// <summary>
      /// A tri-state result: null means no result has been recorded yet, then true or false once
      /// one has. Testing HasValue separates "not yet known" from "failed"; a plain == false check
      /// treats null as not false.
      /// </summary>
      public static bool? StartNetworkResult = null;
      /// <summary>
      /// Both the text and the name are StartNetworkwithNal, without a Cmd suffix.
      /// </summary>
      public static RoutedUICommand StartNetworkwithNalCmd = new RoutedUICommand("StartNetworkwithNal", "StartNetworkwithNal", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StartNetworkwithNalCmd.
      /// </summary>
      public static CommandBinding StartNetworkwithNalCmdBinding =
      new CommandBinding(StartNetworkwithNalCmd, new ExecutedRoutedEventHandler(StartNetworkwithNalCmd_Executed), new CanExecuteRoutedEventHandler(StartNetworkwithNalCmd_CanExecute));


      /// <summary>
      /// A tri-state result like StartNetworkResult: null until some code records true or false.
      /// </summary>
      public static bool? StartNalResult = null;
      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StartNalWithSubSystemCmd = new RoutedUICommand("StartNalWithSubSystem", "StartNalWithSubSystemCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StartNalWithSubSystemCmd.
      /// </summary>
      public static CommandBinding StartNalWithSubSystemCmdBinding =
      new CommandBinding(StartNalWithSubSystemCmd, new ExecutedRoutedEventHandler(StartNalWithSubSystemCmd_Executed), new CanExecuteRoutedEventHandler(StartNalWithSubSystemCmd_CanExecute));


      /// <summary>
      /// A single command whose name covers both starting and stopping; which one applies is up to
      /// its handlers.
      /// </summary>
      public static RoutedUICommand StartStopNALCmd = new RoutedUICommand("StartStopNAL", "StartStopNALCmd", typeof(RoutedCommands));
      /// <summary>
      /// One shared worker, so only one run at a time: calling RunWorkerAsync while IsBusy is true
      /// throws InvalidOperationException. WorkerReportsProgress is true, so ReportProgress is
      /// allowed. WorkerSupportsCancellation keeps its default of false, so CancelAsync would
      /// throw. Progress and completion events are raised through the synchronization context
      /// captured when RunWorkerAsync is called, which is the UI thread when started from it.
      /// </summary>
      public static BackgroundWorker NALworker = new BackgroundWorker() { WorkerReportsProgress = true };
      /// <summary>
      /// The binding is declared after NALworker, which does not matter to it; it reads only
      /// StartStopNALCmd.
      /// </summary>
      public static CommandBinding StartStopNALCmdBinding =
      new CommandBinding(StartStopNALCmd, new ExecutedRoutedEventHandler(StartStopNALCmd_Executed), new CanExecuteRoutedEventHandler(StartStopNALCmd_CanExecute));

      /// <summary>
      /// A public process-wide flag that starts false. Every writer shares it, so it holds the last
      /// value set by any of them.
      /// </summary>
      public static bool error = false;


      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StartStopStackCmd = new RoutedUICommand("StartStopStack", "StartStopStackCmd", typeof(RoutedCommands));
      /// <summary>
      /// A worker separate from NALworker with the same settings, so the two can run at the same
      /// time, but each runs only once at a time.
      /// </summary>
      public static BackgroundWorker Stackworker = new BackgroundWorker() { WorkerReportsProgress = true };
      /// <summary>
      /// Binding for StartStopStackCmd.
      /// </summary>
      public static CommandBinding StartStopStackCmdBinding =
      new CommandBinding(StartStopStackCmd, new ExecutedRoutedEventHandler(StartStopStackCmd_Executed), new CanExecuteRoutedEventHandler(StartStopStackCmd_CanExecute));

      /// <summary>
      /// Starts false. Like the next two flags, it is a plain static bool, so any code can read or
      /// set it with no lock involved.
      /// </summary>
      public static bool subsystemIsStarting = false;

      /// <summary>
      /// Starts false; it is independent of the subsystem and network flags.
      /// </summary>
      public static bool nalIsStarting = false;

      /// <summary>
      /// Starts false; it is independent of the other two starting flags.
      /// </summary>
      public static bool networkIsStarting = false;

      /// <summary>
      /// Starts as UNKNOWN until some code records an observed state, so a reader seeing UNKNOWN
      /// cannot assume the subsystem is stopped.
      /// </summary>
      public static RennoLix.RTX64.Control.SubsystemState LastKnownSubsystemState = RennoLix.RTX64.Control.SubsystemState.UNKNOWN;

      /// <summary>
      /// Four process names. Three carry an extension and one does not, so a comparison against
      /// this list matches each entry only in the exact form written here. The array is public and
      /// its elements can be replaced in place.
      /// </summary>
      public static string[] HiddenProcess = { "rttcpip.rtss", "rtx64nal.rtss", "rtx64tmagent.rtss", "RTX64Server" };


      /// <summary>
      /// Starts false. Although its name begins with an underscore, it is public and static like
      /// the other flags.
      /// </summary>
      public static bool _rtNalIsRunning = false;

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StartSubsystemCmd = new RoutedUICommand("StartSubsystem", "StartSubsystemCmd", typeof(RoutedCommands));
      /// <summary>
      /// The binding field is StartSubSystemCommandBinding, with a capital S in SubSystem and
      /// Command in place of Cmd.
      /// </summary>
      public static CommandBinding StartSubSystemCommandBinding =
      new CommandBinding(StartSubsystemCmd, new ExecutedRoutedEventHandler(StartSubsystemCmd_Executed), new CanExecuteRoutedEventHandler(StartSubsystemCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand StopatFirstExceptionBehaviorCmd = new RoutedUICommand("StopatFirstExceptionBehavior", "StopatFirstExceptionBehaviorCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for StopatFirstExceptionBehaviorCmd.
      /// </summary>
      public static CommandBinding StopatFirstExceptionBehaviorCmdBinding =
      new CommandBinding(StopatFirstExceptionBehaviorCmd, new ExecutedRoutedEventHandler(StopatFirstExceptionBehaviorCmd_Executed),
      new CanExecuteRoutedEventHandler(StopatFirstExceptionBehaviorCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SubsystemStartupTypeCmd = new RoutedUICommand("SubsystemStartupType", "SubsystemStartupTypeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SubsystemStartupTypeCmd.
      /// </summary>
      public static CommandBinding SubsystemStartupTypeCmdBinding =
      new CommandBinding(SubsystemStartupTypeCmd, new ExecutedRoutedEventHandler(SubsystemStartupTypeCmd_Executed), new CanExecuteRoutedEventHandler(SubsystemStartupTypeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SystemExtMSpacePoolCommitCmd = new RoutedUICommand("SystemExtMSpacePoolCommit", "SystemExtMSpacePoolCommitCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SystemExtMSpacePoolCommitCmd.
      /// </summary>
      public static CommandBinding SystemExtMSpacePoolCommitCmdBinding =
      new CommandBinding(SystemExtMSpacePoolCommitCmd, new ExecutedRoutedEventHandler(SystemExtMSpacePoolCommitCmd_Executed),
      new CanExecuteRoutedEventHandler(SystemExtMSpacePoolCommitCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SystemExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("SystemExtMSpacePoolMinimumSize", "SystemExtMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SystemExtMSpacePoolMinimumSizeCmd.
      /// </summary>
      public static CommandBinding SystemExtMSpacePoolMinimumSizeCmdBinding =
      new CommandBinding(SystemExtMSpacePoolMinimumSizeCmd, new ExecutedRoutedEventHandler(SystemExtMSpacePoolMinimumSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(SystemExtMSpacePoolMinimumSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SystemIntMSpacePoolMinSizeCmd = new RoutedUICommand("SystemIntMSpacePoolMinSize", "SystemIntMSpacePoolMinSizeCmd", typeof(RoutedCommands));
      public static CommandBinding SystemIntMSpacePoolMinSizeCmdBinding =
      new CommandBinding(SystemIntMSpacePoolMinSizeCmd, new ExecutedRoutedEventHandler(SystemIntMSpacePoolCommitCmd_Executed),
      new CanExecuteRoutedEventHandler(SystemIntMSpacePoolCommitCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SystemMSpacePoolExpandableCmd = new RoutedUICommand("SystemMSpacePoolExpandable", "SystemMSpacePoolExpandableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SystemMSpacePoolExpandableCmd.
      /// </summary>
      public static CommandBinding SystemMSpacePoolExpandableCmdBinding =
      new CommandBinding(SystemMSpacePoolExpandableCmd, new ExecutedRoutedEventHandler(SystemMSpacePoolExpandableCmd_Executed),
      new CanExecuteRoutedEventHandler(SystemMSpacePoolExpandableCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SystemMSpacePoolShrinkableCmd = new RoutedUICommand("SystemMSpacePoolShrinkable", "SystemMSpacePoolShrinkableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SystemMSpacePoolShrinkableCmd.
      /// </summary>
      public static CommandBinding SystemMSpacePoolShrinkableCmdBinding =
      new CommandBinding(SystemMSpacePoolShrinkableCmd, new ExecutedRoutedEventHandler(SystemMSpacePoolShrinkableCmd_Executed),
      new CanExecuteRoutedEventHandler(SystemMSpacePoolShrinkableCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand SystemMSpacePoolExpandSizeCmd = new RoutedUICommand("SystemMSpacePoolExpandSize", "SystemMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for SystemMSpacePoolExpandSizeCmd.
      /// </summary>
      public static CommandBinding SystemMSpacePoolExpandSizeCmdBinding =
      new CommandBinding(SystemMSpacePoolExpandSizeCmd, new ExecutedRoutedEventHandler(SystemMSpacePoolExpandSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(SystemMSpacePoolExpandSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand TCPIPExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("TCPIPExtMSpacePoolMinimumSize", "TCPIPExtMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for TCPIPExtMSpacePoolMinimumSizeCmd.
      /// </summary>
      public static CommandBinding TCPIPExtMSpacePoolMinimumSizeCmdBinding =
      new CommandBinding(TCPIPExtMSpacePoolMinimumSizeCmd, new ExecutedRoutedEventHandler(TCPIPExtMSpacePoolMinimumSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(TCPIPExtMSpacePoolMinimumSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand TCPIPMSpacesPoolExpandableCmd = new RoutedUICommand("TCPIPMSpacesPoolExpandable", "TCPIPMSpacesPoolExpandableCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for TCPIPMSpacesPoolExpandableCmd.
      /// </summary>
      public static CommandBinding TCPIPMSpacesPoolExpandableCmdBinding =
      new CommandBinding(TCPIPMSpacesPoolExpandableCmd, new ExecutedRoutedEventHandler(TCPIPMSpacesPoolExpandableCmd_Executed),
      new CanExecuteRoutedEventHandler(TCPIPMSpacesPoolExpandableCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand TCPIPMSpacesPoolExpandSizeCmd = new RoutedUICommand("TCPIPMSpacesPoolExpandSize", "TCPIPMSpacesPoolExpandSizeCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for TCPIPMSpacesPoolExpandSizeCmd.
      /// </summary>
      public static CommandBinding TCPIPMSpacesPoolExpandSizeCmdBinding =
      new CommandBinding(TCPIPMSpacesPoolExpandSizeCmd, new ExecutedRoutedEventHandler(TCPIPMSpacesPoolExpandSizeCmd_Executed),
      new CanExecuteRoutedEventHandler(TCPIPMSpacesPoolExpandSizeCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand TerminateFaultingProcessOnExceptionCmd = new RoutedUICommand("TerminateFaultingProcessOnException", "TerminateFaultingProcessOnExceptionCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for TerminateFaultingProcessOnExceptionCmd.
      /// </summary>
      public static CommandBinding TerminateFaultingProcessOnExceptionCmdBinding =
      new CommandBinding(TerminateFaultingProcessOnExceptionCmd, new ExecutedRoutedEventHandler(TerminateFaultingProcessOnExceptionCmd_Executed),
      new CanExecuteRoutedEventHandler(TerminateFaultingProcessOnExceptionCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix. Which component is meant can only reach the handler through
      /// CommandParameter.
      /// </summary>
      public static RoutedUICommand ToggleMonitoringComponentCmd = new RoutedUICommand("ToggleMonitoringComponent", "ToggleMonitoringComponentCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ToggleMonitoringComponentCmd.
      /// </summary>
      public static CommandBinding ToggleMonitoringComponentCmdBinding =
      new CommandBinding(ToggleMonitoringComponentCmd, new ExecutedRoutedEventHandler(ToggleMonitoringComponentCmd_Executed),
      new CanExecuteRoutedEventHandler(ToggleMonitoringComponentCmd_CanExecute));

      /// <summary>
      /// The text drops the Cmd suffix.
      /// </summary>
      public static RoutedUICommand UseStructuredExceptionHandlingCmd = new RoutedUICommand("UseStructuredExceptionHandling", "UseStructuredExceptionHandlingCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for UseStructuredExceptionHandlingCmd.
      /// </summary>
      public static CommandBinding UseStructuredExceptionHandlingCmdBinding =
      new CommandBinding(UseStructuredExceptionHandlingCmd, new ExecutedRoutedEventHandler(UseStructuredExceptionHandlingCmd_Executed),
      new CanExecuteRoutedEventHandler(UseStructuredExceptionHandlingCmd_CanExecute));

      /// <summary>
      /// Separate from EnableWatchdogTimeOutCmd; each has its own binding and handlers.
      /// </summary>
      public static RoutedUICommand WatchdogTimeOutCmd = new RoutedUICommand("WatchdogTimeOut", "WatchdogTimeOutCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for WatchdogTimeOutCmd.
      /// </summary>
      public static CommandBinding WatchdogTimeOutCmdBinding =
      new CommandBinding(WatchdogTimeOutCmd, new ExecutedRoutedEventHandler(WatchdogTimeOutCmd_Executed), new CanExecuteRoutedEventHandler(WatchdogTimeOutCmd_CanExecute));

      /// <summary>
      /// The text and the name are the same string, suffix included.
      /// </summary>
      public static RoutedUICommand WindowsEnergyPerformanceBiasCmd = new RoutedUICommand("WindowsEnergyPerformanceBiasCmd", "WindowsEnergyPerformanceBiasCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for WindowsEnergyPerformanceBiasCmd.
      /// </summary>
      public static CommandBinding WindowsEnergyPerformanceBiasCmdBinding =
      new CommandBinding(WindowsEnergyPerformanceBiasCmd, new ExecutedRoutedEventHandler(WindowsEnergyPerformanceBiasCmd_Executed),
      new CanExecuteRoutedEventHandler(WindowsEnergyPerformanceBiasCmd_CanExecute));

      /// <summary>
      /// The last command in the class; it is initialized after every field above it.
      /// </summary>
      public static RoutedUICommand ZeroMemoryOnAllocationCmd = new RoutedUICommand("ZeroMemoryOnAllocation", "ZeroMemoryOnAllocationCmd", typeof(RoutedCommands));
      /// <summary>
      /// Binding for ZeroMemoryOnAllocationCmd. Like every other binding here, it has no effect
      /// until code adds it to a command binding collection.
      /// </summary>
      public static CommandBinding ZeroMemoryOnAllocationCmdBinding =
      new CommandBinding(ZeroMemoryOnAllocationCmd, new ExecutedRoutedEventHandler(ZeroMemoryOnAllocationCmd_Executed),
      new CanExecuteRoutedEventHandler(ZeroMemoryOnAllocationCmd_CanExecute));
   }
}
