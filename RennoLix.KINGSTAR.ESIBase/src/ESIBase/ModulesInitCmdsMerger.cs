/*
 * Builds the CoE init commands a device inherits from its slot modules and adds them to the
 * device. GetInitCmdsToMerge first shifts each module command's object index by the slot and
 * slot-group increments and tags it with its slot. It then collects commands without repeating an
 * index/subindex pair and converts them. Merge adds only those commands the device does not
 * already define.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    public static class ModulesInitCmdsMerger
    {
        public static List<KSCoEInitCommand> GetInitCmdsToMerge(IEnumerable<SlotMergeInfo> slotMergeInfos)
        {
            var cmdsToMerge = new List<ModuleMailboxCoEInitCmd>();

            foreach (var slotMergeInfo in slotMergeInfos)
            {
                foreach (var moduleInitCmds in slotMergeInfo.Modules.SelectMany(module => Utils.Get<ModuleMailboxCoEInitCmd>(module.InitCmds)))
                {
                    // Shifting happens before collection, so commands from different slots of the
                    // same module can land at distinct indexes and pass the duplicate check.
                    AddIncrements(moduleInitCmds, slotMergeInfo);
                    moduleInitCmds.KSFromSlotIndex = slotMergeInfo.SlotIndex;
                }

                foreach (var module in slotMergeInfo.Modules)
                {
                    AddCommandsInModule(cmdsToMerge, module);
                }
            }

            return cmdsToMerge
                .Select(b =>
                {
                    KSCoEInitCommand initCmd = b.ToKsInitCmd();
                    initCmd.KSFromSlotIndex = b.KSFromSlotIndex;
                    return initCmd;
                })
                .ToList();
        }

        private static void AddIncrements(ModuleMailboxCoEInitCmd moduleInitCmds, SlotMergeInfo slotMergeInfo)
        {
            if (moduleInitCmds.Index.Index == 0)
            {
                return;
            }

            // Example: Index 0x2000 with slot increment 0x10 and group increment 0x100, and both
            // flags set, becomes 0x2110.
            moduleInitCmds.Index.Index += moduleInitCmds.IndexDependOnSlot ? slotMergeInfo.SlotIndexIncrement : 0;
            moduleInitCmds.Index.Index += moduleInitCmds.IndexDependOnSlotGroup ? slotMergeInfo.SlotGroupIndexIncrement : 0;
        }

        private static void AddCommandsInModule(List<ModuleMailboxCoEInitCmd> cmds, ModuleType module)
        {
            foreach (var initCmd in Utils.Get<ModuleMailboxCoEInitCmd>(module.InitCmds))
            {
                // The first command wins: a later one with the same index and subindex, from any
                // slot, is dropped.
                if (cmds.Any(b => b.Index.Index == initCmd.Index.Index && b.SubIndex == initCmd.SubIndex))
                {
                    continue;
                }

                cmds.Add(initCmd);
            }
        }

        public static void Merge(List<KSCoEInitCommand> cmds, DeviceType device)
        {
            cmds.ForEach(_ =>
            {
                // Commands already on the device take precedence over module commands with the
                // same index and subindex.
                if (device.InitCmds.Any(devCmd => devCmd.Index == _.Index && devCmd.SubIndex == _.SubIndex))
                {
                    return;
                }

                device.AddInitCmd(_);
            });
        }
    }
}
