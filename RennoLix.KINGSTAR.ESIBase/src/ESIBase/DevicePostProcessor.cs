/*
 * Fills the KS section of a parsed ESI device with derived settings. PostProcessDevice runs in a
 * fixed order. The channel count comes first, because the slot object and PDO index increments for
 * drives are computed from it. Those increments feed the default available entry mappings, which
 * go into process data generation. The process data then shapes the process data init commands and
 * the sync manager default sizes, and only after that are the FMMUs fixed and reordered to follow
 * the sync managers. The other helpers supply display names, drive detection, channel counting and
 * CoE init command tweaks.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    public static class DevicePostProcessor
    {
        public static void PostProcessDevice(string vendorName, uint vendorId, DeviceType device, DictionaryObjectMappings objectMappings)
        {
            bool isDrive = device.KS.IsDrive;
            device.KS.DisplayName = GetDisplayName(device.Name ?? string.Empty, vendorName);
            device.KS.DriveChannelCount = GetChannelCount(isDrive, device);
            // Drives derive the increment from DriveChannelCount, so that count must already be
            // set; other devices take it from the ESI data.
            device.KS.SlotObjectIndexIncrement = isDrive ? ObjectIndexIncrementGetter.GetObjectIndexIncrementForDrive(device, device.KS.DriveChannelCount) : ObjectIndexIncrementGetter.GetObjectIndexIncrementFromESI(device);
            device.KS.SlotPdoIndexIncrement = isDrive ? PdoIndexIncrementGetter.GetPdoIndexIncrementForDrive(device, device.KS.DriveChannelCount) : PdoIndexIncrementGetter.GetPdoIndexIncrementFromESI(device);
            DefaultAvailableEntryMappings availableEntriesByDefault = AvailableEntriesGeneratorBase.GetAvailableEntryMappings(objectMappings, device.PDOs, device.KS.DriveChannelCount, device.KS.SlotObjectIndexIncrement);
            // Only non-drives can be modular: a non-drive with at least one slot is marked
            // modular, while a drive with slots stays non-modular.
            device.KS.IsModularDeviceProfileType = !isDrive && (device.Slots?.Slot).Get().Count() > 0;
            device.KS.ProcessData = KSProcessDataGenerator.GenerateFromEsiDevice(isDrive, device, objectMappings, device.KS.IsMdpIO, availableEntriesByDefault);
            device.KS.SelectedOpMode = GetFirstAssignActivateDcOpMode((device.Dc?.OpMode).Get());
            // Fixed defaults, not read from the ESI: minimum cycle time and cycle time step are
            // both 1000, and the default resolution is 10000.
            device.KS.MinimumCycleTime = 1000;
            device.KS.CycleTimeInterval = 1000;
            device.KS.DefaultResolution = 10000;
            SetResolutionObject(device.KS, objectMappings);
            // Both over-travel directions are set as supported, with offset 1 for positive and 0
            // for negative.
            device.KS.IsPositiveOverTravelSupported = true;
            device.KS.IsNegativeOverTravelSupported = true;
            device.KS.PotOffset = 1;
            device.KS.NotOffset = 0;
            device.KS.DownloadModuleAddressList = device.Slots?.DownloadModuleAddressList ?? false;
            device.KS.DownloadModuleIdentList = device.Slots?.DownloadModuleIdentList ?? false;
            device.KS.DownloadModuleIdentListUsingCompleteAccess = device.Mailbox?.CoE?.CompleteAccess == true;
            device.KS.MotionProtocol = isDrive ? MotionProtocol.CANopenDS402 : MotionProtocol.None;
            device.KS.ModularDeviceProfileType = device.KS.IsModularDeviceProfileType ? ModularDeviceProfileType.Standard : ModularDeviceProfileType.None;
            // Drops default and user CoE commands aimed at the indexes that CoeCommandHelper
            // derives for the IO sync managers; ProcessDataInitCmds on the next line are built
            // separately from the same sync managers.
            device.KS.DefaultAndUserInitCmds = FilterPdoAssignmentCommands(device.InitCmds, device.Sm).ToSmartCollection();
            device.KS.ProcessDataInitCmds = ProcessDataInitCmdsGenerator.GetProcessDataInitCmds(device.Sm, new CoEInfo(device.Mailbox?.CoE), device.KS.ProcessData, isDrive, device.KS.IsModularDeviceProfileType);
            SmDefaultSizeUpdater.UpdateSmDefaultSizeAndEnableStatus(device.Sm, device.KS.ProcessData.PDOs, device.KS.ProcessData.Type);
            FmmuFixer.RecreateFmmuIfNotMatchSyncManager(device, !device.KS.IsDrive && !device.KS.IsModularDeviceProfileType);
            // Runs after the fixer so the sync manager order applies to the final FMMU list.
            FmmuReorder.Reorder(device.Fmmu, FmmuReorder.GetOrder(device.Sm));

            SetSpecialCoeInitCmdsToAdaptAutomatically(device);

            // Drives of vendor id 441 get a 16-bit PDO entry alignment, replacing whatever process
            // data generation set.
            if (vendorId == 441 && device.KS.IsDrive)
            {
                device.KS.ProcessData.PdoEntryAlignmentInBit = 16;
            }
        }

        private static IEnumerable<KSCoEInitCommand> FilterPdoAssignmentCommands(IEnumerable<KSCoEInitCommand> cmds, IEnumerable<DeviceTypeSm> sms)
        {
            IEnumerable<uint> smInitIndexes = CoeCommandHelper.GetIoSmInitCmdIndexes(sms.Select(sm => (ISyncMangerType)new SyncManagerWithPdo(sm.Sm, null)).ToList());
            return cmds.Where(cmd => !smInitIndexes.Contains(cmd.Index));
        }

        /// <summary>
        /// Joins vendor and device names with a space, cutting each name longer than 32 characters
        /// to its first 31; a name of exactly 32 characters is kept whole. Example: a 40-character
        /// vendor name and "Drive X" give the vendor's first 31 characters, a space and "Drive X".
        /// </summary>
        public static string GetDisplayName(string deviceName, string vendorName)
        {
            var vendor = vendorName.Length > 32 ? vendorName.Substring(0, 31) : vendorName;
            var device = deviceName.Length > 32 ? deviceName.Substring(0, 31) : deviceName;
            return vendor + " " + device;
        }

        /// <summary>
        /// Prefers the first op mode with a nonzero AssignActivate, then the first op mode of any
        /// kind, and falls back to a new OpMode on an empty list, so the result is never null.
        /// </summary>
        private static OpMode GetFirstAssignActivateDcOpMode(IEnumerable<OpMode> opModes)
        {
            OpMode result = opModes.FirstOrDefault(opmode => opmode.AssignActivate != 0);
            if (result != null) return result;
            result = opModes.FirstOrDefault();
            return result ?? new OpMode();
        }

        /// <summary>
        /// A device counts as a drive if its group type has a drive keyword, or if any profile, or
        /// any channel of a profile, has profile number 402.
        /// </summary>
        public static bool GetIsDrive(string groupType, IEnumerable<DeviceTypeProfileType> profiles)
        {
            return DriveGroupTypeVerifier.IsGroupTypeHasDriveKeyword(groupType) || Contains402Profile(profiles);
        }

        private static bool Contains402Profile(IEnumerable<DeviceTypeProfileType> profiles)
        {
            return profiles.Any(profile => profile.ProfileNo == 402 || Contains402ProfileInChannelInfoList(profile));
        }

        private static void SetSpecialCoeInitCmdsToAdaptAutomatically(DeviceType device)
        {
            foreach (KSCoEInitCommand cmd in device.InitCmds)
            {
                // && binds tighter than ||, so this matches index 0x1C22 with sub-index 2, or
                // index 0x60C2 or 0x6050 with any sub-index.
                if (cmd.Index == 0x1C22 && cmd.SubIndex == 0x02 ||
                (cmd.Index == 0x60C2 || cmd.Index == 0x6050))
                {
                    // A command without data gets a new data object so the flag can be set.
                    if (cmd.Data == null) cmd.Data = new CoEInitCmdData();
                    cmd.Data.AdaptAutomatically = true;
                }
            }
        }

        private static void SetResolutionObject(KSDeviceInfo ks, DictionaryObjectMappings objectMappings)
        {
            // The resolution object is fixed at 0x608F sub-index 1, 32 bits wide; it is flagged
            // supported only when the object dictionary has an entry at 0x608F.
            ks.ResolutionObjectIndex = 0x608F;
            ks.ResolutionObjectSubIndex = 1;
            ks.ResolutionObjectBitLen = 32;
            ks.IsResolutionObjectSupported = objectMappings.IndexToDictionaryObjects.ContainsKey(0x608F);
        }

        private static int GetChannelCount(bool isDrive, DeviceType device)
        {
            // When any slot is a built-in axis slot, only those slots are counted; otherwise every
            // slot is counted.
            int countFromSlot = device.SlotList.Any(s => s.IsBuiltInAxisSlot) ? device.SlotList.Where(s => s.IsBuiltInAxisSlot).Count() : device.SlotList.Count();
            int deviceChannelCount;
            int profileChannelCount =
                device.Profile.Get()
                .DefaultIfEmpty(new DeviceTypeProfileType())
                .Max(profile => profile.ChannelCount);
            deviceChannelCount = System.Math.Max(countFromSlot, profileChannelCount);
            // Drives report at least one channel. Example: three slots with no built-in axis slots
            // and a profile channel count of 2 give 3; a drive with no slots and a count of 0
            // gives 1.
            return isDrive ? System.Math.Max(1, deviceChannelCount) : deviceChannelCount;
        }

        internal static bool Contains402ProfileInChannelInfoList(DeviceTypeProfileType profile)
        {
            return profile.ChannelInfo.Get().Any(channel => channel.ProfileNo == 402);
        }
    }
}
