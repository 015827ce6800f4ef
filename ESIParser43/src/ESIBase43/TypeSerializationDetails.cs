/*
 * Cache entry for one type: all of its readable and writable properties, the simple ones, and the
 * complex remainder, as DatSerializationInfoGetter computes them. All three are set once in the
 * constructor and have no setters, so the entry is never repointed.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ESIBase43
{
    public class TypeSerializationDetails
    {
        public TypeSerializationDetails(PropertyInfo[] allProperties, IList<PropertyInfo> simpleProperties, IList<PropertyInfo> complexProperties)
        {
            AllProperties = allProperties;
            SimpleProperties = simpleProperties;
            ComplexProperties = complexProperties;
        }

        public PropertyInfo[] AllProperties { get; }
        public IList<PropertyInfo> SimpleProperties { get; }
        public IList<PropertyInfo> ComplexProperties { get; }
    }
}
