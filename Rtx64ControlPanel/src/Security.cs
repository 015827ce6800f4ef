/*
 * Answers permission questions by reading, on every access, the current Windows identity, the
 * 64-bit registry, an environment variable and the subsystem's state. The CPU check is the
 * exception and runs once. Command gates build on each other: CanCommandExecute needs an RTX64
 * administrator and a subsystem not in transition, and the stack gates also need the RTTCPIP
 * product key.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using RennoLix.RTX64;
using RennoLix.RTX64.Control;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// What the current user and machine allow the Control Panel to do: settings change only for
    /// RTX64 administrators and not while the subsystem is changing state; stack commands only
    /// where RT-TCP/IP is installed.
    /// </summary>
    internal static class Security
    {
        const string ProductKey = @"SOFTWARE\RennoLix\RTX64";

        /// <summary>
        /// A new principal is built on each read, so the role checks reflect the identity at the
        /// time of the call.
        /// </summary>
        static WindowsPrincipal Principal => new WindowsPrincipal(WindowsIdentity.GetCurrent());

        public static bool IsUserAdministrator => Principal.IsInRole(WindowsBuiltInRole.Administrator);

        /// <summary>
        /// Windows administrators pass outright; anyone else must belong to the group named
        /// "RTX64Administrators".
        /// </summary>
        public static bool IsUserRtx64Administrator => IsUserAdministrator || Principal.IsInRole("RTX64Administrators");

        public static bool InRtxBootConfig => RennoLix.RTX64.Utility.Utility.IsRTX64BootConfiguration();

        public static bool IsSubSystemConfigured => RoutedCommands.ControlSubsystem.StateEx != SubsystemState.NOT_CONFIGURED;

        public static bool IsSubSytemInTransition => RoutedCommands.ControlSubsystem.StateEx == SubsystemState.TRANSITIONING;

        public static bool IsRttcpIpInstalled => KeyExists(ProductKey + @"\RTTCPIP");

        /// <summary>
        /// If Rtx64Common is unset, Path.Combine yields just "RemoteTools", which is resolved
        /// against the current directory.
        /// </summary>
        public static bool IsRemoteDebuggerInstalled =>
            Directory.Exists(Path.Combine(Environment.GetEnvironmentVariable("Rtx64Common") ?? string.Empty, "RemoteTools"));

        /// <summary>
        /// Stays null until the first read of IsRdtCapable, then holds the result for the rest of
        /// the process; the check-then-set is not locked.
        /// </summary>
        static bool? _isRdtCapable;
        public static bool IsRdtCapable
        {
            get
            {
                if (_isRdtCapable == null)
                {
                    var cpu = new RennoLix.RTX64.Utility.CPU_ID_INFO();
                    cpu.size = (uint)Marshal.SizeOf(cpu);
                    RennoLix.RTX64.Utility.Utility.GetCpuIdInfo(ref cpu);
                    // True when any of the three CPU flags is set.
                    _isRdtCapable = cpu.CATResID_L3 || cpu.CATResID_L2 || cpu.CATResID_MBA;
                }
                return _isRdtCapable.Value;
            }
        }

        public static bool CanCommandExecute => IsUserRtx64Administrator && !IsSubSytemInTransition;

        public static bool CanNALConfigCommandExecute => CanCommandExecute;

        public static bool CanNalCommandExecute => CanCommandExecute;

        public static bool CanStackCommandExecute => CanCommandExecute && IsRttcpIpInstalled;

        public static bool CanStackConfigCommandExecute => CanStackCommandExecute;

        static bool KeyExists(string path)
        {
            // Registry64 reads the 64-bit view of HKLM even when the process runs as 32-bit.
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = root.OpenSubKey(path))
            {
                // OpenSubKey gives null for a missing key, and a null resource in using is not
                // disposed, so a missing key returns false without throwing.
                return key != null;
            }
        }
    }
}
