/*
 * Fills the custom section of a converted device or module from the older device description it
 * replaces. For a device, flags, cycle times, resolution object, slot increments and over-travel
 * settings are copied first, with defaults where old parts are absent. Derived values then follow
 * in order: channel count and profile type, process data, filtered init commands, process-data
 * init commands built from that process data, the first DC op mode and extra settings. A module
 * only gets its display name and two lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESI42;
using ESIParser;
using ESIBase43;
using ESIBase;
using DeviceType = ESIParser.DeviceType;
using ModuleType = ESIParser.ModuleType;
using KSCoEInitCommand = ESIParser.KSCoEInitCommand;
using DeviceTypeSm = ESIParser.DeviceTypeSm;
using PdoTypeEntry = ESI42.PdoTypeEntry;
using OpMode = ESIParser.OpMode;
using RennoLix.KINGSTAR.AppCore;

namespace ESIConvert
{
    public static class DeviceConverter
    {
        public static void CopyCustomData(DeviceType device, KSDeviceType oldDevice)
        {
            // Assigning a new info object discards any earlier one held on the device before the
            // copies below.
            device.VendorSpecific.KSDeviceInfo = new KSDeviceInfo();
            device.KS.IsDrive = oldDevice.IsDrive;
            device.KS.DisplayName = oldDevice.DisplayName;
            device.KS.MinimumCycleTime = oldDevice.MinimumCycleTime;
            device.KS.CycleTimeInterval = oldDevice.CycleTimeInterval;
            device.KS.DefaultResolution = oldDevice.DefaultResolution;
            // Each missing old part (resolution, slots, mailbox) falls back to zero or false
            // rather than throwing.
            device.KS.ResolutionObjectIndex = oldDevice.Resolution?.Index?.Index ?? 0;
            device.KS.ResolutionObjectSubIndex = oldDevice.Resolution?.SubIndex ?? 0;
            device.KS.ResolutionObjectBitLen = oldDevice.Resolution?.BitLen ?? 0;
            device.KS.SlotObjectIndexIncrement = oldDevice.Slots?.SlotIndexIncrement ?? 0;
            device.KS.SlotPdoIndexIncrement = oldDevice.Slots?.SlotPdoIncrement ?? 0;
            device.KS.DownloadModuleAddressList = oldDevice.Slots?.DownloadModuleAddressList ?? false;
            device.KS.DownloadModuleIdentList = oldDevice.Slots?.DownloadModuleIdentList ?? false;
            device.KS.DownloadModuleIdentListUsingCompleteAccess = oldDevice.Mailbox?.CoE?.CompleteAccess == true;
            // Negative offsets are stored as 0, but the support flags below test the raw value, so
            // -1 gives offset 0 with support off, while 5 gives 5 with support on.
            device.KS.PotOffset = Math.Max(0, oldDevice.PotOffset);
            device.KS.NotOffset = Math.Max(0, oldDevice.NotOffset);
            device.KS.IsResolutionObjectSupported = oldDevice.Resolution != null;
            // One channel per slot, but at least one for a drive: a drive without slots gives 1, a
            // non-drive with three slots gives 3, and a non-drive without slots gives 0.
            device.KS.DriveChannelCount = Math.Max(oldDevice.Slots?.Slot?.Get().Count() ?? 0, oldDevice.IsDrive ? 1 : 0);
            device.KS.IsPositiveOverTravelSupported = oldDevice.PotOffset >= 0;
            device.KS.IsNegativeOverTravelSupported = oldDevice.NotOffset >= 0;
            device.KS.IsPotInverted = oldDevice.OtReverse;
            device.KS.IsNotInverted = oldDevice.OtReverse;
            device.KS.MotionProtocol = !oldDevice.IsDrive ? MotionProtocol.None : (MotionProtocol)oldDevice.MotionProtocol;
            device.KS.IsModularDeviceProfileType = !oldDevice.IsDrive && oldDevice.Slots?.Slot?.Get().Count() > 0;
            device.KS.ModularDeviceProfileType = oldDevice.IsDrive ? ModularDeviceProfileType.None : (ModularDeviceProfileType)oldDevice.MotionProtocol;
            // A modular non-drive whose cast protocol value maps to None is promoted to the
            // Standard profile.
            if (device.KS.IsModularDeviceProfileType && device.KS.ModularDeviceProfileType == ModularDeviceProfileType.None)
            {
                device.KS.ModularDeviceProfileType = ModularDeviceProfileType.Standard;
            }

            var objectMappings = new DictionaryObjectMappings(device.Dictionaries);
            // Drives reuse the old device's process data; other devices generate it from the
            // dictionary mappings and available entries, which take the channel count and slot
            // increment assigned above.
            device.KS.ProcessData = device.KS.IsDrive ? ProcessDataConverter.GetProcessData(oldDevice, device, device.KS.IsMdpIO) :
                KSProcessDataGenerator.GenerateFromEsiDevice(device.KS.IsDrive, device, objectMappings, device.KS.IsMdpIO,
                    AvailableEntriesGeneratorBase.GetAvailableEntryMappings(objectMappings, device.PDOs, device.KS.DriveChannelCount, device.KS.SlotObjectIndexIncrement));
            // Keeps only the CoE init commands whose index is not among the sync-manager init
            // indexes.
            device.KS.DefaultAndUserInitCmds = FilterPdoAssignmentCommands((device.Mailbox?.CoE?.InitCmd).Get(), device.Sm).ToSmartCollection();
            // Must run after ProcessData is set, because these init commands are derived from it.
            device.KS.ProcessDataInitCmds = ProcessDataInitCmdsGenerator.GetProcessDataInitCmds(device.Sm, new CoEInfo(device.Mailbox?.CoE), device.KS.ProcessData, device.KS.IsDrive, device.KS.IsModularDeviceProfileType);

            // Falls back to an empty op mode when the device has no DC section or no op modes.
            device.KS.SelectedOpMode = device.Dc?.OpMode.Get().FirstOrDefault() ?? new OpMode();
            device.KS.AdditionalSettings = GetAdditionalSettings(oldDevice.SupportedAxisModes, oldDevice.MopReadonly);
        }

        public static void CopyCustomData(ModuleType module, KSModuleType oldModule)
        {
            module.VendorSpecific.KSModuleInfo = new KSModuleInfo();
            module.KS.DisplayName = oldModule.DisplayName;
            module.KS.InputLength = oldModule.InputLength;
            module.KS.OutputLength = oldModule.OutputLength;
        }

        private static IEnumerable<KSCoEInitCommand> FilterPdoAssignmentCommands(IEnumerable<KSCoEInitCommand> cmds, IEnumerable<DeviceTypeSm> sms)
        {
            // The sync managers are wrapped without any PDO list only so the helper can report
            // which init-command indexes belong to them.
            var smInitIndexes = CoeCommandHelper.GetIoSmInitCmdIndexes(sms.Select(sm => (ISyncMangerType)new SyncManagerWithPdo(sm.Sm, null)).ToList());

            return cmds.Where(cmd => !smInitIndexes.Contains(cmd.Index));
        }

        private static SmartCollection<KSSetting> GetAdditionalSettings(PdoTypeEntry supportedAxisModes, PdoTypeEntry mopReadonly)
        {
            // Returns null, not an empty collection, when neither entry exists.
            if (supportedAxisModes == null && mopReadonly == null)
            {
                return null;
            }

            var settings = new SmartCollection<KSSetting>();

            if (supportedAxisModes != null)
            {
                // The value is the entry's BitLen in uppercase hexadecimal, so 16 becomes "10".
                settings.Add(new KSSetting { Key = "Supported Axis Modes", Value = $"{supportedAxisModes.BitLen.ToString("X")}" });
            }

            if (mopReadonly != null)
            {
                settings.Add(new KSSetting { Key = "mop readonly", Value = $"{mopReadonly.BitLen.ToString("X")}" });
            }

            return settings;
        }
    }
}
