/*
 * Finds where an axis or IO config sits in ISlaves: it locates the first entry whose config is ==
 * the given one and returns that entry's index in the same list, or -1 when none matches.
 */
using System;
using System.Linq;

namespace KsTuning.RennoTo
{
    public static class ISlavesExtensions
    {
        public static int GetListIndexOf(this ISlaves slaves, IAxisConfig axisConfig)
        {
            var axisCamp = slaves.Axes.FirstOrDefault(d => d.AxisConfig == axisConfig);

            if (axisCamp != null)
                return slaves.Axes.IndexOf(axisCamp);
            else
                return -1;
        }

        public static int GetListIndexOf(this ISlaves slaves, IIoConfig ioConfig)
        {
            var ioCamp = slaves.GalvoDor.FirstOrDefault(d => d.IoConfig == ioConfig);

            if (ioCamp != null)
                return slaves.GalvoDor.IndexOf(ioCamp);
            else
                return -1;
        }
    }
}
