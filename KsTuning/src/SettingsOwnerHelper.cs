/*
 * Collects every setting reachable from an object by reflection, walking nested setting containers
 * breadth first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class SettingsOwnerHelper
    {
        public static IEnumerable<ISettingState> GetInnerSettings(object target)
        {
            // Both checks look at the interfaces implemented by the property's declared type, and
            // only the public properties returned by GetProperties are examined.
            var isISettingStateCheck = new Func<System.Reflection.PropertyInfo, bool>(d => d.PropertyType.GetInterfaces().Contains(typeof(ISettingState)));
            var isISettingSetContainerCheck = new Func<System.Reflection.PropertyInfo, bool>(d => d.PropertyType.GetInterfaces().Contains(typeof(ISettingsContainer)));
            var foundSettings = new List<ISettingState>();
            var settingContainerQueue = new Queue<object>();
            settingContainerQueue.Enqueue(target);
            while (settingContainerQueue.Count > 0)
            {
                var sc = settingContainerQueue.Dequeue();

                var props = sc.GetType().GetProperties();
                var foundSettinstates = props.Where(isISettingStateCheck);
                // The settings of the current object are added before any of its containers are
                // visited, so the target's own settings come first in the result.
                foundSettings.AddRange(foundSettinstates.Select(d => PropertyExtension.GetPropertyValue(sc, d.Name)).Cast<ISettingState>());

                // Container properties are queued instead of being searched at once, which gives
                // breadth-first order.
                var foundNestedSetContainers = props.Where(isISettingSetContainerCheck);
                foreach (var nested in foundNestedSetContainers.Select(d => PropertyExtension.GetPropertyValue(sc, d.Name)))
                {
                    settingContainerQueue.Enqueue(nested);
                }
            }
            return foundSettings;
        }
    }
}
