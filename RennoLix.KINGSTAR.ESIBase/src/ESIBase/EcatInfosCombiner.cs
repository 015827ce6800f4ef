using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    /// <summary>
    /// Joins loaded descriptions into one list in which every device (vendor, product code,
    /// revision) and every module (vendor, module ident) stands once.
    /// </summary>
    public static class EcatInfosCombiner
    {
        /// <summary>
        /// The first description that holds a device or module keeps it; later copies are removed
        /// from their descriptions, and a description left with neither devices nor modules is
        /// dropped. The same description object given twice counts once.
        /// </summary>
        public static List<EtherCATInfo> GetCombinedEcatInfosAndRemoveDuplication(IList<EtherCATInfo> ecatInfos)
        {
            var deviceIds = new HashSet<ESIDeviceId>();
            var moduleIds = new HashSet<ESIModuleId>();
            var result = new List<EtherCATInfo>();

            foreach (var ecatInfo in ecatInfos.Distinct())
            {
                var devices = ecatInfo.Descriptions?.Devices?.Device;
                devices?.Where(device => !deviceIds.Add(new DeviceWithId(ecatInfo, device).Id)).ToList().ForEach(device => devices.Remove(device));

                var modules = ecatInfo.Descriptions?.Modules?.Module;
                modules?.Where(module => !moduleIds.Add(new ModuleWithId(ecatInfo, module).Id)).ToList().ForEach(module => modules.Remove(module));

                if (ecatInfo.Devices.Any() || ecatInfo.Modules.Any())
                    result.Add(ecatInfo);
            }

            return result;
        }
    }
}
