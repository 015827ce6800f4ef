/*
 * Reads and writes KINGSTAR settings in the 64-bit view of HKLM: the Windows Run key, a
 * Configuration subkey holding UI flags, per-instance RuntimeN subkeys carrying CoreAffinity, and
 * a Language value on the KINGSTAR key. Most methods open a key, touch one value and close it.
 * Keys returned by GetMachineStartupRunKey, GetKingstarKey, GetConfigurationKey and GetRuntimeKey
 * belong to the caller, who must dispose them. Affinity repair reads through
 * GetCoreAffinityMappings and GetRuntimeKeys and writes back through GetRuntimeKey.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using SupportedLanguages = KsLanguage.LanManager.SupportedLanguages;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class RegistryHelper
    {
        private const string CoreAffinity = "CoreAffinity";
        private const string Runtime0 = "Runtime0";
        private const string Runtime = "Runtime";
        private const string Language = "Language";
        public const string RUN_REG_KEY = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        /// <summary>
        /// Registry64 reads the 64-bit view even from a 32-bit process, so entries are not
        /// redirected to WOW6432Node.
        /// </summary>
        public static RegistryKey GetMachineStartupRunKey(bool writable)
        {
            return RegistryKey
                .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey(RUN_REG_KEY, writable);
        }

        public static bool IsInMachineStartupRunKey(string valueName, string valueData)
        {
            var machineStartupRunKey = GetMachineStartupRunKey(false);
            var value = machineStartupRunKey.GetValue(valueName);
            machineStartupRunKey.Close();
            machineStartupRunKey.Dispose();
            // Quotes are stripped before comparing, so a stored "C:\app.exe" matches C:\app.exe;
            // otherwise the comparison is exact and case-sensitive.
            return value != null && value.ToString().Replace("\"", "") == valueData;
        }

        public static RegistryKey GetKingstarKey(bool writable)
        {
            return RegistryKey
                .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey("SOFTWARE\\RennoLix\\KingStar", writable);
        }

        public static RegistryKey GetConfigurationKey(bool writable)
        {
            // OpenSubKey returns null when Configuration does not exist, and the caller then
            // receives null.
            return GetKingstarKey(writable).OpenSubKey("Configuration", writable);
        }

        public static bool IsLegayPlcOpcUaVisibleOnUI()
        {
            using (var runKey = GetConfigurationKey(false))
            {
                // Only the exact string 1 counts as visible, and an absent value means hidden.
                if (!runKey.GetValueNames().Contains("legacy_plc_opcua_ui_visible"))
                {
                    return false;
                }
                return runKey.GetValue("legacy_plc_opcua_ui_visible").ToString() == "1";
            }
        }

        public static bool IsStartOpcUaWithPlcRegExists()
        {
            var rt64FriendlyKey = GetKingstarKey(false);
            bool isExist = rt64FriendlyKey.GetValueNames().Contains("OpcUaAutoStartWithPlc");
            rt64FriendlyKey.Close();
            rt64FriendlyKey.Dispose();
            return isExist;
        }

        public static void FixAffinityErrors(IEnumerable<int> validAffinityValues)
        {
            // Every instance whose affinity is outside the valid set is reset to 0. For example,
            // with valid values {0,2}, a Runtime1 holding 3 is rewritten to 0, while one holding 2
            // is left alone.
            var invalidAffinityMappings = GetCoreAffinityMappings()
                .Where(r => !validAffinityValues.Contains(r.CoreAffinity));
            if (invalidAffinityMappings.Count() == 0)
            {
                return;
            }

            foreach (var invalidMapping in invalidAffinityMappings)
            {
                var runtime = GetRuntimeKey(invalidMapping.InstanceId, true);
                runtime.SetValue(CoreAffinity, 0);
                runtime.Close();
                runtime.Dispose();
            }
        }

        /// <summary>
        /// Ensures Runtime0 exists and has a CoreAffinity value, writing 0 only when that value is
        /// absent, so an existing affinity is kept.
        /// </summary>
        public static void CreateDefaultInstanceWithAffinityIfNecessary()
        {
            var ks = GetKingstarKey(true);
            RegistryKey instance0;
            if (!ks.GetSubKeyNames().Contains(Runtime0))
            {
                instance0 = ks.CreateSubKey(Runtime0, true);
            }
            else
            {
                instance0 = ks.OpenSubKey(Runtime0, true);
            }

            if (!instance0.GetValueNames().Contains(CoreAffinity))
            {
                instance0.SetValue(CoreAffinity, 0);
            }
            ks.Close();
            ks.Dispose();
            instance0.Close();
            instance0.Dispose();
        }

        public static IEnumerable<AffinityInfo> GetCoreAffinityMappings()
        {
            var infos = new List<AffinityInfo>();
            // An instance without CoreAffinity reports 0, while a present but non-numeric value
            // makes int.Parse throw.
            foreach (var runtimeKey in GetRuntimeKeys(false))
            {
                int coreAffinity;
                if (runtimeKey.Key.GetValueNames().Contains(CoreAffinity))
                {
                    coreAffinity = int.Parse(runtimeKey.Key.GetValue(CoreAffinity).ToString());
                }
                else
                {
                    coreAffinity = 0;
                }

                infos.Add(new AffinityInfo(runtimeKey.InstanceId, coreAffinity));
                // Each subkey handle opened by GetRuntimeKeys is closed here once it has been
                // read.
                runtimeKey.Key.Close();
                runtimeKey.Key.Dispose();
            }

            return infos;
        }

        /// <summary>
        /// Returns 0 when the instance key is missing, the value is absent or it does not parse, so
        /// 0 also stands for unknown.
        /// </summary>
        public static int GetAffinity(int instanceId)
        {
            var runtimeKey = GetRuntimeKey(instanceId, false);
            if (runtimeKey == null)
            {
                return 0;
            }
            var value = runtimeKey.GetValue(CoreAffinity);
            runtimeKey.Close();
            runtimeKey.Dispose();
            if (value == null)
            {
                return 0;
            }

            if (int.TryParse(value.ToString(), out int affinity))
            {
                return affinity;
            }

            return 0;
        }

        /// <summary>
        /// Needs an existing RuntimeN key; CreateRuntime is the method that adds one.
        /// </summary>
        public static void SetAffinity(int id, int coreAffinity)
        {
            var runtimeKey = GetRuntimeKey(id, true);
            runtimeKey.SetValue(CoreAffinity, coreAffinity);
            runtimeKey.Close();
            runtimeKey.Dispose();
        }

        public static void CreateRuntime(int id, int coreAffinity)
        {
            var ks = GetKingstarKey(true);
            // CreateSubKey opens the key if it already exists, so this also overwrites the
            // affinity of an existing instance.
            var runtimeKey = ks.CreateSubKey($"{Runtime}{id}", true);
            runtimeKey.SetValue(CoreAffinity, coreAffinity);
            ks.Close();
            ks.Dispose();
            runtimeKey.Close();
            runtimeKey.Dispose();
        }

        public static void DeleteRuntime(int id)
        {
            var ks = GetKingstarKey(true);
            // DeleteSubKey throws if the key does not exist or if it still has subkeys.
            ks.DeleteSubKey($"{Runtime}{id}");
            ks.Close();
            ks.Dispose();
        }

        private static IEnumerable<RuntimeKeyInfo> GetRuntimeKeys(bool writable)
        {
            var ks = GetKingstarKey(writable);
            // Only Runtime followed by digits qualifies, so Runtime12 gives id 12 and
            // RuntimeBackup is skipped. Subkeys are opened lazily during enumeration, and the
            // lambda keeps the KINGSTAR key in use.
            return ks.GetSubKeyNames()
                .Where(b => b.StartsWith(Runtime) && b.Substring(Runtime.Length).All(c => char.IsDigit(c)))
                .Select(b => new RuntimeKeyInfo(int.Parse(b.Substring(Runtime.Length)), ks.OpenSubKey(b)));
        }

        public static RegistryKey GetRuntimeKey(int instanceId, bool writable)
        {
            var ks = GetKingstarKey(writable);
            // The child handle stays usable after the parent is closed, and it is null when the
            // instance key does not exist.
            var runtimeKey = ks.OpenSubKey($"{Runtime}{instanceId}", writable);
            ks.Close();
            ks.Dispose();
            return runtimeKey;
        }

        public static SupportedLanguages? GetLanguage()
        {
            var ks = GetKingstarKey(false);
            var value = ks.GetValue(Language);
            ks.Close();
            ks.Dispose();
            // With no stored value, the enum default is returned as a real value; null is returned
            // only for text that does not parse.
            if (value == null)
            {
                return default(SupportedLanguages);
            }

            try
            {
                // Enum.Parse accepts either a member name or its numeric form.
                return (SupportedLanguages)(Enum.Parse(typeof(SupportedLanguages), value.ToString()));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static SupportedLanguages GetLanguageOrDefault()
        {
            // Falls back to the enum default when the stored text does not parse.
            return GetLanguage().GetValueOrDefault();
        }

        public static void SetLanguage(SupportedLanguages language)
        {
            var key = GetKingstarKey(true);
            // SetValue stores the enum as its name in string form, which GetLanguage parses back.
            key.SetValue(Language, language);
            key.Close();
            key.Dispose();
        }
    }

    /// <summary>
    /// Pairs an instance id with the core affinity read for it.
    /// </summary>
    public class AffinityInfo
    {
        public AffinityInfo(int instanceId, int coreAffinity)
        {
            InstanceId = instanceId;
            CoreAffinity = coreAffinity;
        }

        public int InstanceId { get; }
        public int CoreAffinity { get; }
    }

    /// <summary>
    /// Pairs an instance id with an open subkey handle, which the consumer must close.
    /// </summary>
    public class RuntimeKeyInfo
    {
        public RuntimeKeyInfo(int instanceId, RegistryKey key)
        {
            InstanceId = instanceId;
            Key = key;
        }

        public int InstanceId { get; }
        public RegistryKey Key { get; }
    }
}
