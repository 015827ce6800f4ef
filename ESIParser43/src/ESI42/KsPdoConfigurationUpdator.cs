/*
 * Fills a drive's PdoConfiguration from its object dictionary. It first makes sure the
 * configuration, its entry list and both PDO lists exist. It then records the index of the first
 * non-fixed Rx PDO and the first non-fixed Tx PDO. Next it checks every dictionary object whose
 * PdoMapping flags hold at least one character against PdoLookUps.PDO_LOOKUPS, matching by index
 * or by name ignoring case. A match adds a PdoTypeEntry named after the lookup item, or refreshes
 * an existing one when the index matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ESI42
{
    public class KsPdoConfigurationUpdator
    {
        public static void UpdateKsPdoConfiguration(KSDeviceType device)
        {
            if (device.PdoConfiguration == null)
            {
                device.PdoConfiguration = new KSPdoConfiguration();
            }
            if (device.PdoConfiguration.PdoEntry == null)
            {
                device.PdoConfiguration.PdoEntry = new ObservableCollection<PdoTypeEntry>();
            }
            if (device.RxPdo == null)
            {
                device.RxPdo = new ObservableCollection<KSPdoType>();
            }
            if (device.TxPdo == null)
            {
                device.TxPdo = new ObservableCollection<KSPdoType>();
            }
            IEnumerable<KSPdoType> notFixedRxPdos = device.RxPdo.Where((KSPdoType pdo) => !pdo.Fixed);

            // When every Rx PDO is fixed, RxPdoIndex keeps its earlier value; the same holds for
            // TxPdoIndex below.
            if (notFixedRxPdos.Count() > 0)
            {
                device.PdoConfiguration.RxPdoIndex = notFixedRxPdos.First().Index.Index;
            }

            IEnumerable<KSPdoType> notFixedTxPdos = device.TxPdo.Where((KSPdoType pdo) => !pdo.Fixed);

            if (notFixedTxPdos.Count() > 0)
            {
                device.PdoConfiguration.TxPdoIndex = notFixedTxPdos.First().Index.Index;
            }

            foreach (DeviceTypeProfileType profile in device.Profile.Get<DeviceTypeProfileType>())
            {
                // An object whose Flags is null is skipped, since a null compared with true gives
                // false.
                foreach (ObjectType obj in (profile?.Dictionary?.Objects?.Object).Get<ObjectType>().Where((ObjectType obj) => obj.Flags?.PdoMapping.Get<char>().Any() == true))
                {
                    CreateOrUpdatePdoConfigurationEntriesByLookups(obj, device.PdoConfiguration);
                }
            }
        }

        private static void CreateOrUpdatePdoConfigurationEntriesByLookups(ObjectType obj, KSPdoConfiguration configuration)
        {
            foreach (PDOLookUp lookup in PdoLookUps.PDO_LOOKUPS)
            {
                CreateOrUpdatePdoConfigurationEntry(lookup, obj, configuration);
            }
        }

        private static void CreateOrUpdatePdoConfigurationEntry(PDOLookUp pdoLookUp, ObjectType obj, KSPdoConfiguration configuration)
        {
            bool IsObjectSameIndexWithLookup() => obj.Index.Index == pdoLookUp.Index;

            bool IsObjectSameNameWithLookup() => string.Compare(obj.Name, pdoLookUp.Name, StringComparison.OrdinalIgnoreCase) == 0;

            // A lookup BitLen of 0 means the object's BitSize is used. Digital Outputs is the only
            // item with its own BitLen, so it always gets 32 bits and sub-index 1.
            int lookupBitLen = pdoLookUp.BitLen == 0 ? obj.BitSize : pdoLookUp.BitLen;
            if (IsObjectSameIndexWithLookup() || IsObjectSameNameWithLookup())
            {
                PdoTypeEntry pdoTypeEntry = configuration[pdoLookUp.Name];
                if (pdoTypeEntry == null)
                {
                    configuration.PdoEntry.Add(new PdoTypeEntry
                    {
                        Name = pdoLookUp.Name,
                        Index = new PdoTypeIndex { Index = obj.Index.Index },
                        SubIndex = pdoLookUp.SubIndex,
                        BitLen = lookupBitLen
                    });
                }
                else
                {
                    // Only an index match overwrites an entry that already exists under the lookup
                    // name. A name-only match leaves the entry as it was first written.
                    if (IsObjectSameIndexWithLookup())
                    {
                        pdoTypeEntry.Index.Index = obj.Index.Index;
                        pdoTypeEntry.SubIndex = pdoLookUp.SubIndex;
                        pdoTypeEntry.BitLen = lookupBitLen;
                    }
                }
            }
        }
    }
}
