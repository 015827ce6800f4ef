/*
 * Looks up ESI database records for EtherCAT devices and modules and turns them into SDO object
 * lists and receive and transmit PDO entry lists. Devices are resolved by vendor, product and
 * revision, and GetLatestRevisionDevice falls back to the newest stored revision not above the
 * requested one. Modules are looked up by vendor and module ident. A lookup that finds nothing
 * yields an empty result, except GetLatestRevisionDevice itself, which returns null.
 */
using ESIBase;
using RennoLix.KINGSTAR.Base;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class TuningEsiParser
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const int DEFAULT_PRODUCT_CODE = 0;

        public static List<List<SdoObjectInfo>> GetDictionaryObjectLists(uint vendor, uint product, uint revision, DefaultAndUserDBData esiData)
        {
            // An all-zero identity returns an empty list without reading the database.
            if (vendor == 0x0 && product == 0x0 && revision == 0x0)
            {
                return new List<List<SdoObjectInfo>>();
            }

            var dictionary = DictionaryReader.ReadDeviceDictionary(vendor, product, revision, esiData.Devices);
            // When no device dictionary is found and the revision is 0, the product code is tried
            // again as a module ident against the module dictionaries.
            if (dictionary == null && revision == 0x0)
            {
                dictionary = DictionaryReader.ReadModuleDictionary(vendor, product, esiData.Modules);
            }

            // The null-conditional chain hands null to Get when the dictionary or its Objects is
            // missing. Error strings reported by DictionaryUtils are logged rather than thrown.
            return DictionaryUtils.GetDictionaryObjectLists((dictionary?.Objects?.Object).Get(), DictionaryUtils.GetTypeMappings(dictionary), (string err) =>
            {
                _logger.Error(err);
            });
        }

        public static PdoEntries GetPdoEntriesForDevice(uint vendor, uint product, uint revision, DefaultAndUserDBData esiData)
        {
            var dbDevice = GetLatestRevisionDevice(vendor, product, revision, esiData.Devices);
            if (dbDevice?.Device == null)
            {
                return new PdoEntries();
            }

            // From DBVersion 3 on, entries come from the KS process data, filtered by its
            // configuration type; older records use the ESI's own RxPdo and TxPdo lists.
            if (dbDevice.DBVersion >= 3u)
            {
                return new PdoEntries()
                {
                    RxPdoEntries = GetAppliedEntries(dbDevice.Device.KS.ProcessData.RxPdo.Get(), dbDevice.Device.KS.ProcessData.Type),
                    TxPdoEntries = GetAppliedEntries(dbDevice.Device.KS.ProcessData.TxPdo.Get(), dbDevice.Device.KS.ProcessData.Type),
                };
            }
            else
            {
                return new PdoEntries()
                {
                    RxPdoEntries = GetOriginalEsiDefaultEntries(dbDevice.Device.RxPdo.Get()),
                    TxPdoEntries = GetOriginalEsiDefaultEntries(dbDevice.Device.TxPdo.Get()),
                };
            }
        }

        public static PdoEntries GetPdoEntriesForModule(uint vendor, uint moduleIdent, DefaultAndUserDBData esiData)
        {
            if (!esiData.Modules.TryGetValue(new DBModule(vendor, moduleIdent), out var dbModule))
            {
                return new PdoEntries();
            }

            return new PdoEntries()
            {
                RxPdoEntries = GetOriginalEsiDefaultEntries(dbModule.Module.RxPdo.Get()),
                TxPdoEntries = GetOriginalEsiDefaultEntries(dbModule.Module.TxPdo.Get()),
            };
        }

        private static IEnumerable<EntryInfo> GetOriginalEsiDefaultEntries(IEnumerable<ESIParser.PdoType> pdos)
        {
            // Filter out mailbox related PDO entries, indicated by negative SM
            return pdos.Where(a => a.Sm >= 0)
                .SelectMany(a => a.Entry)
                .Select(a => new EntryInfo(a))
                .ToList();
        }

        private static IEnumerable<EntryInfo> GetAppliedEntries(IEnumerable<ESIParser.KSPdo> pdos, ESIParser.PdoConfigType type)
        {
            // The last EntryInfo argument is true only when both Index and SubIndex are 0, and
            // BitLen is narrowed to byte.
            return pdos.Where(pdo => IsPdoAssigned(pdo, type))
                    .SelectMany(pdo => pdo.AppliedEntries)
                    .Select(a => new EntryInfo(a.Name, (byte)a.BitLen, a.DataType, a.Index == 0u && a.SubIndex == 0u))
                    .ToList();
        }

        private static bool IsPdoAssigned(ESIParser.KSPdo pdo, ESIParser.PdoConfigType type)
        {
            // A manual configuration checks ManualSm and every other type checks DefaultSm; a
            // value of -1 excludes the PDO.
            if (type == ESIParser.PdoConfigType.Manual)
            {
                return pdo.ManualSm != -1;
            }
            else
            {
                return pdo.DefaultSm != -1;
            }
        }

        /// <summary>
        /// Example: with revisions 1, 3 and 7 stored for the same vendor and product and a request
        /// for revision 5, there is no exact match, the candidates are 1 and 3, and revision 3 is
        /// returned.
        /// </summary>
        public static DBDevice GetLatestRevisionDevice(uint vendor, uint product, uint revision, HashSet<DBDevice> dBDevices)
        {
            if (dBDevices.TryGetValue(new DBDevice(vendor, product, revision), out var targetDevice))
            {
                return targetDevice;
            }

            var devicesHaveSameVendor = dBDevices.Where(a => a.Vendor == vendor);
            var candidates = devicesHaveSameVendor.Where(a => a.Product == product && a.Revision <= revision).ToList();
            if (candidates.Count == 0)
            {
                // Only when no revision of the exact product qualifies does the method try records
                // with product code 0 from the same vendor, under the same revision limit.
                candidates = devicesHaveSameVendor.Where(a => a.Product == DEFAULT_PRODUCT_CODE && a.Revision <= revision).ToList();
            }
            if (candidates.Count == 0)
            {
                return null;
            }

            var latestRevisionNo = candidates.Max(a => a.Revision);
            // If several candidates share the highest revision, the first one in the set's
            // enumeration order is returned.
            return candidates.First(a => a.Revision == latestRevisionNo);
        }
    }
}
