/*
 * Checks that the processors assigned to scheduled processes and to the TCP/IP stack and its
 * interfaces lie inside the subsystem's processor mask. The static constructor reads the subsystem
 * and network configuration once and derives a configured flag, the Windows and RTSS processor
 * counts, and a mask of the RTSS processors. ValidateAffinityMask reads those cached values and
 * fills a list of errors and a list of warnings. Any configuration read that throws is treated as
 * "not configured" or "not installed" rather than being passed on. A processor setting of zero is
 * skipped throughout.
 */
using System;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Monitor;
using RennoLix.RTX64.Utility;
using System.Collections.Generic;
using System.Text;

namespace ValidateRtx64Subsystem
{
    /// <summary>
    /// Static class that validates the subsystem affinity mask configuration 
    /// of an RTX64 system.  
    /// </summary>
    /// <remarks>
    /// The <see cref="ValidateAffinityMask(out List{string}, out List{string})"/>  member function 
    /// returns a list of errors and a list warnings.  
    /// </remarks>
    static class Validate
    {
        static RennoLix.RTX64.Config.Subsystem ConfigSubsystem { get; }
        /// <summary>
        /// Caches the Network instance created by GetConfigNetwork, which stays null when
        /// construction threw.
        /// </summary>
        static RennoLix.RTX64.Config.Network _networkConfig = null;
        /// <summary>
        /// Null when the network configuration could not be created. GetIsRttcpIpInstalled then
        /// catches the resulting exception and reports not installed.
        /// </summary>
        static RennoLix.RTX64.Config.Network ConfigNetwork { get; }
        static bool IsNetworkInstalled { get; } // is RTTCP/IP options installed
        static bool IsSubSystemConfigured { get; }
        /// <summary>
        /// Holds one bit per RTSS processor. It is 0 when the subsystem is not configured or the
        /// mask could not be computed.
        /// </summary>
        static ulong AffinityMask { get; }

        static uint WinProcessors { get; }
        static uint RtssProcessors { get; }

        /// <summary>
        /// Order matters here: ConfigSubsystem must exist before GetIsSubsystemConfigured reads it,
        /// ConfigNetwork before GetIsRttcpIpInstalled, and both processor counts before
        /// GetAffinityMask uses them.
        /// </summary>
        static Validate()
        {
            ConfigSubsystem = new RennoLix.RTX64.Config.Subsystem();
            ConfigNetwork = GetConfigNetwork();
            IsNetworkInstalled = GetIsRttcpIpInstalled();
            IsSubSystemConfigured = GetIsSubsystemConfigured();

            // A throwing subsystem configuration counts as not configured, as in
            // GetIsSubsystemConfigured.
            try
            {
                WinProcessors = ConfigSubsystem.WindowsProcessors;
                RtssProcessors = ConfigSubsystem.RtssProcessorsRequested;
            }
            catch (Exception)
            {
                IsSubSystemConfigured = false;
            }
            // For example, 2 Windows and 3 RTSS processors on 8 logical cores set bits 2, 3 and 4,
            // giving 0x1C.
            if (IsSubSystemConfigured && GetAffinityMask(out var actualAffinityMask))
                AffinityMask = actualAffinityMask;
            else
                AffinityMask = 0;
        }

        static RennoLix.RTX64.Config.Network GetConfigNetwork()
        {
            // Returns the cached instance so the Network configuration is constructed only once.
            if (_networkConfig != null)
                return _networkConfig;
            try
            {
                _networkConfig = new RennoLix.RTX64.Config.Network();
            }
            catch (Exception)
            {
                return null;
            }
            return _networkConfig;

        }

        /// <summary>
        /// Fails, leaving the mask 0, when the logical core count is unavailable, when the
        /// processors do not fit, or when the loop throws. For example, 2 plus 3 processors on 4
        /// cores gives 5 &gt; 4 and returns false.
        /// </summary>
        static bool GetAffinityMask(out ulong actualAffinityMask)
        {
            actualAffinityMask = 0;
            if (!RennoLix.RTX64.Utility.Utility.GetNumberOfLogicalCores(out uint logicalCoresInAffinityMask))
                return false;
            try
            {
                if (WinProcessors + RtssProcessors > logicalCoresInAffinityMask)
                    return false;
                // Sets RtssProcessors consecutive bits starting at index WinProcessors.
                for (uint i = WinProcessors; i < WinProcessors + RtssProcessors; i++)
                    actualAffinityMask |= ProcessorToMask(i);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Configured means WindowsProcessors can be read and is nonzero.
        /// </summary>
        static bool GetIsSubsystemConfigured()
        {
            uint testProcessors;
            try
            {
                testProcessors = ConfigSubsystem.WindowsProcessors;

            }
            catch (Exception)
            {
                return false;
            }
            return testProcessors != 0;
        }

        /// <summary>
        /// Installed means the stack memory setting can be read and is nonzero. A null
        /// ConfigNetwork throws here and counts as not installed.
        /// </summary>
        static bool GetIsRttcpIpInstalled()
        {
            uint testMemory;
            try
            {
                testMemory = ConfigNetwork.TCPIPStack.Memory;

            }
            catch (Exception)
            {
                return false;
            }
            return testMemory != 0;
        }

        // Helpers
        static ulong ProcessorToMask(uint processor) => ((ulong)1 << (int)processor);

        /// <summary>
        /// True when every bit of subMask is also set in mask, for example 0x0C inside 0x1C. A
        /// subMask of 0 always passes.
        /// </summary>
        static bool MaskIsValid(ulong subMask, ulong mask) => (subMask & mask) == subMask;
        /// <summary>
        /// C# uses only the low six bits of an int shift count on a ulong, so processor 65 tests
        /// bit 1.
        /// </summary>
        static bool ProcessorIsValid(uint processor, ulong mask) => MaskIsValid(ProcessorToMask(processor), mask);

        /// <summary>
        /// Lists set bit indices in ascending order inside parentheses, for example 0x1C gives "(2,
        /// 3, 4)". A mask of 0 yields just ")" because "(" is written only before the first index.
        /// </summary>
        public static string MaskToCores(ulong mask)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < sizeof(ulong) * 8; i++)
            {
                // The signed shift still reaches bit 63: 1L << 63 is negative, but its AND with
                // the mask is nonzero when that bit is set.
                var m = ((long)1 << i);
                if ((m & (long)mask) != 0)
                {
                    sb.Append(sb.Length > 0 ? ", " : "(");
                    sb.Append(string.Format("{0}", i));
                }
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Both lists are always created, even on early return. An unconfigured subsystem or a zero
        /// mask produces one error and skips every other check.
        /// </summary>
        public static void ValidateAffinityMask(out List<string> errorsList, out List<string> warningList)
        {
            errorsList = new List<string>();
            warningList = new List<string> ();

            if (!IsSubSystemConfigured)
            {
                errorsList.Add("The subsystem is not configured correctly.");
                return;
            }
            if (AffinityMask == 0)
            {
                errorsList.Add("The subsystem is not configured correctly.");
                return;
            }


            // Built once from the subsystem mask and reused in every message that compares against
            // it.
            string notInSystemMask = "is not contained in the system affinity mask " + MaskToCores(AffinityMask);

            foreach (RennoLix.RTX64.Config.IConfigScheduledProcess task in ConfigSubsystem.GetArrayOfScheduledProcesses())
            {
                string taskMask = "affinity mask " + MaskToCores(task.AffinityMask);
                string notInTaskMask = "is not contained in the scheduled task affinity mask " + MaskToCores(task.AffinityMask);
                string idealStr = string.Format("ideal processor {0}", task.IdealProcessor);
                string taskName = "Scheduled Task " + task.FileName;


                // The task's whole mask must fit inside the subsystem mask. A task mask of 0
                // passes.
                if (!MaskIsValid(task.AffinityMask, AffinityMask))
                    errorsList.Add(taskName + " " + taskMask + " " + notInSystemMask + ".");


                // Allow the IdealProcesser == 0 to mean that the system will choose an appropriate processor
                if (task.IdealProcessor != 0)
                {
                    // The ideal processor is checked separately against the task mask and the
                    // subsystem mask, so one processor can add two errors.
                    if (!ProcessorIsValid(task.IdealProcessor, task.AffinityMask))
                        errorsList.Add(taskName + " " + idealStr + " " + notInTaskMask + ".");
                    if (!ProcessorIsValid(task.IdealProcessor, AffinityMask))
                        errorsList.Add(taskName + " " + idealStr + " " + notInSystemMask + ".");
                }
            }
            // Network checks run only when installed, which also ensures ConfigNetwork was
            // non-null when the stack memory was read.
            if (!IsNetworkInstalled)
                return;

            // As with tasks, a stack ideal processor or timer ideal processor of 0 is not checked.
            if (ConfigNetwork.TCPIPStack.IdealProcessor != 0)
            {
                if (!ProcessorIsValid(ConfigNetwork.TCPIPStack.IdealProcessor, AffinityMask))
                {
                    errorsList.Add(string.Format("Network ideal processor {0} {1}.",
                                                 ConfigNetwork.TCPIPStack.IdealProcessor, notInSystemMask));
                }
            }
            if (ConfigNetwork.TCPIPStack.TimerIdealProcessor != 0)
            {
                if (!ProcessorIsValid(ConfigNetwork.TCPIPStack.TimerIdealProcessor, AffinityMask))
                {
                    errorsList.Add(string.Format("Network timer ideal processor {0} {1}.",
                                                 ConfigNetwork.TCPIPStack.TimerIdealProcessor, notInSystemMask));
                }
            }

            // Each interface's interrupt, receive and transmit-complete processors are checked on
            // their own. A processor outside the mask is an error for an enabled interface, and a
            // warning prefixed "Disabled " for a disabled one.
            foreach (RennoLix.RTX64.Config.IConfigNetworkInterface networkInterface in ConfigNetwork.GetAllNetworkInterfaces())
            {
                string name = "Network interface " + networkInterface.FriendlyName;
                string interruptIdealProcessorString = string.Format("interrupt ideal processor {0}", networkInterface.InterruptIdealProcessor);
                string receiveIdealProcessorString = string.Format("receive ideal processor {0}", networkInterface.ReceiveIdealProcessor);
                string transmitCompleteIdealProcessorString = string.Format("transmit complete ideal processor {0}", networkInterface.TransmitCompleteIdealProcessor);
                if (networkInterface.InterruptIdealProcessor != 0)
                {
                    if (!ProcessorIsValid(networkInterface.InterruptIdealProcessor, AffinityMask))
                    {
                        if (networkInterface.Enabled)
                            errorsList.Add(name + " " + interruptIdealProcessorString + " " + notInSystemMask + ".");
                        else
                            warningList.Add("Disabled " + name + " " + interruptIdealProcessorString + " " + notInSystemMask + ".");
                    }
                }
                if (networkInterface.ReceiveIdealProcessor != 0)
                {
                    if (!ProcessorIsValid(networkInterface.ReceiveIdealProcessor, AffinityMask))
                    {
                        if (networkInterface.Enabled)
                            errorsList.Add(name + " " + receiveIdealProcessorString + " " + notInSystemMask + ".");
                        else
                            warningList.Add("Disabled " + name + " " + receiveIdealProcessorString + " " + notInSystemMask +  ".");
                    }
                }
                if (networkInterface.TransmitCompleteIdealProcessor != 0)
                {
                    if (!ProcessorIsValid(networkInterface.TransmitCompleteIdealProcessor, AffinityMask))
                    {
                        if (networkInterface.Enabled)
                            errorsList.Add(name + " " + transmitCompleteIdealProcessorString + " " + notInSystemMask + ".");
                        else
                            warningList.Add("Disabled " + name + " " + transmitCompleteIdealProcessorString + " " + notInSystemMask + ".");
                    }
                }
            }
        }

    }
}
