/*
 * Lets a view model re-raise PropertyChanged for its own properties whenever chosen properties of
 * some INotifyPropertyChanged source change. Both single-name overloads wrap the name in a list
 * and forward to the list overload, which subscribes a handler on the source. The first overload
 * uses the target itself as the source.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class IPropertyChangedRaiserExtensions
    {
        [DebuggerStepThrough]
        public static void RaiseNotificationWhenValueChanged(this IPropertyChangedRaiser target, string sourcePropertyName, params string[] targetPropertyNames)
        {
            target.RaiseNotificationWhenValueChanged(target, new List<string>() { sourcePropertyName }, targetPropertyNames);
        }

        [DebuggerStepThrough]
        public static void RaiseNotificationWhenValueChanged(this IPropertyChangedRaiser target, INotifyPropertyChanged sourcePropertyOwner, string sourcePropertyName, params string[] targetPropertyNames)
        {
            target.RaiseNotificationWhenValueChanged(sourcePropertyOwner, new List<string>() { sourcePropertyName }, targetPropertyNames);
        }

        [DebuggerStepThrough]
        public static void RaiseNotificationWhenValueChanged(this IPropertyChangedRaiser target, INotifyPropertyChanged sourcePropertyOwner, IEnumerable<string> sourcePropertyNames, params string[] targetPropertyNames)
        {
            // Each call attaches a new handler, so calling this twice for the same names raises
            // each target property twice per change.
            sourcePropertyOwner.PropertyChanged += (s, e) =>
            {
                if (sourcePropertyNames.Contains(e.PropertyName))
                {
                    foreach (var targetProperty in targetPropertyNames)
                    {
                        target.RaisePropertyChanged(targetProperty);
                    }
                }
            };
        }
    }
}
