/*
 * Works out which public read-write properties of a type get serialized, splits them into simple
 * and complex ones, and caches the result per type. GetSerializationInfo builds the three lists
 * once under a lock. Later calls for the same type return the same cached list instances, so
 * callers should not modify them. ContainsCollection decides whether a type whose full name starts
 * with "System" counts as simple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ESIParser;

namespace ESIBase
{
  public class DatSerializationInfoGetter
  {
    /// <summary>
    /// Keyed by type and guarded by _lock; entries are added once and never removed.
    /// </summary>
    private static readonly Dictionary<Type, TypeSerializationDetails> _typeInfoMappings = new Dictionary<Type, TypeSerializationDetails>();
    private static readonly object _lock = new object();

    /// <summary>
    /// On a cache miss, keeps only properties that have both a getter and a setter and no
    /// DatIgnoreAttribute. When the type itself carries OrderAttribute, they are sorted by each
    /// property's OrderAttribute.Order.
    /// </summary>
    public static void GetSerializationInfo(Type targetType, out PropertyInfo[] allProperties, out IList<PropertyInfo> simpleProperties, out IList<PropertyInfo> complexProperties)
    {
      lock (_lock)
      {
        if (_typeInfoMappings.ContainsKey(targetType))
        {
          var details = _typeInfoMappings[targetType];
          complexProperties = details.ComplexProperties;
          allProperties = details.AllProperties;
          simpleProperties = details.SimpleProperties;
          return;
        }

        allProperties =
            targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(prop => !prop.IsDefined(typeof(DatIgnoreAttribute), false))
                .Where(prop => prop.CanRead && prop.CanWrite)
              .ToArray();

        if (Attribute.IsDefined(targetType, typeof(OrderAttribute)))
        {
          allProperties = allProperties.OrderBy(p => (((OrderAttribute)p.GetCustomAttribute(typeof(OrderAttribute))).Order)).ToArray();
        }

        // A property is simple when its type is an enum, or its full name starts with "System" and
        // passes ContainsCollection. For example, System.Int32 is simple, a List of System.Int32
        // is not, and a class from another namespace is complex.
        simpleProperties = allProperties.Where(p =>
                                                 {
                                                   string pType = p.PropertyType.FullName;

                                                   if (pType.StartsWith("System"))
                                                   {
                                                     return ContainsCollection(pType);
                                                   }

                                                   return p.PropertyType.IsEnum;
                                                 }).ToList();

        // Complex properties keep the order of allProperties.
        complexProperties = allProperties.Except(simpleProperties).ToList();

        _typeInfoMappings.Add(targetType, new TypeSerializationDetails(allProperties, simpleProperties, complexProperties));
      }
    }

    /// <summary>
    /// True unless the name contains "Collection" without "Byte". "System.String" gives true, a
    /// generic List of System.Byte gives true because its full name includes "System.Byte", and a
    /// List of System.Int32 gives false.
    /// </summary>
    static internal bool ContainsCollection(string typeName)
    {
      return !typeName.Contains("Collection") || typeName.Contains("Collection") && typeName.Contains("Byte");
    }
  }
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
