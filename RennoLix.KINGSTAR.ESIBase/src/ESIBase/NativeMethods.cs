/*
 * Declares P/Invoke entry points into kernel32 for thread and processor identity, and into
 * SetupApi for enumerating device information sets, plus the types those calls need.
 */
using System;
using System.Runtime.InteropServices;

namespace ESIBase {
  public static class NativeMethods {
		public enum ERROR {
			NO_ERROR = 0,
			ERROR_NO_MORE_ITEMS = 259,
			ERROR_NO_TOKEN = 1008
		}

		[DllImport("kernel32.dll")]
		public static extern int GetCurrentThreadId();

		[DllImport("kernel32.dll")]
		public static extern int GetCurrentProcessorNumber();

		[Flags]
		public enum DIGCF {
			DEFAULT = 0x00000001, // only valid with DIGCF_DEVICEINTERFACE
			PRESENT = 0x00000002,
			ALLCLASSES = 0x00000004,
			PROFILE = 0x00000008,
			DEVICEINTERFACE = 0x00000010
		}

		/// <summary>
		/// The returned handle must be released with SetupDiDestroyDeviceInfoList; DIGCF values can
		/// be OR-combined into Flags.
		/// </summary>
		[DllImport("SetupApi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, [MarshalAs(UnmanagedType.LPStr)] string enumerator, IntPtr hwndParent, int Flags);

		[DllImport("SetupApi.dll", SetLastError = true)]
		public static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		/// <summary>
		/// Enumerate by raising MemberIndex from 0 until this returns false and
		/// Marshal.GetLastWin32Error reports ERROR_NO_MORE_ITEMS (259).
		/// </summary>
		[DllImport("SetupApi.dll", SetLastError = true)]
		public static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, int MemberIndex, ref SP_DEVINFO_DATA DeviceInterfaceData);

		/// <summary>
		/// Set cbSize to Marshal.SizeOf of this struct before passing it to SetupDiEnumDeviceInfo.
		/// </summary>
		public struct SP_DEVINFO_DATA {
			public int cbSize;
			public Guid ClassGuid;
			public uint DevInst;
			public IntPtr Reserved;
		}
	}
}
