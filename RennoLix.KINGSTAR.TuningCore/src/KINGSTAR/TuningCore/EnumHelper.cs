/*
 * Reads attributes from an enum member, found by reflecting on the member whose name equals the
 * value's ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class EnumHelper
    {
        public static TAttribute GetEnumAttribute<TAttribute>(Enum enumVal)
            where TAttribute : Attribute
        {
            // A value that is not a single named member, such as combined flags, finds no member,
            // and indexing [0] then throws.
            var attrList = enumVal.GetType().GetMember(enumVal.ToString())[0]
                .GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>();
            // Returns null when the member has no attribute of that type; inherited attributes are
            // not searched.
            return attrList.FirstOrDefault();
        }

        public static IEnumerable<TAttribute> GetEnumAttributeList<TAttribute>(Enum enumVal)
            where TAttribute : Attribute
        {
            // Same lookup, but gives every matching attribute as a lazily filtered sequence.
            var attrList = enumVal.GetType().GetMember(enumVal.ToString())[0]
                .GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>();
            return attrList;
        }
    }
}
