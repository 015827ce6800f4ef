using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Maps each low-level control mode onto one of three tuning categories.
    /// </summary>
    public static class SimpleControlModeHelper
    {
        public static SimpleControlMode? ToSimpleControlMode(this McControlMode mode)
        {
            if (mode == McControlMode.Position || mode == McControlMode.VirtualMaster)
                return SimpleControlMode.Position;
            
            if (
                mode == McControlMode.Velocity
                || mode == McControlMode.PhaseSync
                || mode == McControlMode.VirtualSlave
            )
                return SimpleControlMode.Velocity;
            
            if (
                mode == McControlMode.Torque
                || mode == McControlMode.Fade
                || mode == McControlMode.VirtualSlaveRelative
            )
                return SimpleControlMode.Torque;

            // A control mode outside the three categories maps to null, so it adds no simple mode.
            return null;
        }
    }
}
