using System.Text.RegularExpressions;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public static class VarNameHelper
    {
        public const int MAX_VAR_NAME_LENGTH = 256;
        
        /// <summary>
        /// Generate a valid variable name in C# based on currentName and validateVariableName.
        /// </summary>
        /// <param name="currentName">The variable name to be modified</param>
        /// <param name="validateVariableName"> A function that accepts a string parameter of the variable name
        /// and return whether this variable name is valid.</param>
        public static string ToValidVariableName(string currentName, System.Func<string, bool> validateVariableName)
        {
            // Replace invalid characters
            var validCsharpName = VarNameHelper.ToValidCSharpVariableName(currentName);
            // Trim name in case it's too long
            var truncatedName = validCsharpName.Truncate(MAX_VAR_NAME_LENGTH);
            var appendNum = 1;
            
            while (!validateVariableName(truncatedName))
            {
                // Use truncated name + "_" + appendNum as the new name.
                // In order to avoid the length exceeding the limit,
                // extend appendNum char-by-char and only truncate validCsharpName.
                appendNum++;
                // For example, appendNum 10 has 2 digits, so 256 - 2 - 1 leaves 253 characters for
                // the base before "_10".
                var remainingLength = MAX_VAR_NAME_LENGTH - appendNum.ToString().Length - 1;
                truncatedName = string.Format("{0}_{1}", validCsharpName.Truncate(remainingLength), appendNum);
            }

            return truncatedName;
        }

        /// <summary>
        /// C# variable name (partially and roughly) validates
        /// <see href="https://stackoverflow.com/questions/137/what-characters-are-allowed-in-c-sharp-or-net-variable-names"/>
        /// </summary>
        public static bool ValidateCSharpVariableName(string name)
        {
            // Both checks must pass. CodeDom rejects keywords and bad leading characters, and the
            // regex rejects non-ASCII letters that CodeDom would accept.
            if (System.CodeDom.Compiler.CodeDomProvider.CreateProvider("C#").IsValidIdentifier(name)
                && Regex.IsMatch(name, "^[a-zA-Z0-9_]+$"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replace invalid characters of C# variable name by '_' characters.
        /// </summary>
        /// <returns>name that only contain a-z, A-Z, 0-9, _</returns>
        public static string ToValidCSharpVariableName(string name)
        {
            // Each character outside ASCII letters and digits becomes '_'; for example "a-b c"
            // gives "a_b_c". Underscores also match here and are replaced by '_', so they stay the
            // same.
            var regex = new Regex("[^a-zA-Z0-9]");
            // Replace with "_" if not a-z, A-Z, 0-9
            name = regex.Replace(name, "_");
            // If the first char is a digit, then make it a valid C# variable name.
            // So that we can let the 0-th char always becomes a char when we suffix the name with a number.
            if (System.Text.RegularExpressions.Regex.IsMatch(name, @"^\d"))
            {
                name = "_" + name;
            }
            return name;
        }
    }
}
