/*
 * Finds the axes that use a given module as a switch. For the negative limit, the positive limit
 * and the home switch in turn, it scans every axis config and keeps those whose switch setting
 * matches the module, then returns the three lists together as an AxisSwitchUsage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SlaveUsageChecker : ISlaveUsageChecker
    {
        private readonly ISlaveConfigs _slaveConfigs;

        public SlaveUsageChecker(ISlaveConfigs slaveConfigs)
        {
            _slaveConfigs = slaveConfigs;
        }

        public AxisSwitchUsage GetAxisSwitchUsage(IModuleConfig switchModule)
        {
            return new AxisSwitchUsage(
                this.GetAxesUsingGivenModuleAsSwitch(switchModule, a => a.NegativeLimit),
                this.GetAxesUsingGivenModuleAsSwitch(switchModule, a => a.PositiveLimit),
                this.GetAxesUsingGivenModuleAsSwitch(switchModule, a => a.HomeSwitch));
        }

        private List<IAxisConfig> GetAxesUsingGivenModuleAsSwitch(
            IModuleConfig module, Func<IAxisConfig, SwitchConfig> getTargetSwitch)
        {
            // Axis configs are read afresh on each call; an empty list means no axis uses the
            // module for that switch.
            return this._slaveConfigs.GetAxisConfigs().Where(axis => 
                getTargetSwitch(axis).Match(module)).ToList();
        }
    }

    public class ProjectConfigChangeHandler
    {
        private bool _isStarted = false;

        public ProjectConfigChangeHandler()
        {
        }
    }
}
