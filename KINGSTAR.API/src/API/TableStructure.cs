/*
 * Serializable data contract holding a list of double points with scalar settings for master,
 * start, modulo and interval.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public struct TableStructure
    {
        [DataMember] public int Master;
        [DataMember] public double StartingPoint;
        [DataMember] public double Modulo;
        [DataMember] public double Interval;
        /// <summary>
        /// Points is null in a default instance, so check before reading.
        /// </summary>
        [DataMember] public IList<double> Points;
    }
}
