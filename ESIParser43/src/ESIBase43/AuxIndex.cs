/*
 * Index recording, for each device's vendor, product and revision, which aux file holds its
 * record.
 */
using System.Collections.Generic;

namespace ESIBase43
{
    public class AuxIndex
    {
        public decimal Version { get; set; } = 1;

        public HashSet<DeviceLocation> Devices { get; set; } = new HashSet<DeviceLocation>();
    }
}
