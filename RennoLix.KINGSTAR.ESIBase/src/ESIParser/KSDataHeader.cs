using System;
using System.Collections.Generic;

namespace ESIParser
{
    /// <summary>
    /// The root record of a device database file: the format version, the device and module counts,
    /// then every description the database holds. The data file reads the three numbers in this
    /// order.
    /// </summary>
    [Serializable]
    public class KSDataHeader
    {
        public uint Version { get; set; }

        public int NumDevices { get; set; }

        public int NumModules { get; set; }

        public List<EtherCATInfo> EtherCatInfoList { get; set; } = new List<EtherCATInfo>();
    }
}
