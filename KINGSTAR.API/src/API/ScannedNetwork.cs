/*
 * Reports the result of a network scan as a data contract: axis and I/O counts plus per-module
 * name lists and input and output length lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public struct ScannedNetwork
    {
        [DataMember] public int AxisCount;
        [DataMember] public int IoCount;
        /// <summary>
        /// The four list fields are null in a default instance, so check them before use.
        /// </summary>
        [DataMember] public IList<string> AxisNames;
        [DataMember] public IList<string> IoNames;
        [DataMember] public IList<int> InputLengths;
        [DataMember] public IList<int> OutputLengths;
    }
}
