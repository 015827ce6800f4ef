/*
 * Builds a BaseExtraDBData from the user-device and IZ-device ESI databases in one directory. For
 * each database file that exists, it reads the header without aux data, the aux index and the aux
 * data directory. It then walks every EtherCAT info entry, registering the vendor once. Each
 * device and module is added both to the flat sets and to that vendor's own collections.
 */
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class BaseExtraDBReader
    {
        public static BaseExtraDBData ReadBaseExraDBs(string esiDatabasesDir = null)
        {
            // A null directory falls back to the ESIBase default databases directory.
            esiDatabasesDir = esiDatabasesDir ?? global::ESIBase.DBPaths.DEFAULT_ESI_DATABASES_DIR;

            var data = new BaseExtraDBData();
            // User devices are read before IZ devices, and both fill the same data object, so a
            // vendor seen in both databases gets one shared entry.
            ReadDevicesAndModulesFromDB(global::ESIBase.DBType.UserDevices, data, esiDatabasesDir);
            ReadDevicesAndModulesFromDB(global::ESIBase.DBType.IZDevices, data, esiDatabasesDir);
            data.Vendors.OrderBy(v => v.Name);
            return data;
        }

        private static void ReadDevicesAndModulesFromDB(global::ESIBase.DBType type, BaseExtraDBData dbData, string esiDatabasesDir)
        {
            var esiDbPath = global::ESIBase.DBPaths.GetESIDBFilePath(type, esiDatabasesDir);
            // A missing database file is skipped without error, so the result can be empty.
            if (!File.Exists(esiDbPath)) { return; }

            var header = global::ESIBase.DBReader.ReadDBWithoutAux(esiDbPath);
            var auxIndex = global::ESIBase.DBReader.ReadOrCreateAuxIndex(global::ESIBase.DBPaths.GetDBDir(type, esiDatabasesDir));
            var auxDataDir = global::ESIBase.DBPaths.GetAuxDataDir(global::ESIBase.DBPaths.GetDBDir(type, esiDatabasesDir));

            foreach (var ecatInfo in header.EtherCatInfoList)
            {
                if (!dbData.Vendors.Contains(new DBVendor(ecatInfo.Vendor.Id)))
                {
                    dbData.Vendors.Add(new DBVendor(ecatInfo.Vendor.Id, ecatInfo.Vendor.Name));
                }

                // HashSet.TryGetValue hands back the instance already stored, so devices and
                // modules land on that vendor object rather than on the probe built from the id.
                dbData.Vendors.TryGetValue(new DBVendor(ecatInfo.Vendor.Id), out var vendor);

                ecatInfo.Devices.ForEach(dev =>
                {
                    // Each device keeps the aux index and aux data directory; DictionaryGetter
                    // later uses them to find the device's aux file.
                    var d = new DBDevice(dev, ecatInfo.Vendor.Id, auxIndex, auxDataDir);
                    dbData.Devices.Add(d);
                    vendor.Devices.Add(d);
                });

                ecatInfo.Modules.ForEach(mod =>
                {
                    var m = new DBModule(mod, ecatInfo.Vendor.Id);
                    dbData.Modules.Add(m);
                    vendor.Modules.Add(m);
                });
            }
        }
    }
}
