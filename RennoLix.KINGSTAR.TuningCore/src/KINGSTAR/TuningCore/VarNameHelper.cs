/*
 * Builds and checks variable names. ToValidCSharpVariableName turns each character outside ASCII
 * letters and digits into an underscore and prefixes an underscore before a leading digit.
 * ToValidVariableName builds on it, keeping names within 256 characters and adding numeric
 * suffixes until the caller's validator accepts one. ValidateCSharpVariableName requires a C#
 * identifier made only of ASCII letters, digits and underscores. ValidateNotPlcKeywords rejects
 * names matching an IEC_Type member after upper-casing.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.CodeDom.Compiler;
using System.Text.RegularExpressions;
using System.Windows;


namespace RennoLix.KINGSTAR.TuningCore
{
    public static class VarNameHelper
    {
        public const int MAX_VAR_NAME_LENGTH = 256;

        public static string ToValidVariableName(string currentName, Func<string, bool> validateVariableName)
        {
            var newName = ToValidCSharpVariableName(currentName);
            var suggestedName = newName.Truncate(MAX_VAR_NAME_LENGTH);
            var suffix = 1;

            // Loops with no limit until the validator accepts. Suffixes start at 2, and each try
            // limits the base to 256 minus the suffix digits minus one, for example 254 for "_2".
            while (!validateVariableName(suggestedName))
            {
                suffix++;
                var max = MAX_VAR_NAME_LENGTH - suffix.ToString().Length - 1;
                suggestedName = string.Format("{0}_{1}", newName.Truncate(max), suffix);
            }

            return suggestedName;
        }

        public static bool ValidateCSharpVariableName(string name)
        {
            // A C# provider is created on every call; the regex then rules out identifiers with
            // non-ASCII letters.
            var isValidIdentifier = CodeDomProvider.CreateProvider("C#").IsValidIdentifier(name);
            var isMatchNamePattern = isValidIdentifier && Regex.IsMatch(name, @"^[a-zA-Z0-9_]+$");

            return isValidIdentifier && isMatchNamePattern;
        }

        public static string ToValidCSharpVariableName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "Device";
            }

            var noInvalidChar = new Regex("[^a-zA-Z0-9]");
            // For example "Axis 1-Pos" becomes "Axis_1_Pos", and "3D" becomes "_3D" below; empty
            // input gives "Device".
            name = noInvalidChar.Replace(name, "_");

            if (Regex.IsMatch(name, @"^\d"))
            {
                name = "_" + name;
            }

            return name;
        }

        /// <summary>
        /// Returns <see langword="false"/> if the value is PLC keyword
        /// </summary>
        public static bool ValidateNotPlcKeywords(string name)
        {
            // Upper-casing makes the match ignore case, so "bool" is rejected if BOOL is an
            // IEC_Type member.
            if (Enum.TryParse(name.ToUpper(), out IEC_Type _))
            {
                return false;
            }
            return true;
        }
    }
}
