/*
 * Splits a type's public instance properties that can be both read and written into simple and
 * complex groups, and caches the split for each type. GetSerializationInfo first checks a shared
 * cache under a lock. On a miss it reflects over the type and drops properties marked DatIgnore.
 * When the type opts in, it sorts them by OrderAttribute, then classifies each one through
 * AllowedSystemType or IsEnum. The result is stored as a TypeSerializationDetails, so later calls
 * for the same type return the same arrays and lists.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using ESIParser;
using ESIBase;

namespace ESIBase43
{
    public class DatSerializationInfoGetter
    {
        public static void GetSerializationInfo(System.Type targetType, out PropertyInfo[] allProperties, out IList<PropertyInfo> simpleProperties, out IList<PropertyInfo> complexProperties)
        {
            // The lock covers both the lookup and the insert, so concurrent callers cannot both
            // miss and then Add the same type, which would make the Dictionary throw.
            lock (_lock)
            {
                if (_typeInfoMappings.ContainsKey(targetType))
                {
                    TypeSerializationDetails typeDetails = _typeInfoMappings[targetType];
                    complexProperties = typeDetails.ComplexProperties;
                    allProperties = typeDetails.AllProperties;
                    simpleProperties = typeDetails.SimpleProperties;
                    return;
                }
                else
                {
                    allProperties = targetType
                    .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(prop => !prop.IsDefined(typeof(DatIgnoreAttribute), false))
                    .Where(prop => prop.CanRead && prop.CanWrite)
                    .ToArray();

                    // Sorting happens only when the type itself carries OrderAttribute, and every
                    // remaining property must then carry one too, because the key is read from
                    // each property's own attribute.
                    if (targetType.IsDefined(typeof(OrderAttribute)))
                    {
                        allProperties = allProperties.OrderBy(p => ((OrderAttribute)p.GetCustomAttribute(typeof(OrderAttribute))).Order).ToArray();
                    }

                    simpleProperties = allProperties.Where(p =>
                    {
                        // A property is simple when its type's full name starts with "System" and
                        // passes AllowedSystemType, or when it is an enum; for example
                        // System.UInt32 is simple, while a class from this program is complex.
                        string name = p.PropertyType.FullName;
                        if (name.StartsWith("System"))
                            return AllowedSystemType(name);
                        else
                            return p.PropertyType.IsEnum;
                    }).ToList();
                    // Complex is everything not classed as simple, keeping the same order as
                    // allProperties.
                    complexProperties = allProperties.Except(simpleProperties).ToList();

                    _typeInfoMappings.Add(targetType, new TypeSerializationDetails(allProperties, simpleProperties, complexProperties));
                }
            }
        }

        private static readonly Dictionary<System.Type, TypeSerializationDetails> _typeInfoMappings = new Dictionary<System.Type, TypeSerializationDetails>();

        private static readonly object _lock = new object();

        /// <summary>
        /// Works on the full type name, where generic arguments appear inside the name. Any System
        /// type without "Collection" is allowed, as is a collection whose name also contains
        /// "Byte", such as an ObservableCollection of System.Byte. Other System collections are
        /// rejected.
        /// </summary>
        internal static bool AllowedSystemType(string typeName)
        {
            if(!typeName.Contains("Collection"))
            {
                return true;
            }

            if(typeName.Contains("Collection") && typeName.Contains("Byte"))
            {
                return true;
            }

            return false;
           
        }
    }
}
