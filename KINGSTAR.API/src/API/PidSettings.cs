/*
 * Carries a full set of PID and gain settings as one serializable value, mostly doubles with two
 * boolean switches. Every field is a DataMember with no explicit name, so renaming a field changes
 * its serialized name and breaks exchange with existing peers.
 */
using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Both ends must use this same contract namespace, or serialized instances will not be
    /// recognized.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public struct PidSettings
    {
        [DataMember] public double FbDelay;
        [DataMember] public double Kp;
        [DataMember] public double Ki;
        [DataMember] public double KILimitPercent;
        [DataMember] public double Kd;
        [DataMember] public double Kv;
        [DataMember] public double Kaa;
        [DataMember] public double Kad;
        [DataMember] public double Kj;
        [DataMember] public double RgDelay;
        [DataMember] public double RgFactor;
        [DataMember] public bool KiRgOnly;
        [DataMember] public bool KdUseIntPos;
        [DataMember] public double MinError;
        [DataMember] public double MaxError;
        [DataMember] public double MaxOutput;
    }
}
