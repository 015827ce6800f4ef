using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
public static class ModularDriveProcessor
{
	#region Public

	/// <summary>
	/// Adds to device all information from the modules
	/// </summary>
	/// <param name="modules">Source of information in device</param>
	/// <param name="device">Device which needs to be extended with modules information</param>
	public static void MergeControlModeModulesToDrive(
		IEnumerable<ModuleType> modules, DeviceType device, DictionaryObjectMappings objectMappings)
	{
		if (device.Slots == null)
		{
			return;
		}

		IdentifyAxisSlots(device.SlotList, device.Slots, modules);

		// Without any built-in axis slot there is nothing to merge, so the device is left
		// unchanged.
		if (!device.SlotList.Any(b => b.IsBuiltInAxisSlot))
		{
			return;
		}

		var dataToMerge = GetDataToMergeFromModules(device, modules);

		// PDOs, init commands and dictionary items are all gathered before any merger writes to
		// the device.
		ModulesPdosMerger.Merge(dataToMerge.PDOs, device);
		ModulesInitCmdsMerger.Merge(dataToMerge.Cmds, device);
		ModulesDictionaryMerger.Merge(dataToMerge.DictionaryItems, device, objectMappings);
	}

	/// <summary>
	/// Searches through the slots of device and tags IsBuiltInAxisSlot property for drive axes that are built-in in device
	/// (have control word and status word but don't need to be assembled from modules)
	/// No requirements to local axes
	/// </summary>
	/// <param name="slots">Slots of the device</param>
	/// <param name="modules">Modules required to make identification of built-in drive axes</param>
	public static void IdentifyAxisSlots(IReadOnlyList<SlotType> slots, DeviceTypeSlots slotsInfo, IEnumerable<ModuleType> modules)
	{
		var axisModules = modules.Where(m => m.KS.IsControlWordModule).ToList();
		var controlWordSlots = slots.Where(slot => axisModules.Any(m => slot.IsCompatibleTo(m)));

		// If there is only one slot then slot pdo increment doesn't matter. Otherwise - it should
		// If there are more than 1 slot in slot-group then pdo increment doesn't matter. In case of
		//  equal SlotGroupPdoIncrement and SlotPdoIncrement values, group has priority
		controlWordSlots
			.Where(slot => slot.MinInstances == 1 && slot.MaxInstances == 1)
			.Where
				(
				slot =>
				{
					var slotPdoIncrement = GetIncrement(slotsInfo.SlotPdoIncrement, slot.SlotPdoIncrement);

					var isMatchingPdoIncrementRule = slotPdoIncrement > 0;

					var slotGroupPdoIncrement = GetIncrement(slotsInfo.SlotGroupPdoIncrement, slot.SlotGroupPdoIncrement);

					// Counts over all control-word slots, not only single-instance ones, so a
					// group shared with a multi-instance slot fails the group rule.
					var modulesInSlotGroup = controlWordSlots.Count(b => b.SlotGroup == slot.SlotGroup);

					// The group increment only marks the slot when it is the sole control-word
					// slot in its group; otherwise the slot increment must decide.
					var isMatchingGroupRule = slotGroupPdoIncrement > 0 && modulesInSlotGroup == 1;

					return isMatchingPdoIncrementRule || isMatchingGroupRule;
				}
				).ForEach(slot => slot.IsBuiltInAxisSlot = true);
	}

	/// <summary>
	/// Assemble needed data in save-to-device processor objects based on
	///  device and modules content
	/// </summary>
	public static DataToMergeToDevice GetDataToMergeFromModules(DeviceType device, IEnumerable<ModuleType> modules)
	{
		var slotMergeInfo = SlotMergeInfoGetter.GetAxisSlotModulesList(device, modules).ToList();

		var dataToMerge = new DataToMergeToDevice
		{
			PDOs = ModulesPdosMerger.GetPdosToMerge(slotMergeInfo),
			Cmds = ModulesInitCmdsMerger.GetInitCmdsToMerge(slotMergeInfo),
			DictionaryItems = ModulesDictionaryMerger.GetDictionaryItemsToMerge(slotMergeInfo)
		};

		return dataToMerge;
	}

	/// <summary>
	/// Gets increment value which should be applied for PDO identifiers in slot
	/// </summary>
	/// <param name="globalIncrement">Global setting of increment</param>
	/// <param name="singleSlotIncrement">Single slot setting of increment</param>
	/// <returns>Increment which should be applied to PDO identifiers in slot</returns>
	public static uint GetIncrement(int globalIncrement, int singleSlotIncrement)
	{
		// A slot-level value other than -1 always overrides the global one, even 0; -1 means "not
		// set" at either level, and an unset global falls back to 0.
		if (singleSlotIncrement != -1)
		{
			// A negative slot value other than -1 wraps to a large uint here, so it passes any ">
			// 0" check.
			return (uint)singleSlotIncrement;
		}

		if (globalIncrement == -1)
		{
			return 0;
		}

		return (uint)globalIncrement;
	}

	#endregion
}
}
