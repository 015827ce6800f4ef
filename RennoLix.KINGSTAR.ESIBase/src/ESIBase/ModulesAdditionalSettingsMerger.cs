/*
 * Gathers settings whose key starts with "Safety" from every module in the given slots and appends
 * them to the device's additional settings. When keys repeat, the first occurrence is kept, in
 * slot order and then module order.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    public static class ModulesAdditionalSettingsMerger
    {
        public static List<KSSetting> GetSafetySettingsForIoDevice(IEnumerable<SlotMergeInfo> slotMergeInfos)
        {
            return slotMergeInfos
                .SelectMany(slot => slot.Modules.SelectMany(module => module.VendorSpecific.KSModuleInfo.AdditionalSettings))
                .Where(setting => setting.Key.StartsWith("Safety"))
                .ToList()
                .GroupBy(setting => setting.Key)
                .Select(group => group.First())
                .ToList();
        }

        public static void Merge(List<KSSetting> settings, DeviceType device)
        {
            device.VendorSpecific.KSDeviceInfo.AdditionalSettings.AddRange(settings);
        }
    }
}
