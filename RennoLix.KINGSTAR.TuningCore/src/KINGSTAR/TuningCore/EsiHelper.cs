/*
 * Splits parsed ESI device descriptions into drives and all other devices, by the text of each
 * device's group type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class EsiHelper
    {
        public enum DeviceType
        {
            Axis,
            IO
        }

        public static IEnumerable<ESIParser.DeviceType> FilterByDeviceType(IEnumerable<ESIParser.DeviceType> devices, DeviceType type)
        {
            // Axis keeps devices whose GroupType contains "drive" in any letter case, and IO takes
            // exactly the rest; a null GroupType throws.
            return (type == DeviceType.Axis) ?
                devices.Where(a => a.GroupType.ToLower().Contains("drive")) :
                devices.Where(a => !a.GroupType.ToLower().Contains("drive"));
        }
    }
}
