/*
 * Resets a subsystem description to a fixed set of defaults: a 1000 µs cycle, automatic restart,
 * repair and configuration, write-lock access, and no requested axes or I/O.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public static class SubsystemExtensions
    {
        public static void SetToDefaultValues(this ISubsystemInfo subsystemInfo)
        {
            // All fields are set under the shared configuration lock, so other code that takes the
            // same lock sees either the old values or the complete default set.
            lock (SubsystemModel.ConfigurationLock)
            {
                subsystemInfo.Cycle = CycleTime.Cycle_1000us;
                subsystemInfo.AutoRestart = true;
                subsystemInfo.AutoRepair = true;
                subsystemInfo.AutoConfig = true;
                subsystemInfo.DcMasterShift = true;

                subsystemInfo.DcCheck = false;
                subsystemInfo.Access = AccessMode.WriteLock;
                subsystemInfo.Torque = false;
                subsystemInfo.SynchronizedControlMode = false;
                subsystemInfo.ServoInput = true;
                subsystemInfo.ServoOutput = true;
                subsystemInfo.InternalPosition = false;
                subsystemInfo.Verbosity = true;
                subsystemInfo.RequestedAxisCount = 0;
                subsystemInfo.RequestedIoCount = 0;
            }
        }
    }
}
