/*
 * Describes, for each selected slot of a device, which modules fit it and how far their object and
 * PDO indexes must be shifted. GetSlotModulesList walks SlotList in order and counts slots per
 * SlotGroup, so each slot knows its zero-based position in its group. It yields one SlotMergeInfo
 * for each slot the selector accepts, and the merger classes consume these.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    /// <summary>
    /// The increments are stored already scaled by slot position or by group number. SlotIndex
    /// stays -1 until it is set to a SlotList position.
    /// </summary>
    public class SlotMergeInfo
    {
        public int SlotIndex { get; set; } = -1;
        public string SlotName { get; set; }
        public uint SlotPdoIncrement { get; set; }
        public uint SlotIndexIncrement { get; set; }
        public uint SlotGroupPdoIncrement { get; set; }
        public uint SlotGroupIndexIncrement { get; set; }
        public IEnumerable<ModuleType> Modules { get; set; } = Enumerable.Empty<ModuleType>();
    }
    public static class SlotMergeInfoGetter
    {
        public static IEnumerable<SlotMergeInfo> GetSlotModulesList(DeviceType device, IEnumerable<ModuleType> modules, System.Func<SlotType, bool> slotSelector)
        {
            // This is deferred, so each slot's Where re-enumerates it and calls Clone afresh for
            // that slot.
            var clonedModules = modules.Select(m => m.Clone());

            var slotGroupToGroupSize = new Dictionary<int, uint>();

            for (int i = 0; i < device.SlotList.Count; i++)
            {
                SlotType slot = device.SlotList[i];

                // Slots are counted before the selector runs, so unselected slots still advance
                // the position. For example, groups 0,0,1,0 give the last slot position 2.
                UpdateGroupSize(slotGroupToGroupSize, slot.SlotGroup);

                if (slotSelector(slot))
                {
                    yield return CreateSlotModules(i, slot, device.Slots, slotGroupToGroupSize[slot.SlotGroup] - 1, clonedModules);
                }
            }
        }

        private static void UpdateGroupSize(Dictionary<int, uint> slotGroupToGroupSize, int slotGroup)
        {
            if (!slotGroupToGroupSize.ContainsKey(slotGroup))
            {
                slotGroupToGroupSize.Add(slotGroup, 1);
                return;
            }

            slotGroupToGroupSize[slotGroup] = slotGroupToGroupSize[slotGroup] + 1;
        }

        private static SlotMergeInfo CreateSlotModules(int index, SlotType slot, DeviceTypeSlots slots, uint indexInGroup, IEnumerable<ModuleType> modules)
        {
            var slotGroupPdoIncrement = GetIncrement(slots.SlotGroupPdoIncrement, slot.SlotGroupPdoIncrement);
            var slotGroupIndexIncrement = GetIncrement(slots.SlotGroupIndexIncrement, slot.SlotGroupIndexIncrement);
            var slotPdoIncrement = GetIncrement(slots.SlotPdoIncrement, slot.SlotPdoIncrement);
            var slotIndexIncrement = GetIncrement(slots.SlotIndexIncrement, slot.SlotIndexIncrement);

            return new SlotMergeInfo
            {
                SlotIndex = index,
                SlotName = slot.Name,
                SlotPdoIncrement = slotPdoIncrement * indexInGroup,
                SlotIndexIncrement = slotIndexIncrement * indexInGroup,
                SlotGroupPdoIncrement = (uint)(slot.SlotGroup == -1 ? 0 : slotGroupPdoIncrement * slot.SlotGroup),
                SlotGroupIndexIncrement = (uint)(slot.SlotGroup == -1 ? 0 : slotGroupIndexIncrement * slot.SlotGroup),
                Modules = modules.Where(m => slot.IsCompatibleTo(m)).ToList()
            };
        }

        public static uint GetIncrement(int globalIncrement, int singleSlotIncrement)
        {
            // A value of -1 means unset. The slot's own value overrides the device-wide one, and
            // when both are unset the result is 0; for example, global 16 with slot -1 gives 16.
            if (singleSlotIncrement != -1)
            {
                return (uint)singleSlotIncrement;
            }

            if (globalIncrement == -1)
            {
                return 0;
            }

            return (uint)globalIncrement;
        }
    }
}
