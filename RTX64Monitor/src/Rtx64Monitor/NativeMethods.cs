/*
 * Declares Win32 entry points for finding, naming and focusing windows, freeing GDI objects, and
 * opening, watching and closing registry keys.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Rtx64Monitor
{
    internal class NativeMethods
    {
        /// <summary>
        /// Return true to continue enumerating the thread's windows, or false to stop.
        /// </summary>
        internal delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        [DllImport("gdi32.dll", SetLastError = true)]
        internal static extern bool DeleteObject(IntPtr hObject);

        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("USER32.DLL")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern bool EnumThreadWindows(int dwThreadId,
                                                      EnumThreadDelegate lpfn, IntPtr lParam);

        /// <summary>
        /// Ansi marshaling converts the new title to the system code page.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        internal static extern bool SetWindowText(IntPtr hWnd, string strNewWindowName);

        /// <summary>
        /// Copies at most nMaxCount minus one characters plus a terminator and returns the copied
        /// length.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// Returns a Win32 error code directly, with zero meaning success.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, uint samDesired, out IntPtr phkResult);

        /// <summary>
        /// When fAsynchronous is true, the call returns at once and hEvent is signaled on a change.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, RegistryMonitor.RegChangeNotifyFilter dwNotifyFilter, Microsoft.Win32.SafeHandles.SafeWaitHandle hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int RegCloseKey(IntPtr hKey);
    }
}
