/*
 * Groups the axis and GalvoDor module lists; the second constructor shares SubsystemData's list
 * references rather than copying them.
 */
using System.Collections.Generic;

namespace KsTuning
{
    public class ModulesData
    {
        public ModulesData(List<AxisData> axes, List<IoModuleData> galvodor)
        {
            Axes = axes;
            GalvoDor = galvodor;
        }

        public ModulesData(SubsystemData subsystemData)
        {
            Axes = subsystemData.Axes;
            GalvoDor = subsystemData.GalvoDor;
        }

        public List<AxisData> Axes { get; set; }

        public List<IoModuleData> GalvoDor { get; set; }

        /// <summary>
        /// True only when both lists have no entries.
        /// </summary>
        public bool IsEmpty { get { return Axes.Count == 0 && GalvoDor.Count == 0; } }
    }
}
