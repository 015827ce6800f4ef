/*
 * Builds success-valued KsReturn and KsCommandStatus objects through reflection by calling their
 * non-public instance constructors with KsError.errNoError. The generic command status is made in
 * two steps: a plain success KsCommandStatus is passed to the generic type's hidden constructor,
 * and then its Value property is set by reflection.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.Reflection;

namespace RennoLix.KINGSTAR.AppCore
{
    // Backward compatibility is not preserved for the classes.
    public static class ApiReflectionBuilder
    {
        /// <summary>
        /// KsReturn&lt;T&gt; has no public constructor, so reflection builds a success result
        /// carrying KsError.errNoError.
        /// </summary>
        public static KsReturn<T> ReflectionCreateKsReturn<T>(T value)
        {
            return (KsReturn<T>)Activator.CreateInstance(typeof(KsReturn<T>), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] {KsError.errNoError, value}, null);
        }

        public static KsCommandStatus<T> ReflectionCreateKsCommandStatus<T>(T value)
        {
            KsCommandStatus<T> response = (KsCommandStatus<T>)Activator.CreateInstance(typeof(KsCommandStatus<T>), BindingFlags.NonPublic | BindingFlags.Instance,
                null, new object[] {ReflectionCreateKsCommandStatus()}, null);
            // GetProperty finds Value by name, so if no public property of that name exists it
            // returns null and this call throws.
            response.GetType().GetProperty("Value").SetValue(response, value);
            return response;
        }

        public static KsCommandStatus ReflectionCreateKsCommandStatus()
        {
            return (KsCommandStatus)Activator.CreateInstance(typeof(KsCommandStatus), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] {KsError.errNoError}, null);
        }
    }
}
