/*
 * Declares the Win32 structures, constants and entry points that the program calls directly, plus
 * one helper built on the process list.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace WPFActivationUtilityGUI
{
    /// <summary>
    /// Win32 calls: the process token and ExitWindowsEx for the reboot, SetupApi for the core
    /// count, and the window lookup that brings a running instance to the front.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Win32 values: the two TOKEN_ rights go to OpenProcessToken, SE_PRIVILEGE_ENABLED goes
        /// into TokPriv1Luid.Attr, and the privilege name goes to LookupPrivilegeValue.
        /// </summary>
        internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
        internal const int TOKEN_QUERY = 0x00000008;
        internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        /// <summary>
        /// Pack = 1 keeps the 8-byte Luid straight after Count with no padding. This matches
        /// TOKEN_PRIVILEGES with a single entry: a 4-byte count, an 8-byte LUID and 4 attribute
        /// bytes, 16 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        /// <summary>
        /// SetupAPI needs cbSize set to this struct's marshalled size before enumerating. The
        /// IntPtr makes that size 32 bytes in a 64-bit process and 28 in a 32-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SpDevinfoData
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);

        /// <summary>
        /// Fills luid with the local identifier of a privilege name such as SeShutdownPrivilege; a
        /// null systemName means the local system.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool LookupPrivilegeValue(string systemName, string name, ref long luid);

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TokPriv1Luid newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern bool ExitWindowsEx(int flags, int reason);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent, uint flags);

        /// <summary>
        /// memberIndex counts up from 0; the call returns false once the index passes the last
        /// device.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, int memberIndex, ref SpDevinfoData deviceInfoData);

        /// <summary>
        /// Each set returned by SetupDiGetClassDevs must be freed here.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the main window of another running process of this name to the front.
        /// </summary>
        internal static void BringToFront(string processName)
        {
            // Skips its own process and any process without a main window. With several matches
            // each is brought forward in turn, so the last one ends up in front.
            var myId = Process.GetCurrentProcess().Id;
            foreach (var process in Process.GetProcessesByName(processName))
            {
                if (process.Id != myId && process.MainWindowHandle != IntPtr.Zero)
                {
                    SetForegroundWindow(process.MainWindowHandle);
                }
            }
        }
    }
}
