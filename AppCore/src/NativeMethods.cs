/*
 * Declares the user32 calls to find a window by class or title, check that a handle is still a
 * window, and bring it forward, restore it, or enable or disable it. The private imports are
 * reached through the public wrappers ending in 2, which pass their arguments on unchanged and
 * return the native success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// The user32 window calls the apps make to find, raise, restore and enable a window.
    /// </summary>
    public static class NativeMethods
    {
        public enum ShowWindowCommands
        {
            /// <summary>
            /// SW_RESTORE shows a minimized or maximized window at its normal size and position.
            /// </summary>
            Restore = 9,
        }

        /// <summary>
        /// CharSet.Unicode passes both strings as UTF-16 to the wide-character entry point.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        /// <summary>
        /// Both the argument and the result are marshalled as the 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

        public static bool SetForegroundWindow2(IntPtr hWnd) => SetForegroundWindow(hWnd);

        public static bool ShowWindow2(IntPtr hWnd, ShowWindowCommands nCmdShow) => ShowWindow(hWnd, nCmdShow);

        public static bool EnableWindow2(IntPtr hWnd, bool enable) => EnableWindow(hWnd, enable);
    }
}
