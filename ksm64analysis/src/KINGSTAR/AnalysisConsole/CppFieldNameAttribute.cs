using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Specify a member that does not match the corresponding field name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CppFieldNameAttribute : Attribute
    {
        /// <summary>
        /// Lists one or more C++ field names that map to the marked member.
        /// </summary>
        public CppFieldNameAttribute(params string[] names)
        {
            Names = names;
        }

        public IEnumerable<string> Names { get; }
    }
}
