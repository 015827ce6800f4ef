/*
 * Reports whether a subsystem has any slaves by adding its axis and GalvoDor counts.
 */
using RennoLix.KINGSTAR.ProjectLoader;

namespace KsTuning
{
    public static class SubsystemDataExtensions
    {
        public static bool HasSlaves(this SubsystemData subsystemData)
        {
            return subsystemData.Axes.Count + subsystemData.GalvoDor.Count > 0;
        }
    }
}
