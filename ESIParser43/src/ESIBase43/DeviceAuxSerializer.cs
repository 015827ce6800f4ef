/*
 * Builds DeviceAux records from parsed EtherCAT info and serializes them to bytes for the aux
 * files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ESIParser;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase43
{
    public class DeviceAuxSerializer
    {
        /// <summary>
        /// Serializes in parallel into a pre-sized array, with each iteration writing only its own
        /// slot. The results are then paired sequentially, so result i always belongs to
        /// devAuxes[i] whatever order the tasks finished in.
        /// </summary>
        public static List<DeviceAuxData> GetSerializedDevAuxes(IList<DeviceAux> devAuxes)
        {
            List<byte>[] serializedDevAuxes = new List<byte>[devAuxes.Count];

            Parallel.For(0, devAuxes.Count, i =>
            {
                serializedDevAuxes[i] = ESIDataWriter.ClassToBytes(devAuxes[i], 1);
            });

            List<DeviceAuxData> result = new List<DeviceAuxData>();

            for (int i = 0; i < devAuxes.Count; i++)
            {
                result.Add(new DeviceAuxData(devAuxes[i], serializedDevAuxes[i]));
            }

            return result;
        }

        /// <summary>
        /// Lazy iterator; records are produced only as the caller enumerates, so the caller's
        /// ToList runs it once.
        /// </summary>
        public static IEnumerable<DeviceAux> GetDevAuxesForNotCompressedDevices(IEnumerable<EtherCATInfo> ecatInfos)
        {
            foreach (EtherCATInfo info in ecatInfos)
            {
                // Devices flagged as having had their aux data removed are skipped, so only
                // devices still holding their profiles become records.
                foreach (var dev in info.Devices.Where(b => b.IsAuxDataRemoved == false))
                {
                    // A device without Type has no product code or revision to key it by, so after
                    // the debug check it is skipped.
                    if (dev.Type == null)
                    {
                        KDebugger.ThrowExceptionIfDebugOrUnitTest();
                        continue;
                    }
                    yield return new DeviceAux()
                    {
                        Vendor = info.Vendor.Id,
                        ProductCode = dev.Type.ProductCode,
                        RevisionNo = dev.Type.RevisionNo,
                        DeviceProfiles = dev.Profile
                    };
                }
            }
        }
    }
}
