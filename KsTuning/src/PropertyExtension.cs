using System;
using System.Linq;
using System.Reflection;

namespace KsTuning
{
    public static class PropertyExtension
    {

        public static Type GetPropertyType(this object obj, string propName)
        {
            // An unknown property name leaves GetProperty returning null, so this line throws
            // NullReferenceException.
            return obj.GetType().GetProperty(propName).PropertyType;
        }

        public static void SetPropertyValue(this object obj, string propName, object value)
        {
            obj.GetType().GetProperty(propName).SetValue(obj, value, null);
        }

        /// <summary>
        /// For "a.b.c", this reads a.b and then sets c on it. A path with no dot sets the property
        /// on obj itself.
        /// </summary>
        public static void SetNestedPropertyValue(this object obj, string propertyPath, object value)
        {
            // Get the last value 'parent' object containing the value we wish to set.
            object parentValue = GetLastPropertyParent(obj, propertyPath);

            // Extract the property name
            string propertyName = propertyPath.Substring(propertyPath.LastIndexOf('.') + 1);

            SetPropertyValue(parentValue, propertyName, value);
        }

        /// <summary>
        /// Retrieve the value of the specified property
        /// </summary>
        public static object GetPropertyValue(this object obj, string propName)
        {
            return obj.GetType().GetProperty(propName).GetValue(obj, null);

        }

        /// <summary>
        /// Get the value of a nested property
        /// </summary>
        public static object GetNestedPropertyValue(this object obj, string propertyPath)
        {
            // check if a nested property with more than one level e.g. "this.prop1.prop2"
            if (propertyPath.Count(d => d == '.') > 0)
            {
                // get the parent of the nested property
                string parentProperty = propertyPath.Substring(0, propertyPath.LastIndexOf('.'));

                // get the name of the nested property
                string propertyName = propertyPath.Substring(propertyPath.LastIndexOf('.') + 1);

                // get the parent object reference
                object parentObject = obj.GetNestedPropertyValue(parentProperty);

                // get value
                Type parentObjectType = parentObject.GetType();
                // A null intermediate value makes GetType throw, so every segment before the last
                // must be non-null.
                return parentObjectType.GetProperty(propertyName).GetValue(parentObject, null);
            }
            else
            {
                // does not contain nested properties!
                Type objType = obj.GetType();
                // Names are looked up on the runtime type, so properties of a derived type are
                // found even through a base reference.
                return objType.GetProperty(propertyPath).GetValue(obj, null);
            }
        }

        public static bool HasProperty(this object obj, string propName)
        {
            return obj.GetType().GetProperty(propName) != null;
        }

        public static double GetDoublePropertyValue(this object obj, string propName)
        {
            // Round-trips through ToString, so parsing follows the current culture and fails on
            // null values.
            return double.Parse(GetPropertyValue(obj, propName).ToString());
        }
        public static bool GetBoolPropertyValue(this object obj, string propName)
        {
            return bool.Parse(GetPropertyValue(obj, propName).ToString());
        }


        // traverses object hierarchy
        // throws an exception if a null property is encountered
        private static object GetLastPropertyParent(this object obj, string propertyPath)
        {
            // check if a nested property with more than one level e.g. "this.prop1.prop2"
            // If there is nested properties, get the value of its parent, Otherwise return itself
            if (propertyPath.Count(d => d == '.') > 0)
            {
                // get the parent of the nested property
                string parentProperty = propertyPath.Substring(0, propertyPath.LastIndexOf('.'));

                // get value
                return GetNestedPropertyValue(obj, parentProperty);
            }
            else
            {
                // does not contain nested properties!
                return obj;
            }
        }
    }
}
