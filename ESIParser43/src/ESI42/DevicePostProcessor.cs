/*
 * Applies a fixed sequence of fix-ups that completes one imported device. Each PDO's bit length is
 * summed from its entries first, ahead of the steps that take the PDO list. The input and output
 * sync managers returned by SmProcessor are handed on to the one-byte-mode step. Profile numbers
 * are copied up from channels before the drive test, which looks for profile 402. Drives with a
 * CoE mailbox get one-byte mode and a PDO configuration, and other CoE devices go to the PDO
 * assignment step. Drives also get slots, and cycle-time defaults and the automatic-adapt flags
 * come last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
	public static class DevicePostProcessor
	{
        public const string GROUP_TYPE_DRIVE = "Drive";
        public const string GROUP_TYPE_MODULE = "MODULE";
        public static void PostProcessDevice(EtherCATInfo eactImport, KSDeviceType device)
		{
			device.DisplayName = string.IsNullOrEmpty(device.DisplayName) ? GetDisplayName(device.Name, eactImport.Vendor.Name) : device.DisplayName;

			// Union merges Tx and Rx PDOs and drops repeated items, so a PDO object listed twice
			// is processed once.
			IEnumerable<KSPdoType> allPdos = device.TxPdo.Get<KSPdoType>().Union(device.RxPdo.Get<KSPdoType>());

            ModulePostProcessor.UpdatePdoBitLenByItsEntries(allPdos);

            AssignmentEntriesUpdator.UpdateKsAssignmentEntries(allPdos);

            KeepOnlyFirstAssignActiveDcOpMode(device.Dc?.OpMode);

            SmProcessor.UpdateSmDefaultSizeByPdo(device.Sm, allPdos, out DeviceTypeSm inputSm, out DeviceTypeSm outputSm);

            UpdateDeviceProfileNoByItsChannel(device);

            bool isDrive = GetIsDriveAndUpdateGroupType(device);

            if (device.Mailbox?.CoE != null)
            {
                if (isDrive)
                {
                    SmOneByteModeProcessor.SetOneByteMode(device, inputSm, outputSm);
                    KsPdoConfigurationUpdator.UpdateKsPdoConfiguration(device);
                }
                else
                {
                    CoeInitAssignmentCmdProcessor.UpdateCoeInitCmdsForPdoAssignmentForIO(device);
                }
            }

            if (isDrive)
            {
                // Set the slots and slotIndexInc if it is a drive.
                SlotsProcessor.UpdateSlotsAndSlotIncrements(device);
            }
            UpdateMinimumCycle(device, isDrive);
            SetSpecialCoeInitCmdsToAdaptAutomatically(device);
        }

        public static string GetDisplayName(string deviceName, string vendorName)
        {
            // A vendor name over 32 characters is cut to 31, and a device name over 32 is cut to
            // 32. A 40-character vendor and a 10-character device give 31 + 1 + 10 = 42
            // characters.
            string shortVendorName = vendorName.Length > 32 ? vendorName.Substring(0, 31) : vendorName;
            string shortDeviceName = deviceName.Length > 32 ? deviceName.Substring(0, 32) : deviceName;
            return shortVendorName + " " + shortDeviceName;
        }

        private static void KeepOnlyFirstAssignActiveDcOpMode(IList<OpMode> opModes)
        {
            if (opModes.Get<OpMode>().Count() == 0)
            {
                return;
            }
            // Keeps a single DC op mode: the first one with a positive AssignActivate, or the
            // first in the list when none has one. The chosen item is held before Clear so it can
            // be added back.
            var opmode = opModes.FirstOrDefault((OpMode o) => o.AssignActivate > 0);

            if (opmode != null)
            {
                opModes.Clear();
                opModes.Add(opmode);
                return;
            }
            var opMode = opModes[0];
            opModes.Clear();
            opModes.Add(opMode);
            return;
        }

        private static void UpdateDeviceProfileNoByItsChannel(DeviceType device)
        {
            foreach (DeviceTypeProfileType profile in device.Profile.Get<DeviceTypeProfileType>())
            {
                foreach (ChannelInfo channelInfo in profile.ChannelInfo.Get<ChannelInfo>())
                {
                    // Zero channel numbers are skipped and the last non-zero one wins: channels of
                    // 0, 402 and 0 leave the profile at 402.
                    if (channelInfo.ProfileNo != 0)
                    {
                        profile.ProfileNo = channelInfo.ProfileNo;
                    }
                }
            }
        }

        private static bool GetIsDriveAndUpdateGroupType(KSDeviceType device)
        {
            var groupType = device.GroupType.ToLower();
            // The test runs on the lowercased text. "ServoAxis" counts as a drive through "servo",
            // and since it lacks "drive" it becomes "ServoAxisDrive".
            bool isDrive = groupType.Contains("drive") || groupType.Contains("axis") || groupType.Contains("servo") || IsAnyProfile402(device);
            if (isDrive)
            {
                if (!groupType.Contains("drive"))
                {
                    device.GroupType += GROUP_TYPE_DRIVE;
                }
            }
            return isDrive;
        }

        private static bool IsAnyProfile402(KSDeviceType device)
        {
            return device.Profile.Get<DeviceTypeProfileType>().Any((DeviceTypeProfileType profile) => profile.ProfileNo == 402 || profile.ChannelInfo.Get<ChannelInfo>().Any((ChannelInfo channel) => channel.ProfileNo == 402));
        }

        private static void UpdateMinimumCycle(KSDeviceType device, bool isDrive)
        {
            if (device.MinimumCycleTime == 0)
            {
                // Only an unset (zero) cycle time is filled: 250 for drives and 500 for other
                // devices.
                device.MinimumCycleTime = isDrive ? 250 : 500;
            }
        }

        private static void SetSpecialCoeInitCmdsToAdaptAutomatically(KSDeviceType device)
        {
            foreach (KSCoEInitCommand cmd in (device.Mailbox?.CoE?.InitCmd).Get<KSCoEInitCommand>())
            {
                // Flags init commands for 0x1C32 sub-index 2 and for any sub-index of 0x60C2 and
                // 0x6060. Data is created when it is null so the flag has a place to go.
                if ((cmd.Index == 0x1C32U && cmd.SubIndex == 2U) || cmd.Index == 0x60C2U || cmd.Index == 0x6060U)
                {
                    if (cmd.Data == null)
                    {
                        cmd.Data = new CoEInitCmdData();
                    }
                    cmd.Data.AdaptAutomatically = true;
                }
            }
        }

        private static void CompressProfile(KSDeviceType device)
        {
            if (device.Profile?.Count > 0)
            {
                foreach (var profile in device.Profile)
                {
                    profile.VendorSpecific = null;
                    profile.DiagFile = null;
                    profile.DiagMessages = null;
                    profile.Dictionary = null;
                    profile.DictionaryFile = null;
                    profile.Profile = null;
                }
            }
        }
    }
}
