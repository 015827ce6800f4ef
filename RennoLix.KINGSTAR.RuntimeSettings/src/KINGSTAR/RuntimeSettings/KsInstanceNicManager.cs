using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Writes which real-time adapter each KINGSTAR instance uses: the PrimaryNIC and SecondaryNIC
    /// values of HKLM\Software\RennoLix\KINGSTAR\Runtime&lt;id&gt;, holding the adapter's RTX64
    /// friendly name. Each change is announced with OnKsRegistryChanged.
    /// </summary>
    public static class KsInstanceNicManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Makes the adapter the instance's NIC in that role; an adapter can serve one instance in
        /// one role only, so any other use of it is removed first.
        /// </summary>
        public static void SetNic(int instanceId, NicRole role, string rtxFriendlyName)
        {
            RemoveNic(rtxFriendlyName);
            using (var runtimeKey = openRuntimeKey(instanceId))
            {
                runtimeKey.SetValue(valueName(role), rtxFriendlyName);
            }
            Messenger.Default.Send(new OnKsRegistryChanged(role == NicRole.Primary ? KsRegistryChangeType.NicAddedOrRemovedOrChanged : KsRegistryChangeType.SecondaryNicAdded));
        }

        /// <summary>
        /// Removes the adapter from every instance that uses it. Registry key names match whatever
        /// their case, so every Runtime&lt;id&gt; key is looked at.
        /// </summary>
        public static void RemoveNic(string rtxFriendlyName)
        {
            if (string.IsNullOrEmpty(rtxFriendlyName))
            {
                return;
            }

            using (var ksKey = Registry.LocalMachine.OpenSubKey(KsInstanceRegistryManager.KS_REG_KEY, true))
            {
                if (ksKey == null)
                {
                    return;
                }
                foreach (var name in ksKey.GetSubKeyNames().Where(e => e.StartsWith(KsInstanceRegistryManager.KEY_RUNTIME, StringComparison.OrdinalIgnoreCase)))
                {
                    using (var runtimeKey = ksKey.OpenSubKey(name, true))
                    {
                        foreach (var role in new[] { NicRole.Primary, NicRole.Secondary })
                        {
                            if (runtimeKey.GetValue(valueName(role))?.ToString() != rtxFriendlyName)
                            {
                                continue;
                            }
                            runtimeKey.DeleteValue(valueName(role), false);
                            Messenger.Default.Send(new OnKsRegistryChanged(role == NicRole.Primary ? KsRegistryChangeType.PrimaryNicRemoved : KsRegistryChangeType.SecondaryNicRemoved));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Of the adapters the registry assigns to instances, removes those that KINGSTAR cannot use
        /// as they are (see Nic.ErrorMessage).
        /// </summary>
        public static void RemoveInvalidKsNicsInRegistry(IEnumerable<Nic> ksNics)
        {
            foreach (var nic in ksNics.Where(e => e.IsError).ToList())
            {
                try
                {
                    _logger.Info($"Removing invalid KINGSTAR NIC {nic.RtxFriendlyName}: {nic.ErrorMessage}");
                    RemoveNic(nic.RtxFriendlyName);
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                }
            }
        }

        private static string valueName(NicRole role)
        {
            return role == NicRole.Primary ? KsInstanceRegistryManager.KEY_PRIMARY_NIC : KsInstanceRegistryManager.KEY_SECONDARY_NIC;
        }

        private static RegistryKey openRuntimeKey(int instanceId)
        {
            var runtimeKey = Registry.LocalMachine.OpenSubKey($@"{KsInstanceRegistryManager.KS_REG_KEY}\{KsInstanceRegistryManager.KEY_RUNTIME}{instanceId}", true);
            if (runtimeKey == null)
            {
                throw new InvalidOperationException($"KINGSTAR instance {instanceId} does not exist.");
            }
            return runtimeKey;
        }
    }
}
