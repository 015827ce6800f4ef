using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESIBase
{
    /// <summary>
    /// Reads the database files and the aux index.
    /// </summary>
    public static class DBReader
    {
        /// <summary>
        /// Reads database .dat files and restores device aux data.
        /// </summary>
        public static KSDataHeader ReadFullDB(string esidbFilePath)
        {
            var ksDataHeader = ReadDBWithoutAux(esidbFilePath);
            AuxDataRemover.RestoreDeviceAuxData(ksDataHeader.EtherCatInfoList, esidbFilePath);

            return ksDataHeader;
        }

        /// <summary>
        /// Reads database .dat files without restoring device aux data.
        /// </summary>
        public static KSDataHeader ReadDBWithoutAux(string esidbFilePath)
        {
            // The database format version comes from the .esidb file and decides how the .dat
            // bytes are decoded.
            var dbBytes = File.ReadAllBytes(DBPaths.GetDatPath(DBPaths.GetDBDir(esidbFilePath)));
            var dbVersion = ESIDBIndex.ReadESIDBFile(esidbFilePath).DBVersion;
            var ksDataHeader = DatReader.AutoConfigDatToClass(dbBytes, dbVersion);

            foreach (var info in ksDataHeader.EtherCatInfoList)
            {
                foreach (var device in info.Devices)
                {
                    // Marks every device, so DeviceAuxSerializer skips them and the aux files are
                    // not rewritten from data that was never loaded.
                    device.IsAuxDataRemoved = true;
                }
            }

            return ksDataHeader;
        }

        /// <summary>
        /// Returns an instance of <see cref="AuxIndex"/> with the contents of the given dbDirectory or
        /// a new empty instance if the file does not exist.
        /// </summary>
        public static AuxIndex ReadOrCreateAuxIndex(string dbDirectory)
        {
            var fileName = DBPaths.GetAuxIndexFilePath(dbDirectory);
            if (!File.Exists(fileName))
            {
                return new AuxIndex();
            }

            // A missing index file counts as an empty database rather than an error.
            return JsonConvert.DeserializeObject<AuxIndex>(File.ReadAllText(fileName));
        }

        public static DictionaryType ReadDeviceDictionary(string dbDir, uint vendorId, uint productCode, uint revisionNo)
        {
            var auxIndex = ReadOrCreateAuxIndex(dbDir);
            return ReadDeviceDictionary(auxIndex, dbDir, vendorId, productCode, revisionNo);
        }

        /// <summary>
        /// Gets dictionary for the given device using its vendorId, productCode and revisionNo.
        /// Returns null if the device does not exist in the index or could not find its data in the aux files.
        /// </summary>
        public static DictionaryType ReadDeviceDictionary(AuxIndex auxIndex, string dbDir, uint vendorId, uint productCode, uint revisionNo)
        {
            if (!auxIndex.Devices.TryGetValue(new DeviceLocation(vendorId, productCode, revisionNo), out var deviceLocation))
            {
                return null;
            }

            var auxData = DatReader.AuxDatToClass(File.ReadAllBytes(DBPaths.GetAuxDataFilePath(dbDir, deviceLocation.AuxFileName)));
            var deviceAux = auxData.DeviceAuxes.FirstOrDefault(b => b.Vendor == vendorId && b.ProductCode == productCode && b.RevisionNo == revisionNo);

            if (deviceAux == null)
            {
                return null;
            }

            // Only the first profile's dictionary is returned; a device without profiles has none.
            return deviceAux.DeviceProfiles.FirstOrDefault()?.Dictionary;
        }
    }
}
