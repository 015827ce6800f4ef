using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESIParser;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using Newtonsoft.Json;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase43
{
    /// <summary>
    /// Static entry point that writes the whole database folder from already parsed device
    /// descriptions.
    /// </summary>
    public static class DBWriter
    {
        /// <summary>
        /// Removals run before additions, so a device that is both removed and supplied again ends
        /// up present with its new aux data.
        /// </summary>
        public static void WriteDB(IList<EtherCATInfo> ecatInfos, string outputDBDir, IEnumerable<ESIDeviceId> removedDevices = null)
        {
            if (!Directory.Exists(outputDBDir))
            {
                Directory.CreateDirectory(outputDBDir);
            }

            // A null removedDevices skips the removal pass, so the aux index is not rewritten for
            // it.
            if (removedDevices != null)
            {
                DeviceAuxRemover.RemoveDeviceAuxes(removedDevices, outputDBDir);
            }

            // Aux data is taken only from devices not yet compressed, so this must run before
            // ComrpessResult marks them.
            DeviceAuxAdder.AddAndReplaceDeviceAuxes(ecatInfos, outputDBDir);

            //Do not add code between these two lines. These are the last functions that are called.
            ComrpessResult(ecatInfos);
            // The data file is written after compression, so it holds the compressed devices.
            DatWriter.SaveDataFile(Path.Combine(outputDBDir, "AutoConfig.dat"), ecatInfos);
            // Written last, so the marker file appears only after the data file was saved without
            // an exception.
            WriteESIDBFile(Path.Combine(outputDBDir, "Database.esidb"));
        }

        /// <summary>
        /// Overwrites any existing file at path with a fixed five-byte content.
        /// </summary>
        public static void WriteESIDBFile(string path)
        {
            File.WriteAllBytes(path, new byte[] { 255, 255, 255, 255, 255 });
        }

        /// <summary>
        /// Every *.xml file in the source tree, including subfolders, is deserialized and merged
        /// before writing; duplicates are removed by the combiner.
        /// </summary>
        public static void CreateDBFromKESIs(string sourceKESIDir, string outputDBDir)
        {
            IList<EtherCATInfo> resultInfos = EcatInfosCombiner.GetCombinedEcatInfosAndRemoveDuplication(
                Directory.GetFiles(sourceKESIDir, "*.xml", SearchOption.AllDirectories).Select(
                    file => KESIDeserializer.DeserializeXml(file)).ToList());

            WriteDB(resultInfos, outputDBDir);
        }

        /// <summary>
        /// Rewrites the whole index file as indented JSON, creating its parent folder if needed.
        /// </summary>
        public static void SaveAuxIndex(AuxIndex auxIndex, string dbDirectory)
        {
            var serializedAtxIndex = JsonConvert.SerializeObject(auxIndex, Formatting.Indented);
            string auxFilePath = DBPaths.GetAuxIndexFilePath(dbDirectory);
            string directory = Directory.GetParent(auxFilePath).FullName;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(auxFilePath, serializedAtxIndex);
        }

        /// <summary>
        /// Compresses every device of every info in place.
        /// </summary>
        private static void ComrpessResult(IList<EtherCATInfo> resultInfos)
        {

            resultInfos.
                SelectMany(info => info.Devices).
                ForEach(dev => AuxDataRemover.RemoveAuxData(dev));

        }
    }

    /// <summary>
    /// Pairs a device with the info it came from and with its vendor, product and revision key.
    /// </summary>
    public class DeviceWithId
    {
        public DeviceWithId(EtherCATInfo ecatInfo, DeviceType device)
        {
            EcatInfo = ecatInfo;
            Device = device;
            // Throws if ecatInfo.Vendor or device.Type is null.
            Id = new ESIDeviceId(ecatInfo.Vendor.Id, device.Type.ProductCode, device.Type.RevisionNo);
        }

        /// <summary>
        /// Id consists of vendor, product and revision numbers.
        /// For the purpose of this tool this is probabably a sufficient way to differentiate between two devices, as some devices change the device name between ESI versions (or deleted/added older/newer ESIs).
        /// This might need to be extended though if vendors create multiple device types with the same combination of these properties.
        /// </summary>
        public ESIDeviceId Id { get; }

        public EtherCATInfo EcatInfo { get; }

        public DeviceType Device { get; }
    }

    /// <summary>
    /// Pairs a module with the info it came from and with its vendor and ident key.
    /// </summary>
    public class ModuleWithId
    {
        public ModuleWithId(EtherCATInfo ecatInfo, ModuleType module)
        {
            EcatInfo = ecatInfo;
            Module = module;
            Id = new ESIModuleId(ecatInfo.Vendor.Id, module.Type.ModuleIdent);
        }

        /// <summary>
        /// Id consists of vendor and ident numbers.
        /// For the purpose of this tool this is probabably a sufficient way to differentiate between two modules, as some modules change the module name between ESI versions (or deleted/added older/newer ESIs).
        /// This might need to be extended though if vendors create multiple module types with the same combination of these properties.
        /// </summary>
        public ESIModuleId Id { get; }

        public EtherCATInfo EcatInfo { get; }

        public ModuleType Module { get; }
    }
}
