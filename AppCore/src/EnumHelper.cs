/*
 * Reads custom attributes off enum members by reflection. Each method looks up the field named by
 * the enum value and returns the attributes declared on it directly, leaving out inherited ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// enum加Attribute的標準值取出
    /// Advance
    /// enum 加上描述內容 如{PropertyName="App-Devices",Description="Application Devices"}
    /// enum.GetType().GetMember(enum.ToString()).[0].GetCustomAttributes(typeof(AttributeType), false) 取出會是Attribute[]屬性
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Every value of the enum, in the order Enum.GetValues gives them.
        /// </summary>
        public static IEnumerable<T> GetEnumValues<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static TAttribute GetEnumAttribute<TAttribute>(this Enum enumVal)
            where TAttribute : Attribute
        {
            // The member is found through ToString, so a value with no name of its own, such as an
            // unnamed cast number, finds no member, and indexing [0] throws.
            var ff = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(TAttribute), false);
            // Returns null when the member carries no such attribute.
            return ff.OfType<TAttribute>().FirstOrDefault();
        }

        public static IEnumerable<TAttribute> GetEnumAttributeList<TAttribute>(Enum enumVal)
            where TAttribute : Attribute
        {
            var ff = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(TAttribute), false);
            return ff.OfType<TAttribute>();
        }

        public static T GetAttributeOfType<T>(this Enum enumVal) where T : System.Attribute
        {
            var type = enumVal.GetType();
            // Enum.GetName returns null for an unnamed value, and GetMember then throws instead of
            // this method returning null.
            var memInfo = type.GetMember(Enum.GetName(type, enumVal));
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }
    }
}
