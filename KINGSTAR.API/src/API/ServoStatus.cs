using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Status of Drive getting by driver.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public struct ServoStatus
    {
        /// Type of CiA402 state.
        [DataMember] public CiA402State CiA402State;

        /// Is there any warning?
        [DataMember] public bool Warning;

        /// Is there any error?
        [DataMember] public bool Fault;

        /// Axis is in target?
        [DataMember] public bool InTarget;

        /// Positive/negative limit is activated?
        [DataMember] public bool LimitActive;
    }
}
