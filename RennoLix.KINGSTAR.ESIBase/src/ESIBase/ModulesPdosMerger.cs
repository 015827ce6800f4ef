/*
 * Prepares the PDOs of the modules in each static modular slot and merges them into the parent
 * device's RxPDO and TxPDO lists. Per slot, module PDOs are optionally made mutually exclusive,
 * then their indexes, entry indexes and exclude references are shifted in place by the slot's
 * increments and their names take the slot name. The shifted PDOs are gathered into a
 * PdosFromModules, and Merge adds those whose index the device lacks and sorts both lists by
 * index.
 */
using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    /// <summary>
    /// Use for merging the pdos from other modules for static modular slots
    /// </summary>
    public static class ModulesPdosMerger
    {
        public static PdosFromModules GetPdosToMerge(IEnumerable<SlotMergeInfo> slotMergeInfos, bool excludeOtherModulesPdosFoSlot)
        {
            var pdosFromModules = new PdosFromModules();
            foreach (var slotMergeInfo in slotMergeInfos)
            {
                AddPdosForSlot(slotMergeInfo, pdosFromModules, excludeOtherModulesPdosFoSlot);
            }

            return pdosFromModules;
        }

        /// <summary>
        /// Exclusions are added while module PDOs still carry their unshifted indexes; only then
        /// are increments applied and the PDOs collected, so the collected ones carry slot-specific
        /// indexes.
        /// </summary>
        private static void AddPdosForSlot(SlotMergeInfo slotMergeInfo, PdosFromModules pdosFromModules, bool excludeOtherModulesPdosFoSlot)
        {
            if (excludeOtherModulesPdosFoSlot)
            {
                ExcludeOtherModulePdos(slotMergeInfo.Modules);
            }

            foreach (var modulePdo in slotMergeInfo.Modules.SelectMany(module => module.PDOs))
            {
                AddIncrements(modulePdo, slotMergeInfo);
                // Example: slot name "Axis 1" and PDO name "Outputs" give "(Axis 1) Outputs"; an
                // empty or null slot name leaves the name as it is.
                modulePdo.Name = string.IsNullOrEmpty(slotMergeInfo.SlotName) ? modulePdo.Name : "(" + slotMergeInfo.SlotName + ") " + modulePdo.Name;
                modulePdo.KSFromSlotIndex = slotMergeInfo.SlotIndex;
            }

            foreach (var module in slotMergeInfo.Modules)
            {
                pdosFromModules.AddPdosInModule(module);
            }
        }

        /// <summary>
        /// Works in place, so running the same module objects through again would shift them a
        /// second time. Index 0 is left alone for PDOs, entries and excludes. Slot and slot-group
        /// increments add up: a PDO at 0x1600 depending on both, with increments 0x10 and 0x100,
        /// ends at 0x1710.
        /// </summary>
        private static void AddIncrements(PdoType modulePdo, SlotMergeInfo slotMergeInfo)
        {
            if (modulePdo.Index.Index != 0)
            {
                modulePdo.Index.Index += (uint)(modulePdo.IndexDependOnSlot ? slotMergeInfo.SlotPdoIncrement : 0);
                modulePdo.Index.Index += (uint)(modulePdo.IndexDependOnSlotGroup ? slotMergeInfo.SlotGroupPdoIncrement : 0);
            }

            foreach (var entry in modulePdo.Entry.Where(b => b.Index.Index != 0))
            {
                entry.Index.Index += (uint)(entry.IndexDependOnSlot ? slotMergeInfo.SlotIndexIncrement : 0);
                entry.Index.Index += (uint)(entry.IndexDependOnSlotGroup ? slotMergeInfo.SlotGroupIndexIncrement : 0);
            }

            var excludePdos = modulePdo.Exclude.Get().Where(b => b.Exclude != 0);
            foreach (var excludePdo in excludePdos)
            {
                excludePdo.Exclude += (uint)(excludePdo.DependOnSlot ? slotMergeInfo.SlotPdoIncrement : 0);
                excludePdo.Exclude += (uint)(excludePdo.DependOnSlotGroup ? slotMergeInfo.SlotGroupPdoIncrement : 0);
            }
        }

        public static void Merge(PdosFromModules pdos, DeviceType device)
        {
            // A list is created only when there is something to add; with an empty source the
            // ForEach below never touches a null device list.
            if (pdos.RxPdos.Any() && device.RxPdo == null)
            {
                device.RxPdo = new System.Collections.ObjectModel.ObservableCollection<PdoType>();
            }

            if (pdos.TxPdos.Any() && device.TxPdo == null)
            {
                device.TxPdo = new System.Collections.ObjectModel.ObservableCollection<PdoType>();
            }

            //We will also need to check the indexes to make sure we dont merge already existed ones
            //This is for conbined modules, it could be an issue. 
            //i.e. the modular device already has two channels on yet it also brings again two channels from 2 modules
            pdos.RxPdos.ForEach(_ =>
            {
                // A PDO whose index the device already has is skipped, so the device's own PDO is
                // kept over the module's.
                if (!device.RxPdo.Any(rxPdo => rxPdo.Index.Index == _.Index.Index))
                {
                    device.RxPdo.Add(_);
                }
            });

            pdos.TxPdos.ForEach(_ =>
            {
                if (!device.TxPdo.Any(txPdo => txPdo.Index.Index == _.Index.Index))
                {
                    device.TxPdo.Add(_);
                }
            });

            //Yet we still need to sort these pdos because the module will not give index based on order
            if (pdos.RxPdos.Any())
            {
                device.RxPdo.Sort(ComparePdos());
            }

            if (pdos.TxPdos.Any())
            {
                device.TxPdo.Sort(ComparePdos());
            }
        }

        private static Comparison<PdoType> ComparePdos()
        {
            return new Comparison<PdoType>((pdo1, pdo2) => pdo1.Index.Index.CompareTo(pdo2.Index.Index));
        }

        /// <summary>
        /// Sorts in place through Move, keeping the same collection object and raising its change
        /// notifications. Once positions 0 to i-1 hold the first i sorted items, the i-th sorted
        /// item sits at i or later, so moving it to i leaves earlier ones in place.
        /// </summary>
        private static void Sort<T>(this System.Collections.ObjectModel.ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                collection.Move(collection.IndexOf(sortableList[i]), i);
            }
        }

        private static void ExcludeOtherModulePdos(IEnumerable<ModuleType> modules)
        {
            ExcludePdos(modules, module => module.RxPdo.Get());
            ExcludePdos(modules, module => module.TxPdo.Get());
        }

        /// <summary>
        /// Each PDO of the other modules whose index this module does not use itself is added as an
        /// exclude to every PDO of this module. Example: module A with 0x1600 and module B with
        /// 0x1610 end with A's PDO excluding 0x1610 and B's excluding 0x1600.
        /// </summary>
        private static void ExcludePdos(IEnumerable<ModuleType> modules, System.Func<ModuleType, IEnumerable<PdoType>> getPdos)
        {
            var allPdos = modules.SelectMany(getPdos).ToList();
            foreach (var module in modules)
            {
                allPdos.ForEach(pdo =>
                {
                    var pdosOfTheModule = getPdos(module);
                    if (pdosOfTheModule.Any(b => b.Index.Index == pdo.Index.Index))
                    {
                        return;
                    }

                    getPdos(module).ForEach(b => b.AddExcludePdo(pdo.Index.Index));
                });
            }
        }
    }

    public class PdosFromModules
    {
        public List<PdoType> RxPdos { get; } = new List<PdoType>();
        public List<PdoType> TxPdos { get; } = new List<PdoType>();

        /// <summary>
        /// Duplicates are judged by index alone; the first PDO added at an index stays and later
        /// ones from other modules are dropped.
        /// </summary>
        public void AddPdosInModule(ModuleType module)
        {
            foreach (var pdo in module.RxPdo.Get())
            {
                if (!RxPdos.Any(b => b.Index.Index == pdo.Index.Index))
                {
                    RxPdos.Add(pdo);
                }
            }

            foreach (var pdo in module.TxPdo.Get())
            {
                if (!TxPdos.Any(b => b.Index.Index == pdo.Index.Index))
                {
                    TxPdos.Add(pdo);
                }
            }
        }
    }
}
