using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// Information about master.
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public struct MasterStatus
    {
        /// <summary>
        /// Result of starting the link; the other counts are meaningful only after a successful
        /// start.
        /// </summary>
        [DataMember] public ReturnCode StartReturnCode;
        /// EtherCAT network state
        [DataMember] public EcatState EcatState;
        /// How many slaves are found in the network
        [DataMember] public int SlaveCount;
        /// How many digital I/O modules are configured
        [DataMember] public int IOCount;
        /// How many servo drives are configured
        [DataMember] public int ServoCount;
        /// How many frames are lost since starting the network
        [DataMember] public int LostFrameCount;
    }
}
