/*
 * Gathers dictionary objects and data types from the modules assigned to each slot and adds them
 * to the device's first dictionary. Each object's index is shifted by its slot's increments, and
 * each object and data type is tagged with its slot index. GetDictionaryItemsToMerge gathers and
 * adjusts the items, and Merge then inserts them. The module's own object and data type instances
 * are changed in place and added directly, so gathering the same modules twice would shift their
 * indexes twice.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    /// <summary>
    /// Carries the gathered items from GetDictionaryItemsToMerge to Merge, in slot order and then
    /// module order.
    /// </summary>
    public class DictionaryItemsFromModules
    {
        public List<ObjectType> Objects { get; } = new List<ObjectType>();
        public List<DataTypeType> DataTypes { get; } = new List<DataTypeType>();
    }
    public static class ModulesDictionaryMerger
    {
        public static DictionaryItemsFromModules GetDictionaryItemsToMerge(IEnumerable<SlotMergeInfo> slotMergeInfos)
        {
            var dictItemsFromModules = new DictionaryItemsFromModules();

            foreach (var slotMergeInfo in slotMergeInfos)
            {
                AddObjectsInInfo(slotMergeInfo, dictItemsFromModules);
                AddDataTypesInInfo(slotMergeInfo, dictItemsFromModules);
            }

            return dictItemsFromModules;
        }

        private static void AddObjectsInInfo(SlotMergeInfo slotMergeInfo, DictionaryItemsFromModules itemsFromModules)
        {
            // Every module's objects in the slot get the same increments, because the increments
            // come from the slot info and not from the module.
            foreach (var moduleObject in slotMergeInfo.Modules.SelectMany(module => module.DictionaryObjects))
            {
                AddIncrements(moduleObject, slotMergeInfo);
                moduleObject.KSFromSlotIndex = slotMergeInfo.SlotIndex;
                itemsFromModules.Objects.Add(moduleObject);
            }
        }

        /// <summary>
        /// Objects with index value 0 are left unshifted, as init commands are.
        /// </summary>
        private static void AddIncrements(ObjectType moduleObject, SlotMergeInfo slotMergeInfo)
        {
            if (moduleObject.IndexValue == 0)
            {
                return;
            }

            // For example, an index of 0x6000 with IndexDependOnSlot and a SlotIndexIncrement of
            // 0x800 becomes 0x6800. If the object is also group-dependent and
            // SlotGroupIndexIncrement is 0x10, it becomes 0x6810.
            moduleObject.Index.Index += moduleObject.IndexDependOnSlot ? slotMergeInfo.SlotIndexIncrement : 0;
            moduleObject.Index.Index += moduleObject.IndexDependOnSlotGroup ? slotMergeInfo.SlotGroupIndexIncrement : 0;
        }

        private static void AddDataTypesInInfo(SlotMergeInfo slotMergeInfo, DictionaryItemsFromModules itemsFromModules)
        {
            foreach (var dataType in slotMergeInfo.Modules.SelectMany(module => module.DictionaryTypes))
            {
                // Data types are tagged with the slot but keep their names, so the name check in
                // Merge sees identical names from different slots as one type.
                dataType.KSFromSlotIndex = slotMergeInfo.SlotIndex;
                itemsFromModules.DataTypes.Add(dataType);
            }
        }

        public static void Merge(DictionaryItemsFromModules dictionaryItems, DeviceType device, DictionaryObjectMappings objectMappings)
        {
            // Creates the profile and dictionary only when there is something to add, so an empty
            // merge leaves the device structure alone.
            if (dictionaryItems.Objects.Any() || dictionaryItems.DataTypes.Any())
            {
                EnsureDictionaryNotNull(device);
            }

            // When both lists are empty, this value may be null, but neither block below reads it
            // and both loops run zero times.
            DictionaryType dictionary = device.FirstDictionary;

            if (dictionaryItems.Objects.Any())
            {
                if (dictionary.Objects == null)
                {
                    dictionary.Objects = new DictionaryTypeObjects();
                }

                if (dictionary.Objects.Object == null)
                {
                    dictionary.Objects.Object = new System.Collections.ObjectModel.ObservableCollection<ObjectType>();
                }
            }

            if (dictionaryItems.DataTypes.Any())
            {
                if (dictionary.DataTypes == null)
                {
                    dictionary.DataTypes = new DictionaryTypeDataTypes();
                }

                if (dictionary.DataTypes.DataType == null)
                {
                    dictionary.DataTypes.DataType = new System.Collections.ObjectModel.ObservableCollection<DataTypeType>();
                }
            }

            // If the incoming list itself holds two objects with the same shifted index, only the
            // first is added, because the check also reads the device list that grew on earlier
            // passes.
            foreach (ObjectType obj in dictionaryItems.Objects)
            {
                // The object is skipped when the mappings already know its index after the offset.
                // It is also skipped when the device's list already holds an object with that index.
                if (!objectMappings.IndexToDictionaryObjects.ContainsKey(obj.Index.Index)
                    && !device.FirstDictionary.Objects.Object.Any(existing => existing.Index.Index == obj.Index.Index))
                {
                    device.FirstDictionary.Objects.Object.Add(obj);
                }
            }

            foreach (DataTypeType dataType in dictionaryItems.DataTypes)
            {
                // Data types are matched by name only and are never offset per slot.
                if (!objectMappings.TypeNameToDataType.ContainsKey(dataType.Name)
                    && !device.FirstDictionary.DataTypes.DataType.Any(existing => existing.Name == dataType.Name))
                {
                    device.FirstDictionary.DataTypes.DataType.Add(dataType);
                }
            }
        }

        /// <summary>
        /// Makes sure the first profile has a dictionary. This assumes FirstDictionary reads from
        /// that same profile.
        /// </summary>
        private static void EnsureDictionaryNotNull(DeviceType device)
        {
            if (device.Profile == null)
            {
                device.Profile = new System.Collections.ObjectModel.ObservableCollection<DeviceTypeProfileType>();
            }

            // A profile is added only when the collection is empty; the dictionary is always
            // placed in the first profile.
            if (!device.Profile.Any())
            {
                device.Profile.Add(new DeviceTypeProfileType());
            }

            if (device.Profile.First().Dictionary == null)
            {
                device.Profile.First().Dictionary = new DictionaryType();
            }
        }
    }
}
