/*
 * Picks free indexes, aliases and names for new modules from the values already in use. The index
 * helpers first return one past the highest used value. If that value is already at the limit,
 * they scan for the lowest gap and return null when none is left. Names are built as prefix plus
 * number, starting after the highest number already used with that prefix, and advance until the
 * validator accepts one.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CampBuilderHelper
    {
        #region Fields

        const string DEFAULT_IO_NAMEPREFIX = "IO";
        const string DEFAULT_AXIS_NAMEPREFIX = "Axis";

        #endregion

        #region Configurator helper

        public static int? GetNewModuleIndex(IEnumerable<IModuleConfig> currentModules)
        {
            return GetNewIndex(currentModules.Select(a => a.Index.ConfigValue), 255);
        }

        public static int? GetNewModuleAlias(IEnumerable<IModuleConfig> currentModules)
        {
            return GetNewIndex(currentModules.Select(a => a.Alias.ConfigValue), Constants.MAX_DEVICE_ALIAS);
        }

        public static string GetNewModuleCustomName(bool isAixs, IEnumerable<IModuleConfig> currentModules, IVariableNameValidator nameValidator)
        {
            return GetNewName(isAixs ? DEFAULT_AXIS_NAMEPREFIX : DEFAULT_IO_NAMEPREFIX, currentModules.Select(a => a.CustomName.ConfigValue), nameValidator);
        }

        public static int? GetNewIndex(IEnumerable<int> currentUsedIndexes, int maxIndex)
        {
            // With no used indexes the maximum counts as -1, so the first index handed out is 0.
            int maxValue = currentUsedIndexes.Count() > 0 ? currentUsedIndexes.Max() : -1;

            if (maxValue < maxIndex)
            {
                return maxValue + 1;
            }

            #region Already max index used,  get not used index

            // The gap scan walks the sorted values and returns the first position that does not
            // hold its own number. For example, with used {1, 255} and a limit of 255, the first
            // value 1 is not 0, so 0 is returned.
            int minStart = 0;
            var currentIndexes = currentUsedIndexes.ToList();
            currentIndexes.Sort();

            foreach (var usedIndex in currentIndexes)
            {
                if (usedIndex != minStart)
                {
                    return minStart;
                }

                minStart++;
            }
            #endregion

            return null;
        }

        public static string GetNewName(string prefix, IEnumerable<string> currentNames, IVariableNameValidator nameValidator)
        {
            var maxIndex = GetMaxIndexForName(prefix, currentNames);

            var isIndexValide = false;
            string name;
            // Keeps incrementing until the validator accepts a name, so a name that is rejected
            // for other reasons is skipped. For example, with "Axis1" and "Axis3" in use, "Axis4"
            // is tried first.
            do
            {
                maxIndex++;
                name = $"{prefix}{maxIndex}";
                isIndexValide = nameValidator.ValidateNewName(name, null).IsValid;
            }
            while (!isIndexValide);

            return name;
        }

        private static int GetMaxIndexForName(string namePrefix, IEnumerable<string> names)
        {
            var maxIndex = 0;
            foreach (var name in names)
            {
                int number;
                // Replace strips the prefix wherever it occurs, and names whose remainder is not
                // an integer are ignored; with no matches the result is 0.
                if (name != null && name.StartsWith(namePrefix) && int.TryParse(name.Replace(namePrefix, ""), out number))
                {
                    maxIndex = Math.Max(maxIndex, number);
                }
            }

            return maxIndex;
        }

        #endregion
    }
}
