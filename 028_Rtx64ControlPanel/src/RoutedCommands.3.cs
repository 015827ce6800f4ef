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
        /// Each command is paired with a private CommandBinding on the next line. The binding must
        /// be declared after its command: static field initializers run in textual order, and
        /// CommandBinding throws if it is given a null command. The second argument is the
        /// command's Name; RoutedUICommand also carries the first argument as display Text.
        /// </summary>
        public static readonly RoutedUICommand AddIpv4ConfigurationCmd = new RoutedUICommand("Add a Ipv4 configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding AddIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.AddIpv4ConfigurationCmd, AddIpv4ConfigurationCmd_Executed, AddIpv4ConfigurationCmd_CanExecute);

        public static readonly RoutedUICommand AddNetworkInterfaceCmd = new RoutedUICommand("Add Network Interface", "AddNetworkInterfaceCmd", typeof(RoutedCommands));
        /// <summary>
        /// Set elsewhere after an add-network-interface attempt. It starts false, and nothing here
        /// resets it between attempts.
        /// </summary>
        internal static bool AddNetworkInterfaceSucceeded;
        private static readonly CommandBinding AddNetworkInterfaceCmdBinding = new CommandBinding(RoutedCommands.AddNetworkInterfaceCmd, AddNetworkInterfaceCmd_Executed, AddNetworkInterfaceCmd_CanExecute);

        public static readonly RoutedUICommand AutoExpandProcessMSpaceCmd = new RoutedUICommand("MSpace can automatically expand", "AutoExpandProcessMSpaceCmd", typeof(RoutedCommands));
        private static readonly CommandBinding AutoExpandProcessMSpaceCmdBinding = new CommandBinding(RoutedCommands.AutoExpandProcessMSpaceCmd, AutoExpandProcessMSpaceCmd_Executed, AutoExpandProcessMSpaceCmd_CanExecute);

        public static readonly RoutedUICommand AutoShrinkProcessMSpaceCmd = new RoutedUICommand("Expanded MSpace can automatically shrink", "AutoShrinkProcessMSpaceCmd", typeof(RoutedCommands));
        private static readonly CommandBinding AutoShrinkProcessMSpaceCmdBinding = new CommandBinding(RoutedCommands.AutoShrinkProcessMSpaceCmd, AutoShrinkProcessMSpaceCmd_Executed, AutoShrinkProcessMSpaceCmd_CanExecute);

        public static readonly RoutedUICommand CatPriorityCmd = new RoutedUICommand("Set CAT Priority", "CatPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding CatPriorityCmdBinding = new CommandBinding(RoutedCommands.CatPriorityCmd, CatPriorityCmd_Executed, CatPriorityCmd_CanExecute);

        public static readonly RoutedUICommand LaunchRemoteDebugConfigUtilityCmd = new RoutedUICommand("Launch Remote Debug Configuration Utility", "LaunchRemoteDebugConfigUtility", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRemoteDebugConfigUtilityCmdBinding = new CommandBinding(RoutedCommands.LaunchRemoteDebugConfigUtilityCmd, LaunchRemoteDebugConfigUtilityCmd_Executed, LaunchRemoteDebugConfigUtilityCmd_CanExecute);

        public static readonly RoutedUICommand DefaultTimeQuantumCmd = new RoutedUICommand("Default Time Quantum", "DefaultTimeQuantumCmd", typeof(RoutedCommands));
        private static readonly CommandBinding DefaultTimeQuantumCmdBinding = new CommandBinding(RoutedCommands.DefaultTimeQuantumCmd, DefaultTimeQuantumCmd_Executed, DefaultTimeQuantumCmd_CanExecute);

        public static readonly RoutedUICommand DeleteNetworkInterfaceCmd = new RoutedUICommand("Delete selected Network Interface", "DeleteNetworkInterfaceCmd", typeof(RoutedCommands));
        private static readonly CommandBinding DeleteNetworkInterfaceCmdBinding = new CommandBinding(RoutedCommands.DeleteNetworkInterfaceCmd, DeleteNetworkInterfaceCmd_Executed, DeleteNetworkInterfaceCmd_CanExecute);

        public static readonly RoutedUICommand DisplayErrorMessageCmd = new RoutedUICommand("Manage different General, Application or Startup Error Message", "DisplayErrorMessageCmd", typeof(RoutedCommands));
        private static readonly CommandBinding DisplayErrorMessageCmdBinding = new CommandBinding(RoutedCommands.DisplayErrorMessageCmd, DisplayErrorMessageCmd_Executed, DisplayErrorMessageCmd_CanExecute);

        public static readonly RoutedUICommand EnableSpeedStepCmd = new RoutedUICommand("Enable cost-free, transparent CPU throttling in order to save power", "EnableSpeedStepCmd", typeof(RoutedCommands));
        private static readonly CommandBinding EnableSpeedStepCmdBinding = new CommandBinding(RoutedCommands.EnableSpeedStepCmd, EnableSpeedStepCmd_Executed, EnableSpeedStepCmd_CanExecute);

        /// <summary>
        /// The registered Name is "EnableWatchdogCmd", not the field name. Anything that looks the
        /// command up by Name must use that string.
        /// </summary>
        public static readonly RoutedUICommand EnableWatchdogTimeOutCmd = new RoutedUICommand("Enable Watchdog TimeOut", "EnableWatchdogCmd", typeof(RoutedCommands));
        private static readonly CommandBinding EnableWatchdogTimeOutBinding = new CommandBinding(RoutedCommands.EnableWatchdogTimeOutCmd, EnableWatchDogTimeOutCmd_Executed, EnableWatchdogTimeOutCmd_CanExecute);

        public static readonly RoutedUICommand FreeStackOnTerminateThreadCmd = new RoutedUICommand("Free related RTX64 Stacks allocations when a process forcily terminate a thread", "FreeStackOnTerminateThreadCmd", typeof(RoutedCommands));
        private static readonly CommandBinding FreeStackOnTerminateThreadCmdBinding = new CommandBinding(RoutedCommands.FreeStackOnTerminateThreadCmd, FreeStackOnTerminateThreadCmd_Executed, FreeStackOnTerminateThreadCmd_CanExecute);

        public static readonly RoutedUICommand HalTimerPeriodCmd = new RoutedUICommand("Hal Timer period", "HalTimerPeriodCmd", typeof(RoutedCommands));
        private static readonly CommandBinding HalTimerPeriodCmdBinding = new CommandBinding(RoutedCommands.HalTimerPeriodCmd, HalTimerPeriodCmd_Executed, HalTimerPeriodCmd_CanExecute);

        public static readonly RoutedUICommand LaunchActivationUtilityCmd = new RoutedUICommand("Launch Activation Utility", "LaunchActivationUtilityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchActivationUtilityCmdBinding = new CommandBinding(RoutedCommands.LaunchActivationUtilityCmd, LaunchActivationUtilityCmd_Executed, LaunchActivationUtilityCmd_CanExecute);


        /// <summary>
        /// Created unsignaled, so a waiter blocks until Set is called. Being an AutoResetEvent,
        /// each Set releases only one waiter and then resets, so every waiter needs its own Set.
        /// </summary>
        public static System.Threading.AutoResetEvent AllowClose = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Null until assigned elsewhere. Code reading resources from it must run after that
        /// assignment.
        /// </summary>
        public static ResourceDictionary ControlPanelResourceDict;
        /// <summary>
        /// Shared lock object for stack operations. It is readonly so every caller locks on the
        /// same instance.
        /// </summary>
        private static readonly object StackLock = new object();

        public static readonly RoutedUICommand LaunchControlPanelCmd = new RoutedUICommand("Launch Control Panel", "LaunchControlPanelCmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchControlPanelCmdBinding = new CommandBinding(RoutedCommands.LaunchControlPanelCmd, LaunchControlPanelCmd_Executed, LaunchControlPanelCmd_CanExecute);

        public static readonly RoutedUICommand LaunchRelativeShellCmd = new RoutedUICommand("Launch a relative shell", "LaunchRelativeShellCmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRelativeCmdBinding = new CommandBinding(RoutedCommands.LaunchRelativeShellCmd, LaunchRelativeShellCmd_Executed, LaunchRelativeShellCmd_CanExecute);

        /// <summary>
        /// A plain RoutedCommand has no Text property, so any UI label for this command has to be
        /// supplied by the control.
        /// </summary>
        public static readonly RoutedCommand LaunchRtx64AnalyzerCmd = new RoutedCommand("Launch RTX64 Analyzer Cmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRtx64AnalyzerCmdBinding = new CommandBinding(RoutedCommands.LaunchRtx64AnalyzerCmd, LaunchRtx64AnalyzerCmd_Executed, LaunchRtx64AnalyzerCmd_CanExecute);

        public static readonly RoutedCommand LaunchRtx64MonitorCmd = new RoutedCommand("Launch RTX64 Monitor", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRtx64MonitorCmdBinding = new CommandBinding(RoutedCommands.LaunchRtx64MonitorCmd, LaunchRtx64MonitorCmd_Executed, LaunchRt64MonitorCmd_CanExecute);

        public static readonly RoutedCommand LaunchRtx64TaskManagerCmd = new RoutedCommand("Launch RTX64 Task Manager", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchRtx64TaskManagerCmdBinding = new CommandBinding(RoutedCommands.LaunchRtx64TaskManagerCmd, LaunchRtx64TaskManagerCmd_Executed, LaunchRtx64TaskManagerCmd_CanExecute);

        public static readonly RoutedUICommand LaunchShellCmd = new RoutedUICommand("Launch a shell", "LaunchShellCmd", typeof(RoutedCommands));
        private static readonly CommandBinding LaunchShellCmdBinding = new CommandBinding(RoutedCommands.LaunchShellCmd, LaunchShellCmd_Executed, LaunchShellCmd_CanExecute);

        public static readonly RoutedUICommand NetworkInterfaceLinkStatusIdealProcessorCmd = new RoutedUICommand("Set the Network Interface Link Status Ideal Processor", "NetworkInterfaceLinkStatusIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NetworkInterfaceLinkStatusIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.NetworkInterfaceLinkStatusIdealProcessorCmd, NetworkInterfaceLinkStatusIdealProcessorCmd_Executed, NetworkInterfaceLinkStatusIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand MbaPriorityCmd = new RoutedUICommand("Set MBA Priority", "MbaPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MbaPriorityCmdBinding = new CommandBinding(RoutedCommands.MbaPriorityCmd, MbaPriorityCmd_Executed, MbaPriorityCmd_CanExecute);

        /// <summary>
        /// The registered Name is "AddIpv4ConfigurationCmd", the same string used by
        /// AddIpv4ConfigurationCmd and NalModifyIpv4ConfigurationCmd. Name lookups therefore cannot
        /// tell these three apart; only the field references distinguish them.
        /// </summary>
        public static readonly RoutedUICommand ModifyIpv4ConfigurationCmd = new RoutedUICommand("Modify a Ipv4 configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ModifyIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.ModifyIpv4ConfigurationCmd, ModifyIpv4ConfigurationCmdBinding_Executed, ModifyIpv4ConfigurationCmdBinding_CanExecute);

        public static readonly RoutedUICommand MonitorAutoRotateLogFilesCmd = new RoutedUICommand("RTMemoLogger should automatically rotate log files", "MonitorAutoRotateLogFilesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorAutoRotateLogFilesCmdBinding = new CommandBinding(RoutedCommands.MonitorAutoRotateLogFilesCmd, MonitorAutoRotateLogFilesCmd_Executed, MonitorAutoRotateLogFilesCmd_CanExecute);

        public static readonly RoutedUICommand MonitorAutoStartCmd = new RoutedUICommand("RTMemoLogger should start automatically if present", "MonitorAutoStartCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorAutoStartCmdBinding = new CommandBinding(RoutedCommands.MonitorAutoStartCmd, MonitorAutoStartCmd_Executed, MonitorAutoStartCmd_CanExecute);

        public static readonly RoutedUICommand MonitorEnablePresetEventsCmd = new RoutedUICommand("RTX64 Monitor should enable preset events", "MonitorEnablePresetEventsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorEnablePresetEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorEnablePresetEventsCmd, MonitorEnablePresetEventsCmd_Executed, MonitorEnablePresetEventsCmd_CanExecute);

        public static readonly RoutedUICommand MonitorEnableAllEventsCmd = new RoutedUICommand("RTX64 Monitor should enable all events", "MonitorEnableAllEventsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorEnableAllEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorEnableAllEventsCmd, MonitorEnableAllEventsCmd_Executed, MonitorEnableAllEventsCmd_CanExecute);


        public static readonly RoutedUICommand MonitorEnableCmd = new RoutedUICommand("Monitor RTX64 Rtlogger", "MonitorEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorEnableCmdBinding = new CommandBinding(RoutedCommands.MonitorEnableCmd, MonitorEnableCmd_Executed, MonitorEnableCmd_CanExecute);

        public static readonly RoutedUICommand MonitorEnableEventCmd = new RoutedUICommand("Enable specified event by id", "MonitorEnableEventCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorEnableEventCmdBinding = new CommandBinding(RoutedCommands.MonitorEnableEventCmd, MonitorEnableEventCmd_Executed, MonitorEnableEventCmd_CanExecute);

        public static readonly RoutedUICommand MonitorLogFolderCmd = new RoutedUICommand("RTX64 Monitor should write to this log folder", "MonitorLogFolderCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorLogFolderCmdBinding = new CommandBinding(RoutedCommands.MonitorLogFolderCmd, MonitorLogFolderCmd_Executed, MonitorLogFolderCmd_CanExecute);

        public static readonly RoutedUICommand MonitorLogFolderSizeMaxCmd = new RoutedUICommand("RTX64 Monitor should keep at most those log bytes in the log folder", "MonitorLogFolderSizeMaxCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorLogFolderSizeMaxCmdBinding = new CommandBinding(RoutedCommands.MonitorLogFolderSizeMaxCmd, MonitorLogFolderSizeMaxCmd_Executed, MonitorLogFolderSizeMaxCmd_CanExecute);

        public static readonly RoutedUICommand MonitorLogSizeMaxCmd = new RoutedUICommand("RTX64 Monitor should use at most this many bytes for its log files", "MonitorLogSizeMaxCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorLogSizeMaxCmdBinding = new CommandBinding(RoutedCommands.MonitorLogSizeMaxCmd, MonitorLogSizeMaxCmd_Executed, MonitorLogSizeMaxCmd_CanExecute);

        public static readonly RoutedUICommand MonitorMaxNumberOfEventsCmd = new RoutedUICommand("Change the maximum number of events allowed in the circular buffer", "MonitorMaxNumberOfEventsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorMaxNumberOfEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorMaxNumberOfEventsCmd, MonitorMaxNumberOfEventsCmd_Executed, MonitorMaxNumberOfEventsCmd_CanExecute);

        public static readonly RoutedUICommand MonitorMtbSizeCmd = new RoutedUICommand("RTX64 Monitor should have this message buffer size", "MonitorMtbSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorMtbSizeCmdBinding = new CommandBinding(RoutedCommands.MonitorMtbSizeCmd, MonitorMtbSizeCmd_Executed, MonitorMtbSizeCmd_CanExecute);

        public static readonly RoutedUICommand MonitorNumberOfPreTriggerEventsCmd = new RoutedUICommand("Change the maximum number of pre-events captured before a trigger is matched", "MonitorNumberOfPreTriggerEventsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding MonitorNumberOfPreTriggerEventsCmdBinding = new CommandBinding(RoutedCommands.MonitorNumberOfPreTriggerEventsCmd, MonitorNumberOfPreTriggerEventsCmd_Executed, MonitorNumberOfPreTriggerEventsCmd_CanExecute);

        public static readonly RoutedUICommand NALExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("NAL extension MSpace Pool minimum size", "NALMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NALExtMSpacePoolMinimumSizeCmdBinding = new CommandBinding(RoutedCommands.NALExtMSpacePoolMinimumSizeCmd, NALExtMSpacePoolMinimumSizeCmd_Executed, NALExtMSpacePoolMinimumSizeCmd_CanExecute);

        public static readonly RoutedUICommand NalFilterDriverEnableCmd = new RoutedUICommand("NAL FilterDriver enable", "NalFilterDriverEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NalFilterDriverEnableCmdBinding = new CommandBinding(RoutedCommands.NalFilterDriverEnableCmd, NalFilterDriverEnableCmd_Executed, NalFilterDriverEnableCmd_CanExecute);


        public static readonly RoutedUICommand SetNalInterfaceEnableCmd = new RoutedUICommand("Change state of NetworkInterfaceEnable(NEW)", "SetNalNetworkinterfaceEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalInterfaceEnableCmdBinding = new CommandBinding(RoutedCommands.SetNalInterfaceEnableCmd, SetNalInterfaceEnableCmd_Executed, SetNalInterfaceEnableCmd_CanExecute);

        /// <summary>
        /// Shares its Name string with the Add and Modify IPv4 commands above.
        /// </summary>
        public static readonly RoutedUICommand NalModifyIpv4ConfigurationCmd = new RoutedUICommand("Modify a Ipv4 :NAL", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NalModifyIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.NalModifyIpv4ConfigurationCmd, ModifyNalConfigurationCmdBinding_Executed, NalModifyIpv4ConfigurationCmdBinding_CanExecute);

        public static readonly RoutedUICommand NALMSpacePoolExpandSizeCmd = new RoutedUICommand("NAL MSpace expand size", "NALMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NALMSpacePoolExpandSizeCmdBinding = new CommandBinding(RoutedCommands.NALMSpacePoolExpandSizeCmd, NALMSpacePoolExpandSizeCmd_Executed, NALMSpacePoolExpandSizeCmd_CanExecute);

        public static readonly RoutedUICommand NALMSpacesPoolExpandableCmd = new RoutedUICommand("NAL MSpace Pool expandable", "NALMSpacePoolExpandableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NALMSpacesPoolExpandableCmdBinding = new CommandBinding(RoutedCommands.NALMSpacesPoolExpandableCmd, NALMSpacePoolExpandableCmd_Executed, NALMSpacePoolExpandableCmd_CanExecute);

        public static readonly RoutedUICommand SetNalIdealProcessorCmd = new RoutedUICommand("Set the Nal Ideal Processor", "SetNalIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetNalIdealProcessorCmd, SetNalIdealProcessorCmd_Executed, SetNalIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand NalSetTransmitCompleteIdealProcCmd = new RoutedUICommand("Set the Nal Transmit Complete Ideal Processor", "SetNalTransmitCompleteIdealProcCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NalSetTransmitCompleteIdealProcCmdBinding = new CommandBinding(RoutedCommands.NalSetTransmitCompleteIdealProcCmd, SetNalTransmitCompleteIdealProcCmd_Executed, SetNalTransmitCompleteIdealProcCmd_CanExecute);

        public static readonly RoutedUICommand NalSetTransmitCompleteThreadPriorityCmd = new RoutedUICommand("Set the Nal Transmit Complete Thread Priority", "SetNalTransmitCompleteThreadPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NalSetTransmitCompleteThreadPriorityCmdBinding = new CommandBinding(RoutedCommands.NalSetTransmitCompleteThreadPriorityCmd, SetNalTransmitCompleteThreadPriorityCmd_Executed, SetNalTransmitCompleteThreadPriorityCmd_CanExecute);

        public static readonly RoutedCommand NavigateToPageCmd = new RoutedCommand("NavigateToPageCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NavigateToPageCmdBinding = new CommandBinding(RoutedCommands.NavigateToPageCmd, NavigateToPageCmd_Executed, NavigateToPageCmd_CanExecute);

        public static readonly RoutedUICommand NetworkTCPIPMemorySizeCmd = new RoutedUICommand("Network TCPIP Memory size", "NetworkTCPIPMemorySizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding NetworkTCPIPMemorySizeCmdBinding = new CommandBinding(RoutedCommands.NetworkTCPIPMemorySizeCmd, NetworktTCPIPMemorySizeCmd_Executed, NetworkTCPIPMemorySizeCmd_CanExecute);

        public static readonly RoutedUICommand OpenHelpCmd = new RoutedUICommand("Open a specified help file", "OpenHelpCmd", typeof(RoutedCommands));
        private static readonly CommandBinding OpenHelpCmdBinding = new CommandBinding(RoutedCommands.OpenHelpCmd, OpenHelpCmd_Executed, OpenHelpCmd_CanExecute);

        public static readonly RoutedUICommand PriorityInversionEnabledCmd = new RoutedUICommand("Change Priority Inversion attribute setting", "PriorityInversionCmd", typeof(RoutedCommands));
        private static readonly CommandBinding PriorityInversionenabledCmdBinding = new CommandBinding(RoutedCommands.PriorityInversionEnabledCmd, PriorityInversionEnabledCmd_Executed, PriorityInversionEnabledCmd_CanExecute);

        public static readonly RoutedUICommand ProcessIntMSpacePoolMinSizeCmd = new RoutedUICommand("Process Internal MSpace Pool minimum size", "ProcessIntMSpacePoolMinSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ProcessIntMSpacePoolMinSizeCmdBinding = new CommandBinding(RoutedCommands.ProcessIntMSpacePoolMinSizeCmd, ProcessIntMSpacePoolMinSizeCmd_Executed, ProcessIntMSpacePoolMinSizeCmd_CanExecute);

        public static readonly RoutedUICommand ProcessMSpacePoolExpandSizeCmd = new RoutedUICommand("Process MSpace Pool expand size", "ProcessMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ProcessMSpaceExpandSizeCmdBinding = new CommandBinding(RoutedCommands.ProcessMSpacePoolExpandSizeCmd, ProcessMSpacePoolExpandSizeCmd_Executed, ProcessMSpacePoolExpandSizeCmd_CanExecute);

        public static readonly RoutedUICommand ProcessMSpacePoolMinSizeCmd = new RoutedUICommand("Process MSpace Pool minimum size", "ProcessMSpacePoolMinSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ProcessMSpacePoolMinSizeCmdBinding = new CommandBinding(RoutedCommands.ProcessMSpacePoolMinSizeCmd, ProcessMSpacePoolMinSizeCmd_Executed, ProcessMSpacePoolMinSizeCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceReceiveIdealProcessorCmd = new RoutedUICommand("Set the Network Interface Receive Ideal Processor", "SetNetworkInterfaceReceiveIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceReceiveIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceReceiveIdealProcessorCmd, SetNetworkInterfaceReceiveIdealProcessorCmd_Executed, SetNetworkInterfaceReceiveIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceReceivePriorityCmd = new RoutedUICommand("Set the Network Interface Receive Queue Priority", "SetNetworkInterfaceReceivePriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceReceivePriorityCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceReceivePriorityCmd, SetNetworkInterfaceReceivePriorityCmd_Executed, SetNetworkInterfaceReceivePriorityCmd_CanExecute);


        public static readonly RoutedUICommand RemoteDebuggerEnableCmd = new RoutedUICommand("Enable or disable the Remote Debugger", "RemoteDebuggerEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RemoteDebuggerEnableCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerEnableCmd, RemoteDebuggerEnableCmd_Executed, RemoteDebuggerEnableCmd_CanExecute);

        public static readonly RoutedUICommand RemoteDebuggerRefreshServiceCmd = new RoutedUICommand("Refresh the list of available Remote Debugger Services", "RemoteDebuggerRefreshServiceCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RemoteDebuggerRefreshServiceCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerRefreshServiceCmd, RemoteDebuggerRefreshServiceCmd_Executed, RemoteDebuggerRefreshServiceCmd_CanExecute);

        public static readonly RoutedUICommand RemoteDebuggerTargetIPCmd = new RoutedUICommand("IP address of target machine for the Remote Debugger Service", "RemoteDebuggerTargetIPCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RemoteDebuggerTargetIPCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerTargetIPCmd, RemoteDebuggerTargetIPCmd_Executed, RemoteDebuggerTargetIPCmd_CanExecute);

        public static readonly RoutedUICommand RemoteDebuggerTargetPortCmd = new RoutedUICommand("Port address of target machine for the Remote Debugger Service", "RemoteDebuggerTargetPortCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RemoteDebuggerTargetPortCmdBinding = new CommandBinding(RoutedCommands.RemoteDebuggerTargetPortCmd, RemoteDebuggerTargetPortCmd_Executed, RemoteDebuggerTargetPortCmd_CanExecute);

        public static readonly RoutedUICommand RemoveIpv4ConfigurationCmd = new RoutedUICommand("Remove a Ipv4 configuration", "RemoveIpv4ConfigurationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RemoveIpv4ConfigurationCmdBinding = new CommandBinding(RoutedCommands.RemoveIpv4ConfigurationCmd, RemoveIpv4ConfigurationCmd_Executed, RemoveIpv4ConfigurationCmd_CanExecute);

        public static readonly RoutedCommand RestartNalCmd = new RoutedCommand("RestartNalCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RestartNalCmdBinding = new CommandBinding(RoutedCommands.RestartNalCmd, RestartNalCmd_Executed, RestartNalCmd_CanExecute);

        public static readonly RoutedUICommand RdtEnableCmd = new RoutedUICommand("Enable RDT Teleprinter trace", "RdtEnableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RdtEnableCommandCmdBinding = new CommandBinding(RoutedCommands.RdtEnableCmd, RdtEnableCmd_Executed, RdtEnableCmd_CanExecute);

        public static readonly RoutedUICommand SearchPathCmd = new RoutedUICommand("Add a search path to the process working path", "SearchPathCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SearchPathCmdBinding = new CommandBinding(RoutedCommands.SearchPathCmd, SearchPathCmd_Executed, SearchPathCmd_CanExecute);

        public static readonly RoutedUICommand ServerAutoCloseCmd = new RoutedUICommand("Rtx64 server should close automatically when the service is stopped", "ServerAutoCloseCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerAutoCloseCmdBinding = new CommandBinding(RoutedCommands.ServerAutoCloseCmd, ServerAutoCloseCmd_Executed, ServerAutoCloseCmd_CanExecute);

        public static readonly RoutedUICommand ServerDisplayBufferSizeCmd = new RoutedUICommand("Rtx64 server should use at most this many rows in the message host console", "ServerDisplayBufferSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerDisplayBufferSizeCmdBinding = new CommandBinding(RoutedCommands.ServerDisplayBufferSizeCmd, ServerDisplayBufferSizeCmd_Executed, ServerDisplayBufferSizeCmd_CanExecute);

        public static readonly RoutedUICommand ServerDisplayConsoleCmd = new RoutedUICommand("Display Console", "ServerDisplayConsoleCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerDisplayConsoleCmdBinding = new CommandBinding(RoutedCommands.ServerDisplayConsoleCmd, ServerDisplayConsoleCmd_Executed, ServerDisplayConsoleCmd_CanExecute);

        public static readonly RoutedUICommand ServerLogFolderCmd = new RoutedUICommand("Rtx64 Server should write to this log folder", "ServerLogFolderCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerLogFolderCmdBinding = new CommandBinding(RoutedCommands.ServerLogFolderCmd, ServerLogFolderCmd_Executed, ServerLogFolderCmd_CanExecute);

        public static readonly RoutedUICommand ServerLogFolderMaxSizeCmd = new RoutedUICommand("Rtx64 server should keep at most this many logs bytes in the log folder", "ServerLogFolderMaxSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerLogFolderMaxSizeCmdBinding = new CommandBinding(RoutedCommands.ServerLogFolderMaxSizeCmd, ServerLogFolderMaxSizeCmd_Executed, ServerLogFolderMaxSizeCmd_CanExecute);

        public static readonly RoutedUICommand ServerLogOutputCmd = new RoutedUICommand("Rtx64 server should write log output to", "ServerLogOutputCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerLogOutputCmdBinding = new CommandBinding(RoutedCommands.ServerLogOutputCmd, ServerLogOutputCmd_Executed, ServerLogOutputCmd_CanExecute);

        public static readonly RoutedUICommand ServerStartMinimizedCmd = new RoutedUICommand("Rtx64 server should start minimized", "ServerStartMinimizedCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerStartMinimizedCmdBinding = new CommandBinding(RoutedCommands.ServerStartMinimizedCmd, ServerStartMinimizedCmd_Executed, ServerStartMinimizedCmd_CanExecute);

        public static readonly RoutedUICommand ServerTCPPortCmd = new RoutedUICommand("Rtx64 server should listen on this TCP port", "ServerTCPPortCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerTCPPortCmdBinding = new CommandBinding(RoutedCommands.ServerTCPPortCmd, ServerTCPPortCmd_Executed, ServerTCPPortCmd_CanExecute);

        public static readonly RoutedUICommand ServerUsePerProcessConsolesCmd = new RoutedUICommand("Rtx64 server should use allocate a new console for each process", "ServerUsePerProcessConsolesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ServerUsePerProcessConsolesCmdBinding = new CommandBinding(RoutedCommands.ServerUsePerProcessConsolesCmd, ServerUsePerProcessConsolesCmd_Executed, ServerUsePerProcessConsolesCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceDeviceinstanceIdCmd = new RoutedUICommand("Set the Network Interface Device instance Id", "SetNetworkInterfaceDeviceinstanceIdCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceDeviceinstanceIdCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceDeviceinstanceIdCmd, SetNetworkInterfaceDeviceinstanceIdCmd_Executed, SetNetworkInterfaceDeviceinstanceIdCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceFriendlyNameCmd = new RoutedUICommand("Set the Network Interface Friendly Name", "SetNetworkInterfaceFriendlyNameCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceFriendlyNameCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceFriendlyNameCmd, SetNetworkInterfaceFriendlyNameCmd_Executed, SetNetworkInterfaceFriendlyNameCmd_CanExecute);

        public static readonly RoutedUICommand RequestLocalMemoryCmd = new RoutedUICommand("Request Local Memory Cmd", "RequestLocalMemoryCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RequestLocalMemoryCmdBinding = new CommandBinding(RoutedCommands.RequestLocalMemoryCmd, RequestLocalMemoryCmd_Executed, RequestLocalMemoryCmd_CanExecute);

        /// <summary>
        /// Relative to the local-machine hive and ends in a backslash, so a value or subkey name
        /// can be appended directly. For example, appending NonPagedPoolAvailableName gives
        /// "...\RTX64\NonPagedPoolAvailablePercent".
        /// </summary>
        public static readonly string RTX64CurrentControlSetRegPath = @"SYSTEM\CurrentControlSet\Control\RennoLix\RTX64\";

        /// <summary>
        /// Registry value name, read under RTX64CurrentControlSetRegPath.
        /// </summary>
        public static readonly string NonPagedPoolAvailableName = "NonPagedPoolAvailablePercent";

        /// <summary>
        /// Registry value name, read under RTX64CurrentControlSetRegPath.
        /// </summary>
        public static readonly string NonPagedPoolPercentUsedByWindowsName = "NonPagedPoolPercentUsedByWindows";

        public static readonly RoutedCommand ResetPageDefaultsCmd = new RoutedCommand("ResetPageDefaultsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ResetPageDefaultsCmdBinding = new CommandBinding(RoutedCommands.ResetPageDefaultsCmd, ResetPageDefaultsCmd_Executed, ResetPageDefaultsCmd_CanExecute);

        /// <summary>
        /// The registered Name is "RestarComputerCmd". Name-based lookups must use that exact
        /// spelling.
        /// </summary>
        public static readonly RoutedUICommand RestartComputerCmd = new RoutedUICommand("Restart computer", "RestarComputerCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RestartComputerCmdBinding = new CommandBinding(RoutedCommands.RestartComputerCmd, RestartComputerCmd_Executed, RestartComputerCmd_CanExecute);

        /// <summary>
        /// Constructed without an owner type, unlike most commands in this class.
        /// </summary>
        public static readonly RoutedCommand RestartStackCmd = new RoutedCommand("RestartStackCmd");
        private static readonly CommandBinding RestartStackCmdBinding = new CommandBinding(RoutedCommands.RestartStackCmd, RestartStackCmd_Executed, RestartStackCmd_CanExecute);

        /// <summary>
        /// Second shared lock object, separate from StackLock, so holding one does not block code
        /// that takes the other.
        /// </summary>
        private static readonly object ProgLock = new object();

        public static readonly RoutedCommand RestartSubsystemCmd = new RoutedCommand("RestartSubsystemCmd", typeof(RoutedCommands));
        private static readonly CommandBinding RestartSubsystemCmdBinding = new CommandBinding(RoutedCommands.RestartSubsystemCmd, RestartSubsystemCmd_Executed, RestartSubsystemCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceGatewayCmd = new RoutedUICommand("Set the Network Interface Gateway", "SetNetworkInterfaceGatewayCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceGatewayCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceGatewayCmd, SetNetworkInterfaceGatewayCmd_Executed, SetNetworkInterfaceGatewayCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceSpeedDuplexCmd = new RoutedUICommand("Set the Network Interface Speed Duplex", "SetNetworkInterfaceSpeedDuplexCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceSpeedDuplexCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceSpeedDuplexCmd, SetNetworkInterfaceSpeedDuplexCmd_Executed, SetNetworkInterfaceSpeedDuplexCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceInterruptTypeCmd = new RoutedUICommand("Set the Network Interface Interrupt Type", "SetNetworkInterfaceInterruptTypeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceInterrupTypeCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceInterruptTypeCmd, SetNetworkInterfaceInterruptTypeCmd_Executed, SetNetworkInterfaceInterruptTypeCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceInterruptPriorityCmd = new RoutedUICommand("Set the Network Interface Interrupt Priority", "SetNetworkInterfaceInterruptPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceInterruptPriorityCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceInterruptPriorityCmd, SetNetworkInterfaceInterruptPriorityCmd_Executed, SetNetworkInterfaceInterruptPriorityCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceInterruptIdealProcessorCmd = new RoutedUICommand("Set the Network Interface Interrupt Ideal Processor", "SetNetworkInterfaceInterruptIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceInteruptIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceInterruptIdealProcessorCmd, SetNetworkInterfaceInterruptIdealProcessorCmd_Executed, SetNetworkInterfaceInterruptIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceIpV4AddressCmd = new RoutedUICommand("Set the Network Interface IpV4 Address", "SetNetworkInterfaceIpV4AddressCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceIpV4AddressCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceIpV4AddressCmd, SetNetworkInterfaceIpV4AddressCmd_Executed, SetNetworkInterfaceIpV4AddressCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceIpV6AddressCmd = new RoutedUICommand("Set the Network Interface IpV6 Address", "SetNetworkInterfaceIpV6AddressCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceIpV6AddressCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceIpV6AddressCmd, SetNetworkInterfaceIpV6AddressCmd_Executed, SetNetworkInterfaceIpV6AddressCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceIpv6PrefixCmd = new RoutedUICommand("Set the Network Interface Ipv6 Prefix", "SetNetworkInterfaceIpv6PrefixCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceIpv6PrefixCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceIpv6PrefixCmd, SetNetworkInterfaceIpv6PrefixCmd_Executed, SetNetworkInterfaceIpv6PrefixCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceLinkStatusCmd = new RoutedUICommand("Set the Network Interface Link Status", "SetNetworkInterfaceLinkStatusCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceLinkStatusCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceLinkStatusCmd, SetNetworkInterfaceLinkStatusCmd_Executed, SetNetworkInterfaceLinkStatusCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceLinkStatusPriorityCmd = new RoutedUICommand("Set the Network Interface Link Status Priority", "SetNetworkInterfaceLinkStatusPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceLinkStatusPriorityCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceLinkStatusPriorityCmd, SetNetworkInterfaceLinkStatusPriorityCmd_Executed, SetNetworkInterfaceLinkStatusPriorityCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceMtuCmd = new RoutedUICommand("Set the Network Interface Max Transmission Unit", "SetNetworkInterfaceMtuCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceMtuCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceMtuCmd, SetNetworkInterfaceMtuCmd_Executed, SetNetworkInterfaceMtuCmd_CanExecute);

        public static readonly RoutedUICommand SetNalFilterDriverCmd = new RoutedUICommand("Change state of NalFilterDriver", "SetNalFilterDriverCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalFilterDriverCmdBinding = new CommandBinding(RoutedCommands.SetNalFilterDriverCmd, SetNalFilterDriverCmd_Executed, SetNalFilterDriverCmd_CanExecute);

        public static readonly RoutedUICommand SetNalInterfaceSupportTcpIpCmd = new RoutedUICommand("Change support for TCP/IP", "SetNalInterfaceSupportTcpIpCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalInterfaceSupportTcpIpCmdBinding = new CommandBinding(RoutedCommands.SetNalInterfaceSupportTcpIpCmd, SetNalInterfaceSupportTcpIpCmd_Executed, SetNalInterfaceSupportTcpIpCmd_CanExecute);

        public static readonly RoutedUICommand SetNalMaximumPacketSizeCmd = new RoutedUICommand("Setting maximum packet size in network :next session/subsystem", "SetNalMaximumPacketSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNalMaximumPacketSizeCmdBinding = new CommandBinding(RoutedCommands.SetNalMaximumPacketSizeCmd, SetNalMaximumPacketSizeCmd_Executed, SetNalMaximumPacketSizeCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceNetMaskCmd = new RoutedUICommand("Set the Network Interface Net Mask", "SetNetworkInterfaceNetMaskCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNetMaskCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceNetMaskCmd, SetNetworkInterfaceNetMaskCmd_Executed, SetNetworkInterfaceNetMaskCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkDefaultReceiveQueueCmd = new RoutedUICommand("Set the Network Default Receive Queue", "SetNetworkDefaultReceiveQueueCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkDefaultReceiveQueueCmdBinding = new CommandBinding(RoutedCommands.SetNetworkDefaultReceiveQueueCmd, SetNetworkDefaultReceiveQueueCmd_Executed, SetNetworkDefaultReceiveQueueCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceDriverCmd = new RoutedUICommand("Set the Network Interface Driver", "SetNetworkInterfaceDriverCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceDriverCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceDriverCmd, SetNetworkInterfaceDriverCmd_Executed, SetNetworkInterfaceDriverCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceNumReceiveQueuesCmd = new RoutedUICommand("Set the Network Interface Number of Receive Queues", "SetNetworkInterfaceNumReceiveQueuesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNumReceiveQueuesCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceNumReceiveQueuesCmd, SetNetworkInterfaceNumReceiveQueuesCmd_Executed, SetNetworkInterfaceNumReceiveQueuesCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceNumTransmitQueuesCmd = new RoutedUICommand("Set the Network Interface Number of Transmit Queues", "SetNetworkInterfaceNumTransmitQueuesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNumTransmitQueuesCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceNumTransmitQueuesCmd, SetNetworkInterfaceNumTransmitQueuesCmd_Executed, SetNetworkInterfaceNumTransmitQueuesCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceNumReceiveBuffersCmd = new RoutedUICommand("Set the Network Interface Number of Receive Buffers", "SetNetworkInterfaceNumReceiveBuffersCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNumReceiveBuffersCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceNumReceiveBuffersCmd, SetNetworkInterfaceNumReceiveBuffersCmd_Executed, SetNetworkInterfaceNumReceiveBuffersCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfaceNumTransmitBuffersCmd = new RoutedUICommand("Set the Network Interface Number of Transmis Buffers", "SetNetworkInterfaceNumTransmitBuffersCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfaceNumTransmitBuffersCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfaceNumTransmitBuffersCmd, SetNetworkInterfaceNumTransmitBuffersCmd_Executed, SetNetworkInterfaceNumTransmitBuffersCmd_CanExecute);

        public static readonly RoutedUICommand SetNetworkInterfacePciBusLocationCmd = new RoutedUICommand("Set the Network Interface Pci Bus Location", "SetNetworkInterfacePciBusLocationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetNetworkInterfacePciBusLocationCmdBinding = new CommandBinding(RoutedCommands.SetNetworkInterfacePciBusLocationCmd, SetNetworkInterfacePciBusLocationCmd_Executed, SetNetworkInterfacePciBusLocationCmd_CanExecute);

        public static readonly RoutedUICommand StackIpReassemblyTimeoutCmd = new RoutedUICommand("Stack Ip Reassembly Time out", "StackIpReassemblyTimeoutCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackIpReassemblyTimeoutCmdBinding = new CommandBinding(RoutedCommands.StackIpReassemblyTimeoutCmd, StackIpReassemblyTimeoutCmd_Executed, StackIpReassemblyTimeoutCmd_CanExecute);

        public static readonly RoutedUICommand SetStackIdealProcessorCmd = new RoutedUICommand("Set the Stack Ideal Processor", "SetStackIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetStackIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetStackIdealProcessorCmd, SetStackIdealProcessorCmd_Executed, SetStackIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand StackIpFragmentTimeoutCmd = new RoutedUICommand("Stack Ip Fragment Time out", "StackIpFragmentTimeoutCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackIpFragmentTimeoutCmdBinding = new CommandBinding(RoutedCommands.StackIpFragmentTimeoutCmd, StackIpFragmentTimeoutCmd_Executed, StackIpFragmentTimeoutCmd_CanExecute);

        public static readonly RoutedUICommand StackMaxArpEntriesCmd = new RoutedUICommand("Stack Max ARP Entries", "StackMaxArpEntriesCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMaxArpEntriesCmdBinding = new CommandBinding(RoutedCommands.StackMaxArpEntriesCmd, StackMaxArpEntriesCmd_Executed, StackMaxArpEntriesCmd_CanExecute);

        public static readonly RoutedUICommand StackMaxConcurrencyCmd = new RoutedUICommand("Stack Max Concurrency", "StackMaxConcurrencyCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMaxConcurrencyCmdBinding = new CommandBinding(RoutedCommands.StackMaxConcurrencyCmd, StackMaxConcurrencyCmd_Executed, StackMaxConcurrencyCmd_CanExecute);

        public static readonly RoutedUICommand StackMaxSocketsCmd = new RoutedUICommand("Stack Max Sockets", "StackMaxSocketsCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMaxSocketsCmdBinding = new CommandBinding(RoutedCommands.StackMaxSocketsCmd, StackMaxSocketsCmd_Executed, StackMaxSocketsCmd_CanExecute);

        public static readonly RoutedUICommand StackMemoryAllocationCmd = new RoutedUICommand("Stack Memory Allocation", "StackMemoryAllocationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMemoryAllocationCmdBinding = new CommandBinding(RoutedCommands.StackMemoryAllocationCmd, StackMemoryAllocationCmd_Executed, StackMemoryAllocationCmd_CanExecute);

        public static readonly RoutedUICommand StackMTUCmd = new RoutedUICommand("Stack MTU", "StackMTUCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackMTUCmdBinding = new CommandBinding(RoutedCommands.StackMTUCmd, StackMTUCmd_Executed, StackMTUCmd_CanExecute);

        public static readonly RoutedUICommand SetStackPriorityCmd = new RoutedUICommand("Set the Stack Priority", "SetStackPriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetStackPriorityCmdBinding = new CommandBinding(RoutedCommands.SetStackPriorityCmd, SetStackPriorityCmd_Executed, SetStackPriorityCmd_CanExecute);

        public static readonly RoutedUICommand StackTickIntervalCmd = new RoutedUICommand("Stack Tick Interval", "StackTickIntervalCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackTickIntervalCmdBinding = new CommandBinding(RoutedCommands.StackTickIntervalCmd, StackTickIntervalCmd_Executed, StackTickIntervalCmd_CanExecute);

        public static readonly RoutedUICommand SetStackTimerExecutePriorityCmd = new RoutedUICommand("Set the Stack TImer Execute Priority", "SetStackTimerExecutePriorityCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetStackTimerExecutePriorityCmdBinding = new CommandBinding(RoutedCommands.SetStackTimerExecutePriorityCmd, SetStackTimerExecutePriorityCmd_Executed, SetStackTimerExecutePriorityCmd_CanExecute);

        public static readonly RoutedUICommand SetStackTimerIdealProcessorCmd = new RoutedUICommand("Set the Stack Timer Ideal Processor", "SetStackTimerIdealProcessorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SetStackTimerIdealProcessorCmdBinding = new CommandBinding(RoutedCommands.SetStackTimerIdealProcessorCmd, SetStackTimerIdealProcessorCmd_Executed, SetStackTimerIdealProcessorCmd_CanExecute);

        public static readonly RoutedUICommand StackVerboseModeCmd = new RoutedUICommand("Stack Verbose Mode", "StackVerboseModeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StackVerboseModeCmdBinding = new CommandBinding(RoutedCommands.StackVerboseModeCmd, StackVerboseModeCmd_Executed, StackVerboseModeCmd_CanExecute);

        public static readonly RoutedUICommand StartNetworkwithNalCmd = new RoutedUICommand("Start Network With NAL", "StartNetworkwithNalCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StartNetworkwithNalCmdBinding = new CommandBinding(RoutedCommands.StartNetworkwithNalCmd, StartNetworkwithNalCmd_Executed, StartNetworkwithNalCmd_CanExecute);

        public static readonly RoutedUICommand StartNalWithSubSystemCmd = new RoutedUICommand("StartNalWithSubSystemCmd", "StartNalWithSubSystemCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StartNalWithSubSystemCmdBinding = new CommandBinding(RoutedCommands.StartNalWithSubSystemCmd, StartNalWithSubSystemCmd_Executed, StartNalWithSubSystemCmd_CanExecute);

        /// <summary>
        /// Constructed without an owner type; its binding is declared further down, after
        /// NALWorkerData.
        /// </summary>
        public static readonly RoutedCommand StartStopNALCmd = new RoutedCommand("StartStopNALCmd");
        /// <summary>
        /// Null until a NAL start or stop creates a worker. Callers must check for null before
        /// using it or testing IsBusy.
        /// </summary>
        public static BackgroundWorker NALworker = null;

        /// <summary>
        /// Arguments passed to the NAL background worker: whether this is a start or a stop,
        /// whether the request comes from a subsystem start, and whether to wait for the subsystem.
        /// </summary>
        internal class NALWorkerData
        {
            public bool Starting
            { get; set; }
            public bool StartingFromSubsystem
            { get; set; }
            public bool Waitforsubsystem
            { get; set; }
            public NALWorkerData(bool starting, bool startingFromSubsystem, bool waitforsubsystem)
            {
                this.Starting = starting;
                this.StartingFromSubsystem = startingFromSubsystem;
                this.Waitforsubsystem = waitforsubsystem;
            }
        }
        /// <summary>
        /// Declared after NALWorkerData, but still after StartStopNALCmd, which keeps the
        /// initialization order valid.
        /// </summary>
        private static readonly CommandBinding StartStopNALCmdBinding = new CommandBinding(RoutedCommands.StartStopNALCmd, StartStopNALCmd_Executed, StartStopNALCmd_CanExecute);
        /// <summary>
        /// Shared error flag for the start/stop paths. It is static, so all callers see and
        /// overwrite the same value.
        /// </summary>
        private static bool error;
        public static readonly RoutedCommand StartStopStackCmd = new RoutedCommand("StartStopStackCmd");
        /// <summary>
        /// Null until a stack start or stop creates a worker, like NALworker.
        /// </summary>
        public static BackgroundWorker Stackworker = null;

        /// <summary>
        /// Arguments for the stack background worker, with the same three flags as NALWorkerData.
        /// </summary>
        internal class StackWorkerData
        {
            public bool Starting { get; set; }
            public bool StartingFromSubsystem { get; set; }
            public bool Waitforsubsystem { get; set; }
            public StackWorkerData(bool starting, bool startingFromSubsystem, bool waitforsubsystem)
            {
                this.Starting = starting;
                this.StartingFromSubsystem = startingFromSubsystem;
                this.Waitforsubsystem = waitforsubsystem;
            }
        }
        private static readonly CommandBinding StartStopStackCmdBinding = new CommandBinding(RoutedCommands.StartStopStackCmd, StartStopStackCmd_Executed, StartStopStackCmd_CanExecute);

        /// <summary>
        /// Progress flags, all false at load. They are static and shared, so a start path has to
        /// clear its own flag on every exit, including failures, or it stays set.
        /// </summary>
        internal static bool subsystemIsStarting = false;
        internal static bool nalIsStarting = false;
        internal static bool networkIsStarting = false;


        /// <summary>
        /// Assumes Stopped until a real state is observed.
        /// </summary>
        internal static SubsystemState LastKnownSubsystemState = SubsystemState.Stopped;

        /// <summary>
        /// Executable file names, including the extension. A comparison against these entries must
        /// use the same form: a name without ".exe" will not match.
        /// </summary>
        private static string[] HiddenProcess = new string[] {  "NALShell64.exe",
                                                                "NaServer64.exe",  "RTX64LX Pcap Packet Driver.exe",
                                                                "RtxTapDriver.exe", "RtxTcpip64.exe",
                                                                "sc.exe", "VBoxNetAdpCtl.exe" ,
                                                                "VBoxNetDHCP.exe" , "VBoxService.exe" ,
                                                                "VBoxTray.exe", "vmtoolsd.exe", "wsappx.exe" ,
                                                                "WUDFHost.exe"};

        /// <summary>
        /// False at load; updated elsewhere to track whether the NAL is running.
        /// </summary>
        internal static bool _rtNalIsRunning = false;
        public static readonly RoutedCommand StartSubsystemCmd = new RoutedCommand("StartSubsystemCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StartSubSystemCommandBinding = new CommandBinding(RoutedCommands.StartSubsystemCmd, StartSubsystemCmd_Executed, StartSubsystemCmd_CanExecute);

        public static readonly RoutedUICommand StopatFirstExceptionBehaviorCmd = new RoutedUICommand("Stop At First exception", "StopatFirstExceptionBehaviorCmd", typeof(RoutedCommands));
        private static readonly CommandBinding StopatFirstExceptionBehaviorCmdBinding = new CommandBinding(RoutedCommands.StopatFirstExceptionBehaviorCmd, StopatFirstExceptionBehaviorCmd_Executed, StopatFirstExceptionBehaviorCmd_CanExecute);

        public static readonly RoutedUICommand SubsystemStartupTypeCmd = new RoutedUICommand("Subsystem Startup Type", "SubsystemStartupTypeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SubsystemStartupTypeCmdBinding = new CommandBinding(RoutedCommands.SubsystemStartupTypeCmd, SubsystemStartupTypeCmd_Executed, SubsystemStartupTypeCmd_CanExecute);

        public static readonly RoutedUICommand SystemExtMSpacePoolCommitCmd = new RoutedUICommand("System extension MSpace Pool commit", "SystemMSpaceCommitCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemExtMSpacePoolCommitCmdBinding = new CommandBinding(RoutedCommands.SystemExtMSpacePoolCommitCmd, SystemExtMSpacePoolCommitCmd_Executed, SystemExtMSpacePoolCommitCmd_CanExecute);

        public static readonly RoutedUICommand SystemExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("System extension MSpace Pool minimum size", "SystemMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemExtMSpacePoolMinimumSizeCmdBinding = new CommandBinding(RoutedCommands.SystemExtMSpacePoolMinimumSizeCmd, SystemExtMSpacePoolMinimumSizeCmd_Executed, SystemExtMSpacePoolMinimumSizeCmd_CanExecute);

        public static readonly RoutedUICommand SystemIntMSpacePoolMinSizeCmd = new RoutedUICommand("System Internal MSpace Pool minimum size", "SystemIntMSpacePoolMinSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemIntMSpacePoolMinSizeCmdBinding = new CommandBinding(RoutedCommands.SystemIntMSpacePoolMinSizeCmd, SystemIntMSpacePoolMinSizeCmd_Executed, SystemIntMSpacePoolMinSizeCmd_CanExecute);

        public static readonly RoutedUICommand SystemMSpacePoolExpandableCmd = new RoutedUICommand("System MSpace can be dynamically expanded", "SystemMSpacePoolExpandableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemMSpacePoolExpandableCmdBinding = new CommandBinding(RoutedCommands.SystemMSpacePoolExpandableCmd, SystemMSpacePoolExpandableCmd_Executed, SystemMSpacePoolExpandableCmd_CanExecute);

        public static readonly RoutedUICommand SystemMSpacePoolShrinkableCmd = new RoutedUICommand("System MSpace can be shrinked when expanded", "SystemMSpacePoolShrinkableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemMSpacePoolShrinkableCmdBinding = new CommandBinding(RoutedCommands.SystemMSpacePoolShrinkableCmd, SystemMSpacePoolShrinkableCmd_Executed, SystemMSpacePoolShrinkableCmd_CanExecute);

        public static readonly RoutedUICommand SystemMSpacePoolExpandSizeCmd = new RoutedUICommand("System MSpace Pool expand size", "SystemMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding SystemMSpacePoolExpandSizeCmdBinding = new CommandBinding(RoutedCommands.SystemMSpacePoolExpandSizeCmd, SystemMSpacePoolExpandSizeCmd_Executed, SystemMSpacePoolExpandSizeCmd_CanExecute);

        public static readonly RoutedUICommand TCPIPExtMSpacePoolMinimumSizeCmd = new RoutedUICommand("TCPIP Ext MSpace Pool minimum size", "TCPIPMSpacePoolMinimumSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding TCPIPExtMSpacePoolMinimumSizeCmdBinding = new CommandBinding(RoutedCommands.TCPIPExtMSpacePoolMinimumSizeCmd, TCPIPExtMSpacePoolMinimumSizeCmd_Executed, TCPIPExtMSpacePoolMinimumSizeCmd_CanExecute);

        public static readonly RoutedUICommand TCPIPMSpacesPoolExpandableCmd = new RoutedUICommand("TCPIP MSpace Pool expandable", "TCPIPMSpacePoolExpandableCmd", typeof(RoutedCommands));
        private static readonly CommandBinding TCPIPMSpacesPoolExpandableCmdBinding = new CommandBinding(RoutedCommands.TCPIPMSpacesPoolExpandableCmd, TCPIPMSpacePoolExpandableCmd_Executed, TCPIPMSpacePoolExpandableCmd_CanExecute);

        public static readonly RoutedUICommand TCPIPMSpacesPoolExpandSizeCmd = new RoutedUICommand("TCPIP MSpace expand size", "TCPIPMSpacePoolExpandSizeCmd", typeof(RoutedCommands));
        private static readonly CommandBinding TCPIPMSpacesPoolExpandSizeCmdBinding = new CommandBinding(RoutedCommands.TCPIPMSpacesPoolExpandSizeCmd, TCPIPMSpacePoolExpandSizeCmd_Executed, TCPIPMSpacePoolExpandSizeCmd_CanExecute);

        /// <summary>
        /// The Text describes restart counting rather than process termination. Check the handler
        /// for the real behaviour instead of relying on this label.
        /// </summary>
        public static readonly RoutedUICommand TerminateFaultingProcessOnExceptionCmd = new RoutedUICommand("Devices sets the number of times a Devices will stop and start after an exception is encountered and attempt to restart", "TerminateFaultingProcessOnExceptionCmd", typeof(RoutedCommands));
        private static readonly CommandBinding TerminateFaultingProcessOnExceptionCmdBinding = new CommandBinding(RoutedCommands.TerminateFaultingProcessOnExceptionCmd, TerminateFaultingProcessOnExceptionCmd_Executed, TerminateFaultingProcessOnExceptionCmd_CanExecute);

        public static readonly RoutedUICommand ToggleMonitoringComponentCmd = new RoutedUICommand("Toggle between RTMemoLogger ( Logger ) or RtApl Trace monitoring", "ToggleMonitoringComponentCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ToggleMonitoringComponentCmdBinding = new CommandBinding(RoutedCommands.ToggleMonitoringComponentCmd, ToggleMonitoringComponentCmd_Executed, ToggleMonitoringComponentCmd_CanExecute);

        public static readonly RoutedUICommand UseStructuredExceptionHandlingCmd = new RoutedUICommand("USE Structured Exception Handling", "UseStructuredExceptionHandlingCmd", typeof(RoutedCommands));
        private static readonly CommandBinding UseStructuredExceptionHandlingCmdBinding = new CommandBinding(RoutedCommands.UseStructuredExceptionHandlingCmd, UseStructuredExceptionHandlingCmd_Executed, UseStructuredExceptionHandlingCmd_CanExecute);

        public static readonly RoutedUICommand WatchdogTimeOutCmd = new RoutedUICommand("Watchdog Time out", "WatchdogTimeOutCmd", typeof(RoutedCommands));
        private static readonly CommandBinding WatchdogTimeOutCmdBinding = new CommandBinding(RoutedCommands.WatchdogTimeOutCmd, WatchdogTimeOutCmd_Executed, WatchdogTimeOutCmd_CanExecute);

        public static readonly RoutedUICommand WindowsEnergyPerformanceBiasCmd = new RoutedUICommand("Enable Windows Energy Performance Bias", "WindowsEnergyPerformanceBiasCmd", typeof(RoutedCommands));
        private static readonly CommandBinding WindowsEnergyPerformanceBiasCmdBinding = new CommandBinding(RoutedCommands.WindowsEnergyPerformanceBiasCmd, WindowsEnergyPerformanceBiasCmd_Executed, WindowsEnergyPerformanceBiasCmd_CanExecute);

        public static readonly RoutedUICommand ZeroMemoryOnAllocationCmd = new RoutedUICommand("Zero memory when the reserved kernel memory is allocated", "ZeroMemoryOnAllocationCmd", typeof(RoutedCommands));
        private static readonly CommandBinding ZeroMemoryOnAllocationCmdBinding = new CommandBinding(RoutedCommands.ZeroMemoryOnAllocationCmd, ZeroMemoryOnAllocationCmd_Executed, ZeroMemoryOnAllocationCmd_CanExecute);
        #endregion
    }
}
