/*
 * Converts an ESI42 data header to the ESIParser model through an XML round trip in a temporary
 * folder. Custom data from the old devices and modules is then copied onto their new counterparts.
 * Matching uses dictionaries keyed by vendor id plus device or module type, built from the new
 * infos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESI42;
using ESIBase;
using ESIParser;

namespace ESIConvert
{
    public class KSDataHeaderConverter
    {
        /// <summary>
        /// 去除老版本ESI所有数据，
        /// 转为新版本幻象数据
        /// </summary>
        public static ESIParser.KSDataHeader ToNewHeader(ESI42.KSDataHeader oldHeader)
        {
            // The folder gets a GUID name and is relative to the current working directory.
            var folder = Guid.NewGuid().ToString();
            try
            {
                System.IO.Directory.CreateDirectory(folder);
                // The infos are written as "old.xml", "old.xml1", "old.xml2" and so on, following
                // the naming in SerializeToXmls.
                ESI42.KESISerializer.SerializeToXmls(oldHeader.EtherCatInfoList, folder + "/old.xml");

                // The list follows the folder's file order, not the old list's order.
                // ConvertDevicesAndModules matches by id, so the copy does not depend on that
                // order.
                var allNewInfos = System.IO.Directory.GetFiles(folder).Select(file => ESIBase.KESIDeserializer.DeserializeXml(file)).ToList();

                ConvertDevicesAndModules(oldHeader.EtherCatInfoList, allNewInfos);

                // The device and module counts are taken from the old header, not recounted from
                // the new infos.
                return new ESIParser.KSDataHeader
                {
                    EtherCatInfoList = allNewInfos,
                    NumDevices = oldHeader.NumDevices,
                    NumModules = oldHeader.NumModules,
                    Version = 2
                };

            }
            finally
            {
                // Runs after the return value is built, and also on failure, so the temporary
                // folder is always removed.
                System.IO.Directory.Delete(folder, true);
            }

       
        }

        /// <summary>
        /// 将原先数据头中的有额外信息的设备的信息拷贝到新数据头
        /// </summary>
        public static void ConvertDevicesAndModules(List<ESI42.EtherCATInfo> etherCatInfoList, List<ESIParser.EtherCATInfo> newEcatInfos)
        {
            // 构建字典便于拷贝
            var devDic = GetIdToDevice(newEcatInfos);
            // 原有设备的额外信息拷贝到相应设备
            foreach (var ecatInfo in etherCatInfoList)
            {
                foreach (var deviceType in (ecatInfo?.Descriptions?.Devices?.Device).Get())
                {
                    // The indexer throws KeyNotFoundException if an old device has no new device
                    // with the same id. Every old device and module must therefore appear in
                    // newEcatInfos.
                    DeviceConverter.CopyCustomData(devDic[new DeviceId(ecatInfo.Vendor.Id, deviceType.Type)], deviceType);
                }
            }

            // 构建模块字典便于拷贝
            var modDic = GetIdToModule(newEcatInfos);
            // 原有模块的额外信息拷贝到相应模块
            foreach (var ecatInfo in etherCatInfoList)
            {
                foreach(var module in (ecatInfo?.Descriptions?.Modules?.Module).Get())
                {
                    DeviceConverter.CopyCustomData(modDic[new ModuleId(ecatInfo.Vendor.Id, module.Type)], module);
                }
            }
        }

        /// <summary>
        /// Add throws on a duplicate id, so each vendor, product, revision and serial combination
        /// must be unique across all infos combined.
        /// </summary>
        static Dictionary<DeviceId, ESIParser.DeviceType> GetIdToDevice(IEnumerable<ESIParser.EtherCATInfo> infos)
        {
            var by = new Dictionary<DeviceId, ESIParser.DeviceType>();
                    
            foreach (var eci in infos)
            {
                foreach (var device in (eci?.Descriptions?.Devices?.Device).Get())
                {
                    by.Add(new DeviceId(eci.Vendor.Id, device.Type), device);
                }
            }

            return by;
        }

        /// <summary>
        /// Built the same way as the device dictionary, keyed by ModuleId from the vendor id and
        /// the module's Type. Duplicate keys make Add throw.
        /// </summary>
        static Dictionary<ModuleId, ESIParser.ModuleType> GetIdToModule(IEnumerable<ESIParser.EtherCATInfo> infos)
        {
            var by = new Dictionary<ModuleId, ESIParser.ModuleType>();

            foreach (var eci in infos)
            {
                foreach (var module in (eci?.Descriptions?.Modules?.Module).Get())
                {
                    by.Add(new ModuleId(eci.Vendor.Id, module.Type), module);
                }
            }

            return by;
        }
    }
}
