/*
 * Pads module lists with nulls so that each module's list position equals its Index, then extends
 * each list to a requested length.
 */
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class ModulesDataExtensions
    {
        public static ModulesData AlignListIndexWithEthercatIndex(this ModulesData modulesData, int requestedAxisCount, int requestedIoCount)
        {
            var ret = new ModulesData(modulesData.Axes.ToList(), modulesData.GalvoDor.ToList());
            fillVacanciesWithNull(ret.Axes, requestedAxisCount);
            fillVacanciesWithNull(ret.GalvoDor, requestedIoCount);
            return ret;
        }

        private static void fillVacanciesWithNull<T>(List<T> modules, int requestedCount) where T: ModuleData
        {
            // Indices are copied first because inserting nulls shifts the list. Indices must
            // ascend: for [0, 2, 5], nulls go in at 1, 3 and 4, so each module sits at its own
            // Index. The padding below only grows the list and never trims it.
            var slaveIndexList = modules.Select(d => d.Index).ToList();

            var prevSlaveIndex = -1;
            foreach (var slaveIndex in slaveIndexList)
            {
                var varSlaveIndex = slaveIndex - prevSlaveIndex;
                for (int i = 1; i < varSlaveIndex; i++)
                {
                    modules.Insert(prevSlaveIndex + i, null);
                }
                prevSlaveIndex = slaveIndex;
            }

            var moreToAddToList = requestedCount - modules.Count;
            if (moreToAddToList > 0)
            {
                for (int i = 0; i < moreToAddToList; i++)
                {
                    modules.Add(null);
                }
            }
        }
    }
}
