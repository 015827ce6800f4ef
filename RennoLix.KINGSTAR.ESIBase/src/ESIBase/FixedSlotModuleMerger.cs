/*
 * Treats slots that allow exactly one instance and list exactly one module as fixed, and merges
 * the modules that fit them into the device. Fixed slots are flagged, their data is collected
 * through SlotMergeInfoGetter, and the slots are then marked IsModulesMerged. Drives receive PDOs,
 * init commands and dictionary items, while other devices receive only safety settings. Slots the
 * axis-slot merger has already merged are skipped, because both paths filter on IsModulesMerged.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    public static class FixedSlotModuleMerger
    {
        public static void MergeFixedSlotModuleToDevice(IEnumerable<ModuleType> modules, DeviceType device, DictionaryObjectMappings objectMappings)
        {
            if (device.Slots == null)
            {
                return;
            }

            // Unlike axis detection, this test looks only at instance counts and the module list,
            // not at module kind or PDO increments.
            IdentifyFixedSlots(device.SlotList);

            if (!device.SlotList.Any(b => b.IsFixedSlot))
            {
                return;
            }

            DataToMergeToDevice dataToMerge = GetModuleDataToMergeForFixedSlots(device, modules);

            if (device.KS.IsDrive)
            {
                ModulesPdosMerger.Merge(dataToMerge.PDOs, device);
                ModulesInitCmdsMerger.Merge(dataToMerge.Cmds, device);
                ModulesDictionaryMerger.Merge(dataToMerge.DictionaryItems, device, objectMappings);
            }
            else
            {
                ModulesAdditionalSettingsMerger.Merge(dataToMerge.SafetySettingsForIoDevice, device);
            }
        }

        private static void IdentifyFixedSlots(IReadOnlyList<SlotType> slots)
        {
            slots.Where(slot => slot.MinInstances == 1 && slot.MaxInstances == 1)
                .Where(slot => slot.ModuleIdentList.Count == 1)
                .ForEach(slot => slot.IsFixedSlot = true);
        }

        private static DataToMergeToDevice GetModuleDataToMergeForFixedSlots(DeviceType device, IEnumerable<ModuleType> modules)
        {
            var slotModulesList = SlotMergeInfoGetter
                .GetSlotModulesList(device, modules, slot => slot.IsFixedSlot && !slot.IsModulesMerged).ToList();

            var dataToMerge = new DataToMergeToDevice
            {
                PDOs = ModulesPdosMerger.GetPdosToMerge(slotModulesList, false),
                Cmds = ModulesInitCmdsMerger.GetInitCmdsToMerge(slotModulesList),
                DictionaryItems = ModulesDictionaryMerger.GetDictionaryItemsToMerge(slotModulesList),
                SafetySettingsForIoDevice = device.KS.IsDrive
                    ? new List<KSSetting>()
                    : ModulesAdditionalSettingsMerger.GetSafetySettingsForIoDevice(slotModulesList)
            };

            // Slots are marked after collection, so a repeated call skips them.
            foreach (SlotMergeInfo slotModules in slotModulesList)
            {
                device.SlotList[slotModules.SlotIndex].IsModulesMerged = true;
            }

            return dataToMerge;
        }
    }
}
