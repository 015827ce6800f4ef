/*
 * Copies each tuning setting held by an ISubsystemConfig onto the matching property of an
 * ISubsystemInfo, so that DownlaodSettings pushes whatever the config currently holds into the
 * subsystem description.
 */
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    /// <summary>
    /// Both objects are stored at construction, and nothing is copied until DownlaodSettings runs;
    /// each call overwrites all fourteen target properties.
    /// </summary>
    class SubsystemDownloader : ISubsystemDownloader
    {
        ISubsystemConfig _config;
        ISubsystemInfo _subsystemInfo;

        public SubsystemDownloader(ISubsystemConfig config, ISubsystemInfo subsystemInfo)
        {
            _config = config;
            _subsystemInfo = subsystemInfo;
        }

        /// <summary>
        /// Config changes made after a call reach the subsystem info only on the next call.
        /// </summary>
        public void DownlaodSettings()
        {
            // Cycle and Access are assigned through ConfigValue.Value.
            _subsystemInfo.Cycle = _config.Cycle.ConfigValue.Value;
            _subsystemInfo.AutoRestart=_config.AutoRestart.ConfigValue ;
            _subsystemInfo.AutoRepair = _config.AutoRepair.ConfigValue ;
            _subsystemInfo.DcMasterShift = _config.DcMasterShift.ConfigValue;
            _subsystemInfo.DcCheck = _config.DcCheck.ConfigValue ;
            _subsystemInfo.Access = _config.Access.ConfigValue.Value;
            _subsystemInfo.Torque = _config.Torque.ConfigValue ;
            _subsystemInfo.SynchronizedControlMode = _config.SynchronizedControlMode.ConfigValue;
            _subsystemInfo.ServoInput = _config.ServoInput.ConfigValue;
            _subsystemInfo.ServoOutput = _config.ServoOutput.ConfigValue ;
            _subsystemInfo.InternalPosition = _config.InternalPosition.ConfigValue;
            _subsystemInfo.Verbosity = _config.Verbosity.ConfigValue;
            _subsystemInfo.RequestedAxisCount = _config.RequestedAxisCount.ConfigValue;
            _subsystemInfo.RequestedIoCount = _config.RequestedIoCount.ConfigValue ;
        }
    }
}
