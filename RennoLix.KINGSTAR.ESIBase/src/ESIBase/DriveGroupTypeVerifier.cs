using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace ESIBase
{
    public static class DriveGroupTypeVerifier
    {
        /// <summary>
        ///     check groupType contains keyword:
        ///     1. contains 'Axis' or 'Servo' no need to check general keyword 'Drive'
        ///     2. contains 'Drive' need to check:
        ///         a. split it by non-letter symbols or camel case and then check the word = 'drive' 
        ///         b. contain words between drive like: Drive1, Drive2, Drive_General...
        /// </summary>
        public static bool IsGroupTypeHasDriveKeyword(string groupType)
        {
            if (string.IsNullOrEmpty(groupType))
                return false;

            // Any name with "axis" or "servo" counts as a drive; "drive" alone must be a separate
            // word, so "DriveGroup" matches but "Overdrive" does not.
            var upper = groupType.ToLower();
            if (upper.Contains("axis") || upper.Contains("servo"))
                return true;
            
            if (upper.Contains("drive"))
                if (SplitBySymbolOrCamelCase(groupType).Select(b=> b.ToLower()).Any(b => b == "drive"))
                    return true;
            return false;
        }

        #region private method
        private static string[] SplitBySymbolOrCamelCase(string input)
        {
            // Splits at lower-to-upper changes, before the last capital of an acronym followed by
            // lowercase, and at runs of non-letters, e.g. "IODrive_1" gives "IO", "Drive".
            string pattern = @"(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])|[^a-zA-Z]+";
            return Regex.Split(input, pattern)
                 .Where(s => !string.IsNullOrWhiteSpace(s))
                 .ToArray();
        }
        #endregion
    }
}
