/*
 * Wraps a native utility library through platform invoke and turns its results into managed values
 * or exceptions. Product asks whether a component is installed and reads a friendly name back from
 * unmanaged buffers it allocates, sizes and passes in. Utility exposes hardware, boot, registry,
 * user and help queries, usually by allocating a fixed-size buffer, calling the export and reading
 * a string out. Depending on the member, a failure either becomes an Exception carrying text from
 * ErrorCodeToString or is turned into 0, null or an empty string. The nested Message class holds
 * control-panel commands and converts them to and from JSON or XML, and FormatCplCommand fills it.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Linq;

#pragma warning disable 1591

namespace RennoLix.RTX64.Utility
{
    public static class Product
    {
        [DllImport("RtUtility4.0.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsThisFeatureInstalled(string featureName, uint majorVersion);

        /// <summary>
        /// The wrappers check the return value and the one-byte flag written to isInstalled
        /// separately. friendlyNameLength carries the buffer capacity in and is read back and
        /// tested against zero.
        /// </summary>
        [DllImport("RtUtility4.0.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsComponentInstalledEx(string productCode, uint majorVersion, uint minorVersion, bool ignoreMinorVersion, IntPtr isInstalled, IntPtr friendlyName, IntPtr friendlyNameLength);

        /// <summary>
        /// Unlike the installed-component query, this export is declared Unicode, so its name
        /// buffer is read back as UTF-16 rather than ANSI.
        /// </summary>
        [DllImport("RtUtility4.0.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetNameFromLicenseOption(string productCode, string[] options, int numOptions, IntPtr friendlyName, IntPtr friendlyNameSize);

        [Obsolete]
        public static bool IsFeatureInstalled(string featureName, int majorVersion)
        {
            // The cast to uint turns a negative major version into a large unsigned value, so -1
            // arrives as 4294967295.
            return IsThisFeatureInstalled(featureName, (uint)majorVersion);
        }

        /// <summary>
        /// Matches on the major version only, passing 0 as the minor version and ignoreMinorVersion
        /// as true. It returns true only when the native call succeeds and it writes a nonzero
        /// installed byte. The name is filled only for major versions above 3 with a nonzero
        /// reported length, so major 3 can return true with featureName empty.
        /// </summary>
        public static bool IsFeatureInstalledEx(string productCode, int majorVersion, out string featureName)
        {
            // Assigned first so the out parameter holds an empty string on every early false
            // return.
            featureName = "";

            // Memory allocation for unmanaged part
            IntPtr isInstalledMemory     = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(bool)));
            // Pointer-sized cell holding the name-buffer capacity, which is read back after the
            // call as the reported length.
            IntPtr friendlyNameSizeMemory = Marshal.AllocHGlobal(IntPtr.Size);
            int    maxFeatureNameSize    = 260;
            IntPtr friendlyNameMemory    = Marshal.AllocHGlobal(maxFeatureNameSize * Marshal.SizeOf(typeof(char)));

            // Per spec will return true if find the lib < RTX 4.0 so disregard friendlyname/can't get and in this case no friendly name no access to IsInstalled till return
            Marshal.WriteIntPtr(friendlyNameSizeMemory, (IntPtr)maxFeatureNameSize);

            // No problem returning false here as we expect to return false.
            if (!IsComponentInstalledEx(productCode, (uint)majorVersion, 0, true, isInstalledMemory, friendlyNameMemory, friendlyNameSizeMemory))  
            {
                return false;
            }

            // The installed flag is one byte and any nonzero value counts as installed: 1 passes,
            // 0 returns false.
            if (!Convert.ToBoolean(Marshal.ReadByte(isInstalledMemory)))
            {
                return false;
            }

            int actualFriendlyNameSize = Marshal.ReadInt32(friendlyNameSizeMemory);
            // With a zero length the buffer is not read, so featureName stays empty while the
            // method still returns true.
            if ((majorVersion > 3) && (actualFriendlyNameSize != 0))
            {
                // Reads up to the first null byte as ANSI text; the reported length is not used to
                // bound the read.
                featureName = Marshal.PtrToStringAnsi(friendlyNameMemory);
            }

            return true;
        }

        /// <summary>
        /// Same flow as the major-only overload, but it passes the given minor version and
        /// ignoreMinorVersion as false, where the other overload passes 0 and true.
        /// </summary>
        public static bool IsFeatureInstalledEx(string productCode, int majorVersion, int minorVersion, out string featureName)
        {
            featureName = "";

            // Memory allocation for unmanaged part
            IntPtr isInstalledMemory     = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(bool)));
            IntPtr friendlyNameSizeMemory = Marshal.AllocHGlobal(IntPtr.Size);
            int    maxFeatureNameSize    = 260;
            IntPtr friendlyNameMemory    = Marshal.AllocHGlobal(maxFeatureNameSize * Marshal.SizeOf(typeof(char)));

            // Per spec will return true if find the lib < RTX 4.0 so disregard friendlyname/can't get and in this case no friendly name no access to IsInstalled till return
            Marshal.WriteIntPtr(friendlyNameSizeMemory, (IntPtr)maxFeatureNameSize);

            // No problem returning false here as we expect to return false.
            if (!IsComponentInstalledEx(productCode, (uint)majorVersion, (uint)minorVersion, false, isInstalledMemory, friendlyNameMemory, friendlyNameSizeMemory))
            {
                return false;
            }

            if (!Convert.ToBoolean(Marshal.ReadByte(isInstalledMemory)))
            {
                return false;
            }

            int actualFriendlyNameSize = Marshal.ReadInt32(friendlyNameSizeMemory);
            // As in the other overload, the name is read only when the major version is above 3.
            if ((majorVersion > 3) && (actualFriendlyNameSize != 0))
            {
                featureName = Marshal.PtrToStringAnsi(friendlyNameMemory);
            }

            return true;
        }

        /// <summary>
        /// Resolves a friendly name for a set of license option strings. On native failure
        /// friendlyName stays empty; on success it holds the Unicode text from the buffer.
        /// </summary>
        public static bool GetFriendlyNameFromLicenseOptions(string productCode, string[] options, out string friendlyName)
        {
            friendlyName = "";

            // Memory allocation for unmanaged part
            IntPtr friendlyNameSizeMemory = Marshal.AllocHGlobal(IntPtr.Size);
            int    maxFeatureNameSize    = 260;
            IntPtr friendlyNameMemory    = Marshal.AllocHGlobal(maxFeatureNameSize * Marshal.SizeOf(typeof(char)));

            // Per spec will return true if find the lib < RTX 4.0 so disregard friendlyname/can't get and in this case no friendly name no access to IsInstalled till return
            Marshal.WriteIntPtr(friendlyNameSizeMemory, (IntPtr)maxFeatureNameSize);

            // No problem returning false here as we expect to return false.
            if (!GetNameFromLicenseOption(productCode, options, options.Length, friendlyNameMemory, friendlyNameSizeMemory))
            {
                return false;
            }

            // Read as UTF-16 to match the Unicode declaration of this export, unlike the ANSI
            // reads in the installed-component methods.
            friendlyName = Marshal.PtrToStringUni(friendlyNameMemory);
            return true;
        }
    }

    /// <summary>
    /// Has only static members and nested types. The cached help URL in _rtx64HelpUrl is its one
    /// piece of shared state.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Character counts for sizing string buffers: UNLEN for the user name, and MAX_PATH for
        /// the help URL, boot line and extended status.
        /// </summary>
        private const int UNLEN    = 256;
        private const int MAX_PATH = 260;

        /// <summary>
        /// Filled on the first Rtx64HelpUrl read that does not throw. An empty value is not treated
        /// as cached, so the native call repeats until it yields text.
        /// </summary>
        private static string _rtx64HelpUrl;

        /// <summary>
        /// Shared library name for every import in this class; the Product imports spell the same
        /// file name out literally.
        /// </summary>
        internal const string RTUTILITY_DLL_NAME = "RtUtility4.0.dll";

        /// <summary>
        /// Receives the builder together with its capacity. ErrorCodeToString turns a false return
        /// into an exception.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool ErrorCodeToStringW(uint errorCode, StringBuilder pMessage, nuint messageCharCount);

        /// <summary>
        /// Fills the caller's CPU_ID_INFO in place through the ref; GetCpuIdInfo adds error
        /// handling around it.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetCPUIDInfo(ref CPU_ID_INFO cpuIdInfo);

        /// <summary>
        /// The two ref bool parameters carry no MarshalAs, so each is marshaled as a four-byte
        /// Win32 BOOL, unlike the one-byte return.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetProcessRTX64GroupMembership(IntPtr processHandle, ref bool isRtx64Administrator, ref bool isRtx64User);

        /// <summary>
        /// The return is marshaled as a signed byte (I1) where its neighbours use U1; both read
        /// zero as false.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetNumberOfLogicalCores(out uint numCores);

        /// <summary>
        /// Returns a pointer-sized unsigned value directly, with no boolean success flag to check.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.SysUInt)]
        public static extern nuint LocalMemoryUsableRAM();

        /// <summary>
        /// Three outputs: the hyper-threading flag as a single byte, then the physical and logical
        /// core counts.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsHyperThreadingOn([MarshalAs(UnmanagedType.U1)] out bool isHyperThreadingOn, out uint physicalCores, out uint logicalCores);

        /// <summary>
        /// Each help import binds to the wide-character export named in EntryPoint and passes
        /// topicId as UTF-16. The bool result goes straight to the caller, and
        /// OpenHelpTopicFailureMessage supplies fixed text that callers can show when one returns
        /// false.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenHelpTopicW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool OpenHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);

        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenRuntimeHelpTopicW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool OpenRuntimeHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);

        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenSDKHelpTopicW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool OpenSDKHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);

        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenLocalRuntimeHelpTopicW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool OpenLocalRuntimeHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);

        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenLocalSDKHelpTopicW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool OpenLocalSDKHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);

        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "OpenOnlineHelpTopicW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool OpenOnlineHelpTopic([MarshalAs(UnmanagedType.LPWStr)] string topicId);

        /// <summary>
        /// bufferSize goes in and comes back by reference, alongside the StringBuilder the export
        /// writes into.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, EntryPoint = "GetRtx64DirW", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetRtx64Dir(StringBuilder pRtx64Dir, ref int bufferSize);

        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U4)]
        public static extern uint GetMaxConcurrencyHistory();

        /// <summary>
        /// Writes the user name into caller memory and returns nothing, so GetUserId can only
        /// detect a failure through an exception.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCurrentUserNameW(IntPtr username, ulong username_len);

        /// <summary>
        /// The caller supplies an unmanaged buffer and its length, as with the boot-line and
        /// user-name imports; Rtx64HelpUrl ignores the bool result.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetHelpUrlW(IntPtr helpurl, ulong helpurl_len);

        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetCurrentBootLineW(IntPtr bootline, ulong bootline_len); //MAX_PATH

        /// <summary>
        /// Marshals its return as a four-byte Win32 BOOL, unlike the one-byte returns around it.
        /// The value is passed by ref and written in place.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetRegistryDwordValueW(string regpath, ref uint value);

        /// <summary>
        /// With no MarshalAs on the return, this import and the registry-string import below both
        /// get the default four-byte BOOL marshaling.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetIsVirtualNicInstalled();

        [DllImport(RTUTILITY_DLL_NAME, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetRegistrySZValueW(string regpath, IntPtr regSzValStr, uint regSzValStrLen);

        /// <summary>
        /// No CharSet is given. The caller passes a raw buffer, and GetExtendedStatus reads it with
        /// PtrToStringAuto, which reads UTF-16 on Windows.
        /// </summary>
        [DllImport(RTUTILITY_DLL_NAME, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetSubsystemExtendedStatusW(IntPtr pStatus, nuint Len);

        /// <summary>
        /// Max concurrently executing threads.
        /// </summary>
        public static uint MaxConcurrencyHistory
        {
            get
            {
                // Any exception, such as a missing library or entry point, becomes 0, so 0 also
                // means the value could not be read.
                try
                {
                    return GetMaxConcurrencyHistory();
                }
                catch 
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Retreives a CPU ID_INFO structure
        /// </summary>
        /// <param name="cpuIdInfo">An empty CPU_ID_INFO structure</param>
        public static void GetCpuIdInfo(ref CPU_ID_INFO cpuIdInfo)
        {
            // The native call fills cpuIdInfo in place. On false, the last Win32 error, kept
            // because SetLastError is true, goes into the message.
            if (!GetCPUIDInfo(ref cpuIdInfo))
            {
                int lastError = Marshal.GetLastWin32Error();
                throw new Exception(string.Format("Native API GetCPUIDInfo failed: error = {0}!", lastError));
            }
        }

        /// <summary>
        /// Get the subsystem extended status.
        /// </summary>
        /// <returns>If successful, this function returns a description of the extended status.</returns>
        public static string GetExtendedStatus()
        {
            // 260 is used both as the byte size of the allocation and as the length passed to the
            // native call.
            nuint len = MAX_PATH;
            var pstatus = Marshal.AllocHGlobal((int)len);
            try
            {
                if (!GetSubsystemExtendedStatusW(pstatus, len))
                {
                    uint lastError = (uint)Marshal.GetLastWin32Error();
                    // ErrorCodeToString itself throws if the lookup fails, so either exception
                    // leaves through the finally block.
                    throw new Exception(ErrorCodeToString(lastError));
                }
                return Marshal.PtrToStringAuto(pstatus);
            }
            finally
            {
                // Runs on success and on both throw paths, so the buffer is released in every
                // case.
                Marshal.FreeHGlobal(pstatus);
            }
        }

        /// <summary>
        /// Called by the UserId initializer, so each Message created with new queries the native
        /// user name. Any exception yields an empty string.
        /// </summary>
        private static string GetUserId()
        {
            try
            {
                IntPtr pstr = Marshal.AllocHGlobal(sizeof(char) * UNLEN); // some rooom expansion
                // The allocation is 2 × 256 = 512 bytes, and 256 is passed as the length.
                GetCurrentUserNameW(pstr, UNLEN);
                string result = Marshal.PtrToStringAuto(pstr);
                Marshal.FreeHGlobal(pstr);
                return result;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the Guid attribute text of the given assembly, or null when it has none;
        /// FormatCplCommand uses it as the default sender id.
        /// </summary>
        private static string GetAssemblyGuid(ICustomAttributeProvider assembly)
        {
            var attributes = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
            if (attributes.Length >= 1)
            {
                // GetCustomAttributes returns an object array, so element 0 is fetched through
                // GetValue and cast.
                return ((GuidAttribute)attributes.GetValue(0)).Value;
            }
            return null;
        }

        /// <summary>
        /// Creats an RtUtility4 Control Panel command string in a format that can be read by the Control Panel
        /// </summary>
        /// <param name="command">The command to send to the Control Panel</param>
        /// <param name="parameter">The command argument</param>
        /// <param name="target">The call ID of the Control Panel to receive the command ("*" for all, "" for default)</param>
        /// <param name="sender">The call ID of the sender</param>
        /// <param name="json">Specifies whether to generate JSON or XML format (default is JSON)</param>
        /// <returns>The formatted Control Panel command</returns>
        public static string FormatCplCommand(string command, string parameter, string sender, string target = null, bool json = true)
        {
            // A null or empty sender is replaced by the calling assembly's GUID, which is itself
            // null when the assembly has no Guid attribute. A null target also overrides the
            // empty-string default, giving "Target":null in JSON or an empty Target element in
            // XML.
            if (string.IsNullOrEmpty(sender))
                sender = GetAssemblyGuid(Assembly.GetCallingAssembly());
            if (!json)
                return new Message { Command = command, Parameter = parameter, Sender = sender, Target = target }.ToXML();

            return new Message { Command = command, Parameter = parameter, Sender = sender, Target = target }.ToJson();
        }

        /// <summary>
        /// Creates an RtUtility4 Control Panel command string in a format that can be read by the Control Panel
        /// </summary>
        /// <param name="command">The command to send to the Control Panel</param>
        /// <param name="parameter">The command argument</param>
        /// <param name="json">Specifies whether to generate JSON or XML format (default is JSON)</param>
        /// <returns>The formatted Control Panel command</returns>
        public static string FormatCplCommand(string command, string parameter, bool json = true)
        {
            // This overload leaves Sender and Target at their empty-string defaults and does no
            // assembly GUID lookup.
            if (!json)
                return new Message { Command = command, Parameter = parameter }.ToXML();

            return new Message { Command = command, Parameter = parameter }.ToJson();
        }

        public static string ErrorCodeToString(uint errorCode)
        {
            // Capacity is 4096 characters, and that capacity is passed as the count so the native
            // side knows the builder's size.
            StringBuilder message = new StringBuilder(1024 * 4);
            nuint messageCharCount = (uint)message.Capacity;

            if (!ErrorCodeToStringW(errorCode, message, messageCharCount))
            {
                int lastError = Marshal.GetLastWin32Error();
                throw new Exception(string.Format("Native API ErrorCodeToStringW failed: error = {0}!", lastError));
            }

            return message.ToString();
        }

        /// <summary>
        /// Returns the error message for an attempt to open help.
        /// </summary>
        public static string OpenHelpTopicFailureMessage
        {
            get { return "Unable to open RTX64 Help system. Help may not have been installed locally, or you may not be connected to the internet."; }
        }

        /// <summary>
        /// Returns the URL where the RTX help is located.
        /// </summary>
        public static string Rtx64HelpUrl
        {
            // Returns the cached URL once one has been read; the first call fills a
            // MAX_PATH-character buffer from the native side.
            get
            {
                if (!string.IsNullOrEmpty(_rtx64HelpUrl))
                    return _rtx64HelpUrl;

                try
                {
                    IntPtr pHelpUrl = Marshal.AllocHGlobal(sizeof(char) * MAX_PATH);
                    // The bool result is not checked, so the cached value is whatever text the
                    // buffer holds. Only an exception returns null, and it leaves the cache empty
                    // for the next read.
                    GetHelpUrlW(pHelpUrl, MAX_PATH);
                    _rtx64HelpUrl = Marshal.PtrToStringAuto(pHelpUrl);
                    Marshal.FreeHGlobal(pHelpUrl);
                    return _rtx64HelpUrl;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <returns>Returns EVAL if feature product or RETAIL if regular RTX proudct </returns>
        public static RTX64_Edition CheckEdition(string productCode, int version)
        {
            // Only the two product codes declared here are looked up; any other code is reported
            // as RETAIL.
            string RTX64          = "RTX64";  // constant
            string SDK64          = "SDK64";  // constant
            string EDITION_INI    = @"bin\Edition.ini";  // constant
            string dir            = "";

            if (productCode.Equals(RTX64))
            {
                // If the variable is unset, dir is null, and null plus the relative path gives
                // just the relative path, so File.Exists then tests against the current directory.
                dir = System.Environment.GetEnvironmentVariable("RTX64DIR");   // RTX64 feature 
            }
            else if (productCode.Equals(SDK64))
            {
                // The variable name is the SDK prefix followed by the version number, so version 4
                // reads a name ending in "4".
                dir = System.Environment.GetEnvironmentVariable("RTX64SDKDIR" + version);   // RTX64 feature 
            }
            else
            {
                return RTX64_Edition.RETAIL;  // no FP features for other RTX API at this time 
            }

            // Plain concatenation, so the directory value must end with a separator; a value
            // without one runs straight into "bin".
            dir = dir + EDITION_INI; 

            // The presence of the file alone decides EVAL; its contents are never read.
            if (File.Exists(dir))
            {
                return RTX64_Edition.EVAL;  // FP version
            }
            else
            {
                return RTX64_Edition.RETAIL;  // regular RTX product version based on RTX64DIR\Edition.ini not existing  
            }
        }

        /// <returns>Returns true if RTX Shield partition is enabled in Boot Configuration </returns>
        public static bool IsRTX64BootConfiguration()
        {
            // Reports true only when the boot line has a NUMPROC=n option with a positive n; an
            // empty line gives false.
            string sBootLine = GetCurrentBootLine();

            if (string.IsNullOrEmpty(sBootLine))
            {
                return false;
            }

            int numProcessors = -1;

            // Tokens are split on spaces, and only those containing '=' are upper-cased and split
            // on '='. The key must equal NUMPROC exactly: "numproc=2" gives ["NUMPROC","2"], while
            // "/numproc=2" does not match.
            foreach (string[] valuepair in from option in sBootLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                           where option.Contains("=")
                                           select option.ToUpper().Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries) into valuepair
                                           where valuepair[0] == "NUMPROC"
                                           select valuepair)
            {
                // TryParse sets numProcessors to 0 when the value does not parse, so "NUMPROC=ABC"
                // makes the method return false.
                int.TryParse(valuepair[1], out numProcessors);
                // Only the first matching option counts; later NUMPROC options are ignored.
                break;
            }

            return (numProcessors > 0);
        }

        /// <summary>
        /// The native bool result is not checked, and any exception returns an empty string, which
        /// IsRTX64BootConfiguration reads as false.
        /// </summary>
        internal static string GetCurrentBootLine()
        {
            try
            {
                IntPtr pBootLine = Marshal.AllocHGlobal(sizeof(char) * MAX_PATH);
                GetCurrentBootLineW(pBootLine, MAX_PATH);
                string result = Marshal.PtrToStringAuto(pBootLine);
                Marshal.FreeHGlobal(pBootLine);
                return result;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The registry path and value name travel as one string. On failure the Win32 error is
        /// turned into text and wrapped in a new exception.
        /// </summary>
        public static uint GetRegistryDwordVal(string RegPathValueName)
        {
            uint ret = 0;

            if (!GetRegistryDwordValueW(RegPathValueName, ref ret))
            {
                string errorMessage = ErrorCodeToString((uint)Marshal.GetLastWin32Error());
                throw new Exception("Error in Utility.GetRegistryDwordVal.\n\n" + errorMessage);
            }
            return ret;
        }

        /// <summary>
        /// Carries a control-panel command. All seven fields are DataMembers written by the JSON
        /// serializer, and ToXML writes the same seven elements by hand.
        /// </summary>
        [Serializable]
        [DataContract]
        public class Message
        {
            [DataMember]
            public string Version = "2.0.0";
            [DataMember]
            public string Sender = "";
            [DataMember]
            public string Target = "";
            [DataMember]
            public string Command = "";
            [DataMember]
            public string Parameter = "";
            /// <summary>
            /// SessionId and UserId are filled at construction from the current process and the
            /// native user-name query. A parsed message first takes these local values and then
            /// overwrites them.
            /// </summary>
            [DataMember]
            public int SessionId = Process.GetCurrentProcess().SessionId;
            [DataMember]
            public string UserId = Utility.GetUserId();

            public Message()
            {
            }

            /// <summary>
            /// Picks the format by the first character after trimming: '&lt;' means XML, anything
            /// else JSON. A null or whitespace string leaves the defaults.
            /// </summary>
            public Message(string message)
            {
                string messageString = message?.Trim();

                if (string.IsNullOrEmpty(messageString))
                    return;

                if (messageString.StartsWith("<"))
                {
                    // FromXML returns null when it finds no usable Message element, and reading
                    // its fields then throws NullReferenceException.
                    var xmlmessage = FromXML(messageString);
                    Version   = xmlmessage.Version;
                    Sender    = xmlmessage.Sender;
                    Target    = xmlmessage.Target;
                    Command   = xmlmessage.Command;
                    Parameter = xmlmessage.Parameter;
                    UserId    = xmlmessage.UserId;
                    SessionId = xmlmessage.SessionId;
                }
                else
                {
                    // Malformed JSON makes the serializer throw out of this constructor.
                    var jsonmessage = FromJson(messageString);
                    Version   = jsonmessage.Version;
                    Sender    = jsonmessage.Sender;
                    Target    = jsonmessage.Target;
                    Command   = jsonmessage.Command;
                    Parameter = jsonmessage.Parameter;
                    UserId    = jsonmessage.UserId;
                    SessionId = jsonmessage.SessionId;
                }
            }

            public string ToXML()
            {
                // The element order is fixed here, but FromXML looks elements up by name, so
                // reading back does not depend on it.
                var doc = new XDocument(
                    new XElement("Message",
                        new XElement("Version", Version),
                        new XElement("Sender", Sender),
                        new XElement("Target", Target),
                        new XElement("Command", Command),
                        new XElement("Parameter", Parameter),
                        new XElement("SessionId", SessionId),
                        new XElement("UserId", UserId)
                        )
                    );
                // SaveOptions.None keeps the indented formatting.
                return doc.ToString(SaveOptions.None);
            }

            public string ToJson()
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // GetType() lets a derived type serialize with its own data contract.
                    var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(GetType());
                    ser.WriteObject(stream, this);
                    // Rewinds the stream so the reader starts at the first written byte; without
                    // this, ReadToEnd would return an empty string.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }

            /// <summary>
            /// The serializer does not run field initializers, so members missing from the JSON
            /// stay null or 0; an absent Sender becomes null, not an empty string.
            /// </summary>
            public static Message FromJson(string jsonstring)
            {
                using (MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(jsonstring)))
                {
                    var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Message));
                    return (Message)ser.ReadObject(stream);
                }
            }

            public static Message FromXML(string xmlstring)
            {
                // DTD processing is prohibited and no resolver is set, so a document that carries
                // a DTD throws instead of being processed.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(new StringReader(xmlstring), settings))
                foreach (XElement nextMessage in XDocument.Load(reader).Descendants("Message"))
                {
                    var version = nextMessage.Element("Version");
                    // A Message without a Version element is skipped, and the next one is tried.
                    if (version != null)
                    {
                        var sender        = nextMessage.Element("Sender");
                        var target        = nextMessage.Element("Target");
                        var command       = nextMessage.Element("Command");
                        var parameter     = nextMessage.Element("Parameter");
                        var sessionId     = nextMessage.Element("SessionId");
                        var userId        = nextMessage.Element("UserId");

                        // A missing Command, SessionId or UserId ends the search with null even if
                        // later Message elements exist, because break leaves the loop.
                        if (command == null || sessionId == null)
                            break;
                        if (userId == null)
                            break;

                        // Creating this Message runs the initializers, so the native user name is
                        // queried again before UserId is overwritten.
                        var message = new Message
                        {
                            Version   = version.Value,
                            Command   = command.Value,
                            UserId    = userId.Value
                        };

                        // Absent optional elements keep the empty-string defaults from the
                        // initializers.
                        if (parameter != null)
                            message.Parameter = parameter.Value;
                        if (sender != null)
                            message.Sender = sender.Value;
                        if (target != null)
                            message.Target = target.Value;
                        // A non-numeric SessionId becomes 0 rather than throwing, so "abc" gives
                        // 0.
                        int.TryParse(sessionId.Value, out message.SessionId);

                        return message;
                    }
                }

                return null;
            }

            public override string ToString()
            {
                // Returns the JSON text, so logging or string formatting shows the serialized
                // form.
                return ToJson();
            }
        }

        /// <summary>
        /// CheckEdition returns EVAL only when the edition file exists; every other case gives
        /// RETAIL.
        /// </summary>
        public enum RTX64_Edition
        {
            RETAIL,
            EVAL
        }
    }
}
