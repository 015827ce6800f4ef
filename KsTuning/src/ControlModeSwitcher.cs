/*
 * Checks whether an axis already runs the control mode that matches a position, velocity or torque
 * choice, and if not asks the user to confirm a switch. The five-argument overload picks the
 * target mode from the choice and passes it to the two-argument overload. That overload shows the
 * confirmation dialogue, turns the axis off if it was on, writes the new mode and powers the axis
 * back on. Both return true when the axis ends in the target mode and false when the user
 * declines.
 */
using RennoLix.KINGSTAR.API;
using System;
using System.Windows;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Class;
using KsLanguage;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class ControlModeSwitcher
    {
        public static bool IsInDesiredControlMode(
            ControlMode desiredModeForPos, 
            ControlMode desiredModeForVel,
            ControlMode desiredModeForTor,
            SimpleControlMode selectedSimpleControlMode,
            IAxis axis)
        {
            
            // Each choice is compared against its own desired mode; an unknown choice throws
            // instead of returning false.
            switch (selectedSimpleControlMode)
            {
                case SimpleControlMode.Position:
                    if (axis.ControlMode == desiredModeForPos) return true;
                    break;

                case SimpleControlMode.Velocity:
                    if (axis.ControlMode == desiredModeForVel) return true;
                    break;

                case SimpleControlMode.Torque:
                    if (axis.ControlMode == desiredModeForTor) return true;
                    break;

                default:
                    throw new Exception();
            }
            
            return false;
        }

        public static async Task<bool> AskToSwitchControlModeIfNecessary(
            ControlMode desiredModeForPos, 
            ControlMode desiredModeForVel,
            ControlMode desiredModeForTor,
            SimpleControlMode selectedSimpleControlMode,
            IAxis axis)
        {
            // Returning early here means no dialogue is shown when nothing has to change.
            if (IsInDesiredControlMode(desiredModeForPos, desiredModeForVel, desiredModeForTor, selectedSimpleControlMode, axis))
                return true;
            
            ControlMode targetMode;
            switch (selectedSimpleControlMode)
            {
                case SimpleControlMode.Position:
                    targetMode = desiredModeForPos;
                    break;

                case SimpleControlMode.Velocity:
                    targetMode = desiredModeForVel;
                    break;

                case SimpleControlMode.Torque:
                    targetMode = desiredModeForTor;
                    break;

                default:
                    throw new Exception();
            }

            if (!await AskToSwitchControlModeIfNecessary(axis, targetMode))
                return false;

            return true;

        }

        public static async Task<bool> AskToSwitchControlModeIfNecessary(IAxis axis, ControlMode targetMode)
        {
            if (axis.ControlMode == targetMode)
                return true;
            var confirmDialogue = new ControlModeSwitchingDialogue();
            confirmDialogue.tbChangeControlMode.Text = string.Format(LAN.CONTROL_MODE_SWITCHING, targetMode);
            Locator.MainWindow.OwnWindow(confirmDialogue);
            // ShowDialog returns a nullable bool, so closing the window without confirming counts
            // the same as cancelling, and the axis is left untouched.
            if (confirmDialogue.ShowDialog() != true)
                return false;
            bool isOriginalOn = false;

            // The power state is recorded first so that only an axis that was on is switched back
            // on after the mode is written; an axis that was off stays off.
            if (axis.PowerOn)
            {
                isOriginalOn = true;
                await axis.PowerAsync(false, false, false);
            }
            axis.ControlMode = targetMode;
            if (isOriginalOn)
            {
                await axis.PowerAsync(true, true, true);
            }
            return true;
        }
    }
}
