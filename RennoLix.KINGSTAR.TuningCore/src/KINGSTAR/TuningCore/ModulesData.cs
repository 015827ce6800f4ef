/*
 * Pairs an axis list with an IO module list. The second constructor takes the IO modules from the
 * subsystem's GalvoDor list. Both constructors store the list references as given.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModulesData
    {
        public ModulesData(List<AxisData> axes, List<IoModuleData> ioModules)
        {
            Axes = axes;
            IoModules = ioModules;
        }

        public ModulesData(SubsystemData subsystemData)
        {
            Axes = subsystemData.Axes;
            IoModules = subsystemData.GalvoDor;
        }

        public List<AxisData> Axes { get; set; }

        public List<IoModuleData> IoModules { get; set; }

        /// <summary>
        /// Throws NullReferenceException if either list is null, because neither constructor checks
        /// for null.
        /// </summary>
        public bool IsEmpty { get { return Axes.Count == 0 && IoModules.Count == 0; } }
    }
}
