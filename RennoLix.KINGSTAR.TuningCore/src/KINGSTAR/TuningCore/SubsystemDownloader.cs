/*
 * Pushes the edited subsystem configuration onto the subsystem model. Each connection setting is
 * copied one to one from its ConfigValue. Lists of axis and I/O configurations are built with the
 * requested counts. Each list entry starts with a numbered default name, and I/O entries also
 * start with input and output lengths of 64. These defaults are overridden by the module config
 * that has the same index, if one exists. Every call replaces both lists on the model.
 */
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SubsystemDownloader : ISubsystemDownloader
    {
        private readonly ISubsystemConfig _config;
        private readonly ISubsystemModel _subsystemInfo;

        private readonly IModuleConfigs _moduleConfigs;

        public SubsystemDownloader(ISubsystemConfig config, ISubsystemModel subsystemInfo, IModuleConfigs moduleConfigs)
        {
            _config = config;
            _subsystemInfo = subsystemInfo;
            _moduleConfigs = moduleConfigs;
        }

        public void DownloadConnectionSettings()
        {
            
            _subsystemInfo.Cycle = _config.Cycle.ConfigValue;
            _subsystemInfo.AutoRestart = _config.AutoRestart.ConfigValue;
            _subsystemInfo.AutoRepair = _config.AutoRepair.ConfigValue;
            _subsystemInfo.Dc = _config.Dc.ConfigValue;
            _subsystemInfo.DcMasterShift = _config.DcMasterShift.ConfigValue;
            _subsystemInfo.DcCheck = _config.DcCheck.ConfigValue;
            _subsystemInfo.HotConnect = _config.HotConnect.ConfigValue;
            _subsystemInfo.Redundancy = _config.Redundancy.ConfigValue;
            // Access is the only setting read through .Value instead of using ConfigValue
            // directly.
            _subsystemInfo.Access = _config.Access.ConfigValue.Value;
            _subsystemInfo.SynchronizedControlMode = _config.SynchronizedControlMode.ConfigValue;
            _subsystemInfo.AxisInput = _config.AxisInput.ConfigValue;
            _subsystemInfo.AxisOutput = _config.AxisOutput.ConfigValue;
            _subsystemInfo.SecondEncoder = _config.SecondEncoder.ConfigValue;
            _subsystemInfo.ServerLog = _config.ServerLog.ConfigValue;
            _subsystemInfo.ProfilePosition = _config.ProfilePosition.ConfigValue;
            _subsystemInfo.TouchProbe = _config.TouchProbe.ConfigValue;
            _subsystemInfo.ActualVelocity = _config.ActualVelocity.ConfigValue;
            _subsystemInfo.ActualTorque = _config.ActualTorque.ConfigValue;
            _subsystemInfo.ActualCurrent = _config.ActualCurrent.ConfigValue;
            _subsystemInfo.FollowingError = _config.FollowingError.ConfigValue;
            _subsystemInfo.TorqueOffset = _config.TorqueOffset.ConfigValue;
            // The axis and I/O lists are rebuilt from the requested counts on every call, so
            // earlier lists on the model are replaced rather than merged.
            _subsystemInfo.ConfiguredAxes = createConfiguredAxes(_config.RequestedAxisCount.ConfigValue);
            _subsystemInfo.ConfiguredIoModules = createConfiguredIoModules(_config.RequestedIoCount.ConfigValue);

        }

        /// <summary>
        /// Builds one entry for each index from 0 to configValue - 1, so a count of zero or less
        /// gives an empty list. For example, take a count of 3 with an axis config only at index 1.
        /// Entries 0 and 2 then keep only the names "Simulated axis 0" and "Simulated axis 2".
        /// Entry 1 also gets its resolution, vendor, product code and revision.
        /// </summary>
        private IList<AxisConfiguration> createConfiguredAxes(int configValue)
        {
            var list = new List<AxisConfiguration>();
            for (int i = 0; i < configValue; i++)
            {
                var config = new AxisConfiguration()
                {
                    Name = $"Simulated axis {i}"
                };

                // The axis configs are fetched again on every iteration. SingleOrDefault throws if
                // two configs share the same index, and returns null if none matches.
                var moduleConfig = _moduleConfigs.GetAxisConfigs()
                    .SingleOrDefault(a => a.IndexConfigVal == i);
                if (moduleConfig != null)
                {
                    // The resolution is cast to int to fit the Resolution field of
                    // AxisConfiguration.
                    config.Resolution = (int) moduleConfig.Resolution.ConfigValue;
                    config.VendorId = moduleConfig.VendorId.ConfigValue;
                    config.ProductCode = moduleConfig.ProductCode.ConfigValue;
                    config.RevisionNumber = moduleConfig.RevisionNumber.ConfigValue;
                }
                list.Add(config);
            }
            return list;
        }

        private IList<IoConfiguration> createConfiguredIoModules(int configValue)
        {
            var list = new List<IoConfiguration>();
            for (int i = 0; i < configValue; i++)
            {
                // An index with no matching module config keeps these defaults: a generated name
                // and 64 for both input and output length.
                var config = new IoConfiguration()
                {
                    Name = $"Simulated IO {i}",
                    InputLength = 64,
                    OutputLength = 64
                };

                var moduleConfig = _moduleConfigs.GetIoConfigs()
                    .SingleOrDefault(a => a.IndexConfigVal == i);
                // A matching module config overrides both lengths and sets the identity fields.
                // The generated name is kept either way.
                if (moduleConfig != null)
                {
                    config.InputLength = moduleConfig.InputLength.ConfigValue;
                    config.OutputLength = moduleConfig.OutputLength.ConfigValue;
                    config.VendorId = moduleConfig.VendorId.ConfigValue;
                    config.ProductCode = moduleConfig.ProductCode.ConfigValue;
                    config.RevisionNumber = moduleConfig.RevisionNumber.ConfigValue;
                }
                list.Add(config);
            }
            return list;
        }
    }
}
