using System;
using System.Linq;
using System.Reflection;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Extension functions for properties of an object.
    /// </summary>
    public static class PropertyExtension
    {
        /// <summary>
        /// Get the type of a property.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propName">The name of the property.</param>
        /// <returns></returns>
        public static Type GetPropertyType(this Object obj, string propName)
        {
            // GetProperty returns null for an unknown name, so a missing property throws
            // NullReferenceException here instead of returning null.
            return obj.GetType().GetProperty(propName).PropertyType;
        }

        /// <summary>
        /// Set the value of the property of an object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propName">The name of the property.</param>
        /// <param name="value">The value to be set.</param>
        public static void SetPropertyValue(this Object obj, string propName, Object value)
        {
            obj.GetType().GetProperty(propName).SetValue(obj, value, null);
        }

        /// <summary>
        /// Set the value of the property of an object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyPath">The path (ex: "Config.Length") of the property.</param>
        /// <param name="value">The value to be set.</param>
        public static void SetNestedPropertyValue(this Object obj, string propertyPath, Object value)
        {
            // Resolves every segment but the last to find the owner of the final property. For
            // "Config.Length", Config is read from obj and Length is set on that object.
            var propObj = GetLastPropertyParent(obj, propertyPath);
            var propName = propertyPath.Substring(propertyPath.LastIndexOf('.') + 1);

            propObj.SetPropertyValue(propName, value);
        }


        /// <summary>
        /// Get the value of the property of an object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propName">The name of the property.</param>
        /// <returns></returns>
        public static Object GetPropertyValue(this Object obj, string propName)
        {
            return obj.GetType().GetProperty(propName).GetValue(obj, null);
        }

        /// <summary>
        /// Get the value of the property of an object.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyPath">The path (ex: "Config.Length") of the property.</param>
        /// <returns></returns>
        public static Object GetNestedPropertyValue(this Object obj, string propertyPath)
        {
            // Recurses on the path without its last segment. "A.B.C" reads A, then A.B, then C on
            // that result; a null anywhere along the path throws.
            if (propertyPath.Count(a => a == '.') > 0)
            {
                var subPath = propertyPath.Substring(0, propertyPath.LastIndexOf('.'));
                var propName = propertyPath.Substring(propertyPath.LastIndexOf('.') + 1);

                var prop = obj.GetNestedPropertyValue(subPath);

                return prop.GetType().GetProperty(propName).GetValue(prop, null);
            }

            return obj.GetType().GetProperty(propertyPath).GetValue(obj, null);
        }

        /// <summary>
        /// Determines whether the property exists.
        /// </summary>
        /// <param name="propName">The name of the property.</param>
        /// <returns></returns>
        public static bool HasProperty(this Object obj, string propName)
        {
            return obj.GetType().GetProperty(propName) != null;
        }

        /// <summary>
        /// Get the double value of the property.
        /// </summary>
        /// <param name="propName">The name of the property.</param>
        /// <returns></returns>
        public static double GetDoublePropertyValue(this Object obj, string propName)
        {
            // Goes through the value's text, so any value whose ToString parses will work, such as
            // an int 5 or the string "5". Parsing uses the current culture.
            return double.Parse(obj.GetPropertyValue(propName).ToString());
        }

        /// <summary>
        /// Get the bool value of the property.
        /// </summary>
        /// <param name="propName">The name of the property.</param>
        /// <returns></returns>
        public static bool GetBoolPropertyValue(this Object obj, string propName)
        {
            // bool.Parse accepts only "True" or "False" text (case-insensitive), so any other
            // value throws.
            return bool.Parse(obj.GetPropertyValue(propName).ToString());
        }

        /// <summary>
        /// Get the parent object of the property.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyPath">The property path.</param>
        /// <returns></returns>
        private static Object GetLastPropertyParent(this Object obj, string propertyPath)
        {
            // With no dot in the path, the property belongs directly to obj.
            if (propertyPath.Count(a => a == '.') > 0)
            {
                var subPath = propertyPath.Substring(0, propertyPath.LastIndexOf('.'));
                return obj.GetNestedPropertyValue(subPath);
            }

            return obj;
        }
    }
}
