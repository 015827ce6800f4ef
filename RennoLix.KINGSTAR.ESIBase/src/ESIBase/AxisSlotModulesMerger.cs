/*
 * Marks a device's built-in axis slots and folds the modules that fit them into the device itself.
 * MergeControlModeModulesToDrive first runs IdentifyAxisSlots to set IsBuiltInAxisSlot on the
 * device's slot list. GetModuleDataToMergeForAxisSlots then collects PDOs, init commands and
 * dictionary items from those slots and flags them IsModulesMerged, and the three mergers write
 * the data into the device. The flags live on the device's SlotType objects and are shared with
 * the fixed-slot merger, which also skips slots already merged.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    public static class AxisSlotModulesMerger
    {
        public static void MergeControlModeModulesToDrive(IEnumerable<ModuleType> modules, DeviceType device, DictionaryObjectMappings objectMappings)
        {
            if (device.Slots == null)
            {
                return;
            }

            // The flags must be set before the Any check and before collection, because both read
            // IsBuiltInAxisSlot.
            IdentifyAxisSlots(device.SlotList, device.Slots, modules);

            if (!device.SlotList.Any(b => b.IsBuiltInAxisSlot))
            {
                return;
            }

            var dataToMerge = GetModuleDataToMergeForAxisSlots(device, modules);

            ModulesPdosMerger.Merge(dataToMerge.PDOs, device);
            ModulesInitCmdsMerger.Merge(dataToMerge.Cmds, device);
            ModulesDictionaryMerger.Merge(dataToMerge.DictionaryItems, device, objectMappings);
        }

        public static void IdentifyAxisSlots(IReadOnlyList<SlotType> slots, DeviceTypeSlots slotsInfo, IEnumerable<ModuleType> modules)
        {
            var axisModules = modules.Where(m => m.KS.IsControlWordModule).ToList();

            // This query is lazy and is evaluated again inside the Count below, so each group
            // check counts the same set of slots that fit a control-word module.
            var controlWordSlots = slots.Where(slot => axisModules.Any(m => slot.IsCompatibleTo(m)));

            controlWordSlots.Where(slot => slot.MinInstances == 1 && slot.MaxInstances == 1)
                .Where(slot =>
                {
                    // A single-instance slot qualifies in one of two ways: any PDO increment, with
                    // the slot's own value overriding the device value; or a group increment when
                    // it is the only control-word slot in its group. For example, two such slots
                    // in group 1 both fail the group branch.
                    bool globalIncremented = SlotMergeInfoGetter.GetIncrement(slotsInfo.SlotPdoIncrement, slot.SlotPdoIncrement) != 0;
                    bool slotGroupIncremented = SlotMergeInfoGetter.GetIncrement(slotsInfo.SlotGroupPdoIncrement, slot.SlotGroupPdoIncrement) > 0
                                                && controlWordSlots.Count(b => b.SlotGroup == slot.SlotGroup) == 1;

                    return globalIncremented || slotGroupIncremented;
                })
                .ForEach(slot => slot.IsBuiltInAxisSlot = true);
        }

        public static DataToMergeToDevice GetModuleDataToMergeForAxisSlots(DeviceType device, IEnumerable<ModuleType> modules)
        {
            var slotModulesList = SlotMergeInfoGetter
                .GetSlotModulesList(device, modules, slot => slot.IsBuiltInAxisSlot && !slot.IsModulesMerged).ToList();

            var dataToMerge = new DataToMergeToDevice
            {
                PDOs = ModulesPdosMerger.GetPdosToMerge(slotModulesList, true),
                Cmds = ModulesInitCmdsMerger.GetInitCmdsToMerge(slotModulesList),
                DictionaryItems = ModulesDictionaryMerger.GetDictionaryItemsToMerge(slotModulesList)
            };

            // Slots are flagged only after collection, so a second call finds no unmerged axis
            // slot and adds nothing twice. SlotIndex is the SlotList position yielded by
            // GetSlotModulesList.
            foreach (SlotMergeInfo slotModules in slotModulesList)
            {
                device.SlotList[slotModules.SlotIndex].IsModulesMerged = true;
            }

            return dataToMerge;
        }
    }
}
