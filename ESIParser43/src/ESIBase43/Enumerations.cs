using System.Linq;

namespace ESIBase43
{
    public enum DBType
    {
        IZDevices,
        UserDevices
    }

    // Read / Write mode operation see CanOpen DS402 p13
    // An enumeration describes a direction of the dataflow: from a master to a slave (Rx) or vise versa (Tx).
    public enum PdoDir
    {
        /// <summary>
        /// Tx is data sent from slave to master, and Rx is data sent from master to slave.
        /// </summary>
        Tx, Rx
    };
}
