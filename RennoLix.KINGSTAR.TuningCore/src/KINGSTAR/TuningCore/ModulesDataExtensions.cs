/*
 * Pads copies of the axis and I/O module lists with nulls so that each module's list position
 * equals its EtherCAT Index and each list reaches the requested count.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ModulesDataExtensions
    {
        public static ModulesData AlignListIndexWithEthercatIndex(this ModulesData modulesData, int requestedAxisCount, int requestedIoCount)
        {
            // Copying with ToList leaves the lists of the input ModulesData unchanged.
            var result = new ModulesData(modulesData.Axes.ToList(), modulesData.IoModules.ToList());

            fillVacanciesWithNull(result.Axes, requestedAxisCount);
            fillVacanciesWithNull(result.IoModules, requestedIoCount);

            return result;
        }

        /// <summary>
        /// Example: indices 0, 2 and 5 with requestedCount 8 give m0, null, m2, null, null, m5,
        /// null, null. Alignment holds only when the indices are ascending and distinct, and a list
        /// already longer than requestedCount is not trimmed.
        /// </summary>
        private static void fillVacanciesWithNull<T>(List<T> modules, int requestedCount) where T : ModuleData
        {
            var currentEtherCatIndex = -1;

            // The indices are copied first because the loop below inserts into modules while
            // walking them.
            var modulesIndices = modules.Select(a => a.Index).ToList();

            foreach (var etherCatIndex in modulesIndices)
            {
                var vacancyToFill = etherCatIndex - currentEtherCatIndex;
                for (int i = 1; i < vacancyToFill; i++)
                {
                    modules.Insert(currentEtherCatIndex + i, null);
                }
                currentEtherCatIndex = etherCatIndex;
            }

            var vacancyToFillWithTheRest = requestedCount - modules.Count;
            if (vacancyToFillWithTheRest > 0)
            {
                for (int i = 0; i < vacancyToFillWithTheRest; i++)
                {
                    modules.Add(null);
                }
            }
        }
    }
}
