/*
 * Loads a saved ESI database. ReadDBWithoutAux deserializes the header from the data file in the
 * database folder and flags every device as lacking its auxiliary data. ReadFullDB then has
 * AuxDataRemover put that data back from the aux files. ReadOrCreateAuxIndex loads the JSON index
 * of the aux files, or gives an empty one when the index file is absent.
 */
using System.IO;
using ESIParser;
using ESIBase;
using Newtonsoft.Json;

namespace ESIBase43
{
    public static class DBReader
    {
        public static KSDataHeader ReadFullDB(string esidbFilePath)
        {
            // AutoConfig.dat sits next to the esidb file. Every device is marked as without aux data
            // until RestoreDeviceAuxData fills it in from the aux files.
            KSDataHeader header = ReadDBWithoutAux(esidbFilePath);
            AuxDataRemover.RestoreDeviceAuxData(header.EtherCatInfoList, esidbFilePath);
            return header;
        }

        public static KSDataHeader ReadDBWithoutAux(string esidbFilePath)
        {
            // The whole data file is read into memory and turned into an object by ToClass, and
            // the result is cast to KSDataHeader.
            KSDataHeader header = (KSDataHeader)File.ReadAllBytes(Directory.GetParent(esidbFilePath)?.ToString() + "/" + DBConstants.AUTO_CONFIG_DAT).ToClass();
            foreach (EtherCATInfo etherCatInfo in header.EtherCatInfoList)
            {
                foreach (DeviceType device in etherCatInfo.Devices)
                    device.IsAuxDataRemoved = true;
            }
            return header;
        }

        public static AuxIndex ReadOrCreateAuxIndex(string dbDirectory)
        {
            string auxIndexFilePath = DBPaths.GetAuxIndexFilePath(dbDirectory);
            // A missing index file is not an error: a new, empty AuxIndex is returned, and nothing
            // is written to disk here.
            return !File.Exists(auxIndexFilePath) ? new AuxIndex() : JsonConvert.DeserializeObject<AuxIndex>(File.ReadAllText(auxIndexFilePath));
        }
    }
}
