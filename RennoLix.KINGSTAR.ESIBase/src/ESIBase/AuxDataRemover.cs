/*
 * Strips auxiliary profile data (vendor-specific blocks, diagnostics, dictionaries and the nested
 * profile) from an ESI device, and later restores it from stored aux files. RemoveAuxData nulls
 * those fields and sets IsAuxDataRemoved. Restore finds an aux index and data directory beside the
 * ESI database file, matches flagged devices by vendor id, product code and revision, and swaps in
 * the stored profiles, which clears the flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    public static class AuxDataRemover
    {
        public static void RemoveAuxData(DeviceType device)
        {
            foreach (var profile in device.Profile.Get())
            {
                profile.VendorSpecific = null;
                profile.DiagMessages = null;
                profile.Dictionary = null;
                profile.DiagFile = null;
                profile.DictionaryFile = null;
                profile.Profile = null;
            }

            device.IsAuxDataRemoved = true;
        }

        public static IEnumerable<DeviceType> RestoreDeviceAuxData(IList<EtherCATInfo> etherCatInfoList, string esidbFilePath)
        {
            // The index and the data directory are both resolved from the folder that holds the
            // database file.
            var auxIndex = DBReader.ReadOrCreateAuxIndex(Path.GetDirectoryName(esidbFilePath));
            var auxDataDir = DBPaths.GetAuxDataDir(Path.GetDirectoryName(esidbFilePath));

            return RestoreDeviceAuxDataImpl(etherCatInfoList, auxIndex, auxDataDir);
        }

        private static IEnumerable<DeviceType> RestoreDeviceAuxDataImpl(IList<EtherCATInfo> etherCatInfoList, AuxIndex auxIndex, string auxDataDir)
        {
            var allDevices = new Dictionary<DeviceLocation, DeviceType>();
            foreach (var etherCatInfo in etherCatInfoList)
            {
                // A second flagged device with the same vendor, product code and revision makes
                // Add throw.
                foreach (var device in etherCatInfo.Devices.Where(d => d.IsAuxDataRemoved))
                {
                    allDevices.Add(new DeviceLocation(etherCatInfo.Vendor.Id, device.Type.ProductCode, device.Type.RevisionNo), device);
                }
            }

            var allAuxFiles = new Dictionary<string, AuxData>();
            foreach (var dev in allDevices)
            {
                if (auxIndex.Devices.TryGetValue(dev.Key, out var loc))
                {
                    var datPath = Path.Combine(auxDataDir, loc.AuxFileName);
                    if (File.Exists(datPath))
                    {
                        // Devices that share one .dat file cause a single read and parse, which is
                        // cached by path.
                        if (!allAuxFiles.ContainsKey(datPath))
                        {
                            allAuxFiles.Add(datPath, DatReader.AuxDatToClass(File.ReadAllBytes(datPath)));
                        }

                        // First throws if the parsed file has no matching entry, and restoring
                        // replaces Profile as a whole rather than merging into it.
                        RestoreAuxData(dev.Value, allAuxFiles[datPath].DeviceAuxes.First((devAux) => devAux.Compare(dev.Key)));
                    }
                }
            }

            // Devices with no index entry or no file on disk are returned too, and they stay
            // flagged.
            return allDevices.Values;
        }

        private static void RestoreAuxData(DeviceType device, DeviceAux devAux)
        {
            device.Profile = devAux.DeviceProfiles;
            device.IsAuxDataRemoved = false;
        }
    }
}
