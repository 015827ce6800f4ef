/*
 * Builds an in-memory catalogue of EtherCAT slave devices and modules from up to two ESI database
 * folders, a user one and a default one. ESIDatabaseReader opens the Database.esidb file in each
 * folder and walks its vendor entries. It wraps each device in a DBDevice and each module in a
 * DBModule, which compare by vendor/product/revision or by vendor/ident, so the HashSets drop
 * duplicates. Results accumulate in one shared DefaultAndUserDBData, where each item goes into the
 * flat sets and into the list of its DBVendor.
 */
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ESIDatabaseReader
    {
        /// <summary>
        /// Returns an empty result when both paths are null or empty. The user folder is read
        /// before the default folder: entries are only added when not already present, so a
        /// user-database device or module with the same identity wins over the default one. The
        /// first vendor name seen is also the one kept.
        /// </summary>
        public static DefaultAndUserDBData ReadDefaultAndUserDB(string izDBPath, string userDBPath)
        {
            DefaultAndUserDBData vendorData = new DefaultAndUserDBData();

            if (!string.IsNullOrEmpty(userDBPath))
            {
                ReadDevicesAndModulesFromDB(vendorData, userDBPath);
            }
            if (!string.IsNullOrEmpty(izDBPath))
            {
                ReadDevicesAndModulesFromDB(vendorData, izDBPath);
            }

            vendorData.Vendors.OrderBy(v => v.Name);
            return vendorData;
        }

        /// <summary>
        /// 添加来自默认数据库或用户数据库的从站列表
        /// </summary>
        private static void ReadDevicesAndModulesFromDB(DefaultAndUserDBData dbData, string dbPath)
        {
            // A folder without Database.esidb is skipped silently, so an unset or missing database
            // just contributes nothing.
            string dbFile = Path.Combine(dbPath, "Database.esidb");
            if (!File.Exists(dbFile))
                return;

            // The aux index read next is stored in every DBDevice from this folder, together with
            // the folder path, so the device's dictionary can be read from the database later.
            KSDataHeader header = DBReader.ReadDBWithoutAux(dbFile);

            // Use cached vendor indexes, or read new indexes
            AuxIndex auxIndex = DBReader.ReadOrCreateAuxIndex(dbPath);

            // 遍历文件中厂商列表
            foreach (EtherCATInfo ecatInfo in header.EtherCatInfoList)
            {
                // Create new vendor if this is the first time we meet this vendor
                if (!dbData.Vendors.Contains(new DBVendor(ecatInfo.Vendor.Id)))
                    dbData.Vendors.Add(new DBVendor(ecatInfo.Vendor.Id, ecatInfo.Vendor.Name));

                // The lookup key carries only the id, which works because DBVendor equality uses
                // VendorId alone. TryGetValue hands back the stored instance, whose Devices and
                // Modules lists are filled below.
                dbData.Vendors.TryGetValue(new DBVendor(ecatInfo.Vendor.Id), out DBVendor vendor);

                ecatInfo.Devices.ForEach(dev =>
                {
                    DBDevice dbDev = new DBDevice(dev, ecatInfo.Vendor.Id, auxIndex, dbPath, ecatInfo.DBVersion);
                    // Duplicates are checked against the global set, not the vendor's list. A
                    // device already loaded from an earlier folder is therefore neither replaced
                    // nor added to its vendor a second time.
                    if (!dbData.Devices.Contains(dbDev))
                    {
                        dbData.Devices.Add(dbDev);
                        vendor.Devices.Add(dbDev);
                    }
                });

                ecatInfo.Modules.ForEach(mod =>
                {
                    DBModule dbMod = new DBModule(mod, ecatInfo.Vendor.Id, ecatInfo.DBVersion);
                    // Same first-seen-wins rule as for devices, keyed on vendor and module ident.
                    if (!dbData.Modules.Contains(dbMod))
                    {
                        dbData.Modules.Add(dbMod);
                        vendor.Modules.Add(dbMod);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Shared accumulator filled in place by each database read. Devices and Modules hold every
    /// distinct item across all vendors, and each vendor's own lists hold the same instances.
    /// </summary>
    public class DefaultAndUserDBData
    {
        public HashSet<DBDevice> Devices { get; } = new HashSet<DBDevice>();
        public HashSet<DBModule> Modules { get; } = new HashSet<DBModule>();
        public HashSet<DBVendor> Vendors = new HashSet<DBVendor>();
    }

    public class PdoEntries
    {
        public IEnumerable<EntryInfo> RxPdoEntries { get; set; } = new List<EntryInfo>();
        public IEnumerable<EntryInfo> TxPdoEntries { get; set; } = new List<EntryInfo>();
    }

    public class EntryInfo
    {
        public EntryInfo(string name, int bitLen, string dataType, bool isPaddingEntry)
        {
            BitLen = bitLen;
            DataType = dataType;
            Name = name;
            IsPadding = isPaddingEntry;
        }

        public EntryInfo(PdoTypeEntry entry)
        {
            Name = entry.Name;
            BitLen = entry.BitLen;
            DataType = entry.DataTypeValue;
            // An entry with both index 0 and subindex 0 is counted as padding.
            IsPadding = entry.IndexValue == 0 && entry.SubIndex == 0;
        }

        public string Name { get; }
        public int BitLen { get; }
        public string DataType { get; set; }
        public bool IsPadding { get; }
        public override string ToString()
        {
            return $"{Name}: {BitLen}bits  {DataType}";
        }
    }

    /// <summary>
    /// Identity is vendor, product code and revision only. Device, database folder, version and aux
    /// index are carried along but ignored by Equals and GetHashCode.
    /// </summary>
    public class DBDevice : IEquatable<DBDevice>
    {
        public DBDevice(DeviceType dev, uint vendor, AuxIndex auxIndex, string dbDir, uint dBVersion)
        {
            Device = dev;
            Vendor = vendor;
            Product = dev.Type.ProductCode;
            Revision = dev.Type.RevisionNo;
            AuxIndex = auxIndex;
            DBDir = dbDir;
            DBVersion = dBVersion;
        }

        /// <summary>
        /// Identity-only instance: Device, AuxIndex and DBDir stay null and DBVersion stays 0.
        /// </summary>
        public DBDevice(uint vendor, uint product, uint revision)
        {
            Vendor = vendor;
            Product = product;
            Revision = revision;
        }

        public DeviceType Device { get; }
        public AuxIndex AuxIndex { get; }
        public string DBDir { get; }
        public uint DBVersion { get; }
        public uint Vendor { get; }
        public uint Product { get; }
        public uint Revision { get; }

        /// <summary>
        /// Hex text without a prefix, e.g. Product 4660 gives "1234".
        /// </summary>
        public string ProductText => Product.ToString("X");
        public string RevisionText => Revision.ToString("X");

        #region IEquatable

        public bool Equals(DBDevice other)
        {
            return Vendor == other.Vendor && Product == other.Product && Revision == other.Revision;
        }

        /// <summary>
        /// Hashes the formatted triple so that equal triples hash alike, e.g. vendor 2, product 17,
        /// revision 1 hashes the string "2_17_1".
        /// </summary>
        public override int GetHashCode()
        {
            return $"{Vendor}_{Product}_{Revision}".GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Modules are identified by vendor and module ident only; the parsed module and version are
    /// carried along.
    /// </summary>
    public class DBModule : IEquatable<DBModule>
    {
        public DBModule(ModuleType module, uint vendor, uint dBVersion)
        {
            Module = module;
            Vendor = vendor;
            DBVersion = dBVersion;
            Ident = module.Type.ModuleIdent;
        }

        /// <summary>
        /// Identity-only instance for lookups; Module stays null and DBVersion stays 0.
        /// </summary>
        public DBModule(uint vendor, uint moduleIdent)
        {
            Vendor = vendor;
            Ident = moduleIdent;
        }

        public ModuleType Module { get; }
        public uint DBVersion { get; }
        public uint Vendor { get; }
        public uint Ident { get; }

        #region IEquatable

        public bool Equals(DBModule other)
        {
            return Vendor == other.Vendor && Ident == other.Ident;
        }

        public override int GetHashCode()
        {
            return $"{Vendor}_{Ident}".GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Vendors compare and hash by id alone, so the name plays no part when checking for an
    /// existing vendor.
    /// </summary>
    public class DBVendor : IEquatable<DBVendor>
    {
        public DBVendor(uint vendor, string name)
        {
            VendorId = vendor;
            Name = name;
        }

        /// <summary>
        /// Key-only form used for lookups; Name stays null.
        /// </summary>
        public DBVendor(uint vendor)
        {
            VendorId = vendor;
        }

        public uint VendorId { get; }
        public string Name { get; }

        public List<DBDevice> Devices { get; } = new List<DBDevice>();
        public List<DBModule> Modules { get; } = new List<DBModule>();

        #region IEquatable
        public bool Equals(DBVendor other)
        {
            return VendorId == other.VendorId;
        }

        public override int GetHashCode()
        {
            return VendorId.GetHashCode();
        }
        #endregion
    }
}
