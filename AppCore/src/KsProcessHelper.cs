/*
 * Maps known process names to translated display names. Any other name, including a known name
 * with different casing, is returned as given. ToFriendlyNames applies this lazily, item by item,
 * as the sequence is enumerated.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class KsProcessHelper
    {
        /// <summary>
        /// Because this is an iterator, a null sequence throws only when enumeration starts, not at
        /// the call.
        /// </summary>
        public static IEnumerable<string> ToFriendlyNames(IEnumerable<string> ksProcessNames)
        {
            foreach (var item in ksProcessNames)
            {
                yield return ToFriendlyName(item);
            }
        }

        public static string ToFriendlyName(string ksProcessName)
        {
            switch (ksProcessName)
            {
                case "KsTuning":
                    return KsLanguage.LAN.CONFIGURATION_TOOL;
                case "ksm64analysis":
                    return KsLanguage.LAN.ANALYSIS_CONSOLE;
                case "KingScope":
                    return KsLanguage.LAN.KINGSTAR_SCOPE;
                case "RTX64ControlPanel":
                    return KsLanguage.LAN.RTX64_CONTROL_PANEL;
                case "RennoLix.KINGSTAR.RuntimeSettings":
                    return KsLanguage.LAN.RUNTIME_SETTINGS;
                default:
                    return ksProcessName;
            }
        }
    }
}
