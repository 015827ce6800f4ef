/*
 * Marks a field with one boolean flag, set where the attribute is applied and read back through
 * IsMetaData.
 */
using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IsMetaDataFieldAttribute : Attribute
    {
        public IsMetaDataFieldAttribute(bool isMetaData)
        {
            IsMetaData = isMetaData;
        }

        public bool IsMetaData { get; }
    }
}
