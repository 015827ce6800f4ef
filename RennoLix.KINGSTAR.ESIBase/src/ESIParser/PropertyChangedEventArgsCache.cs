/*
 * Holds three event-argument objects that are created once and shared within the assembly, so
 * raising these changes allocates no new arguments; each PropertyName equals its field's name, for
 * example "KSDeviceInfo".
 */
using System.ComponentModel;

namespace ESIParser
{
    /// <summary>
    /// Shared event arguments of the vendor-specific settings' properties.
    /// </summary>
    internal static class PropertyChangedEventArgsCache
    {
        public static readonly PropertyChangedEventArgs VendorSpecific = new PropertyChangedEventArgs(nameof(VendorSpecific));
        public static readonly PropertyChangedEventArgs KSDeviceInfo = new PropertyChangedEventArgs(nameof(KSDeviceInfo));
        public static readonly PropertyChangedEventArgs KSModuleInfo = new PropertyChangedEventArgs(nameof(KSModuleInfo));
    }
}
