/*
 * Looks up object dictionaries for slaves and modules in the catalogue built from the ESI
 * databases. For a device, it picks the latest matching revision and reads the dictionary from the
 * database using that device's stored folder and aux index. For a module, it returns the
 * dictionary already held on the parsed module.
 */
using ESIBase;
using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 从 ESI 数据文件中读取出来的字典信息
    /// </summary>
    public static class DictionaryReader
    {
        /// <summary> 从数据库读取 Slave 的对象字典 </summary>
        public static DictionaryType ReadDeviceDictionary(uint vendor, uint product, uint revision, HashSet<DBDevice> dbDevices)
        {
            // ESI 文件中可能存在着不同的版本，应该获取最近的版本
            DBDevice dbDevice = TuningEsiParser.GetLatestRevisionDevice(vendor, product, revision, dbDevices);
            if (dbDevice == null)
            {
                return null;
            }

            // A device with no device-type profile yields null instead of a database read.
            if (dbDevice.Device.Profile.Get<DeviceTypeProfileType>().Count() == 0)
            {
                return null;
            }

            return DBReader.ReadDeviceDictionary(dbDevice.AuxIndex, dbDevice.DBDir, dbDevice.Vendor, dbDevice.Product, dbDevice.Revision);
        }

        /// <summary> 从数据库读取 Modular Device 的对象字典 </summary>
        internal static DictionaryType ReadModuleDictionary(uint vendor, uint product, HashSet<DBModule> modules)
        {
            // The product argument is used as the module ident in the lookup key. A module without
            // a parsed module or profile also yields null.
            if (modules.TryGetValue(new DBModule(vendor, product), out DBModule dbDevice))
            {
                return dbDevice.Module?.Profile?.Dictionary;
            }

            return null;
        }
    }
}
