/*
 * Gathers every name a user can see on the slaves: the custom names of the axis and GalvoDor
 * modules, plus the input and output variable names of each GalvoDor module.
 */
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class ISlavesExtensions
    {
        public static IEnumerable<string> GetAllVarNames(this ISlaves slaves)
        {
            var axesNames = slaves.Axes.Select(d => d.AxisConfig.CustomName.ConfigValue);
            var galvodorNames = slaves.GalvoDor.Select(d => d.IoConfig.CustomName.ConfigValue);
            var moduleNames = axesNames.Union(galvodorNames);
            var inputNames = slaves.GalvoDor.SelectMany(d => d.IoConfig.InputVariables).Select(d => d.Name);
            var outputNames = slaves.GalvoDor.SelectMany(d => d.IoConfig.OutputVariables).Select(d => d.Name);
            // Union drops repeats, so a name used by two modules or variables appears once, in
            // first-seen order.
            return moduleNames.Union(inputNames).Union(outputNames);
        }
    }
}
