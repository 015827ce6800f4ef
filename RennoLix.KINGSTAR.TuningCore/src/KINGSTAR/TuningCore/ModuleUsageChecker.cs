/*
 * Reports which axes use a given module as their negative limit, positive limit or home switch.
 * Each role is found by filtering the axis configs from IModuleConfigs.
 */
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModuleUsageChecker : IModuleUsageChecker
    {
        private readonly IModuleConfigs _modulesConfigs;

        public ModuleUsageChecker(IModuleConfigs moduleConfigs)
        {
            _modulesConfigs = moduleConfigs;
        }

        /// <summary>
        /// Makes three separate passes over the axis configs, one for each switch role. An axis
        /// that uses the module for several roles appears in each matching list.
        /// </summary>
        public AxisSwitchUsage GetAxisSwitchUsage(IModuleConfig switchModule)
        {
            return new AxisSwitchUsage(GetAxesUsingGivenModuleAsSwitch(switchModule, axis => axis.NegativeLimit),
                                       GetAxesUsingGivenModuleAsSwitch(switchModule, axis => axis.PositiveLimit),
                                       GetAxesUsingGivenModuleAsSwitch(switchModule, axis => axis.HomeSwitch));
        }

        /// <summary>
        /// Keeps the axis configs whose switch, chosen by getTargetSwitch, returns true from Match
        /// for the module. Returns an empty list when none match.
        /// </summary>
        private List<IAxisConfig> GetAxesUsingGivenModuleAsSwitch(IModuleConfig module, System.Func<IAxisConfig,
            SwitchConfig> getTargetSwitch)
        {
            return _modulesConfigs.GetAxisConfigs()
                .Where(axis => getTargetSwitch(axis).Match(module))
                .ToList();
        }
    }
}
