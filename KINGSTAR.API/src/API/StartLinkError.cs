using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// The error codes.
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public enum StartLinkError
    {
        /// No errors occurred
        [EnumMember] NoError            = 0,
        /// Ethernet is not connected
        [EnumMember] EthernetNotConnected = 1,
        /// <summary>
        /// Each failure code names the stage at which link start stopped; the later values follow
        /// the network state sequence.
        /// </summary>
        [EnumMember] NoSlave            = 2,
        [EnumMember] SlaveNotSupported  = 3,
        [EnumMember] NoLicense          = 4,
        [EnumMember] InitFailed         = 5,
        /// The network failed to send commands to the network
        ///              nodes
        [EnumMember] PreOpFailed        = 6,
        /// The network failed to send commands to the network
        ///              nodes
        [EnumMember] SafeOpFailed       = 7,
        [EnumMember] OpFailed           = 8,
    }
}
