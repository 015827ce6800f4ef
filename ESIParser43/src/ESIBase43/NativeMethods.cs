/*
 * Declares Win32 interop for thread and processor identification and for SetupAPI device
 * enumeration. The SetupAPI calls run in sequence: SetupDiGetClassDevs returns a device
 * information set handle, SetupDiEnumDeviceInfo is called with rising member indexes until it
 * returns false, and SetupDiDestroyDeviceInfoList then releases the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace ESIBase43
{
    public static class NativeMethods
    {
        #region SetupApi
        /// <summary>
        /// Flag values are single bits, so they can be ORed together into the Flags argument.
        /// </summary>
        public enum DIGCF : int
        {
            DEFAULT = 0x00000001,
            PRESENT = 0x00000002,
            ALLCLASSES = 0x00000004,
            PROFILE = 0x00000008,
            DEVICEINTERFACE = 0x00000010
        }

        /// <summary>
        /// cbSize must hold Marshal.SizeOf of this struct before SetupDiEnumDeviceInfo is called,
        /// or the call fails.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public UInt32 DevInst;
            public IntPtr Reserved;
        }

        public enum ERROR : int
        {
            NO_ERROR = 0,
            ERROR_NO_MORE_ITEMS = 0x00000103, /* dderror */
            ERROR_NO_TOKEN = 0x000003f0,
        }
        #endregion

        [DllImport("kernel32.dll")] 
        public static extern int GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentProcessorNumber();


        [DllImport("Setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr SetupDiGetClassDevs(
            ref System.Guid ClassGuid,
            [MarshalAs(UnmanagedType.LPStr)] string enumerator,
            IntPtr hwndParent,
            int Flags
            );


        [DllImport("Setupapi.dll", SetLastError = true)]
        public static extern int SetupDiDestroyDeviceInfoList(
               IntPtr DeviceInfoSet
               );

        /// <summary>
        /// A false result with last error ERROR_NO_MORE_ITEMS marks the end of enumeration rather
        /// than a failure.
        /// </summary>
        [DllImport("Setupapi.dll", SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInfo(
                  IntPtr DeviceInfoSet,
                  int MemberIndex,
                  ref SP_DEVINFO_DATA DeviceInterfaceData
                  );

    }
}
