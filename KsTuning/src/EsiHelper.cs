/*
 * Splits ESI device descriptions into axes and I/O devices: a device counts as an axis when its
 * GroupType contains "drive" in any letter case, and IO selects the complement. Filtering is
 * deferred until the result is enumerated.
 */
using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class EsiHelper
    {
        public enum DeviceType
        {
            Axis,
            IO
        }

        public static IEnumerable<KSDeviceType> FilterByDeviceType(IEnumerable<KSDeviceType> devices, DeviceType type)
        {
            if (type == DeviceType.Axis)
            {
                return devices.Where(d => ((ESIParser.DeviceType)d).GroupType.ToLower().Contains("drive"));
            }
            else
            {
                return devices.Where(d => !((ESIParser.DeviceType)d).GroupType.ToLower().Contains("drive"));
            }
        }
    }
}
