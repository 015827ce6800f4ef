/*
 * Runs basic registry operations against the 64-bit registry view for callers that pass an
 * ordinary RegistryKey. Each public method checks its arguments with CheckParameters, reopens the
 * caller's key in the 64-bit view through Open64BitRegistryKey, opens or creates one subkey, does
 * a single operation, and closes every key it opened in finally blocks. Failures from the registry
 * classes are wrapped in RTX64Exception, and argument failures surface as
 * RTX64InvalidArgumentException. MoveTree uses the Advapi32 functions in NativeMethods to copy a
 * whole tree and then delete the source. The only shared state is the read-only hive lookup table.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace RennoLix.RTX64
{
    /// <summary>
    /// Base class to provide the infrastructure for basic registry operations.
    /// </summary>
    public abstract class RTX64Registry : RTX64Object
    {
        #region API constructor/destructors etc
        /// <summary/>
        protected RTX64Registry()
        {

        }

        /// <summary>
        /// Maps each root key name, such as "HKEY_LOCAL_MACHINE", to its RegistryHive so that a
        /// key's name can be turned back into a hive for OpenBaseKey; lookups use the dictionary's
        /// default ordinal, case-sensitive comparison.
        /// </summary>
        private static readonly Dictionary<string, RegistryHive> RegistryHives = new Dictionary<string, RegistryHive>
        {
            { Registry.ClassesRoot.Name, RegistryHive.ClassesRoot },
            { Registry.CurrentConfig.Name, RegistryHive.CurrentConfig },
            { Registry.CurrentUser.Name, RegistryHive.CurrentUser },
            { Registry.LocalMachine.Name, RegistryHive.LocalMachine },
            { Registry.PerformanceData.Name, RegistryHive.PerformanceData },
            { Registry.Users.Name, RegistryHive.Users }
        };

        /// <summary>
        /// Runs the checks in order and throws on the first failure. The third argument is
        /// validated under the name "keyName" but carries dstSubKeyPath for MoveTree, and it is
        /// subKeyPath itself for GetSubKeys and DeleteRegistrySubKey. A failing call from MoveTree
        /// with an empty subKeyPath reports "MoveTree: Parameter can not be null or empty: Invalid
        /// Parameter: subKeyPath" through the exception's Message override.
        /// </summary>
        private static void CheckParameters(string method, RegistryKey keyBase, string subKeyPath, string keyName)
        {
            if (keyBase == null)
            {
                throw new RTX64InvalidArgumentException(
                    string.Format("{0}: Parameter can not be null", method),
                    "keyBase");
            }

            if (string.IsNullOrEmpty(subKeyPath))
            {
                throw new RTX64InvalidArgumentException(
                    string.Format("{0}: Parameter can not be null or empty", method),
                    "subKeyPath");
            }

            if (string.IsNullOrEmpty(keyName))
            {
                throw new RTX64InvalidArgumentException(
                    string.Format("{0}: Parameter can not be null or empty", method),
                    "keyName");
            }
        }

        /// <summary>
        /// Safe method to get a RegistryKey
        /// </summary>
        /// <param name="keyBase">The RegistryKey to retrieve.</param>
        /// <returns>A RegistryKey that represents the key base.</returns>
        private static RegistryKey Open64BitRegistryKey(RegistryKey keyBase, bool writable = false)
        {
            RegistryHive hive;
            // The first backslash separates the hive from the rest of the path. For
            // "HKEY_CURRENT_USER\Software\A", slashIndex is 17, keyRoot is "HKEY_CURRENT_USER" and
            // the remaining path is "Software\A".
            int slashIndex = keyBase.Name.IndexOf(@"\", StringComparison.CurrentCultureIgnoreCase);
            string keyRoot = slashIndex < 0 ? keyBase.Name : keyBase.Name.Substring(0, slashIndex);

            // Any name whose root is not one of the six entries in RegistryHives is rejected, so a
            // key that was not opened from a standard root cannot be used.
            if (!RegistryHives.TryGetValue(keyRoot, out hive))
            {
                throw new RTX64InvalidArgumentException(
                    "Open64BitRegistryKey: Parameter must contain a known registry hive.",
                    "keyBase");
            }

            // Opening the base key with RegistryView.Registry64 makes the later subkey open
            // resolve in the 64-bit view, regardless of the view the caller's key was opened in.
            RegistryKey result = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);

            // A key that is itself a hive root has nothing left to open, so the base key is handed
            // back as it is.
            if (slashIndex < 0)
            {
                return result;
            }
            else
            {
                // The subkey is opened writable when asked and may be null if it no longer exists;
                // the base key opened above is not closed on this path.
                return result.OpenSubKey(keyBase.Name.Substring(slashIndex + 1), writable);
            }
        }

        static class NativeMethods
        {
            public enum ACCESS_RIGHTS : uint
            {
                DELETE = 0x00010000,
                READ_CONTROL = 0x00020000,  // = STANDARD_RIGHTS_READ
                WRITE_DAC = 0x00040000,
                WRITE_OWNER = 0x00080000,
                SYNCHRONIZE = 0x00100000,
                STANDARD_RIGHTS_REQUIRED = 0x000F0000,
                STANDARD_RIGHTS_READ = 0x00020000,
                STANDARD_RIGHTS_WRITE = 0x00020000,  // = STANDARD_RIGHTS_READ
                STANDARD_RIGHTS_EXECUTE = 0x00020000,
                STANDARD_RIGHTS_ALL = 0x001F0000,
                SPECIFIC_RIGHTS_ALL = 0x0000FFFF,
            };

            public enum REGSAM : uint
            {
                //Registry access rights
                KEY_QUERY_VALUE = (uint)0x0001,
                KEY_SET_VALUE = (uint)0x0002,
                KEY_CREATE_SUB_KEY = (uint)0x0004,
                KEY_ENUMERATE_SUB_KEYS = (uint)0x0008,
                KEY_NOTIFY = (uint)0x0010,
                KEY_CREATE_LINK = (uint)0x0020,
                KEY_WOW64_32KEY = (uint)0x0200,
                KEY_WOW64_64KEY = (uint)0x0100,
                KEY_WOW64_RES = (uint)0x0300,
                /// <summary>
                /// The expression evaluates to 0x20019; clearing SYNCHRONIZE changes nothing
                /// because that bit is not set. By the same sums KEY_WRITE is 0x20006 and
                /// KEY_ALL_ACCESS is 0xF003F.
                /// </summary>
                KEY_READ = (uint)(((0x00020000) | 0x0001 | 0x0008 | 0x0010) & ~((uint)0x00100000)),   // = STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY) & ~SYNCHRONIZE
                KEY_WRITE = (uint)(((0x00020000) | 0x0002 | 0x0004) & ~((uint)0x00100000)),    // = STANDARD_RIGHTS_WRITE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY) & ~SYNCHRONIZE
                KEY_EXECUTE = (uint)KEY_READ,   // = KEY_READ & ~SYNCHRONIZE
                KEY_ALL_ACCESS = (uint)(((0x001F0000) | 0x0001 | 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x0020) & ~((uint)0x00100000)), // = STANDARD_RIGHTS_ALL | KEY_QUERY_VALUE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY | KEY_CREATE_LINK) & ~SYNCHRONIZE
            }

            public enum REG_OPTION
            {
                REG_OPTION_NON_VOLATILE = 0,
            };

            /// <summary>
            /// Copies every value and subkey under hkey's lpSubKey into newhkey and returns a Win32
            /// error code, where 0 means success; an empty lpSubKey copies hkey itself.
            /// </summary>
            [DllImport("Advapi32.dll", SetLastError = true)]
            internal static extern int RegCopyTree(
                IntPtr hkey,
                string lpSubKey,
                IntPtr newhkey
                );

            /// <summary>
            /// Opens an existing key below hKey and returns a Win32 error code, with 2 meaning the
            /// key does not exist; the handle in phkResult must be released with RegCloseKey.
            /// </summary>
            [DllImport("Advapi32.dll", SetLastError = true)]
            internal static extern int RegOpenKeyEx(
                IntPtr hKey,
                string lpSubKey,
                int ulOptions,
                REGSAM samDesired,
                out IntPtr phkResult
                );

            /// <summary>
            /// Creates the key below hKey, or opens it if it already exists, and writes whether it
            /// was created or opened to lpdwDisposition.
            /// </summary>
            [DllImport("Advapi32.dll", SetLastError = true)]
            internal static extern int RegCreateKeyEx(
                IntPtr hKey,
                string lpSubKey,
                int Reserved,
                string lpClass,
                REG_OPTION dwOptions,
                REGSAM samDesired,
                IntPtr lpSecurityAttributes,
                out IntPtr phkResult,
                out int lpdwDisposition
                );

            /// <summary>
            /// Deletes lpSubKey under hKey together with all of its subkeys and values, returning 0
            /// on success.
            /// </summary>
            [DllImport("Advapi32.dll", SetLastError = true)]
            internal static extern int RegDeleteTree(
                IntPtr hKey,
                string lpSubKey
                );

            [DllImport("Advapi32.dll", SetLastError = true)]
            internal static extern int RegCloseKey(
                IntPtr hKey
                );
        }

        #endregion

        #region API Methods

        /// <summary>
        /// Moves a tree of registry keys to a new location.
        /// </summary>
        /// <param name="keyBase">The destination base key.</param>
        /// <param name="subKeyPath">The root of the sub tree to move.</param>
        /// <param name="dstSubKeyPath">The destination for the sub tree to move.</param>
        /// <exception cref="RTX64InvalidArgumentException"></exception>
        /// <exception cref="RTX64Exception"></exception>
        public static void MoveTree(RegistryKey keyBase, string subKeyPath, string dstSubKeyPath)
        {
            // These are Win32 error codes: 0 is success and 2 reports that the requested key was
            // not found.
            const int ERROR_SUCCESS = 0;
            const int ERROR_FILE_NOT_FOUND = 2;

            const string MethodName = "MoveTree";

            // The destination path is checked in the keyName slot, so an empty destination is
            // rejected just as an empty source is.
            CheckParameters(MethodName, keyBase, subKeyPath, dstSubKeyPath);

            RegistryKey nk = null;

            try
            {
                // The base is opened writable because the destination is created under it and the
                // source tree is deleted from it.
                nk = Open64BitRegistryKey(keyBase, true);

                // The comparison ignores case, as registry paths do, so "A\B" and "a\b" count as
                // the same key. Copying a key onto itself and then deleting the source would wipe
                // it out, so an equal pair leaves the registry unchanged.
                if (string.Compare(subKeyPath, dstSubKeyPath, true) != 0)
                {
                    IntPtr hKey = IntPtr.Zero;
                    IntPtr hNewKey = IntPtr.Zero;
                    int lpdwDisposition;
                    // This raw handle stays valid only while nk is open. The outer finally closes
                    // nk after the inner finally has released the native handles, and that order
                    // keeps every native call working on a live handle.
                    IntPtr hbase = nk.Handle.DangerousGetHandle();

                    try
                    {
                        int rc = NativeMethods.RegOpenKeyEx(hbase, subKeyPath, 0, NativeMethods.REGSAM.KEY_READ, out hKey);
                        // A source that does not exist is not an error. The method then returns
                        // without creating the destination, so moving a missing tree does nothing.
                        if (rc != ERROR_SUCCESS && rc != ERROR_FILE_NOT_FOUND)
                        {
                            throw new RTX64Exception(string.Format("{0}: Cannot open key {1}\\{2}", MethodName, keyBase, subKeyPath));
                        }
                        if (rc == ERROR_SUCCESS)
                        {
                            // When the destination already exists it is opened instead of created,
                            // and the copy goes into the existing key; the disposition value is
                            // not examined.
                            if (NativeMethods.RegCreateKeyEx(hbase
                                        , dstSubKeyPath
                                        , 0
                                        , null
                                        , NativeMethods.REG_OPTION.REG_OPTION_NON_VOLATILE
                                        , NativeMethods.REGSAM.KEY_ALL_ACCESS
                                        , IntPtr.Zero
                                        , out hNewKey
                                        , out lpdwDisposition) == ERROR_SUCCESS)
                            {
                                // Passing an empty string makes RegCopyTree copy the contents of
                                // the opened source key itself into the destination.
                                if (NativeMethods.RegCopyTree(hKey, string.Empty, hNewKey) == ERROR_SUCCESS)
                                {
                                    // The source is deleted only after a successful copy, so a
                                    // failed copy leaves it in place. If the delete fails, the
                                    // data ends up in both the old and the new location when the
                                    // exception is thrown.
                                    if (NativeMethods.RegDeleteTree(hbase, subKeyPath) != ERROR_SUCCESS)
                                    {
                                        throw new RTX64Exception(string.Format("{0}: Cannot delete key {1}\\{2}", MethodName, keyBase, subKeyPath));
                                    }
                                }
                                else
                                {
                                    throw new RTX64Exception(string.Format("{0}: Cannot copy key {1}\\{2}", MethodName, keyBase, subKeyPath));
                                }
                            }
                            else
                            {
                                throw new RTX64Exception(string.Format("{0}: Cannot create key {1}\\{2}", MethodName, keyBase, dstSubKeyPath));
                            }
                        }
                    }
                    finally
                    {
                        // The native handles are closed here on every path, including after a
                        // throw; a handle still at IntPtr.Zero was never opened and is skipped.
                        if (hKey != IntPtr.Zero)
                        {
                            NativeMethods.RegCloseKey(hKey);
                        }

                        if (hNewKey != IntPtr.Zero)
                        {
                            NativeMethods.RegCloseKey(hNewKey);
                        }
                        // Flush writes the changes under the base key to disk before the key is
                        // closed.
                        nk.Flush();
                    }
                }
            }
            finally
            {
                if (nk != null)
                {
                    nk.Close();
                    nk = null;
                }
            }
        }

        /// <summary>
        /// Writes data to the registry.
        /// Creates the registry key if it does not exist.
        /// </summary>
        /// <param name="keyBase">The parent key where the value resides.</param>
        /// <param name="subKeyPath">The path to the key where the value will be written.</param>
        /// <param name="valueName">The name that will be assigned to the value.</param>
        /// <param name="kind">The new value type.</param>
        /// <param name="data">The data that will be written.</param>
        /// <exception cref="RTX64InvalidArgumentException">one or more input parameters were invalid.</exception>
        /// <exception cref="RTX64Exception">The method failed.</exception>
        /// <returns></returns>
        public static object WriteRegistry(RegistryKey keyBase, string subKeyPath, string valueName, RegistryValueKind kind, object data)
        {
            const string MethodName = "WriteRegistry";

            // Because valueName must be non-empty, this method cannot write a key's default
            // (unnamed) value.
            CheckParameters(MethodName, keyBase, subKeyPath, valueName);

            RegistryKey nk = null;

            try
            {
                nk = Open64BitRegistryKey(keyBase, true);
                RegistryKey localParent = nk;
                RegistryKey keyToWriteValueTo = null;
                // The subkey is opened writable so that SetValue can succeed. Exceptions such as a
                // refused access are wrapped with the key path in the message.
                try { keyToWriteValueTo = localParent.OpenSubKey(subKeyPath, true); }
                catch (Exception e) { throw new RTX64Exception(string.Format("{0}: Cannot open key {1}\\{2}", MethodName, keyBase, subKeyPath), e); }

                // A null result means the subkey is missing, so it is created. CreateSubKey also
                // builds any missing intermediate keys and returns the key opened for writing.
                if (keyToWriteValueTo == null)
                {
                    try
                    {
                        keyToWriteValueTo = localParent.CreateSubKey(subKeyPath);
                    }
                    catch (Exception e)
                    {
                        throw new RTX64Exception(string.Format("{0}: Cannot create key {1}\\{2}", MethodName, keyBase, subKeyPath), e);
                    }
                }

                try
                {
                    // The value is stored with the requested kind. Data that cannot be stored as
                    // that kind raises an exception, which is wrapped, and the data itself is
                    // formatted into the message.
                    keyToWriteValueTo.SetValue(valueName, data, kind);
                }
                catch (Exception e)
                {
                    throw new RTX64Exception(string.Format("{0}: FAILED to write value {1}\\{2}\\{3} {4}", MethodName, keyBase, subKeyPath, valueName, data), e);
                }
                finally
                {
                    // The subkey is closed before the parent is flushed, both on success and after
                    // a failed write.
                    if (keyToWriteValueTo != null)
                    {
                        keyToWriteValueTo.Close();
                        keyToWriteValueTo = null;
                    }
                    nk.Flush();
                }

                // The caller gets back the same object it passed in; the registry is not read
                // again after the write.
                return data;
            }
            finally
            {
                if (nk != null)
                {
                    nk.Close();
                    nk = null;
                }
            }
        }

        /// <summary>
        /// Reads data from the registry.
        /// </summary>
        /// <param name="keyBase">The parent key where the value resides.</param>
        /// <param name="subKeyPath">The path to the key where the value will be read from.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <exception cref="RTX64InvalidArgumentException">one or more input parameters were invalid.</exception>
        /// <exception cref="RTX64Exception">The method failed.</exception>
        /// <returns></returns>
        public static object ReadRegistry(RegistryKey keyBase, string subKeyPath, string valueName)
        {
            const string MethodName = "ReadRegistry";

            CheckParameters(MethodName, keyBase, subKeyPath, valueName);

            RegistryKey nk = null;

            try
            {
                // The key is opened read-only because this method only reads.
                nk = Open64BitRegistryKey(keyBase);
                RegistryKey localParent = nk;

                RegistryKey keyToReadValueFrom = null;
                try { keyToReadValueFrom = localParent.OpenSubKey(subKeyPath, false); }
                catch (Exception e) { throw new RTX64Exception(string.Format("{0}: Cannot open key {1}\\{2}", MethodName, keyBase, subKeyPath), e); }

                // Unlike WriteRegistry, a missing subkey here is an error and is never created.
                if (keyToReadValueFrom == null)
                {
                    throw new RTX64Exception(string.Format("{0}: Cannot open key {1}\\{2}", MethodName, keyBase, subKeyPath));
                }

                object result = null;

                try
                {
                    // A value that is missing from an existing key comes back as null rather than
                    // an exception, so callers must treat null as "not set".
                    result = keyToReadValueFrom.GetValue(valueName);
                }
                catch (Exception e)
                {
                    throw new RTX64Exception(string.Format("{0}: Cannot read value {1}\\{2}\\{3}", MethodName, keyBase, subKeyPath, valueName), e);
                }
                finally
                {
                    if (keyToReadValueFrom != null)
                    {
                        keyToReadValueFrom.Close();
                        keyToReadValueFrom = null;
                    }
                }

                return result;
            }
            finally
            {
                if (nk != null)
                {
                    nk.Close();
                    nk = null;
                }
            }
        }

        /// <summary>
        /// Retrieves an array of strings that contains all the sub key names.
        /// </summary>
        /// <param name="keyBase">The parent key.</param>
        /// <param name="subKeyPath">The path to the key, from parent, whose child keys will be retrieved.</param>
        /// <exception cref="RTX64InvalidArgumentException">one or more input parameters were invalid.</exception>
        /// <exception cref="RTX64Exception">The method failed.</exception>
        /// <returns></returns>
        public static string[] GetSubKeys(RegistryKey keyBase, string subKeyPath)
        {
            const string MethodName = "GetSubKeys";

            // subKeyPath fills both path slots of CheckParameters because this method has no value
            // name.
            CheckParameters(MethodName, keyBase, subKeyPath, subKeyPath);

            RegistryKey nk = null;

            try
            {
                nk = Open64BitRegistryKey(keyBase);
                RegistryKey localParent = nk;
                RegistryKey keyToUse = null;

                // A missing subkey makes OpenSubKey return null. The call on the next step then
                // fails, and that failure reaches the caller as the "Cannot get subkeys"
                // RTX64Exception.
                try { keyToUse = localParent.OpenSubKey(subKeyPath, false); }
                catch (Exception e) { throw new RTX64Exception(string.Format("{0}: Cannot open key {1}\\{2}", MethodName, keyBase, subKeyPath), e); }

                string[] subKeys = null;

                try
                {
                    // Only the names of the immediate children are returned, not the names of
                    // deeper descendants.
                    subKeys = keyToUse.GetSubKeyNames();
                }
                catch (Exception e)
                {
                    throw new RTX64Exception(string.Format("{0}: Cannot get subkeys {1}\\{2}", MethodName, keyBase, subKeyPath), e);
                }
                finally
                {
                    if (keyToUse != null)
                    {
                        keyToUse.Close();
                        keyToUse = null;
                    }
                }

                return subKeys;
            }
            finally
            {
                if (nk != null)
                {
                    nk.Close();
                    nk = null;
                }
            }
        }

        /// <summary>
        /// Deletes a value from a key in the registry.
        /// </summary>
        /// <param name="keyBase">The parent key.</param>
        /// <param name="subKeyPath">The path to the key where the value resides.</param>
        /// <param name="valueName">The value name that will be deleted.</param>
        /// <exception cref="RTX64InvalidArgumentException">one or more input parameters were invalid.</exception>
        /// <exception cref="RTX64Exception">The method failed.</exception>
        public static void DeleteRegistryValue(RegistryKey keyBase, string subKeyPath, string valueName)
        {
            const string MethodName = "DeleteRegistryValue";

            CheckParameters(MethodName, keyBase, subKeyPath, valueName);

            RegistryKey nk = null;

            try
            {
                // The parent is opened read-only. The subkey below is still opened writable,
                // because the access of a subkey is requested on its own open.
                nk = Open64BitRegistryKey(keyBase);
                RegistryKey nf = nk;
                RegistryKey regSubKey = null;

                try { regSubKey = nf.OpenSubKey(subKeyPath, true); }
                catch (Exception e) { throw new RTX64Exception(string.Format("{0}: Cannot open key {1}\\{2}", MethodName, keyBase, subKeyPath), e); }

                try
                {
                    // Removing a value that does not exist, or a value on a subkey that could not
                    // be found, throws, and either case is reported as "Cannot delete value".
                    regSubKey.DeleteValue(valueName);
                }
                catch (Exception e)
                {
                    throw new RTX64Exception(string.Format("{0}: Cannot delete value {1}\\{2}\\{3}", MethodName, keyBase, subKeyPath, valueName), e);
                }
                finally
                {
                    if (regSubKey != null)
                    {
                        regSubKey.Close();
                        regSubKey = null;
                    }
                    // The parent is flushed even when the delete failed, because the flush sits in
                    // the finally block.
                    nk.Flush();
                }
            }
            finally
            {
                if (nk != null)
                {
                    nk.Close();
                    nk = null;
                }
            }
        }

        /// <summary>
        /// Deletes a registry key and its sub keys.
        /// </summary>
        /// <param name="keyBase">The parent key.</param>
        /// <param name="subKeyPath">The path to the key that will be deleted.</param>
        /// <exception cref="RTX64InvalidArgumentException">One or more parameters were invalid</exception>
        /// <exception cref="RTX64Exception">The method failed.</exception>
        public static void DeleteRegistrySubKey(RegistryKey keyBase, string subKeyPath)
        {
            const string MethodName = "DeleteRegistrySubKey";

            CheckParameters(MethodName, keyBase, subKeyPath, subKeyPath);

            RegistryKey nk = null;

            try
            {
                // The parent must be writable because the subkey tree is removed directly from it.
                nk = Open64BitRegistryKey(keyBase, true);
                RegistryKey localParent = nk;

                try
                {
                    // Removes the subkey together with all of its descendants. A missing subkey
                    // raises an exception, which is wrapped as "Cannot delete key".
                    localParent.DeleteSubKeyTree(subKeyPath);
                }
                catch (Exception e)
                {
                    throw new RTX64Exception(string.Format("{0}: Cannot delete key {1}\\{2}", MethodName, keyBase, subKeyPath), e);
                }
                // This flush runs only after a successful delete, since a failure has already
                // thrown before reaching it.
                localParent.Flush();
            }
            finally
            {
                if (nk != null)
                {
                    nk.Close();
                    nk = null;
                }
            }
        }

        /// <summary>
        /// Takes a full path that begins with a root name, such as "HKEY_LOCAL_MACHINE\Software\X".
        /// It returns false both when the key is missing and when the value is missing. It reads
        /// through Registry.GetValue in the process's default view, not the 64-bit view, and it
        /// skips CheckParameters.
        /// </summary>
        internal static bool ValueExists(string keyPath, string valueName)
        {
            return Registry.GetValue(keyPath, valueName, null) != null;
        }

        #endregion
    }
}
