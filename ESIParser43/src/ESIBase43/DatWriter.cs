/*
 * Writes imported EtherCATInfo data to a binary data file: a header holding device and module
 * totals, then a list header, then each EtherCATInfo serialized at nesting level 1. Auxiliary data
 * is written separately as a single serialized object.
 */
using ESIParser;
using ESIBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ESIBase43
{
    public static class DatWriter
    {
        public static void SaveDataFile(string fileName, IList<EtherCATInfo> importList)
        {
            var dataHeader = GetDataHeader(importList);
            List<byte> totalBytes = new List<byte>();
            ESIDataWriter.WriteHeaderAndSimpleProperties(dataHeader, 0, totalBytes, out IList<PropertyInfo> serizingProperties);
            totalBytes.AddRange(ESIDataWriter.WriteHeader(new ESIDataDefinitions.Header(0, dataHeader.EtherCatInfoList.GetType())));
            var ecatList = dataHeader.EtherCatInfoList;
            var serializedEcatList = new List<byte>[ecatList.Count];
            // Each iteration writes only its own slot of the array, so the items can be serialized
            // in parallel and still be written in import order.
            Parallel.For(0, ecatList.Count, (i) =>
            {
                serializedEcatList[i] = ESIDataWriter.ClassToBytes(ecatList[i], 1);
            });
            // The parent directory is created if needed, and any existing file is deleted first so
            // that FileMode.CreateNew can open it.
            var targetDirectory = Directory.GetParent(fileName).FullName;
            if(!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (var fs = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            using (var writer = new BinaryWriter(fs))
            {
                writer.Write(totalBytes.ToArray());
                foreach (var item in serializedEcatList)
                {
                    writer.Write(item.ToArray());
                }
            }
        }

        public static void SaveAuxData(string fileName, AuxData auxData)
        {            
            // FileMode.Create truncates any existing file, so no separate delete is needed here.
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var writer = new BinaryWriter(fs))
            {
                writer.Write(ESIDataWriter.ClassToBytes(auxData, 0).ToArray());
            }
        }

        /// <summary>
        /// Devices and modules are summed across all imports; a description with no device or
        /// module list adds nothing to the count.
        /// </summary>
        private static KSDataHeader GetDataHeader(IList<EtherCATInfo> importList)
        {
            int numDevices = 0;
            int numModules = 0;
            foreach (var esiInfo in importList)
            {
                if(esiInfo.Descriptions?.Devices?.Device != null)
                {
                    numDevices += esiInfo.Descriptions.Devices.Device.Count;
                }
                if (esiInfo.Descriptions?.Modules?.Module != null)
                {
                    numModules += esiInfo.Descriptions.Modules.Module.Count;
                }
            }
            var dataHeader = new KSDataHeader
            {
                NumDevices = numDevices,
                NumModules = numModules,
                EtherCatInfoList = importList.ToList()
        };
            return dataHeader;
        }
    }
}
