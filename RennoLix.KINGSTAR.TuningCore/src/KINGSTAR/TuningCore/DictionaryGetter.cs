/*
 * Finds the object dictionary for a device given by vendor, product and revision. It picks the
 * latest matching revision from the supplied devices and requires the device to declare a profile.
 * It then locates the device's aux file through the aux index and loads that file. The result is
 * the dictionary of the first profile in the matching aux entry, and each lookup step that fails
 * ends with null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class DictionaryGetter
    {
        public static ESIParser.DictionaryType GetDeviceDictionary(
            uint vendor, uint product, uint revision, HashSet<DBDevice> dbDevices)
        {
            var dbDevice = TuningEsiParser.GetLatestRevisionDevice(vendor, product, revision, dbDevices);
            if (dbDevice == null) { return null; }

            // A device with no DeviceTypeProfileType entry has no dictionary to offer.
            var hasProfile = dbDevice.Device.Profile.Get<ESIParser.DeviceTypeProfileType>().Count() > 0;
            if (!hasProfile) { return null; }

            if (!dbDevice.AuxIndex.Devices.TryGetValue(
                    new DeviceLocation(dbDevice.Vendor, dbDevice.Product, dbDevice.Revision),
                    out var location))
            {
                // The KDebugger call is meant for debug and unit-test runs; when it returns, the
                // lookup ends with null.
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return null;
            }

            var deviceAuxs = DatReader.AuxDatToClass(File.ReadAllBytes(
                DBPaths.GetAuxDataFilePath(dbDevice.DBDir, location.AuxFileName)));
            // One aux file can hold several devices, so the entry is matched again on vendor,
            // product code and revision.
            var deviceAux = deviceAuxs.DeviceAuxes
                .FirstOrDefault(a => a.Vendor == dbDevice.Vendor &&
                                     a.ProductCode == dbDevice.Product &&
                                     a.RevisionNo == dbDevice.Revision);
            if (deviceAux == null) { return null; }

            // When the aux entry lists several profiles, only the first profile's dictionary is
            // returned.
            return deviceAux.DeviceProfiles.FirstOrDefault().Dictionary;
        }
    }
}
