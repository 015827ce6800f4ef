/*
 * Reads and seeds per-instance settings under HKLM\Software\RennoLix\KINGSTAR, where each subkey
 * named Runtime followed by a number holds one instance's NIC names and core affinity.
 * GetKsInstances turns those subkeys into KsInstanceRegistryData records, and
 * CreateInstance0RegistryIfNotExists makes sure the root key and Runtime0 both exist. Both methods
 * go through getKsRegistryKey, which opens the root either read-only or writable.
 */
using log4net;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Reflection;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class KsInstanceRegistryManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const string KEY_RUNTIME = @"Runtime";

        public const string KEY_PRIMARY_NIC = "PrimaryNIC";
        public const string KEY_SECONDARY_NIC = "SecondaryNIC";
        public const string KEY_CORE_AFFINITY = "CoreAffinity";
        public const string KS_REG_KEY = @"Software\RennoLix\KINGSTAR";

        public static IEnumerable<KsInstanceRegistryData> GetKsInstances()
        {
            var results = new List<KsInstanceRegistryData>();
            var ksRegKey = getKsRegistryKey(false);
            if (ksRegKey == null)
            {
                return results;
            }

            var runtimeRegNames = ksRegKey.GetSubKeyNames();
            foreach (var runtimeRegName in runtimeRegNames)
            {
                if (runtimeRegName.StartsWith(KEY_RUNTIME))
                {
                    // The text left after removing Runtime must parse as an int: Runtime3 gives 3,
                    // while a name like RuntimeX makes int.Parse throw.
                    var instanceId = int.Parse(runtimeRegName.Replace(KEY_RUNTIME, ""));
                    var instanceRegKey = ksRegKey.OpenSubKey(runtimeRegName);
                    var primaryNicName = instanceRegKey.GetValue(KEY_PRIMARY_NIC)?.ToString();
                    var secondaryNicName = instanceRegKey.GetValue(KEY_SECONDARY_NIC)?.ToString();
                    // A missing or non-numeric CoreAffinity becomes 0, so records built here never
                    // carry a null affinity.
                    int? coreAffinity = int.TryParse(instanceRegKey.GetValue(KEY_CORE_AFFINITY)?.ToString(), out var corAffinity) ? corAffinity : 0;

                    results.Add(new KsInstanceRegistryData(
                         instanceId: instanceId,
                         primaryNicRtxFriendlyName: primaryNicName,
                         secondaryNicRtxFriendlyName: secondaryNicName,
                         coreAffinity: coreAffinity));

                    _logger.Debug($"{instanceId} primaryNicName:{primaryNicName}");
                }
            }
            return results;
        }

        public static void CreateInstance0RegistryIfNotExists()
        {
            if (getKsRegistryKey(false) == null)
            {
                Registry.LocalMachine.CreateSubKey(KS_REG_KEY);
            }

            // The root is reopened here because the earlier handle was null before the create.
            // Runtime0 is then created only through a writable handle.
            if (getKsRegistryKey(false).OpenSubKey("Runtime0") == null)
            {
                getKsRegistryKey(true).CreateSubKey("Runtime0");
            }
        }

        private static RegistryKey getKsRegistryKey(bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(KS_REG_KEY, writable);
        }
    }
}
