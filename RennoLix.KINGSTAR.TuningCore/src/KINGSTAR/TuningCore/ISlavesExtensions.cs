/*
 * Finds the 0-based position of the axis or IO module list entry that holds a given config, and
 * returns -1 when no entry holds it.
 */
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ISlavesExtensions
    {
        public static int GetListIndexOf(this IModules modules, IAxisConfig axisConfig)
        {
            AxisCamp axis = modules.Axes.FirstOrDefault(a => a.AxisConfig == axisConfig);
            return (axis != null) ? modules.Axes.IndexOf(axis) : -1;
        }

        public static int GetListIndexOf(this IModules modules, IIoConfig ioConfig)
        {
            IoCamp io = modules.IoModules.FirstOrDefault(a => a.IoConfig == ioConfig);
            return (io != null) ? modules.IoModules.IndexOf(io) : -1;
        }
    }
}
