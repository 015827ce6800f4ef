/*
 * Deletes the stored aux data of the given devices from their aux files and the aux index, and
 * defines small identity types keyed on vendor and product/revision or on vendor and module ident.
 * Each device is looked up in the index, its file is read, the entry is removed and the file is
 * rewritten. The index is saved once, after all devices.
 */
using ESIParser;
using System;
using System.Collections.Generic;
using System.IO;

namespace ESIBase
{
    public static class DeviceAuxRemover
    {
        /// <summary>
        /// Removes device aux from database associated with the given ESIDeviceId specifications.
        /// </summary>
        public static void RemoveDeviceAuxes(IEnumerable<ESIDeviceId> removedDevices, string dbDirectory)
        {
            var auxIndex = DBReader.ReadOrCreateAuxIndex(dbDirectory);

            foreach (var devId in removedDevices)
            {
                // A device with no index entry leaves location null and is skipped.
                auxIndex.Devices.TryGetValue(new DeviceLocation(devId.Vendor, devId.Product, devId.Revision), out var location);
                if (location == null)
                {
                    continue;
                }

                var fileName = location.AuxFileName;
                var filePath = DBPaths.GetAuxDataFilePath(dbDirectory, fileName);

                // If the file is missing or does not read, the index entry is kept, because
                // removal from the index only happens after a successful read.
                if (!File.Exists(filePath))
                {
                    continue;
                }

                var data = DatReader.AuxDatToClass(File.ReadAllBytes(filePath));
                if (data == null)
                {
                    continue;
                }

                auxIndex.Devices.Remove(location);
                // The removal key is a new DeviceAux built from the three identifiers, so matching
                // relies on DeviceAux equality.
                data.DeviceAuxes.Remove(new DeviceAux(devId.Vendor, devId.Product, devId.Revision));

                DatWriter.SaveAuxData(filePath, data);
            }

            // The index is saved even when nothing was removed.
            DBSaver.SaveAuxIndex(auxIndex, dbDirectory);
        }
    }

    public class ESIDeviceId : IEquatable<ESIDeviceId>
    {
        public ESIDeviceId(uint vendor, uint product, uint revision)
        {
            Vendor = vendor;
            Product = product;
            Revision = revision;
        }

        public uint Vendor { get; }
        public uint Product { get; }
        public uint Revision { get; }

        public bool Equals(ESIDeviceId other)
        {
            return Vendor == other.Vendor && Product == other.Product && Revision == other.Revision;
        }

        public override int GetHashCode()
        {
            // The separators keep distinct triples apart: 1, 23, 4 gives "1_23_4" and 12, 3, 4
            // gives "12_3_4", which would both be "1234" without them.
            return string.Format("{0}_{1}_{2}", Vendor, Product, Revision).GetHashCode();
        }
    }

    public class ESIModuleId : IEquatable<ESIModuleId>
    {
        public ESIModuleId(uint vendor, uint moduleIdent)
        {
            Vendor = vendor;
            Ident = moduleIdent;
        }

        public uint Vendor { get; }
        public uint Ident { get; }

        public bool Equals(ESIModuleId other)
        {
            return Vendor == other.Vendor && Ident == other.Ident;
        }

        public override int GetHashCode()
        {
            return string.Format("{0}_{1}", Vendor, Ident).GetHashCode();
        }
    }
}
