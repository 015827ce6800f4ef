using System.Collections.Generic;

namespace ESI42
{
    /// <summary>
    /// The root record of an old binary device database: the format version, the device and module
    /// counts, then every description the database holds.
    /// </summary>
    public class KSDataHeader
    {
        public uint Version { get; set; }

        public int NumDevices { get; set; }

        public int NumModules { get; set; }

        public List<EtherCATInfo> EtherCatInfoList { get; set; } = new List<EtherCATInfo>();
    }
}
