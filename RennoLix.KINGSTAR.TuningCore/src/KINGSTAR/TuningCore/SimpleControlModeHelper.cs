/*
 * Maps an axis control mode onto the coarse Position, Velocity or Torque choice shown in the UI;
 * AxisUiControlModeManager uses it to build its mode list for an online axis.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SimpleControlModeHelper
    {
        public static SimpleControlMode? ToSimpleControlMode(this McControlMode mode)
        {
            if (mode == McControlMode.modeDirectPos || mode == McControlMode.modeMasterIntPos)
                return SimpleControlMode.Position;
            
            if (
                mode == McControlMode.modeDirectVel
                || mode == McControlMode.modePidVel
                || mode == McControlMode.modeMasterIntVel
            )
                return SimpleControlMode.Velocity;
            
            if (
                mode == McControlMode.modeDirectTor
                || mode == McControlMode.modePidTor
                || mode == McControlMode.modeMasterIntTor
            )
                return SimpleControlMode.Torque;

            // Any other control mode yields null, and the caller leaves such modes out of its
            // list.
            return null;
        }
    }
}
