using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.AppCore {
    public static class NotifyPropertyChangedExtensions {
        // Register action for changes of members' properties of a notifier target that are listed
        // in monitoredProperties. If monitoredProperties is empty, action will be executed for all
        // properties changed
        [DebuggerStepThrough]
        public static void DoWhenPropertyChanged(this INotifyPropertyChanged target, Action action, params string[] monitoredProperties) {
            // The handler is never removed, so target keeps action alive for as long as target
            // lives.
            target.PropertyChanged += (s, e) => {
                // Property names are matched exactly and case-sensitively; a notification with an
                // empty or null name fires only when no names are listed.
                if (monitoredProperties.Length == 0 || monitoredProperties.Contains(e.PropertyName)) {
                    action();
                }
            };
        }

        // Synchronize value of dependent property of target object to value of source property of another object
        // with communicating containing object.
        // No any notifications and synch events sent from target property to source property.
        // Reflection used.
        [DebuggerStepThrough]
        public static void SyncFromSource(this INotifyPropertyChanged target, string targetPropertyName,
            INotifyPropertyChanged sourcePropertyOwner, string sourcePropertyName) {
            // The source property is looked up with default binding, so it must be public; a
            // missing name gives null and the checks below throw NullReferenceException.
            var sourceProperty = sourcePropertyOwner.GetType().GetProperty(sourcePropertyName);
            var targetProperty = target.GetType().GetProperty(targetPropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Types must match exactly; a derived or nullable variant of the same type is
            // rejected.
            if (sourceProperty.PropertyType != targetProperty.PropertyType) {
                throw new ArgumentException("properties' types not match");
            }
            if (!targetProperty.CanWrite) {
                throw new ArgumentException("target property should be writable");
            }
            // Copies the current value first so the target is correct before any change
            // notification arrives.
            targetProperty.SetValue(target, sourceProperty.GetValue(sourcePropertyOwner));
            // One-way only: target changes are never written back, and the subscription is never
            // removed.
            sourcePropertyOwner.PropertyChanged += (s, e) => {
                if (e.PropertyName == sourcePropertyName) {
                    targetProperty.SetValue(target, sourceProperty.GetValue(sourcePropertyOwner));
                }
            };
        }


        // Synchronize event of dependent property of target object to value of source property of another object with communicating containing object.
        // Notification for both objects enabled.
        // Use carefully!!
        // Reflection used.
        [DebuggerStepThrough]
        public static void Sync(this INotifyPropertyChanged target, string targetPropertyName, INotifyPropertyChanged sourcePropertyOwner, string sourcePropertyName) {
            var sourceProp = sourcePropertyOwner.GetType().GetProperty(sourcePropertyName);
            var targetProp = target.GetType().GetProperty(targetPropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (sourceProp.PropertyType != targetProp.PropertyType) {
                throw new ArgumentException("properties' types not match");
            }
            if (!targetProp.CanWrite) {
                throw new ArgumentException("target property should be writable");
            }
            // Two-way sync writes to the source as well, so it must be settable too.
            if (!sourceProp.CanWrite) {
                throw new ArgumentException("source property should be writable");
            }

            // initialize properties:
            targetProp.SetValue(target, sourceProp.GetValue(sourcePropertyOwner));

            sourcePropertyOwner.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == sourcePropertyName) {
                    targetProp.SetValue(target, sourceProp.GetValue(sourcePropertyOwner));
                }
            };
            // Writing back sets the source, which raises its own change, which sets the target
            // again; this only ends if the setters skip raising when the value is unchanged.
            target.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == targetPropertyName) {
                    sourceProp.SetValue(sourcePropertyOwner, targetProp.GetValue(target));
                }
            };
        }
    }
}
