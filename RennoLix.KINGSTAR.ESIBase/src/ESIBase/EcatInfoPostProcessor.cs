using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    /// <summary>
    /// Postprocesses results of ESIParser to prepare them KS APIs usage.
    /// One main example of such preparation is moving information from modules to actual devices.
    /// </summary>
    public static class EcatInfoPostProcessor
    {
        /// <summary>
        /// Postprocesses results of ESIParser to A) merge Fixed-slad modules to parent(s) that supports it, B) merge Control mode modules to Drive (axis) devices that supports them.
        /// This method should be called before any other operation is performed on results of ESIParser.
        /// </summary>
        /// <param name="ecatInfo">ESI Parser object to be prepared.</param>
        /// <returns>Dictionary to map KSDevice to its corresponding object settings(dictionary entries, sdo etc.) </returns>
        public static Dictionary<DeviceType, DictionaryObjectMappings> MergeModulesToParentDeviceIfNecessary(EtherCATInfo ecatInfo)
        {
            // The control word flag must be set on every module before any merge, because the
            // mergers run after this loop.
            foreach (var module in ecatInfo.Modules)
            {
                module.KS.IsControlWordModule = IsControlWordModule(module);
            }

            // Devices are keyed by reference, so two devices that compare equal still get separate
            // mappings.
            var dict = new Dictionary<DeviceType, DictionaryObjectMappings>(ReferenceEqualityComparer.Instance);
            foreach (var device in ecatInfo.Devices)
            {
                var mapping = new DictionaryObjectMappings(device.Dictionaries);
                FixedSlotModuleMerger.MergeFixedSlotModuleToDevice(ecatInfo.Modules, device, mapping);
                dict.Add(device, mapping);
            }

            // Control mode merges run only after every device has its fixed-slot modules merged
            // and a mapping in the dictionary.
            foreach (var device in ecatInfo.Devices)
            {
                AxisSlotModulesMerger.MergeControlModeModulesToDrive(ecatInfo.Modules, device, dict[device]);
            }

            return dict;
        }

        public static bool IsControlWordModule(ModuleType module)
        {
            return module.RxPdo.Get().SelectMany(pdo => pdo.Entry.Get()).Any(_ =>
             {
                 var controlword = KSSupportedEntry.O_ControlWord.GetHardCodedInfo();
                 // Matches the control word by object index or by name without regard to case;
                 // entries with no name match only by index.
                 return (_.IndexValue == controlword.Index) || _.Name?.ToUpper() == controlword.Name.ToUpper();
             });
        }
    }
}
