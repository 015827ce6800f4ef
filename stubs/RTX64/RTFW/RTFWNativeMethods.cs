// Stands in for the real-time subsystem's side: RtfwAPI.dll (configuration of the network interfaces, TCP/IP
// stack, NAL and remote debugger; monitor sessions) and the TrampRt* trampolines into its real-time API.
// Every answer comes from the stand-in's state folder (see StandIn.cs) or from the process-local handles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Diagnostics;

namespace RennoLix.RTX64.RTFW
{
    internal static partial class RTFWNativeMethods
    {
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_ALREADY_EXISTS = 183;
        private const int WAIT_TIMEOUT = 258;
        private const nuint ProcessAffinityAttribute = 0x100A;
        private const nuint IdealProcessorAttribute = 0x1009;

        #region configuration (RtfwAPI)

        private static bool Get<T>(string file, IntPtr info)
        {
            StandIn.Load(file, info, Marshal.SizeOf<T>());
            return true;
        }

        private static bool Set<T>(string file, IntPtr info, RTFW_RESTART_TYPE restart)
        {
            StandIn.Save(file, info, Marshal.SizeOf<T>());
            if (StandIn.State == SubsystemState.STARTED)
                StandIn.Set("RestartRequired", restart);
            return true;
        }

        internal static bool RtfwGetNALConfiguration(IntPtr info) => Get<RTFW_NAL_CONFIGURATION>("nal.bin", info);

        internal static bool RtfwSetNALConfiguration(IntPtr info) => Set<RTFW_NAL_CONFIGURATION>("nal.bin", info, RTFW_RESTART_TYPE.RTRT_NETWORK);

        internal static bool RtfwGetTCPIPConfiguration(IntPtr info, uint instance) => Get<RTFW_TCPIP_CONFIGURATION>("tcpip" + instance + ".bin", info);

        internal static bool RtfwSetTCPIPConfiguration(IntPtr info, uint instance) => Set<RTFW_TCPIP_CONFIGURATION>("tcpip" + instance + ".bin", info, RTFW_RESTART_TYPE.RTRT_TCPIP);

        internal static bool RtfwGetRemoteDebuggerConfigurationW(IntPtr info) => Get<RTFW_REMOTE_DEBUGGER_CONFIGURATION_W>("remotedebugger.bin", info);

        internal static bool RtfwSetRemoteDebuggerConfigurationW(IntPtr info) => Set<RTFW_REMOTE_DEBUGGER_CONFIGURATION_W>("remotedebugger.bin", info, RTFW_RESTART_TYPE.RTRT_NONE);

        internal static bool RtfwGetNetworkVerbosity(out bool verbose)
        {
            verbose = StandIn.Get("NetworkVerbose", false);
            return true;
        }

        internal static bool RtfwSetNetworkVerbosity(bool verbose)
        {
            StandIn.Set("NetworkVerbose", verbose);
            return true;
        }

        internal static bool RtfwRestartRequired(ref RTFW_RESTART_TYPE restartType, uint flags)
        {
            restartType = StandIn.Get("RestartRequired", RTFW_RESTART_TYPE.RTRT_NONE);
            return true;
        }

        private static string InterfaceFile(string friendlyName) => "nic-" + friendlyName + ".bin";

        private static List<RTFW_NETWORK_INTERFACE> StoredInterfaces()
        {
            var interfaces = new List<RTFW_NETWORK_INTERFACE>();
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf<RTFW_NETWORK_INTERFACE>());
            try
            {
                foreach (string file in Directory.GetFiles(StandIn.Folder, "nic-*.bin").OrderBy(f => f))
                {
                    StandIn.Load(Path.GetFileName(file), buffer, Marshal.SizeOf<RTFW_NETWORK_INTERFACE>());
                    interfaces.Add(Marshal.PtrToStructure<RTFW_NETWORK_INTERFACE>(buffer));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return interfaces;
        }

        internal static bool RtfwCreateNetworkInterfaceW(IntPtr networkInterface, uint flags)
        {
            var created = Marshal.PtrToStructure<RTFW_NETWORK_INTERFACE>(networkInterface);
            List<RTFW_NETWORK_INTERFACE> existing = StoredInterfaces();
            if (existing.Any(n => string.Equals(n.FriendlyName, created.FriendlyName, StringComparison.OrdinalIgnoreCase)))
                return StandIn.Fail(ERROR_ALREADY_EXISTS);
            if (!string.IsNullOrEmpty(created.DeviceInstanceID) && existing.Any(n => n.Enabled && string.Equals(n.DeviceInstanceID, created.DeviceInstanceID, StringComparison.OrdinalIgnoreCase)))
                return StandIn.Fail((int)RTX64ErrorCode.RT_ERROR_DUPLICATE_NETWORK_DEVICE);
            return Set<RTFW_NETWORK_INTERFACE>(InterfaceFile(created.FriendlyName), networkInterface, RTFW_RESTART_TYPE.RTRT_NETWORK);
        }

        internal static bool RtfwDeleteNetworkInterfaceW(string friendlyName, uint flags)
        {
            if (!File.Exists(StandIn.PathOf(InterfaceFile(friendlyName))))
                return StandIn.Fail(ERROR_FILE_NOT_FOUND);
            File.Delete(StandIn.PathOf(InterfaceFile(friendlyName)));
            if (StandIn.State == SubsystemState.STARTED)
                StandIn.Set("RestartRequired", RTFW_RESTART_TYPE.RTRT_NETWORK);
            return true;
        }

        internal static bool RtfwGetNetworkInterfaceByNameW(string friendlyName, IntPtr networkInterface, uint flags)
        {
            if (!File.Exists(StandIn.PathOf(InterfaceFile(friendlyName))))
                return StandIn.Fail(ERROR_FILE_NOT_FOUND);
            return Get<RTFW_NETWORK_INTERFACE>(InterfaceFile(friendlyName), networkInterface);
        }

        internal static bool RtfwModifyNetworkInterfaceW(string friendlyName, IntPtr networkInterface, uint flags)
        {
            var changed = Marshal.PtrToStructure<RTFW_NETWORK_INTERFACE>(networkInterface);
            var addresses = changed.Ipv4Configurations.Take((int)changed.CountIPv4Configurations).Select(c => c.IPv4Address).ToList();
            if (StoredInterfaces().Any(n => !string.Equals(n.FriendlyName, friendlyName, StringComparison.OrdinalIgnoreCase)
                    && addresses.Any(a => Holds(n, a))))
                return StandIn.Fail((int)NDIS_STATUS_CODES.RTX64_E_RTIP_INSTANCE_EXISTS);
            if (!RtfwDeleteNetworkInterfaceW(friendlyName, flags))
                return false;
            string newName = Marshal.PtrToStructure<RTFW_NETWORK_INTERFACE>(networkInterface).FriendlyName;
            return Set<RTFW_NETWORK_INTERFACE>(InterfaceFile(newName), networkInterface, RTFW_RESTART_TYPE.RTRT_NETWORK);
        }

        /// <summary>
        /// Without a buffer, writes the number of interfaces to count and fails with ERROR_INSUFFICIENT_BUFFER;
        /// with one, fills it with up to count interfaces.
        /// </summary>
        internal static bool RtfwGetAllNetworkInterfaces(IntPtr buffer, IntPtr count, uint flags)
        {
            string[] files = Directory.GetFiles(StandIn.Folder, "nic-*.bin").Select(Path.GetFileName).OrderBy(f => f).ToArray();
            int size = Marshal.SizeOf<RTFW_NETWORK_INTERFACE>();
            if (buffer == IntPtr.Zero)
            {
                Marshal.WriteIntPtr(count, new IntPtr(files.Length));
                return files.Length == 0 || StandIn.Fail(ERROR_INSUFFICIENT_BUFFER);
            }
            int written = Math.Min(files.Length, (int)Marshal.ReadIntPtr(count));
            for (int i = 0; i < written; i++)
                StandIn.Load(files[i], buffer + i * size, size);
            Marshal.WriteIntPtr(count, new IntPtr(written));
            return true;
        }

        internal static bool ValidateIPv4Address(string address, bool canBeLoopBack, bool canBeZero, ref uint value)
        {
            string[] octets = (address ?? "").Split('.');
            IPAddress parsed;
            if (octets.Length != 4 || octets.Any(o => !byte.TryParse(o, out _)) || !IPAddress.TryParse(address, out parsed)
                || (!canBeLoopBack && IPAddress.IsLoopback(parsed)) || (!canBeZero && parsed.Equals(IPAddress.Any)))
                return StandIn.Fail((int)RTX64ErrorCode.RT_ERROR_IPV4_ADDRESS_INVALID);
            value = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(parsed.GetAddressBytes(), 0));
            return true;
        }

        internal static bool ValidateNetmask(string netmask, ref uint value)
        {
            uint mask = 0;
            if (!ValidateIPv4Address(netmask, false, false, ref mask) || ((~mask + 1) & ~mask) != 0)
                return StandIn.Fail((int)RTX64ErrorCode.RT_ERROR_NETMASK_INVALID);
            value = mask;
            return true;
        }

        /// <summary>True when another interface already holds the address.</summary>
        internal static bool CheckforDuplicateIPV4Addresses(RTFW_NETWORK_INTERFACE networkInterface, string ipv4Address, string interfaceWithDuplicate)
        {
            return StoredInterfaces().Any(n => !string.Equals(n.FriendlyName, networkInterface.FriendlyName, StringComparison.OrdinalIgnoreCase)
                && Holds(n, ipv4Address));
        }

        /// <summary>
        /// True when the interface holds the address. An interface without TCP/IP stores an empty address:
        /// no address, so it collides with none.
        /// </summary>
        private static bool Holds(RTFW_NETWORK_INTERFACE networkInterface, string ipv4Address) => !string.IsNullOrEmpty(ipv4Address)
            && networkInterface.Ipv4Configurations.Take((int)networkInterface.CountIPv4Configurations).Any(c => c.IPv4Address == ipv4Address);

        internal static bool RtfwDeleteMonitorSessionW(string sessionFolder)
        {
            if (!Directory.Exists(sessionFolder))
                return StandIn.Fail(3 /* ERROR_PATH_NOT_FOUND */);
            Directory.Delete(sessionFolder, true);
            return true;
        }

        #endregion

        #region processes (Rtapi trampolines)

        private static readonly Dictionary<long, Dictionary<nuint, ulong>> AttributeLists = new Dictionary<long, Dictionary<nuint, ulong>>();

        internal static bool TrampRtInitializeProcThreadAttributeList(IntPtr attributeList, int attributeCount, int flags, ref long size)
        {
            if (attributeList == IntPtr.Zero)
            {
                size = 8 + 16L * attributeCount;
                return StandIn.Fail(ERROR_INSUFFICIENT_BUFFER);
            }
            lock (AttributeLists)
                AttributeLists[attributeList.ToInt64()] = new Dictionary<nuint, ulong>();
            return true;
        }

        private static bool UpdateAttribute(IntPtr attributeList, nuint attribute, ulong value)
        {
            lock (AttributeLists)
            {
                if (!AttributeLists.TryGetValue(attributeList.ToInt64(), out Dictionary<nuint, ulong> list))
                    return StandIn.Fail(Rtapi.ERROR_INVALID_PARAMETER);
                list[attribute] = value;
                return true;
            }
        }

        internal static bool TrampRtUpdateProcThreadAttribute(IntPtr attributeList, int flags, nuint attribute, ref ulong value, IntPtr size, IntPtr previousValue, IntPtr returnSize)
            => UpdateAttribute(attributeList, attribute, value);

        internal static bool TrampRtUpdateProcThreadAttribute(IntPtr attributeList, int flags, nuint attribute, ref uint value, IntPtr size, IntPtr previousValue, IntPtr returnSize)
            => UpdateAttribute(attributeList, attribute, value);

        internal static void TrampRtDeleteProcThreadAttributeList(IntPtr attributeList)
        {
            lock (AttributeLists)
                AttributeLists.Remove(attributeList.ToInt64());
        }

        /// <summary>
        /// Starts an .rtss file: it must exist and the subsystem must be started. Affinity and ideal processor
        /// come from the attribute list.
        /// </summary>
        internal static bool TrampRtCreateProcess(string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, IntPtr currentDirectory, ref STARTUPINFOEX startupInfo, out PROCESS_INFORMATION processInformation)
        {
            processInformation = new PROCESS_INFORMATION();
            string line = commandLine.TrimStart();
            int end = line.StartsWith("\"") ? line.IndexOf('"', 1) : line.IndexOf(' ');
            string image = applicationName ?? (end < 0 ? line : line.Substring(line.StartsWith("\"") ? 1 : 0, end - (line.StartsWith("\"") ? 1 : 0)));
            string arguments = end < 0 ? "" : line.Substring(end + 1).Trim();

            if (StandIn.State != SubsystemState.STARTED)
                return StandIn.Fail((int)RTX64ErrorCode.RT_ERROR_SUBSYSTEM_NOT_STARTED);
            if (!File.Exists(image))
                return StandIn.Fail(ERROR_FILE_NOT_FOUND);

            Dictionary<nuint, ulong> attributes;
            lock (AttributeLists)
                AttributeLists.TryGetValue(startupInfo.lpAttributeList.ToInt64(), out attributes);
            attributes = attributes ?? new Dictionary<nuint, ulong>();
            attributes.TryGetValue(ProcessAffinityAttribute, out ulong affinity);
            attributes.TryGetValue(IdealProcessorAttribute, out ulong ideal);

            StandIn.RtssProcess process = StandIn.StartProcess(image, arguments, affinity, (uint)ideal);
            processInformation.dwProcessId = process.Pid;
            // Both ids are the RTSS pid and both handles point at the process, so in this stub the
            // thread handle is signaled when the process ends and the thread id is no thread's id;
            // the real call returns the id and a handle of the new process's primary thread.
            processInformation.dwThreadId = process.Pid;
            processInformation.hProcess = StandIn.NewHandle(process.Pid);
            processInformation.hThread = StandIn.NewHandle(process.Pid);
            return true;
        }

        internal static IntPtr TrampRtOpenProcess(uint desiredAccess, int inheritHandle, int processId) => Rtapi.RtOpenProcess(desiredAccess, inheritHandle != 0, processId);

        internal static bool TrampRtTerminateProcess(IntPtr process, int exitCode) => Rtapi.RtTerminateProcess(process, exitCode);

        internal static bool TrampRtGetExitCodeProcess(IntPtr process, out int exitCode) => Rtapi.RtGetExitCodeProcess(process, out exitCode);

        internal static bool TrampRtGetProcessAffinityMask(IntPtr process, out ulong processAffinityMask, out ulong systemAffinityMask)
            => Rtapi.RtGetProcessAffinityMask(process, out processAffinityMask, out systemAffinityMask);

        internal static bool TrampRtGetProcessIdealProcessor(IntPtr process, out uint idealProcessor)
        {
            StandIn.RtssProcess target = Rtapi.ProcessOf(process);
            idealProcessor = target?.Ideal ?? 0;
            return target != null;
        }

        internal static uint TrampRtGetModuleFileName(IntPtr process, IntPtr module, IntPtr fileName, int size)
        {
            StandIn.RtssProcess target = Rtapi.ProcessOf(process);
            if (target == null)
                return 0;
            // Written in the width Marshal.PtrToStringAuto reads on this platform.
            Encoding encoding = Marshal.SystemDefaultCharSize == 2 ? Encoding.Unicode : Encoding.UTF8;
            byte[] bytes = encoding.GetBytes(target.Image + "\0");
            Marshal.Copy(bytes, 0, fileName, Math.Min(bytes.Length, size));
            return (uint)target.Image.Length;
        }

        internal static bool TrampRtIsDebuggerPresent(uint processId, out bool debuggerPresent, out bool loadStatus)
        {
            loadStatus = true;
            return Rtapi.RtIsDebuggerPresent(processId, out debuggerPresent);
        }

        /// <summary>The proxy processes: the other Windows processes that hold the subsystem's objects, as their ids.</summary>
        internal static bool TrampRtEnumProxyProcesses(IntPtr buffer, int size, out int bytesReturned)
        {
            int[] proxies = StandIn.Proxies();
            bytesReturned = proxies.Length * sizeof(int);
            if (size < bytesReturned)
                return StandIn.Fail(ERROR_INSUFFICIENT_BUFFER);
            Marshal.Copy(proxies, 0, buffer, proxies.Length);
            return true;
        }

        internal static bool TrampRtEnumProcessesEx(IntPtr buffer, int size, out int bytesReturned)
        {
            int recordSize = Marshal.SizeOf<RTProcess.RTPROCESS_INFORMATION>();
            StandIn.RtssProcess[] running = StandIn.Processes().Where(p => p.Running).ToArray();
            bytesReturned = running.Length * recordSize;
            if (size < bytesReturned)
                return StandIn.Fail(ERROR_INSUFFICIENT_BUFFER);
            bool localMemory = StandIn.Get("EnableLocalMemory", false);
            for (int i = 0; i < running.Length; i++)
                Marshal.StructureToPtr(new RTProcess.RTPROCESS_INFORMATION
                {
                    ProcessId = (uint)running[i].Pid,
                    ProcessorAffinityMask = running[i].Affinity,
                    AffinedProcessorNumber = running[i].Ideal,
                    UseLocalMemory = localMemory
                }, buffer + i * recordSize, false);
            return true;
        }

        /// <summary>Only the debugger-active answer is kept by the stand-in; the other three are left as given.</summary>
        internal static bool TrampRtQueryRtssInformation(ref uint information1, ref uint information2, ref uint information3, ref uint debuggerActive)
        {
            debuggerActive = StandIn.Processes().Any(p => p.Running && (p.Flags & Rtapi.DebuggerFlags) != 0) ? 1u : 0u;
            return true;
        }

        /// <summary>The feature-licence check: the stand-in's licence side answers "not licensed".</summary>
        internal static bool TrampRtIsAppRunnable(string applicationPath, string featureName, uint majorVersion, out bool loadStatus)
        {
            loadStatus = true;
            return false;
        }

        internal static IntPtr TrampRtCreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, StringBuilder name)
            => StandIn.NewHandle(new EventWaitHandle(initialState, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset));

        internal static bool TrampRtSetEvent(IntPtr handle)
        {
            var waitHandle = StandIn.Target(handle) as EventWaitHandle;
            return waitHandle != null ? waitHandle.Set() : StandIn.Fail(Rtapi.ERROR_INVALID_HANDLE);
        }

        internal static bool TrampRtCloseHandle(IntPtr handle)
        {
            (StandIn.Target(handle) as IDisposable)?.Dispose();
            return Rtapi.RtCloseHandle(handle);
        }

        internal static int TrampRtWaitForSingleObject(IntPtr handle, int milliseconds) => TrampRtWaitForMultipleObjects(1, new[] { handle }, false, milliseconds);

        /// <summary>
        /// Waits until one handle is signaled (a process handle when its process has ended, an event when set) and
        /// returns its index; WAIT_TIMEOUT after the time; -1 (WAIT_FAILED) for an unknown handle.
        /// </summary>
        internal static int TrampRtWaitForMultipleObjects(int count, IntPtr[] handles, bool waitAll, int milliseconds)
        {
            DateTime deadline = milliseconds < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (true)
            {
                for (int i = 0; i < count; i++)
                {
                    object target = StandIn.Target(handles[i]);
                    if (target is EventWaitHandle && ((EventWaitHandle)target).WaitOne(0))
                        return i;
                    if (target is int && StandIn.FindRunning((int)target) == null)
                        return i;
                    if (target == null)
                        return StandIn.Fail(Rtapi.ERROR_INVALID_HANDLE) ? 0 : -1;
                }
                if (DateTime.UtcNow >= deadline)
                    return WAIT_TIMEOUT;
                // In this stub the wait polls every handle about every 20 ms instead of blocking,
                // so a set event or an ended process is noticed up to about that late; a real wait
                // returns as soon as the object is signaled.
                Thread.Sleep(20);
            }
        }

        #endregion
    }
}
