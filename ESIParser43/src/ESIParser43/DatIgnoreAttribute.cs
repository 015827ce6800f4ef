using System;

namespace ESIParser
{
    /// <summary>
    /// A marker attribute with no data that only properties can carry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DatIgnoreAttribute : Attribute
    {
        public DatIgnoreAttribute()
        {

        }
    }
}
