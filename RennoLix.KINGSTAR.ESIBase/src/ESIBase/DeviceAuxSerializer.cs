/*
 * Builds device aux objects from parsed EtherCAT info and pairs each one with its serialized
 * bytes. GetDevAuxesForDevicesWithAuxData yields one entry for each device that still has aux
 * data. GetSerializedDevAuxes keeps the same order, giving DeviceAuxAdder both the objects and
 * their sizes.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ESIBase
{
    public class DeviceAuxSerializer
    {
        public static List<DeviceAuxData> GetSerializedDevAuxes(IList<DeviceAux> devAuxes)
        {
            var serializedDevAuxes = new List<byte>[devAuxes.Count];

            // Each iteration writes only its own array slot, so the parallel run needs no locking
            // and the output order matches the input order.
            Parallel.For(0, devAuxes.Count, (i) => { serializedDevAuxes[i] = ESIDataWriter.ClassToBytes(devAuxes[i], 1); });

            var encapsulatedDevAuxes = new List<DeviceAuxData>();
            for (var i = 0; i < devAuxes.Count; i++)
            {
                encapsulatedDevAuxes.Add(new DeviceAuxData(devAuxes[i], serializedDevAuxes[i]));
            }

            return encapsulatedDevAuxes;
        }

        public static IEnumerable<DeviceAux> GetDevAuxesForDevicesWithAuxData(IEnumerable<EtherCATInfo> ecatInfos)
        {
            foreach (var info in ecatInfos)
            {
                // Devices read by ReadDBWithoutAux carry IsAuxDataRemoved and are skipped here.
                foreach (var device in info.Devices.Where(b => !b.IsAuxDataRemoved))
                {
                    // A device without a Type has no product code or revision to key on; after the
                    // KDebugger call it is skipped.
                    if (device.Type == null)
                    {
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        continue;
                    }

                    yield return new DeviceAux
                    {
                        Vendor = info.Vendor.Id,
                        ProductCode = device.Type.ProductCode,
                        RevisionNo = device.Type.RevisionNo,
                        DeviceProfiles = device.Profile
                    };
                }
            }
        }
    }

    /// <summary>
    /// Pairs an aux object with its bytes; SerializedData.Count serves as the entry's size when aux
    /// files are filled.
    /// </summary>
    public class DeviceAuxData
    {
        public DeviceAuxData(DeviceAux deviceAux, List<byte> serializedData)
        {
            DeviceAux = deviceAux;
            SerializedData = serializedData;
        }

        public DeviceAux DeviceAux { get; }
        public List<byte> SerializedData { get; set; }
    }
}
