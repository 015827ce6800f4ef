/*
 * Reads the system's boot options, checks for a stored boot configuration value, reads the
 * requested Windows and RTSS core counts from the 64-bit view of HKEY_LOCAL_MACHINE, and counts
 * logical processors through SetupAPI device enumeration. Each method opens and closes its own
 * registry keys or device list, so the methods share no state besides the class GUID. The boot
 * line reader turns any failure into an exception, while the two registry checks swallow failures
 * and return false.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace WPFActivationUtilityGUI
{
    public static class WindowsCores
    {
        /// <summary>
        /// Not readonly because it is passed by ref to SetupDiGetClassDevs, which needs an
        /// assignable variable.
        /// </summary>
        private static Guid _processorGuid = new Guid("{50127dc3-0f36-415e-a6cc-4cb3be910b65}");

        public static string GetCurrentBootLine()
        {
            var result = string.Empty;

            try
            {
                RegistryKey registry_core = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey registry_key = registry_core.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\", false);

                if (registry_key != null)
                {
                    // The empty-string default covers a missing value; a missing key leaves result
                    // empty as well.
                    result = (string)registry_key.GetValue("SystemStartOptions", string.Empty);
                }

                registry_key?.Close();
                registry_core.Close();
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception so callers see why the
                // registry read failed.
                throw new Exception("GetCurrentBootLine can't read boot config", ex);
            }
            return result;

        }

        public static bool HaveBootConfigurationGuid()
        {
            var bootguid = "";
            try
            {
                RegistryKey registry_core =
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey registry_key =
                    registry_core.OpenSubKey(@"SOFTWARE\Rennolix\RTX64", false);

                if (registry_key != null)
                {
                    // A missing value makes GetValue return null, so ToString throws, and the
                    // catch below turns that into false.
                    bootguid = registry_key.GetValue("BootConfiguration").ToString();
                }

                registry_key?.Close();
                registry_core.Close();

                return !string.IsNullOrEmpty(bootguid);
            }
            catch 
            {
            }
            return false;
        }

        /// <summary>
        /// Finds the number of requested Windows (SMP) and RTSS logical cores
        /// </summary>
        /// <param name="numWinProcessors">Number of Requested Windows (SMP) Logical Cores</param>
        /// <param name="numRtxProcessors">Number of Requested RTSS Logical Cores</param>
        /// <returns></returns>
        public static bool GetProcessorRequestedRegistryValues(out int numWinProcessors, out int numRtxProcessors)
        {
            // The -1 defaults are what callers see when the key is absent; if one read succeeds
            // and the next throws, the first value stays set.
            numWinProcessors = -1;
            numRtxProcessors = -1;
            try
            {
                RegistryKey registry_core =
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey registry_key =
                    registry_core.OpenSubKey(@"Software\RennoLix\RTX64", false);

                if (registry_key != null)
                {
                    // The unboxing cast throws when the value is missing or not stored as a 32-bit
                    // integer, which ends in a false result.
                    numRtxProcessors = (int)registry_key.GetValue("NumberOfRtssProcessorsRequest");
                }
                if (registry_key != null)
                {
                    numWinProcessors = (int)registry_key.GetValue("NumberOfWinProcessorsRequest");
                }

                registry_key?.Close();
                registry_core.Close();
               
                // At least one Windows core is required but zero RTSS cores is allowed: 3 and 0
                // gives true, while 0 and 2 gives false.
                if ((numWinProcessors > 0) && (numRtxProcessors >= 0))
                    return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Gets the number of Logical Cores on a system.  This returns all Logical Cores whether or not they're available for use by RtxTime.
        /// </summary>
        /// <returns>Number of Logical Cores</returns>
        public static int NumLogicalCores()
        {
            NativeMethods.SpDevinfoData devInfo;
            var index = 0;
            var hdevinfo = IntPtr.Zero;

            try
            {
                hdevinfo = NativeMethods.SetupDiGetClassDevs(ref _processorGuid, null, IntPtr.Zero, 2u);
                devInfo = new NativeMethods.SpDevinfoData
                {
                    cbSize = Convert.ToUInt32(Marshal.SizeOf(typeof(NativeMethods.SpDevinfoData)))
                };

                // index counts successful calls; with 8 devices, indices 0 to 7 succeed, index 8
                // fails and the method returns 8.
                while (NativeMethods.SetupDiEnumDeviceInfo(hdevinfo, index, ref devInfo))
                {
                    index++;
                }
                var err = Marshal.GetLastWin32Error();
                // Error 0 and error 259, the end-of-list code, are treated as a normal finish, as
                // is 1008; any other error code throws.
                switch (err)
                {
                    case 0:
                    case 259:
                    case 1008:
                        break;
                    default:
                        throw new Exception(string.Format("NumberLogicalCores Error {0}", err));
                }
            }
            finally
            {
                // The device list is released on both the normal and the exception path.
                if (hdevinfo != IntPtr.Zero)
                {
                    NativeMethods.SetupDiDestroyDeviceInfoList(hdevinfo);
                }
            }
            return index;
        }
    }
}
