/*
 * Removes the aux records of the given devices from their AUX files and from the aux index,
 * writing each changed file and saving the index once at the end.
 */
using ESIBase;
using System.Collections.Generic;
using System.IO;

namespace ESIBase43
{
    public static class DeviceAuxRemover
    {
        public static void RemoveDeviceAuxes(IEnumerable<ESIDeviceId> removedDevices, string dbDirectory)
        {
            AuxIndex auxIndex = DBReader.ReadOrCreateAuxIndex(dbDirectory);

            foreach (ESIDeviceId removedDevice in removedDevices)
            {
                    DeviceLocation loc;
                    auxIndex.Devices.TryGetValue(new DeviceLocation(removedDevice.Vendor, removedDevice.Product, removedDevice.Revision), out loc);
                    // Devices not found in the index are skipped.
                    if (loc != null)
                    {
                        string auxFilePath = DBPaths.GetAuxDataFilePath(dbDirectory, loc.AuxFileName);
                        if (File.Exists(auxFilePath))
                        {
                            AuxData auxDataOfFile = DatReader.AuxDatToClass(File.ReadAllBytes(auxFilePath));
                            // The index entry is dropped only when its file exists and
                            // AuxDatToClass returned content, so entries pointing at a missing
                            // file stay in the index.
                            if (auxDataOfFile != null)
                            {
                                auxIndex.Devices.Remove(loc);
                                // A fresh DeviceAux with the same three ids is enough to remove
                                // the stored record, because DeviceAux equality ignores profiles.
                                auxDataOfFile.DeviceAuxes.Remove(new DeviceAux(removedDevice.Vendor, removedDevice.Product, removedDevice.Revision));

                                DatWriter.SaveAuxData(auxFilePath, auxDataOfFile);

                        }
                    }
                }
            }

            DBWriter.SaveAuxIndex(auxIndex, dbDirectory);
        }
    }
}
