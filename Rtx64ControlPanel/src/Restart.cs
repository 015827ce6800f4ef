/*
 * Enables the shutdown privilege on the current process token and then asks Windows to restart.
 */
using System;

namespace Rtx64ControlPanel
{
    internal class Restart
    {
        public static void DoExitWin()
        {
            var hProc = NativeMethods.GetCurrentProcess();
            NativeMethods.TokPriv1Luid tkp;
            var hToken = IntPtr.Zero;

            // TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY
            if (!NativeMethods.OpenProcessToken(hProc, 40, ref hToken))
                return;

            // The structure holds exactly one privilege entry, filled in by the lookup below.
            tkp.Count = 1;
            tkp.Luid = 0;
            // SE_PRIVILEGE_ENABLED
            tkp.Attr = 2;

            if (!NativeMethods.LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tkp.Luid))
                return;

            if (!NativeMethods.AdjustTokenPrivileges(hToken, false, ref tkp, 0, IntPtr.Zero, IntPtr.Zero))
                return;

            // EWX_REBOOT
            NativeMethods.ExitWindowsEx(2, 0);
        }
    }
}
