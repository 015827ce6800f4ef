/*
 * Builds the process-data model for a device from its older description and its parsed
 * dictionaries. The PDO mode comes from the CoE mailbox flags, the supported entries come from the
 * PDO configuration, and both feed the converter that builds the transmit and receive PDO lists.
 * The steps run in order because each later step reads what an earlier one set on the result.
 */
using ESI42;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase43;
using ESIBase;
using DeviceType = ESIParser.DeviceType;
using CoE = ESI42.CoE;
using PdoTypeEntry = ESI42.PdoTypeEntry;
using ESIParser;

namespace ESIConvert
{
    public static class ProcessDataConverter
    {
        public static KSProcessData GetProcessData(KSDeviceType oldDevice, DeviceType device, bool isMdpIO)
        {
            KSProcessData pd = new KSProcessData();
            // Set first, since both PdoConverter calls below take this mode.
            pd.Type = GetPdoMode(oldDevice?.Mailbox?.CoE, oldDevice.IsDrive);
            // Comparing to true makes a missing mailbox or CoE count as no PDO assignment.
            pd.UpdateRuntimePdoConfigAndAssign(oldDevice?.Mailbox?.CoE?.PdoAssign == true, isMdpIO);
            pd.TxPdoForApiType = oldDevice.PdoConfiguration.TxPdoIndex;
            pd.RxPdoForApiType = oldDevice.PdoConfiguration.RxPdoIndex;
            pd.AvailableKSEntries = GetAvailableEntries(oldDevice.PdoConfiguration).ToSmartCollection();
            var dic = new DictionaryObjectMappings(device.Dictionaries);
            // Derived from the entries set just above, so it must come after that assignment.
            var availableMappings = AvailableEntriesGeneratorForDictionary.GetAvailableEntryMappings(pd.AvailableKSEntries);
            pd.TxPdo = PdoConverter.GetPdos(true, oldDevice, dic, availableMappings, pd.Type).ToSmartCollection();
            pd.RxPdo = PdoConverter.GetPdos(false, oldDevice, dic, availableMappings, pd.Type).ToSmartCollection();
            return pd;
        }

        /// <summary>
        /// A drive with PdoConfig gets API even when PdoAssign is also set; otherwise PdoAssign
        /// gives AccessMode, and a null CoE or neither flag gives Default.
        /// </summary>
        private static PdoConfigType GetPdoMode(CoE coe, bool isDrive)
        {
            if (coe == null)
                return PdoConfigType.Default;
            else if (isDrive && coe.PdoConfig)
                return PdoConfigType.API;
            else if (coe.PdoAssign)
                return PdoConfigType.AccessMode;
            else
                return PdoConfigType.Default;
        }

        private static IEnumerable<KSSupportedEntryInfo> GetAvailableEntries(KSPdoConfiguration pdoConfiguration)
        {
            // Every lookup value is tried, and those with no entry in the configuration yield
            // nothing.
            var entryTypes = Enum.GetValues(typeof(ObjectLookUps)).OfType<ObjectLookUps>();
            foreach (var type in entryTypes)
            {
                var entry = GetKSSupportedEntryInfo(pdoConfiguration[type.GetName()], type);
                if (entry != null)
                    yield return entry;
            }
        }

        internal static KSSupportedEntryInfo GetKSSupportedEntryInfo(PdoTypeEntry entry, ObjectLookUps lookup)
        {
            if (entry == null)
                return null;
            return new KSSupportedEntryInfo()
            {
                BitLen = entry.BitLen,
                Entry = lookup.GetSupportedEntry(),
                Index = entry.Index.Index,
                SubIndex = entry.SubIndex
            };
        }
    }
}
