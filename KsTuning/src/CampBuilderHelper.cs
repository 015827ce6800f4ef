/*
 * Computes defaults for a newly added module: the next index and a default custom name. Indices
 * continue past the current maximum. Names take the prefix "Axis" or "IO" followed by one more
 * than the largest number found after that prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
	public static class CampBuilderHelper
	{
        private const string defaultIoNamePrefix = "IO";
        private const string defaultAxisNamePrefix = "Axis";

        public static int GetNewModuleIndex(IEnumerable<IModuleConfig> currentModules)
        {
            // An empty list gives 0. Indices 0, 3 and 1 give 4, so gaps are not reused.
            return (currentModules.Count() > 0) ? currentModules.Max(d => d.Index.ConfigValue) + 1 : 0;
        }

        public static string GetNewModuleCustomName(bool isAixs, IEnumerable<IModuleConfig> currentModules)
        {
            var defaultNamePrefix = isAixs ? defaultAxisNamePrefix : defaultIoNamePrefix;
            var defaultNameIdx = getMaxIndexForName(defaultNamePrefix,
                currentModules.Select(d => d.CustomName.ConfigValue));
            return string.Format("{0}{1}", defaultNamePrefix, (defaultNameIdx + 1).ToString());
        }

        private static int getMaxIndexForName(string namePrefix, IEnumerable<string> names)
        {
            var maxIdx = 0;
            foreach (var n in names)
            {
                // Null names and names without the prefix are skipped. For example, "Axis2",
                // "Axis10" and "Motor" give 10, so the new name is "Axis11".
                if (n is null || !n.StartsWith(namePrefix))
                {
                    continue;
                }

                // Every occurrence of the prefix is removed before parsing. Leftovers that are not
                // an integer, such as "" from "Axis" or "A" from "AxisA", are ignored.
                if (!int.TryParse(n.Replace(namePrefix, ""), out var result))
                {
                    continue;
                }

                maxIdx = Math.Max(maxIdx, result);
            }

            return maxIdx;
        }
    }
}
