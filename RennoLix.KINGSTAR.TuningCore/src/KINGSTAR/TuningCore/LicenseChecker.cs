/*
 * Compares what a project needs against the licenses in an ILicenseStore and reports every
 * shortfall at once. The checks cover fieldbus, motion level, high-speed cycle, hot connect, cable
 * redundancy, multiple masters and motion axis count. One overload reads a saved SubsystemData and
 * the other reads the live configuration objects. Both gather messages into a list, show them in a
 * single dialogue and return false if any were found. Required motion level and axis tier come
 * from private helpers that exist in matching pairs for the two data shapes.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Helper class for license enforcement.
    /// </summary>
    public static class LicenseChecker
    {
        /// <summary>
        /// Returns true if all requirements are satisfied. Otherwise, shows
        /// a message box and returns false.
        /// </summary>
        public static bool CheckLicenses(
            SubsystemData subsystemData,
            ILicenseStore licenseStore,
            ILicenseErrorDialogueService licenseErrorDialogueService,
            string licenseMessage,
            int kingstarInstance)
        {
            // Every check runs even after a failure, so the dialogue lists all missing licenses
            // and not just the first.
            List<string> messagesToDisplay = new List<string>();

            if (!licenseStore.CurrentLicenses.IsFieldBusLicensed)
            {
                messagesToDisplay.Add(LAN.FIELDBUS_LICENSE);
            }

            // The context text says why the level is needed; it is appended after a single space
            // only when it is not empty.
            var motionLicenseLevel = RequiredMotionLicenseLevel(subsystemData);
            if (motionLicenseLevel.level > licenseStore.CurrentLicenses.MotionLevel)
            {
                var condition = string.IsNullOrEmpty(motionLicenseLevel.moreContextInformation) ? "" : $" {motionLicenseLevel.moreContextInformation}";
                messagesToDisplay.Add(string.Format(LAN.MOTION_LICENSE_LV_N, motionLicenseLevel.level) + condition);
            }

            if (subsystemData.Cycle.IsHighSpeedLicenseRequired() && !licenseStore.CurrentLicenses.IsHighSpeedLicensed)
            {
                messagesToDisplay.Add(LAN.HIGH_SPEED_LICENSE);
            }

            if (subsystemData.HotConnect && !licenseStore.CurrentLicenses.IsHotConnectLicensed)
            {
                messagesToDisplay.Add(LAN.HOT_CONNECT_LICENSE);
            }

            if (subsystemData.Redundancy && !licenseStore.CurrentLicenses.IsCableRedundancyLicensed)
            {
                messagesToDisplay.Add(LAN.REDUNDANCY_LICENSE);
            }

            // Instance 0 never needs the multi-master license; any other instance number does.
            if (kingstarInstance != 0 && !licenseStore.CurrentLicenses.IsMultiMasterLicensed)
            {
                messagesToDisplay.Add(LAN.MULTIPLE_MASTER_LICENSE);
            }

            string axesLicenseResult = CheckAxesLicense(licenseStore, subsystemData.Axes);
            if (!string.IsNullOrEmpty(axesLicenseResult))
            {
                messagesToDisplay.Add(axesLicenseResult);
            }

            // This is the only place the dialogue is shown, once, with all messages; false tells
            // the caller to stop.
            if (messagesToDisplay.Count > 0)
            {
                licenseErrorDialogueService.ShowDialogue(messagesToDisplay, licenseMessage);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true if all requirements are satisfied. Otherwise, shows
        /// a message box and returns false.
        /// </summary>
        public static bool CheckLicenses(
            ISubsystemConfig subsystemConfig,
            IModules modules,
            ICamObjectRepository camObjectRepository,
            ILicenseStore licenseStore,
            ILicenseErrorDialogueService licenseErrorDialogueService,
            string licenseMessage,
            bool skipCheckingMotionAxes,
            int kingstarInstance)
        {
            List<string> messagesToDisplay = new List<string>();

            if (!licenseStore.CurrentLicenses.IsFieldBusLicensed)
            {
                messagesToDisplay.Add(LAN.FIELDBUS_LICENSE);
            }

            // Unlike the SubsystemData overload, no context text is appended to the motion level
            // message.
            int motionLicenseLevel = RequiredMotionLicenseLevel(modules, camObjectRepository, skipCheckingMotionAxes);
            if (motionLicenseLevel > licenseStore.CurrentLicenses.MotionLevel)
            {
                messagesToDisplay.Add(string.Format(LAN.MOTION_LICENSE_LV_N, motionLicenseLevel));
            }

            if (subsystemConfig.Cycle.ConfigValue.IsHighSpeedLicenseRequired() && !licenseStore.CurrentLicenses.IsHighSpeedLicensed)
            {
                messagesToDisplay.Add(LAN.HIGH_SPEED_LICENSE);
            }

            if (subsystemConfig.HotConnect.ConfigValue && !licenseStore.CurrentLicenses.IsHotConnectLicensed)
            {
                messagesToDisplay.Add(LAN.HOT_CONNECT_LICENSE);
            }

            if (subsystemConfig.Redundancy.ConfigValue && !licenseStore.CurrentLicenses.IsCableRedundancyLicensed)
            {
                messagesToDisplay.Add(LAN.REDUNDANCY_LICENSE);
            }

            if (kingstarInstance != 0 && !licenseStore.CurrentLicenses.IsMultiMasterLicensed)
            {
                messagesToDisplay.Add(LAN.MULTIPLE_MASTER_LICENSE);
            }

            // With skipCheckingMotionAxes set, the axis count check is skipped. In the level
            // helper, only cam objects can then raise the required level.
            if (!skipCheckingMotionAxes)
            {
                string axesLicenseResult = CheckAxesLicense(licenseStore, modules.Axes);
                if (!string.IsNullOrEmpty(axesLicenseResult))
                {
                    messagesToDisplay.Add(axesLicenseResult);
                }
            }

            if (messagesToDisplay.Count > 0)
            {
                licenseErrorDialogueService.ShowDialogue(messagesToDisplay, licenseMessage);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Cam tables are checked first and need level 2 even when no axis is in a motion mode.
        /// Otherwise any axis whose initial control mode is a motion mode needs level 1, and a
        /// project with neither needs level 0.
        /// </summary>
        private static (int level, string moreContextInformation) RequiredMotionLicenseLevel(SubsystemData subsystemData)
        {
            if (subsystemData.CamTables.Count > 0)
            {
                return (2, LAN.FOR_CAM);
            }

            if (subsystemData.Axes.Any(axisData => axisData.InitialControlMode.IsMotionMode()))
            {
                return (1, LAN.FOR_MOTION_AXIS);
            }

            return (0, "");
        }

        private static int RequiredMotionLicenseLevel(IModules modules, ICamObjectRepository camObjectRepository, bool skipCheckingMotionAxes)
        {
            // Basically, license level is determined by the applied motions after loading finishes. 
            // However, since we're downloading by axis, the applied motions won't change as this is
            // not like downloading to kernel. We will just use the data from the basic configuration
            // to determine the desired license level.
            if (camObjectRepository.CamObjects.Count > 0)
            {
                return 2;
            }

            // Level 1 is returned on the first axis configured as Motion, so the remaining axes
            // are not visited.
            if (!skipCheckingMotionAxes)
            {
                foreach (var axisModel in modules.Axes)
                {
                    if (axisModel.AxisConfig.AxisMode_ConfigValue == AxisMode.Motion)
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns null when the motion axis count is within the licensed maximum; otherwise it
        /// names the smallest axis tier that covers the count. For example, 10 motion axes against
        /// a maximum of 8 fail the limit, pass over the 8 tier and report the 16-axis license,
        /// while 40 axes report the unlimited license.
        /// </summary>
        private static string CheckAxesLicense(
            ILicenseStore licenseStore,
            List<AxisData> axes)
        {
            string messageToDisplay = null;

            int motionAxisCount = axes.Count(a => a.InitialControlMode.IsMotionMode());
            if (motionAxisCount > licenseStore.CurrentLicenses.MaxMotionAxisCount)
            {
                if (motionAxisCount <= 8)
                {
                    messageToDisplay = string.Format(LAN.N_AXES_LICENSE, 8);
                }
                else if (motionAxisCount <= 16)
                {
                    messageToDisplay = string.Format(LAN.N_AXES_LICENSE, 16);
                }
                else if (motionAxisCount <= 32)
                {
                    messageToDisplay = string.Format(LAN.N_AXES_LICENSE, 32);
                }
                else
                {
                    messageToDisplay = LAN.UNLIMITED_AXES_LICENSE;
                }
            }

            return messageToDisplay;
        }

        /// <summary>
        /// Same tiers as the SubsystemData form, but here an axis counts when its configured axis
        /// mode is Motion.
        /// </summary>
        private static string CheckAxesLicense(
            ILicenseStore licenseStore,
            IEnumerable<AxisCamp> axes)
        {
            string messageToDisplay = null;

            int motionAxisCount = axes.Count(a => a.AxisConfig.AxisMode_ConfigValue == AxisMode.Motion);
            if (motionAxisCount > licenseStore.CurrentLicenses.MaxMotionAxisCount)
            {
                if (motionAxisCount <= 8)
                {
                    messageToDisplay = string.Format(LAN.N_AXES_LICENSE, 8);
                }
                else if (motionAxisCount <= 16)
                {
                    messageToDisplay = string.Format(LAN.N_AXES_LICENSE, 16);
                }
                else if (motionAxisCount <= 32)
                {
                    messageToDisplay = string.Format(LAN.N_AXES_LICENSE, 32);
                }
                else
                {
                    messageToDisplay = LAN.UNLIMITED_AXES_LICENSE;
                }
            }

            return messageToDisplay;
        }
    }
}
