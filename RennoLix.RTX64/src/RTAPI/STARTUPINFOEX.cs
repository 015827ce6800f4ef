using System;
using System.Runtime.InteropServices;

namespace RennoLix.RTX64.RTAPI
{
    /// <summary>
    /// STARTUPINFO followed by the process/thread attribute list, as RtCreateProcess takes it with
    /// EXTENDED_STARTUPINFO_PRESENT. The constructor sets the size and the window show state.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct STARTUPINFOEX
    {
        private const int STARTF_USESHOWWINDOW = 0x00000001;

        public Int32 cb;
        public String lpReserved;
        public String lpDesktop;
        public String lpTitle;
        public Int32 dwX;
        public Int32 dwY;
        public Int32 dwXSize;
        public Int32 dwYSize;
        public Int32 dwXCountChars;
        public Int32 dwYCountChars;
        public Int32 dwFillAttribute;
        public Int32 dwFlags;
        public Int16 wShowWindow;
        public Int16 cbReserved2;
        public IntPtr lpReserved2;
        public IntPtr hStdInput;
        public IntPtr hStdOutput;
        public IntPtr hStdError;
        public IntPtr lpAttributeList;

        public STARTUPINFOEX(Int16 showWindow) : this()
        {
            cb = Marshal.SizeOf(typeof(STARTUPINFOEX));
            dwFlags = STARTF_USESHOWWINDOW;
            wShowWindow = showWindow;
        }
    }
}
