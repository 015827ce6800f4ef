using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Provides a single, non-throwing mapping between AxisMode and McControlMode.
    /// </summary>
    public static class AxisModeHelper
    {
        /// <summary>
        /// Returns true when a live axis state is compatible with the selected AxisMode.
        /// </summary>
        public static bool IsMatch(this AxisMode axisMode, McControlMode controlMode)
        {
            // Manual matches only an axis whose live mode is ModeNotSet; every other AxisMode
            // matches any mode except ModeNotSet.
            if (axisMode == AxisMode.Manual)
            {
                return controlMode == McControlMode.modeManual;
            }

            return controlMode != McControlMode.modeManual;
        }

        /// <summary>
        /// Returns for the given AxisMode the preferred (default) McControlMode.
        /// </summary>
        public static McControlMode GetDefaultControlMode(this AxisMode axisMode)
        {
            // Every AxisMode other than Motion maps to ModeNotSet, so only Motion gets
            // ProfilePosition as its default.
            if (axisMode != AxisMode.Motion)
                return McControlMode.modeManual;

            return McControlMode.modeDirectPos;
        }

        /// <summary>
        /// Returns null when a motion AxisMode is asked for but the device offers no motion control
        /// mode at all.
        /// </summary>
        public static McControlMode? GetControlModeForAxisMode(this AxisMode axisMode, IEnumerable<McControlMode> availableControlModes)
        {
            if (axisMode == AxisMode.Manual)
                return McControlMode.modeManual;

            return GetSingleMotionControlMode(availableControlModes);
        }

        private static McControlMode? GetSingleMotionControlMode(IEnumerable<McControlMode> availableControlModes)
        {
            // First listed mode the device supports wins, e.g. a device offering Velocity and
            // ProfileTorque gets Velocity. The list order is the priority.
            var payloadOrder = new List<McControlMode>
            {
                McControlMode.modeDirectPos,
                McControlMode.modeDirectVel,
                McControlMode.modeMasterIntPos,
                McControlMode.modeDirectTor,
                McControlMode.modePidVel,
                McControlMode.modePidTor,
                McControlMode.modeMasterIntPos,
                McControlMode.modeMasterIntVel,
            };

            foreach (var mode in payloadOrder)
            {
                if (availableControlModes.Contains(mode))
                    return mode;
            }

            // Falls back to any supported mode outside the list, as long as it is neither
            // ModeNotSet nor -1.
            if (availableControlModes.Any(IsMotionMode))
            {
                return availableControlModes.First(IsMotionMode);
            }

            return null;
        }

        /// <summary>
        /// Derives the AxisMode from a live McControlMode value (used for display).
        /// </summary>
        public static AxisMode GetAxisMode(McControlMode controlMode)
        {
            return IsMotionMode(controlMode) ? AxisMode.Motion : AxisMode.Manual;
        }

        /// <summary>
        /// Is the InM gui in motion mode or not?
        /// Any value beside ModeNotSet is an indicator for motion mode.
        /// </summary>
        public static bool IsMotionMode(this McControlMode mode)
        {
            return !IsManualOrNotSet(mode);
        }

        /// <summary>
        /// Is the InM gui in Manual mode or there is simply no mode set?
        /// </summary>
        public static bool IsManualOrNotSet(McControlMode mode)
        {
            // A raw value of -1 also counts as no mode, so -1 must never be taken as motion.
            return mode == McControlMode.modeManual || (int)mode == -1;
        }
    }
}
