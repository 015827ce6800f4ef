/*
 * Imports kernel32's GetCurrentThread, which returns a pseudo-handle for the calling thread.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.RTAPI
{
   internal static class NativeMethods
    {
        const string KERNEL32_DLL_NAME = @"kernel32.dll";
        /// <summary>
        /// SetLastError = true keeps the Win32 error readable through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport(KERNEL32_DLL_NAME, CallingConvention = CallingConvention.Winapi, SetLastError = true)]
        internal static extern IntPtr GetCurrentThread();
    }
}
