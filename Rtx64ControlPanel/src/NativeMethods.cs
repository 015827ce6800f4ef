/*
 * Declares the Win32 entry points and the structures they exchange, with no logic of its own. The
 * shutdown declarations fit the usual Win32 sequence: OpenProcessToken gets the process token,
 * LookupPrivilegeValue turns a privilege name into a LUID, AdjustTokenPrivileges enables it
 * through a TokPriv1Luid, and only then can ExitWindowsEx reboot. Window lookup and activation
 * pair FindWindow or EnumThreadWindows with ShowWindow and SetForegroundWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The Win32 calls the Control Panel makes: window lookup and activation, window text, the
    /// shutdown privilege and reboot, and GDI object release.
    /// </summary>
    internal static class NativeMethods
    {
        internal enum ShowWindowCommands
        {
            /// <summary>
            /// Equals SW_RESTORE, which shows a minimized or maximized window at its earlier size
            /// and place.
            /// </summary>
            Restore = 9
        }

        /// <summary>
        /// Pack = 1 keeps Luid right after Count, matching TOKEN_PRIVILEGES with one entry: 4 + 8 +
        /// 4 = 16 bytes. Default alignment would pad Count to 8 and give 24 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        /// <summary>
        /// Called once per top-level window of the thread; returning false stops the enumeration
        /// early.
        /// </summary>
        internal delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        /// <summary>
        /// Copies at most nMaxCount - 1 characters plus a terminator, so the builder's capacity
        /// must be at least nMaxCount. It returns the number of characters copied, or 0 for no
        /// text.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetWindowText(IntPtr hWnd, string lpString);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error give the reason when this returns false.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ExitWindowsEx(int uFlags, int dwReason);

        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);

        /// <summary>
        /// A null lpSystemName looks the privilege up on the local machine.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, ref long lpLuid);

        /// <summary>
        /// With bufferLength 0 and IntPtr.Zero the previous state is not returned. Success still
        /// does not mean every privilege was granted; that is reported through the last error,
        /// ERROR_NOT_ALL_ASSIGNED.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokPriv1Luid newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception instead of a return value.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        internal static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins pMarInset);

        /// <summary>
        /// With PreserveSig = false the native out parameter becomes this return value, and a
        /// failing HRESULT throws.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// The field order matches MARGINS: left and right widths, then top and bottom heights. All
        /// four set to -1 extend the frame over the whole client area.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Margins
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }
    }
}
