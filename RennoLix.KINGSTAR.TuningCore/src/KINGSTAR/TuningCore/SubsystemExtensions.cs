/*
 * HasSlaves is true when at least one axis or GalvoDor entry exists, while HasAxes counts axes
 * only.
 */
using RennoLix.KINGSTAR.ProjectLoader;
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class SubsystemExtensions
    {
        public static bool HasSlaves(this SubsystemData subsystemData)
        {
            return subsystemData.Axes.Count + subsystemData.GalvoDor.Count > 0;
        }

        public static bool HasAxes(this SubsystemData subsystemData)
        {
            return subsystemData.Axes.Count > 0;
        }
    }
}
