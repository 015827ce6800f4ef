using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// The set of struct members associated with a struct stored in a log entry.
    /// </summary>
    public class FieldSet
    {
        /// <summary>
        /// Fields are parsed in list order, and control fields such as lengths and types must come
        /// before the fields that use them.
        /// </summary>
        public FieldSet(string structName, List<Field> fields)
        {
            StructName = structName;
            Fields = fields;
        }

        /// <summary>
        /// The C++ struct name.
        /// </summary>
        public string StructName { get; }

        /// <summary>
        /// The set of C++ struct members corresponding to the fields logged for a log entry.
        /// </summary>
        public List<Field> Fields { get; }
    }
}
